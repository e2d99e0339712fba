/*
 * Classifies the current DataGridView selection into four cases, resolves each selected row to a
 * Revit element through its "Id" column, and returns through ref parameters the shared category,
 * the elements and a parameter name. The cases are checked in order: one cell, one row, cells in
 * one column, then cells spread over several rows. In some cases the column name is kept as the
 * parameter name. In others it is replaced by what
 * InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters returns for the category. The
 * method returns true once a category is known, false on mixed categories, no category or any
 * exception.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands
{
    public class CopyValue
    {
        /// <summary>
        /// The category is never reset, so a non-null category passed in is kept when an element
        /// has none and is compared against in the multi-row cases.
        /// </summary>
        public static bool CopyValueGetDataFromDataGrid(ref Category category, ref string parameterName, ref List<Element> elements, ref DataGridView dg, Document doc)
        {
            try
            {
                //Get 'item'
                bool hasFamilyInstances = false;

                #region COMMON CELLS HAS SELECTED SELECTION

                // Exactly one cell: the column name is first taken as the parameter name and
                // checked on that one element.
                if (dg.SelectedCells.Count == 1)
                {
                    // The "Id" cell must hold a boxed int; any other type makes the cast throw,
                    // and the catch returns false.
                    Element element = null;
                    elements = new List<Element>();

                    //Get parameter name
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;

                    //Get element
                    element = doc.GetElement(new ElementId((int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value));

                    //Got Category
                    if (element.Category != null)
                    {
                        category = element.Category;
                    }

                    if (element != null)
                    {
                        // Column names must match parameter names for this lookup to find
                        // anything.
                        Parameter parameter = element.LookupParameter(parameterName);
                        if (parameter != null)
                        {
                            // A writable parameter keeps the column name as the result. A
                            // read-only one still adds the element, but sets the flag that swaps
                            // the name for the category getter's result.
                            if (!parameter.IsReadOnly)
                            {
                                category = element.Category;

                                elements.Add(element);

                            }
                            else
                            {
                                elements.Add(element);
                                hasFamilyInstances = true;
                            }
                        }
                    }

                    if (category != null)
                    {
                        // No parameter by that name: the element is still returned, and the name
                        // falls back to the category getter.
                        if (elements.Count == 0)
                        {
                            elements.Add(element);
                            hasFamilyInstances = true;
                        }

                        // For example, a writable "Comments" column returns true with
                        // parameterName "Comments"; a read-only or missing one returns true with
                        // the getter's result.
                        if (hasFamilyInstances)
                        {
                            parameterName = InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(doc, category, "BID", ParameterType.Text, "");
                            return true;
                        }
                        else
                        {

                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                #endregion


                #region COMMON CELLS HAS SELECTED A ROW

                // For a whole row there is no single column, so parameterName always comes from
                // the category getter; the row's element is the only one collected.
                if (dg.SelectedRows.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                    //Get 'item'

                    Element element = null;

                    //Get element
                    elements = new List<Element>();

                    // The element comes from the first selected cell's row, which is the selected
                    // row in both ways of reaching this branch.
                    element = doc.GetElement(new ElementId((int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value));

                    //Got Category
                    if (element.Category != null)
                    {
                        category = element.Category;
                    }

                    if (category != null)
                    {
                        elements.Add(element);
                        parameterName = InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(doc, category, "BID", ParameterType.Text, "");
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                }

                #endregion


                #region MULIPLE COMMON CELLS IN A SINGLE COLUMN

                // Reached only when the selection is neither one cell nor one row. Every row must
                // share one category and is checked for the column's parameter.
                if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(dg.SelectedCells))
                {
                    //Get 'item'
                    Element element = null;


                    elements = new List<Element>();

                    //Get parameter name
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;

                    //Get Selectec rows
                    List<DataGridViewRow> selectedRows = DataGridViewUtilities.GetSelectedRows(dg);

                    // The first category seen wins. A later row of another category returns false
                    // at once, for example Walls then Doors.
                    foreach (DataGridViewRow row in selectedRows)
                    {
                        //Get element
                        element = doc.GetElement(new ElementId((int)row.Cells["Id"].Value));

                        //Got Category
                        if (element.Category != null)
                        {

                            if (category == null)
                            {
                                category = element.Category;
                            }
                            else
                            {
                                //List selection have different category, so we can only return false
                                if (category.Id != element.Category.Id)
                                {
                                    return false;
                                }
                            }


                        }

                        // Only elements that have the column's parameter are collected, whether it
                        // is writable or read-only.
                        if (element != null)
                        {
                            Parameter parameter = element.LookupParameter(parameterName);
                            if (parameter != null)
                            {
                                if (!parameter.IsReadOnly)
                                {
                                    category = element.Category;

                                    elements.Add(element);

                                }
                                else
                                {
                                    elements.Add(element);
                                    hasFamilyInstances = true;
                                }
                            }
                        }
                    }

                    if (category != null)
                    {
                        // If no row had the parameter, elements stays empty here, unlike the
                        // single-cell case, and the name falls back to the category getter.
                        if (elements.Count == 0)
                        {
                            hasFamilyInstances = true;
                        }

                        if (hasFamilyInstances)
                        {
                            parameterName = InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(doc, category, "BID", ParameterType.Text, "");
                            return true;
                        }
                        else
                        {

                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                #endregion



                #region MULIPLE COMMON CELLS IN A SINGLE ROW

                // Cells spread over several rows and columns: every element with a category is
                // collected, and the parameter name always comes from the category getter.
                if (dg.SelectedRows.Count > 1 || (!DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells)))
                {

                    //Get 'item'

                    Element element = null;


                    elements = new List<Element>();



                    //Get Selectec rows
                    List<DataGridViewRow> selectedRows = DataGridViewUtilities.GetSelectedRows(dg);

                    foreach (DataGridViewRow row in selectedRows)
                    {
                        //Get element
                        element = doc.GetElement(new ElementId((int)row.Cells["Id"].Value));

                        //Got Category
                        if (element.Category != null)
                        {
                            // The element is added before the category check, but a mismatch still
                            // returns false.
                            elements.Add(element);

                            if (category == null)
                            {
                                category = element.Category;
                            }
                            else
                            {
                                //List selection have different category, so we can only return false
                                if (category.Id != element.Category.Id)
                                {
                                    return false;
                                }
                            }


                        }
                    }

                    if (category != null)
                    {
                        parameterName = InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(doc, category, "BID", ParameterType.Text, "");
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

                #endregion

            }
            catch
            {
                // Covers failures such as a null element being dereferenced or a non-int "Id"
                // cell.
                return false;
            }
            // Reached only when none of the four selection cases applies.
            return false;
        }

    }
}
