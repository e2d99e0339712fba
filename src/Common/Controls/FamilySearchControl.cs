/*
 * A WinForms control that filters a set of Revit families by family name or by type name under a
 * text condition, and hands the result to a delegate supplied by the caller. Before searching, the
 * host must supply the command data, the id set or category id, and the callback, and call both
 * InitializeDefault methods so that each combo box has a selection. On the Filter button, or
 * through SearchBySearchRequest, the choices go into a SearchRequestManager and are passed with an
 * id set to SearchManager. Its result goes to the callback together with the request, or an empty
 * set goes instead when the result is null. When FilterAssemblys is set, the id set is rebuilt
 * from the document's window types instead of using the one stored by SetFamilyIdHash.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    public partial class FamilySearchControl1 : UserControl
    {
        /// <summary>
        /// Built-in parameters given by raw enum values and read only in GetAssembliesForReplace.
        /// The first is read as an integer from a family, and the other two are read as doubles
        /// from a family type.
        /// </summary>
        private const BuiltInParameter AssemblyFlagParameter = (BuiltInParameter)(-1012843);
        private const BuiltInParameter BoundingMinParameter = (BuiltInParameter)(-1001300);
        private const BuiltInParameter BoundingMaxParameter = (BuiltInParameter)(-1001301);

        /// <summary>
        /// Localized labels shown in comboBoxSearchType. SearchManager compares the selected label
        /// with the same localization keys, so these labels must come from those keys to match
        /// anything.
        /// </summary>
        private HashSet<String> _searchTypes;
        /// <summary>
        /// Localized condition labels shown in comboBoxFilterTerm. CompareType looks each one up by
        /// its localization key.
        /// </summary>
        private HashSet<String> _searchCondition;
        /// <summary>
        /// Ids searched when FilterAssemblys is false. They are passed to the callback unchanged
        /// when the search text is blank.
        /// </summary>
        private HashSet<ElementId> _familyIdHash;
        /// <summary>
        /// Invoked through DynamicInvoke with two arguments, the found ids and then the request.
        /// The delegate must accept a HashSet&lt;ElementId&gt; and a SearchRequestManager in that
        /// order, and it must be set before any search runs.
        /// </summary>
        private Delegate _returnCallback;
        /// <summary>
        /// Chooses the id source for every search. False uses _familyIdHash, and true rebuilds the
        /// candidate set from the active document on each search.
        /// </summary>
        private bool _filterAssemblys;
        private ElementId _assemblyCategoryId;
        /// <summary>
        /// Needed before any search or name listing, because both reach the active document through
        /// it.
        /// </summary>
        private ExternalCommandData _commandData;

        public bool FilterAssemblys
        {
            get { return _filterAssemblys; }
            set { _filterAssemblys = value; }
        }
        public HashSet<String> SearchCondition
        {
            get { return _searchCondition; }
            set { _searchCondition = value; }
        }


        public HashSet<String> SearchTypes
        {
            get { return _searchTypes; }
            set { _searchTypes = value; }
        }

        public FamilySearchControl1()
        {
            InitializeComponent();
            // Localized control texts are applied only outside designer mode.
            if (!DesignMode)
            {
                Ac.Mui.Localization.SetControlsText(this);
            }
        }
        /// <summary>
        /// Binds the two localized search-type labels and preselects family name. If both keys
        /// translate to the same text, the HashSet keeps that text once.
        /// </summary>
        public void InitializeDefaultSearchTypes()
        {
            _searchTypes = new HashSet<string>();
            _searchTypes.Add(Ac.Mui.Localization.GetString("comboBoxItemSearchControlSearchFamilyName"));
            _searchTypes.Add(Ac.Mui.Localization.GetString("comboBoxItemSearchControlSearchFamilyTypeName"));
            // ToList hands the combo box a copy, so later changes to _searchTypes do not reach the
            // control.
            comboBoxSearchType.DataSource = _searchTypes.ToList<String>();
            comboBoxSearchType.SelectedItem = Ac.Mui.Localization.GetString("comboBoxItemSearchControlSearchFamilyName");
        }

        public void SetCommandData(ExternalCommandData cd)
        {
            _commandData = cd;
        }
        public void SetFamilyIdHash(HashSet<ElementId> fh)
        {
            _familyIdHash = fh;
        }
        /// <summary>
        /// Stored only so it can be passed to GetAssembliesForReplace on assembly searches.
        /// </summary>
        public void SetAssemblyCategoryId(ElementId categoryId)
        {
            _assemblyCategoryId = categoryId;
        }
        /// <summary>
        /// Binds the eight localized condition labels and preselects contains, so a fresh control
        /// does a case-insensitive substring match.
        /// </summary>
        public void InitializeDefaultSearchCondition()
        {
            _searchCondition = new HashSet<string>();
            _searchCondition.Add(Ac.Mui.Localization.GetString("comboBoxItemSearchEquals"));
            _searchCondition.Add(Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotEqual"));
            _searchCondition.Add(Ac.Mui.Localization.GetString("comboBoxItemSearchContains"));
            _searchCondition.Add(Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotContain"));
            _searchCondition.Add(Ac.Mui.Localization.GetString("comboBoxItemSearchBeginsWith"));
            _searchCondition.Add(Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotBeginWith"));
            _searchCondition.Add(Ac.Mui.Localization.GetString("comboBoxItemSearchEndsWith"));
            _searchCondition.Add(Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotEndWith"));
            comboBoxFilterTerm.DataSource = _searchCondition.ToList<String>();
            comboBoxFilterTerm.SelectedItem = Ac.Mui.Localization.GetString("comboBoxItemSearchContains");
        }

        /// <summary>
        /// Builds a request from the three controls and runs it. SelectedItem is null until the
        /// InitializeDefault methods have filled the combo boxes, and then ToString would throw.
        /// </summary>
        private void buttonSearch_Click(object sender, EventArgs e)
        {
            SearchRequestManager requestManager = new SearchRequestManager();
            requestManager.SearchType = comboBoxSearchType.SelectedItem.ToString();
            requestManager.SearchCondition = comboBoxFilterTerm.SelectedItem.ToString();
            requestManager.SearchText = textBoxSearch.Text;
            if (!this.FilterAssemblys)
            {
                // In family mode, blank or whitespace-only text skips SearchManager and returns
                // the whole stored id set.
                if (!String.IsNullOrWhiteSpace(requestManager.SearchText))
                {
                    SearchManager sm = new SearchManager(this._familyIdHash, requestManager, _commandData);
                    HashSet<ElementId> foundFamilies = sm.Search();
                    // SearchManager returns null when nothing matched, and the callback then gets
                    // an empty set, so it never receives null from here.
                    if (foundFamilies != null)
                    {
                        _returnCallback.DynamicInvoke(foundFamilies, requestManager);
                    }
                    else
                    {
                        foundFamilies = new HashSet<ElementId>();
                        _returnCallback.DynamicInvoke(foundFamilies, requestManager);
                    }
                }
                else
                {
                    _returnCallback.DynamicInvoke(_familyIdHash, requestManager);
                }
            }
            else
            {
                // Assembly mode has no blank-text shortcut. An empty text still runs the search,
                // and under contains it matches every name.
                HashSet<ElementId> _assembliesForReplace = GetAssembliesForReplace(_assemblyCategoryId);
                SearchManager sm = new SearchManager(_assembliesForReplace, requestManager, _commandData);
                HashSet<ElementId> foundFamilies = sm.Search();
                if (foundFamilies != null)
                {
                    _returnCallback.DynamicInvoke(foundFamilies, requestManager);
                }
                else
                {
                    foundFamilies = new HashSet<ElementId>();
                    _returnCallback.DynamicInvoke(foundFamilies, requestManager);
                }
            }
            

        }
        /// <summary>
        /// Runs a given request without the blank-text shortcut, in either mode. It then writes the
        /// request's type, condition and text back into the controls so they show what was
        /// searched.
        /// </summary>
        public void SearchBySearchRequest(SearchRequestManager searchRequest)
        {
            if (!this.FilterAssemblys)
            {

                SearchManager sm = new SearchManager(this._familyIdHash, searchRequest, _commandData);
                HashSet<ElementId> foundFamilies = sm.Search();
                if (foundFamilies != null)
                {
                    _returnCallback.DynamicInvoke(foundFamilies, searchRequest);
                }
                else
                {
                    foundFamilies = new HashSet<ElementId>();
                    _returnCallback.DynamicInvoke(foundFamilies, searchRequest);
                }
                // The controls are updated only after the callback has already run with the
                // results.
                comboBoxSearchType.SelectedItem = searchRequest.SearchType;
                comboBoxFilterTerm.SelectedItem = searchRequest.SearchCondition;
                textBoxSearch.Text = searchRequest.SearchText;
            }
            else
            {
                HashSet<ElementId> _assembliesForReplace = GetAssembliesForReplace(_assemblyCategoryId);
                SearchManager sm = new SearchManager(_assembliesForReplace, searchRequest, _commandData);
                HashSet<ElementId> foundFamilies = sm.Search();
                if (foundFamilies != null)
                {
                    _returnCallback.DynamicInvoke(foundFamilies, searchRequest);
                }
                else
                {
                    foundFamilies = new HashSet<ElementId>();
                    _returnCallback.DynamicInvoke(foundFamilies, searchRequest);
                }
                comboBoxSearchType.SelectedItem = searchRequest.SearchType;
                comboBoxFilterTerm.SelectedItem = searchRequest.SearchCondition;
                textBoxSearch.Text = searchRequest.SearchText;
            }
        }
        public void SetSearchCallback(Delegate d)
        {
            _returnCallback = d;
        }
        /// <summary>
        /// Returns the names of stored ids that resolve to Family elements, skipping null ids, ids
        /// not found in the document and non-family elements. A null id set gives an empty list,
        /// and duplicate names are kept.
        /// </summary>
        public List<string> FormatFamilyNameList()
        {
            List<string> familyNameList = new List<string>();
            if (_familyIdHash != null)
            {
                Document doc = _commandData.Application.ActiveUIDocument.Document;
                foreach (ElementId famId in _familyIdHash)
                {
                    if (famId != null)
                    {
                        Element e = doc.GetElement(famId);
                        if (e != null)
                        {
                            if (e is Family)
                            {
                                Family fam = e as Family;  
                                familyNameList.Add(fam.Name);
                            }
                        }
                    }
                }
            }
            return familyNameList;
        }
        /// <summary>
        /// Collects families of window-category element types whose family flag is 0 and whose type
        /// has both bounding parameters, with at least one of them non-zero. The set keeps each
        /// family once, even when several of its types qualify.
        /// </summary>
        private HashSet<ElementId> GetAssembliesForReplace(ElementId categoryId)
        {
            HashSet<ElementId> familiesForReplace = new HashSet<ElementId>();
            FilteredElementCollector assemblies = new FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document);
            IList<Element> assemblyCollection = assemblies.OfCategory(BuiltInCategory.OST_Windows).WhereElementIsElementType().ToElements();
            foreach (Element e in assemblyCollection)
            {
                if (e != null)
                {
                    if (e is FamilySymbol)
                    {
                        FamilySymbol fs = e as FamilySymbol;
                        Family fam = fs.Family;
                        // The flag is read on the type's family, so every type of one family
                        // passes or fails this test together.
                        Parameter isAssemblyParam = fam.get_Parameter(AssemblyFlagParameter);
                        if (isAssemblyParam != null)
                        {
                            int isAssemblyInt = isAssemblyParam.AsInteger();
                            // A family that lacks the flag parameter, or whose flag is anything
                            // other than 0, is left out.
                            if (isAssemblyInt == 0)
                            {
                                Parameter bbMinParamSymbol = fs.get_Parameter(BoundingMinParameter);
                                Parameter bbMaxParamSymbol = fs.get_Parameter(BoundingMaxParameter);
                                // A missing parameter reads as 0.0 here. With min 0.0 and max
                                // 0.00005, both values fall under 0.0001 and the type is skipped.
                                double bbMinDouble = bbMinParamSymbol != null ? bbMinParamSymbol.AsDouble() : 0.0;
                                double bbMaxDouble = bbMaxParamSymbol != null ? bbMaxParamSymbol.AsDouble() : 0.0;
                                if (Math.Abs(bbMinDouble) < 0.0001 && Math.Abs(bbMaxDouble) < 0.0001)
                                {
                                    continue;
                                }
                                else
                                {
                                    // A type with one parameter missing and the other non-zero,
                                    // for example min missing and max 1.2, passes the zero test
                                    // above but is rejected here.
                                    if (bbMinParamSymbol != null && bbMaxParamSymbol != null)
                                    {
                                        familiesForReplace.Add(fam.Id);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return familiesForReplace;
        }
    }

    /// <summary>
    /// Carries one search: the type and condition hold the localized combo labels, and the text
    /// holds the user's raw input. SearchManager reads SearchText, SearchType and SearchCondition.
    /// </summary>
    public class SearchRequestManager
    {
        public string SearchText { get; set; }
        public string SearchType { get; set; }
        public string SearchCondition { get; set; }
    
        public string SearchTextAnd { get; set; }
        public string SearchTypeAnd { get; set; }
        public string SearchConditionAnd { get; set; }
    }
}
