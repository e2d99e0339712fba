/*
 * Builds the grid data for a compact element browser from an input table whose key column holds
 * Revit elements. The output has one typed column per selected parameter and one row per element.
 * Along the way it records on the browser every parameter name seen and the names shared by all
 * elements. The constructors only pass their arguments to the base controller, and the two static
 * factories produce two-column input schemas. BuildTable reads the input twice, first to collect
 * parameter metadata and then to fill values, writing the browser's allParameters,
 * commonParameters, hiddenColumns and selectedParameters as it goes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using Ac.Gui;
using Ac.Gui.Forms ;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    public class ElementInfoControler4SelectedParametersCompact : ElementInfoControler4SelectedParameters  
    {
        private bool showProgressBar;

        public ElementInfoControler4SelectedParametersCompact(
               string ParametersFileName,
               string GroupingsFileName) : base(ParametersFileName, GroupingsFileName) 
        {}

        public ElementInfoControler4SelectedParametersCompact(string ParametersFileName,
                   string GroupingsFileName,
                  BuiltInParameter[] defaultParameters,
                  BuiltInParameter[] defaultGrouping,
                  List<ElementInfoCS> allElements) : base(ParametersFileName,
                   GroupingsFileName, defaultParameters,  defaultGrouping,   allElements)
        { }

        public ElementInfoControler4SelectedParametersCompact(string ParametersFileName,
                   string GroupingsFileName,
                  BuiltInParameter[] defaultParameters,
                  BuiltInParameter[] defaultGrouping,
                  DataTable dataTable,
                  string elementColumnName) : base(ParametersFileName,
                   GroupingsFileName, defaultParameters,  defaultGrouping,   dataTable,  elementColumnName)
        { }

        /// <summary>
        /// Creates an empty input table whose key column holds ElementInfoCS objects; BuildTable
        /// casts that column to Element, so it takes tables shaped like CreateDataTable instead.
        /// </summary>
        public static DataTable CreateDataTableElementInfoCS()
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add(GlobalConstantsBid.BidBrowserField_AGAElementHid, typeof(ElementInfoCS));
            dataTable.Columns.Add("AGAElementHIDParameters", typeof(HashSet<string>));

            return dataTable;
        }

        public static DataTable CreateDataTable()
        {
            DataTable dataTable = new DataTable();
            // The key column is typed Element, matching the cast BuildTable makes on every row;
            // the second column holds a set of parameter names per row.
            dataTable.Columns.Add(GlobalConstantsBid.BidBrowserField_AGAElementHid, typeof(Element));
            dataTable.Columns.Add("AGAElementHIDParameters", typeof(HashSet<string>));

            return dataTable;
        }

        public DataTable BuildTable(DataTable data,
                                   ElementBrowserCompact elementBrowser,
                                    String[] fields2copy,
                                    bool disposeDataAfterProceed)
        {
            bool isFirst = false;
            // Both dictionaries are replaced on each call, so results of an earlier build are
            // discarded rather than merged.
            elementBrowser.allParameters = new Dictionary<string, ParameterInfo>();
       
            elementBrowser.commonParameters = new Dictionary<string, ParameterInfo>(); 

            DataTable dataTable = new DataTable();

            foreach (DataColumn col in data.Columns)
            {
           // Every input column is carried over with its type, hidden in the browser and marked
           // selected once, so the values copied through fields2copy have a place in the output.
           dataTable.Columns.Add(col.ColumnName, col.DataType);
                 elementBrowser.hiddenColumns.Add(col.ColumnName);
                   if (!elementBrowser.selectedParameters.Contains(col.ColumnName))
                    {
                        elementBrowser.selectedParameters.Add(col.ColumnName);
                    }
                }


      
            if (showProgressBar)
            {
                Ac.Gui.Forms.Progress.Show(true);
                Ac.Gui.Forms.Progress.ProgressMargue();
                Ac.Gui.Forms.Progress.ShowCancelButton();
            }

 

            HashSet<string> listParameterInfoElement = new HashSet<string>();
            string propName;
            // The loop body runs at most once: the unconditional break at its end exits after one
            // pass, and the earlier breaks leave as soon as the user cancels.
            while (!showProgressBar || !Progress.WasTerminatedByUser)
            {
                foreach (DataRow dataRow in data.Rows)
                {
                    Element element = dataRow[GlobalConstantsBid.BidBrowserField_AGAElementHid] as Element; 

                    // Reused for each row; it collects the names this element has on itself and on
                    // its type, for the common-parameter check below.
                    listParameterInfoElement.Clear();

                    foreach (Parameter parameter in element.Parameters)
                    {
                        if (!elementBrowser.allParameters.ContainsKey(parameter.Definition.Name))
                        {
                            // The first element to show a name decides its ParameterInfo: true is
                            // passed for a name first seen on an instance, and false for one first
                            // seen on a type.
                            elementBrowser.allParameters.Add(parameter.Definition.Name, new ParameterInfo(parameter, true));
                        }

                        listParameterInfoElement.Add(parameter.Definition.Name);
                    }

                    // When the type id resolves to no element, only the instance parameters count
                    // for this row.
                    ElementId idType = element.GetTypeId();
                    Element elementType = element.Document.GetElement(idType);
                    if (elementType != null)
                    {
                        foreach (Parameter parameter in elementType.Parameters)
                        {
                            if (!elementBrowser.allParameters.ContainsKey(parameter.Definition.Name))
                            {
                                elementBrowser.allParameters.Add(parameter.Definition.Name, new ParameterInfo(parameter, false));
                            }

                            listParameterInfoElement.Add(parameter.Definition.Name);
                        }
                    }

                    // commonParameters ends up as the intersection of names across rows. The first
                    // row seeds it from allParameters, which at that point holds only that row's
                    // names, and each later row removes what it lacks. Example: rows with {A,B,C}
                    // and {A,C,D} leave common {A,C} and all {A,B,C,D}.
                    if (!isFirst)
                    {
                        foreach (string key in elementBrowser.allParameters.Keys.ToList<string>())
                        {
                            elementBrowser.commonParameters.Add(key, elementBrowser.allParameters[key]);
                        }

                        isFirst = true;
                    }
                   else
                    {
                        // Keys are copied to a list first because removing from a dictionary while
                        // enumerating it throws.
                        foreach (string parametrName in elementBrowser.commonParameters.Keys.ToList<string>())
                        {
                            if (!listParameterInfoElement.Contains(parametrName))
                                elementBrowser.commonParameters.Remove(parametrName);
                        }
                    }

                    if (showProgressBar && Progress.WasTerminatedByUser) break;
                }

                if (showProgressBar && Progress.WasTerminatedByUser) break;

                // Only parameters that were both seen and selected become columns, typed by
                // storage: Yes/No integers as Boolean, other integers as Int32, doubles as Double,
                // and strings and element ids as String.
                foreach (ParameterInfo parameter in elementBrowser.allParameters.Values)
                {
                    if (elementBrowser.selectedParameters.Contains(parameter.Name))
                    {
                        switch (parameter.StorageType)
                        {
                            case StorageType.Integer:
                                if (parameter.ParameterType == ParameterType.YesNo)
                                    dataTable.Columns.Add(parameter.Name, typeof(Boolean));
                                else
                                    dataTable.Columns.Add(parameter.Name, typeof(Int32));
                                break;
                            case StorageType.Double:
                                dataTable.Columns.Add(parameter.Name, typeof(Double));
                                break;
                            case StorageType.String:
                                dataTable.Columns.Add(parameter.Name, typeof(String));
                                break;
                            case StorageType.ElementId:
                                dataTable.Columns.Add(parameter.Name, typeof(String));
                                break;
                        }
                    }
                }
                Dictionary<string, Parameter> listParameterElement = new Dictionary<string, Parameter>();
                foreach (DataRow dataRow in data.Rows)
                {
                    Element element = dataRow[GlobalConstantsBid.BidBrowserField_AGAElementHid] as Element;

                    // Names of this element's writable instance parameters, stored in the row; it
                    // is later trimmed of element-id parameters and of any parameter whose value
                    // could not be read.
                    HashSet<string> listParameterInfoElementNew = new HashSet<string>();
                    listParameterElement.Clear();

                    foreach (Parameter parameter in element.Parameters)
                    {
                        // Instance parameters are added before type parameters, so when both share
                        // a name the instance value is the one written to the row.
                        if (!listParameterElement.ContainsKey(parameter.Definition.Name))
                        {
                            listParameterElement.Add(parameter.Definition.Name, parameter);
                            if (!parameter.IsReadOnly)
                            {
                                listParameterInfoElementNew.Add(parameter.Definition.Name);
                            }
                        }
                    }

                    ElementId idType = element.GetTypeId();
                    Element elementType = element.Document.GetElement(idType);
                    if (elementType != null)
                    {
                        foreach (Parameter parameter in elementType.Parameters)
                        {
                            if (!listParameterElement.ContainsKey(parameter.Definition.Name))
                            {
                                listParameterElement.Add(parameter.Definition.Name, parameter);
                            }
                        }
                    }
                    
                    DataRow row = dataTable.NewRow();
                    row["AGAElementHid"] = element;
                    row["AGAElementHIDParameters"] = listParameterInfoElementNew;

                    // Each listed field must exist in the input row; the output has it because
                    // every input column was copied above.
                    foreach (string fieldString  in fields2copy     )
                    row[fieldString] = dataRow[fieldString] ;

                    foreach (Parameter parameter in listParameterElement.Values)
                    {
                        try
                        {
                            // Unselected parameters have no column, so they are skipped before any
                            // value is read.
                            if (!elementBrowser.selectedParameters.Contains(parameter.Definition.Name))
                                continue;
                            switch (parameter.StorageType)
                            {
                                case StorageType.Integer:
                                    // A Yes/No value becomes true for any integer above zero, so 1
                                    // gives true and 0 gives false.
                                    if (parameter.Definition.ParameterType == ParameterType.YesNo)
                                        row[parameter.Definition.Name] = parameter.AsInteger() > 0 ? true : false;
                                    else
                                        row[parameter.Definition.Name] = parameter.AsInteger();
                                    break;
                                case StorageType.Double:

                                    double value = MyUnit.CovertFromAPI(parameter.DisplayUnitType, parameter.AsDouble());
                                    // Rounding depends on size: 12.345 gives 12.3, 3.14159 gives
                                    // 3.14, 0.123456 gives 0.1235 and 0.001234567 gives 0.001235.
                                    // Zero and negative values take the six-digit branch.
                                    if (value > 10) value = Math.Round(value, 1);
                                    else if (value > 1) value = Math.Round(value, 2);
                                    else if (value > 0.01) value = Math.Round(value, 4);
                                    else value = Math.Round(value, 6);

                                    row[parameter.Definition.Name] = value;
                                    break;
                                case StorageType.String:
                                    row[parameter.Definition.Name] = parameter.AsString();
                                    break;
                                case StorageType.ElementId:
                                    ElementId id = parameter.AsElementId();
                                    // Non-negative ids are shown as the referenced element's name;
                                    // null or negative ids give an empty string.
                                    if (id != null && id.IntegerValue >= 0)
                                    {
                                        Element element2 = element.Document.GetElement(id);
                                        row[parameter.Definition.Name] = element2.Name;
                                    }
                                    else
                                    {
                                        row[parameter.Definition.Name] = "";
                                    }
                                    // Element-id parameters are always removed from the writable
                                    // set; their cell holds the referenced name, not the id.
                                    listParameterInfoElementNew.Remove(parameter.Definition.Name);
                                        break;
                            }
                        }
                        catch (Exception)
                        {
                            // Any read failure leaves the cell empty and drops the name from the
                            // writable set instead of aborting the row.
                            listParameterInfoElementNew.Remove(parameter.Definition.Name);
                        }
                    }

                    dataTable.Rows.Add(row);

                    if (Progress.WasTerminatedByUser) break;
                }
                break;
            }

            if (showProgressBar) Progress.Hide();

            // When the progress bar was shown and the user cancelled, the result is null and the
            // input table is left undisposed.
            if (showProgressBar && Progress.WasTerminatedByUser) return null;

            if (disposeDataAfterProceed)
            {
                // Only the local reference is cleared; the caller's variable still points to the
                // disposed input table.
                data.Dispose();
                data = null;
                GC.Collect();
            }

            return dataTable;
        }
    }
}
