// Stand-in for Revit's API: updater triggers on a set of elements (UpdaterRegistry.AddTrigger with element ids).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static partial class UpdaterRegistry
    {
        /// <summary>A trigger for the changes of the given elements of the document.</summary>
        public static void AddTrigger(UpdaterId id, Document document, ICollection<ElementId> elements, ChangeType change)
        {
            AddTrigger(id, document, new ElementIdSetFilter(elements), change);
        }

        private class ElementIdSetFilter : ElementFilter
        {
            private readonly HashSet<int> ids;

            public ElementIdSetFilter(ICollection<ElementId> elements)
            {
                ids = new HashSet<int>((elements ?? new List<ElementId>()).Select(e => e.IntegerValue));
            }

            internal override bool Passes(Element e)
            {
                return ids.Contains(e.Id.IntegerValue);
            }
        }
    }
}
