using PelreLia.Revit.BID.ExtentionsSmartBrowser;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Mui = Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    public class DataReaderControl : UserControl
    {
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            splitContainer1 = new SplitContainer();
            labelNumberOfElements = new Label();
            bidBrowser = new BidBrowser();
            menuItemFile = new ToolStripMenuItem();
            menuItemOpenTemplateDirectory = new ToolStripMenuItem();
            menuItemOpen = new ToolStripMenuItem();
            menuItemSaveOpendFile = new ToolStripMenuItem();
            menuItemSave = new ToolStripMenuItem();
            menuItemSaveView = new ToolStripMenuItem();
            menuItemAdd = new ToolStripMenuItem();
            menuStrip = new MenuStrip();
            ((System.ComponentModel.ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            menuStrip.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer1
            // 
            splitContainer1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            splitContainer1.FixedPanel = FixedPanel.Panel1;
            splitContainer1.Location = new System.Drawing.Point(4, 27);
            splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.Controls.Add(labelNumberOfElements);
            splitContainer1.Size = new System.Drawing.Size(776, 26);
            splitContainer1.SplitterDistance = 176;
            splitContainer1.TabIndex = 7;
            // 
            // labelNumberOfElements
            // 
            labelNumberOfElements.Anchor = AnchorStyles.Left;
            labelNumberOfElements.AutoSize = true;
            labelNumberOfElements.Location = new System.Drawing.Point(3, 5);
            labelNumberOfElements.Margin = new Padding(3);
            labelNumberOfElements.Name = "labelNumberOfElements";
            labelNumberOfElements.Padding = new Padding(0, 3, 0, 0);
            labelNumberOfElements.Size = new System.Drawing.Size(101, 16);
            labelNumberOfElements.TabIndex = 2;
            labelNumberOfElements.Text = "Number of elements";
            // 
            // bidBrowser
            // 
            bidBrowser.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            bidBrowser.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            bidBrowser.DataTable = null;
            bidBrowser.Location = new System.Drawing.Point(3, 59);
            bidBrowser.Name = "bidBrowser";
            bidBrowser.Size = new System.Drawing.Size(774, 358);
            bidBrowser.TabIndex = 0;
            bidBrowser.Load += new EventHandler(bidBrowser_Load);
            // 
            // menuItemFile
            // 
            menuItemFile.DropDownItems.AddRange(new ToolStripItem[] { menuItemOpenTemplateDirectory, menuItemOpen, menuItemSaveOpendFile, menuItemSave, menuItemSaveView, menuItemAdd });
            menuItemFile.Name = "menuItemFile";
            menuItemFile.Size = new System.Drawing.Size(35, 20);
            menuItemFile.Text = "File";
            this.menuItemFile.DropDownOpening += new System.EventHandler(this.menuItemFile_DropDownOpening);
            // 
            // menuItemOpenTemplateDirectory
            // 
            menuItemOpenTemplateDirectory.Name = "menuItemOpenTemplateDirectory";
            menuItemOpenTemplateDirectory.Size = new System.Drawing.Size(214, 22);
            menuItemOpenTemplateDirectory.Text = "Open template directory...";
            menuItemOpenTemplateDirectory.Click += new EventHandler(menuItemOpenTemplateDirectory_Click);
            // 
            // menuItemOpen
            // 
            menuItemOpen.Name = "menuItemOpen";
            menuItemOpen.Size = new System.Drawing.Size(214, 22);
            menuItemOpen.Text = "Open...";
            menuItemOpen.Click += new EventHandler(menuItemOpen_Click);
            // 
            // menuItemSaveOpendFile
            // 
            menuItemSaveOpendFile.Name = "menuItemSaveOpendFile";
            menuItemSaveOpendFile.Size = new System.Drawing.Size(214, 22);
            menuItemSaveOpendFile.Text = "Save";
            menuItemSaveOpendFile.Click += new EventHandler(menuItemSaveOpendFile_Click);
            // 
            // menuItemSave
            // 
            menuItemSave.Enabled = false;
            menuItemSave.Name = "menuItemSave";
            menuItemSave.Size = new System.Drawing.Size(214, 22);
            menuItemSave.Text = "Save As...";
            menuItemSave.Click += new EventHandler(menuItemSave_Click);
            // 
            // menuItemSaveView
            // 
            menuItemSaveView.Enabled = false;
            menuItemSaveView.Name = "menuItemSaveView";
            menuItemSaveView.Size = new System.Drawing.Size(214, 22);
            menuItemSaveView.Text = "Save Current View As...";
            menuItemSaveView.Click += new EventHandler(menuItemSaveView_Click);
            // 
            // menuItemAdd
            // 
            menuItemAdd.Enabled = false;
            menuItemAdd.Name = "menuItemAdd";
            menuItemAdd.Size = new System.Drawing.Size(214, 22);
            menuItemAdd.Text = "Add File...";
            menuItemAdd.Click += new EventHandler(menuItemAdd_Click);
            // 
            // menuStrip
            // 
            menuStrip.Items.AddRange(new ToolStripItem[] { menuItemFile });
            menuStrip.Location = new System.Drawing.Point(0, 0);
            menuStrip.Name = "menuStrip";
            menuStrip.Size = new System.Drawing.Size(780, 24);
            menuStrip.TabIndex = 3;
            menuStrip.Text = "menuStrip";
            // 
            // DataReaderControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(splitContainer1);
            Controls.Add(menuStrip);
            Controls.Add(bidBrowser);
            Name = "DataReaderControl";
            Size = new System.Drawing.Size(780, 420);
            splitContainer1.Panel2.ResumeLayout(false);
            splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            menuStrip.ResumeLayout(false);
            menuStrip.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

        }
        #endregion

        private System.ComponentModel.IContainer components = null;
        private SplitContainer splitContainer1;
        private Label labelNumberOfElements;
        internal BidBrowser bidBrowser;
        public ToolStripMenuItem menuItemFile;
        public ToolStripMenuItem menuItemOpenTemplateDirectory;
        public ToolStripMenuItem menuItemOpen;
        public ToolStripMenuItem menuItemSaveOpendFile;
        public ToolStripMenuItem menuItemSave;
        public ToolStripMenuItem menuItemSaveView;
        public ToolStripMenuItem menuItemAdd;
        public MenuStrip menuStrip;

        private DataTable dataTable;
        private DataTable InitialDataTable = new DataTable();
        private DataReaderData fd = null;
        private DataReaderFormControler controler = null;
        private List<string> selectedParameters;

        private List<ParameterInfo> _defaultParameters = new List<ParameterInfo>();
        private Dictionary<string, ParameterInfo> commonParameters = null;
        private Dictionary<string, ParameterInfo> allParameters = null;
        public List<string> _openFiles = new List<string>();
        private List<string> _controlerFields = new List<string>();
        private HashSet<string> _currentDataGridRows = new HashSet<string>();
        /// <summary>
        /// Initial dirrectory where will open file dialog
        /// </summary>
        public string InitialDirectoryPath = string.Empty;
        /// <summary>
        /// File to open. Set Attribute <see cref="openInitialFile"/> to false if don't want to open any file.
        /// </summary>
        public string InitialFilePath = string.Empty;
        private Dictionary<string, string> columnsToolTipsDictionary;
        public string PN_NumberString;
        public int PN_NumberInt;
        public object PG_ParameterGroup;
        public bool InsertOnlyYellowFieldsToConfigure { get; set; }
        /// <summary>
        /// False to open file from <see cref="InitialFilePath"/>
        /// </summary>
        private bool openInitialFile = true;
        
        /// <summary>
        /// Set to true for disabling buttons of BidBrowser, by default is false.
        /// </summary>
        public bool DisableButtons = false;
        /// <summary>
        /// Xml file in APplicationData with all parameters in model and witch were selected by user.
        /// </summary>
        private string _XmlSelectedParametersFile = GlobalParametersDataReader.XML_DataReaderSelectedParameters_DataFile;
        private Dictionary<string, DataReader.DataReaderParameterInfo> _dataReaderParameterInfo = new Dictionary<string, DataReader.DataReaderParameterInfo>();

        /// <summary>
        /// If set to true, the procedure of reading from templates will use BID Filter Decode Class(it will apply all filters (means directory names) decripted in DataReaderParameterInfo
        /// </summary>
        public bool UseProjectInfoFilter;
        /// <summary>
        /// Same as UseProjectInfoFilter as Library directory
        /// </summary>
        public string LibraryDirectory;
        protected ToolStripMenuItem miCopy;
        protected ToolStripMenuItem miPaste;

        public Dictionary<string, DataReader.DataReaderParameterInfo> DataReaderParameterInfo
        {
            get { return _dataReaderParameterInfo; }
        }

        public Autodesk.Revit.UI.ExternalCommandData CommandData { get; set; }
        /// <summary>
        /// File name should have this word. For example if it is set to "Pn_", file name should ends with Pn_
        /// </summary>
        public string MustContainWord { get; set; }
        public DataReaderControl()
        {
            InitializeComponent();

            DeleteXmlDataConfigurationSelectionFiles();

            // Gets localized text from .resx
            // language file.
            Mui.Localization.SetControlsText(this);

            controler = new DataReaderFormControler();

            menuItemFile.Text = Mui.Localization.GetString("menuItemFile");
            menuItemOpen.Text = Mui.Localization.GetString("menuItemOpen");
            menuItemSave.Text = Mui.Localization.GetString("menuItemSave");
            menuItemAdd.Text = Mui.Localization.GetString("menuItemAdd");
            menuItemSaveView.Text = Mui.Localization.GetString("menuItemSaveView");
            menuItemOpenTemplateDirectory.Text = Mui.Localization.GetString("menuItemOpenTemplateDirectory");
            
            //
            //mi_Copy
            //
            this.miCopy = new System.Windows.Forms.ToolStripMenuItem();
            miCopy.Name = "menuItemCopy";
            miCopy.Size = new System.Drawing.Size(203, 22);
            miCopy.Text = Mui.Localization.GetString("menuItemCopy");
            miCopy.Click += new EventHandler(menuItemCopy_Click);
            miCopy.ShortcutKeys = System.Windows.Forms.Keys.C | System.Windows.Forms.Keys.Control;
            bidBrowser.GridContextMenu.Items.Add(miCopy);
            
            //
            //mi_Paste
            //
            this.miPaste = new System.Windows.Forms.ToolStripMenuItem();
            miPaste.Name = "menuItemPaste";
            miPaste.Size = new System.Drawing.Size(203, 22);
            miPaste.Text = Mui.Localization.GetString("menuItemPaste");
            miPaste.Click += new EventHandler(menuItemPaste_Click);
            miPaste.ShortcutKeys = System.Windows.Forms.Keys.V | System.Windows.Forms.Keys.Control;
            bidBrowser.GridContextMenu.Items.Add(miPaste);

            bidBrowser.DataGridView.DataSourceChanged += new EventHandler(DataGridView_DataSourceChanged);
            bidBrowser.GenericButton.Text = Mui.Localization.GetString("buttonSelectParameters");
            bidBrowser.GenericButton.Click += new EventHandler(GenericButton_Click);
            // inform BidBrowser that reinitialize of GenericButton should be called before reinit 
            bidBrowser.BeforeConfigure += new EventHandler(bidBrowser_BeforeConfigure);
            // inform BidBrowser that reinitialize of GenericButton should be called afeter reinit 
            bidBrowser.AfterConfigure += new EventHandler(bidBrowser_AfterConfigure);
        }

        private void menuItemOpenTemplateDirectory_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            string defaultDirectory = this.LibraryDirectory;
            try
            {
                if (!System.IO.Directory.Exists(defaultDirectory))
                {
                    defaultDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    if (!System.IO.Directory.Exists(defaultDirectory))
                    {
                        return;
                    }
                }
            }
            catch { }
            if (System.IO.Directory.Exists(defaultDirectory))
            {
                openFileDialog.InitialDirectory = defaultDirectory;
            }
            if (!string.IsNullOrEmpty(InitialDirectoryPath) && System.IO.Directory.Exists(InitialDirectoryPath))
            {
                openFileDialog.InitialDirectory = InitialDirectoryPath;
            }
            openFileDialog.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = true;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                if (openFileDialog.FileNames != null && openFileDialog.FileNames.Count() > 0)
                {
                    _openFiles.Clear();
                    dataTable = new DataTable();
                    // delete previous files
                    DeleteXmlDataConfigurationSelectionFiles();
                    FillData(openFileDialog.FileNames.ToList());
                }
            }
        }

        private void menuItemOpen_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = true;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                if (openFileDialog.FileNames != null && openFileDialog.FileNames.Count() > 0)
                {
                    _openFiles.Clear();
                    // delete previous files, create new ones
                    try { DeleteXmlDataConfigurationSelectionFiles(); }
                    catch { }
                    dataTable = new DataTable();
                    FillData(openFileDialog.FileNames.ToList());
                    if (openInitialFile && !string.IsNullOrEmpty(InitialFilePath) && System.IO.File.Exists(InitialFilePath))
                    {
                        InitialFilePath = openFileDialog.FileNames.ElementAt(0);
                    }
                }
            }
        }

        /// <summary>
        /// Can be called from RevitExtentionsCreater to open file direktly from ribbon
        /// </summary>
        /// <param name="filePath"></param>
        public void OpenFileFromString(string filePath)
        {
            if (System.IO.File.Exists(filePath))
            {
                if (_openFiles != null) { _openFiles.Clear(); }
                // delete previous files, create new ones
                try { DeleteXmlDataConfigurationSelectionFiles(); }
                catch { }
                dataTable = new DataTable();
                FillData(new List<string> { filePath });
            }
        }

        private void FillData(List<string> FileNames)
        {
            if (!string.IsNullOrEmpty(MustContainWord))
            {
                for (int i = 0; i < FileNames.Count; i++)
                {
                    string[] query_Text = FileNames[i].Split('.');
                    if (query_Text.Length > 2)
                    {
                        if (!query_Text[query_Text.Length - 2].ToLower().Contains(MustContainWord.ToLower()))
                        {
                            MessageBox.Show(string.Format(Mui.Localization.GetString("messageMustContainWord"), MustContainWord), Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }
                        else
                        {
                            if (query_Text.Length > 4 && query_Text[query_Text.Length - 3].ToLower().StartsWith("pg_"))
                            {
                                object objectUnitTypeOrParameterGroup = UnitTypeEnumerator.GetParameterGroup(query_Text[query_Text.Length - 3].ToLower());
                                if (objectUnitTypeOrParameterGroup != null)
                                {
                                    this.PG_ParameterGroup = objectUnitTypeOrParameterGroup;
                                }
                            }

                            if (query_Text.Length > 4 && query_Text[query_Text.Length - 4].ToLower().StartsWith("pn_"))
                            {
                                string[] queryTextNumber = query_Text[query_Text.Length - 4].Split('_');
                                if (queryTextNumber.Length == 2)
                                {
                                    try
                                    {
                                        PN_NumberInt = Convert.ToInt16(queryTextNumber[1]);
                                        PN_NumberString = query_Text[query_Text.Length - 4];
                                    }
                                    catch (Exception)
                                    {
                                        MessageBox.Show(string.Format(Mui.Localization.GetString("messageFailedToConvertStringToInt"), queryTextNumber[1]), Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    }
                                }
                            }

                        }
                    }
                    else
                    {
                        MessageBox.Show(string.Format(Mui.Localization.GetString("messageMustContainWord"), MustContainWord), Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                }
            }

            if (UseProjectInfoFilter)
            {
                fd = new DataReaderData(CommandData.Application.ActiveUIDocument.Document, FileNames[0]);
            }
            else
            {
                fd = new DataReaderData(FileNames[0]);
            }
            if (fd.goodFormat)
            {
                _dataReaderParameterInfo = fd.DataReaderParameterInfo;
                dataTable = fd.ToDataTable(CommandData.Application.ActiveUIDocument.Document);
                columnsToolTipsDictionary = fd.columnsToolTipsDictionary;
                _controlerFields = fd.ControlerFields;
                if (PN_NumberInt == 0)
                {
                    controler = new DataReaderFormControler(_controlerFields);
                }
                else
                {
                    controler = new DataReaderFormControler(_controlerFields, PN_NumberInt);
                    controler.InsertToConfigureOnlyYellowFields = this.InsertOnlyYellowFieldsToConfigure;
                }

                InitialDataTable = dataTable.Copy();
                _openFiles.Add(FileNames[0]);
                for (int i = 1; i < FileNames.Count; i++)
                {
                    fd = new DataReaderData(FileNames[i]);
                    DataTable _dataTable = fd.ToDataTable(CommandData.Application.ActiveUIDocument.Document);
                    bool _goodDataReader = true;
                    //check if dataTable.Columns contains all columns of the added table
                    foreach (DataColumn c in _dataTable.Columns)
                    {
                        if (!dataTable.Columns.Contains(c.ColumnName)) { _goodDataReader = false; }
                    }
                    if (_dataTable.Columns.Count != dataTable.Columns.Count) { _goodDataReader = false; }
                    if (_goodDataReader)
                    {
                        _openFiles.Add(FileNames[i]);
                        foreach (DataRow tableRow in _dataTable.Rows)
                        {
                            DataRow newTableRow = dataTable.NewRow();
                            foreach (DataColumn c in dataTable.Columns)
                            {
                                newTableRow[c.ColumnName] = tableRow[c.ColumnName];
                            }
                            dataTable.Rows.Add(newTableRow);
                        }
                    }
                    else
                    {
                        MessageBox.Show(string.Format(Mui.Localization.GetString("messageNotSameType"), FileNames[i]), Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                InitParameters(dataTable);
                bidBrowser.Init(CommandData, dataTable, (BidBrowserControler)controler);
                this.menuItemSave.Enabled = true;
                this.menuItemSaveView.Enabled = true;
                this.menuItemAdd.Enabled = true;
            }
        }

        /// <summary>
        /// Get units from CommandData.Application.ActiveUIDocument.Document, Document.ProjectUnit.FormatOptions
        /// </summary>
        private void GetUnitTypeNamesFromFormatOptions()
        {
            List<Autodesk.Revit.DB.UnitType> unitTypes = new List<Autodesk.Revit.DB.UnitType>(UnitTypeEnumerator.GetUnitTypeList());
            DataTable UnitTypes = new DataTable();
            UnitTypes.Columns.Add("Unit Type", typeof(string));
            UnitTypes.Columns.Add("Unit Type Name", typeof(string));
            UnitTypes.Columns.Add("Unit Type 1", typeof(string));
            foreach (Autodesk.Revit.DB.UnitType unitType in unitTypes)
            {
                try
                {
                    DataRow row = UnitTypes.NewRow();
                    Autodesk.Revit.DB.FormatOptions _formatOptions = CommandData.Application.ActiveUIDocument.Document.ProjectUnit.get_FormatOptions(unitType);
                    row["Unit Type"] = unitType.ToString();
                    row["Unit Type Name"] = _formatOptions.Name;
                    row["Unit Type 1"] = unitType.ToString();
                    UnitTypes.Rows.Add(row);
                }
                catch { }
            }
        }

        private void DeleteXmlDataConfigurationSelectionFiles()
        {
            if (System.IO.File.Exists(Utilities.ApplicationData.GetFilePath(_XmlSelectedParametersFile)))
            {
                try { System.IO.File.Delete(Utilities.ApplicationData.GetFilePath(_XmlSelectedParametersFile)); }
                catch { }
            }
            if (System.IO.File.Exists(Utilities.ApplicationData.GetFilePath(GlobalParametersDataReader.XML_ReadDataConfigureFilter_DataFile)))
            {
                try { System.IO.File.Delete(Utilities.ApplicationData.GetFilePath(GlobalParametersDataReader.XML_ReadDataConfigureFilter_DataFile)); }
                catch { }
            }
        }

        private void menuItemSave_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            saveFileDialog.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            saveFileDialog.FilterIndex = 1;

            if (!string.IsNullOrEmpty(Environment.GetFolderPath(Environment.SpecialFolder.Personal)))
            {
                saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            else
            {
                saveFileDialog.RestoreDirectory = true;
            }

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                try 
                {
                    fd.SaveToFile(dataTable, saveFileDialog.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void menuItemSaveView_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            saveFileDialog.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            saveFileDialog.FilterIndex = 1;

            if (!string.IsNullOrEmpty(Environment.GetFolderPath(Environment.SpecialFolder.Personal)))
            {
                saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            else
            {
                saveFileDialog.RestoreDirectory = true;
            }

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                DataTable savedTable = (DataTable)bidBrowser.DataGridView.DataSource;
                DataTable saveTable = new DataTable();
                foreach (DataColumn col in dataTable.Columns)
                {
                    saveTable.Columns.Add(col.ColumnName, col.DataType);
                }

                foreach (DataRow row in savedTable.Rows)
                {
                    DataRow newRow = saveTable.NewRow();
                    foreach (DataColumn col in savedTable.Columns)
                    {
                        newRow[col.ColumnName] = row[col.ColumnName];
                    }
                    saveTable.Rows.Add(newRow);
                }

                try
                {
                    fd.SaveToFile(saveTable, saveFileDialog.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void menuItemAdd_Click(object sender, EventArgs e)
        {
            bool _goodDataReader = true;
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = true;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                if (!string.IsNullOrEmpty(MustContainWord))
                {
                    for (int i = 0; i < openFileDialog.FileNames.Length; i++)
                    {
                        string[] query_Text = openFileDialog.FileNames[i].Split('.');
                        if (query_Text.Length > 2)
                        {
                            if (!query_Text[query_Text.Length - 2].ToLower().Contains(MustContainWord.ToLower()))
                            {
                                MessageBox.Show(string.Format(Mui.Localization.GetString("messageMustContainWord"), MustContainWord), Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                return;
                            }
                            else
                            {
                                if (query_Text.Length > 4 && query_Text[query_Text.Length - 3].ToLower().StartsWith("pg_"))
                                {
                                    object objectUnitTypeOrParameterGroup = UnitTypeEnumerator.GetParameterGroup(query_Text[query_Text.Length - 3].ToLower());
                                    if (objectUnitTypeOrParameterGroup != null)
                                    {
                                        this.PG_ParameterGroup = objectUnitTypeOrParameterGroup;
                                    }
                                }

                                if (query_Text.Length > 4 && query_Text[query_Text.Length - 4].ToLower().StartsWith("pn_"))
                                {
                                    string[] queryTextNumber = query_Text[query_Text.Length - 4].Split('_');
                                    if (queryTextNumber.Length == 2)
                                    {
                                        try
                                        {
                                            PN_NumberInt = Convert.ToInt16(queryTextNumber[1]);
                                            PN_NumberString = query_Text[query_Text.Length - 4];
                                        }
                                        catch (Exception )
                                        {
                                            MessageBox.Show(string.Format(Mui.Localization.GetString("messageFailedToConvertStringToInt"), queryTextNumber[1]), Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show(string.Format(Mui.Localization.GetString("messageMustContainWord"), MustContainWord), Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }
                    }
                }

                for (int i = 0; i < openFileDialog.FileNames.Length; i++)
                {
                    if (!_openFiles.Contains(openFileDialog.FileNames[i]))
                    {
                        fd = new DataReaderData(openFileDialog.FileNames[i]);
                        _goodDataReader = fd.goodFormat;
                        if (fd.goodFormat)
                        {
                            DataTable _dataTable = fd.ToDataTable(CommandData.Application.ActiveUIDocument.Document);
                            columnsToolTipsDictionary = fd.columnsToolTipsDictionary;
                            bool _sameDataReader = true;
                            //check if dataTable.Columns contains all columns of the added table
                            foreach (DataColumn c in _dataTable.Columns)
                            {
                                if (!dataTable.Columns.Contains(c.ColumnName)) { _sameDataReader = false; }
                            }
                            if (_dataTable.Columns.Count != dataTable.Columns.Count) { _sameDataReader = false; }
                            if (_sameDataReader)
                            {
                                _openFiles.Add(openFileDialog.FileNames[i]);
                                foreach (DataRow tableRow in _dataTable.Rows)
                                {
                                    DataRow newTableRow = dataTable.NewRow();
                                    foreach (DataColumn c in dataTable.Columns)
                                    {
                                        newTableRow[c.ColumnName] = tableRow[c.ColumnName];
                                    }
                                    dataTable.Rows.Add(newTableRow);
                                }
                                InitialDataTable = dataTable.Copy();
                            }
                            else
                            {
                                MessageBox.Show(string.Format(Mui.Localization.GetString("messageNotSameType"), openFileDialog.FileNames[i]), Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show(string.Format(Mui.Localization.GetString("messageAlreadyOpen"), openFileDialog.FileNames[i]), Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                if (_goodDataReader)
                    bidBrowser.Init(CommandData, dataTable, (BidBrowserControler)controler);
            }
        }

        private void GenericButton_Click(object sender, EventArgs e)
        {
            SelectElementsForm selectForm = new SelectElementsForm(allParameters, commonParameters, LoadSelectedParameters());
            selectForm.ShowDialog();
            if (selectForm.DialogResult == DialogResult.OK)
            {
                SaveSelectedParameters(selectForm.SelectedParameters);
                selectedParameters = new List<string>(selectForm.SelectedParameters.Select(x => x.Name));

                DataGridView_DataSourceChanged(bidBrowser.DataGridView, e);
            }
        }

        private void bidBrowser_AfterConfigure(object sender, EventArgs e)
        {
            if (_currentDataGridRows != null && _currentDataGridRows.Count > 0)
                bidBrowser.FilterRows(x => _currentDataGridRows.Contains((string)((DataRow)x)[DataReaderGlobalParameters.columnName_Guid]));
        }

        private void bidBrowser_BeforeConfigure(object sender, EventArgs e)
        {
            if (this._currentDataGridRows == null) 
            { 
                _currentDataGridRows = new HashSet<string>(); 
            }
            if (this._currentDataGridRows != null) 
            { 
                _currentDataGridRows.Clear(); 
            }
            foreach (DataGridViewRow row in bidBrowser.dataGridView.Rows)
            {
                if (bidBrowser.dataGridView.Columns.Contains(DataReader.DataReaderGlobalParameters.columnName_Guid))
                {
                    _currentDataGridRows.Add((string)row.Cells[DataReader.DataReaderGlobalParameters.columnName_Guid].Value);
                }
            }
        }

        private void DataGridView_DataSourceChanged(object sender, EventArgs e)
        {
            DataGridView dataGridView = (DataGridView)sender;
            foreach (DataGridViewColumn col in dataGridView.Columns)
            {
                if (columnsToolTipsDictionary != null && columnsToolTipsDictionary.Count > 0 && columnsToolTipsDictionary.ContainsKey(col.Name))
                {
                    col.ToolTipText = columnsToolTipsDictionary[col.Name];
                }
                if (col.Name.ToLower().Equals(DataReaderGlobalParameters.columnName_Guid.ToLower()))
                {
                    col.Visible = false;
                }
                else
                {
                    col.Visible = selectedParameters.Contains(col.Name) || bidBrowser.GroupFields.Contains(col.Name);
                }
            }
            labelNumberOfElements.Text = Mui.Localization.GetString("labelNumberOfElements") + dataGridView.Rows.Count;
        }

        private void SetColors()
        {
            foreach (DataGridViewColumn col in bidBrowser.DataGridView.Columns)
            {
                if (col.Name.Contains(DataReaderGlobalParameters.header_ID) && !bidBrowser.GroupFields.Contains(col.Name))
                {
                    bidBrowser.DataGridView.Columns[col.Name].DefaultCellStyle.BackColor = System.Drawing.Color.LightPink;
                    bidBrowser.DataGridView.Columns[col.Name].ReadOnly = true;
                }
            }
        }

        private void InitParameters(DataTable dataTable)
        {
            allParameters = new Dictionary<string, ParameterInfo>();
            _defaultParameters = new List<ParameterInfo>();
            foreach (DataColumn col in dataTable.Columns)
            {
                if (!col.ColumnName.ToLower().Equals(DataReaderGlobalParameters.columnName_Guid))
                {
                    _defaultParameters.Add(new ParameterInfo(col.ColumnName, false, "BID Grouping", string.Empty));
                    allParameters.Add(col.ColumnName, new ParameterInfo(col.ColumnName, false, "BID Grouping", string.Empty));
                }
            }
            SaveSelectedParameters(_defaultParameters);
            List<ParameterInfo> selectedParametersInfo = LoadSelectedParameters();
            if (selectedParametersInfo != null)
            {
                selectedParameters = new List<string>(selectedParametersInfo.Select(x => x.Name));
            }

            commonParameters = new Dictionary<string, ParameterInfo>();
            bidBrowser.GenericButton.Visible = true;
        }

        private List<ParameterInfo> LoadSelectedParameters()
        {
            try
            {
                if (System.IO.File.Exists(Utilities.ApplicationData.GetFilePath(_XmlSelectedParametersFile)))
                {
                    return (List<ParameterInfo>)Utilities.ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), _XmlSelectedParametersFile);
                }
                else
                {
                    if (_defaultParameters != null && _defaultParameters.Count > 0)
                    {
                        SaveSelectedParameters(_defaultParameters);
                        List<ParameterInfo> _parameterInfos = (List<ParameterInfo>)Utilities.ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), _XmlSelectedParametersFile);
                        selectedParameters = new List<string>(_parameterInfos.Select(x => x.Name));
                        return _parameterInfos;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch { return null; }
        }

        private void SaveSelectedParameters(List<ParameterInfo> selectedParameters)
        {
            try
            {
                Utilities.ApplicationData.SerializeXml(selectedParameters, _XmlSelectedParametersFile);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void bidBrowser_Load(object sender, EventArgs e)
        {
            if (DisableButtons)
            {
                if (bidBrowser.buttonConfigureGrouping != null) { try { bidBrowser.buttonConfigureGrouping.Dispose(); } catch { } }
                if (bidBrowser.buttonDrawTable != null) { try { bidBrowser.buttonDrawTable.Dispose(); } catch { } }
                if (bidBrowser.buttonExport2Excel != null) { try { bidBrowser.buttonExport2Excel.Dispose(); } catch { } }
                if (bidBrowser.GenericButton != null) { try { bidBrowser.GenericButton.Dispose(); } catch { } }
            }
            //if openFile atribute isn't activated and dataTable don't have any data, then open initial file.
            if (_openFiles == null || (_openFiles != null && _openFiles.Count == 0))
            {
                InitializeDataTableForInitialFile();
            }
        }

        public void InitializeDataTableForInitialFile()
        {
            if (openInitialFile && !string.IsNullOrEmpty(InitialFilePath) && System.IO.File.Exists(InitialFilePath))
            {
                List<string> filesToOpen = new List<string>();
                filesToOpen.Add(InitialFilePath);
                FillData(filesToOpen);
            }
            else
            {
                openInitialFile = false;
            }
        }

        private void menuItemSaveOpendFile_Click(object sender, EventArgs e)
        {
            try
            {
                HashSet<string> rows = new HashSet<string>();
                foreach (DataRow row in dataTable.Rows)
                {
                    string concatenateDataRowString = string.Empty;
                    foreach (DataColumn col in dataTable.Columns)
                    {
                        if (!col.ColumnName.ToLower().Equals("guid")) concatenateDataRowString = concatenateDataRowString + row[col];
                    }
                    if (!rows.Contains(concatenateDataRowString))
                    {
                        rows.Add(concatenateDataRowString);
                    }
                    else
                    {
                        MessageBox.Show(Mui.Localization.GetString("messageDublicatedRow"), Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                }
                fd.SaveToFile(dataTable, _openFiles[0]);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void menuItemFile_DropDownOpening(object sender, EventArgs e)
        {
            try
            {
                if (_openFiles == null || (_openFiles != null && _openFiles.Count > 1))
                {
                    menuItemSaveOpendFile.Enabled = false;
                }
            }
            catch { }
        }

        List<DataGridViewCell> cells;
        int minRowIndex;
        int minColumnIndex;

        private void menuItemCopy_Click(object sender, EventArgs e)
        {
            cells = new List<DataGridViewCell>();

            minRowIndex = Int32.MaxValue;
            minColumnIndex = Int32.MaxValue;

            foreach (DataGridViewCell cell in bidBrowser.DataGridView.SelectedCells)
            {
                if (cell.ColumnIndex < minColumnIndex)
                {
                    minColumnIndex = cell.ColumnIndex;
                }

                if (cell.RowIndex < minRowIndex)
                {
                    minRowIndex = cell.RowIndex;
                }

                cells.Add(cell);
            }
        }

        private void menuItemPaste_Click(object sender, EventArgs e)
        {
            if (bidBrowser.DataGridView.SelectedCells.Count == 1 && cells != null)
            {
                DataGridViewCell activeCell = bidBrowser.DataGridView.SelectedCells[0];
                foreach (DataGridViewCell cell in cells)
                {
                    int curColIndex = activeCell.ColumnIndex + cell.ColumnIndex - minColumnIndex;
                    int curRowIndex = activeCell.RowIndex + cell.RowIndex - minRowIndex;
                    if (curColIndex >= 0 &&
                        curColIndex < bidBrowser.DataGridView.ColumnCount &&
                        curRowIndex < bidBrowser.DataGridView.RowCount &&
                        curRowIndex >= 0)
                    {
                        DataGridViewCell cellToUpdate = bidBrowser.DataGridView.Rows[curRowIndex].Cells[curColIndex];
                        if (!cellToUpdate.ReadOnly)
                        {
                            cellToUpdate.Value = cell.Value;
                        }
                    }
                }
            }
        }
    }
}
