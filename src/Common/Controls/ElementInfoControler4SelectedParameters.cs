/*
 * Keeps a chosen list of element parameters in one XML file and the chosen grouping fields in
 * another, and exposes both through the base controller's filter interface. Constructors record
 * default BuiltInParameter sets and an element source. Init then stores the file names and runs
 * GetFilter once, so defaults are created on first use. GetFilter loads the parameter list, turns
 * each parameter into a filter field, and loads or creates the grouping selection. When no
 * parameter list is stored, defaults come from the first element carrying every default parameter,
 * and the grouping selection is reset too.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using System.Data;

using ElementFilter = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations.ElementFilter;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    public class ElementInfoControler4SelectedParameters : ElementInfoControler
    {
        /// <summary>
        /// Parameter list cached by the latest GetFilter call; the three-out-parameter overload
        /// hands it back.
        /// </summary>
        List<ParameterInfo> _listParameters;

        /// <summary>
        /// When null, the default parameter list is the three names Category, Family and Type;
        /// otherwise these built-in parameters are looked up on sample elements.
        /// </summary>
        BuiltInParameter[] _defaultParameters;
        /// <summary>
        /// When null, grouping defaults to Category, Family and Type; otherwise each value's label
        /// becomes a selected field name.
        /// </summary>
        BuiltInParameter[] _defaultGrouping;
        /// <summary>
        /// Two element sources for finding defaults: _allElementsInfo is checked first, and the
        /// DataTable, read through the _elementColumnName column, is used only when it is null.
        /// </summary>
        List<ElementInfoCS> _allElementsInfo;
        DataTable _dataTable;
        string _elementColumnName;

        public string ParametersFileName = "_ElementInfoControler4SelectedParameters_SelectedParameters.xml";
        public string FilterSerializationName = "_ElementInfoControler4SelectedParameters_Grouping.xml";

        /// <summary>
        /// Keeps the default file names and does not run Init, so nothing is loaded until GetFilter
        /// is called.
        /// </summary>
        public ElementInfoControler4SelectedParameters()
        { }

        public ElementInfoControler4SelectedParameters(string ParametersFileName, string GroupingsFileName, BuiltInParameter[] defaultParameters, BuiltInParameter[] defaultGrouping, List<ElementInfoCS> allElements)
        {
            // These must be assigned before Init, because Init calls GetFilter, which reads them
            // when building defaults.
            _defaultParameters = defaultParameters;
            _allElementsInfo = allElements;
            _defaultGrouping = defaultGrouping;
            Init(ParametersFileName, GroupingsFileName);
        }

        public ElementInfoControler4SelectedParameters(string ParametersFileName, string GroupingsFileName, BuiltInParameter[] defaultParameters, BuiltInParameter[] defaultGrouping, DataTable dataTable, string elementColumnName)
        {
            _defaultParameters = defaultParameters;
            _dataTable = dataTable;
            _elementColumnName = elementColumnName;
            _defaultGrouping = defaultGrouping;
            Init(ParametersFileName, GroupingsFileName);
        }

        public ElementInfoControler4SelectedParameters(string ParametersFileName, string GroupingsFileName)
        {
            Init(ParametersFileName, GroupingsFileName);
        }

        /// <summary>
        /// The base serializationName plays no part here; this class's grouping file name is
        /// FilterSerializationName.
        /// </summary>
        void Init(string ParametersFileName, string GroupingsFileName)
        {
            this.ParametersFileName = ParametersFileName;
            this.FilterSerializationName = GroupingsFileName;

            ElementFilter filter;
            ElementFilterSelected filterSelected;
            // Called only for its side effects of loading or creating the stored parameter list
            // and grouping selection; the results are discarded.
            GetFilter(out filter, out filterSelected);
        }

        public void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected, out List<ParameterInfo> listParameters)
        {
            GetFilter(out filter, out filterSelected);
            listParameters = _listParameters;
        }

        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            filter = new ElementFilter();
            filter.Fields = new List<DataSerializations.Field>();
            // Set before GetSelectedParameters, because that call may write a default selection
            // through this filter.
            filter.SerializationName = FilterSerializationName;
            
            filterSelected = null;

            // filterSelected comes back non-null only when defaults were just built; when a stored
            // parameter list is found, it stays null.
            _listParameters = GetSelectedParameters(ref filter, ref filterSelected);

            // These fields carry Name and mlCode but no GroupCollection, and no groups are added
            // to this filter.
            foreach (var listParameter in _listParameters)
            {
                var fx = new Field();
                fx.Name = listParameter.Name;
                fx.mlCode = listParameter.mlCode;
                filter.Fields.Add(fx);
            }

            if (filterSelected == null)
            {
                // Unlike the base class, exceptions while reading the stored grouping reach the
                // caller.
                filterSelected = filter.DeserializeSelected();

                if (filterSelected == null)
                {
                    SetDefaultFilterSelected(ref filter, ref filterSelected);
                }
            }
        }

        /// <summary>
        /// Works on a fresh instance, so it always writes to the default grouping file name. The
        /// loaded selection's Groups are kept, and only Fields is replaced by the passed list.
        /// </summary>
        public static void SerializeSelected(List<string> groupingFields)
        {
            var elementInfo = new ElementInfoControler4SelectedParameters();
            ElementFilter filter = null;
            ElementFilterSelected filterSelected = null;
            elementInfo.GetFilter(out filter, out filterSelected);

            if (filterSelected == null)
            {
                filterSelected = new ElementFilterSelected();
            }
            filterSelected.Fields = groupingFields;
            filter.SerializeSelected(filterSelected);
        }

        /// <summary>
        /// Only the parameter list file is removed. The next GetFilter then rebuilds default
        /// parameters and also overwrites the grouping selection with defaults.
        /// </summary>
        public void DeleteFile()
        {
            ApplicationData.DeleteFile(ParametersFileName);
        }

        List<ParameterInfo> GetSelectedParameters(ref ElementFilter filter, ref ElementFilterSelected filterSelected)
        {
            // An empty stored list counts as missing, so defaults are rebuilt and saved on every
            // call until a non-empty list is stored.
            var res = (List<ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), ParametersFileName);
            
            if ((res != null) && (res.Count > 0))
            {
                return res;
            }

            res = new List<ParameterInfo>();

            if (_defaultParameters == null)
            {
                res.Add(new ParameterInfo("Category", StorageType.String, "globalCaptionCategory"));
                res.Add(new ParameterInfo("Family", StorageType.String, "globalCaptionFamily"));
                res.Add(new ParameterInfo("Type", StorageType.String, "globalCaptionType"));
            }
            else
            {
                // Takes parameters from the first element that yields all of them. With defaults
                // [A, B, C], an element returning only A and C gives testList.Count 2 and is
                // skipped; the next element with all three adds three entries and ends the loop.
                // If no element qualifies, res stays empty.
                if (_allElementsInfo != null)
                {
                    foreach (var element in _allElementsInfo)
                    {
                        // An exception for one element skips only that element.
                        try
                        {
                            List<Parameter> testList = new List<Parameter>();
                            foreach (BuiltInParameter parameter in _defaultParameters)
                            {
                                Parameter parameterObj = ElementInfoCS.GetParameter(element.Element, parameter);
                                if (parameterObj != null)
                                    testList.Add(parameterObj);
                            }
                            if (testList.Count == _defaultParameters.Count())
                            {
                                foreach (Parameter parameter in testList)
                                {
                                    res.Add(new ParameterInfo(parameter, true));
                                }
                                break;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                else if ((_dataTable != null) && (_elementColumnName != null))
                {
                    foreach (var element in _dataTable.Rows)
                    {
                        try
                        {
                            // The cell is cast with as, so a value that is not a Revit Element
                            // gives null.
                            Autodesk.Revit.DB.Element elementObj = ((DataRow)element)[_elementColumnName] as Autodesk.Revit.DB.Element;
                            List<Parameter> testList = new List<Parameter>();
                            foreach (BuiltInParameter parameter in _defaultParameters)
                            {
                                Parameter parameterObj = ElementInfoCS.GetParameter(elementObj, parameter);
                                if (parameterObj != null)
                                    testList.Add(parameterObj);
                            }
                            if (testList.Count == _defaultParameters.Count())
                            {
                                foreach (Parameter parameter in testList)
                                {
                                    res.Add(new ParameterInfo(parameter, true));
                                }
                                break;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }

            // Defaults are saved even when empty, and the grouping selection is then reset to
            // defaults, replacing any stored one.
            SaveSelectedParameters(res);

            SetDefaultFilterSelected(ref filter, ref filterSelected);

            return res;
        }

        void SaveSelectedParameters(List<ParameterInfo> selectedParameters)
        {
            ApplicationData.SerializeXml(selectedParameters, ParametersFileName);
        }

        /// <summary>
        /// Both arguments are by ref: filterSelected is replaced, and filter supplies the
        /// SerializationName under which the new selection is written; Groups is left unset.
        /// </summary>
        void SetDefaultFilterSelected(ref ElementFilter filter, ref ElementFilterSelected filterSelected)
        {
            filterSelected = new ElementFilterSelected();
            filterSelected.Fields = new List<string>();

            if (_defaultGrouping == null)
            {
                filterSelected.Fields.Add("Category");
                filterSelected.Fields.Add("Family");
                filterSelected.Fields.Add("Type");
            }
            else
            {
                foreach (BuiltInParameter grouping in _defaultGrouping)
                {
                    // LabelUtils.GetLabelFor gives Revit's display label for the built-in
                    // parameter, so the stored names are labels; CheckFilterSelected4Delete
                    // compares these against parameter names.
                    string fieldName = LabelUtils.GetLabelFor(grouping);
                    filterSelected.Fields.Add(fieldName);
                }
            }

            filter.SerializeSelected(filterSelected);
        }
    }
}
