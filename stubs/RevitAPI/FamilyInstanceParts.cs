// Stand-in for Revit's API: the nested (shared) components of a family instance. A nested instance names the
// instance it belongs to with the model file's attribute "superComponent".
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class FamilyInstance
    {
        /// <summary>The instances whose SuperComponent is this one; null when there are none (as the old API gives).</summary>
        public ElementSet SubComponents
        {
            get
            {
                ElementSet set = new ElementSet();
                foreach (FamilyInstance fi in Document.elements.Values.OfType<FamilyInstance>().Where(f => f.superComponentId == Id))
                {
                    set.Insert(fi);
                }
                return set.Size == 0 ? null : set;
            }
        }
    }
}
