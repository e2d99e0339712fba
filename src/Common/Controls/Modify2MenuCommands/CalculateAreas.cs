/*
 * Decides whether the calculate-areas menu applies to a set of elements and gathers that command's
 * input from a data grid selection. Both menu checks require every element to be in the active UI
 * document, to have a category and to be a window or door; the ElementInfoCS variant also accepts
 * generic models. CalculateAreasGetDataFromDataGrid picks a branch by selection shape, resolves
 * grid rows to elements, requires them to share one category, and hands back through its ref
 * arguments the category, the elements and the parameter name to write. When the selected column
 * cannot take an area, InstaceTextParametersGetter supplies the parameter name instead.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands
{
	public class CalculateAreas
    {
        /// <summary>
        /// True only when all elements pass: an element outside the active UI document or without a
        /// category ends the scan with false at once, and each window, door or generic model adds
        /// one to isRoom. An empty list gives false because isRoom must be non-zero. Example: two
        /// doors and a wall give isRoom 2 against a count of 3, so false.
        /// </summary>
        public static bool SetCalculateAreasMenu2(List<ElementInfoCS> elements, ExternalCommandData commandData)
        {
            int isRoom = 0;
            foreach (var item in elements)
            {
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, item.Element.Document))
                    return false;
                if (item.Element.Category == null)
                    return false;
                if (item.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows
                    || item.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors
                    || item.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel)
                    isRoom++;
            }
            if (isRoom == elements.Count && isRoom != 0)
                return true;
            
            return false;
        }
        /// <summary>
        /// Same rule over plain elements, but only windows and doors count, so a generic model here
        /// makes the result false.
        /// </summary>
        public static bool SetCalculateAreasMenu(List<Element> elements, ExternalCommandData commandData)
        {
            int isRoom = 0;
            foreach (var item in elements)
            {
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, item.Document))
                    return false;
                if (item.Category == null)
                    return false;
                if (item.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows || item.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                    isRoom++;
            }
            if (isRoom == elements.Count && isRoom != 0)
                return true;

            return false;
        }
        /// <summary>
        /// Returns false when no category results or on any exception, otherwise true. The category
        /// argument keeps the caller's value until an element's category replaces it, so in the
        /// multi-row branches a non-null incoming category must match each row's category.
        /// </summary>
        public static bool CalculateAreasGetDataFromDataGrid(ref Autodesk.Revit.DB.Category category, ref string parameterName,
                                                                ref List<Autodesk.Revit.DB.Element> elements,
                                                                ref System.Windows.Forms.DataGridView dg, Autodesk.Revit.DB.Document doc)
        {
            // Passed to InstaceTextParametersGetter in every branch that replaces the parameter
            // name.
            string componentName = ConfigAppDomain.GetComponentName();
            try
            {                
                // One cell: the target parameter is named by that cell's column and read from the
                // row's element.
                if (dg.SelectedCells.Count == 1)
                {
                    bool readOnly = false; ;
                    Element element = null;
                    elements = new List<Element>();

                    //для той же категории
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    System.Windows.Forms.DataGridViewRow row = dg.Rows[dg.SelectedCells[0].RowIndex];

                    element = Utils.GetElementFromDataGridRow(dg, row, doc);
                    // A row that does not resolve to an element gives false.
                    if (element == null) return false;
                    if (element.Category != null)
                    {
                        category = element.Category;                        
                    }

                    Autodesk.Revit.DB.StorageType storageType = Autodesk.Revit.DB.StorageType.None;

                        if (element != null)
                        {
                            Parameter p = element.get_Parameter(parameterName);
                            if (p != null)
                            {
                                // A column whose parameter is not of Area type, such as a text
                                // column, cannot take the result, so the name is replaced later.
                                if (p.Definition.ParameterType != Autodesk.Revit.DB.ParameterType.Area)
                                    readOnly = true;

                                if (storageType == Autodesk.Revit.DB.StorageType.None)
                                    storageType = p.StorageType;

                                if (p.StorageType != storageType)
                                    readOnly = true;

                                // A read-only parameter still puts the element in the list but
                                // forces the name replacement.
                                if (!p.IsReadOnly)
                                {
                                    category = element.Category;
                                    elements.Add(element);
                                }
                                else
                                {
                                    elements.Add(element);
                                    readOnly = true;
                                }
                                
                            }
                        }
                        
                    if (category != null)
                    {
                        // The list is empty when the element has no parameter of the column's
                        // name, which also forces the replacement.
                        if (elements.Count == 0)
                            readOnly = true;

                        if (readOnly)
                        {                            
                            // parameterName is overwritten with the getter's result for this
                            // category and the Area type; true is returned either way.
                            parameterName = InstaceTextParametersGetter.GetParameter(doc, category,
                                                                                          componentName,
                                                                                           Autodesk.Revit.DB.ParameterType.Area, "");
                            return true;                            
                        }
                        else
                            return true;
                    }

                    // Reached only when neither the element nor the caller gave a category.
                    return false;
                }
                else if (dg.SelectedRows.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                    // One selected row, or several cells in one row: no single column marks a
                    // target, so the element of the first selected cell's row is used and the name
                    // always comes from InstaceTextParametersGetter.
                    Element element = null;
                    elements = new List<Element>();
                    System.Windows.Forms.DataGridViewRow row = dg.Rows[dg.SelectedCells[0].RowIndex];
                    element = Utils.GetElementFromDataGridRow(dg, row, doc);
                    if (element == null) return false;
                    if (element.Category != null)
                    {
                        category = element.Category;
                    }
                    if (category != null)
                    {
                        elements.Add(element);

                        parameterName = InstaceTextParametersGetter.GetParameter(doc, category,
                                                                                      componentName,
                                                                                       Autodesk.Revit.DB.ParameterType.Area, "");
                        return true;
                    }

                    return false;                    
                }
                else if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(dg.SelectedCells))
                {
                    // Cells in one column: the column name is the target, and each selected row is
                    // resolved and checked as in the single-cell case.
                    Element element = null;
                    bool readOnly = false; ;
                    elements = new List<Element>();

                    //для той же категории
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    // Rows that do not resolve to an element are skipped.
                    List<System.Windows.Forms.DataGridViewRow> selectedRows = DataGridViewUtilities.GetSelectedRows(dg);
                    foreach (System.Windows.Forms.DataGridViewRow row in selectedRows)
                    {
                        element = Utils.GetElementFromDataGridRow(dg, row, doc);
                        if (element != null)
                        {
                            if (element.Category != null)
                            {
                                
                                // The first category found is kept; a row of another category
                                // makes the whole call return false, e.g. a door row after a
                                // window row.
                                if (category == null)
                                    category = element.Category;
                                else if (category.Id != element.Category.Id)
                                    return false;
                            }

                            Autodesk.Revit.DB.StorageType storageType = Autodesk.Revit.DB.StorageType.None;

                                if (element != null)
                                {
                                    Parameter p = element.get_Parameter(parameterName);
                                    if (p != null)
                                    {
                                        if (p.Definition.ParameterType != Autodesk.Revit.DB.ParameterType.Area)
                                            readOnly = true;

                                        if (storageType == Autodesk.Revit.DB.StorageType.None)
                                            storageType = p.StorageType;

                                        if (p.StorageType != storageType)
                                            readOnly = true;

                                        // Elements lacking the column's parameter stay out of the
                                        // list; one non-Area or read-only parameter anywhere in
                                        // the column forces the name replacement for all.
                                        if (!p.IsReadOnly)
                                        {
                                            category = element.Category;
                                            elements.Add(element);
                                        }
                                        else
                                        {
                                            elements.Add(element);
                                            readOnly = true;
                                        }

                                    }
                                }
                        }
                    }
                    // As with one cell, an empty list or any read-only mark replaces the name, and
                    // true is returned either way.
                    if (category != null)
                    {
                        if (elements.Count == 0)
                            readOnly = true;

                        if (readOnly)
                        {
                            parameterName = InstaceTextParametersGetter.GetParameter(doc, category,
                                                                                          componentName,
                                                                                           Autodesk.Revit.DB.ParameterType.Area, "");
                            return true;                            
                        }
                        return true;
                        
                    }
                    return false;
                }
                else
                {
                    
                    // Any other selection, such as cells spread over rows and columns: every row
                    // with a categorised element is collected, all categories must match, and the
                    // name always comes from the getter.
                    Element element = null;
                    elements = new List<Element>();
                    List<System.Windows.Forms.DataGridViewRow> selectedRows = DataGridViewUtilities.GetSelectedRows(dg);
                    foreach (System.Windows.Forms.DataGridViewRow row in selectedRows)
                    {
                        element = Utils.GetElementFromDataGridRow(dg, row, doc);
                        if (element != null)
                        {
                            if (element.Category != null)
                            {
                                // The element is added before the category comparison, so on a
                                // mismatch false is returned while the list holds the rows
                                // collected so far.
                                elements.Add(element);
                                if (category == null)
                                    category = element.Category;
                                else if (category.Id != element.Category.Id)
                                    return false;
                            }
                        }
                    }
                    if (category != null)
                    {
                        parameterName = InstaceTextParametersGetter.GetParameter(doc, category,
                                                                                          componentName,
                                                                                           Autodesk.Revit.DB.ParameterType.Area, "");                                                           
                        return true;
                    }
                    return false;
                    
                }
            }                
            catch
            {
                // Any exception while reading the grid or parameters gives false; the ref
                // arguments keep whatever was assigned before it.
                return false;
            }
        }
    }
}
