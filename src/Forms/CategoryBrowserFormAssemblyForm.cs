/*
 * Hosts a category browser for picking family types or assemblies, with a family search control
 * that narrows the assembly list, and keeps the window's placement across instances in static
 * fields. A caller creates the form, whose constructor localizes the controls and hands
 * FoundFamiliesCallBack to the search control, then calls one Initialize overload to store the
 * command data, set up the browser and register selection callbacks, some of them on a
 * CategoryBrowserController. Each search result refills the browser and is saved to XML, and
 * DeserializeAndSetSearchRequest replays that saved request when the assembly overload runs. List
 * and tree selections set selectedElementId and selectedAssemblyId, which the Edit Family and Type
 * Name Configuration buttons read. OK and Cancel close this form and then the parent form, if one
 * was given.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Form = System.Windows.Forms.Form;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms
{
    public partial class CategoryBrowserFormAssemblyForm : Form
    {
        /// <summary>
        /// Shared by every instance: Form2_FormClosing writes these and SetPosition reads them, so
        /// a new form opens where the last one closed. A locationX of 0 is read as nothing saved
        /// yet.
        /// </summary>
        private static int locationX;
        private static int locationY;
        private static int formHeight;
        private static int formWidth;
        private static int splitterDistance;
        /// <summary>
        /// Set by every Initialize overload; the selection and button handlers read the active
        /// document through it.
        /// </summary>
        private ExternalCommandData _commandData;
        /// <summary>
        /// Set by a single list selection or by a tree node whose type resolves to a FamilySymbol;
        /// it stays null until one of these happens.
        /// </summary>
        private ElementId selectedElementId;
        /// <summary>
        /// Assigned only when the single selected assembly item resolves to a FamilySymbol.
        /// </summary>
        private ElementId selectedAssemblyId;

        /// <summary>
        /// Closed together with this form by both OK and Cancel.
        /// </summary>
        private Form _BIDForm;

        private List<int> _selectedElementsIds;

        /// <summary>
        /// Set only by the overload that takes a controller; buttonTypeNameConfiguration_Click
        /// writes its ntn field.
        /// </summary>
        private CategoryBrowserController _cbc;

        private int okButtonEnableMode;

        /// <summary>
        /// Signature that familySearchControl calls back with the matching family ids and the
        /// request that produced them.
        /// </summary>
        delegate void FoundFamilies(HashSet<ElementId> filteredFamilies, SearchRequestManager searchRequest);

        public CategoryBrowserFormAssemblyForm()
        {
            InitializeComponent();

            if (!DesignMode)
            {
                // Runs after InitializeComponent because it sets the texts of the controls created
                // there.
                Ac.Mui.Localization.SetControlsText(this);

                // Wired in the constructor so the callback is already in place when an Initialize
                // overload replays a saved search.
                InitializeSearchComponent();
            }
        }

        /// <summary>
        /// Lets the browser fill itself from a set of ids and hooks list selection and tree
        /// selection to this form.
        /// </summary>
        public void Initialize(ExternalCommandData commandData, HashSet<ElementId> familyHash)
        {
            SetPosition();

            _commandData = commandData;

            this.catBrowser.Init(commandData, familyHash);
            
            this.catBrowser.selectedItemChangedCallBack(this.itemSelected);
            this.catBrowser.treeAfterSelectCallBack(this.treeAfterSelect);
            this.catBrowser.selectedItemChangedCallBack(this.itemSelected);
        }

        /// <summary>
        /// Stores the command data, selected element ids and parent form, and hooks list selection
        /// to itemSelected.
        /// </summary>
        public void Initialize(ExternalCommandData commandData, ElementId categoryId, List<int> selectedElementsIds, Form parentForm, bool onlySkyligths)
        {
            SetPosition();

            _commandData = commandData;
            _selectedElementsIds = selectedElementsIds;
            _BIDForm = parentForm;

            this.catBrowser.selectedItemChangedCallBack(this.itemSelected);
        }

        /// <summary>
        /// Sets up the form for replacing assemblies: the browser is filled for the category and
        /// selected elements, search is limited to assemblies of that category, the controller
        /// receives the selection and checkbox events, and the last saved search is replayed.
        /// </summary>
        public void Initialize(ExternalCommandData commandData, ElementId categoryId, List<int> selectedElementsIds, Form parentForm, CategoryBrowserController cbc)
        {
            SetPosition();

            _commandData = commandData;
            _selectedElementsIds = selectedElementsIds;
            _BIDForm = parentForm;


            catBrowser.Init(commandData, categoryId, selectedElementsIds, true);

            familySearchControl.SetCommandData(commandData);
            
            // Limits search results to assemblies of categoryId, which FoundFamiliesCallBack then
            // loads through FillDataTableAssembliesForReplaceFiltered.
            familySearchControl.FilterAssemblys = true;
            
            familySearchControl.SetAssemblyCategoryId(categoryId);

            // Only this overload enables and shows the checkbox.
            checkBoxKeepOldDimensions.Enabled = true;
            checkBoxKeepOldDimensions.Visible = true;

            this._cbc = cbc;

            // The form and the controller each get the item and assembly selection events: the
            // form's handlers record ids and enable OK, and the controller's handlers do their own
            // work.
            this.catBrowser.selectedItemChangedCallBack(this.itemSelected);
            this.catBrowser.treeAfterSelectCallBack(this.treeAfterSelect);

            this.catBrowser.selectedItemChangedCallBack(cbc.itemSelected);
            
            this.catBrowser.AssemblySelectionChangedCallback(cbc.SelectedAssemblyChanged);

            this.catBrowser.AssemblySelectionChangedCallback(this.SelectedAssemblyChanged);

            // Added alongside cbKeepOldDimensions_CheckedChanged, which InitializeComponent wired,
            // so one toggle updates the browser and also notifies the controller.
            this.cbKeepOldDimensionsCallBack(cbc.cbKeepOldDimensionsCheckedChanged);

            Refresh();

            // Called last so the replayed search runs with the command data and assembly filter
            // set above.
            DeserializeAndSetSearchRequest();
        }

        /// <summary>
        /// Loads the default condition and type lists into the search control before registering
        /// FoundFamiliesCallBack as its result handler.
        /// </summary>
        public void InitializeSearchComponent()
        {
            this.familySearchControl.InitializeDefaultSearchCondition();

            this.familySearchControl.InitializeDefaultSearchTypes();

            FoundFamilies delegateFoundFamilies = new FoundFamilies(FoundFamiliesCallBack);

            this.familySearchControl.SetSearchCallback(delegateFoundFamilies);
        }

        /// <summary>
        /// Runs after every search: it reloads the browser's assembly table with the matching
        /// family ids, then writes the request to XML so that DeserializeAndSetSearchRequest can
        /// replay it on the next open.
        /// </summary>
        public void FoundFamiliesCallBack(HashSet<ElementId> filteredFamilies, SearchRequestManager searchRequest)
        {
            this.catBrowser.FillDataTableAssembliesForReplaceFiltered(filteredFamilies);

            ApplicationData.SerializeXml(searchRequest, XMLFamilyAssemblySearchContolFileName.XmlFileName);
        }

        /// <summary>
        /// Maps category ids to the ids of families that own element types in those categories. The
        /// HashSet removes duplicates: three door types from two door families give two ids.
        /// </summary>
        private HashSet<ElementId> FormatFamilyHashFromCategoryHash(HashSet<ElementId> familyHash)
        {
            HashSet<ElementId> resultHash = new HashSet<ElementId>();

            foreach (ElementId eid in familyHash)
            {
                // A new collector is made for each category because filters applied to a
                // FilteredElementCollector accumulate.
                FilteredElementCollector fec = new FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document);

                // Only element types are collected, and the FamilySymbol check below drops types
                // that don't belong to a loadable family.
                IList<Element> filteredFamilies = fec.OfCategoryId(eid).WhereElementIsElementType().ToElements();

                foreach (Element e in filteredFamilies)
                {
                    if (e is FamilySymbol)
                    {
                        FamilySymbol fs = (FamilySymbol)e;

                        resultHash.Add(fs.Family.Id);
                    }
                }

            }

            return resultHash;
        }

        /// <summary>
        /// Replays the saved search request, or, when deserialization gives null, runs a default
        /// search with empty text, the "contains" condition and the family-name search type, so the
        /// browser is filled by a search in both cases.
        /// </summary>
        private void DeserializeAndSetSearchRequest()
        {
            SearchRequestManager searchRequest = (SearchRequestManager)ApplicationData.DeserializeXml(typeof(SearchRequestManager), XMLFamilyAssemblySearchContolFileName.XmlFileName);

            if (searchRequest != null)
            {
                this.familySearchControl.SearchBySearchRequest(searchRequest);
            }
            else
            {
                SearchRequestManager searchRequest2 = new SearchRequestManager();
                searchRequest2.SearchCondition = Ac.Mui.Localization.GetString("comboBoxItemSearchContains");
                searchRequest2.SearchText = "";
                searchRequest2.SearchType = Ac.Mui.Localization.GetString("comboBoxItemSearchControlSearchFamilyName");
                this.familySearchControl.SearchBySearchRequest(searchRequest2);
            }


        }

        public void SetModifyDoorsCaption()
        {
            this.Text = Ac.Mui.Localization.GetString("globalCaptionDoorModify");
        }

        public void SetFormCaption(string caption)
        {
            this.Text = caption;
        }

        public void buttonCloseVisible(bool visible)
        {
            this.buttonCancel.Visible = visible;
        }

        public void buttonOkVisible(bool visible)
        {
            this.buttonOK.Visible = visible;
        }

        /// <summary>
        /// Passes straight through to the browser.
        /// </summary>
        public void AssemblyWindowVisible()
        {
           this.catBrowser.AssemblyWindowVisible();
        }

        public void ShowKeepOldDimensionsCheckBox(bool visible)
        {
            checkBoxKeepOldDimensions.Visible = visible;
            checkBoxKeepOldDimensions.Visible = true;
        }

        public void SetBIDForm(Form bid)
        {
            _BIDForm = bid;
        }

        /// <summary>
        /// The button always starts disabled here; treeAfterSelect enables it once a node resolves
        /// to a FamilySymbol.
        /// </summary>
        public void buttonEditFamilySetVisible(bool visible)
        {
            this.buttonEditFamily.Visible = visible;

            this.buttonEditFamily.Enabled = false;
        }

        /// <summary>
        /// Adds a handler next to buttonEditFamily_Click, which stays wired.
        /// </summary>
        public void buttonEditFamilyCallBack(EventHandler handler)
        {
            this.buttonEditFamily.Click += handler;
        }

        /// <summary>
        /// Both filter methods pass their arguments on to the browser unchanged.
        /// </summary>
        public void ExcludeCategoryFamilyHavingBuiltinParameter(ElementId catId, BuiltInParameter parameter, StorageType st, object parameterValue)
        {
            this.catBrowser.ExcludeCategoryFamilyHavingBuiltinParameter(catId, parameter, st, parameterValue);
        }

        public void IncludeOnlyCategoryFamilyHavingBuiltinParameter(ElementId catId, BuiltInParameter parameter, StorageType st, object parameterValue)
        {
            this.catBrowser.IncludeOnlyCategoryFamilyHavingBuiltinParameter(catId, parameter, st, parameterValue);
        }

        /// <summary>
        /// Multicast handlers run in the order they were added, so handlers added here run after
        /// okButton_Click has already called Close.
        /// </summary>
        public void buttonOkCallBack(EventHandler handler)
        {
            this.buttonOK.Click += handler;
        }

        public void cbKeepOldDimensionsCallBack(EventHandler handler)
        {
            this.checkBoxKeepOldDimensions.CheckedChanged += handler;
        }

        /// <summary>
        /// Only a single selection records an id; an empty or multiple selection keeps the previous
        /// value. Each item's Tag must hold an ElementId.
        /// </summary>
        private void itemSelected(object sender, EventArgs e)
        {
            ListView view = (ListView)sender;
            if (view.SelectedItems.Count == 1)
            {
                selectedElementId = (ElementId)view.SelectedItems[0].Tag;

            }
        }

        /// <summary>
        /// Passes straight through to the browser.
        /// </summary>
        public void itemSelectedAssemblyCallback(EventHandler handler)
        {
            this.catBrowser.selectedItemAssemblyChangedCallBack(handler);
        }

        /// <summary>
        /// OK is enabled on every assembly selection change, including when nothing usable is
        /// selected, but the id is stored only for one item whose Tag resolves to a FamilySymbol.
        /// </summary>
        private void SelectedAssemblyChanged(object sender, EventArgs e)
        {
            this.buttonOK.Enabled = true;

            ListView view = (ListView)sender;

            if (view.SelectedItems.Count == 1)
            {
                ElementId assemblyId = (ElementId)view.SelectedItems[0].Tag;

                if (assemblyId != null)
                {
                    Element element = _commandData.Application.ActiveUIDocument.Document.get_Element(assemblyId);

                    if (element is FamilySymbol)
                    {
                        selectedAssemblyId = assemblyId;
                    }
                }
            }
        }

        public void FamilyInstanceTag()
        {

        }

        /// <summary>
        /// Edit Family is turned off first and turned back on only when the node's TypeId resolves
        /// to a FamilySymbol, so a node whose TypeId is null leaves it off. Every node's Tag must
        /// be a TreeNodeTagInfo.
        /// </summary>
        private void treeAfterSelect(object sender, EventArgs e)
        {
            this.buttonEditFamily.Enabled = false;

            TreeView treeCategoryBrowser = (TreeView)sender;


            TreeNode node = treeCategoryBrowser.SelectedNode;

            TreeNodeTagInfo tags = (TreeNodeTagInfo)node.Tag;

            ElementId typeId = tags.TypeId;

            if (typeId != null)
            {
                Element element = _commandData.Application.ActiveUIDocument.Document.get_Element(typeId);

                if (element is FamilySymbol)
                {
                    selectedElementId = typeId;

                    this.buttonEditFamily.Enabled = true;
                }
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // This form closes first, then the parent form.
            this.Close();

            if (_BIDForm != null)
            {
                _BIDForm.Close();
            }
        }

        /// <summary>
        /// Restores the saved location, size and splitter when locationX is not 0; otherwise it
        /// places the form at (100, 100) and keeps the size from InitializeComponent. Example: a
        /// form closed at (0, 300) leaves locationX at 0, so the next one opens at (100, 100).
        /// </summary>
        private void SetPosition()
        {
            if (locationX != 0)
            {
                this.Location = new System.Drawing.Point(locationX, locationY);

                this.Size = new System.Drawing.Size(formWidth, formHeight);

                this.catBrowser.setSplitterDistance(splitterDistance);
            }
            else
            {
                this.Location = new System.Drawing.Point(100, 100);
            }
        }

        /// <summary>
        /// Saves placement on every close, whatever the reason; Width and Height are the outer
        /// size, which is what SetPosition assigns back to Size.
        /// </summary>
        private void Form2_FormClosing(object sender, FormClosingEventArgs e)
        {
            locationX = this.Location.X;
            locationY = this.Location.Y;

            formHeight = Height;
            formWidth = Width;

            splitterDistance = this.catBrowser.getSplitterDistance();
        }

        /// <summary>
        /// Checked hides the extra family symbols and disables type-name configuration, and
        /// unchecked does the opposite. InitializeComponent starts the box checked with the button
        /// disabled, which matches the checked branch.
        /// </summary>
        private void cbKeepOldDimensions_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkBoxKeepOldDimensions.Checked)
            {
                this.catBrowser.ShowAllFamilySymbols = false;
                this.buttonTypeNameConfiguration.Enabled = false;
            }
            else
            {
                this.catBrowser.ShowAllFamilySymbols = true;
                this.buttonTypeNameConfiguration.Enabled = true;
            }
        }

        /// <summary>
        /// Replaces the caller's set with a new one holding the ids of 39 fixed built-in categories
        /// taken from the document settings; nothing from the old set is kept.
        /// </summary>
        public static void FillCategories(Document oDocument, ref HashSet<ElementId> familyHash)
        {
            Categories categories = oDocument.Settings.Categories;
            Category category = null;

            familyHash = new HashSet<ElementId>();

            category = categories.get_Item(BuiltInCategory.OST_DuctTerminal);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_BoundaryConditions);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_CableTrayFitting);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_Casework);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_Columns);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_CommunicationDevices);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_ConduitFitting);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_DataDevices);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_Doors);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_DuctAccessory);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_DuctFitting);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_ElectricalEquipment);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_ElectricalFixtures);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_Entourage);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_FireAlarmDevices);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_Furniture);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_FurnitureSystems);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_GenericModel);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_LightingDevices);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_LightingFixtures);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_Mass);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_MechanicalEquipment);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_NurseCallDevices);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_Parking);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_PipeAccessory);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_PipeFitting);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_Planting);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_PlumbingFixtures);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_SecurityDevices);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_Site);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_SpecialityEquipment);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_Sprinklers);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_StructuralColumns);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_StructConnections);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_StructuralFoundation);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_StructuralFraming);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_StructuralStiffener);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_TelephoneDevices);
            familyHash.Add(category.Id);

            category = categories.get_Item(BuiltInCategory.OST_Windows);
            familyHash.Add(category.Id);
        }

        /// <summary>
        /// Edit Family is enabled only after treeAfterSelect finds a FamilySymbol, which this cast
        /// relies on. The family is opened for editing, saved as an .rfa file at a path from
        /// ApplicationData, and closed without saving again; then this form closes and the file is
        /// opened on a pool thread.
        /// </summary>
        private void buttonEditFamily_Click(object sender, EventArgs e)
        {
            Element element = _commandData.Application.ActiveUIDocument.Document.get_Element(selectedElementId);

            FamilySymbol selectedFamilySymbol = (FamilySymbol)element;
            Family selectedFamily = selectedFamilySymbol.Family;

            try
            {
                // The catch block below chooses the message shown when EditFamily or saving fails.
                Document famDocument = _commandData.Application.ActiveUIDocument.Document.EditFamily(selectedFamily);
                string fileName = selectedFamily.Name + ".rfa";
                string path = ApplicationData.GetFileName(fileName, true);
                famDocument.SaveAs(path);
                famDocument.Close(false);
                this.Close();

                // Starts processing the background thread
                ThreadPool.QueueUserWorkItem(new WaitCallback(OpenFamily), path);
            }
            catch (Exception ex)
            {
                // The failure is logged, then one message is shown: not editable is checked first,
                // in-place second, and a general message covers every other case.
                DebugUtilities.WriteLine(ex);

                string caption = Ac.Mui.Localization.GetString("messageBoxCaptionMessage");

                if (!selectedFamily.IsEditable)
                {
                    string msg = Ac.Mui.Localization.GetString("messageFamilyIsNotEditable");
                    MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    return;
                }

                if (selectedFamily.IsInPlace)
                {
                    string msg = Ac.Mui.Localization.GetString("messageFamilyEditIsInPlace");
                    MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    return;
                }

                string msg1 = Ac.Mui.Localization.GetString("messageCantEditFamily");
                MessageBox.Show(msg1, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread; Process.Start with a file path opens it with the
        /// application associated with .rfa files.
        /// </summary>
        private static void OpenFamily(object stateInfo)
        {
            string path = (string)stateInfo;
            System.Diagnostics.Process.Start(path);
        }

        /// <summary>
        /// Cancel follows the same close order as OK.
        /// </summary>
        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.Close();

            if (_BIDForm != null)
            {
                _BIDForm.Close();
            }
        }

        private void CategoryBrowserFormAssembly_Load(object sender, EventArgs e)
        {
            // Placement is applied again when the form loads, after the call made in Initialize.
            SetPosition();
        }

        /// <summary>
        /// The button is enabled only while Keep old dimensions is unchecked. An instance resolves
        /// to its Symbol and a symbol is used directly; the unit found in the type name goes to the
        /// naming dialog, whose result is stored on the controller, so _cbc must have been set by
        /// the controller overload.
        /// </summary>
        private void buttonTypeNameConfiguration_Click(object sender, EventArgs e)
        {
            if (this.selectedElementId == null)
            {
                return;
            }

            Element element = _commandData.Application.ActiveUIDocument.Document.get_Element(this.selectedElementId);

            FamilySymbol fs = null;

            if (element is FamilyInstance)
            {
                FamilyInstance fi = (FamilyInstance)element;

                fs = fi.Symbol;
            }
            else if (element is FamilySymbol)
            {
                fs = (FamilySymbol)element;
            }

            NamingConfigurationForm distanceListForm = new NamingConfigurationForm();

            string name = "";
            string unit = "";
            string unit2 = "";

            // name, unit and unit2 are filled by reference; only unit is passed on.
            CategoryBrowserController.findUnitNameAddin(fs.Name, ref name, ref unit, ref unit2);

            distanceListForm.Initialize(unit, fs, fs.Category.Id.IntegerValue);

            distanceListForm.ShowDialog();

            // Copied after the modal dialog returns, whichever way the dialog was closed.
            this._cbc.ntn = distanceListForm.ntnReturn;
        }




    }
}
