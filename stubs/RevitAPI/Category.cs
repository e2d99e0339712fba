// Stand-in for Revit's API: categories of a document, made from the built-in category list.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Category : APIObject
    {
        internal Category(BuiltInCategory builtIn, string name)
        {
            BuiltInCategory = builtIn;
            Name = name;
            Id = new ElementId((int)builtIn);
            // SubCategories start empty, and nothing here adds to them, so every category reports
            // none in this stub; in Revit, many model categories come with subcategories.
            SubCategories = new CategoryNameMap(new List<Category>());
        }

        internal BuiltInCategory BuiltInCategory { get; private set; }
        public ElementId Id { get; private set; }
        public string Name { get; private set; }
        /// <summary>
        /// This stub always gives true, unlike Revit, where the value depends on the category and
        /// some categories do not allow bound parameters.
        /// </summary>
        public bool AllowsBoundParameters { get { return true; } }

        /// <summary>Model (and line) categories take subcategories; datums, views, rooms, spaces, zones, materials, project information, links and text notes do not.</summary>
        public bool CanAddSubcategory
        {
            get
            {
                switch (BuiltInCategory)
                {
                    case BuiltInCategory.OST_Levels:
                    case BuiltInCategory.OST_Grids:
                    case BuiltInCategory.OST_Views:
                    case BuiltInCategory.OST_Rooms:
                    case BuiltInCategory.OST_MEPSpaces:
                    case BuiltInCategory.OST_HVAC_Zones:
                    case BuiltInCategory.OST_Materials:
                    case BuiltInCategory.OST_ProjectInformation:
                    case BuiltInCategory.OST_RvtLinks:
                    case BuiltInCategory.OST_TextNotes:
                        return false;
                    default:
                        return true;
                }
            }
        }
        public CategoryNameMap SubCategories { get; private set; }
    }

    public class CategoryNameMap : APIObject, IEnumerable
    {
        private readonly List<Category> items;

        internal CategoryNameMap(List<Category> items)
        {
            this.items = items;
        }

        public int Size { get { return items.Count; } }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class Categories : APIObject, IEnumerable
    {
        private readonly List<Category> items;

        internal Categories()
        {
            items = CategoryNames.Names.Select(n => new Category(n.Key, n.Value)).ToList();
        }

        public int Size { get { return items.Count; } }

        public Category get_Item(BuiltInCategory builtIn)
        {
            return items.FirstOrDefault(c => c.BuiltInCategory == builtIn);
        }

        public Category get_Item(string name)
        {
            return items.FirstOrDefault(c => c.Name == name);
        }

        [System.Runtime.CompilerServices.IndexerName("Items")]
        public Category this[string name] { get { return get_Item(name); } }

        [System.Runtime.CompilerServices.IndexerName("Items")]
        public Category this[BuiltInCategory builtIn] { get { return get_Item(builtIn); } }

        internal Category Find(ElementId id)
        {
            return items.FirstOrDefault(c => c.Id == id);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class CategorySet : APIObject, IEnumerable
    {
        private readonly List<Category> items = new List<Category>();

        public int Size { get { return items.Count; } }

        public bool Insert(Category category)
        {
            if (items.Contains(category)) return false;
            items.Add(category);
            return true;
        }

        public bool Contains(Category category)
        {
            return items.Contains(category);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class Settings : APIObject
    {
        internal Settings()
        {
            Categories = new Categories();
        }

        public Categories Categories { get; private set; }
    }
}
