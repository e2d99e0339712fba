// Stand-in for Revit's API: the older API's Document.Delete of an element set.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        /// <summary>Deletes the elements of the set and what depends on them.</summary>
        public ICollection<ElementId> Delete(ElementSet elements)
        {
            List<ElementId> ids = new List<ElementId>();
            foreach (Element element in elements)
            {
                ids.Add(element.Id);
            }
            return Delete(ids);
        }
    }
}
