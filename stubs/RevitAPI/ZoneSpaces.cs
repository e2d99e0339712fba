// Stand-in for Revit's API: adding spaces to an HVAC zone (a space belongs to one zone at a time), and the
// IsValidType every element offers.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Mechanical
{
    public class SpaceSet : APIObject, IEnumerable
    {
        internal readonly List<Space> items = new List<Space>();

        public int Size { get { return items.Count; } }

        public bool Insert(Space space)
        {
            if (items.Contains(space)) return false;
            items.Add(space);
            return true;
        }

        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public partial class Zone
    {
        public bool AddSpaces(SpaceSet spaces)
        {
            CheckModifiable();
            foreach (Space space in spaces.items)
            {
                foreach (Zone other in Document.elements.Values.OfType<Zone>().Where(z => z != this))
                {
                    if (other.spaces.Contains(space.Id)) { other.CheckModifiable(); other.spaces.Remove(space.Id); }
                }
                if (!this.spaces.Contains(space.Id)) this.spaces.Add(space.Id);
            }
            return true;
        }
    }
}

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        /// <summary>A type is valid for an element when it is a type of the element's category.</summary>
        public bool IsValidType(ElementId typeId)
        {
            ElementType type = Document.GetElement(typeId) as ElementType;
            return type != null && type.Category != null && Category != null && type.Category.Id == Category.Id;
        }
    }
}
