namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Windows.Forms;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

    /// <summary>
    /// Configuration Place Room Space Form
    /// </summary>
    public partial class ConfigurationPlaceRoomSpaceForm : Form
    {
        #region Variables declaration

        private ExternalCommandData _commandData;
        private Document _document;
        private List<Level> _levels;
        public Level InsertionLevel = null;
        public Level UpperLimit = null;
        public double LimitOffset = 0;
        public double BaseOffset = 0;
        public bool GoToLevelView = false;
        private bool _disableNotNeededFields;
        private bool _disableLevelSelection = false;
        public double _defaultH = 4000;
        public double insertionAndUpperHeight = 0;
        private string _configurationFile = null;
        private bool isLoaded = false;
        private RoomSpaceConfigurationMembers _configuration;
        private Dictionary<string, Level> _levelDic = new Dictionary<string, Level>();
        private List<ViewPlan> _viewFloorPlans;
        public bool useUpperLimit = false;

        #endregion

        #region Constructors
        public ConfigurationPlaceRoomSpaceForm()
        {
            InitializeComponent();
            this.dataGridViewParameters.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(dataGridViewParameters_EditingControlShowing);

            Ac.Mui.Localization.SetControlsText(this);
        }

        void dataGridViewParameters_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            DataGridViewComboBoxEditingControl dataGridViewComboBoxEditingControl = e.Control as DataGridViewComboBoxEditingControl;
            if (dataGridViewComboBoxEditingControl != null)
            {
                dataGridViewComboBoxEditingControl.SelectedIndexChanged += new EventHandler(comboControl_SelectedIndexChanged);
            }
        }

        private void comboControl_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        public ConfigurationPlaceRoomSpaceForm(ExternalCommandData commandData)
            : this()
        {
            _commandData = commandData;
            _document = commandData.Application.ActiveUIDocument.Document;
        }

        public ConfigurationPlaceRoomSpaceForm(ExternalCommandData commandData, string formName)
            : this(commandData)
        {
            this.Text = formName;
        }

        public ConfigurationPlaceRoomSpaceForm(ExternalCommandData commandData, string formName, string configurationFile)
            : this(commandData, formName)
        {
            _configurationFile = configurationFile;
        }

        public ConfigurationPlaceRoomSpaceForm(ExternalCommandData commandData, string formName, string configurationFile, bool disableNotNeededFields)
            : this(commandData, formName, configurationFile)
        {
            _disableNotNeededFields = disableNotNeededFields;
        }

        public ConfigurationPlaceRoomSpaceForm(ExternalCommandData commandData, string formName, string configurationFile, bool disableNotNeededFields, bool disableLevelSelection)
            : this(commandData, formName, configurationFile, disableNotNeededFields)
        {
            _disableLevelSelection = disableLevelSelection;
        }
        #endregion Constructors

        #region Methods

        private void buttonOk_Click(object sender, EventArgs e)
        {
            OKClickMethod();
        }

        internal void OKClickMethod()
        {
            AssignRoomSpaceInsertionParameters();
            try
            {
                double value = Convert.ToDouble(dataGridViewParameters.Rows[4].Cells["Value"].Value.ToString());
                if (value < 0)
                {
                    MessageBox.Show(Ac.Mui.Localization.GetString("messageUnboundedHeightValue"),
                                    ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
            }
            catch
            {
                MessageBox.Show(Ac.Mui.Localization.GetString("messageUnboundedHeightValue"),
                                    ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            if (checkBoxGotoViewbyLevel.Checked)
            {
                GoToLevelView = true;
            }
            SerializeConfigurationData();
            this.DialogResult = DialogResult.OK;
        }

        private void SerializeConfigurationData()
        {
            if (!string.IsNullOrEmpty(_configurationFile))
            {
                try
                {
                    RoomSpaceConfigurationMembers configurationMembers = new RoomSpaceConfigurationMembers(MyUnit.CovertToAPI(LimitOffset, _document, UnitType.UT_Length),
                                                                                                           MyUnit.CovertToAPI(BaseOffset, _document, UnitType.UT_Length), MyUnit.CovertToAPI(_defaultH, _document, UnitType.UT_Length));
                    ApplicationData.SerializeXml(configurationMembers, _configurationFile);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageUnexpectedError") + "\n" + ex.Message, 
                                    ApplicationData.GetFilePath(_configurationFile)),
                                    ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageFileNameWasNotDefined"),
                                ApplicationData.GetFilePath(_configurationFile)), ConfigAppDomain.GetComponentName(),
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        public void AssignRoomSpaceInsertionParameters()
        {
            // Assign the insertion level
            if (!_disableNotNeededFields && _levelDic != null && _levelDic.Count > 0)
            {
                if (_levelDic.ContainsKey(dataGridViewParameters.Rows[0].Cells["Value"].Value.ToString()))
                {
                    InsertionLevel = _levelDic[dataGridViewParameters.Rows[0].Cells["Value"].Value.ToString()];
                }

                // Assign the upper level
                if (_levelDic.ContainsKey(dataGridViewParameters.Rows[1].Cells["Value"].Value.ToString()))
                {
                    UpperLimit = _levelDic[dataGridViewParameters.Rows[1].Cells["Value"].Value.ToString()];
                }
            }
            try
            {
                LimitOffset = Convert.ToDouble(dataGridViewParameters.Rows[2].Cells["Value"].Value.ToString());
            }
            catch
            {
                LimitOffset = 0;
            }
            try
            {
                BaseOffset = Convert.ToDouble(dataGridViewParameters.Rows[3].Cells["Value"].Value.ToString());
            }
            catch
            {
                BaseOffset = 0;
            }
            try
            {
                _defaultH = Convert.ToDouble(dataGridViewParameters.Rows[4].Cells["Value"].Value.ToString());
            }
            catch
            {
                double dH = MyUnit.CovertToAPI(_defaultH, Autodesk.Revit.DB.DisplayUnitType.DUT_MILLIMETERS);
                dH = MyUnit.CovertFromAPI(_document, UnitType.UT_Length, dH);
                _defaultH = Math.Round(dH, 3);
            }
        }

        /// <summary>
        /// Handles Cancel button click event
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void ConfigurationPlaceRoomSpaceForm_Load(object sender, EventArgs e)
        {
            InitializeLevelsAndTable();
            MyGUI.SetFormLocationByMouse(this);
            if (_disableNotNeededFields)
            {
                DisableControls();
            }
            if (_disableLevelSelection)
            {
                dataGridViewParameters.Rows[0].Cells["Value"].Style.BackColor = System.Drawing.Color.LightGray;
                dataGridViewParameters.Rows[0].Cells["Value"].ReadOnly = true;
                dataGridViewParameters.Rows[4].Cells["Value"].Style.BackColor = System.Drawing.Color.LightGray;
                dataGridViewParameters.Rows[4].Cells["Value"].ReadOnly = true;
            }
        }

        public void InitializeLevelsAndTable()
        {
            _levels = CommonFunctions.GetLevelsFromDocument(_document);
            _viewFloorPlans = CommonFunctions.GetFloorPlanViewsFromDocument(_document);
            DataTable placeParametersTable = new DataTable();
            placeParametersTable.Columns.Add("Parameter");
            placeParametersTable.Columns.Add("Value");

            for (int i = 0; i < 6; i++)
            {
                DataRow row = placeParametersTable.NewRow();
                placeParametersTable.Rows.Add(row);
            }
            dataGridViewParameters.DataSource = placeParametersTable;

            if (!string.IsNullOrEmpty(_configurationFile))
            {
                DeserializeConfigurationFile();
            }
            SetDatagridViewValues();
        }

        private void DeserializeConfigurationFile()
        {
            try
            {
                _configuration = new RoomSpaceConfigurationMembers();
                try
                {
                    _configuration = (RoomSpaceConfigurationMembers)ApplicationData.DeserializeXml(_configuration.GetType(), _configurationFile);
                }
                catch
                {
                    _configuration = null;
                }

                if (_configurationFile != null && _configuration != null)
                {
                    _defaultH = MyUnit.CovertFromAPI(_document, UnitType.UT_Length, _configuration.DefaultHeight);
                    this.LimitOffset = MyUnit.CovertFromAPI(_document, UnitType.UT_Length, _configuration.LimitOffset);
                    this.BaseOffset = MyUnit.CovertFromAPI(_document, UnitType.UT_Length, _configuration.BaseOffset);
                }
                else
                {
                    double dH = MyUnit.CovertToAPI(4000, DisplayUnitType.DUT_MILLIMETERS);
                    dH = MyUnit.CovertFromAPI(_document, UnitType.UT_Length, dH);
                    _defaultH = dH;
                    this.LimitOffset = 0;
                    this.BaseOffset = 0;
                    _configuration = new RoomSpaceConfigurationMembers(0, 0, dH);
                }
            }
            catch (Exception)
            {
                _configuration = null;
            }
        }

        private void DisableControls()
        {
            this.buttonSelectInsertionLimitByElement.Enabled = false;
            this.checkBoxGotoViewbyLevel.Enabled = false;
            this.dataGridViewParameters.Rows[0].Cells["Value"].ReadOnly = true;
            this.dataGridViewParameters.Rows[0].Cells["Parameter"].Style.BackColor = System.Drawing.Color.LightGray;
            this.dataGridViewParameters.Rows[0].Cells["Value"].Style.BackColor = System.Drawing.Color.LightGray;
            this.dataGridViewParameters.Rows[1].Cells["Value"].ReadOnly = true;
            this.dataGridViewParameters.Rows[1].Cells["Parameter"].Style.BackColor = System.Drawing.Color.LightGray;
            this.dataGridViewParameters.Rows[1].Cells["Value"].Style.BackColor = System.Drawing.Color.LightGray;
        }

        private void SetDatagridViewValues()
        {
            if (_levels != null && _levels.Count > 0)
            {

                this.dataGridViewParameters.Columns["Parameter"].SortMode = DataGridViewColumnSortMode.NotSortable;
                this.dataGridViewParameters.Columns["Value"].SortMode = DataGridViewColumnSortMode.NotSortable;
                this.dataGridViewParameters.Columns["Parameter"].HeaderText = Ac.Mui.Localization.GetString("columnHeaderParameter");
                this.dataGridViewParameters.Columns["Value"].HeaderText = Ac.Mui.Localization.GetString("columnHeaderValue");
                this.dataGridViewParameters.Rows[0].Cells["Parameter"].Value = Ac.Mui.Localization.GetString("cellValueLevel");
                this.dataGridViewParameters.Rows[1].Cells["Parameter"].Value = Ac.Mui.Localization.GetString("cellValueUpperLimit");
                this.dataGridViewParameters.Rows[2].Cells["Parameter"].Value = Ac.Mui.Localization.GetString("cellValueLimitOffset");
                this.dataGridViewParameters.Rows[3].Cells["Parameter"].Value = Ac.Mui.Localization.GetString("cellValueBaseOffset");
                this.dataGridViewParameters.Rows[4].Cells["Parameter"].Value = Ac.Mui.Localization.GetString("cellValueDefaultHeight");
                this.dataGridViewParameters.Rows[5].Cells["Parameter"].Value = Ac.Mui.Localization.GetString("cellValueCalculatedHeight");
                this.dataGridViewParameters.Rows[0].Cells["Parameter"].ReadOnly = true;
                this.dataGridViewParameters.Rows[1].Cells["Parameter"].ReadOnly = true;
                this.dataGridViewParameters.Rows[2].Cells["Parameter"].ReadOnly = true;
                this.dataGridViewParameters.Rows[3].Cells["Parameter"].ReadOnly = true;
                this.dataGridViewParameters.Rows[4].Cells["Parameter"].ReadOnly = true;
                this.dataGridViewParameters.Rows[5].Cells["Parameter"].ReadOnly = true;
                this.dataGridViewParameters.Rows[5].Cells["Parameter"].Style.BackColor = System.Drawing.Color.LightGray;
                this.dataGridViewParameters.Rows[5].Cells["Value"].ReadOnly = true;
                this.dataGridViewParameters.Rows[5].Cells["Value"].Style.BackColor = System.Drawing.Color.LightGray;
                DataTable dataLevels = new DataTable();
                dataLevels.Columns.Add("Key");
                dataLevels.Columns.Add("Value");

                List<string> levelNames = new List<string>();
                foreach (Level item in _levels)
                {
                    if (item != null)
                    {
                        dataLevels.Rows.Add(item.Name, item.Name);
                        _levelDic.Add(item.Name, item);
                        levelNames.Add(item.Name);
                    }
                }
                if (!_disableNotNeededFields)
                {
                    FillLevelDataAndCalculatedHeight(dataLevels, levelNames);
                }
                dataGridViewParameters.Rows[2].Cells["Value"].Value = LimitOffset;
                dataGridViewParameters.Rows[3].Cells["Value"].Value = BaseOffset;
                if (_configuration != null)
                {
                    dataGridViewParameters.Rows[4].Cells["Value"].Value = Math.Round(_defaultH, 3);
                }
                else
                {
                    double dH = MyUnit.CovertToAPI(_defaultH, Autodesk.Revit.DB.DisplayUnitType.DUT_MILLIMETERS);
                    dH = MyUnit.CovertFromAPI(_document, UnitType.UT_Length, dH);
                    dataGridViewParameters.Rows[4].Cells["Value"].Value = Math.Round(dH, 3);
                }
            }
            isLoaded = true;
        }

        private void FillLevelDataAndCalculatedHeight(DataTable dataLevels, List<string> levelNames)
        {
            DataGridViewComboBoxCell cmb = new DataGridViewComboBoxCell();
            DataGridViewComboBoxCell cmbUpper = new DataGridViewComboBoxCell();
            cmb.DataSource = new DataView(dataLevels);
            cmb.ValueMember = "Key";
            cmb.DisplayMember = "Value";
            dataGridViewParameters.Rows[0].Cells["Value"] = cmb;
            double insertionHeight = 0;
            if (InsertionLevel != null)
            {
                insertionHeight = InsertionLevel.Elevation;
                insertionHeight = MyUnit.CovertFromAPI(_document, UnitType.UT_Length, insertionHeight);
            }
            else if (InsertionLevel == null && _commandData != null && _commandData.Application.ActiveUIDocument != null && _commandData.Application.ActiveUIDocument.ActiveView != null && _commandData.Application.ActiveUIDocument.ActiveView.GenLevel != null)
            {
                this.InsertionLevel = _commandData.Application.ActiveUIDocument.ActiveView.GenLevel;
            }
            if (InsertionLevel != null)
            {
                dataGridViewParameters.Rows[0].Cells["Value"].Value = InsertionLevel.Name;
            }

            cmbUpper.DataSource = new DataView(dataLevels);
            cmbUpper.ValueMember = "Key";
            cmbUpper.DisplayMember = "Value";
            dataGridViewParameters.Rows[1].Cells["Value"] = cmbUpper;
            double UpperHeight = 0;
            if (((int)Math.Round(_defaultH, 3) == 0) && UpperLimit != null)
            {
                dataGridViewParameters.Rows[1].Cells["Value"].Value = UpperLimit.Name;
                UpperHeight = MyUnit.CovertFromAPI(_document, UnitType.UT_Length, UpperLimit.Elevation);
            }
            else if ((int)Math.Round(_defaultH, 3) == 0)
            {
                int levelIndex = InsertionLevel != null ? levelNames.IndexOf(InsertionLevel.Name) : -1;
                if (levelIndex == _levels.Count - 1)
                {
                    dataGridViewParameters.Rows[1].Cells["Value"].Value = InsertionLevel.Name;
                    UpperHeight = MyUnit.CovertFromAPI(_document, UnitType.UT_Length, InsertionLevel.Elevation);
                }
                else
                {
                    dataGridViewParameters.Rows[1].Cells["Value"].Value = _levels[levelIndex + 1].Name;
                    UpperHeight = MyUnit.CovertFromAPI(_document, UnitType.UT_Length, _levels[levelIndex + 1].Elevation);
                }
            }
            else
            {
                SetNearestLevelByDefaultH();
                try
                {
                    // Set Upper Height and set it to unlimited height
                    Level upperLevel = _levelDic[dataGridViewParameters.Rows[1].Cells["Value"].Value.ToString()];
                    UpperHeight = upperLevel.Elevation;
                    UpperHeight = MyUnit.CovertFromAPI(_document, UnitType.UT_Length, UpperHeight);
                }
                catch
                {
                    UpperHeight = _defaultH;
                    this.LimitOffset = UpperHeight;
                }
            }
            dataGridViewParameters.Rows[5].Cells["Value"].Value = Math.Round((UpperHeight - insertionHeight + this.LimitOffset - this.BaseOffset), 3);
        }
        #endregion Methods

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.DataGridView dataGridViewParameters;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button buttonSelectInsertionLimitByElement;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.CheckBox checkBoxGotoViewbyLevel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.dataGridViewParameters = new System.Windows.Forms.DataGridView();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonSelectInsertionLimitByElement = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.checkBoxGotoViewbyLevel = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewParameters)).BeginInit();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridViewParameters
            // 
            this.dataGridViewParameters.AllowUserToAddRows = false;
            this.dataGridViewParameters.AllowUserToDeleteRows = false;
            this.dataGridViewParameters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewParameters.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewParameters.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewParameters.Location = new System.Drawing.Point(3, 3);
            this.dataGridViewParameters.Name = "dataGridViewParameters";
            this.dataGridViewParameters.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridViewParameters.Size = new System.Drawing.Size(325, 171);
            this.dataGridViewParameters.TabIndex = 0;
            this.dataGridViewParameters.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewParameters_CellEndEdit);
            this.dataGridViewParameters.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewParameters_CellValueChanged);
            this.dataGridViewParameters.CurrentCellDirtyStateChanged += new System.EventHandler(this.dataGridViewParameters_CurrentCellDirtyStateChanged_1);
            this.dataGridViewParameters.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridViewParameters_DataError);
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonOk.AutoSize = true;
            this.buttonOk.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonOk.Location = new System.Drawing.Point(3, 3);
            this.buttonOk.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(80, 23);
            this.buttonOk.TabIndex = 0;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Location = new System.Drawing.Point(89, 3);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(80, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.buttonOk, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonCancel, 1, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(299, 201);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(172, 29);
            this.tableLayoutPanel2.TabIndex = 2;
            // 
            // buttonSelectInsertionLimitByElement
            // 
            this.buttonSelectInsertionLimitByElement.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonSelectInsertionLimitByElement.AutoSize = true;
            this.buttonSelectInsertionLimitByElement.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonSelectInsertionLimitByElement.Location = new System.Drawing.Point(3, 3);
            this.buttonSelectInsertionLimitByElement.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonSelectInsertionLimitByElement.Name = "buttonSelectInsertionLimitByElement";
            this.buttonSelectInsertionLimitByElement.Size = new System.Drawing.Size(117, 23);
            this.buttonSelectInsertionLimitByElement.TabIndex = 0;
            this.buttonSelectInsertionLimitByElement.Text = "Set Level by Element";
            this.buttonSelectInsertionLimitByElement.UseVisualStyleBackColor = true;
            this.buttonSelectInsertionLimitByElement.Click += new System.EventHandler(this.buttonSelectInsertionLimitByElement_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.dataGridViewParameters, 0, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(12, 12);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(464, 177);
            this.tableLayoutPanel1.TabIndex = 3;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.AutoSize = true;
            this.tableLayoutPanel3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.Controls.Add(this.checkBoxGotoViewbyLevel, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.buttonSelectInsertionLimitByElement, 0, 0);
            this.tableLayoutPanel3.Location = new System.Drawing.Point(334, 20);
            this.tableLayoutPanel3.Margin = new System.Windows.Forms.Padding(3, 20, 3, 3);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 2;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.Size = new System.Drawing.Size(127, 52);
            this.tableLayoutPanel3.TabIndex = 5;
            // 
            // checkBoxGotoViewbyLevel
            // 
            this.checkBoxGotoViewbyLevel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.checkBoxGotoViewbyLevel.AutoSize = true;
            this.checkBoxGotoViewbyLevel.Location = new System.Drawing.Point(3, 32);
            this.checkBoxGotoViewbyLevel.Name = "checkBoxGotoViewbyLevel";
            this.checkBoxGotoViewbyLevel.Size = new System.Drawing.Size(121, 17);
            this.checkBoxGotoViewbyLevel.TabIndex = 4;
            this.checkBoxGotoViewbyLevel.Text = "Go to View by Level";
            this.checkBoxGotoViewbyLevel.UseVisualStyleBackColor = true;
            // 
            // ConfigurationPlaceRoomSpaceForm
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(483, 242);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.tableLayoutPanel2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "ConfigurationPlaceRoomSpaceForm";
            this.ShowIcon = false;
            this.Text = "Configuration";
            this.Load += new System.EventHandler(this.ConfigurationPlaceRoomSpaceForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewParameters)).EndInit();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
