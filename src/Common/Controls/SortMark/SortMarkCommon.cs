/*
 * Revit helpers for the sort-mark feature. They read the category of the current selection,
 * collect the instances of a category, register the shared text parameter that holds element data,
 * and work out from a DataGridView selection which elements and which parameter to act on. The
 * grid helper expects each row to carry an element id in a cell named Id, and each column to be
 * named after a parameter. It tests four selection shapes in order (one cell, one row, one column,
 * several rows), and the first shape that matches sets the ref outputs and the return value.
 */
using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Config;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark
{
        public class SortMarkCommon
        {
                /// <summary>
                /// Walks the whole selection and overwrites the result each time. The category
                /// returned is therefore the one of the last selected element that has a category,
                /// and it is null when none has one or the selection is empty.
                /// </summary>
                public static Category GetCategoryFromSelectedElement(UIDocument doc)
                {
                        Category result = null;

                        foreach (Element element in doc.Selection.Elements)
                        {
                                if (element.Category != null)
                                {
                                        result = element.Category;
                                }
                        }

                        return result;
                }

                /// <summary>
                /// Collects only instances; element types of the category are excluded. The
                /// category's Id is read first, so a null category throws.
                /// </summary>
                public static List<Element> GetElementsByCategory(Document doc, Category category)
                {
                        FilteredElementCollector collector = new FilteredElementCollector(doc);

                        List<Element> result = collector.OfCategoryId(category.Id).WhereElementIsNotElementType().ToElements() as List<Element>;

                        return result;
                }

                /// <summary>
                /// Gathers every built-in category the document knows that accepts bound
                /// parameters. It then defines the element-data parameter as a text parameter bound
                /// to all of them and hands that definition to the shared-parameter helper together
                /// with a fixed file name and group.
                /// </summary>
                public static void CreateSharedParameters(SMConfig config ,UIApplication app)
                {
                        Categories categories = app.ActiveUIDocument.Document.Settings.Categories;
                        CategorySet sharedParamCategorySet = new CategorySet();
                        foreach (BuiltInCategory builtInCategory in System.Enum.GetValues(typeof(BuiltInCategory)))
                        {
                                // Any exception from looking up or checking a category is
                                // swallowed. That enum value is skipped and the loop goes on with
                                // the rest.
                                try
                                {
                                        Category category = categories.get_Item(builtInCategory);
                                        if (category != null && category.AllowsBoundParameters == true)
                                        {
                                                sharedParamCategorySet.Insert(category);
                                        }
                                }


                                catch { };
                        }

                        var fieldInfos = new Dictionary<string, PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.SharedParameters.Definition>();
                        {
                                // Only one definition is built, keyed by the element-data
                                // parameter name so that the helper can match it to its own
                                // definition name.
                                fieldInfos[SMConfig.ElementDataParameterName] =
                                   new PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.SharedParameters.Definition(SMConfig.ElementDataParameterName, ParameterType.Text, sharedParamCategorySet, BuiltInParameterGroup.INVALID, false, false);
                        }
                        ;
                        SharedParameters.CreateSharedParametersNew(app.ActiveUIDocument.Document, "T4R_SharedParameters.txt", SortMarkGlobalParameters.SortMarkSharedParameterGroup, fieldInfos, false, true);
                }
                /// <summary>
                /// Returns true when the selection yields one usable category, with category,
                /// parameterName and elements filled in; otherwise it returns false. Any exception
                /// is caught and turned into false, for example when an Id cell is empty or does
                /// not hold a boxed int. The ref arguments may already be partly written when false
                /// comes back. Whenever the parameter named by the selected column cannot take the
                /// mark, parameterName is replaced by the result of the text-parameter lookup for
                /// the category with the SortMark key.
                /// </summary>
                public static bool SortMarkGetDataFromDataGrid(ref Category category, ref string parameterName, ref List<Element> elements, ref DataGridView dg, Document doc)
                {
                        try
                        {
                                #region Way 1
                                // Way 1, a single cell: the cell's column gives the parameter name
                                // and its row gives the element.
                                if (dg.SelectedCells.Count == 1)
                                {
                                        bool checkReadAndType = false;
                                        Element elem = null;
                                        elements = new List<Element>();

                                        // Uses the column's Name, not its header text, so column
                                        // names must match Revit parameter names.
                                        parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                                        // The unboxing cast only succeeds if the Id cell holds an
                                        // int. Any other content throws and ends in the catch,
                                        // which returns false.
                                        elem = doc.GetElement(new ElementId((int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value));
                                        // Category is taken from the element before the parameter
                                        // is checked, so it is reported even when the element
                                        // lacks the parameter.
                                        if (elem.Category != null)
                                        {
                                                category = elem.Category;
                                        }

                                        StorageType storageType = StorageType.None;
                                        if (elem != null)
                                        {
                                                Parameter param = elem.LookupParameter(parameterName);
                                                if (param != null)
                                                {
                                                        // checkReadAndType marks that the chosen column
                                                        // cannot receive the mark. A parameter that is not a
                                                        // string or is read-only sets it, and that forces
                                                        // the fallback lookup further down.
                                                        if (param.StorageType != Autodesk.Revit.DB.StorageType.String)
                                                        {
                                                                checkReadAndType = true;
                                                        }

                                                        if (storageType == StorageType.None)
                                                        {
                                                                storageType = param.StorageType;
                                                        }

                                                        if (param.StorageType != storageType)
                                                        {
                                                                checkReadAndType = true;
                                                        }

                                                        // The element is added in both branches; only the
                                                        // fallback flag differs between them.
                                                        if (param.IsReadOnly == false)
                                                        {
                                                                category = elem.Category;
                                                                elements.Add(elem);
                                                        }
                                                        else
                                                        {
                                                                elements.Add(elem);
                                                                checkReadAndType = true;
                                                        }
                                                }
                                        }


                                        // If the element has no parameter of that name, elements
                                        // stays empty while true is still returned with the column
                                        // name unchanged.
                                        if (category != null)
                                        {
                                                if (checkReadAndType)
                                                {
                                                        // Example: selecting one cell in a read-only or
                                                        // numeric column returns the fallback text parameter
                                                        // for the element's category in place of the column
                                                        // name.
                                                        parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "SortMark");
                                                        return true;
                                                }
                                                else
                                                {
                                                        return true;
                                                }
                                        }
                                        return false;
                                }
                                #endregion
                                #region Way 2
                                // Way 2, one whole row or several cells on a single row. Only the
                                // first selected cell's row is read, so elements comes back empty
                                // and only the category and the fallback parameter name are set.
                                if (dg.SelectedRows.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells) == true)
                                {
                                        Element elem = null;
                                        elements = new List<Element>();
                                        elem = doc.GetElement(new ElementId((int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value));
                                        if (elem.Category != null)
                                        {
                                                category = elem.Category;
                                        }
                                        if (category != null)
                                        {
                                                parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "SortMark");
                                                return true;
                                        }
                                        return false;
                                }
                                #endregion
                                #region Way 3
                                // Way 3, several cells in one column. The column names the
                                // parameter and every selected row's element is collected. An
                                // element from a second category makes the whole call return
                                // false.
                                if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(dg.SelectedCells))
                                {
                                        bool checkReadAndType = false;
                                        Element elem = null;
                                        elements = new List<Element>();

                                        parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;

                                        List<DataGridViewRow> selectedRows = DataGridViewUtilities.GetSelectedRows(dg);
                                        foreach (var row in selectedRows)
                                        {
                                                // Each row goes through the same Id cast as in Way
                                                // 1, so a single bad Id cell fails the whole
                                                // selection through the catch.
                                                elem = doc.GetElement(new ElementId((int)row.Cells["Id"].Value));
                                                if (elem.Category != null)
                                                {
                                                        if (category == null)
                                                        {
                                                                category = elem.Category;
                                                        }
                                                        else
                                                        {
                                                                // Categories are compared by Id, so two Category
                                                                // objects for the same category count as the same
                                                                // one.
                                                                if (category.Id != elem.Category.Id)
                                                                {
                                                                        return false;
                                                                }
                                                        }
                                                }
                                                StorageType storageType = StorageType.None;
                                                if (elem != null)
                                                {
                                                        Parameter param = elem.LookupParameter(parameterName);
                                                        if (param != null)
                                                        {
                                                                if (param.StorageType != Autodesk.Revit.DB.StorageType.String)
                                                                {
                                                                        checkReadAndType = true;
                                                                }

                                                                if (storageType == StorageType.None)
                                                                {
                                                                        storageType = param.StorageType;
                                                                }

                                                                if (param.StorageType != storageType)
                                                                {
                                                                        checkReadAndType = true;
                                                                }

                                                                if (param.IsReadOnly == false)
                                                                {
                                                                        category = elem.Category;
                                                                        elements.Add(elem);
                                                                }
                                                                else
                                                                {
                                                                        elements.Add(elem);
                                                                        checkReadAndType = true;
                                                                }
                                                        }
                                                }
                                        }

                                        // The flag accumulates over all rows, so one read-only or
                                        // non-text value anywhere in the column switches the whole
                                        // selection to the fallback parameter.
                                        if (category != null)
                                        {
                                                if (checkReadAndType)
                                                {
                                                        parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "SortMark");
                                                        return true;
                                                }
                                                else
                                                {
                                                        return true;
                                                }
                                        }
                                        return false;
                                }
                                #endregion
                                #region Way 4
                                // Way 4, several rows, or cells spread over more than one row.
                                // Every selected element that has a category is collected, and the
                                // parameter name always comes from the fallback lookup.
                                if (dg.SelectedRows.Count > 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells) == false)
                                {
                                        Element elem = null;
                                        elements = new List<Element>();

                                        List<DataGridViewRow> selectedRows = DataGridViewUtilities.GetSelectedRows(dg);
                                        foreach (var row in selectedRows)
                                        {
                                                elem = doc.GetElement(new ElementId((int)row.Cells["Id"].Value));
                                                // Unlike Way 3, elements without a category are left
                                                // out here instead of being added.
                                                if (elem.Category != null)
                                                {
                                                        elements.Add(elem);
                                                        if (category == null)
                                                        {
                                                                category = elem.Category;
                                                        }
                                                        else
                                                        {
                                                                if (category.Id != elem.Category.Id)
                                                                {
                                                                        // A mix of categories rejects the whole selection,
                                                                        // even after some elements have already been added
                                                                        // to the list.
                                                                        return false;
                                                                }
                                                        }
                                                }
                                        }
                                        if (category != null)
                                        {
                                                parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "SortMark");
                                                return true;
                                        }
                                        return false;
                                }
                                #endregion
                                return false;
                        }
                        catch
                        {
                                return false;
                        }
                }
        }
}
