/*
 * Turns the rows and cells selected in a DataGridView into a list of Revit elements of one
 * category plus the name of a parameter to fill, then copies each element's host mark
 * (ALL_MODEL_MARK) into that parameter. The gathering methods return their results through ref and
 * out arguments and start every call with a new element list, so the caller reads category,
 * parameterName, elements and the need-a-new-parameter flag after the call. Each tests the
 * selection in the same order: one cell, one row, cells in one column, then several rows.
 * SetCopyHostElementMarkMenu tells whether elements have hosts in the active document.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

using PelreLia.Revit.BID.ExtentionsSmartBrowser;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

using System.Windows.Forms;
using Autodesk.Revit.UI;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands
{
    public class CopyHostElementMarkCommand
    {
        /// <summary>
        /// Writes the mark of each element's host into the element's parameter named parameterName
        /// and returns true when at least one value was set. An element is skipped when it lacks
        /// the parameter, when its host has a null or empty mark, or when reading or setting
        /// throws, so one bad element doesn't stop the rest. Example: three elements where only the
        /// second host has mark "A1" give one write and true; if no host has a mark the result is
        /// false.
        /// </summary>
        public static bool CopyHostElementMark(string parameterName, List<Element> elements)
        {
            bool bCommit = false;
            foreach (Element element in elements)
            {
                try
                {
                    string s = null;
                    Parameter p = element.get_Parameter(parameterName);

                    // Host data is read only for elements that carry the target parameter;
                    // otherwise s stays null and the write below is skipped, which also keeps a
                    // null p from being used.
                    if(p!=null)
                    {
                        ElementInfoCS eici = ElementInfoCS.GetHostData(element);
                        s = ElementInfoCS.GetParameterValueString(eici.HostElement, BuiltInParameter.ALL_MODEL_MARK);
                    }
                   
                    // An empty host mark is not copied, so the element keeps its current value
                    // instead of being blanked.
                    if (!string.IsNullOrEmpty(s))
                    {
                        p.Set(s);
                        bCommit = true;
                    }
                }
                catch (Exception )
                {
                    
                }
            }
            if (bCommit)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the grid selection into category, parameterName and elements for a later copy, and
        /// returns true when a category was settled. Unlike the REFACTORED overloads it resolves
        /// the target itself: when the column's parameter can't hold the mark, or no column
        /// identifies one, parameterName is replaced by what GetTextParameter returns for the
        /// category. A selection split over two categories, or any exception, gives false.
        /// </summary>
        public static bool CopyHostElementMarkGetDataFromDataGrid(ref Category category, ref string parameterName, ref List<Element> elements, ref DataGridView dg, Document doc)
        {
            try
            {
                bool chooseNewParameter = false;

                Element oElement = null;

                // The caller's list is replaced rather than appended to, so elements from an
                // earlier call are never carried over.
                elements = new List<Element>();

                // Single cell: the column's name is taken as the target parameter and the row is
                // turned into its Revit element.
                if (dg.SelectedCells.Count == 1)
                {
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;

                    DataGridViewRow row = dg.Rows[dg.SelectedCells[0].RowIndex];
                    oElement = Utils.GetElementFromDataGridRow(dg, row, doc);

                    // NewMethod copies the element's category and, when the element has this
                    // parameter, adds the element and raises chooseNewParameter if the parameter
                    // is not a writable string.
                    NewMethod(ref category, parameterName, elements, ref chooseNewParameter, oElement);

                    if (category != null)
                    {
                        // An empty list means the element has no parameter named after the column,
                        // so a text parameter of the category has to be chosen instead.
                        if (elements.Count == 0)
                        {
                            chooseNewParameter = true;
                        }

                        if (chooseNewParameter)
                        {
                            // The name returned for the category replaces the column name as the
                            // target.
                            parameterName = ExtentionsSmartBrowser.Common.Controls.SortMark.InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
                        }

                        return true;
                    }

                    
                    // Without a category no text parameter can be looked up, so the selection is
                    // refused.
                    return false;
                }


                // Whole row, or several cells on one row: no single column names a parameter, so
                // the row's element is taken and the target always comes from GetTextParameter.
                if (dg.SelectedRows.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                    DataGridViewRow row = dg.Rows[dg.SelectedCells[0].RowIndex];
                    oElement = Utils.GetElementFromDataGridRow(dg, row, doc);


                    // An element without a category is not added; if the caller also passed a null
                    // category, the branch ends with false.
                    if (oElement.Category != null)
                    {
                        elements.Add(oElement);
                        category = oElement.Category;
                    }
                   

                    if (category != null)
                    {
                        parameterName = ExtentionsSmartBrowser.Common.Controls.SortMark.InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
                        return true;
                    }

                    return false;

                }
                
                // Several cells in one column: the column names the parameter for every row, and
                // all elements must share one category; the first mismatch returns false with
                // elements only partly filled.
                if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(dg.SelectedCells))
                {
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    List<DataGridViewRow> selectedRows = DataGridViewUtilities.GetSelectedRows(dg);

                    foreach (DataGridViewRow row in selectedRows)
                    {
                        oElement = Utils.GetElementFromDataGridRow(dg, row, doc);

                        // category is set from the first element that has one, and every later
                        // element is compared with it by id.
                        if (oElement.Category != null)
                        {
                            if (category == null)
                            {
                                category = oElement.Category;
                            }
                            else if (category.Id != oElement.Category.Id)
                            {
                                return false;
                            }
                        }

                        // Declared inside the loop, so it starts at None for every row and takes
                        // that row's own storage type; a non-text parameter such as an Integer one
                        // is flagged by the String test instead.
                        StorageType neededStorageType = StorageType.None;
                        if (oElement != null)
                        {
                            // Rows whose element lacks the parameter are not added, so they are
                            // left out of the copy.
                            Parameter p = oElement.get_Parameter(parameterName);
                            if (p != null)
                            {
                                
                                if (p.StorageType != StorageType.String)
                                {
                                    chooseNewParameter = true;
                                }

                                if (neededStorageType == StorageType.None)
                                {
                                    neededStorageType = p.StorageType;
                                }

                                if (p.StorageType != neededStorageType)
                                {
                                    chooseNewParameter = true;
                                }

                                // A read-only parameter still keeps the element in the list but
                                // forces a new target, since the mark couldn't be written to that
                                // column.
                                if (!p.IsReadOnly)
                                {
                                    category = oElement.Category;
                                    elements.Add(oElement);
                                }
                                else
                                {
                                    elements.Add(oElement);
                                    chooseNewParameter = true;
                                }
                            }
                        }

                    }

                    if (category != null)
                    {
                        // No row had the column's parameter, so a text parameter must be chosen.
                        if (elements.Count == 0)
                        {
                            chooseNewParameter = true;
                        }

                        if (chooseNewParameter)
                        {
                            parameterName = ExtentionsSmartBrowser.Common.Controls.SortMark.InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
                        }

                        return true;
                    }


                    return false;
                }

               
                // Several rows, or cells spread over several rows and columns: every element with
                // a category is collected, all must share one category, and the target always
                // comes from GetTextParameter.
                if (dg.SelectedRows.Count > 1 || !DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                     List<DataGridViewRow> selectedRows = DataGridViewUtilities.GetSelectedRows(dg);

                    foreach (DataGridViewRow row in selectedRows)
                    {
                        oElement = Utils.GetElementFromDataGridRow(dg, row, doc);

                        // Elements with no category are skipped, so they never reach the copy.
                        if (oElement.Category != null)
                        {
                            elements.Add(oElement);

                            if (category == null)
                            {
                                category = oElement.Category;
                            }
                            else if (category.Id != oElement.Category.Id)
                            {
                                return false; 
                            }
                        }
                    }

                    if (category != null)
                    {
                        parameterName = ExtentionsSmartBrowser.Common.Controls.SortMark.InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
                        return true;
                    }

                    return false;
                }                

            }
            catch
            {
                // Any exception turns into false, leaving the ref arguments as far as they had
                // been filled.
                return false;
            }

            // Reached when the selection fits none of the shapes above.
            return false;
        }


        /// <summary>
        /// Same selection shapes as CopyHostElementMarkGetDataFromDataGrid, but it never calls
        /// GetTextParameter: it sets chooseNewParameter and leaves picking another parameter to the
        /// caller. A column's parameter counts as usable only when it exists, is writable and has
        /// neededStorageType. Returns true when at least one element was gathered without a
        /// category clash; parameterName is taken from the column only in the single-cell and
        /// one-column shapes and is otherwise left as passed in.
        /// </summary>
        public static bool CopyHostElementMarkGetDataFromDataGridREFACTORED(out bool chooseNewParameter, ref Category category, ref string parameterName, ref List<Element> elements, ref DataGridView dg, Document doc, StorageType neededStorageType)
        {
            try
            {
                // The out flag is set first so every return inside the try has a value for it.
                chooseNewParameter = false;

                Element oElement = null;
                Parameter oParameter = null;

                elements = new List<Element>();

                if (dg.SelectedCells.Count == 1)
                {
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;

                    DataGridViewRow row = dg.Rows[dg.SelectedCells[0].RowIndex];
                    oElement = Utils.GetElementFromDataGridRow(dg, row, doc);

                    // A row that maps to no element ends the single-cell case with false.
                    if (oElement != null)
                    {
                        oParameter = oElement.get_Parameter(parameterName);

                        elements.Add(oElement);

                        // An unusable parameter (missing, read-only or of another storage type)
                        // raises the flag, but the element stays in the list so it can still be
                        // written through another parameter.
                        if (!IsParameterValid(oParameter, neededStorageType))
                        {
                            category = oElement.Category;                            
                            chooseNewParameter = true;
                        }

                        // Together with the step above, category ends as the element's category,
                        // except when the parameter is usable and the element has none, in which
                        // case the caller's value is kept.
                        if (oElement.Category != null)
                        {
                            category = oElement.Category;
                        }

                        // True even when category ended up null; the caller has to check it.
                        return true;
                    }

                    return false;
                }

    
                // Whole row or cells on one row: no column names a parameter, so the flag is
                // always raised and parameterName is left as passed in.
                if (dg.SelectedRows.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                    DataGridViewRow row = dg.Rows[dg.SelectedCells[0].RowIndex];
                    oElement = Utils.GetElementFromDataGridRow(dg, row, doc);

                    if (oElement != null)
                    {
                        category = oElement.Category;
                        elements.Add(oElement);
                        chooseNewParameter = true;
                        return true;
                    }
                    return false;

                }
                
                // One column: every element found is added, even one whose parameter is unusable,
                // which only raises the flag. A category clash returns false at once with the list
                // partly filled; e.g. rows of walls, walls, doors stop at the third row.
                if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(dg.SelectedCells))
                {
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    List<DataGridViewRow> selectedRows = DataGridViewUtilities.GetSelectedRows(dg);

                    foreach (DataGridViewRow row in selectedRows)
                    {
                        oElement = Utils.GetElementFromDataGridRow(dg, row, doc);

                        if (oElement != null)
                        {
                            oParameter = oElement.get_Parameter(parameterName);

                            elements.Add(oElement);

                            if (category == null)
                            {
                                category = oElement.Category;
                            }
                            else if (category.Id.IntegerValue != oElement.Category.Id.IntegerValue)
                            {
                                return false;
                            }

                            if (!IsParameterValid(oParameter, neededStorageType))
                            {
                                chooseNewParameter = true;
                            }

                        }

                    }

                    // False only when no selected row maps to an element.
                    if (elements.Count == 0)
                    {
                        return false;
                    }

                    return true;
                }

               
                // Several rows or scattered cells: no one column applies, so once any element is
                // gathered the flag is raised and parameterName stays as passed in.
                if (dg.SelectedRows.Count > 1 || !DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                     List<DataGridViewRow> selectedRows = DataGridViewUtilities.GetSelectedRows(dg);

                    foreach (DataGridViewRow row in selectedRows)
                    {
                        oElement = Utils.GetElementFromDataGridRow(dg, row, doc);

                        if (oElement != null)
                        {
                            if (category == null)
                            {
                                category = oElement.Category;
                            }
                            else if (category.Id.IntegerValue != oElement.Category.Id.IntegerValue)
                            {
                                return false;
                            }

                            elements.Add(oElement);
                        }
                    }

                    if (elements.Count == 0)
                    {
                        return false;
                    }
                    else
                    {
                        chooseNewParameter = true;
                        return true;
                    }
                }                

            }
            catch
            {
                // The flag is assigned again because the compiler can't assume the assignment at
                // the top of the try ran before the exception.
                chooseNewParameter = false;
                return false;
            }

            // Reached when the selection fits none of the shapes above.
            return false;
        }

        /// <summary>
        /// Same flow as the StorageType overload, except usability is judged by the parameter
        /// definition's ParameterType, which can tell apart parameters that share a storage type,
        /// such as a Length and a Number parameter both stored as double.
        /// </summary>
        public static bool CopyHostElementMarkGetDataFromDataGridREFACTORED(out bool chooseNewParameter, ref Category category, ref string parameterName, ref List<Element> elements, ref DataGridView dg, Document doc, ParameterType neededParameterType)
        {
            try
            {
                chooseNewParameter = false;

                Element oElement = null;
                Parameter oParameter = null;

                elements = new List<Element>();

                if (dg.SelectedCells.Count == 1)
                {
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;

                    DataGridViewRow row = dg.Rows[dg.SelectedCells[0].RowIndex];
                    oElement = Utils.GetElementFromDataGridRow(dg, row, doc);

                    if (oElement != null)
                    {
                        oParameter = oElement.get_Parameter(parameterName);

                        elements.Add(oElement);

                        // Missing, read-only or of another ParameterType raises the flag; the
                        // element is kept either way.
                        if (!IsParameterValid(oParameter, neededParameterType))
                        {
                            category = oElement.Category;
                            chooseNewParameter = true;
                        }

                        if (oElement.Category != null)
                        {
                            category = oElement.Category;
                        }

                        return true;
                    }

                    return false;
                }

              
                if (dg.SelectedRows.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                    DataGridViewRow row = dg.Rows[dg.SelectedCells[0].RowIndex];
                    oElement = Utils.GetElementFromDataGridRow(dg, row, doc);

                    if (oElement != null)
                    {
                        category = oElement.Category;
                        elements.Add(oElement);
                        chooseNewParameter = true;
                        return true;
                    }
                    return false;

                }
                
                if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(dg.SelectedCells))
                {
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    List<DataGridViewRow> selectedRows = DataGridViewUtilities.GetSelectedRows(dg);

                    foreach (DataGridViewRow row in selectedRows)
                    {
                        oElement = Utils.GetElementFromDataGridRow(dg, row, doc);

                        if (oElement != null)
                        {
                            oParameter = oElement.get_Parameter(parameterName);

                            elements.Add(oElement);

                            if (category == null)
                            {
                                category = oElement.Category;
                            }
                            else if (category.Id.IntegerValue != oElement.Category.Id.IntegerValue)
                            {
                                return false;
                            }

                            // Each row's parameter is checked on its own; one unusable row is
                            // enough to raise the flag for the whole selection.
                            if (!IsParameterValid(oParameter, neededParameterType))
                            {
                                chooseNewParameter = true;
                            }

                        }

                    }

                    if (elements.Count == 0)
                    {
                        return false;
                    }

                    return true;
                }

              
                if (dg.SelectedRows.Count > 1 || !DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                     List<DataGridViewRow> selectedRows = DataGridViewUtilities.GetSelectedRows(dg);

                    foreach (DataGridViewRow row in selectedRows)
                    {
                        oElement = Utils.GetElementFromDataGridRow(dg, row, doc);

                        if (oElement != null)
                        {
                            if (category == null)
                            {
                                category = oElement.Category;
                            }
                            else if (category.Id.IntegerValue != oElement.Category.Id.IntegerValue)
                            {
                                return false;
                            }

                            elements.Add(oElement);
                        }
                    }

                    if (elements.Count == 0)
                    {
                        return false;
                    }
                    else
                    {
                        chooseNewParameter = true;
                        return true;
                    }
                }                

            }
            catch
            {
                chooseNewParameter = false;
                return false;
            }

            return false;
        }

        /// <summary>
        /// Variant with no type requirement: a parameter is usable when it exists and is writable.
        /// In the one-column shape, rows whose element lacks the column's parameter are skipped
        /// entirely and take no part in the category check, so a selection where no row has it
        /// returns false.
        /// </summary>
        public static bool CopyHostElementMarkGetDataFromDataGridREFACTORED(out bool chooseNewParameter, ref Category category, ref string parameterName, ref List<Element> elements, ref DataGridView dg, Document doc)
        {
            try
            {
                chooseNewParameter = false;

                Element oElement = null;
                Parameter oParameter = null;

                elements = new List<Element>();

                if (dg.SelectedCells.Count == 1)
                {
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;

                    DataGridViewRow row = dg.Rows[dg.SelectedCells[0].RowIndex];
                    oElement = Utils.GetElementFromDataGridRow(dg, row, doc);

                    if (oElement != null)
                    {
                        oParameter = oElement.get_Parameter(parameterName);

                        elements.Add(oElement);

                        // Missing or read-only raises the flag; the element is still kept.
                        if (!IsParameterValid(oParameter))
                        {
                            category = oElement.Category;
                            chooseNewParameter = true;
                        }

                        if (oElement.Category != null)
                        {
                            category = oElement.Category;
                        }

                        return true;
                    }

                    return false;
                }

              
                if (dg.SelectedRows.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                    DataGridViewRow row = dg.Rows[dg.SelectedCells[0].RowIndex];
                    oElement = Utils.GetElementFromDataGridRow(dg, row, doc);

                    if (oElement != null)
                    {
                        category = oElement.Category;
                        elements.Add(oElement);
                        chooseNewParameter = true;
                        return true;
                    }
                    return false;

                }
                
                if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(dg.SelectedCells))
                {
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    List<DataGridViewRow> selectedRows = DataGridViewUtilities.GetSelectedRows(dg);

                    foreach (DataGridViewRow row in selectedRows)
                    {
                        oElement = Utils.GetElementFromDataGridRow(dg, row, doc);

                        if (oElement != null)
                        {
                            oParameter = oElement.get_Parameter(parameterName);

                            // Only elements that have the column's parameter are collected and
                            // compared by category.
                            if (oParameter != null)
                            {
                                elements.Add(oElement);

                                if (category == null)
                                {
                                    category = oElement.Category;
                                }
                                else if (category.Id.IntegerValue != oElement.Category.Id.IntegerValue)
                                {
                                    return false;
                                }

                                if (!IsParameterValid(oParameter))
                                {
                                    chooseNewParameter = true;
                                }
                            }


                        }

                    }

                    // Empty when no row's element had the parameter.
                    if (elements.Count == 0)
                    {
                        return false;
                    }

                    return true;
                }

                
                if (dg.SelectedRows.Count > 1 || !DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                     List<DataGridViewRow> selectedRows = DataGridViewUtilities.GetSelectedRows(dg);

                    foreach (DataGridViewRow row in selectedRows)
                    {
                        oElement = Utils.GetElementFromDataGridRow(dg, row, doc);

                        if (oElement != null)
                        {
                            if (category == null)
                            {
                                category = oElement.Category;
                            }
                            else if (category.Id.IntegerValue != oElement.Category.Id.IntegerValue)
                            {
                                return false;
                            }

                            elements.Add(oElement);
                        }
                    }

                    if (elements.Count == 0)
                    {
                        return false;
                    }
                    else
                    {
                        chooseNewParameter = true;
                        return true;
                    }
                }                

            }
            catch
            {
                chooseNewParameter = false;
                return false;
            }

            return false;
        }

        /// <summary>
        /// Single-cell helper for CopyHostElementMarkGetDataFromDataGrid. When the element has the
        /// named parameter, it goes into the list once, through the writable or read-only step at
        /// the end, and the flag is raised if the parameter is not a String or is read-only; an
        /// element without the parameter leaves the list empty, which the caller turns into a
        /// request for a new parameter.
        /// </summary>
        private static void NewMethod(ref Category category, string parameterName, List<Element> elements, ref bool chooseNewParameter, Element oElement)
        {
            if (oElement.Category != null)
            {
                category = oElement.Category;
            }

            StorageType neededStorageType = StorageType.None;
            if (oElement != null)
            {
                Parameter p = oElement.get_Parameter(parameterName);
                if (p != null)
                {


                    // Marks are strings, so a parameter stored as anything else requests another
                    // target.
                    if (p.StorageType != StorageType.String)
                    {
                        chooseNewParameter = true;
                    }

                    if (neededStorageType == StorageType.None)
                    {
                        neededStorageType = p.StorageType;
                    }

                    if (p.StorageType != neededStorageType)
                    {
                        elements.Add(oElement);
                        chooseNewParameter = true;
                    }

                    // A writable parameter also confirms the category; a read-only one keeps the
                    // element but requests another target.
                    if (!p.IsReadOnly)
                    {
                        category = oElement.Category;
                        elements.Add(oElement);
                    }
                    else
                    {
                        elements.Add(oElement);
                        chooseNewParameter = true;
                    }
                }
            }
        }

        /// <summary>
        /// Usable means present, writable and stored as needeStorageType; e.g. a writable Double
        /// parameter checked against String gives false, and so does a read-only String one.
        /// </summary>
        private static bool IsParameterValid(Parameter oParameter, StorageType needeStorageType)
        {
            if (oParameter != null)
            {
                if (oParameter.StorageType != needeStorageType)
                {
                    return false;
                }

                if (!oParameter.IsReadOnly)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Like the StorageType check, but compares the definition's ParameterType, so the test is
        /// stricter than a storage-type match.
        /// </summary>
        private static bool IsParameterValid(Parameter oParameter, ParameterType needeParameterType)
        {
            if (oParameter != null)
            {                              
                if (oParameter.Definition.ParameterType != needeParameterType)
                {
                    return false;
                }

                if (!oParameter.IsReadOnly)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Only presence and writability count: null or read-only gives false, any writable
        /// parameter gives true.
        /// </summary>
        private static bool IsParameterValid(Parameter oParameter)
        {
            if (oParameter != null)
            {                
                if (!oParameter.IsReadOnly)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true only when every element lives in the active UI document and has host data
        /// with a host id; the first element that fails ends the check with false, and an empty
        /// list gives true.
        /// </summary>
        public static bool SetCopyHostElementMarkMenu(List<Element> elements, ExternalCommandData commandData)
        {
            foreach (Element e in elements)
            {
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, e.Document))
                {
                    return false;
                }

                ElementInfoCS eInfo = ElementInfoCS.GetHostData(e);

                if (eInfo == null)
                {
                    return false;
                }

                if (eInfo.HostID == null)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
