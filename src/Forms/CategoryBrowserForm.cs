/*
 * A Revit add-in dialog where the user browses family types by category, searches them, and picks
 * one, then confirms, edits the family, configures type names or drags the type out. Callers first
 * call one of the Initialize variants. Each one restores the window from static fields saved at
 * the last close, gives the search control family ids, fills catBrowser, and wires selection
 * handlers that set selectedElementId and enable buttons. Search results return through
 * FoundFamiliesCallBack, which filters the browser and saves the request to XML.
 * DeserializeAndSetSearchRequest replays that request on the next initialization. Callers read the
 * outcome from SelectedElementId, DialogResult, exitCode and selectedFamilySymbolForDrag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms
{
    using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
    using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
    using PelreLia.Revit.BID.ExtentionsSmartBrowser.Properties;
    using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
    using Ac.Mui;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using System.Collections;
    using Form = System.Windows.Forms.Form;

    /// <summary>
    /// Holds the picked type id, the window geometry shared by every instance, and optional links
    /// to a parent form and a CategoryBrowserController that the OK, Cancel and naming actions act
    /// on.
    /// </summary>
    public class CategoryBrowserForm : Form, F1Help
    {


        #region Variables

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button button1;
        internal System.Windows.Forms.Panel topPanel;
        private PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.CategoryBrowserControl1 catBrowser;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        internal System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.CheckBox checkBoxKeepOldDimensions;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonEditFamily;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonTypeNameConfiguration;
        private PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.FamilySearchControl1 familySearchControl;
        public System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
        public System.Windows.Forms.RadioButton radioButtonFemaleConnection;
        public System.Windows.Forms.RadioButton radioButtonMaleConnection;

        // Used in callback for search results, used by FamilySearchControl1.
        // Stores the filtered ElementIds of the families that should be found in familyTreeView.
        private delegate void FoundFamilies(HashSet<ElementId> filteredFamilies, SearchRequestManager searchRequest);

        // This variable stores the last (x,y) position of the popup window(this form).
        // It is used to locate the next popup window at the same location as the last.
        // It is static to allow the variable to be shared accross instances of this form.
        private static int locationX;
        private static int locationY;
        /// <summary>
        /// Saved together with the position in Form2_FormClosing and restored by SetPosition only
        /// when locationX is non-zero, so the first form of a session keeps its designer client
        /// size of 720 by 644 and the tree-list splitter keeps its default.
        /// </summary>
        private static int formHeight;
        private static int formWidth;
        private static int splitterDistance;
        /// <summary>
        /// Assigned by every Initialize variant before anything else reads it;
        /// FormatFamilyHashFromCategoryHash, treeAfterSelect, the edit, naming and drag handlers
        /// all reach the active document through it, so none of them works before an Initialize
        /// call.
        /// </summary>
        private ExternalCommandData _commandData;
        /// <summary>
        /// Null until itemSelected or treeAfterSelect records a pick, and not cleared afterwards in
        /// this form, so it keeps the last single selection even after the list selection changes
        /// to zero or several items.
        /// </summary>
        private ElementId selectedElementId;
        /// <summary>
        /// Parent form that okButton_Click and buttonClose_Click close right after this one when it
        /// is not null; set by the parent-taking Initialize overloads or SetBIDForm.
        /// </summary>
        private Form _BIDForm;
        private List<int> _selectedElementsIds = null;
        /// <summary>
        /// Target of the naming result in buttonTypeNameConfiguration_Click; set only by the
        /// controller Initialize overload or SetCBC.
        /// </summary>
        private CategoryBrowserController _cbc;
        public List<Element> intialSelectedElementsForTypeChange;
        /// <summary>
        /// Read once in CategoryBrowserForm_Load, so it must be set before the form is shown for
        /// the drag handler to be attached.
        /// </summary>
        public bool EnableDragDropWithSymbolPlace;
        /// <summary>
        /// Reset to null on every load and at the start of each drag; holds a symbol only after a
        /// drag whose selection resolved to a FamilySymbol.
        /// </summary>
        public FamilySymbol selectedFamilySymbolForDrag;
        /// <summary>
        /// Empty after construction and after each load; set to "DragDrop" when the drag handler
        /// hides the form, which lets a caller tell a drag from OK or Cancel.
        /// </summary>
        public string exitCode;
        /// <summary>
        /// When true, okButton_Click refuses to close without a selected element; when false, OK
        /// closes even with SelectedElementId still null.
        /// </summary>
        public bool oneSelected;

        #endregion

        #region Windows code

        /// <summary>
        /// Standard designer disposal: the components container is disposed only on an explicit
        /// dispose, then the base form releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. catBrowser fills the one-cell tableLayoutPanel3, which is anchored on
        /// all four sides, and panel2 docks at the top holding the keep-old-dimensions box. The
        /// search control is anchored bottom-left, and tableLayoutPanel5, bottom-right, holds the
        /// two radio buttons and four buttons in columns 0 to 5. OK, Edit Family and Type Name
        /// Configuration start disabled. Edit Family, Type Name Configuration and both radio
        /// buttons start hidden. The selection handlers and the visibility setters change these
        /// states.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonEditFamily = new System.Windows.Forms.Button();
            this.buttonTypeNameConfiguration = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.checkBoxKeepOldDimensions = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.radioButtonFemaleConnection = new System.Windows.Forms.RadioButton();
            this.radioButtonMaleConnection = new System.Windows.Forms.RadioButton();
            this.familySearchControl = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.FamilySearchControl1();
            this.catBrowser = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.CategoryBrowserControl1();
            this.tableLayoutPanel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.SuspendLayout();
            //
            // tableLayoutPanel3
            //
            this.tableLayoutPanel3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Controls.Add(this.catBrowser, 0, 0);
            this.tableLayoutPanel3.Location = new System.Drawing.Point(8, 33);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(704, 478);
            this.tableLayoutPanel3.TabIndex = 1;
            //
            // buttonEditFamily
            //
            this.buttonEditFamily.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonEditFamily.AutoSize = true;
            this.buttonEditFamily.Enabled = false;
            this.buttonEditFamily.Location = new System.Drawing.Point(379, 3);
            this.buttonEditFamily.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonEditFamily.Name = "buttonEditFamily";
            this.buttonEditFamily.Size = new System.Drawing.Size(80, 23);
            this.buttonEditFamily.TabIndex = 1;
            this.buttonEditFamily.Text = "Edit Family";
            this.buttonEditFamily.UseVisualStyleBackColor = true;
            this.buttonEditFamily.Visible = false;
            this.buttonEditFamily.Click += new System.EventHandler(this.buttonEditFamily_Click);
            //
            // buttonTypeNameConfiguration
            //
            this.buttonTypeNameConfiguration.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonTypeNameConfiguration.AutoSize = true;
            this.buttonTypeNameConfiguration.Enabled = false;
            this.buttonTypeNameConfiguration.Location = new System.Drawing.Point(236, 3);
            this.buttonTypeNameConfiguration.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonTypeNameConfiguration.Name = "buttonTypeNameConfiguration";
            this.buttonTypeNameConfiguration.Size = new System.Drawing.Size(137, 23);
            this.buttonTypeNameConfiguration.TabIndex = 3;
            this.buttonTypeNameConfiguration.Text = "Type Name Configuration";
            this.buttonTypeNameConfiguration.UseVisualStyleBackColor = true;
            this.buttonTypeNameConfiguration.Visible = false;
            this.buttonTypeNameConfiguration.Click += new System.EventHandler(this.buttonTypeNameConfiguration_Click);
            //
            // buttonOK
            //
            this.buttonOK.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonOK.AutoSize = true;
            this.buttonOK.Enabled = false;
            this.buttonOK.Location = new System.Drawing.Point(465, 3);
            this.buttonOK.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(80, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "Ok";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.okButton_Click);
            //
            // buttonCancel
            //
            this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.Location = new System.Drawing.Point(551, 3);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(80, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonClose_Click);
            //
            // panel2
            //
            this.panel2.Controls.Add(this.checkBoxKeepOldDimensions);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(720, 29);
            this.panel2.TabIndex = 41;
            //
            // checkBoxKeepOldDimensions
            //
            this.checkBoxKeepOldDimensions.AutoSize = true;
            this.checkBoxKeepOldDimensions.Checked = true;
            this.checkBoxKeepOldDimensions.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeepOldDimensions.Location = new System.Drawing.Point(13, 6);
            this.checkBoxKeepOldDimensions.Name = "checkBoxKeepOldDimensions";
            this.checkBoxKeepOldDimensions.Size = new System.Drawing.Size(123, 17);
            this.checkBoxKeepOldDimensions.TabIndex = 0;
            this.checkBoxKeepOldDimensions.Text = "Keep old dimensions";
            this.checkBoxKeepOldDimensions.UseVisualStyleBackColor = true;
            this.checkBoxKeepOldDimensions.CheckedChanged += new System.EventHandler(this.cbKeepOldDimensions_CheckedChanged);
            //
            // tableLayoutPanel5
            //
            this.tableLayoutPanel5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel5.AutoSize = true;
            this.tableLayoutPanel5.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel5.ColumnCount = 6;
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel5.Controls.Add(this.buttonTypeNameConfiguration, 2, 0);
            this.tableLayoutPanel5.Controls.Add(this.buttonEditFamily, 3, 0);
            this.tableLayoutPanel5.Controls.Add(this.radioButtonFemaleConnection, 1, 0);
            this.tableLayoutPanel5.Controls.Add(this.radioButtonMaleConnection, 0, 0);
            this.tableLayoutPanel5.Controls.Add(this.buttonCancel, 5, 0);
            this.tableLayoutPanel5.Controls.Add(this.buttonOK, 4, 0);
            this.tableLayoutPanel5.Location = new System.Drawing.Point(74, 610);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            this.tableLayoutPanel5.RowCount = 1;
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel5.Size = new System.Drawing.Size(634, 29);
            this.tableLayoutPanel5.TabIndex = 43;
            //
            // radioButtonFemaleConnection
            //
            this.radioButtonFemaleConnection.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.radioButtonFemaleConnection.AutoSize = true;
            this.radioButtonFemaleConnection.Location = new System.Drawing.Point(114, 6);
            this.radioButtonFemaleConnection.Name = "radioButtonFemaleConnection";
            this.radioButtonFemaleConnection.Size = new System.Drawing.Size(116, 17);
            this.radioButtonFemaleConnection.TabIndex = 4;
            this.radioButtonFemaleConnection.Text = "Female Connection";
            this.radioButtonFemaleConnection.UseVisualStyleBackColor = true;
            this.radioButtonFemaleConnection.Visible = false;
            //
            // radioButtonMaleConnection
            //
            this.radioButtonMaleConnection.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.radioButtonMaleConnection.AutoSize = true;
            this.radioButtonMaleConnection.Checked = true;
            this.radioButtonMaleConnection.Location = new System.Drawing.Point(3, 6);
            this.radioButtonMaleConnection.Name = "radioButtonMaleConnection";
            this.radioButtonMaleConnection.Size = new System.Drawing.Size(105, 17);
            this.radioButtonMaleConnection.TabIndex = 5;
            this.radioButtonMaleConnection.TabStop = true;
            this.radioButtonMaleConnection.Text = "Male Connection";
            this.radioButtonMaleConnection.UseVisualStyleBackColor = true;
            this.radioButtonMaleConnection.Visible = false;
            //
            // familySearchControl
            //
            this.familySearchControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.familySearchControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.familySearchControl.FilterAssemblys = false;
            this.familySearchControl.Location = new System.Drawing.Point(13, 514);
            this.familySearchControl.Name = "familySearchControl";
            this.familySearchControl.SearchCondition = null;
            this.familySearchControl.SearchTypes = null;
            this.familySearchControl.Size = new System.Drawing.Size(196, 130);
            this.familySearchControl.TabIndex = 42;
            //
            // catBrowser
            //
            this.catBrowser.DataTable = null;
            this.catBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.catBrowser.Location = new System.Drawing.Point(3, 3);
            this.catBrowser.Name = "catBrowser";
            this.catBrowser.ShowAllFamilySymbols = false;
            this.catBrowser.Size = new System.Drawing.Size(698, 472);
            this.catBrowser.TabIndex = 0;
            this.catBrowser.Load += new System.EventHandler(this.catBrowser_Load);
            //
            // CategoryBrowserForm
            //
            this.ClientSize = new System.Drawing.Size(720, 644);
            this.Controls.Add(this.tableLayoutPanel5);
            this.Controls.Add(this.familySearchControl);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.tableLayoutPanel3);
            this.Name = "CategoryBrowserForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Category Browser";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form2_FormClosing);
            this.Load += new System.EventHandler(this.CategoryBrowserForm_Load);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanel5.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Read by the caller after the dialog ends; null when nothing was picked, otherwise a
        /// FamilySymbol id from the tree or the Tag of the chosen list item.
        /// </summary>
        public ElementId SelectedElementId
        {
            get { return selectedElementId; }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of this class and sets the dialog result to cancel by default.
        /// </summary>
        public CategoryBrowserForm()
        {
            exitCode = string.Empty;

            // The designer controls must exist before Localization can set their texts and before
            // the search control can be configured, so this call comes first.
            InitializeComponent();
            if (!this.DesignMode)
            {
                Localization.SetControlsText(this);

                // Registers FoundFamiliesCallBack with the search control here, once per instance,
                // so every Initialize variant gets search results without wiring them again.
                InitializeSearchComponent();

                // open the help
                this.HelpRequested += OpenHelp;
            }
        }

        /// <summary>
        /// Gives the search control its default condition and type lists, then wraps
        /// FoundFamiliesCallBack in the FoundFamilies delegate and hands it over, so each completed
        /// search comes back into this form.
        /// </summary>
        public void InitializeSearchComponent()
        {
            familySearchControl.InitializeDefaultSearchCondition();
            familySearchControl.InitializeDefaultSearchTypes();

            FoundFamilies Callback = new FoundFamilies(FoundFamiliesCallBack);
            familySearchControl.SetSearchCallback(Callback);
        }

        public void SetFormCaption(string caption)
        {
            this.Text = caption;
        }

        /// <summary>
        /// familyHash holds category ids here. The search control receives the family ids derived
        /// from them, while catBrowser.Init receives the category ids unchanged.
        /// </summary>
        public void Initialize(ExternalCommandData commandData, HashSet<ElementId> familyHash)
        {
            // locate window and display at the same location as the last time this form was called.
            SetPosition();

            _commandData = commandData;
            familySearchControl.SetCommandData(commandData);

            // Needs _commandData, assigned just above, because the conversion queries the active
            // document.
            HashSet<ElementId> filteredFamilyHash = FormatFamilyHashFromCategoryHash(familyHash);
            familySearchControl.SetFamilyIdHash(filteredFamilyHash);

            catBrowser.Init(commandData, familyHash);

            // Event when a family is selected in catBrowser.familyTreeView node
            catBrowser.selectedItemChangedCallBack(new System.EventHandler(this.itemSelected));

            // Event when a type is selected in catBrowser.familyTypesListView item.
            catBrowser.treeAfterSelectCallBack(new System.EventHandler(this.treeAfterSelect));
            catBrowser.selectedItemChangedCallBack(new System.EventHandler(this.itemSelected));

            // Load and execute the last search request.
            DeserializeAndSetSearchRequest();
        }

        /// <summary>
        /// A non-empty result narrows the browser to those families and saves the request as the
        /// one DeserializeAndSetSearchRequest replays next time. A null or empty result only shows
        /// a message, leaving the browser and the saved request unchanged. Any exception is
        /// swallowed, so a failed filter or save shows nothing.
        /// </summary>
        public void FoundFamiliesCallBack(HashSet<ElementId> filteredFamilies, SearchRequestManager searchRequest)
        {
            try
            {
                if ((filteredFamilies != null) && (filteredFamilies.Count > 0))
                {
                    catBrowser.SetFilteredFamilies(filteredFamilies);

                    //// Persist the search request
                    ApplicationData.SerializeXml(searchRequest, XMLFamilySearchContolFileName.XmlFileName);
                }
                else
                {
                    MessageBoxUtilities.ShowMessage("messageSearchYieldedNoResults", MessageBoxIcon.Information);
                }
            }
            catch { }
        }

        /// <summary>
        /// Replays the last saved search when one exists. For example, a stored request with text
        /// "door" runs again, while a stored request whose text is blank or whitespace runs nothing
        /// at all. With no stored request, it runs a localized "contains" search on family name
        /// with empty text.
        /// </summary>
        private void DeserializeAndSetSearchRequest()
        {
            SearchRequestManager searchRequest = (SearchRequestManager)ApplicationData.DeserializeXml(typeof(SearchRequestManager), XMLFamilySearchContolFileName.XmlFileName, true);
            if (null != searchRequest)
            {
                if (!string.IsNullOrWhiteSpace(searchRequest.SearchText))
                {
                    familySearchControl.SearchBySearchRequest(searchRequest);
                }
            }
            else
            {
                // execute a default search if we don't have a stored searchRequest
                SearchRequestManager defaultSearchRequest = new SearchRequestManager();
                defaultSearchRequest.SearchCondition = Localization.GetString("comboBoxItemSearchContains");
                defaultSearchRequest.SearchText = "";
                defaultSearchRequest.SearchType = Localization.GetString("comboBoxItemSearchControlSearchFamilyName");
                familySearchControl.SearchBySearchRequest(defaultSearchRequest);
            }
        }

        /// <summary>
        /// The familyHash passed to this method contains a ElementId collection of Cateogories.
        /// This method filters familyHash such that it contains a family collection.
        /// All families returned from method.
        /// </summary>
        /// <param name="familyHash"></param>
        /// <returns></returns>
        private HashSet<ElementId> FormatFamilyHashFromCategoryHash(HashSet<ElementId> familyHash)
        {
            // The HashSet removes duplicates. A family with five types in a category contributes
            // one id, and a family seen in two categories is still added once. An empty input set
            // yields an empty result.
            HashSet<ElementId> filteredFamilyHash = new HashSet<ElementId>();

            foreach (ElementId categoryId in familyHash)
            {
                // A new collector for each category keeps the category filters from stacking on
                // one collector.
                FilteredElementCollector collector = new FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document);
                IList<Element> elements = collector.OfCategoryId(categoryId).WhereElementIsElementType().ToElements();
                foreach (Element e in elements)
                {
                    // Element types that are not FamilySymbols, such as system types, are skipped,
                    // so a category holding only those adds nothing.
                    if(e is FamilySymbol)
                    {
                        FamilySymbol fs = (FamilySymbol) e;
                        filteredFamilyHash.Add(fs.Family.Id);
                    }

                }
            }
            return filteredFamilyHash;
        }


        /// <summary>
        /// Same flow as the other single-category overloads: one category id is wrapped in a set
        /// for the search control, and catBrowser is given the id itself with no initial elements.
        /// It also keeps the caller's selected ids and parent form.
        /// </summary>
        public void Initialize(ExternalCommandData commandData, ElementId categoryId, List<int> selectedElementsIds, Form parentForm, bool onlySkyligths)
        {
            // locate window and display at the same location as the last time this form was called.
            SetPosition();

            _commandData = commandData;

            familySearchControl.SetCommandData(commandData);
            HashSet<ElementId> hash = new HashSet<ElementId>();
            hash.Add(categoryId);
            HashSet<ElementId> filteredFamilyHash = FormatFamilyHashFromCategoryHash(hash);
            familySearchControl.SetFamilyIdHash(filteredFamilyHash);

            _selectedElementsIds = selectedElementsIds;
            _BIDForm = parentForm;

            catBrowser.Init(commandData, categoryId, null);
            // Event when a family is selected in catBrowser.familyTreeView node
            catBrowser.selectedItemChangedCallBack(new System.EventHandler(this.itemSelected));
            catBrowser.treeAfterSelectCallBack(new System.EventHandler(this.treeAfterSelect));

            // Load and execute the last search request.
            DeserializeAndSetSearchRequest();
        }

        /// <summary>
        /// Like the other single-category overloads, but it also attaches the controller's
        /// itemSelected to the same selection callback and keeps the controller for the naming
        /// button. A list pick therefore updates this form and notifies the controller.
        /// </summary>
        public void Initialize(ExternalCommandData commandData, ElementId categoryId, List<int> selectedElementsIds, Form parentForm, CategoryBrowserController cbc)
        {
            // locate window and display at the same location as the last time this form was called.
            SetPosition();

            _commandData = commandData;

            familySearchControl.SetCommandData(commandData);

            HashSet<ElementId> hash = new HashSet<ElementId>();
            hash.Add(categoryId);

            HashSet <ElementId> filteredFamilyHash = FormatFamilyHashFromCategoryHash(hash);
            familySearchControl.SetFamilyIdHash(filteredFamilyHash);

            _selectedElementsIds = selectedElementsIds;
            _BIDForm = parentForm;

            catBrowser.Init(commandData, categoryId, null);
            // Event when a family is selected in catBrowser.familyTreeView node
            catBrowser.selectedItemChangedCallBack(new System.EventHandler(this.itemSelected));

            // Event when a type is selected in catBrowser.familyTypesListView item.
            catBrowser.treeAfterSelectCallBack(new System.EventHandler(this.treeAfterSelect));
            catBrowser.selectedItemChangedCallBack(cbc.itemSelected);

            _cbc = cbc;

            // Load and execute the last search request.
            DeserializeAndSetSearchRequest();
        }

        /// <summary>
        /// Adds another handler to the tree-selection callback of catBrowser, next to
        /// treeAfterSelect wired by the Initialize variants.
        /// </summary>
        public void SetTreeAfterSelectCallback(System.EventHandler callback)
        {
            catBrowser.treeAfterSelectCallBack(callback);
        }

        /// <summary>
        /// Used to swap the type of existing instances. When no elements are passed, the current
        /// Revit selection is scanned for FamilyInstances and they become the initial elements.
        /// Unlike the other Initialize variants, it does not replay the saved search.
        /// </summary>
        public void InitializeForTypeChange(ExternalCommandData commandData, ElementId categoryId, List<Element> initialElements = null)
        {
            SetPosition();
            _commandData = commandData;

            try
            {
                // Every step down to the selection collection is null-checked, and the empty catch
                // below swallows anything else. A failed probe leaves initialElements null or
                // partly filled, and a selection with no FamilyInstance leaves an empty list.
                if ((initialElements == null) && (null != commandData) && (null != commandData.Application) &&
                    (null != commandData.Application.ActiveUIDocument) && (null != commandData.Application.ActiveUIDocument.Selection) &&
                    (null != commandData.Application.ActiveUIDocument.Selection.Elements) && (commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0))
                {
                    initialElements = new List<Element>();
                    foreach (Element e in commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        if ((null != e) && (e is FamilyInstance))
                        {
                            initialElements.Add(e);
                        }
                    }
                }
            }
            catch { }

            familySearchControl.SetCommandData(commandData);

            HashSet<ElementId> hash = new HashSet<ElementId>();
            hash.Add(categoryId);
            HashSet <ElementId> filteredFamilyHash = FormatFamilyHashFromCategoryHash(hash);
            familySearchControl.SetFamilyIdHash(filteredFamilyHash);

            catBrowser.changeTypeImagesWithAssemblies(false); // force to not show types from assambly
            catBrowser.Init(commandData, categoryId, initialElements);
            catBrowser.selectedItemChangedCallBack(new System.EventHandler(this.itemSelected));

            // Event when a type is selected in catBrowser.familyTypesListView item.
            catBrowser.treeAfterSelectCallBack(new System.EventHandler(this.treeAfterSelect));
        }

        /// <summary>
        /// Takes family ids rather than category ids, so the set goes to the search control without
        /// conversion and to the catBrowser.Init overload flagged true. Initial elements are
        /// gathered from the selection exactly as in InitializeForTypeChange.
        /// </summary>
        public void InitializeForSpecifiedFamilies(ExternalCommandData commandData, HashSet<ElementId> familiesIds, List<Element> initialElements = null)
        {
            SetPosition();
            _commandData = commandData;

            try
            {
                if ((initialElements == null) && (null != commandData) && (null != commandData.Application) && (null != commandData.Application.ActiveUIDocument) &&
                    (null != commandData.Application.ActiveUIDocument.Selection) && (null != commandData.Application.ActiveUIDocument.Selection.Elements) &&
                    (commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0))
                {
                    initialElements = new List<Element>();
                    foreach (Element e in commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        if ((null != e) && (e is FamilyInstance))
                        {
                            initialElements.Add(e);
                        }
                    }
                }
            }
            catch { }

            familySearchControl.SetCommandData(commandData);
            familySearchControl.SetFamilyIdHash(familiesIds);

            catBrowser.changeTypeImagesWithAssemblies(false); // force to not show types from assambly
            catBrowser.Init(commandData, familiesIds, true);
            catBrowser.selectedItemChangedCallBack(new System.EventHandler(this.itemSelected));

            // Event when a type is selected in catBrowser.familyTypesListView item.
            catBrowser.treeAfterSelectCallBack(new System.EventHandler(this.treeAfterSelect));
        }

        public void buttonCloseVisible(bool visible)
        {
            buttonCancel.Visible = visible;
        }

        public void buttonTypeNameConfigurationVisible(bool visible)
        {
            buttonTypeNameConfiguration.Visible = visible;
        }

        public void buttonOkVisible(bool visible)
        {
            buttonOK.Visible = visible;
        }

        public void ShowKeepOldDimensionsCheckBox(bool visible)
        {
            checkBoxKeepOldDimensions.Visible = visible;
        }

        public void SetBIDForm(Form bid)
        {
            _BIDForm = bid;
        }

        /// <summary>
        /// Always disables the button as well, so it becomes usable only when a later selection
        /// handler enables it.
        /// </summary>
        public void buttonEditFamilySetVisible(bool visible)
        {
            buttonEditFamily.Visible = visible;
            buttonEditFamily.Enabled = false;
        }

        /// <summary>
        /// Adds a handler next to buttonEditFamily_Click, which already closes this form.
        /// </summary>
        public void buttonEditFamilyCallBack(System.EventHandler handler)
        {
            this.buttonEditFamily.Click += handler;
        }

        public void ExcludeCategoryFamilyHavingBuiltinParameter(ElementId catId, BuiltInParameter parameter, StorageType st, object parameterValue)
        {
            catBrowser.ExcludeCategoryFamilyHavingBuiltinParameter(catId, parameter, st, parameterValue);
        }

        public void IncludeOnlyCategoryFamilyHavingBuiltinParameter(ElementId catId, BuiltInParameter parameter, StorageType st, object parameterValue)
        {
            catBrowser.IncludeOnlyCategoryFamilyHavingBuiltinParameter(catId, parameter, st, parameterValue);
        }

        /// <summary>
        /// Added after okButton_Click, which is wired in InitializeComponent, so it runs second. It
        /// still runs when okButton_Click returns early because oneSelected is set and nothing is
        /// picked.
        /// </summary>
        public void buttonOkCallBack(System.EventHandler handler)
        {
            this.buttonOK.Click += handler;
        }

        public void cbKeepOldDimensionsCallBack(System.EventHandler handler)
        {
            this.checkBoxKeepOldDimensions.CheckedChanged += handler;
        }

        /// <summary>
        /// The sender must be a ListView whose item Tags are ElementIds. Only exactly one selected
        /// item changes state. Zero or several selected items leave the earlier selection and the
        /// button states as they were.
        /// </summary>
        private void itemSelected(object sender, EventArgs e)
        {
            ListView lv = (ListView)sender;
            if (lv.SelectedItems.Count == 1)
            {
                this.selectedElementId = (ElementId)lv.SelectedItems[0].Tag;
                this.buttonOK.Enabled = true;
                this.buttonEditFamily.Enabled = true;

                // Mirrors cbKeepOldDimensions_CheckedChanged: naming is enabled only while keep
                // old dimensions is checked.
                if (this.checkBoxKeepOldDimensions.Checked)
                {
                    this.buttonTypeNameConfiguration.Enabled = true;
                }
                else
                {
                    this.buttonTypeNameConfiguration.Enabled = false;
                }
            }
        }

        /// <summary>
        /// The node Tag must be a TreeNodeTagInfo. Nodes with a null TypeId, and ids that resolve
        /// to anything other than a FamilySymbol, leave the selection unchanged. Unlike
        /// itemSelected, this handler never touches the Type Name Configuration button.
        /// </summary>
        private void treeAfterSelect(object sender, EventArgs e)
        {
            System.Windows.Forms.TreeView tv = (System.Windows.Forms.TreeView)sender;
            TreeNode node = tv.SelectedNode;
            TreeNodeTagInfo info = (TreeNodeTagInfo)node.Tag;
            ElementId typeId = info.TypeId;
            if (typeId != null)
            {
                Element selectedElement = _commandData.Application.ActiveUIDocument.Document.GetElement(typeId);
                if (selectedElement is FamilySymbol)
                {
                    this.selectedElementId = typeId;
                    this.buttonEditFamily.Enabled = true;
                    this.buttonOK.Enabled = true;
                }
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // With oneSelected set and nothing picked, it shows a message and returns, so the form
            // stays open for another try.
            if(oneSelected)
            {
                if (this.SelectedElementId == null)
                {
                    MessageBoxUtilities.ShowMessage("messageSelectOneElement", MessageBoxIcon.Information);
                    return;
                }
            }
                // Setting OK before Close is what the ShowDialog caller reads. The parent is
                // closed only after this form.
                DialogResult = DialogResult.OK;
                this.Close();

                if (_BIDForm != null)
                    _BIDForm.Close();
        }

        private void SetPosition()
        {
            // Zero in locationX means no instance has closed yet in this session, so nothing is
            // restored. A form last closed at X = 0 is also treated that way.
            if (locationX != 0)
            {
                this.Location = new System.Drawing.Point(locationX, locationY);
                this.Size = new System.Drawing.Size(formWidth, formHeight);
                this.catBrowser.setSplitterDistance(splitterDistance);
            }
            else
            {
                // First opening: a fixed 100, 100 screen position with the designer size and the
                // control's own splitter distance.
                this.Location = new System.Drawing.Point(100, 100);
            }
        }

        private void Form2_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Runs on every close, including the close done by Edit Family, so the next instance
            // opens where this one was with the same size and splitter.
            locationX = this.Location.X;
            locationY = this.Location.Y;
            formHeight = this.Height;
            formWidth = this.Width;
            splitterDistance = this.catBrowser.getSplitterDistance();
        }

        /// <summary>
        /// Checking enables naming only if a type is already selected. Unchecking always disables
        /// it.
        /// </summary>
        private void cbKeepOldDimensions_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            if (cb.Checked)
            {
                if (selectedElementId != null)
                {
                    this.buttonTypeNameConfiguration.Enabled = true;
                }
            }
            else
            {
                this.buttonTypeNameConfiguration.Enabled = false;
            }
        }

        /// <summary>
        /// This method populates the family categories that are pre-defined in the Revit UI
        /// </summary>
        /// <param name="oDocument"></param>
        /// <param name="familyHash"></param>
        public static void FillCategories(Document oDocument, ref HashSet<ElementId> familyHash, HashSet<BuiltInCategory> predefinedCategories = null, List<int> excludeCategories = null)
        {
            // Collects a fixed list of 39 built-in model categories, removes the excluded ones,
            // then narrows the list to the predefined categories if any are given.
            Categories categories = oDocument.Settings.Categories;
            Category oCategory = null;

            // The ref argument gets a new set, so the caller's original set is replaced, not
            // filled.
            familyHash = new HashSet<ElementId>();
            var hash = new HashSet<ElementId>();

            // Fill model categories
            oCategory = categories.get_Item(BuiltInCategory.OST_DuctTerminal);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_BoundaryConditions);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_CableTrayFitting);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_Casework);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_Columns);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_CommunicationDevices);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_ConduitFitting);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_DataDevices);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_Doors);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_DuctAccessory);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_DuctFitting);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_ElectricalEquipment);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_ElectricalFixtures);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_Entourage);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_FireAlarmDevices);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_Furniture);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_FurnitureSystems);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_GenericModel);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_LightingDevices);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_LightingFixtures);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_Mass);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_MechanicalEquipment);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_NurseCallDevices);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_Parking);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_PipeAccessory);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_PipeFitting);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_Planting);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_PlumbingFixtures);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_SecurityDevices);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_Site);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_SpecialityEquipment);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_Sprinklers);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_StructuralColumns);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_StructConnections);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_StructuralFoundation);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_StructuralFraming);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_StructuralStiffener);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_TelephoneDevices);
            hash.Add(oCategory.Id);
            oCategory = categories.get_Item(BuiltInCategory.OST_Windows);
            hash.Add(oCategory.Id);

            if (excludeCategories != null)
            {
                // Exclusions are matched as ElementIds built from each integer; an id that is not
                // in the list is simply left out.
                foreach (int intCategory in excludeCategories)
                {
                    try
                    {
                        hash.Remove(new ElementId(intCategory));
                    }
                    catch { }
                }
            }

            // With no predefined categories, null or empty alike, the caller gets the whole list
            // after exclusions.
            if ((predefinedCategories == null) || ((predefinedCategories != null) && (predefinedCategories.Count == 0)))
            {
                familyHash = hash;
                return;
            }

            foreach (BuiltInCategory bic in predefinedCategories)
            {
                try
                {
                    oCategory = categories.get_Item(bic);

                    // Only predefined categories that are also in the list are kept. For example,
                    // {OST_Doors, OST_Walls} yields only the Doors id, because Walls is not in the
                    // list. An excluded category cannot come back this way.
                    if ((null != oCategory) && oCategory.Id != null && hash.Contains(oCategory.Id) && !familyHash.Contains(oCategory.Id))
                        familyHash.Add(oCategory.Id);

                }
                catch { }
            }

            // If no predefined category matched, familyHash is set to the full list.
            if ((familyHash == null) || ((familyHash != null) && (familyHash.Count == 0)))
                familyHash = hash;
        }

        /// <summary>
        /// Edits the selected type's family outside this dialog. Old .rfa copies are deleted first.
        /// The family document is then saved under the app-data folder as "&lt;family name&gt;.rfa"
        /// and closed, this form is closed, and the saved file is opened through the shell on a
        /// pool thread.
        /// </summary>
        private void buttonEditFamily_Click(object sender, EventArgs e)
        {
            // Clearing old copies first keeps the folder from growing and frees the file name when
            // the same family is edited again.
            TryToDeleteAllRfaFilesInAppDataFolder();
            
            if (selectedElementId != null)
            {
                Element selectedElement = _commandData.Application.ActiveUIDocument.Document.GetElement(selectedElementId);
                FamilySymbol selectedFS = (FamilySymbol)selectedElement;
                Family currentFamily = selectedFS.Family;

                try
                {
                    Document myFamilyDoc = _commandData.Application.ActiveUIDocument.Document.EditFamily(currentFamily);

                    string filename = currentFamily.Name + ".rfa";
                    string fullpath = ApplicationData.GetFileName(filename, true);
                    
                    myFamilyDoc.SaveAs(fullpath); //Need to save into a folder.
                    // false closes the family document without saving again; the copy on disk is
                    // what gets opened.
                    myFamilyDoc.Close(false);

                    this.Close();

                    // OpenFamily runs on a pool thread, so this handler and the form's close
                    // finish without waiting for the process to start.
                    System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(OpenFamily), fullpath);
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(ex);

                    string messageBoxCaptionMessage = Localization.GetString("messageBoxCaptionMessage");
                    // The warning is chosen from the family's state: not editable first, then
                    // in-place, else a generic message.
                    if (!currentFamily.IsEditable)
                    {
                        string messageEditFamilyIsNotEditable = Localization.GetString("messageFamilyIsNotEditable");
                        MessageBox.Show(messageEditFamilyIsNotEditable, messageBoxCaptionMessage,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    }
                    else if (currentFamily.IsInPlace)
                    {
                        string messageFamilyEditIsInPlace = Localization.GetString("messageFamilyEditIsInPlace");
                        MessageBox.Show(messageFamilyEditIsInPlace, messageBoxCaptionMessage,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    }
                    else
                    {
                        string messageCantEditFamily = Localization.GetString("messageCantEditFamily");
                        MessageBox.Show(messageCantEditFamily, messageBoxCaptionMessage, 
                            MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    }
                }

            }
        }

        /// <summary>
        /// The folder is ApplicationData combined with product and sub-product names.
        /// ConfigAppDomain supplies those names, and the resource strings are the defaults. A
        /// missing folder does nothing.
        /// </summary>
        private void TryToDeleteAllRfaFilesInAppDataFolder()
        {
            string AppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            string productName = Resources.ApplicationData_Product;
            string productSubName = Resources.ApplicationData_SubProduct;

            string value1 = ConfigAppDomain.GetValue("ApplicationData_Product", productName);
            string value2 = ConfigAppDomain.GetValue("ApplicationData_SubProduct", productSubName);

            string appDataProductPath = Path.Combine(value1, value2);

            string folderConfigPath = Path.Combine(AppDataFolder, appDataProductPath);

            if (Directory.Exists(folderConfigPath))
            {
                try
                {
                    string[] files = Directory.GetFiles(folderConfigPath, "*.rfa");
                    foreach (string file in files)
                    {
                        // Read-only files are made writable first so that File.Delete can remove
                        // them.
                        if (!string.IsNullOrEmpty(file) && File.Exists(file))
                        {
                            FileInfo fi = new FileInfo(file);
                            if (fi.IsReadOnly)
                            {
                                try
                                {
                                    fi.IsReadOnly = false;
                                }
                                catch { }
                            }
                        }

                        // Each delete has its own catch, so one locked file does not stop the
                        // others from being removed.
                        try
                        {
                            File.Delete(file);
                        }
                        catch { }
                    }
                }
                catch { }
            }
        }

        static void OpenFamily(object stateInfo)
        {
            // stateInfo is the full .rfa path queued by buttonEditFamily_Click.
            String path = stateInfo.ToString();
            // Process.Start on an .rfa path opens the file with the program registered for that
            // file type. Without one the saved family stays unopened: on this pool thread the
            // exception would end the whole program.
            try
            {
                System.Diagnostics.Process.Start(path + "");
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(ex);
            }
        }

        /// <summary>
        /// No DialogResult is set, so a ShowDialog caller sees Cancel; the parent form is closed as
        /// well.
        /// </summary>
        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.Close();

            if (_BIDForm != null)
                _BIDForm.Close();
        }

        /// <summary>
        /// Resolves the selection to a FamilySymbol, either directly or through an instance's
        /// Symbol. findUnitNameAddin then parses the symbol's name into the unit code. The code is
        /// passed with the symbol and its category id to the naming dialog, shown modally. Its
        /// ntnReturn is stored on the controller, so _cbc must have been set by the controller
        /// overload or SetCBC.
        /// </summary>
        private void buttonTypeNameConfiguration_Click(object sender, EventArgs e)
        {
            var selectedElement = _commandData.Application.ActiveUIDocument.Document.GetElement(selectedElementId);
            FamilySymbol fs = null;
            if (selectedElement is FamilyInstance)
            {
                FamilyInstance fi = (FamilyInstance)selectedElement;
                fs = fi.Symbol;
            }
            else if (selectedElement is FamilySymbol)
            {
                fs = (FamilySymbol)selectedElement;
            }
            NamingConfigurationForm f = new NamingConfigurationForm();
            string civilString = "";
            string unitCode = "";
            string occupancyCode = "";

            CategoryBrowserController.findUnitNameAddin(fs.Name, ref civilString, ref unitCode, ref occupancyCode);
            f.Initialize(unitCode, fs, fs.Category.Id.IntegerValue);
            f.ShowDialog();
            _cbc.ntn = f.ntnReturn;
        }

        public void SetCBC(CategoryBrowserController cbc)
        {
            _cbc = cbc;
        }

        private void catBrowser_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Subscribed to HelpRequested in the constructor, so pressing F1 on the form opens the
        /// add-in's help.
        /// </summary>
        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }

        /// <summary>
        /// Resets the results that the caller reads, so a reused instance does not report the
        /// previous drag.
        /// </summary>
        private void CategoryBrowserForm_Load(object sender, EventArgs e)
        {
            exitCode = string.Empty;

            // The drag handler is attached only when the flag was set before the form was shown.
            if (EnableDragDropWithSymbolPlace)
                catBrowser.DragDropEvent += new EventHandler(catBrowser_DragDropEvent);

            this.selectedFamilySymbolForDrag = null;
        }

        /// <summary>
        /// A selection that resolves to a FamilySymbol is stored for the caller, exitCode becomes
        /// "DragDrop", and the form is hidden rather than closed.
        /// </summary>
        private void catBrowser_DragDropEvent(object sender, EventArgs e)
        {
            this.selectedFamilySymbolForDrag = null;
            if (selectedElementId != null)
            {
                try
                {
                    var selectedElement = _commandData.Application.ActiveUIDocument.Document.GetElement(selectedElementId);
                    // The direct cast throws for any other element type, and the empty catch then
                    // leaves selectedFamilySymbolForDrag null and exitCode unchanged. The null
                    // check covers only a null from GetElement.
                    FamilySymbol fs = (FamilySymbol) selectedElement;
                    if (fs != null)
                    {
                        this.selectedFamilySymbolForDrag = fs;

                        this.exitCode = "DragDrop";
                        this.Hide();
                    }
                }
                catch { }
            }
        }
    }
}
