/*
 * Decides whether the framing location-mark command applies to a selection, and turns a
 * DataGridView selection into the elements, category and parameter name that the command will
 * write to. SetSetFramingLocationMarkMenu gates the menu: every element must be in the active UI
 * document and be structural framing or a wall. SetFramingLocationMarkGetDataFromDataGrid reads
 * element ids from each selected row's "Id" cell and fills its ref arguments. It has four
 * selection cases: one cell, one row, one column, and several rows. When the chosen column cannot
 * take a text value, it replaces the parameter name with the "BID" text parameter that
 * InstaceTextParametersGetter returns for the category.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using PelreLia.Revit.BID.ExtentionsSmartBrowser;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DefineConnections;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.PropagateElements;
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands
{
    public class SetFramingLocationMark
    {
        /// <summary>
        /// True only when every element has all three location-mark parameters; an empty list
        /// returns true because the loop never runs.
        /// </summary>
        bool CheckSetFramingLocationMark(List<Element> elems)
        {
            foreach (var e in elems)
            {
                var para1 = e.get_Parameter("Location Mark");
                var para2 = e.get_Parameter("Start Location Mark");
                var para3 = e.get_Parameter("End Location Mark");
                if (para1 == null | para2 == null | para3 == null)
                    return false;
            }
            return true;
        }

        public static bool SetSetFramingLocationMarkMenu(List<Element> elements, ExternalCommandData commandData)
        {
            // Counts elements whose category is structural framing or walls; the result is
            // compared with the list size afterwards.
            int iFloortoWall = 0;

            foreach (var e in elements)
            {
                // One element outside the active UI document, or one without a category, disables
                // the menu at once without checking the rest.
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, e.Document)) return false;
                if (e.Category == null) return false;

                if ((e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming)
                || (e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls))
                    iFloortoWall++;
            }

            // Requires every element to match and at least one element; e.g. 2 framing plus 1 wall
            // gives 3 == 3 and true, while an empty list gives 0 and false.
            if (iFloortoWall == elements.Count && iFloortoWall != 0)
                return true;
            return false;
        }

        /// <summary>
        /// The ref arguments are outputs: elements is always replaced by a new list, and
        /// parameterName and category are overwritten. Category is assigned only from an element
        /// that has one, so the caller's incoming category can survive and decide the result. True
        /// means the outputs are usable; false means the selection was rejected.
        /// </summary>
        public static bool SetFramingLocationMarkGetDataFromDataGrid(ref Category category, ref string parameterName,
            ref List<Element> elements, ref DataGridView dg, Document doc)
        {

            // Any exception inside returns false, e.g. a grid with no "Id" column, or an Id cell
            // whose value is not a boxed int.
            try
            {
                // Single-cell case: the parameter to edit is the one named by the selected cell's
                // column.
                if (dg.SelectedCells.Count == 1)
                {
                    bool isError = false;
                    Element firstRelatedElement = null;
                    elements = new List<Element>();
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    // The row's "Id" cell must hold a boxed int, because the explicit cast unboxes
                    // it before the element is looked up.
                    firstRelatedElement = doc.get_Element(new ElementId((int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value));

                    // If the element has no category, the caller's category is kept, and that
                    // value decides the check near the end of this case.
                    if (firstRelatedElement.Category != null)
                        category = firstRelatedElement.Category;

                    StorageType storageType = StorageType.None;

                    if (firstRelatedElement != null)
                    {
                        Parameter firstParameter = firstRelatedElement.get_Parameter(parameterName);
                        if (firstParameter != null)
                        {
                            // A non-string parameter cannot take a text mark, so it is flagged,
                            // which later swaps in the fallback text parameter.
                            if (firstParameter.StorageType != StorageType.String)
                                isError = true;
                            if (storageType == StorageType.None)
                                storageType = firstParameter.StorageType;
                            if (firstParameter.StorageType != storageType)
                                isError = true;

                            // A writable parameter sets the category and adds the element; a
                            // read-only one still adds the element but is flagged for the
                            // fallback.
                            if (!firstParameter.IsReadOnly)
                            {
                                category = firstRelatedElement.Category;
                                elements.Add(firstRelatedElement);
                            }
                            else
                            {
                                elements.Add(firstRelatedElement);
                                isError = true;
                            }
                        }
                    }

                    if (category != null)
                    {
                        // An empty list here means the element lacks the column's parameter; the
                        // element is still added and flagged, so the fallback parameter is used
                        // for it.
                        if (elements.Count == 0)
                        {
                            elements.Add(firstRelatedElement);
                            isError = true;
                        }
                        // Both paths return true; isError only decides whether parameterName is
                        // replaced. E.g. a cell in a numeric column keeps the element but switches
                        // to the "BID" text parameter.
                        if (isError)
                        {
                            parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
                            return true;
                        }
                        else
                            return true;
                    }
                    else
                        return false;
                }
                else if (dg.SelectedRows.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                    // Whole-row case: no column is chosen, so the parameter name always comes from
                    // the fallback lookup.
                    Element firstRelatedElement = null;
                    elements = new List<Element>();
                    firstRelatedElement = doc.get_Element(new ElementId((int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value));

                    // An element without a category is not added; if the caller passed a non-null
                    // category, this case still returns true with an empty list.
                    if (firstRelatedElement.Category != null)
                    {
                        elements.Add(firstRelatedElement);
                        category = firstRelatedElement.Category;
                    }

                    if (category != null)
                    {
                        parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
                        return true;
                    }
                    else
                        return false;
                }
                else if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(dg.SelectedCells))
                {
                    // Single-column case across several rows: the column name is the parameter,
                    // and every categorized row must share one category id, otherwise false.
                    Element firstRelatedElement = null;
                    bool isError = false;
                    elements = new List<Element>();
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;

                    // Each selected row is visited, and each supplies its element through its "Id"
                    // cell.
                    List<DataGridViewRow> selectedRows = DataGridViewUtilities.GetSelectedRows(dg);

                    foreach (DataGridViewRow dgr in selectedRows)
                    {
                        firstRelatedElement = doc.get_Element(new ElementId((int)dgr.Cells["Id"].Value));

                        // The first category found is kept, and any later row in a different
                        // category rejects the whole selection; rows without a category are not
                        // compared.
                        if (firstRelatedElement.Category != null)
                        {
                            if (category == null)
                                category = firstRelatedElement.Category;
                            else
                                if (category.Id != firstRelatedElement.Category.Id)
                                    return false;
                        }

                        // This starts at None for each row, so the type comparison below runs
                        // within one element; across rows, only the String check applies.
                        StorageType storageType = StorageType.None;

                        if (firstRelatedElement != null)
                        {
                            Parameter firstParameter = firstRelatedElement.get_Parameter(parameterName);
                            if (firstParameter != null)
                            {
                                if (firstParameter.StorageType != StorageType.String)
                                    isError = true;
                                if (storageType == StorageType.None)
                                    storageType = firstParameter.StorageType;
                                if (firstParameter.StorageType != storageType)
                                    isError = true;

                                if (!firstParameter.IsReadOnly)
                                {
                                    category = firstRelatedElement.Category;
                                    elements.Add(firstRelatedElement);
                                }
                                else
                                {
                                    elements.Add(firstRelatedElement);
                                    isError = true;
                                }
                            }
                        }
                    }
                    if (category != null)
                    {
                        // Unlike the single-cell case, nothing is added when the list is empty, so
                        // true can come back with an empty list and the fallback parameter name.
                        if (elements.Count == 0)
                            isError = true;
                        if (isError)
                        {
                            parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
                            return true;
                        }
                        else
                            return true;
                    }
                    else
                        return false;
                }
                else if (dg.SelectedRows.Count > 1 || !DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                    // Several-rows case with cells spread over columns: every categorized row's
                    // element is added, and the fallback text parameter is always used.
                    Element firstRelatedElement = null;
                    elements = new List<Element>();
                    List<DataGridViewRow> selectedRows = DataGridViewUtilities.GetSelectedRows(dg);
                    foreach (DataGridViewRow dgr in selectedRows)
                    {
                        firstRelatedElement = doc.get_Element(new ElementId((int)dgr.Cells["Id"].Value));
                        if (firstRelatedElement.Category != null)
                        {
                            elements.Add(firstRelatedElement);
                            if (category == null)
                                category = firstRelatedElement.Category;
                            else
                                if (category.Id != firstRelatedElement.Category.Id)
                                    return false;
                        }
                    }
                    if (category != null)
                    {
                        parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
                        return true;
                    }
                    else
                        return false;
                }
            }
            catch
            {
                // Any exception in the branches above rejects the selection instead of propagating
                // to the caller.
                return false;
            }
            // Reached only when no selection case matched.
            return false;
        }
    }
}
