// Stand-in for Revit's API: spatial elements (rooms and spaces) and the structural enumerations.
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public class SpatialElement : Element
    {
        protected internal SpatialElement() { }

        public string Number
        {
            get { Parameter p = get_Parameter(BuiltInParameter.ROOM_NUMBER); return p == null ? null : p.AsString(); }
        }

        public double Area
        {
            get { Parameter p = get_Parameter(BuiltInParameter.ROOM_AREA); return p == null ? 0 : p.AsDouble(); }
        }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class Room : SpatialElement
    {
        protected internal Room() { }

        internal override BuiltInCategory DefaultCategory { get { return BuiltInCategory.OST_Rooms; } }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class Space : SpatialElement
    {
        protected internal Space() { }

        internal override BuiltInCategory DefaultCategory { get { return BuiltInCategory.OST_MEPSpaces; } }
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType
    {
        NonStructural = 0,
        Beam = 1,
        Brace = 2,
        Column = 3,
        Footing = 4,
        UnknownFraming = 5,
    }
}
