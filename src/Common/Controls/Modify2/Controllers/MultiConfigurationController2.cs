/*
 * Manages named, saved copies of an element browser's working settings as pairs of XML files: one
 * prefixed sp_ (copied from the selected-parameters file) and one prefixed sg_ (copied from the
 * grouping file). Each pair sits in a subfolder named after the browser's single category, or
 * after a shared multi-category name. InitController attaches the controller to the browser and
 * builds a combo box with Save As, Save, Rename and Delete buttons inside the browser's layout.
 * Choosing an entry copies a saved pair over the working files, and saving copies the working
 * files out under a name. Most actions then call CloseDataRefresh, which pushes the element
 * selection to Revit and calls the hosting form's CloseDataRefresh. An optional
 * SortFilterController keeps the grid's sort and filter under the same configuration name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Interfaces;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// The working files named by the browser's controller are the live state. Every configuration
    /// action is a file copy between them and the sp_/sg_ pair in the configuration folder. Assign
    /// SortFilterController before calling InitController, because InitController only hooks the
    /// row-filter event when that controller is already set.
    /// </summary>
    public class MultiConfigurationController2
    {
        #region Class Members
        /// <summary>
        /// Stays false until RefreshControls has filled the combo and set the buttons. Until then
        /// the SelectedIndexChanged handler ignores the selection changes caused by binding the
        /// data source, so building the UI never loads a configuration. It also stays false if the
        /// browser has no tableLayoutPanel1.
        /// </summary>
        public bool IsLoaded = false;
        /// <summary>
        /// Optional. When it is set, each save, rename and delete is mirrored into its sort/filter
        /// data under singleCategory. Its FromSelection flag tells SetSortFilter to leave the grid
        /// as it is.
        /// </summary>
        public SortFilterController2 SortFilterController = null;
        /// <summary>
        /// Root folder for saved configurations, relative to whatever ApplicationData.GetFileName
        /// resolves against. The constructor always overwrites this initial value.
        /// </summary>
        protected string _multiConfigurationFolder = "MC";
        /// <summary>
        /// Used as the subfolder name when the browser shows more than one category.
        /// CloseDataRefresh also compares singleCategory against it to decide which elements to
        /// select in Revit.
        /// </summary>
        protected string _multiCategoryName = "_MultiCategoryConfig";
        /// <summary>
        /// Working-file names taken from the browser's controller in InitController. Loading a
        /// configuration overwrites these files, and saving copies them out.
        /// </summary>
        protected string _selectedParametersFileName = null;
        protected string _groupingFileName = null;
        /// <summary>
        /// Read from the working grouping file in InitController. Its ConfigurationName is matched
        /// against the combo's display names to preselect the configuration that produced the
        /// current state.
        /// </summary>
        public ElementFilterSelected _elementFilterSelected = null;
        protected ElementBrowserModify2 _elementBrowser = null;
        private ExternalCommandData _commandData = null;
        private Document _document = null;
        /// <summary>
        /// Kept in a field so that miDeleteSelectedConfigurations_Click, which runs from the
        /// dialog's context menu, can reach the dialog's grid.
        /// </summary>
        private FormShowData formShowData = null;
        private TableLayoutPanel _tableLayoutPanelTopControls = null;
        private TableLayoutPanel _tableLayoutPanelConfigurationControls = null;
        protected ComboBox _comboBoxSavedConfiguration = null;
        protected Button _buttonSaveAs = null;
        private Button _buttonSave = null;
        public Button _buttonRename = null;
        private Button _buttonDelete = null;
        /// <summary>
        /// Configuration subfolder (root plus category) as last computed by GetSavedConfigurations.
        /// OpenConfiguration1 builds its paths from it, so the combo must have been filled before a
        /// configuration is opened from it.
        /// </summary>
        protected string _folder = null;
        /// <summary>
        /// The one category name, or _multiCategoryName when there are several, or null when the
        /// browser has none. A null or empty value makes Delete and Rename skip the sort/filter
        /// data.
        /// </summary>
        protected string singleCategory = null;
        /// <summary>
        /// AllElements must be assigned before InitSelectedElements, which copies it into
        /// SelectedElements.
        /// </summary>
        public List<ElementInfoCS> AllElements;
        public HashSet<ElementInfoCS> SelectedElements;
        #endregion
        #region Constructors
        /// <summary>
        /// Only stores the root folder; nothing in the UI is built until InitController runs.
        /// </summary>
        public MultiConfigurationController2(string ConfigurationFolder)
        {
            _multiConfigurationFolder = ConfigurationFolder;
        }
        #endregion
        #region InitFrom
        /// <summary>
        /// Registers this controller on the browser and reads the working-file names from its
        /// controller. If the browser's controller is not an ElementInfoControlerModify2, nothing
        /// else happens. Because RefreshControls sets IsLoaded, selecting index 0 afterwards for a
        /// FromSelection browser goes through the change handler. That picks the placeholder row,
        /// which loads nothing and disables Save, Rename and Delete.
        /// </summary>
        public void InitController(ref ElementBrowserModify2 elementBrowser)
        {
            _elementBrowser = elementBrowser;
            _elementBrowser.FormMultiConfigurationController = this;
            ElementInfoControlerModify2 controler = _elementBrowser.controler as ElementInfoControlerModify2;
            if (controler != null)
            {
                _groupingFileName = controler.groupingFileName;
                _selectedParametersFileName = controler.selectedParametersFileName;
                _commandData = _elementBrowser.commandData;
                _document = _elementBrowser.commandData.Application.ActiveUIDocument.Document;
                // Must run before RefreshControls, which calls SetSavedConfiguration; that method
                // reads ConfigurationName from this object to pick the initial combo entry.
                _elementFilterSelected = ApplicationData.DeserializeXml(typeof(ElementFilterSelected), _groupingFileName) as ElementFilterSelected;
                // With one category, e.g. Walls, singleCategory is "Walls". With two or more it is
                // the multi-category name, and with none it stays null.
                List<String> allElementCategoryNames = _elementBrowser.GetAllElementsCategoriesNames();
                if (allElementCategoryNames.Count == 1)
                { singleCategory = allElementCategoryNames[0]; }
                else if (allElementCategoryNames.Count > 1)
                { singleCategory = _multiCategoryName; }
                RefreshControls();
                if (SortFilterController != null)
                {
                    // Lets the browser's row-filter event reach the sort/filter controller. This
                    // is the only place the subscription is made, so a SortFilterController
                    // assigned later is not hooked.
                    _elementBrowser.bidBrowser.SetRowFilterEvent += new BidBrowserModify2.ListOfObjectsEventHandler(SortFilterController.SetRowFilter);
                    if (SortFilterController.FromSelection)
                    {
                        try
                        {
                            // The empty catch covers a combo that was never built or has no items.
                            _comboBoxSavedConfiguration.SelectedIndex = 0;
                        }
                        catch { }
                    }
                }
            }
        }
        #endregion
        #region RefreshControlsFrom
        /// <summary>
        /// Builds the configuration UI inside the browser's existing tableLayoutPanel1 and hides
        /// pnDynamicSection123. If that panel is not found, no controls are created and IsLoaded
        /// stays false. Layout is suspended while the panels are filled and resumed afterwards. The
        /// saved list and button states are then filled, and IsLoaded is set last so that binding
        /// the combo does not trigger a load.
        /// </summary>
        private void RefreshControls()
        {
            try
            {
                // I use tableLayoutPanel1 only for my purpose                
                TableLayoutPanel tableLayoutPanel1 = FormsUtilities.GetControlByName(_elementBrowser, "tableLayoutPanel1") as TableLayoutPanel;
                if (tableLayoutPanel1 != null)
                {
                    tableLayoutPanel1.Margin = new Padding(0, 0, 0, 0);
                    tableLayoutPanel1.Padding = new Padding(0, 0, 0, 0);
                    _elementBrowser.pnDynamicSection123.Visible = false;
                    _tableLayoutPanelConfigurationControls = new System.Windows.Forms.TableLayoutPanel();
                    _tableLayoutPanelTopControls = new System.Windows.Forms.TableLayoutPanel();
                    _comboBoxSavedConfiguration = new System.Windows.Forms.ComboBox();
                    _tableLayoutPanelTopControls.SuspendLayout();
                    _tableLayoutPanelConfigurationControls.SuspendLayout();
                    //_comboBoxSavedConfiguration
                    _comboBoxSavedConfiguration.Dock = System.Windows.Forms.DockStyle.Fill;
                    _comboBoxSavedConfiguration.FormattingEnabled = true;
                    _comboBoxSavedConfiguration.Location = new System.Drawing.Point(0, 0);
                    _comboBoxSavedConfiguration.Name = "comboBoxSavedConfiguration";
                    _comboBoxSavedConfiguration.Size = new System.Drawing.Size(300, 23);
                    _comboBoxSavedConfiguration.TabIndex = 0;
                    _comboBoxSavedConfiguration.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
                    // DropDownList keeps the user from typing, so the text always matches one of
                    // the listed configurations. DeleteClick relies on that when it uses the combo
                    // text as the configuration name.
                    _comboBoxSavedConfiguration.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                    _comboBoxSavedConfiguration.SelectedIndexChanged += new System.EventHandler(this.comboBoxSavedConfiguration_SelectedIndexChanged);
                    //_buttonSaveAs
                    _buttonSaveAs = new System.Windows.Forms.Button();
                    _buttonSaveAs.Dock = System.Windows.Forms.DockStyle.Fill;
                    _buttonSaveAs.Location = new System.Drawing.Point(0, 0);
                    _buttonSaveAs.Name = "_buttonSaveAs";
                    _buttonSaveAs.Size = new System.Drawing.Size(64, 23);
                    _buttonSaveAs.MinimumSize = new System.Drawing.Size(64, 23);
                    _buttonSaveAs.TabIndex = 0;
                    _buttonSaveAs.Text = Ac.Mui.Localization.GetString("globalCaptionSaveAs");
                    _buttonSaveAs.UseVisualStyleBackColor = true;
                    _buttonSaveAs.AutoSize = true;
                    _buttonSaveAs.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                    _buttonSaveAs.Click += new System.EventHandler(this.buttonSaveAs_Click);
                    //_buttonSave
                    _buttonSave = new System.Windows.Forms.Button();
                    _buttonSave.Dock = System.Windows.Forms.DockStyle.Fill;
                    _buttonSave.Location = new System.Drawing.Point(0, 0);
                    _buttonSave.Name = "_buttonSave";
                    _buttonSave.Size = new System.Drawing.Size(64, 23);
                    _buttonSave.MinimumSize = new System.Drawing.Size(64, 23);
                    _buttonSave.TabIndex = 0;
                    _buttonSave.Text = Ac.Mui.Localization.GetString("globalCaptionSave");
                    _buttonSave.UseVisualStyleBackColor = true;
                    _buttonSave.AutoSize = true;
                    _buttonSave.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                    _buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
                    //_buttonRename
                    _buttonRename = new System.Windows.Forms.Button();
                    _buttonRename.Dock = System.Windows.Forms.DockStyle.Fill;
                    _buttonRename.Location = new System.Drawing.Point(0, 0);
                    _buttonRename.Name = "_buttonRename";
                    _buttonRename.Size = new System.Drawing.Size(64, 23);
                    _buttonRename.MinimumSize = new System.Drawing.Size(64, 23);
                    _buttonRename.TabIndex = 0;
                    _buttonRename.Text = Ac.Mui.Localization.GetString("globalCaptionRename");
                    _buttonRename.UseVisualStyleBackColor = true;
                    _buttonRename.AutoSize = true;
                    _buttonRename.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                    _buttonRename.Click += new System.EventHandler(this.buttonRename_Click);
                    //_buttonDelete
                    _buttonDelete = new System.Windows.Forms.Button();
                    _buttonDelete.Dock = System.Windows.Forms.DockStyle.Fill;
                    _buttonDelete.Location = new System.Drawing.Point(0, 0);
                    _buttonDelete.Name = "_buttonDelete";
                    _buttonDelete.Size = new System.Drawing.Size(64, 23);
                    _buttonDelete.MinimumSize = new System.Drawing.Size(64, 23);
                    _buttonDelete.TabIndex = 0;
                    _buttonDelete.Text = Ac.Mui.Localization.GetString("globalCaptionDelete");
                    _buttonDelete.UseVisualStyleBackColor = true;
                    _buttonDelete.AutoSize = true;
                    _buttonDelete.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                    _buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
                    //tableLayoutPanelConfigurationControls
                    _tableLayoutPanelConfigurationControls.AutoSize = true;
                    _tableLayoutPanelConfigurationControls.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                    // One row, five auto-sized columns: combo in column 0, then Save As, Save,
                    // Rename and Delete in columns 1 to 4.
                    _tableLayoutPanelConfigurationControls.ColumnCount = 5;
                    _tableLayoutPanelConfigurationControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    _tableLayoutPanelConfigurationControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    _tableLayoutPanelConfigurationControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    _tableLayoutPanelConfigurationControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    _tableLayoutPanelConfigurationControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    _tableLayoutPanelConfigurationControls.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
                    _tableLayoutPanelConfigurationControls.Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);
                    _tableLayoutPanelConfigurationControls.Controls.Add(this._comboBoxSavedConfiguration, 0, 0);
                    _tableLayoutPanelConfigurationControls.Controls.Add(this._buttonSaveAs, 1, 0);
                    _tableLayoutPanelConfigurationControls.Controls.Add(this._buttonSave, 2, 0);
                    _tableLayoutPanelConfigurationControls.Controls.Add(this._buttonRename, 3, 0);
                    _tableLayoutPanelConfigurationControls.Controls.Add(this._buttonDelete, 4, 0);
                    //tableLayoutPanelTopControls
                    _tableLayoutPanelTopControls.AutoSize = true;
                    _tableLayoutPanelTopControls.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                    // Columns of the top strip: configuration controls in 0, column 1 left empty,
                    // the dynamic-section checkbox in 2, and the row-count label and its value in
                    // 3 and 4.
                    _tableLayoutPanelTopControls.ColumnCount = 5;
                    _tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    _tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    _tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    _tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    _tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    _tableLayoutPanelTopControls.Controls.Add(this._tableLayoutPanelConfigurationControls, 0, 0);
                    // Move the checkbox into our new tableLayoutPanel
                    Control checkBoxDynamicSectionBox = FormsUtilities.GetControlByName(_elementBrowser, "checkBoxDynamicSectionBox");
                    if (checkBoxDynamicSectionBox != null)
                    {
                        checkBoxDynamicSectionBox.Dock = DockStyle.Fill;
                        _tableLayoutPanelTopControls.Controls.Add(checkBoxDynamicSectionBox, 2, 0);
                    }
                    // Move the labels into our new tableLayoutPanel
                    _elementBrowser.labelNumberOfRows.Dock = DockStyle.Fill;
                    _elementBrowser.labelNumberOfRowsValue.Dock = DockStyle.Fill;
                    _tableLayoutPanelTopControls.Controls.Add(_elementBrowser.labelNumberOfRows, 3, 0);
                    _tableLayoutPanelTopControls.Controls.Add(_elementBrowser.labelNumberOfRowsValue, 4, 0);
                    _tableLayoutPanelTopControls.Location = new System.Drawing.Point(0, 0);
                    _tableLayoutPanelTopControls.Name = "tableLayoutPanelTopControls";
                    _tableLayoutPanelTopControls.RowCount = 1;
                    _tableLayoutPanelTopControls.RowStyles.Add(new System.Windows.Forms.RowStyle());
                    _tableLayoutPanelTopControls.Size = new System.Drawing.Size(608, 29);
                    _tableLayoutPanelTopControls.TabIndex = 0;
                    // The new strip goes into cell (0, 0) of the browser's panel.
                    tableLayoutPanel1.Controls.Add(_tableLayoutPanelTopControls, 0, 0);
                    this._tableLayoutPanelConfigurationControls.ResumeLayout(false);
                    this._tableLayoutPanelConfigurationControls.PerformLayout();
                    this._tableLayoutPanelTopControls.ResumeLayout(false);
                    this._tableLayoutPanelTopControls.PerformLayout();
                    SetSavedConfiguration();
                    SetConfigurationControls();
                    IsLoaded = true;
                }
            }
            catch (Exception ex)
            { DebugUtilities.WriteLine(" RefreshControls()  ", ex); }
        }
        #endregion
        #region SetSavedConfigurationFrom
        /// <summary>
        /// Rebinds the combo to the current list of sp_ configurations and selects the entry whose
        /// display name equals the ConfigurationName stored in the working grouping file. If no
        /// entry matches, the selection stays where binding left it. If several match, the last one
        /// wins. If the table is null, the combo is left empty.
        /// </summary>
        public void SetSavedConfiguration()
        {
            try
            {
                // The DataSource is cleared before Items.Clear, because WinForms does not allow
                // the Items collection to be changed while a DataSource is set.
                _comboBoxSavedConfiguration.DataSource = null;
                _comboBoxSavedConfiguration.Items.Clear();
                DataTable dtSavedConfigurations = GetSavedConfigurations("sp_");
                if (dtSavedConfigurations != null)
                {
                    // Binding happens before DisplayMember and ValueMember are set. Change events
                    // raised in between see the whole DataRowView as SelectedValue, which the
                    // change handler ignores.
                    _comboBoxSavedConfiguration.DataSource = dtSavedConfigurations.DefaultView;
                    _comboBoxSavedConfiguration.DisplayMember = "Files";
                    _comboBoxSavedConfiguration.ValueMember = "Value";
                }
                for (int i = 0; i < _comboBoxSavedConfiguration.Items.Count; i++)
                {
                    DataRowView aRowView = _comboBoxSavedConfiguration.Items[i] as DataRowView;
                    if (aRowView[_comboBoxSavedConfiguration.DisplayMember].ToString() == _elementFilterSelected.ConfigurationName)
                    { _comboBoxSavedConfiguration.SelectedIndex = i; }
                }
            }
            catch (Exception ex)
            { DebugUtilities.WriteLine(" SetSavedConfiguration()  ", ex); }
        }
        #endregion
        #region GetSavedConfigurationsFrom
        /// <summary>
        /// Builds the combo's table. Row 0 is a placeholder with the localized prompt and a null
        /// Value. The controller's DefaultConfiguration may add rows next, followed by one row per
        /// file in the folder whose name starts with filePrefix. Returns null when the browser has
        /// no categories or when anything throws. As a side effect it sets _folder.
        /// </summary>
        private DataTable GetSavedConfigurations(string filePrefix)
        {
            try
            {
                List<String> allElementCategoryNames = _elementBrowser.GetAllElementsCategoriesNames();
                String multiCategory = null;
                if (allElementCategoryNames.Count == 1)
                { multiCategory = allElementCategoryNames[0]; }
                else if (allElementCategoryNames.Count > 1)
                { multiCategory = _multiCategoryName; }
                if (multiCategory == null)
                { return null; }
                // The folder is the root plus the category or multi-category name, e.g. MC and
                // Walls give MC\Walls. The result is resolved through ApplicationData.GetFileName
                // before listing.
                _folder = Path.Combine(_multiConfigurationFolder, multiCategory);
                string dirNorm = ApplicationData.GetFileName(_folder, ApplicationData.FileExistsAction.None);
                string[] files = null;
                try
                { files = Directory.GetFiles(dirNorm); }
                catch { }
                DataTable dtFiles = new DataTable();
                dtFiles.Columns.Add("FullPath");
                dtFiles.Columns.Add("Files");
                dtFiles.Columns.Add("Value");
                // IsDefault is the only typed column. The change handler reads it to tell default
                // configurations from saved ones when Value is empty.
                dtFiles.Columns.Add("IsDefault", typeof(bool));
                string titleStr = Ac.Mui.Localization.GetString("globalCaptionPleaseSelectConfiguration");
                // The placeholder's Value is stored as DBNull. SetConfigurationControls,
                // DeleteClick, RenameClick and SaveClick test for that to recognise the "nothing
                // selected" row.
                dtFiles.Rows.Add(null, titleStr, null);
                ElementInfoControlerModify2 controler = _elementBrowser.controler as ElementInfoControlerModify2;
                if (controler != null)
                {
                    if (controler.DefaultConfiguration != null)
                    {
                        controler.DefaultConfiguration.AddDefaultConfigurations(ref dtFiles);
                    }
                }
                if (files == null || files.Length == 0)
                {
                    if (dtFiles.Rows.Count < 1)
                    { return null; }
                }
                if (files != null)
                {
                    foreach (string fileNameFull in files)
                    {
                        try
                        {
                            string fileName = Path.GetFileName(fileNameFull);
                            // A name shorter than the prefix makes Substring throw; the inner
                            // catch then skips that file. Only sp_ files are listed, and each sg_
                            // partner is found later by building its name.
                            if (fileName.Substring(0, filePrefix.Length) == filePrefix)
                            {
                                // Strips the extension and the prefix, e.g. sp_Walls A.xml becomes
                                // "Walls A". That string is both the display text and the value,
                                // so the saved name round-trips through GetFiles.
                                string displayName = Path.GetFileNameWithoutExtension(fileName).Substring(filePrefix.Length);
                                dtFiles.Rows.Add(fileNameFull, displayName, displayName);
                            }
                        }
                        catch { }
                    }
                }
                GC.Collect();
                return dtFiles;
            }
            catch (Exception ex)
            { DebugUtilities.WriteLine(" GetSavedConfigurations(string filePrefix)  ", ex); }
            return null;
        }
        #endregion
        #region SetConfigurationControlsFrom
        /// <summary>
        /// Enables the configuration panel when there is exactly one category; this method never
        /// disables it. Delete, Rename and Save are enabled only when the selected row has a Value,
        /// so they are off on the placeholder row and on any row without one. Save As is never
        /// changed here.
        /// </summary>
        public void SetConfigurationControls()
        {
            try
            {
                List<String> allElementCategoryNames = _elementBrowser.GetAllElementsCategoriesNames();
                if (allElementCategoryNames.Count == 1)
                {
                    _tableLayoutPanelConfigurationControls.Enabled = true;
                }
                DataRowView aRowView = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (aRowView != null)
                {
                    if (aRowView["Value"] is DBNull)
                    {
                        _buttonDelete.Enabled = false;
                        _buttonRename.Enabled = false;
                        _buttonSave.Enabled = false;
                    }
                    else
                    {
                        _buttonDelete.Enabled = true;
                        _buttonRename.Enabled = true;
                        _buttonSave.Enabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SetConfigurationControls()  ", ex);
            }
        }
        #endregion

        #region OnClicks
        /// <summary>
        /// Shows the dialog-based chooser over sp_ files instead of the combo.
        /// </summary>
        private void miOpen_Click(object sender, EventArgs e)
        {
            OpenConfiguration("sp_", Ac.Mui.Localization.GetString("globalCaptionSavedConfigurations"));
        }

        private void miSave_Click(object sender, EventArgs e)
        {
            SaveFileAs();
        }
        #endregion

        #region SaveFileAsFrom        
        /// <summary>
        /// Asks for a name and refuses it if an sp_ file with that name already exists, so Save As
        /// never overwrites. A cancelled dialog or an empty name does nothing. Otherwise it stamps
        /// the name into the working grouping file and copies both working files into the
        /// configuration folder. It then stores the sort/filter under the same name and closes with
        /// a refresh. Overridable for subclasses.
        /// </summary>
        public virtual void SaveFileAs()
        {
            string configurationName = null;
            FormGetValue fgv = new FormGetValue(_buttonSaveAs.Text, typeof(string), Ac.Mui.Localization.GetString("messageEnterConfigurationName"));
            if (fgv.ShowDialog() == DialogResult.OK) { configurationName = fgv.ReturnValue; }
            if (!string.IsNullOrEmpty(configurationName))
            {
                string dspFFN = null;
                string dsgFFN = null;
                GetFiles(configurationName, out dspFFN, out dsgFFN);
                if (File.Exists(dspFFN))
                {
                    Utilities.Utilities.ShowText(Ac.Mui.Localization.GetString("messageConfiguration001", new string[] { configurationName }));
                    return;
                }
                string dsp1FFN = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                string dsg1FFN = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.None);
                // The name is written into the working grouping file before that file is copied,
                // so the saved sg_ file carries its own name. After the refresh,
                // SetSavedConfiguration uses it to preselect this entry.
                ElementFilterSelected.SetConfigurationName(dsg1FFN, configurationName);
                InputOutputUtilities.CopyFile(dsp1FFN, dspFFN);
                InputOutputUtilities.CopyFile(dsg1FFN, dsgFFN);
                SerializeSortFilterController(configurationName);
                if (SortFilterController != null)
                { SortFilterController.FromSelection = false; }
                CloseDataRefresh();
            }
        }

        /// <summary>
        /// Computes the resolved sp_ and sg_ paths for a configuration name under the current
        /// category folder. Both outputs start as null and stay null when the browser has no
        /// categories or an exception occurs, so callers can receive nulls.
        /// </summary>
        protected void GetFiles(string configurationName, out string dspFFN, out string dsgFFN)
        {
            dspFFN = null;
            dsgFFN = null;
            try
            {
                List<String> allElementCategoryNames = _elementBrowser.GetAllElementsCategoriesNames();
                String multiCategory = null;
                if (allElementCategoryNames.Count == 1)
                { multiCategory = allElementCategoryNames[0]; }
                else if (allElementCategoryNames.Count > 1)
                { multiCategory = _multiCategoryName; }
                if (multiCategory == null) { return; }
                // Example: root MC, category Walls, name A gives MC\Walls\sp_A.xml and
                // MC\Walls\sg_A.xml, each then resolved with FileExistsAction.None.
                string dirNorm = Path.Combine(_multiConfigurationFolder, multiCategory);
                string dspFN = Path.Combine(dirNorm, "sp_" + configurationName + ".xml");
                string dsgFN = Path.Combine(dirNorm, "sg_" + configurationName + ".xml");
                dspFFN = ApplicationData.GetFileName(dspFN, ApplicationData.FileExistsAction.None);
                dsgFFN = ApplicationData.GetFileName(dsgFN, ApplicationData.FileExistsAction.None);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetFiles(string configurationName, out string dspFFN, out string dsgFFN)  ", ex);
            }
        }

        /// <summary>
        /// Lists the sp_ files in a modal grid dialog and, on OK with exactly one row selected,
        /// copies that pair over the working files and refreshes. It works only when the browser
        /// has exactly one category. Unlike GetSavedConfigurations, the folder listing is not
        /// guarded, so a missing folder ends in the outer catch.
        /// </summary>
        private void OpenConfiguration(string filePrefix, string formCaption)
        {
            try
            {
                List<String> allElementCategoryNames = _elementBrowser.GetAllElementsCategoriesNames();
                if (allElementCategoryNames.Count != 1) { return; }
                string dirNorm = Path.Combine(_multiConfigurationFolder, allElementCategoryNames[0]);
                string dirFolderNorm = ApplicationData.GetFileName(dirNorm, ApplicationData.FileExistsAction.None);
                string[] files = Directory.GetFiles(dirFolderNorm);
                DataTable dtFiles = new DataTable();
                dtFiles.Columns.Add("FullPath");
                dtFiles.Columns.Add("Files");
                foreach (string fileNameFull in files)
                {
                    try
                    {
                        string fileName = Path.GetFileName(fileNameFull);
                        if (fileName.Substring(0, filePrefix.Length) == filePrefix)
                        { dtFiles.Rows.Add(fileNameFull, Path.GetFileNameWithoutExtension(fileName).Substring(filePrefix.Length)); }
                    }
                    catch { }
                }
                // Sorting the DataView by display name orders the dialog's rows alphabetically;
                // the combo's table is not sorted.
                dtFiles.DefaultView.Sort = "Files";
                GC.Collect();
                string titleStr = Ac.Mui.Localization.GetString("globalCaptionFiles");
                formShowData = new FormShowData(dtFiles.DefaultView, formCaption, DataGridViewSelectionMode.FullRowSelect, new bool[] { false, true }, new int[] { 10, 250 }, new string[] { "FullPath", titleStr },
                    1, new System.Drawing.Size(550, 300), null);
                formShowData.dataGrid.ColumnHeadersVisible = false;
                ToolStripMenuItem myItem = new ToolStripMenuItem();
                myItem.Name = "miDeleteSelectedConfigurations";
                myItem.Size = new System.Drawing.Size(118, 22);
                myItem.Text = Ac.Mui.Localization.GetString("menuItemDeleteSelectedConfigurations");
                myItem.Click += new System.EventHandler(miDeleteSelectedConfigurations_Click);
                // The context menu gets an extra item whose handler deletes the files of the
                // selected rows while the dialog is open.
                ContextMenuStrip contextMenu = formShowData.InitGridContextMenuStrip(null);
                contextMenu.Items.Add(myItem);

                formShowData.ShowDialog();
                if (formShowData.DialogResult == DialogResult.OK)
                {
                    if (formShowData.dataGrid.SelectedRows.Count == 1)
                    {
                        DataGridViewRow aDataGridViewRow = formShowData.dataGrid.SelectedRows[0];
                        string configurationName = aDataGridViewRow.Cells["Files"].Value.ToString();
                        string dspFN = Path.Combine(dirNorm, "sp_" + configurationName + ".xml");
                        string dsgFN = Path.Combine(dirNorm, "sg_" + configurationName + ".xml");
                        string dspFFN = ApplicationData.GetFileName(dspFN, ApplicationData.FileExistsAction.None);
                        string dsgFFN = ApplicationData.GetFileName(dsgFN, ApplicationData.FileExistsAction.None);
                        // The working files are resolved with FileExistsAction.Delete here, while
                        // the saved files use None.
                        string dsp1FFN = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.Delete);
                        string dsg1FFN = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.Delete);
                        InputOutputUtilities.CopyFile(dspFFN, dsp1FFN);
                        InputOutputUtilities.CopyFile(dsgFFN, dsg1FFN);
                        CloseDataRefresh();
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ProceedFiles(string dirNorm)  ", ex);
            }
        }
        /// <summary>
        /// Deletes the file in the FullPath column of every row that has a selected cell, then
        /// removes those rows from the dialog's grid. The HashSet makes a row with several selected
        /// cells count once. If a file cannot be deleted, its row is not collected and stays
        /// visible.
        /// </summary>
        private void miDeleteSelectedConfigurations_Click(object sender, EventArgs e)
        {
            try
            {
                if (formShowData != null)
                {
                    HashSet<int> rowIndexListDistinct = new HashSet<int>();
                    DataGridView dataGridView = formShowData.dataGrid;
                    foreach (DataGridViewCell aCell in dataGridView.SelectedCells)
                    {
                        try
                        {
                            string filePathName = aCell.OwningRow.Cells["FullPath"].Value.ToString();
                            File.Delete(filePathName);
                            rowIndexListDistinct.Add(aCell.OwningRow.Index);
                        }
                        catch { }
                    }
                    try
                    {
                        // Rows are removed from the highest index down, so each removal leaves the
                        // lower indexes unchanged. With rows 2 and 5, removing 5 first keeps row 2
                        // at index 2.
                        foreach (int rowIndex in rowIndexListDistinct.OrderByDescending(i => i))
                        { dataGridView.Rows.RemoveAt(rowIndex); }
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            { DebugUtilities.WriteLine(" miDeleteSelectedConfigurations_Click(object sender, EventArgs e)  ", ex); }
        }
        #endregion    
        #region comboBoxSavedConfiguration_SelectedIndexChangedFrom
        /// <summary>
        /// Loads whatever the user picked, but only once IsLoaded is true. A non-empty value is a
        /// saved configuration name and goes to OpenConfiguration1. An empty value is either the
        /// placeholder or a default configuration, which is opened from its FullPath when IsDefault
        /// is true. The buttons are updated afterwards. Overridable for subclasses.
        /// </summary>
        public virtual void comboBoxSavedConfiguration_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (IsLoaded)
                {
                    // While the combo is being bound and ValueMember is not yet set, SelectedValue
                    // is the row object itself; that transient case is skipped.
                    if (_comboBoxSavedConfiguration.SelectedValue is DataRowView)
                    { return; }
                    else if (!string.IsNullOrEmpty(_comboBoxSavedConfiguration.SelectedValue.ToString()))
                    { OpenConfiguration1(_comboBoxSavedConfiguration.SelectedValue.ToString()); }
                    else
                    {
                        DataRowView aRowView = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                        if (aRowView != null && DataSetUtilities.GetValueBool(aRowView.Row, "IsDefault"))
                        {
                            OpenConfigurationDefault(aRowView["FullPath"].ToString());
                        }
                    }
                    SetConfigurationControls();
                }
            }
            catch (Exception ex)
            { DebugUtilities.WriteLine(" comboBoxSavedConfiguration_SelectedIndexChanged(object sender, EventArgs e)  ", ex); }
        }

        /// <summary>
        /// Copies sp_&lt;name&gt;.xml and sg_&lt;name&gt;.xml from _folder over the two working
        /// files, clears FromSelection and refreshes. _folder comes from the last
        /// GetSavedConfigurations call, so it matches the folder the combo was filled from.
        /// </summary>
        protected void OpenConfiguration1(string configurationName)
        {
            string dspFN = Path.Combine(_folder, "sp_" + configurationName + ".xml");
            string dsgFN = Path.Combine(_folder, "sg_" + configurationName + ".xml");
            string dspFFN = ApplicationData.GetFileName(dspFN, ApplicationData.FileExistsAction.None);
            string dsgFFN = ApplicationData.GetFileName(dsgFN, ApplicationData.FileExistsAction.None);
            string dsp1FFN = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.Delete);
            string dsg1FFN = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.Delete);
            InputOutputUtilities.CopyFile(dspFFN, dsp1FFN);
            InputOutputUtilities.CopyFile(dsgFFN, dsg1FFN);
            if (SortFilterController != null)
            { SortFilterController.FromSelection = false; }
            CloseDataRefresh();
        }

        /// <summary>
        /// Opens a default configuration whose parameters file is the given path. Its grouping
        /// partner sits in the same folder with "grouping_" prefixed, e.g. Defaults\X.xml pairs
        /// with Defaults\grouping_X.xml. Both files are copied over the working files, and the view
        /// is refreshed.
        /// </summary>
        protected void OpenConfigurationDefault(string fileName)
        {
            string dspFFN = fileName;
            string dir = Path.GetDirectoryName(fileName);
            string dsgFN0 = "grouping_" + Path.GetFileName(fileName);
            string dsgFFN = Path.Combine(dir, dsgFN0);
            string dsp1FFN = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.Delete);
            string dsg1FFN = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.Delete);
            InputOutputUtilities.CopyFile(dspFFN, dsp1FFN);
            InputOutputUtilities.CopyFile(dsgFFN, dsg1FFN);
            CloseDataRefresh();
        }
        #endregion
        #region buttonSaveAs_ClickFrom
        private void buttonSaveAs_Click(object sender, EventArgs e)
        {
            try
            { SaveFileAs(); }
            catch (Exception ex)
            { DebugUtilities.WriteLine(" buttonSaveAs_Click(object sender, EventArgs e)  ", ex); }
        }
        #endregion
        #region buttonDelete_ClickFrom
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            DeleteClick();
        }

        /// <summary>
        /// Deletes the selected saved configuration's sp_/sg_ pair and its sort/filter data, then
        /// refreshes. It does nothing on the placeholder row. The combo's text is used as the name,
        /// which equals the value for saved rows. Overridable for subclasses.
        /// </summary>
        public virtual void DeleteClick()
        {
            try
            {
                DataRowView aRowView = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (aRowView != null) { if (aRowView["Value"] is DBNull) { return; } }
                string configurationName = _comboBoxSavedConfiguration.Text;
                string FFN = null;
                string FFN1 = null;
                GetFiles(configurationName, out FFN, out FFN1);
                // The combo is moved to the placeholder before the files are removed. This raises
                // the change handler, which loads nothing for that row and disables the buttons.
                _comboBoxSavedConfiguration.SelectedIndex = 0;
                InputOutputUtilities.DeleteFile(FFN);
                InputOutputUtilities.DeleteFile(FFN1);
                if (SortFilterController != null && !string.IsNullOrEmpty(singleCategory))
                { SortFilterController.Delete(singleCategory, configurationName); }
                CloseDataRefresh();
            }
            catch (Exception ex)
            { DebugUtilities.WriteLine(" buttonDelete_Click(object sender, EventArgs e)  ", ex); }
        }
        #endregion
        #region buttonRename_ClickFrom
        private void buttonRename_Click(object sender, EventArgs e)
        {
            RenameClick();
        }

        /// <summary>
        /// Renames the selected saved configuration. The new pair is written from the current
        /// working files, not copied from the old pair. The old pair is deleted first, and the new
        /// name is stamped into the working grouping file before it is copied. Needs more than the
        /// placeholder row in the combo. A cancelled dialog or an empty name does nothing.
        /// </summary>
        public virtual void RenameClick()
        {
            try
            {
                if (_comboBoxSavedConfiguration.Items.Count < 2) { return; }
                string configurationNameOld = null;
                DataRowView aRowView = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (aRowView["Value"] is DBNull) { return; }
                configurationNameOld = aRowView["Value"].ToString();
                string configurationNameNew = null;
                FormGetValue fgv = new FormGetValue(_buttonRename.Text, typeof(string), Ac.Mui.Localization.GetString("messageEnterConfigurationName"));
                if (fgv.ShowDialog() == DialogResult.OK) { configurationNameNew = fgv.ReturnValue; }
                if (!string.IsNullOrEmpty(configurationNameNew))
                {
                    string FFN = null;
                    string FFN1 = null;
                    GetFiles(configurationNameNew, out FFN, out FFN1);
                    // The existence check is skipped when the names differ only in case. Renaming
                    // "walls" to "Walls" is therefore not blocked by the configuration's own file,
                    // while any other existing name is refused.
                    if (!string.Equals(configurationNameOld, configurationNameNew, StringComparison.OrdinalIgnoreCase) && File.Exists(FFN))
                    {
                        Utilities.Utilities.ShowText(Ac.Mui.Localization.GetString("messageConfiguration001", new string[] { configurationNameNew }));
                        return;
                    }
                    GetFiles(configurationNameOld, out FFN, out FFN1);
                    InputOutputUtilities.DeleteFile(FFN);
                    InputOutputUtilities.DeleteFile(FFN1);
                    string dsp1FFN = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                    string dsg1FFN = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.None);
                    ElementFilterSelected.SetConfigurationName(dsg1FFN, configurationNameNew);
                    GetFiles(configurationNameNew, out FFN, out FFN1);
                    InputOutputUtilities.CopyFile(dsp1FFN, FFN);
                    InputOutputUtilities.CopyFile(dsg1FFN, FFN1);
                    if (SortFilterController != null && !string.IsNullOrEmpty(singleCategory))
                    { SortFilterController.Rename(singleCategory, configurationNameOld, configurationNameNew); }
                    CloseDataRefresh();
                }
            }
            catch (Exception ex)
            { DebugUtilities.WriteLine(" buttonRename_Click(object sender, EventArgs e)  ", ex); }
        }
        #endregion
        #region buttonSave_ClickFrom
        private void buttonSave_Click(object sender, EventArgs e)
        {
            SaveClick();
        }

        /// <summary>
        /// Overwrites the selected configuration with the current working files and sort/filter
        /// state. When only the placeholder exists, or the placeholder is selected, it falls back
        /// to Save As. It does not call CloseDataRefresh, so the form stays open. Overridable for
        /// subclasses.
        /// </summary>
        public virtual void SaveClick()
        {
            try
            {
                if (_comboBoxSavedConfiguration.Items.Count < 2)
                {
                    SaveFileAs(); return;
                }
                DataRowView aRowView = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (aRowView != null)
                {
                    if (aRowView["Value"] is DBNull)
                    { SaveFileAs(); return; }
                    string configurationName = aRowView["Value"].ToString();
                    string FFN = null;
                    string FFN1 = null;
                    GetFiles(configurationName, out FFN, out FFN1);
                    // The old pair is removed before the copy, then the name is restamped into the
                    // working grouping file so the saved sg_ file keeps matching this entry.
                    InputOutputUtilities.DeleteFile(FFN);
                    InputOutputUtilities.DeleteFile(FFN1);
                    string dsp1FFN = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                    string dsg1FFN = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.None);
                    ElementFilterSelected.SetConfigurationName(dsg1FFN, configurationName);
                    InputOutputUtilities.CopyFile(dsp1FFN, FFN);
                    InputOutputUtilities.CopyFile(dsg1FFN, FFN1);
                    SerializeSortFilterController(_comboBoxSavedConfiguration.SelectedValue.ToString());
                }
            }
            catch (Exception ex)
            { DebugUtilities.WriteLine(" buttonSave_Click(object sender, EventArgs e)  ", ex); }
        }
        #endregion 

        /// <summary>
        /// Reapplies the sort and filter saved for the selected configuration to the browser grid
        /// and updates the row count. It is skipped when there is no SortFilterController, when
        /// FromSelection is set, or when there is no category. The file name is the value plus
        /// .xml, the same naming SerializeSortFilterController uses. The placeholder gives just
        /// ".xml", and any failure is swallowed.
        /// </summary>
        public void SetSortFilter()
        {
            if (SortFilterController != null)
            {
                if (SortFilterController.FromSelection)
                { return; }
                if (!string.IsNullOrEmpty(singleCategory))
                {
                    try
                    {
                        SortFilterController.SetSortAndFilter(ref _elementBrowser.bidBrowser, singleCategory, _comboBoxSavedConfiguration.SelectedValue.ToString() + ".xml");
                        _elementBrowser.SetRowsCountCallBack(_elementBrowser.bidBrowser.dataGridView.RowCount, null);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Stores the grid's current sort and filter under singleCategory as serializationName plus
        /// .xml, e.g. "Walls A" becomes "Walls A.xml".
        /// </summary>
        protected void SerializeSortFilterController(string serializationName)
        {
            if (SortFilterController != null)
            { SortFilterController.Serialize(singleCategory, serializationName + ".xml", _elementBrowser.bidBrowser); }
        }

        /// <summary>
        /// Clears FromSelection so the next load reapplies saved sort/filter, then acts only if the
        /// browser's form implements IExitCodes. With several categories every element is selected
        /// in Revit; otherwise only the grid's elements are. The form's own CloseDataRefresh is
        /// called last. Overridable for subclasses.
        /// </summary>
        public virtual void CloseDataRefresh()
        {
            if (SortFilterController != null)
            { SortFilterController.FromSelection = false; }

            IExitCodes eExitCodes = _elementBrowser.FindForm() as IExitCodes;
            if (eExitCodes != null)
            {
                if (singleCategory == _multiCategoryName)
                { _elementBrowser.SelectAllElementsInRevit(); }
                else
                { _elementBrowser.SelectGridViewElementsInRevit(); }
                eExitCodes.CloseDataRefresh();
            }
        }

        /// <summary>
        /// Replaces SelectedElements with a new set holding every element of AllElements.
        /// Duplicates, as judged by ElementInfoCS equality, collapse to one entry.
        /// </summary>
        public void InitSelectedElements()
        {
            SelectedElements = new HashSet<ElementInfoCS>();
            foreach (ElementInfoCS e in AllElements)
            {
                SelectedElements.Add(e);
            }
        }
    }
}
