/*
 * Backs the grid side of the element browser control. Each grid row carries its element wrapper in
 * the hidden "AGAElementHid" column, and the accessors, row lookups and Revit selection helpers
 * all read from that column. The calculate-value handler collects values of candidate parameters
 * from the visible elements into a matrix and shows a dialog. It then writes the chosen results
 * back to one target parameter according to its storage type. RefreshAllData rebuilds the shared
 * state (_allElements categories, the parameter dictionaries, _dataTable) and initializes the
 * browser from it. Column choices are saved to and loaded from XML, and SetGridMultiLanguage uses
 * them to localize the column headers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.ApplicationServices;

using Ac.Mui;
using Ac.Gui.Forms;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.CalculateValue;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark;
using Autodesk.Revit.Exceptions;
using System.Globalization;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    public partial class ElementBrowserModify2 : UserControl
    {
        /// <summary>
        /// Builds a matrix with one list per candidate parameter and one entry per visible element,
        /// in element order. For example, 3 elements and 2 candidates give 2 lists of 3 values. The
        /// dialog's SelectedCalculatedValues are then applied by position, so entry j goes to
        /// visibleElements[j].
        /// </summary>
        private void miCalculateValue_Click_NEW(object sender, System.EventArgs e)
        {
           
            string parameterName = null;
            List<Element> visibleElements = null;
            
            
            
            DataGridView dataGridView = this.bidBrowser.DataGridView;

            var isMultipleCategories = false;
            Category selectedCategory = null;
            // The helper fills the category, the target parameter name and the visible elements
            // through its ref and out arguments. When it returns false, the handler does nothing.
            if (CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out isMultipleCategories, ref selectedCategory, ref parameterName, ref visibleElements, ref dataGridView, commandData.Application.ActiveUIDocument.Document))
            {
                if (isMultipleCategories)
                {
                    string locString = Ac.Mui.Localization.GetString("globalCaptionSelectWhereToCopy");
                    // When the grid spans several categories, the name taken from the grid is
                    // replaced by the user's pick among the writable text parameters. An empty or
                    // whitespace answer cancels at the next check.
                    parameterName = InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(commandData.Application.ActiveUIDocument.Document, selectedCategory, "", ParameterType.Text, Ac.Mui.Localization.GetString("globalCaptionSelectWhereToCopy"));
                }
                if (string.IsNullOrWhiteSpace(parameterName))
                {
                    return;
                }
                // A single visible element widens the operation to every element of the selected
                // category, so one selected row calculates for the whole category.
                if (visibleElements.Count == 1)
                {
                    visibleElements = GetAllElementsAsElementsForCategory(selectedCategory.Id.IntegerValue);
                }
                if (visibleElements != null)
                {
                    try
                    {
                        // The first element is the template: its target parameter's storage type
                        // filters the candidate list and is passed to the dialog. An empty list
                        // throws here, and the message box below reports it.
                        var elementFrom = visibleElements[0];
                        Parameter valueFromParameterFromHost = ElementInfoCS.GetParameter(elementFrom, parameterName);
                        Parameter valueToParameterFromHost = ElementInfoCS.GetParameter(elementFrom, parameterName);

                        Element objectTypeAsElement = ElementInfoCS.GetObjectTypeAsElement(elementFrom);
                        if (objectTypeAsElement != null)
                        {
                            try
                            {
                                Parameter valueFromParameterFromType = ElementInfoCS.GetParameter(objectTypeAsElement, parameterName);
                                if (valueFromParameterFromType != null)
                                {
                                    StorageType storageType = ElementInfoCS.GetParameter(objectTypeAsElement, parameterName).StorageType;
                                    StorageType storageType2 = ElementInfoCS.GetParameter(objectTypeAsElement, parameterName).StorageType;
                                }
                            }
                            catch { }
                        }

                        // If the first element's instance does not have the target parameter, no
                        // dialog is shown and nothing is written.
                        if (valueFromParameterFromHost != null)
                        {
                            List<List<object>> calculatedValueAsListList = new List<List<object>>();
                            List<KeyValuePair<string, object>> calculatedValueAsPairList;

                            // Candidates are restricted to the target's storage type. Without a
                            // selected category, the first element's category is used.
                            if (selectedCategory != null)
                            {
                                calculatedValueAsPairList = InstaceTextParametersGetter.GetAllVisibleInstanceParametersCalculateValue(commandData.Application.ActiveUIDocument.Document, selectedCategory, valueToParameterFromHost.StorageType);
                            }
                            else
                            {
                                calculatedValueAsPairList = InstaceTextParametersGetter.GetAllVisibleInstanceParametersCalculateValue(commandData.Application.ActiveUIDocument.Document, elementFrom.Category, valueToParameterFromHost.StorageType);
                            }
                            object value = null;
                            for (var i = 0; i <= (calculatedValueAsPairList.Count - 1); i++)
                            {
                                List<object> parameterValue = new List<object>();
                                foreach (var visibleElement in visibleElements)
                                {
                                    value = null;
                                    // Each candidate is looked up on the instance first and then
                                    // on its type, so type parameters still get a value in the
                                    // matrix.
                                    valueFromParameterFromHost = ElementInfoCS.GetParameter(visibleElement, calculatedValueAsPairList[i].Key);

                                    if (valueFromParameterFromHost == null)
                                    {
                                        var visibleType = MyElement.GetObjectTypeAsElement(visibleElement);
                                        valueFromParameterFromHost = ElementInfoCS.GetParameter(visibleType, calculatedValueAsPairList[i].Key);
                                    }

                                    if (valueFromParameterFromHost != null)
                                    {
                                        // Doubles are converted out of internal API units with
                                        // rounding, so the dialog shows display values. Other
                                        // storage types are read as-is.
                                        if (valueFromParameterFromHost.StorageType == StorageType.Double)
                                        {
                                            value = MyUnit.CovertFromApiWithRounding(valueFromParameterFromHost);
                                        }
                                        else
                                        {
                                            value = ElementInfoCS.GetParameterValue(valueFromParameterFromHost);
                                        }
                                    }

                                    // A missing parameter or a null value becomes DBNull.Value,
                                    // which keeps every list exactly as long as visibleElements so
                                    // the columns stay aligned.
                                    if (value == null)
                                    {
                                        value = DBNull.Value;
                                    }

                                    parameterValue.Add(value);
                                }
                                calculatedValueAsListList.Add(parameterValue);
                            }

                            CalculateValue.CalculateValue dialog = new CalculateValue.CalculateValue(calculatedValueAsPairList, calculatedValueAsListList, valueToParameterFromHost.StorageType);
                            if (dialog.ShowDialog() == DialogResult.OK)
                            {
                                // Registers the target parameter as a known and selected column so
                                // the refresh below can show it.
                                AddToAllParametersIfNeeded(parameterName, new List<Element>() { elementFrom });
                                AddToSelectedParameters(parameterName);
                                var calculatedValueAsList = dialog.SelectedCalculatedValues;
                                var index = 0;
                                foreach (var visibleElement in visibleElements)
                                {
                                    valueToParameterFromHost = ElementInfoCS.GetParameter(visibleElement, parameterName);
                                    // The value is set generically first, and the storage-type
                                    // switch below then sets it again from the value's text. If
                                    // parsing fails, only this first set remains.
                                    ElementInfoCS.SetParameterValue(valueToParameterFromHost, calculatedValueAsList[index]);

                                    switch (valueToParameterFromHost.StorageType)
                                    {
                                        case StorageType.Double:
                                            #region StorageType.Double

                                            try
                                            {
                                                double number = 0;
                                                string text = calculatedValueAsList[index].ToString();
                                                // With a comma group separator, commas are stripped
                                                // before parsing: "1,234.5" becomes "1234.5", which
                                                // parses to 1234.5. That number is then converted
                                                // back to API units using the parameter's display
                                                // unit.
                                                if (CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
                                                {
                                                    text = text.Replace(",", "");
                                                }
                                                if (double.TryParse(text, out number))
                                                {
                                                    number = MyUnit.CovertToAPI(number, valueToParameterFromHost.DisplayUnitType);
                                                    valueToParameterFromHost.Set(number);
                                                }
                                            }
                                            catch { }

                                            #endregion
                                            break;
                                        case StorageType.Integer:
                                            #region StorageType.Integer

                                            try
                                            {
                                                double number = 0;
                                                string text = calculatedValueAsList[index].ToString();
                                                if (CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
                                                {
                                                    text = text.Replace(",", "");
                                                }
                                                if (double.TryParse(text, out number))
                                                {
                                                    // Integer targets are parsed as a double and
                                                    // rounded. Math.Round uses banker's rounding, so
                                                    // "2.6" gives 3 and "2.5" gives 2.
                                                    number = Math.Round(number, 0);
                                                    var integerValue = (int)number;
                                                    valueToParameterFromHost.Set(integerValue);
                                                }
                                            }
                                            catch { }

                                            #endregion
                                            break;
                                        case StorageType.String:
                                            #region StorageType.String
                                            // The as-cast yields null when the dialog value is of
                                            // another type, so the parameter is set to null.
                                            valueToParameterFromHost.Set(calculatedValueAsList[index] as string);

                                            #endregion
                                            break;
                                        case StorageType.ElementId:
                                            #region StorageType.ElementId
                                            valueToParameterFromHost.Set(calculatedValueAsList[index] as ElementId);

                                            #endregion
                                            break;
                                        default:
                                            break;
                                    }

                                    index++;
                                }
                                // Refreshes only the target parameter's column rather than
                                // rebuilding the whole table.
                                this.RefreshDataLIGHT(parameterName);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // Any failure during collection or writing stops the loop and is shown
                        // here. Elements already processed keep their new values.
                        MessageBox.Show(exception.Message, Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
            }
        }

        #region  --InitializationCode--

        /// <summary>
        /// Returns true when every selected element is structural framing, and also for an empty
        /// set. At the first other category, the define-connections item is hidden and false is
        /// returned. When that menu item is null, the loop never returns early and the method
        /// returns true.
        /// </summary>
        private bool ManageDefineConnectionActivation(HashSet<ElementInfoCS> selectedElements)
        {
            for (int i = 0; i < selectedElements.Count; i++)
            {
                if (selectedElements.ElementAt(i).Element.Category.Id.IntegerValue != (int)BuiltInCategory.OST_StructuralFraming && miDefineConnections != null)
                {
                    miDefineConnections.Visible = false;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The incoming list is discarded. Name and Mark placeholders are returned when there are
        /// no elements. Otherwise the scan stops at the first element that has either a Mark or a
        /// Name parameter, so both come from that one element. The result depends on what was
        /// found. Both: real Name then Mark. Name only: Name. Mark only: Mark placeholder. Neither,
        /// or any exception: Mark placeholder.
        /// </summary>
        public virtual List<ParameterInfo> DefaultColumnsInitialization(List<ParameterInfo> list)
        {
            list = new List<ParameterInfo>();
            list.Add(new ParameterInfo("Name", StorageType.String, "globalCaptionName"));
            list.Add(new ParameterInfo("Mark", StorageType.String, "globalCaptionMark"));
            try
            {
                if (_allElements != null && _allElements.Count > 0)
                {
                    list.Clear();
                    Parameter markParameter = null;
                    Parameter nameParameter = null;
                    var nameParameterFromElement = true;
                    foreach (var elementInfo in _allElements)
                    {
                        if (elementInfo != null && elementInfo.Element != null)
                        {
                            markParameter = elementInfo.Element.get_Parameter("Mark");
                            if (nameParameter == null)
                            {
                                // Name is looked up on the instance first and then on a family
                                // instance's symbol. nameParameterFromElement becomes false when
                                // Name came from the type.
                                nameParameter = elementInfo.Element.get_Parameter("Name");
                                if (nameParameter == null && elementInfo.Element is FamilyInstance)
                                {
                                    var familyInstance = elementInfo.Element as FamilyInstance;
                                    if (familyInstance != null && familyInstance.Symbol != null)
                                    {
                                        nameParameter = familyInstance.Symbol.get_Parameter("Name");
                                        if (nameParameter != null)
                                        {
                                            nameParameterFromElement = false;
                                        }
                                    }
                                }
                            }
                            if (markParameter != null || nameParameter != null)
                            {
                                break;
                            }
                        }
                    }
                    if (markParameter != null && nameParameter != null)
                    {
                        list.Add(new ParameterInfo(nameParameter, nameParameterFromElement));
                        list.Add(new ParameterInfo(markParameter, true));
                    }
                    else
                    {
                        if (markParameter == null && nameParameter != null)
                        {
                            list.Add(new ParameterInfo(nameParameter, nameParameterFromElement));
                        }
                        else
                        {
                            if (markParameter != null && nameParameter == null)
                            {
                                // When only Mark exists, the string-based placeholder is used
                                // instead of the found parameter.
                                list.Add(new ParameterInfo("Mark", StorageType.String, "globalCaptionMark"));
                            }
                            else
                            {
                                list = new List<ParameterInfo> { new ParameterInfo("Mark", StorageType.String, "globalCaptionMark") };
                            }
                        }
                    }
                }
            }
            catch
            {
                list = new List<ParameterInfo> { new ParameterInfo("Mark", StorageType.String, "globalCaptionMark") };
            }
            return list;
        }
        #endregion

        #region --GridRelated--
        #region ---Element Accessors---
        /// <summary>
        /// Copies the deduplicated set into a list; the order follows the set's enumeration.
        /// </summary>
        public List<ElementInfoCS> GetSelectedElementInfoCSList()
        {
            var items = GetSelectedElementInfoCSs();
            List<ElementInfoCS> list = new List<ElementInfoCS>();
            foreach (var item in items)
            {
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// A column with several selected cells is returned once.
        /// </summary>
        public List<DataGridViewColumn> GetSelectedColumns()
        {
            var ret = new List<DataGridViewColumn>();
            var items = bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>()
                 .Select(s => s.OwningColumn).Distinct();
            foreach (DataGridViewColumn item in items)
            {
                ret.Add(item);
            }
            return ret;
        }

        /// <summary>
        /// Each row goes through the sort-mark row getter, and duplicates among the results are
        /// dropped, so two rows mapping to the same row yield one entry.
        /// </summary>
        public List<DataGridViewRow> GetAllRows()
        {
            Func<DataGridViewRow, DataGridViewRow> a = SortMark.RowGetter.SortMarkGetCurrentRow;
            var items = bidBrowser.dataGridView.Rows.Cast<DataGridViewRow>()
                 .Select(a).Distinct().ToList();
            return items;
        }
        /// <summary>
        /// Collects the rows of the selected cells; a row with several selected cells appears once.
        /// </summary>
        public List<DataGridViewRow> GetSelectedRows()
        {
            var items = bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>()
                 .Select(s => s.OwningRow).Distinct().ToList();
            return items;
        }

        /// <summary>
        /// Reads the wrapper stored in the hidden column of each row that has a selected cell. Rows
        /// holding DBNull are skipped. If the column is absent, the set is empty.
        /// </summary>
        public HashSet<ElementInfoCS> GetSelectedElementInfoCSs()
        {
            var rows = bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>()
                 .Select(s => s.OwningRow).Distinct();
            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();
            foreach (DataGridViewRow row in rows)
            {
                if (bidBrowser.dataGridView.Columns.Contains("AGAElementHid") && !(row.Cells["AGAElementHid"].Value is DBNull))
                {
                    selectedElements.Add((ElementInfoCS)row.Cells["AGAElementHid"].Value);
                }
            }
            return selectedElements;
        }

        /// <summary>
        /// Same walk as GetSelectedElementInfoCSs, but it unwraps the Revit element and skips
        /// wrappers whose element is null.
        /// </summary>
        public List<Element> GetSelectedElements()
        {
            var rows = bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>()
                 .Select(s => s.OwningRow).Distinct();
            List<Element> selectedElements = new List<Element>();
            foreach (DataGridViewRow row in rows)
            {
                if (bidBrowser.dataGridView.Columns.Contains("AGAElementHid") && !(row.Cells["AGAElementHid"].Value is DBNull))
                {
                    if (((ElementInfoCS)row.Cells["AGAElementHid"].Value).Element != null)
                    {
                        selectedElements.Add(((ElementInfoCS)row.Cells["AGAElementHid"].Value).Element);
                    }
                }                
            }
            return selectedElements;
        }

        /// <summary>
        /// Covers every grid row, not just the selection. A per-row exception, such as a cell value
        /// that is not an ElementInfoCS, skips only that row.
        /// </summary>
        public List<Element> GetGridViewElements()
        {


            List<Element> selectedElements = new List<Element>();
            foreach (DataGridViewRow row in bidBrowser.dataGridView.Rows)
            {
                try
                {
                    if (bidBrowser.dataGridView.Columns.Contains("AGAElementHid") && !(row.Cells["AGAElementHid"].Value is DBNull))
                    {
                        if (((ElementInfoCS)row.Cells["AGAElementHid"].Value).Element != null)
                        {
                            selectedElements.Add(((ElementInfoCS)row.Cells["AGAElementHid"].Value).Element);
                        }
                    }
                }
                catch
                {

                }

            }
            return selectedElements;
        }

        /// <summary>
        /// Replaces the Revit selection with the grid's elements. A failed add skips that element
        /// and the rest are still added; a failure outside the loop is only logged.
        /// </summary>
        public virtual void SelectGridViewElementsInRevit()
        {
            try
            {
                List<Element> allSelectedElements = GetGridViewElements();
                this.commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
                foreach (Element element in allSelectedElements)
                {
                    try
                    {
                        commandData.Application.ActiveUIDocument.Selection.Elements.Add(element);
                    }
                    catch { }
                }
            }
            catch (Exception e)
            {
                Utilities.DebugUtilities.WriteLine(" aaaa  ", e);
            }
        }

        /// <summary>
        /// Like SelectGridViewElementsInRevit, but uses the full _allElements list, including
        /// elements the grid currently does not show.
        /// </summary>
        public virtual void SelectAllElementsInRevit()
        {
            try
            {
                List<ElementInfoCS> allSelectedElements = GetAllElements();
                this.commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
                foreach (ElementInfoCS elementInfo in allSelectedElements)
                {
                    try
                    {
                        commandData.Application.ActiveUIDocument.Selection.Elements.Add(elementInfo.Element);
                    }
                    catch { }
                }
            }
            catch (Exception e)
            {
                Utilities.DebugUtilities.WriteLine(" aaaa  ", e);
            }
        }

        /// <summary>
        /// Same walk over the hidden column as GetSelectedElementInfoCSs, but over all rows instead
        /// of the selection.
        /// </summary>
        public HashSet<ElementInfoCS> GetCurrentGridViewRows()
        {
            HashSet<ElementInfoCS> allCurGridViewElements = new HashSet<ElementInfoCS>();
            foreach (DataGridViewRow row in bidBrowser.dataGridView.Rows)
            {
                if (bidBrowser.dataGridView.Columns.Contains("AGAElementHid") && !(row.Cells["AGAElementHid"].Value is DBNull))
                {
                    allCurGridViewElements.Add((ElementInfoCS)row.Cells["AGAElementHid"].Value);
                }
            }
            return allCurGridViewElements;
        }
        #endregion

        /// <summary>
        /// Adds each hidden column name to selectedParameters at most once, even on repeated calls.
        /// These are the column names the accessors in this control read.
        /// </summary>
        protected void AddSpecialColumns()
        {
            if (!selectedParameters.Contains("AGAElementHid"))
            {
                selectedParameters.Add("AGAElementHid");
            }
            if (!selectedParameters.Contains("AGAElementHIDParameters"))
            {
                selectedParameters.Add("AGAElementHIDParameters");
            }
        }

        #region --Save&Load--

        #region Saving
        protected void SaveSelectedParameters(List<ParameterInfo> selectedParameters)
        {
            // Falls back to the default file name when no specific parameters file was given.
            // LoadSelectedParameters applies the same rule, so a save and a later load use the
            // same file.
            if (string.IsNullOrEmpty(_specifiedParametersFileName))
            {
                ApplicationData.SerializeXml(selectedParameters, "SelectedParameters.xml");
            }
            else
            {
                ApplicationData.SerializeXml(selectedParameters, _specifiedParametersFileName);
            }
        }
        #endregion

        #region Loading
        public List<ParameterInfo> LoadSelectedParameters()
        {
            if (string.IsNullOrEmpty(_specifiedParametersFileName))
            {
                return (List<ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), "SelectedParameters.xml");
            }
            else
            {
                return (List<ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), _specifiedParametersFileName);
            }
        }

        /// <summary>
        /// Static overload that writes to the given file and ignores the instance's configured file
        /// name.
        /// </summary>
        public static void SaveSelectedParameters(List<ParameterInfo> selectedParameters, string fileName )
        {
            ApplicationData.SerializeXml(selectedParameters, fileName);
        }
        #endregion
        #endregion --Save&Load--

        /// <summary>
        /// Loads the saved parameter list only when none is cached. Headers are localized only for
        /// columns that exist in the grid and have a non-empty mlCode; grouping parameters follow
        /// the same rule.
        /// </summary>
        public void SetGridMultiLanguage()
        {
            var dataGridView = this.bidBrowser.dataGridView;
            if (_selectedParametersInfoList == null)
            {
                _selectedParametersInfoList = LoadSelectedParameters();
            }
            if (_selectedParametersInfoList != null)
            {
                foreach (var item in _selectedParametersInfoList)
                {
                    if (!string.IsNullOrEmpty(item.mlCode) && dataGridView.Columns.Contains(item.Name))
                    {
                        dataGridView.Columns[item.Name].HeaderText = Ac.Mui.Localization.GetString(item.mlCode);
                    }
                }
            }
            if (groupingParameters != null)
            {
                foreach (KeyValuePair<string, ParameterInfo> items in groupingParameters)
                {
                    if (items.Value != null && !string.IsNullOrEmpty(items.Value.mlCode) && dataGridView.Columns.Contains(items.Value.Name))
                    {
                        dataGridView.Columns[items.Value.Name].HeaderText = Ac.Mui.Localization.GetString(items.Value.mlCode);
                    }
                }
            }
        }

        public DataTable GetDataTable()
        {
            return _dataTable;
        }

        #region -- Set Propertues From Element Browser --

        /// <summary>
        /// Linear search comparing FullId. Returns null when no row matches.
        /// </summary>
        public DataGridViewRow GetRow(ElementInfoCS elementInfo)
        {
            foreach (DataGridViewRow row in bidBrowser.dataGridView.Rows)
            {
                var curinfo = row.Cells["AGAElementHid"].Value as ElementInfoCS;
                if (curinfo != null && curinfo.FullId == elementInfo.FullId)
                {
                    return row;
                }
            }
            return null;
        }
        /// <summary>
        /// Matches on the Revit UniqueId of the wrapped element instead of FullId. Returns null
        /// when no row matches.
        /// </summary>
        public DataGridViewRow GetRow(Element element)
        {
            foreach (DataGridViewRow row in bidBrowser.dataGridView.Rows)
            {
                var curinfo = row.Cells["AGAElementHid"].Value as ElementInfoCS;
                if (curinfo != null && element.UniqueId == curinfo.Element.UniqueId)
                {
                    return row;
                }
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the selectedElements field from every grid row, not just the selected ones. A
        /// cell that is not an ElementInfoCS gives null through the as-cast, and the set keeps one
        /// null entry.
        /// </summary>
        public void SetSelectedElements()
        {
            selectedElements = new HashSet<ElementInfoCS>();
            foreach (DataGridViewRow row in bidBrowser.dataGridView.Rows)
            {
                try
                {
                    var curinfo = row.Cells["AGAElementHid"].Value as ElementInfoCS;
                    selectedElements.Add(curinfo);
                }
                catch (Exception IP)
                {
                    Utilities.DebugUtilities.WriteLine(" aaaaa ", IP);
                }
            }
        }
        #endregion

        #region - GVSelectedElements -

        public Dictionary<string, ParameterInfo> GetAllParameters()
        {
            return allParameters;
        }

        public List<ElementInfoCS> GetAllElements()
        {
            return _allElements;
        }

        /// <summary>
        /// Maps integer category ids to the first Category object seen. Elements whose category
        /// lookup throws are skipped. If the whole walk throws, for example when _allElements is
        /// null, null is returned instead of a map.
        /// </summary>
        public Dictionary<int, Autodesk.Revit.DB.Category> GetAllElementsCategories()
        {
            try
            {
                Dictionary<int, Autodesk.Revit.DB.Category> temp = new Dictionary<int, Autodesk.Revit.DB.Category>();
                List<ElementInfoCS> allElements = GetAllElements();
                foreach (ElementInfoCS curinfo in allElements)
                {
                    try
                    {
                        if (!temp.ContainsKey(curinfo.Element.Category.Id.IntegerValue))
                        {
                            temp.Add(curinfo.Element.Category.Id.IntegerValue, curinfo.Element.Category);
                        }
                    }
                    catch
                    {

                    }
                }
                return temp;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Expects a boxed int. Any other value makes the cast throw, and the label keeps its
        /// previous text.
        /// </summary>
        public void SetRowsCountCallBack(object rowCount, EventArgs e)
        {
            try
            {
                labelNumberOfRowsValue.Text = ((int)(rowCount)).ToString();
            }
            catch { }
        }
        #endregion
        #region --Refresh--

        /// <summary>
        /// Refresh all the data in the control (include generate again the data table).
        /// </summary>
        public virtual bool RefreshAllData(bool extractNewElements = false)
        {
            // Optionally pulls in new elements first. The parameter dictionaries and hidden
            // columns are then reset, and BuildTable fills them through its ref arguments.
            // commonParameters is copied from the freshly emptied allParameters, so it also starts
            // empty.
            if (extractNewElements)
            {
                ExtractNewElementsForUpdate();
            }

            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();

            ElementsToDataTable elementsToDataTables = new ElementsToDataTable(false);

            CategoryNames.Clear();
            for (int i = 0; i < _allElements.Count; i++)
            {
                // Categories are added to CategoryNames, which is cleared above. The
                // single-category title depends on its count being exactly 1.
                CategoryNames.Add(_allElements[i].Category);
            }

            // With one category the title gets " - " plus that entry. With none, CategoryName and
            // _isMultipleCategories keep their previous values.
            if (CategoryNames.Count == 1)
            {
                CategoryName = " - " + CategoryNames.ElementAt(0);
                _isMultipleCategories = false;
            }

            else if (CategoryNames.Count > 1)
            {
                CategoryName = "";
                _isMultipleCategories = true;
            }

            // build the data table to feed the browser
            _dataTable = elementsToDataTables.BuildTable(_allElements,
                                                                    hiddenColumns,
                                                                    ref allParameters,
                                                                    ref commonParameters,
                                                                    _allDocuments,
                                                                    false,
                                                                    true,
                                                                    ref groupingParameters);


            // at this point, all the properties are ready - can init the browser & header
            if (_dataTable == null) return false;
            // Runs only when a table was built. A null table returns false after the dictionaries
            // have already been reset, without reinitializing the browser.
            this.bidBrowser.Init(commandData, _dataTable, selectedParameters, controler, _allElements, _allDocuments);
            this.bidBrowser.AfterConfigure += bidBrowser.FillMoreElementInfoIfNeeded;
            // The element manager is created once and reused across refreshes, so its selection
            // function is generated only on the first successful refresh.
            if (_bem == null)
            {
                _bem = new BidBrowserElementManagerModify2(bidBrowser, "AGAElementHid", commandData, pnDynamicSection);
                _bem.GenerateElementSelectionFunction();
            }
            return true;
        }
        #endregion
        #endregion
    }
}
