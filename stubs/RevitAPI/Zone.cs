// Stand-in for Revit's API: HVAC zones. A Zone element of the model file lists its spaces in "spaces" (ids
// separated by spaces); a space's Zone is the zone that lists it.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB.Mechanical
{
    public partial class Zone : Element
    {
        internal List<ElementId> spaces = new List<ElementId>();

        protected internal Zone() { }

        internal override BuiltInCategory DefaultCategory { get { return BuiltInCategory.OST_HVAC_Zones; } }

        internal override void ReadXml(XElement x)
        {
            base.ReadXml(x);
            spaces = ReadIds(x, "spaces");
        }

        internal override XElement WriteXml()
        {
            XElement x = base.WriteXml();
            WriteIds(x, "spaces", spaces);
            return x;
        }
    }

    public partial class Space
    {
        public Zone Zone
        {
            get { return Document == null ? null : Document.elements.Values.OfType<Zone>().FirstOrDefault(z => z.spaces.Contains(Id)); }
        }
    }
}
