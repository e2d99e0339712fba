/*
 * Loads a tabular file into the embedded data reader control and turns its columns into Revit
 * parameters on a set of elements. When the grid's data source changes, SetColors works out a
 * category from the file name, asks SharedParameters which column parameters do not yet exist,
 * greys their headers and keeps their definitions in forCreationParamDefs. The create button then
 * makes those parameters and copies the selected row's cell values into matching parameters,
 * either on project information or on each element in _elementsList. _builtInCategory,
 * _dataReaderParameterInfo and forCreationParamDefs are filled by SetColors and read by the click
 * handler, so a file must be loaded first. Static fields carry the window bounds from one instance
 * to the next.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Ac.Mui;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Architecture;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

using Application = Autodesk.Revit.ApplicationServices.Application;
using ElementSet = Autodesk.Revit.DB.ElementSet;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader
{
    public partial class GeneralParameterCreatorForm : Form, F1Help
    {
        /// <summary>
        /// Kept so the create step can reach the active document again and start the tooltip
        /// manager.
        /// </summary>
        private ExternalCommandData _commandData;
        private Document _document;
        /// <summary>
        /// Per-column metadata copied from the reader control each time a new data source arrives;
        /// its parameter type and unit fields drive both definition building and value conversion.
        /// </summary>
        private Dictionary<string, DataReaderParameterInfo> _dataReaderParameterInfo;
        /// <summary>
        /// Definitions built for every column that lacks a matching parameter on the first element,
        /// keyed by column name.
        /// </summary>
        private Dictionary<string, SharedParameters.Definition> paramDefs;
        /// <summary>
        /// Subset of paramDefs whose parameters SharedParameters reported as not yet created;
        /// rebuilt by each SetColors pass and consumed by the create button.
        /// </summary>
        private Dictionary<string, SharedParameters.Definition> forCreationParamDefs;
        private Room r;
        /// <summary>
        /// Path of the first opened file; its dot-separated segments select the category.
        /// </summary>
        private string _fileName = string.Empty;
        /// <summary>
        /// Category derived from the file name in SetColors; the create step checks elements
        /// against it and treats project information as a special case.
        /// </summary>
        private BuiltInCategory _builtInCategory;

        /// <summary>
        /// The grid row whose values were written by the last create run.
        /// </summary>
        public DataGridViewRow selectedRow;
        /// <summary>
        /// Target elements, taken from the current selection or passed in by a constructor; stays
        /// null when nothing is selected and no list is given.
        /// </summary>
        public List<Element> _elementsList;
        /// <summary>
        /// True by default, so unless a constructor passes false the browser's extra buttons are
        /// removed on load.
        /// </summary>
        public bool DisableButtons = true;
        public bool DisableOpenMenuItems;

        private string _formName;
        private string _initialDirectory = string.Empty;
        private string _initialFile = string.Empty;
        public bool CreateProjectParametersRun;
        public bool CreateParametersToolTips;
        /// <summary>
        /// When set, loading the form runs the create step with no dialogs and closes at once.
        /// </summary>
        public bool AutoRun;
        public bool InsertOnlyYellowFieldsToConfigure { get; set; }

        /// <summary>
        /// Shared-parameter group used for the check and for creation; when empty, defaults apply.
        /// </summary>
        public string SharedParametersGroupName { get; set; }

        /// <summary>
        /// Static, so bounds saved by one closing instance are reused by the next one opened;
        /// locationX of 0 counts as nothing saved.
        /// </summary>
        private static int locationX, locationY, height, width;
        public GeneralParameterCreatorForm()
        {
            try
            {
                InitializeComponent();
                // Localization and the help hook are skipped in the designer.
                if (!DesignMode)
                {
                    Localization.SetControlsText(this);
                    HelpRequested += OpenHelp;
                }
            }
            catch (Exception ex)
            { MessageBox.Show(ex.ToString()); }
        }

        public GeneralParameterCreatorForm(ExternalCommandData commandData)
            : this()
        {
            // Every other constructor except the parameterless one chains through here, so the
            // document and command data are always set before any form name or element list is
            // applied.
            _commandData = commandData;
            _document = commandData.Application.ActiveUIDocument.Document;
            dataReader.CommandData = commandData;
            // Passes a required word to the reader control, which it uses when accepting files.
            dataReader.MustContainWord = RoomSpaceGlobalParameters.wordOST;

            // Collects the elements selected in the active document; null entries are skipped and
            // the list is created only once something is found.
            UIDocument uidoc = new UIDocument(commandData.Application.ActiveUIDocument.Document);
            Selection sel = uidoc.Selection;
            foreach (Element ele in sel.Elements)
            {
                if (ele != null)
                {
                    if (_elementsList == null)
                        _elementsList = new List<Element>();
                    if (_elementsList != null)
                        _elementsList.Add(ele);
                }
            }
            // Called again after the control has been given its command data, so its texts are set
            // in that state too.
            Localization.SetControlsText(this);
        }

        public GeneralParameterCreatorForm(ExternalCommandData commandData, string FormName)
            : this(commandData)
        {
            Text = FormName;
            _formName = FormName;
            // Forms built with a name show the create-or-update caption instead of the designer
            // text.
            buttonCreateProjectParameters.Text = Localization.GetString("buttonCreateUpdateProjectParameters");
            // Hooking DataSourceChanged here means only named forms react to a loaded file;
            // without it SetColors never runs and nothing is prepared for creation.
            dataReader.bidBrowser.DataGridView.DataSourceChanged += bidBrowser_DataSourceChanged;
        }

        /// <summary>
        /// Chains through the bool overload, so both the form and the reader get the yellow-fields
        /// flag before opacity is applied.
        /// </summary>
        public GeneralParameterCreatorForm(ExternalCommandData commandData, string FormName, bool InsertOnlyYellowFieldsToConfigure, double opacity)
            : this(commandData, FormName, InsertOnlyYellowFieldsToConfigure)
        {
            Opacity = opacity;
        }

        public GeneralParameterCreatorForm(ExternalCommandData commandData, string FormName, bool InsertOnlyYellowFieldsToConfigure)
            : this(commandData, FormName)
        {
            this.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
            dataReader.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
        }

        /// <summary>
        /// Gives the reader a starting folder and file for its open dialog.
        /// </summary>
        public GeneralParameterCreatorForm(ExternalCommandData commandData, string FormName, string initialDirectory, string initialFile)
            : this(commandData, FormName)
        {
            _initialDirectory = initialDirectory;
            _initialFile = initialFile;
            dataReader.InitialDirectoryPath = initialDirectory;
            dataReader.InitialFilePath = initialFile;
        }

        public GeneralParameterCreatorForm(ExternalCommandData commandData, string FormName, string initialDirectory, string initialFile, bool disableButtons)
            : this(commandData, FormName, initialDirectory, initialFile)
        {

            DisableButtons = disableButtons;
        }

        public GeneralParameterCreatorForm(ExternalCommandData commandData, string FormName, string initialDirectory, string initialFile, bool disableButtons, bool InsertOnlyYellowFieldsToConfigure)
            : this(commandData, FormName, initialDirectory, initialFile, disableButtons)
        {
            this.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
            dataReader.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
        }

        /// <summary>
        /// An explicit element list replaces whatever the selection supplied in the base
        /// constructor.
        /// </summary>
        public GeneralParameterCreatorForm(ExternalCommandData commandData, string FormName, List<Element> elements)
            : this(commandData, FormName)
        {
            _elementsList = elements;
        }

        public GeneralParameterCreatorForm(ExternalCommandData commandData, string FormName, List<Element> elements, bool InsertOnlyYellowFieldsToConfigure)
            : this(commandData, FormName, elements)
        {
            this.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
            dataReader.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
        }

        /// <summary>
        /// Element list plus a starting folder and file for the reader.
        /// </summary>
        public GeneralParameterCreatorForm(ExternalCommandData commandData, string FormName, List<Element> elements, string initialDirectory, string initialFile)
            : this(commandData, FormName, elements)
        {
            _initialDirectory = initialDirectory;
            _initialFile = initialFile;
            dataReader.InitialDirectoryPath = initialDirectory;
            dataReader.InitialFilePath = initialFile;
        }

        public GeneralParameterCreatorForm(ExternalCommandData commandData, string FormName, List<Element> elements, string initialDirectory, string initialFile, bool disableButtons, bool InsertOnlyYellowFieldsToConfigure, bool disableOpenMenuItems = false)
            : this(commandData, FormName, elements, initialDirectory, initialFile)
        {
            DisableButtons = disableButtons;
            this.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
            DisableOpenMenuItems = disableOpenMenuItems;
        }

        /// <summary>
        /// Runs when the grid gets a new data source; an empty grid is ignored so no category
        /// lookup or parameter check happens before columns exist.
        /// </summary>
        private void bidBrowser_DataSourceChanged(object sender, EventArgs e)
        {
            if (dataReader.bidBrowser.dataGridView.Columns.Count > 0)
            {
                _dataReaderParameterInfo = dataReader.DataReaderParameterInfo;
                SetColors();
            }
        }

        /// <summary>
        /// Colours the grid and works out which column parameters are still missing. The category
        /// comes from the second-to-last dot segment of the file name: for "C:\data\Walls.X.csv"
        /// the split gives "C:\data\Walls", "X", "csv", and "X" is looked up. A name with no dot,
        /// an unknown segment or a category absent from the document ends with a message, and the
        /// last two also disable the create button. It is also called after creation, so the grey
        /// headers and forCreationParamDefs reflect the new state.
        /// </summary>
        private void SetColors()
        {
            buttonCreateProjectParameters.Enabled = true;
            buttonCreateProjectParameters.Enabled = true;
            // Only the first opened file decides the category, even when several are open.
            if (dataReader != null && dataReader._openFiles != null && dataReader._openFiles.Count > 0)
                _fileName = dataReader._openFiles[0];
            // The title is updated before any message can appear, so it names the file even when
            // the name is rejected.
            SetFormNameWithOpendFileName();
            if (_fileName != null)
            {
                string[] fileNameSplited = _fileName.Split('.');
                if (fileNameSplited.Length > 1)
                {
                    object ret = UnitTypeEnumerator.GetCategoryId(fileNameSplited[fileNameSplited.Length - 2]);
                    if (ret != null)
                    {
                        _builtInCategory = (BuiltInCategory)(int)ret;
                        Categories cats = _document.Settings.Categories;
                        Autodesk.Revit.DB.Category cat = cats.get_Item(_builtInCategory);
                        if (cat != null)
                        {
                            // Each header is first reset to the default colour so greys from an
                            // earlier pass are cleared; ID columns outside the grouping get pink,
                            // read-only cells.
                            foreach (DataGridViewColumn c in dataReader.bidBrowser.DataGridView.Columns)
                            {
                                //clear all columns ID colors
                                c.HeaderCell.Style.BackColor = Control.DefaultBackColor;
                                if (c.Name.Contains(DataReaderGlobalParameters.header_ID) && !dataReader.bidBrowser.GroupFields.Contains(c.Name))
                                {
                                    dataReader.bidBrowser.DataGridView.Columns[c.Name].DefaultCellStyle.BackColor = Color.LightPink;
                                    dataReader.bidBrowser.DataGridView.Columns[c.Name].ReadOnly = true;
                                }

                            }
                            // Without column metadata no definitions can be built, so the
                            // shared-parameter check is skipped and forCreationParamDefs keeps its
                            // previous contents.
                            if (_dataReaderParameterInfo != null && _dataReaderParameterInfo.Count > 0)
                            {
                                List<string> paramNameList = new List<string>();
                                foreach (DataColumn c in dataReader.bidBrowser.DataTable.Columns)
                                {
                                    paramNameList.Add(c.ColumnName);
                                }

                                // Gathers column names that already exist as parameters on the
                                // first element, including its family type's parameters for a
                                // family instance; only that element is inspected, and any
                                // exception while reading leaves the list as far as it got.
                                List<string> foundElementParamNames = new List<string>();
                                if (_elementsList != null && _elementsList.Count > 0)
                                {
                                    try
                                    {
                                        if (_elementsList[0] != null && _elementsList[0].Parameters != null && _elementsList[0].Parameters.Size > 0)
                                        {
                                            ParameterSet pSet = _elementsList[0].Parameters;
                                            foreach (Parameter p in pSet)
                                                if (p != null && paramNameList.Contains(p.Definition.Name))
                                                    foundElementParamNames.Add(p.Definition.Name);

                                            if (_elementsList[0] is FamilyInstance && ((FamilyInstance)_elementsList[0]).Symbol != null)
                                            {
                                                ParameterSet pSetType = ((FamilyInstance)_elementsList[0]).Symbol.Parameters;
                                                foreach (Parameter p in pSetType)
                                                    if (p != null && paramNameList.Contains(p.Definition.Name))
                                                        foundElementParamNames.Add(p.Definition.Name);
                                            }
                                        }
                                    }
                                    catch { }
                                }


                                foreach (DataColumn c in dataReader.bidBrowser.DataTable.Columns)
                                {
                                    paramNameList.Add(c.ColumnName);
                                }
                                paramDefs = new Dictionary<string, SharedParameters.Definition>();

                                // All definitions are bound to the single category derived from
                                // the file name.
                                CategorySet myCategories = new CategorySet();

                                //get the Category that we need
                                Autodesk.Revit.DB.Category myCategory = cats.get_Item(_builtInCategory);

                                //insert the Category into CategorySet that we will use it then.
                                myCategories.Insert(myCategory);
                                // A column gets a definition only if it is not already on the
                                // first element and its metadata carries a parameter type; a
                                // failing definition is reported and skipped, so the remaining
                                // columns still get theirs.
                                foreach (string colName in paramNameList)
                                {
                                    if (_elementsList == null || foundElementParamNames == null || foundElementParamNames.Count <= 0 || !foundElementParamNames.Contains(colName))
                                    {
                                        if (_dataReaderParameterInfo.ContainsKey(colName) && _dataReaderParameterInfo[colName].parameterType != null)
                                        {
                                            try
                                            {
                                                // The reader's chosen parameter group is used when
                                                // set, otherwise the invalid group is passed.
                                                if (dataReader.PG_ParameterGroup != null)
                                                    paramDefs[colName] = new SharedParameters.Definition(colName, (ParameterType)_dataReaderParameterInfo[colName].parameterType, myCategories, (BuiltInParameterGroup)dataReader.PG_ParameterGroup, true, false);
                                                else
                                                    paramDefs[colName] = new SharedParameters.Definition(colName, (ParameterType)_dataReaderParameterInfo[colName].parameterType, myCategories, BuiltInParameterGroup.INVALID, true, false);
                                            }
                                            catch (Exception ex)
                                            {
                                                MessageBox.Show(ex.Message, Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                            }
                                        }
                                    }
                                }
                                // Without a configured group name the definitions are checked
                                // under "General Parameters".
                                if (string.IsNullOrEmpty(SharedParametersGroupName))
                                    SharedParameters.CheckSharedParameters(_document, RoomSpaceGlobalParameters.tools4RevitSharedFile, "General Parameters", paramDefs, false, true);
                                else
                                    SharedParameters.CheckSharedParameters(_document, RoomSpaceGlobalParameters.tools4RevitSharedFile, SharedParametersGroupName, paramDefs, false, true);

                                // These lists are read from SharedParameters static state right
                                // after the check, so they describe the call just made.
                                List<string> existingParametersList = SharedParameters.ExistingParametersList;
                                List<string> notCreatedParametersList = SharedParameters.NotCreatedParameters;
                                forCreationParamDefs = new Dictionary<string, SharedParameters.Definition>();
                                // Only names present as grid columns and outside the grouping are
                                // greyed and queued for creation.
                                foreach (string name in notCreatedParametersList)
                                {
                                    if (dataReader.bidBrowser.dataGridView.Columns.Contains(name) && !dataReader.bidBrowser.GroupFields.Contains(name))
                                    {
                                        dataReader.bidBrowser.dataGridView.Columns[name].HeaderCell.Style.BackColor = Color.DarkGray;
                                        forCreationParamDefs.Add(name, paramDefs[name]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show(string.Format(Localization.GetString("messageCategoryFromFileNotFound"), _builtInCategory.ToString()), Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                            buttonCreateProjectParameters.Enabled = false;
                        }
                    }
                    else
                    {
                        MessageBox.Show(Localization.GetString("messageBuiltInCategoryWasNotFound"), Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        buttonCreateProjectParameters.Enabled = false;
                    }
                }
                else
                    MessageBox.Show(Localization.GetString("messageFileNameFormating"), Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Title is the form name, plus either a note about several opened files or the part of the
        /// path after the last backslash; for "C:\data\Walls.X.csv" it ends in " - Walls.X.csv".
        /// </summary>
        private void SetFormNameWithOpendFileName()
        {
            Text = _formName;
            if (!string.IsNullOrEmpty(_fileName))
            {
                if (dataReader._openFiles.Count > 1)
                    Text = Text + " - " + Localization.GetString("messageOpenedVariousFiles");
                else
                {
                    string[] fileNameSplited = _fileName.Split('\\');
                    Text = Text + " - " + fileNameSplited[fileNameSplited.Length - 1];
                }
            }
            else
                Text = _formName;
        }

        /// <summary>
        /// Setting DialogResult on a modal form closes it with OK.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Creates the missing parameters, then writes the selected row into parameters of project
        /// information or of every target element. In AutoRun mode every message is suppressed, so
        /// failures only show as the form not returning OK.
        /// </summary>
        private void buttonCreateProjectParameters_Click(object sender, EventArgs e)
        {
            bool showMessages = !AutoRun;

            // Titles of linked documents, used below to skip elements that live in a link.
            List<LinkedDocumentInformation> linkedDocumentsInformations = DocumentManager.GetLinkedDocumentsInformation(_document);

            // Unless the target is project information, every element must belong to the file's
            // category; the first mismatch stops the whole run before anything is created or
            // written.
            if (_elementsList != null && _elementsList.Count > 0 &&
              _builtInCategory != BuiltInCategory.OST_ProjectInformation)
            {
                foreach (Element el in _elementsList)
                {
                    if (el != null && el.Category != null && el.Category.Id.IntegerValue != (int)_builtInCategory)
                    {
                        if (showMessages)
                            MessageBox.Show(string.Format(Localization.GetString("messageWrogFileCategory"), el.Category.Name), ConfigAppDomain.GetComponentName(),
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                }
            }
            // Picks the source row: exactly one selected row, or, when the grid holds a single
            // row, the row of the first selected cell; anything else aborts.
            selectedRow = null;
            if (dataReader.bidBrowser.dataGridView.SelectedRows.Count == 1)
                selectedRow = dataReader.bidBrowser.dataGridView.SelectedRows[0];
            else if (dataReader.bidBrowser.dataGridView.Rows.Count == 1 && dataReader.bidBrowser.dataGridView.SelectedCells.Count > 0)
                selectedRow = dataReader.bidBrowser.dataGridView.SelectedCells[0].OwningRow;

            if (selectedRow == null)
            {
                if (showMessages)
                    MessageBox.Show(Localization.GetString("messagePleaseSelectOnlyOneRow"), ConfigAppDomain.GetComponentName(),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            bool succesfully = true;
            try
            {
                // Creation uses the project shared-parameter file and, when no group name is set,
                // the project group; SetColors then re-runs the check so headers and
                // forCreationParamDefs match the new parameters.
                if (forCreationParamDefs != null && forCreationParamDefs.Count > 0)
                {

                    if (string.IsNullOrEmpty(SharedParametersGroupName))
                        RoomSpaceGlobalParameters.CreateSharedParametersFromColumns(_document, _builtInCategory, RoomSpaceGlobalParameters.ProjectSharedParametersFile, RoomSpaceGlobalParameters.ProjectSharedParametersGroupName, forCreationParamDefs, showMessages);
                    else
                        RoomSpaceGlobalParameters.CreateSharedParametersFromColumns(_document, _builtInCategory, RoomSpaceGlobalParameters.ProjectSharedParametersFile, SharedParametersGroupName, forCreationParamDefs, showMessages);
                    SetColors();
                }

                // The tooltip manager exists only when tooltips are requested; it is updated per
                // column and saved once after the loop.
                ParameterDataManager pdMng = null;
                if (CreateParametersToolTips)
                    pdMng = ParameterDataManager.Init(_commandData);

                foreach (DataGridViewColumn c in dataReader.bidBrowser.dataGridView.Columns)
                {
                    // The Guid column (compared case-insensitively), grouping fields and hidden
                    // columns are never written.
                    if (!c.Name.ToLower().Equals(DataReaderGlobalParameters.columnName_Guid.ToLower()) &&
                      !dataReader.bidBrowser.GroupFields.Contains(c.Name) && c.Visible)
                    {

                        if (pdMng != null)
                            pdMng.UpdateParameterToolTip(c, _builtInCategory);

                        if (_commandData != null)
                        {
                            // For project information the value goes to the document's project
                            // information parameter of the same name, and continue skips the
                            // element loop for that column; a missing parameter is silently passed
                            // over.
                            if (_builtInCategory == BuiltInCategory.OST_ProjectInformation)
                            {
                                Parameter param = null;
                                try
                                {
                                    param = _commandData.Application.ActiveUIDocument.Document.ProjectInformation.get_Parameter(c.Name);
                                }
                                catch { param = null; }
                                if (param != null)
                                {
                                    try
                                    {
                                        SetParameterFromDataGridView(param, c.Name, selectedRow.Cells[c.Name].Value);
                                    }
                                    catch (Exception ex)
                                    {
                                        if (showMessages)
                                            MessageBox.Show(ex.Message + "\n" + c.Name, Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                }
                                continue;
                            }

                            if (_elementsList != null && _elementsList.Count > 0)
                            {
                                // Each column is written to every element in turn; a failure on
                                // one element is reported and the loop goes on with the next.
                                foreach (Element el in _elementsList)
                                {
                                    if (el != null)
                                    {
                                        bool isLinkedDocumentElement = false;

                                        if (linkedDocumentsInformations != null && linkedDocumentsInformations.Count > 0)
                                        {
                                            // An element whose document title matches a linked
                                            // document title, ignoring case, is skipped so only
                                            // host-document elements are changed.
                                            for (int i = 0; i < linkedDocumentsInformations.Count; i++)
                                            {
                                                if (linkedDocumentsInformations[i].documentTitle.ToLower().Equals(el.Document.Title.ToLower()))
                                                {
                                                    isLinkedDocumentElement = true;
                                                    break;
                                                }
                                            }
                                        }
                                        if (!isLinkedDocumentElement)

                                        {
                                            // The primary key column identifies rows and is not
                                            // written back as a parameter.
                                            if (RoomSpaceGlobalParameters.primaryKeyColumnName != c.Name)
                                            {
                                                Parameter param = el.get_Parameter(c.Name);
                                                if (param != null)
                                                {
                                                    try
                                                    {
                                                        SetParameterFromDataGridView(param, c.Name, selectedRow.Cells[c.Name].Value);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        if (showMessages)
                                                            MessageBox.Show(ex.Message + "\n" + c.Name, Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
                if (pdMng != null)
                    pdMng.Serialize();

                // Reached only if no exception escaped the column loop; errors caught per
                // parameter still count as success.
                CreateProjectParametersRun = true;
            }
            catch (Exception ex)
            {
                succesfully = false;
                if (showMessages)
                    MessageBox.Show(ex.ToString(), Localization.GetString("messageBoxCaptionMessage"),
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // OK is set only on success, so an exception leaves a modal form open.
            if (succesfully)
            {
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Writes one cell value into a parameter according to its storage type. Read-only
        /// parameters and any storage type other than double, string or integer are left alone, as
        /// is any value whose column data type does not match the storage type. A DBNull cell fails
        /// the cast and throws, which the caller catches and reports per column.
        /// </summary>
        private void SetParameterFromDataGridView(Parameter param, string p, object value)
        {

            if (!param.IsReadOnly && param.StorageType == StorageType.Double)
            {
                // Doubles are converted from display units to internal units when the column has a
                // display unit type: first via the unit type and the document's unit settings,
                // falling back to the display unit type alone. If both conversions throw, the raw
                // cell value is written unchanged.
                if (dataReader.bidBrowser.DataTable.Columns[p].DataType.Equals(typeof(double)))
                {
                    if (_dataReaderParameterInfo.ContainsKey(p) &&
                      _dataReaderParameterInfo.ContainsKey(p) && _dataReaderParameterInfo[p].displayUnitType != null)
                    {
                        try
                        {
                            double RevitToInternal = 1;
                            try
                            {
                                RevitToInternal = MyUnit.CovertToAPI((double)value, _document, (UnitType)_dataReaderParameterInfo[p].unitType);
                            }
                            catch
                            {
                                RevitToInternal = MyUnit.CovertToAPI((double)value, (DisplayUnitType)_dataReaderParameterInfo[p].displayUnitType);
                            }
                            value = RevitToInternal;
                        }
                        catch
                        {
                        }
                    }
                    param.Set((double)value);
                }
                return;
            }
            if (!param.IsReadOnly && param.StorageType == StorageType.String)
            {
                if (dataReader.bidBrowser.DataTable.Columns[p].DataType.Equals(typeof(string)))
                    param.Set((string)value);
                return;
            }
            if (!param.IsReadOnly && param.StorageType == StorageType.Integer)
            {
                // Integer parameters accept int columns directly; bool columns map to 1 for true
                // and 0 for false.
                if (dataReader.bidBrowser.DataTable.Columns[p].DataType.Equals(typeof(int)))
                    param.Set((int)value);
                else if (dataReader.bidBrowser.DataTable.Columns[p].DataType.Equals(typeof(bool)))
                {
                    if ((bool)value)
                        param.Set(1);
                    else
                        param.Set(0);
                }
                return;
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;

        }

        /// <summary>
        /// In AutoRun mode the create step runs immediately and the form closes, so positioning and
        /// button setup are skipped.
        /// </summary>
        private void DataReaderForm_Load(object sender, EventArgs e)
        {
            if (AutoRun)
            {
                buttonCreateProjectParameters_Click(null, null);
                Close();
                return;
            }
            SetPosition();
            // The OK button is always hidden; the dialog ends through Create or Cancel.
            buttonOK.Visible = false;
            if (DisableButtons)
                DisableButtonsForForm();
        }

        /// <summary>
        /// Disposes the browser's drawing, Excel export, generic and grouping buttons rather than
        /// hiding them, so they cannot be shown again on this instance; the reader's open and save
        /// menu items are hidden only when DisableOpenMenuItems is set.
        /// </summary>
        private void DisableButtonsForForm()
        {
            if (dataReader.bidBrowser.buttonDrawTable != null)
                dataReader.bidBrowser.buttonDrawTable.Dispose();
            if (dataReader.bidBrowser.buttonExport2Excel != null)
                dataReader.bidBrowser.buttonExport2Excel.Dispose();
            if (dataReader.bidBrowser.btGeneric != null)
                dataReader.bidBrowser.btGeneric.Dispose();
            if (dataReader.bidBrowser.ConfigureGroupingButton != null)
                dataReader.bidBrowser.ConfigureGroupingButton.Dispose();
            if (DisableOpenMenuItems)
            {
                dataReader.menuItemOpenTemplateDirectory.Visible = false;
                dataReader.menuItemSave.Visible = false;
                dataReader.menuItemSaveView.Visible = false;
                dataReader.menuItemAdd.Visible = false;
            }
        }

        /// <summary>
        /// Saves the window bounds into the static fields for the next instance.
        /// </summary>
        private void DataReaderForm_FormClosing(object sender, FormClosingEventArgs e)
        {

            locationX = this.Location.X;
            locationY = this.Location.Y;
            height = this.Height;
            width = this.Width;

        }

        /// <summary>
        /// Restores saved bounds; a saved X of 0 cannot be told apart from nothing saved, so the
        /// form then opens at (100, 100) with its designer size.
        /// </summary>
        private void SetPosition()
        {
            if (locationX != 0)
            {
                this.Location = new Point(locationX, locationY);
                this.Size = new Size(width, height);
            }
            else
            {
                this.Location = new Point(100, 100);
            }
        }

        /// <summary>
        /// F1 help handler, attached in the base constructor outside the designer.
        /// </summary>
        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }

    }
}
