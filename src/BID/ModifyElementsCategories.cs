/*
 * Collects the model categories that have at least one non-type element, from a document and from
 * every document DocumentManager.GetAllDocuments returns for it, keyed by category name, and lets
 * the user pick from them in a grid dialog. Both ChooseCategory variants walk each category of
 * each document, gather that category's elements and keep the first element that
 * IsElementOfModelCategory accepts. That test reads a static id set that GetModelCategories builds
 * once and shares with all later calls. PromptSelectCategory narrows the result to the requested
 * ids, shows it sorted by name in FormShowData and returns the chosen Category objects.
 */
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.BID
    {
    public class ModifyElementsCategories
        {
        /// <summary>
        /// Lazily built cache mapping qualifying category ids to names. It is filled from the
        /// Categories passed on the first call and then reused for every document, so later calls
        /// never rebuild it.
        /// </summary>
        private static Dictionary<int, string> _modelCategoryIds = null;

        /// <summary>
        /// Category ids that count as model categories even when they fail the bound-parameter and
        /// subcategory test in GetModelCategories.
        /// </summary>
        private static readonly int[] additionalCategoryIds =
        {
                       -2003200,
                       -2005301,
                       -2000340,
                       -2001370,
                       -2000051,
                       -2000560,
                       -2000160,
                       -2003600,
                       -2005204,
                       -2005210,
                       -2005200,
                       -2003100,
                       -2000267,
                       -2008043,
                       -2000220
        };

        /// <summary>
        /// Takes the document of the active UI document and does the actual lookup in the Document
        /// overload.
        /// </summary>
        public static Dictionary<string, Category> ChooseCategory(ExternalCommandData commandData)
            {
            return ChooseCategory(commandData.Application.ActiveUIDocument.Document);
            }

        /// <summary>
        /// Returns a map from category name to Category, which is empty when no document has a
        /// qualifying element.
        /// </summary>
        public static Dictionary<string, Category> ChooseCategory(Document document)
            {
            var all = DocumentManager.GetAllDocuments(document);
            var categoriesAll = new Dictionary<String, Category>();
            Dictionary<int, object> modelCategoryIds = new Dictionary<int, object>();

            foreach ( Document doc in all )
                {
                if ( doc != null )
                    {
                    var categories = doc.Settings.Categories;
                    foreach ( Category category in categories )
                        {
                        if ( category != null )
                            {
                            // WherePasses narrows the collector itself, so each category gets a
                            // new collector.
                            var collector = new FilteredElementCollector(doc);
                            var elements = collector
                                .WherePasses(new ElementCategoryFilter(category.Id))
                                .ToList();
                            if ( elements != null )
                                {
                                foreach ( Element el in elements )
                                    {
                                    if ( el != null )
                                        {
                                        var check = false;
                                        // Both this test and the dictionary key use el.Category,
                                        // which the category filter makes the category being
                                        // scanned. For example, if a category's first three
                                        // elements are types, IsElementOfModelCategory rejects
                                        // them and the loop moves on to the first instance.
                                        if ( el.Category != null && el != null && IsElementOfModelCategory(el, el.Document.Settings.Categories) )
                                            {
                                            // The map is keyed by name, so when several documents
                                            // hold the same category, the first document scanned
                                            // supplies the Category object.
                                            if ( !categoriesAll.ContainsKey(el.Category.Name) )
                                                {
                                                categoriesAll.Add(el.Category.Name, el.Category);
                                                modelCategoryIds.Add(el.Category.Id.IntegerValue, el);
                                                }
                                            check = true;
                                            }
                                        // One qualifying element proves the category is in use, so
                                        // the scan stops there, even when the name was already
                                        // recorded.
                                        if ( check ) break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            return categoriesAll;
            }

        /// <summary>
        /// Works like the Document overload, but also adds to allElements the element that first
        /// proved each newly recorded category. allElements must be non-null, because it is added
        /// to without being created here.
        /// </summary>
        public static Dictionary<string, Category> ChooseCategory(ExternalCommandData commandData, ref List<Element> allElements)
            {
            return ChooseCategory(commandData.Application.ActiveUIDocument.Document, ref allElements);
            }

        /// <summary>
        /// Mirrors the other Document overload and also skips a null Categories collection. For a
        /// model where both walls and doors have instances, allElements gains one wall and one
        /// door.
        /// </summary>
        public static Dictionary<string, Category> ChooseCategory(Document document, ref List<Element> allElements)
            {
            var all = DocumentManager.GetAllDocuments(document);
            var categoriesAll = new Dictionary<String, Category>();
            Dictionary<int, object> modelCategoryIds = new Dictionary<int, object>();

            foreach ( Document doc in all )
                {
                if ( doc != null )
                    {
                    var categories = doc.Settings.Categories;
                    if ( categories != null )
                        {
                        foreach ( Category category in categories )
                            {
                            if ( category != null )
                                {
                                var collector = new FilteredElementCollector(doc);
                                var elements = collector
                                    .WherePasses(new ElementCategoryFilter(category.Id))
                                    .ToList();
                                if ( elements != null )
                                    {
                                    foreach ( var el in elements )
                                        {
                                        bool check = false;
                                        if ( el != null )
                                            {
                                            if ( el.Category != null && el != null && IsElementOfModelCategory(el, el.Document.Settings.Categories) )
                                                {
                                                if ( !categoriesAll.ContainsKey(el.Category.Name) )
                                                    {
                                                    categoriesAll.Add(el.Category.Name, el.Category);
                                                    modelCategoryIds.Add(el.Category.Id.IntegerValue, el);
                                                    // An element is only added together with a new
                                                    // category name, so allElements gets one element per
                                                    // returned category.
                                                    allElements.Add(el);
                                                    }
                                                check = true;
                                                }
                                            if ( check )
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            return categoriesAll;
            }

        /// <summary>
        /// Rejects elements without a category and all element types, so only instances count
        /// toward a category's presence.
        /// </summary>
        private static bool IsElementOfModelCategory(Element element, Categories categories)
            {
            if ( element.Category != null )
                {
                if ( element is ElementType ) return false;
                // The categories argument matters only on the very first call, when it seeds the
                // static cache.
                return GetModelCategories(categories).Keys.Contains(element.Category.Id.IntegerValue);
                }
            return false;
            }

        private static Dictionary<int, string> GetModelCategories(Categories cats)
            {
            if ( _modelCategoryIds == null )
                {
                _modelCategoryIds = new Dictionary<int, string>();

                // collect categories that allow bound parameters

                foreach ( Category cat in cats )
                    {
                    // A category qualifies if it allows bound parameters and can take
                    // subcategories, or if its id is in the extra id list.
                    if ( ( cat.AllowsBoundParameters && cat.CanAddSubcategory )
                      || additionalCategoryIds.Contains(cat.Id.IntegerValue) )
                        _modelCategoryIds.Add(
                          cat.Id.IntegerValue, cat.Name);
                    }
                }

            return _modelCategoryIds;
            }

        /// <summary>
        /// Prompt to select a single element of one
        /// of the given categories:
        /// </summary>
        public static bool PromptSelectCategory(Document document, out List<Category> selectedCats, bool multiSelect = false, HashSet<int> categoryIds = null)
            {
            // selectedCats is always a new non-null list, and it stays empty unless the user
            // confirms a selection.
            selectedCats = new List<Category>();
            Dictionary<String, Category> cats = ChooseCategory(document);
            // A null or empty categoryIds means no narrowing, so every category that
            // ChooseCategory found is offered.
            if ( cats != null && cats.Count > 0 && categoryIds != null && categoryIds.Count > 0 )
                {
                Dictionary<String, Category> newCats = new Dictionary<string, Category>();
                foreach ( var cat in cats )
                    if ( cat.Value != null && cat.Value.Id != null && categoryIds.Contains(cat.Value.Id.IntegerValue) )
                        newCats.Add(cat.Key, cat.Value);
                // If none of the requested ids has elements, a message lists each requested id and
                // the map is cleared. No dialog appears and the method returns false.
                if ( newCats != null && newCats.Count > 0 )
                    {
                    cats.Clear();
                    cats = newCats;
                    }
                else
                    {
                    string wMessage = string.Empty;
                    foreach ( int itd in categoryIds )
                        {
                        // Casts the int to BuiltInCategory. An id that is not a defined member
                        // prints as its number through ToString.
                        BuiltInCategory builtInCategory = (BuiltInCategory)itd;
                        wMessage += " - " + builtInCategory.ToString() + "\n" ;
                        }
                    MessageBox.Show( string.Format(Ac.Mui.Localization.GetString("messageMissingCategories"), wMessage), Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    cats.Clear();
                    }
                }

            if ( cats != null && cats.Count > 0 )
                {
                // The first column carries the Category object, which is read back for the
                // selection. The second holds its name, which the view sorts by.
                DataTable table = new DataTable();

                table.Columns.Add("CategoryElement", typeof(Category));
                table.Columns.Add("Category");
                table.DefaultView.Sort = "Category";

                // ToList forces the lazy Select to run, and running it is what adds one row per
                // category.
                var item = cats.Select(x => table.Rows.Add(x.Value, x.Key)).ToList();
                table.DefaultView.Sort = "Category";

                GC.Collect();
                string caption = Ac.Mui.Localization.GetString("globalCaptionSelectCategories");
                string nameCategory = Ac.Mui.Localization.GetString("globalCaptionCategory");
                // If the progress window is shown, it is hidden for the modal dialog and shown
                // again after the dialog closes.
                bool showProgres = Ac.Gui.Forms.Progress.IsShown;
                Ac.Gui.Forms.Progress.Hide();

                // The three arrays give values per column, in column order: flags, widths of 10
                // and 300, and header texts.
                Common.Forms.FormShowData showData = new Common.Forms.FormShowData(
                    table.DefaultView,
                    caption,
                    DataGridViewSelectionMode.FullRowSelect,
                    new[] { false, true },
                    new[] { 10, 300 },
                    new[] { "CategoryElement", nameCategory }
                    );

                showData.EnableDoubleClick();
                showData.dataGrid.MultiSelect = multiSelect;
                showData.Width = 300;
                DialogResult res = showData.ShowDialog();

                if ( showProgres )
                    Ac.Gui.Forms.Progress.Show(false);
                Category selectedCat = null;

                // Cancelling or closing the dialog leaves selectedCats empty, so the method
                // returns false.
                if ( res == DialogResult.OK )
                    {
                    if ( showData.dataGrid.SelectedRows != null )
                        {
                        foreach ( DataGridViewRow node in showData.dataGrid.SelectedRows )
                            {
                            // An exception while reading a row is swallowed and that row is
                            // skipped.
                            try
                                {
                                // In multi-select mode, rows are merged by category Id, so
                                // duplicates collapse to one entry.
                                if ( multiSelect )
                                    {
                                    selectedCat = node.Cells["CategoryElement"].Value as Category;
                                    if ( !selectedCats.Any(x => x.Id == selectedCat.Id) )
                                        selectedCats.Add(selectedCat);
                                    }
                                else
                                    {
                                    selectedCat = node.Cells["CategoryElement"].Value as Category;
                                    selectedCats.Add(selectedCat);
                                    // In single-select mode the method returns on the first
                                    // selected row.
                                    return true;
                                    }
                                }
                            catch
                                {
                                }
                            }
                        }
                    }
                }

            if ( selectedCats.Count > 0 )
                return true;
            return false;
            }

        }
    }
