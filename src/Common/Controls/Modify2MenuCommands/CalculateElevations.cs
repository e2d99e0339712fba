/*
 * Writes elevations computed by CalculateCoordinates into a numeric parameter of Revit elements.
 * It also works out, from a DataGridView selection, which elements, category and parameter name
 * such a calculation should use. The code string picks the value: B and T give shared bottom and
 * top, PB and PT give project bottom and top, and any other code writes 0. CalculateElevationss
 * reports progress and accepts writable Number or Length parameters; RecalculateElevations is
 * silent and accepts Number only. The grid method returns results through ref arguments and
 * returns false when the selection has no category or spans several.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Ac.Gui;
using Ac.Gui.Forms;
using System.Windows.Forms;
using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands
{
    public class CalculateElevations
    {

      /// <summary>
      /// Writes the elevation chosen by code into parameterName on each qualifying element and ends
      /// with ProgressMargue once the loop finishes.
      /// </summary>
      public static void CalculateElevationss(
            string code,
            List<Element> elements,
            string parameterName,
            ExternalCommandData commandData)
        {
            // Sized to the full list because every element, written or skipped, calls ProgressNext
            // once.
            Progress.ProgressInit(elements.Count);

            CalculateCoordinates item = new CalculateCoordinates(commandData, false);


            foreach (Element element in elements)
            {

                Progress.ProgressNext();

                Parameter parameter = element.get_Parameter(parameterName);

                // Elements without the parameter, with a read-only one or with a type other than
                // Number or Length are skipped silently and still use a progress step.
                if (
                    parameter != null
                    && !parameter.IsReadOnly
                    && (parameter.Definition.ParameterType == ParameterType.Number || parameter.Definition.ParameterType == ParameterType.Length)
                    )
                {
                      double val = 0;



                    // An unrecognised code leaves val at 0, and that 0 is still written to the
                    // parameter.
                    switch (code)
                    {


                        case "B":
                            val = item.CalculateSharedElevationBottom(element );
                            break;
                        case "T":
                            val = item.CalculateSharedElevationTop(element);
                            break;
                        case "PB":
                            val = item.CalculateProjectElevationBottom(element);
                            break;
                        case "PT":
                            val = item.CalculateProjectElevationTop(element);
                            break;
                    }
                    // Parameter.Set needs an open Revit transaction, which this method does not
                    // start, so the caller must hold one.
                    parameter.Set(val);
                }
            }
            Progress.ProgressMargue();
        }


      
            /// <summary>
            /// Returns false as soon as one element's document is not the active UI document, and
            /// true for an empty list; e.g. a list mixing elements of two open documents gives
            /// false.
            /// </summary>
            public static bool SetCalculateElevationsMenu(List<Element> elements, ExternalCommandData commandData)
        {
            foreach (Element element in elements)
            {
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, element.Document))
                {
                    return false;
                }
            }
            return true;
        }


            /// <summary>
            /// Uses the same code-to-value mapping as CalculateElevationss, but reports no progress
            /// and writes only parameters whose type is Number; Length parameters are left
            /// unchanged.
            /// </summary>
            public static void RecalculateElevations(
            string code,
            List<Element> elements,
            string parameterName,
            ExternalCommandData commandData)
        {

            CalculateCoordinates item = new CalculateCoordinates(commandData, false);


            foreach (Element element in elements)
            {
                Parameter parameter = element.get_Parameter(parameterName);

                if (
                    parameter != null
                    && parameter.Definition.ParameterType == ParameterType.Number
                    )
                {
                    double val = 0;



                    switch (code)
                    {


                        case "B":
                            val = item.CalculateSharedElevationBottom(element);
                            break;
                        case "T":
                            val = item.CalculateSharedElevationTop(element);
                            break;
                        case "PB":
                            val = item.CalculateProjectElevationBottom(element);
                            break;
                        case "PT":
                            val = item.CalculateProjectElevationTop(element);
                            break;
                    }
                    parameter.Set(val);
                }
            }
     
        }


            /// <summary>
            /// Fills category, parameterName and elements from the grid selection and returns
            /// whether a calculation can proceed. Four selection shapes are told apart in order:
            /// one cell, one row, several cells in one column, and anything else. Element ids come
            /// from each row's Id cell cast to int, and any exception returns false. When the
            /// chosen parameter is not usable, parameterName is replaced by the name
            /// InstaceTextParametersGetter.GetParameter returns for the category and the Number
            /// type.
            /// </summary>
            public static bool CalculateElevationsGetDataFromDataGrid(
            ref Category category,
            ref string parameterName,
            ref List<Element> elements,
            ref DataGridView dg,
            Document doc)
        {
            string pluginName = "BID";
            try
            {
                List<DataGridViewRow> dataGridViewRows;
                // A single cell names both the element, from its row, and the parameter, from its
                // column's Name.
                if (dg.SelectedCells.Count == 1)
                {
                    bool definitionTypeOfParameterIsWrong = false;
                    Element element = null;
                    elements = new List<Element>();
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    element = doc.get_Element(new ElementId((int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value));
                    if (element.Category != null)
                    {
                        category = element.Category;
                    }
                    StorageType parameterStorageType = StorageType.None;
                    if (element != null)
                    {
                        Parameter p = element.get_Parameter(parameterName);
                        if (p != null)
                        {
                            // E.g. a selected cell whose parameter is of Text type fails this
                            // test, so parameterName is later swapped for the replacement name.
                            if (p.Definition.ParameterType != ParameterType.Number)
                            {
                                definitionTypeOfParameterIsWrong = true;
                            }
                            if (parameterStorageType == StorageType.None)
                            {
                                parameterStorageType = p.StorageType;
                            }
                            if (p.StorageType != parameterStorageType)
                            {
                                definitionTypeOfParameterIsWrong = true;
                            }

                            // A read-only parameter still keeps the element but marks the
                            // parameter as wrong, so a replacement name is fetched.
                            if (!p.IsReadOnly)
                            {
                                category = element.Category;
                                elements.Add(element);
                            }
                            else
                            {
                                elements.Add(element);
                                definitionTypeOfParameterIsWrong = true;
                            }

                        }
                    }

                    // category may still hold the value passed in when the element has none.
                    if (category != null)
                    {
                        // Reached when the element lacks the parameter: the element is added
                        // anyway and flagged, so a replacement name is fetched.
                        if (elements.Count == 0)
                        {
                            elements.Add(element);
                            definitionTypeOfParameterIsWrong = true;

                        }
                        if (definitionTypeOfParameterIsWrong)
                        {
                            string newpn = InstaceTextParametersGetter.GetParameter(doc, category, pluginName, ParameterType.Number, "");
                            parameterName = newpn;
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
                else if (dg.SelectedRows.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                    Element element = null;
                    // The selected row's element is the only one collected on this path.
                    elements = new List<Element>();
                    element = doc.get_Element(new ElementId((int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value));
                    if (element.Category != null)
                    {
                        category = element.Category;
                    }
                    if (category != null)
                    {
                        elements.Add(element);
                        string newpn = InstaceTextParametersGetter.GetParameter(doc, category, pluginName, ParameterType.Number, "");
                        parameterName = newpn;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(dg.SelectedCells))
                {
                    Element element = null;
                    bool definitionTypeOfParameterIsWrong = false;
                    elements = new List<Element>();
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    dataGridViewRows = DataGridViewUtilities.GetSelectedRows(dg);
                    foreach (DataGridViewRow row in dataGridViewRows)
                    {
                        element = doc.get_Element(new ElementId((int)row.Cells["Id"].Value));
                        if (element.Category != null)
                        {
                            if (category == null)
                            {
                                category = element.Category;
                            }
                            else if (category.Id != element.Category.Id)
                            {
                                return false;
                            }
                        }
                        StorageType parameterStorageType = StorageType.None;
                        if (element != null)
                        {
                            Parameter p = element.get_Parameter(parameterName);
                            if (p != null)
                            {
                                if (p.Definition.ParameterType != ParameterType.Number)
                                {
                                    definitionTypeOfParameterIsWrong = true;
                                }
                                if (parameterStorageType == StorageType.None)
                                {
                                    parameterStorageType = p.StorageType;
                                }
                                if (p.StorageType != parameterStorageType)
                                {
                                    definitionTypeOfParameterIsWrong = true;
                                }
                                // Each element that has the parameter is added, writable or not.
                                // Rows without it are left out, so elements can be empty even when
                                // true is returned.
                                if (!p.IsReadOnly)
                                {
                                    category = element.Category;
                                    elements.Add(element);
                                }
                                else
                                {
                                    elements.Add(element);
                                    definitionTypeOfParameterIsWrong = true;
                                }
                            }
                        }
                    }
                    // E.g. three rows of one category where one parameter is read-only: all three
                    // elements are added, the flag is set, and the name is replaced.
                    if (category != null)
                    {
                        if (elements.Count == 0)
                        {
                            definitionTypeOfParameterIsWrong = true;
                        }
                        if (definitionTypeOfParameterIsWrong)
                        {
                            string newpn = InstaceTextParametersGetter.GetParameter(doc, category, pluginName, ParameterType.Number, "");
                            parameterName = newpn;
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
                else
                {
                    // Several rows, or cells across rows and columns: elements without a category
                    // are dropped, all others must share one category, and the parameter always
                    // comes from GetParameter.
                    if (dg.SelectedRows.Count > 1 || !DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                    {
                        Element element = null;
                        // elements is rebuilt here, as on every other path, so any list passed in
                        // is discarded.
                        elements = new List<Element>();
                        dataGridViewRows = DataGridViewUtilities.GetSelectedRows(dg);
                        foreach (DataGridViewRow row in dataGridViewRows)
                        {
                            element = doc.get_Element(new ElementId((int)row.Cells["Id"].Value));
                            if (element.Category != null)
                            {
                                elements.Add(element);
                                if (category == null)
                                {
                                    category = element.Category;
                                }
                                else if (category.Id != element.Category.Id)
                                {
                                    return false;
                                }
                            }
                        }
                        if (category != null)
                        {
                            string newpn = InstaceTextParametersGetter.GetParameter(doc, category, pluginName, ParameterType.Number, "");
                            parameterName = newpn;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            return false;
        }



    }
}
