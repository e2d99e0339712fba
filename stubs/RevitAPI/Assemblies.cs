// Stand-in for Revit's API: assembly instances. An assembly's model node lists its members
// (members="id id ..."); a view is associated with the assembly that lists it as a member.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public class AssemblyInstance : Instance
    {
        internal List<ElementId> members = new List<ElementId>();

        protected internal AssemblyInstance() { }

        public void AddMemberIds(ICollection<ElementId> memberIds)
        {
            CheckModifiable();
            foreach (ElementId id in memberIds)
            {
                if (Document.GetElement(id) == null) throw new Autodesk.Revit.Exceptions.ArgumentException("No element has the id " + id);
                if (!members.Contains(id)) members.Add(id);
            }
        }

        internal override void ReadXml(XElement x)
        {
            base.ReadXml(x);
            members = ReadIds(x, "members");
        }

        internal override XElement WriteXml()
        {
            XElement x = base.WriteXml();
            WriteIds(x, "members", members);
            return x;
        }
    }

    public partial class View
    {
        public ElementId AssociatedAssemblyInstanceId
        {
            get
            {
                AssemblyInstance a = Document.elements.Values.OfType<AssemblyInstance>().FirstOrDefault(x => x.members.Contains(Id));
                return a == null ? ElementId.InvalidElementId : a.Id;
            }
        }
    }
}
