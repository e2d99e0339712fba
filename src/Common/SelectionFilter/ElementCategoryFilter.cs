/*
 * Limits interactive picking to elements whose category's built-in id is in the given array or,
 * with inverted set, to elements outside it; every reference pick, such as a face or edge, is
 * refused.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.SelectionFilter
{
    /// <summary>
    /// Lets the user pick only elements of the given categories (or, inverted, of any other category).
    /// </summary>
    public class ElementCategoryFilter : ISelectionFilter
    {
        private readonly BuiltInCategory[] _categories;
        private readonly bool _inverted;

        public ElementCategoryFilter(BuiltInCategory[] categories)
            : this(categories, false)
        {
        }

        public ElementCategoryFilter(BuiltInCategory[] categories, bool inverted)
        {
            _categories = categories;
            _inverted = inverted;
        }

        public bool AllowElement(Element elem)
        {
            // An element without a category counts as outside the array, so only an inverted
            // filter lets it through; the comparison with the inverted flag then flips the result.
            bool inCategories = elem.Category != null && _categories.Any(c => (int)c == elem.Category.Id.IntegerValue);
            return inCategories != _inverted;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
