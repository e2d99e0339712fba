// Stand-in for Revit's API: the element collector and the filters, which really filter the model.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class ElementFilter
    {
        internal abstract bool Passes(Element e);
    }

    public abstract class ElementQuickFilter : ElementFilter { }

    public abstract class ElementSlowFilter : ElementFilter { }

    public abstract class ElementLogicalFilter : ElementFilter { }

    public class ElementCategoryFilter : ElementQuickFilter
    {
        private readonly int category;
        private readonly bool inverted;

        public ElementCategoryFilter(BuiltInCategory category) : this(category, false) { }
        public ElementCategoryFilter(BuiltInCategory category, bool inverted) : this(new ElementId(category), inverted) { }
        public ElementCategoryFilter(ElementId categoryId) : this(categoryId, false) { }

        public ElementCategoryFilter(ElementId categoryId, bool inverted)
        {
            category = categoryId.IntegerValue;
            this.inverted = inverted;
        }

        internal override bool Passes(Element e)
        {
            return (!(e is Family) && (int)e.categoryId == category) != inverted;
        }
    }

    public class ElementMulticategoryFilter : ElementQuickFilter
    {
        private readonly HashSet<int> categories;

        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories)
        {
            this.categories = new HashSet<int>(categories.Select(c => (int)c));
        }

        public ElementMulticategoryFilter(ICollection<ElementId> categoryIds)
        {
            categories = new HashSet<int>(categoryIds.Select(c => c.IntegerValue));
        }

        internal override bool Passes(Element e)
        {
            return !(e is Family) && categories.Contains((int)e.categoryId);
        }
    }

    public class ElementClassFilter : ElementQuickFilter
    {
        private readonly Type type;
        private readonly bool inverted;

        public ElementClassFilter(Type type) : this(type, false) { }

        /// <summary>
        /// This stub accepts any type. Revit throws ArgumentException for the few Element
        /// subclasses its class filter does not support, such as Room.
        /// </summary>
        public ElementClassFilter(Type type, bool inverted)
        {
            this.type = type;
            this.inverted = inverted;
        }

        internal override bool Passes(Element e)
        {
            return type.IsInstanceOfType(e) != inverted;
        }
    }

    public class ElementIsElementTypeFilter : ElementQuickFilter
    {
        private readonly bool inverted;

        public ElementIsElementTypeFilter() : this(false) { }

        public ElementIsElementTypeFilter(bool inverted)
        {
            this.inverted = inverted;
        }

        internal override bool Passes(Element e)
        {
            return (e is ElementType) != inverted;
        }
    }

    public class LogicalOrFilter : ElementLogicalFilter
    {
        private readonly List<ElementFilter> filters;

        public LogicalOrFilter(ElementFilter a, ElementFilter b) : this(new List<ElementFilter> { a, b }) { }

        public LogicalOrFilter(IList<ElementFilter> filters)
        {
            this.filters = filters.ToList();
        }

        internal override bool Passes(Element e)
        {
            return filters.Any(f => f.Passes(e));
        }
    }

    public class LogicalAndFilter : ElementLogicalFilter
    {
        private readonly List<ElementFilter> filters;

        public LogicalAndFilter(ElementFilter a, ElementFilter b) : this(new List<ElementFilter> { a, b }) { }

        public LogicalAndFilter(IList<ElementFilter> filters)
        {
            this.filters = filters.ToList();
        }

        internal override bool Passes(Element e)
        {
            return filters.All(f => f.Passes(e));
        }
    }

    public partial class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> elements;

        public FilteredElementCollector(Document document)
        {
            elements = document.elements.Values.ToList();
        }

        public FilteredElementCollector(Document document, ICollection<ElementId> ids)
        {
            elements = ids.Select(document.GetElement).Where(e => e != null).ToList();
        }

        /// <summary>
        /// This stub ignores the view id and collects every non-type element of the document, while
        /// Revit collects only the elements visible in that view.
        /// </summary>
        public FilteredElementCollector(Document document, ElementId viewId) : this(document)
        {
            elements = elements.Where(e => !(e is ElementType));
        }

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            elements = elements.Where(filter.Passes).ToList();
            return this;
        }

        public FilteredElementCollector OfClass(Type type) { return WherePasses(new ElementClassFilter(type)); }
        public FilteredElementCollector OfCategory(BuiltInCategory category) { return WherePasses(new ElementCategoryFilter(category)); }
        public FilteredElementCollector OfCategoryId(ElementId categoryId) { return WherePasses(new ElementCategoryFilter(categoryId)); }
        public FilteredElementCollector WhereElementIsElementType() { return WherePasses(new ElementIsElementTypeFilter()); }
        public FilteredElementCollector WhereElementIsNotElementType() { return WherePasses(new ElementIsElementTypeFilter(true)); }
        /// <summary>
        /// This stub does nothing here and keeps view-specific elements, while Revit drops them.
        /// </summary>
        public FilteredElementCollector WhereElementIsViewIndependent() { return this; }

        public FilteredElementCollector Excluding(ICollection<ElementId> ids)
        {
            HashSet<int> excluded = new HashSet<int>(ids.Select(i => i.IntegerValue));
            elements = elements.Where(e => !excluded.Contains(e.Id.IntegerValue)).ToList();
            return this;
        }

        /// <summary>
        /// With no filter applied, this stub still yields every element, while Revit throws when an
        /// unfiltered collector is iterated or its elements are extracted.
        /// </summary>
        public IList<Element> ToElements() { return elements.ToList(); }
        public ICollection<ElementId> ToElementIds() { return elements.Select(e => e.Id).ToList(); }
        public int GetElementCount() { return elements.Count(); }

        public IEnumerator<Element> GetEnumerator()
        {
            return elements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
