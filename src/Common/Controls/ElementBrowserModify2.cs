/*
 * A Revit user control that wraps a grid-based element browser (bidBrowser). It lets the user
 * choose categories, load or save which parameter columns show, and run context-menu actions on
 * the selected rows. Setup runs through one of the Init overloads or InitNew. These either prompt
 * for categories when no elements are given, or build a DataTable from the elements, and then hand
 * that table, the selected parameter names and the controller to bidBrowser.Init. The shared
 * fields (commandData, controler, _selectedCategories, selectedParameters,
 * _specifiedParametersFileName) are written during setup and read later by the event handlers. Any
 * action that edits the document wraps its work in a SubTransaction, which is committed only on
 * success.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.BID;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Normatives;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Extensions;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    public partial class ElementBrowserModify2 : System.Windows.Forms.UserControl
    {
        #region Constructors and initialization methods

        #region === Private Methods ====

        /// <summary>
        /// Shows the category chooser and then a grid of the chosen categories, and returns true
        /// only if the user picks at least one. If categoryIds is given, the choice is cut down to
        /// categories with those ids. In single-select mode only the first selected row is kept. In
        /// multi-select mode duplicates are dropped by Id.IntegerValue. In both modes
        /// _isMultipleCategories is set to match the mode.
        /// </summary>
        private bool PromptSelectCategory(out List<Category> selectedCats,
                                          bool multiSelect = false, HashSet<int> categoryIds = null)
        {
            // The out list is created before any early path, so callers always get a non-null
            // list. An empty list means nothing was chosen.
            selectedCats = new List<Category>();

            //--------------------------------
            //show category selection form...
            Dictionary<string, Category> chosenCategories = ModifyElementsCategories.ChooseCategory(commandData);

            // The filter runs only when both the chooser result and the allowed id set are
            // non-empty. With a null or empty categoryIds, every chosen category passes.
            if (chosenCategories != null && chosenCategories.Count > 0 &&
                categoryIds != null && categoryIds.Count > 0)
            {
                Dictionary<string, Category> CategoriesIntersection = new Dictionary<string, Category>();
                foreach (var item in chosenCategories)
                {
                    // A category is kept only if its integer id is one of the allowed ids. The
                    // dictionary keys (category names) are copied unchanged.
                    if (item.Value != null && item.Value.Id != null && categoryIds.Contains(item.Value.Id.IntegerValue))
                    {
                        CategoriesIntersection.Add(item.Key, item.Value);
                    }
                }

                if (CategoriesIntersection != null && CategoriesIntersection.Count > 0)
                {
                    chosenCategories.Clear();
                    chosenCategories = CategoriesIntersection;
                }
                else
                {
                    // Builds one line per requested id, cast to its BuiltInCategory name. For
                    // example, two requested ids with no match give a two-line " - name" list in
                    // the message.
                    var missingCategoriesNames = "";
                    foreach (int id in categoryIds)
                    {
                        BuiltInCategory builtInCat = (BuiltInCategory)id;
                        missingCategoriesNames += " - " + builtInCat.ToString() + "\n";
                    }

                    System.Windows.Forms.MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageMissingCategories"),
                        missingCategoriesNames), Ac.Mui.Localization.GetString("messageBoxCaptionMessage"),
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

                    // Clearing here sends control past the table-building block, so the method
                    // returns false after the message.
                    chosenCategories.Clear();
                }
            }

            if (chosenCategories != null && chosenCategories.Count > 0)
            {
                #region...and create data table with selected categories
                // The grid's first column holds the Category object and the second its name. The
                // visibility array { false, true } below hides the object column. Rows are later
                // read back from that hidden column by name.
                DataTable chosenCatsTable = new DataTable();
                chosenCatsTable.Columns.Add("CategoryElement", typeof(Category));
                chosenCatsTable.Columns.Add("Category");
                chosenCatsTable.DefaultView.Sort = "Category";
                foreach (var item in chosenCategories)
                {
                    chosenCatsTable.Rows.Add(item.Value, item.Key);
                }
                chosenCatsTable.DefaultView.Sort = "Category";
                GC.Collect();
                #endregion

                string formCaption = Ac.Mui.Localization.GetString("globalCaptionSelectCategories");
                string categoryColumnDisplayName = Ac.Mui.Localization.GetString("globalCaptionCategory");

                FormShowData formShowData = new FormShowData(chosenCatsTable.DefaultView, formCaption,
                    DataGridViewSelectionMode.FullRowSelect, new[] { false, true },
                    new[] { 10, 300 },
                    new[] { "CategoryElement", categoryColumnDisplayName });

                // Double-click is enabled on the grid. The grid's MultiSelect follows the caller's
                // flag, so single-select mode can only ever return one row.
                formShowData.EnableDoubleClick();
                formShowData.dataGrid.MultiSelect = multiSelect;

                formShowData.Width = 300;

                DialogResult dialogResult = formShowData.ShowDialog();
                Category selectedCat = null;
                if (dialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    //--------------------------------
                    //process choice
                    DataGridViewSelectedRowCollection selectedRows = formShowData.dataGrid.SelectedRows;
                    // Only an OK result reads the selection. Cancel leaves selectedCats empty, and
                    // the method returns false.
                    if (selectedRows != null)
                    {
                        foreach (System.Windows.Forms.DataGridViewRow selectedRow in selectedRows)
                        {
                            try
                            {
                                if (multiSelect)
                                {
                                    // In multi-select mode a category whose integer id is already
                                    // in the list is skipped. For example, two rows holding the
                                    // same category add it once.
                                    selectedCat = selectedRow.Cells["CategoryElement"].Value as Category;
                                    if (!selectedCats.Any(x => x.Id.IntegerValue == selectedCat.Id.IntegerValue))
                                    {
                                        selectedCats.Add(selectedCat);
                                    }
                                    _isMultipleCategories = true;
                                }
                                else
                                {
                                    // In single-select mode the loop stops after the first
                                    // selected row, so selectedCats holds exactly one entry.
                                    selectedCat = selectedRow.Cells["CategoryElement"].Value as Category;
                                    selectedCats.Add(selectedCat);
                                    _isMultipleCategories = false;
                                    break;
                                }
                            }
                            catch { }
                        }
                    }
                }
            }

            if (selectedCats.Count > 0) { return true; }
            return false;
        }

        /// <summary>
        /// Stores the parameters file name, creates a default ElementInfoControler if none is set,
        /// shows the two generic buttons, wires every bidBrowser and grid event, and builds the
        /// menu items. The handlers are added with +=, so calling this again on the same control
        /// would make each handler run once more per event.
        /// </summary>
        public virtual void Init(string specifiedParametersFileName)
        {
            _specifiedParametersFileName = specifiedParametersFileName;

            // An existing controller is kept. This lets InitFromEmptySelection or a derived class
            // set a category-specific controller before this runs.
            if (controler == null)
            {
                controler = new ElementInfoControler();
            }

            bidBrowser.GenericButton.Visible = true;
            bidBrowser.GenericButton.Text = Ac.Mui.Localization.GetString("globalCaptionSelectParameters");
            // GenericButton opens parameter selection and GenericButton1 opens category selection.
            // Their captions come from the localized strings.
            bidBrowser.GenericButton.Click += GenericButton_Click;

            bidBrowser.GenericButton1.Visible = true;
            bidBrowser.GenericButton1.Text = Ac.Mui.Localization.GetString("globalCaptionSelectCategories");
            bidBrowser.GenericButton1.Click += GenericButton1_Click;

            // The configure handlers work as a pair. BeforeConfigure saves the rows now in the
            // grid, and AfterConfigure filters back to them once the configuration has changed.
            bidBrowser.BeforeConfigure += bidBrowser_BeforeConfigure;
            bidBrowser.AfterConfigure += bidBrowser_AfterConfigure;
            bidBrowser.BeforeDelete += bidBrowser_BeforeDelete;
            bidBrowser.AfterDelete += bidBrowser_AfterDelete;

            // The same handler is attached to both DataSourceChanged and DataBindingComplete, so
            // it runs after each rebinding.
            bidBrowser.DataSourceChanged += DataGridView_DataSourceChanged;
            // Mono makes the grid's columns anew when the form is shown: they are hidden and locked again then.
            bidBrowser.DataGridView.DataBindingComplete += DataGridView_DataSourceChanged;
            bidBrowser.TreeAfterSelect += bidBrowser_TreeAfterSelect;
            bidBrowser.RowDeleted += bidBrowser_RowDeleted;
            bidBrowser.DataGridView.CellValueChanged += DataGridView_CellValueChanged;
            bidBrowser.DataGridView.CellFormatting += DataGridView_CellFormatting;
            bidBrowser.DataGridView.CellBeginEdit += DataGridView_CellBeginEdit;

            // Grid data errors go to DataGridView_DataEror instead of the grid's default error
            // dialog.
            bidBrowser.DataGridView.DataError += DataGridView_DataEror;

            InitalizeMenuItems();
        }

        #region ==== Added Menu Functions if Needed ===


        #region Other Private Methods
        /// <summary>
        /// Runs only when this control sits on a MODIFY2_TEST form. It collects the Revit elements
        /// of the selected rows and rejects selections that span more than one category. It then
        /// either runs the normative-data import (when the form has a LibraryLocation) or opens the
        /// general parameter creation form. Either path refreshes the grid data after success.
        /// </summary>
        private void menuItemShowGeneralParameterCreationForm_Click(object sender, EventArgs e)
        {
            MODIFY2_TEST container = this.FindForm() as MODIFY2_TEST;
            if (container == null) return;

            // Rows whose ElementInfoCS or Element is null are skipped. Only real elements go into
            // the list and the category id set.
            var selectedElements = this.GetSelectedElementInfoCSList();

            if (selectedElements != null && selectedElements.Count > 0)
            {
                List<Element> elements = new List<Element>();

                HashSet<int> CategoriesIds = new HashSet<int>();

                foreach (var el in selectedElements)
                {
                    if (el != null && el.Element != null)
                    {
                        elements.Add(el.Element);

                        if (el.Element.Category != null && el.Element.Category.Id != null &&
                            !CategoriesIds.Contains(el.Element.Category.Id.IntegerValue))
                        {
                            CategoriesIds.Add(el.Element.Category.Id.IntegerValue);
                        }
                    }
                }

                // Rows with no category add no id, so a selection mixing elements of one category
                // with uncategorized elements still passes. Two distinct category ids stop the
                // action.
                if (CategoriesIds.Count > 1)
                {
                    System.Windows.Forms.MessageBox.Show(Ac.Mui.Localization.GetString("messagePleaseSelectOnlyOneCartegory"), Ac.Mui.Localization.GetString("messageBoxCaptionMessage"),
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

                    return;
                }

                if (container.LibraryLocation != null)
                {
                    // Revit only lets a SubTransaction start inside an open Transaction on the
                    // same document. So this path depends on the enclosing command already holding
                    // one.
                    SubTransaction t = new SubTransaction(commandData.Application.ActiveUIDocument.Document);

                    try
                    {
                        Dictionary<int, Autodesk.Revit.DB.Category> dict = GetAllElementsCategories();
                        // This return comes before t.Start(), so the subtransaction is never
                        // started. It leaves nothing to roll back when the elements do not resolve
                        // to exactly one category.
                        if (dict == null || dict.Count != 1) return;
                        t.Start();

                        NormativeData nd = new NormativeData(commandData, container.LibraryLocation);

                        // The single key of the one-entry dictionary is the category's integer id.
                        nd.CategoryId = dict.ElementAt<KeyValuePair<int, Category>>(0).Key;
                        nd.Elements = elements;

                        Result result = nd.ManageData("PV_M_", "Project Data - Proceed Files");

                        if (result == Result.Succeeded)
                        {
                            // The document is regenerated before and after the data refresh. This
                            // way the grid reads values that include the changes ManageData made,
                            // and the document is up to date before the commit.
                            Utilities.Utilities.RegenerateDocument(commandData.Application.ActiveUIDocument.Document);

                            RefreshAllData(false);

                            Utilities.Utilities.RegenerateDocument(commandData.Application.ActiveUIDocument.Document);

                            SubTransactionUtilities.Commit(t);
                        }
                        else
                        {
                            // A result other than Succeeded, or any exception from this block,
                            // rolls the subtransaction back. This undoes whatever ManageData
                            // changed.
                            SubTransactionUtilities.RollBack(t);
                        }
                    }
                    catch
                    {
                        SubTransactionUtilities.RollBack(t);
                    }
                }
                else
                {

                    // With no library location the parameters are created through the form
                    // instead. The grid is only reloaded when the form returns OK.
                    GeneralParameterCreatorForm form = new GeneralParameterCreatorForm(commandData,
                    Ac.Mui.Localization.GetString("commandCreateParametes"), elements, true);

                    DialogResult dr = form.ShowDialog();

                    if (dr == DialogResult.OK)
                    {
                        RefreshAllData(false);
                    }
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(Ac.Mui.Localization.GetString("messagePleaseSelectOneDataRow"), Ac.Mui.Localization.GetString("messageBoxCaptionMessage"),
                     System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Loads the saved parameter selection for the given file. If none can be loaded, it saves
        /// the supplied defaults and uses them. It then runs the normal Init(string) setup. If the
        /// load fails, or it returns null, the defaults are written to the file.
        /// </summary>
        public virtual void InitWithDefaultSelectedParameters(string specifiedParametersFileName, List<ParameterInfo> defaultParametersList)
        {
            _specifiedParametersFileName = specifiedParametersFileName;

            // try loading selectedparameters
            try
            {
                _selectedParametersInfoList = this.LoadSelectedParameters();
            }
            catch
            {
                // A load exception is treated the same as no saved file, so the defaults path
                // below takes over.
                _selectedParametersInfoList = null;
            }


            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(x => x.Name));
            }

            else
            {
                try
                {
                    SaveSelectedParameters(defaultParametersList);
                    _selectedParametersInfoList = defaultParametersList;
                    selectedParameters = new List<string>(_selectedParametersInfoList.Select(x => x.Name));
                }
                catch
                {
                    // If saving the defaults fails, the info list is null and selectedParameters
                    // keeps whatever value it had before this call.
                    _selectedParametersInfoList = null;
                }
            }

            Init(specifiedParametersFileName);
        }

        /// <summary>
        /// Returns the index of the first ToolStripSeparator in the collection, or 0 when there is
        /// none or the collection is empty. A caller therefore cannot tell "no separator" apart
        /// from "separator at index 0".
        /// </summary>
        internal int GetFirstMenuSeparatorIndex(ToolStripItemCollection toolStripItemCollection)
        {
            int myindex = 0;

            for (int i = 0; i < toolStripItemCollection.Count; i++)
            {
                if (toolStripItemCollection[i] is ToolStripSeparator)
                {
                    return i;
                }
            }
            return myindex;
        }

        /// <summary>
        /// Together with bidBrowser_BeforeDelete, this keeps _bem._deleteCompleted false for the
        /// whole delete and sets it true once the browser reports the delete is done.
        /// </summary>
        private void bidBrowser_AfterDelete(object sender, EventArgs e)
        {
            _bem._deleteCompleted = true;
        }

        private void bidBrowser_BeforeDelete(object sender, EventArgs e)
        {
            _bem._deleteCompleted = false;
        }

        /// <summary>
        /// Reloads the parameter selection for a file. If nothing is saved, it builds the default
        /// columns, saves them and uses them, then adds the special columns. Unlike
        /// InitWithDefaultSelectedParameters, an exception from LoadSelectedParameters is not
        /// caught here and reaches the caller.
        /// </summary>
        public void RefreshSelectedParameters(string specifiedParametersFileName)
        {
            _specifiedParametersFileName = specifiedParametersFileName;

            // try loading selectedparameters
            _selectedParametersInfoList = this.LoadSelectedParameters();


            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(x => x.Name));
            }
            else
            {
                // The list passed in here is always null at this point. The defaults come entirely
                // from DefaultColumnsInitialization and are written to the file, so the next load
                // finds them.
                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                this.SaveSelectedParameters(_selectedParametersInfoList);
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(x => x.Name));
            }

            AddSpecialColumns();
        }

        #endregion
        #endregion


        #region Init methods

        /// <summary>
        /// A convenience overload that passes no category form. When elements is empty, the
        /// six-argument Init then creates its own SelectCategoryModify2.
        /// </summary>
        public virtual bool Init(System.Windows.Forms.Form form, ExternalCommandData commandData,
                                 List<Document> allDocuments, List<ElementInfoCS> elements,
                                 HashSet<ElementInfoCS> selectedElements)
        {
            return Init(form, commandData, allDocuments, elements, selectedElements, null);
        }

        /// <summary>
        /// Resets the parameter dictionaries and hidden columns, fills elements from a category
        /// dialog when the list is empty, builds the grid table, and lets the controller adjust it
        /// before binding. Returns false if the dialog is cancelled or no table is built.
        /// </summary>
        public virtual bool Init(System.Windows.Forms.Form form, ExternalCommandData commandData,
                                 List<Document> allDocuments, List<ElementInfoCS> elements,
                                 HashSet<ElementInfoCS> selectedElements, SelectCategoryModify2 formSelectCategory)
        {
            this.commandData = commandData;
            this.selectedElements = selectedElements;
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            // Copying the newly created empty allParameters leaves commonParameters empty too.
            // Both are then filled by BuildTable through their ref arguments.
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);

            ElementsToDataTable elementDataConverter = new ElementsToDataTable(false);

            if (elements.Count == 0)
            {
                if (formSelectCategory == null)
                {
                    formSelectCategory = new SelectCategoryModify2(commandData);
                }
                formSelectCategory.ShowDialog();
                if (formSelectCategory.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    // The dialog's elements replace the empty list. Each one is also added to the
                    // caller's selectedElements set, because that set is the same object stored in
                    // this.selectedElements.
                    elements = formSelectCategory.CategoryElements;
                    foreach (var el in elements)
                    {
                        selectedElements.Add(el);
                    }
                }
                else
                {
                    return false;
                }
            }
            if (HiddenParameters == null)
            {
                HiddenParameters = new HashSet<string>();
            }
            // A null HiddenParameters is replaced with an empty set just before this call, so
            // BuildTable always gets a set.
            _dataTable = elementDataConverter.BuildTable(elements, hiddenColumns, HiddenParameters, ref allParameters, ref commonParameters, allDocuments, AddBidGoupingParameters);

            if (_dataTable == null)
            {
                return false;
            }
            else
            {
                try
                {
                    // The controller is asked to prepare the table only if it implements
                    // IBidBrowserDataProceeder. A null controller also skips this, because an as
                    // cast on null gives null.
                    PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Interfaces.IBidBrowserDataProceeder dp =
                        controler as PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Interfaces.IBidBrowserDataProceeder;

                    if (dp != null)
                    {
                        dp.PrepareBidBrowserData(_dataTable, ref allParameters);
                    }
                }
                catch (Exception ex)
                {
                    // Errors from preparing the data are logged and ignored, so the browser is
                    // still initialized with the table as built.
                    Utilities.DebugUtilities.WriteLine(" public virtual bool Init(System.Windows.Forms.Form form ", ex);
                }
            }

            bidBrowser.Init(commandData, _dataTable, selectedParameters, controler);

            return true;
        }

        /// <summary>
        /// Builds the table from _allElements and _allDocuments, which must be set first as InitNew
        /// does. It also fills groupingParameters and binds the result to the browser. Returns
        /// false when no table can be built.
        /// </summary>
        protected bool InitData()
        {

            ElementsToDataTable elementDataConverter = new ElementsToDataTable(false);

            _dataTable = elementDataConverter.BuildTable(_allElements, hiddenColumns, ref allParameters, ref commonParameters, _allDocuments, false, true, ref groupingParameters);

            if (_dataTable == null)
            {
                return false;
            }

            bidBrowser.Init(commandData, _dataTable, selectedParameters, controler);

            return true;
        }

        /// <summary>
        /// Asks for categories, then picks the parameters file and controller to match. A single
        /// category gets its own "&lt;prefix&gt;&lt;name&gt;.xml" file, and every other count uses
        /// "&lt;prefix&gt;_Default.xml". Finally it gathers each chosen category's elements into
        /// elements. Returns false only when the grid dialog is cancelled.
        /// </summary>
        protected virtual bool InitFromEmptySelection(List<Document> allDocuments, ref List<ElementInfoCS> elements)
        {
            GC.Collect();
            Dictionary<string, Category> categoriesChosen = ModifyElementsCategories.ChooseCategory(commandData);
            #region...and create data table with selected categories
            DataTable dt = new DataTable();
            dt.Columns.Add("CategoryElement", typeof(Category));
            dt.Columns.Add("Category");
            // Each row pairs a Category object with its display name. The dictionary comes
            // straight from ChooseCategory.
            foreach (var item in categoriesChosen)
            {
                dt.Rows.Add(item.Value, item.Key);
            }
            dt.DefaultView.Sort = "Category";
            GC.Collect();
            #endregion
            #region... Categories selection form
            string formCaption = Ac.Mui.Localization.GetString("globalCaptionSelectCategories");
            string categoryColumnDisplayName = Ac.Mui.Localization.GetString("globalCaptionCategory");
            FormShowData formShowData = new FormShowData(dt.DefaultView, formCaption,
                DataGridViewSelectionMode.FullRowSelect, new[] { false, true },
                new[] { 10, 300 },
                new[] { "CategoryElement", categoryColumnDisplayName });

            formShowData.Width = 300;

            formShowData.EnableDoubleClick();

            // attach event to get only pre selected elements
            formShowData.ShowDataAfterShown += FormShowData_FormAfterShown;

            formShowData.ShowDialog();

            if (formShowData.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                // Both the list and the output elements start fresh, so elements from an earlier
                // run are not carried over.
                _selectedCategories = new List<Category>();

                elements = new List<ElementInfoCS>();

                DataGridViewSelectedRowCollection selectedRows = formShowData.dataGrid.SelectedRows;
                if (selectedRows != null)
                {
                    // selectedCategories is keyed by category name. Adding the same name twice
                    // throws, and that exception is logged and skipped below.
                    selectedCategories.Clear();

                    foreach (DataGridViewRow dataGridRow in selectedRows)
                    {
                        try
                        {

                            Category category = dataGridRow.Cells["CategoryElement"].Value as Category;
                            _selectedCategories.Add(category);

                            try
                            {
                                selectedCategories.Add(category.Name, category);
                            }

                            catch (Exception ex)
                            {
                                Utilities.DebugUtilities.WriteLine(ex);
                            }


                        }
                        catch { }
                    }
                    // Only exactly one category gets its own file. For example, a single chosen
                    // category named Doors gives selectedParametersFilePreffix + "Doors.xml", with
                    // groupingFilePreffix added in front of that for the grouping file. Zero or
                    // several selected rows take the default branch.
                    if (_selectedCategories.Count == 1)
                    {
                        _isMultipleCategories = false;

                        string fileName = this.selectedParametersFilePreffix + _selectedCategories[0].Name + ".xml";

                        controler = new ElementInfoControlerModify2(
                              this.groupingFilePreffix + fileName,
                            fileName, null);

                        // The new controller is given to the browser too, so later grid operations
                        // use the category-specific files.
                        this.bidBrowser._controler = controler;

                        _specifiedParametersFileName = fileName;

                        // This loads or creates the column selection for the new file. It must
                        // come after _specifiedParametersFileName is set, since
                        // LoadSelectedParameters and SaveSelectedParameters are called without a
                        // file name.
                        RefreshSelectedParameters(fileName);

                        OnSelectedCategoriesChanged(_selectedCategories[0].Name, null);

                    }
                    else
                    {
                        _isMultipleCategories = true;

                        string fileName = this.selectedParametersFilePreffix + "_Default.xml";

                        controler = new ElementInfoControlerModify2(
                            this.groupingFilePreffix + fileName,
                            fileName, null);

                        this.bidBrowser._controler = controler;

                        _specifiedParametersFileName = fileName;

                        RefreshSelectedParameters(fileName);

                        OnSelectedCategoriesChanged("", null);


                    }

                    // The field groups currently chosen in the browser limit which element data
                    // DocumentManager loads for each category. They are read once and used for
                    // every category.
                    ElementInfoCS.ElementFieldGroups group = this.bidBrowser.GetSelectedGroups();

                    foreach (Category selectedItem in _selectedCategories)
                    {

                        DocumentManager.GetCategoryPartialElementInfoCS(allDocuments, selectedItem, ref elements, group);

                    }
                }
                #endregion
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stores the command data, documents and selection set, and resets the parameter state.
        /// When no elements are given it runs the category prompt, which replaces elements through
        /// ref. The table is then built through InitData. Returns false if the user cancels the
        /// prompt or no table is built.
        /// </summary>
        public virtual bool InitNew(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements,
                         HashSet<ElementInfoCS> selectedElements)
        {
            this.commandData = commandData;
            this.selectedElements = selectedElements;
            _allDocuments = allDocuments;
            _selectedCategories = new List<Category>();
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);

            if (elements.Count == 0)
            {
                if (!InitFromEmptySelection(allDocuments, ref elements))
                {
                    return false;
                }
            }
            _allElements = elements;

            return InitData();
        }

        /// <summary>
        /// Selects exactly those grid rows whose category name matches an entry in
        /// _selectedCategories and clears all others. It does nothing when that list is null or
        /// empty. Matching is by Name, not by Id.
        /// </summary>
        protected virtual void FormShowData_FormAfterShown(object sender, EventArgs e)
        {
            if (_selectedCategories != null && _selectedCategories.Count > 0)
            {
                FormShowData form = sender as FormShowData;

                if (form != null)
                {
                    foreach (DataGridViewRow row in form.dataGrid.Rows)
                    {
                        Category category = row.Cells["CategoryElement"].Value as Category;

                        if (category != null)
                        {
                            bool foundOne = false;
                            foreach (var selectedItem in _selectedCategories)
                            {
                                if (selectedItem.Name == category.Name)
                                {
                                    foundOne = true;
                                    break;
                                }
                            }

                            if (foundOne)
                            {
                                row.Selected = true;
                            }
                            else
                            {
                                row.Selected = false;
                            }
                        }
                    }
                    // The width is set again here after the dialog is shown.
                    form.Width = 300;
                }
            }
        }

        #endregion

        #endregion

        #endregion

        #region Context menu methods

        /// <summary>
        /// Opens the blueprint form for the selected rows inside a SubTransaction. OK commits,
        /// regenerates the document and refreshes the active view. Any other result rolls back,
        /// which undoes every document change made since Start.
        /// </summary>
        private void miCreateBluePrint_Click(object sender, EventArgs e)
        {
            SubTransaction t = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
            UIDocument uidoc = new UIDocument(commandData.Application.ActiveUIDocument.Document);
            // If the subtransaction does not start, for example because no Transaction is open,
            // the form is never shown.
            if (t.Start() == TransactionStatus.Started)
            {
                HashSet<ElementInfoCS> elements = GetSelectedElementInfoCSs();

                CreateBuePrintForm form = new CreateBuePrintForm(elements, commandData);
                form.ShowDialog();
                if (form.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    t.Commit();
                    commandData.Application.ActiveUIDocument.Document.Regenerate();
                    uidoc.RefreshActiveView();
                }
                else
                {
                    t.RollBack();
                }
            }
        }
        #endregion

        #region Control events

        /// <summary>
        /// Runs after the browser configuration changes. If BeforeConfigure saved any rows, it
        /// filters the grid back to rows where at least one cell parses as an integer equal to the
        /// integer id of one of those elements. Cells that do not parse become -1 and match no
        /// element.
        /// </summary>
        protected virtual void bidBrowser_AfterConfigure(object sender, EventArgs e)
        {
            //Refilter config change for the selected items, or if there are no more selected rows then
            //display all rows when the button is enabled
            if (selectedElementsFromCurrentGridView != null && selectedElementsFromCurrentGridView.Count > 0)
            {
                try
                {
                    // Every cell of a row is tested, not only an id column. So any integer-valued
                    // cell equal to a saved element id keeps the row. Any exception during
                    // filtering is swallowed, and the grid is left as it is.
                    bidBrowser.FilterRows(row => (from cell in row.Cells.OfType<DataGridViewCell>()
                                                  let id = cell.Value
                                                  where id != null
                                                  select int.TryParse(id.ToString(), out int i) ? i : -1
                                            ).Any(x => selectedElementsFromCurrentGridView.Any(y => y.Element.Id.IntegerValue == x)));

                }
                catch { }
            }
        }

        /// <summary>
        /// Saves the rows currently in the grid before the configuration changes, so
        /// bidBrowser_AfterConfigure can restore that subset afterwards.
        /// </summary>
        private void bidBrowser_BeforeConfigure(object sender, EventArgs e)
        {
            selectedElementsFromCurrentGridView = GetCurrentGridViewRows();
        }

        /// <summary>
        /// Returns true when every selected cell has the row index of the first cell, or when the
        /// collection is empty. It returns false at the first cell on a different row.
        /// </summary>
        private bool IsSelectedCellsOnSameRow(DataGridViewSelectedCellCollection dataGridViewSelectedCellCollection)
        {
            int currentRowIndex = -1;
            foreach (DataGridViewCell cell in dataGridViewSelectedCellCollection)
            {
                if (currentRowIndex != -1)
                {
                    if (cell.RowIndex == currentRowIndex)
                    {
                        continue;
                    }
                    return false;
                }
                currentRowIndex = cell.RowIndex;
            }
            return true;
        }

        /// <summary>
        /// Pastes the copied cells as a block anchored at the one selected cell. Each copied cell
        /// keeps its offset from the copied block's minimum row and column. For example, copied
        /// cells at columns 3 and 4 on row 5, with minColumnIndex 3 and minRowIndex 5, pasted at
        /// column 1 row 10, land at columns 1 and 2 on row 10.
        /// </summary>
        private void miPaste_Click(object sender, EventArgs e)
        {
            // Pasting needs exactly one selected cell and a non-null copied set. Otherwise nothing
            // happens.
            if (bidBrowser.DataGridView.SelectedCells.Count == 1 && cells != null)
            {
                var gridView = bidBrowser.DataGridView;
                var currentCell = gridView.SelectedCells[0];

                foreach (DataGridViewCell cell in cells)
                {
                    int targetColumnIndex = currentCell.ColumnIndex + cell.ColumnIndex - minColumnIndex;
                    int targetRowIndex = currentCell.RowIndex + cell.RowIndex - minRowIndex;

                    // Targets outside the grid's columns or rows are skipped one by one, so a
                    // block that runs past the edge is pasted only in part.
                    if (targetColumnIndex < 0 || targetColumnIndex >= gridView.ColumnCount ||
                        targetRowIndex >= gridView.RowCount || targetRowIndex < 0)
                    {
                        continue;
                    }

                    DataGridViewCell targetCell = gridView.Rows[targetRowIndex].Cells[targetColumnIndex];

                    // Read-only target cells are left unchanged while the rest of the block is
                    // still pasted.
                    if (targetCell.ReadOnly)
                    {
                        continue;
                    }

                    targetCell.Value = cell.Value;
                }
            }
        }

        #endregion

    }
}
