// Stand-in for Revit's API: the visibility of categories and subcategories per view (View.getVisibility /
// setVisibility, Category.get_Visible / set_Visible). A view keeps the ids of its hidden categories in its model-file
// node (attribute "hiddenCategories", comma-separated); every other category is visible.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public partial class View
    {
        internal HashSet<int> hiddenCategories = new HashSet<int>();

        public bool getVisibility(Category category)
        {
            return category != null && !hiddenCategories.Contains(category.Id.IntegerValue);
        }

        public void setVisibility(Category category, bool visible)
        {
            CheckModifiable();
            if (visible) hiddenCategories.Remove(category.Id.IntegerValue);
            else hiddenCategories.Add(category.Id.IntegerValue);
        }

        internal void ReadCategoryVisibility(XElement x)
        {
            string h = (string)x.Attribute("hiddenCategories");
            hiddenCategories = new HashSet<int>(string.IsNullOrEmpty(h) ? new int[0] : h.Split(',').Select(int.Parse));
        }

        internal void WriteCategoryVisibility(XElement x)
        {
            if (hiddenCategories.Count > 0) x.Add(new XAttribute("hiddenCategories", string.Join(",", hiddenCategories.OrderBy(i => i))));
        }
    }

    public partial class Category
    {
        public bool get_Visible(View view)
        {
            return view.getVisibility(this);
        }

        public void set_Visible(View view, bool visible)
        {
            view.setVisibility(this, visible);
        }
    }
}
