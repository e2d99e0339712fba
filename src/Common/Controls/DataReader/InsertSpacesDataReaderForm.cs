/*
 * Shows a table of parameter values and creates Revit MEP spaces from its rows in three ways: at a
 * point the caller passes in, for rooms whose HVAC-ID parameter matches a row, or for selected
 * rooms without that id, all filled from one chosen row. When the grid's data source changes,
 * SetColors probes a temporary space to find columns that are not yet space parameters, and every
 * insert path creates those first. Each placement takes the room's level, limits and offsets,
 * skips spots that already hold a space, writes the row values and copies room data. New spaces
 * are cached by HVAC id, and that cache drives the row tint. The form never starts a Revit
 * transaction of its own.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader
{
    /// <summary>
    /// A Windows Forms dialog that also implements F1Help. The constructor routes the form's
    /// HelpRequested event, which F1 raises, to OpenHelp. Model work is spread over the click
    /// handlers and the public insert methods that a caller drives.
    /// </summary>
    public class InsertSpacesDataReaderForm : System.Windows.Forms.Form, F1Help
    {
        /// <summary>
        /// Context menu entry that the parameterless constructor adds to the browser grid. Clicking
        /// it passes the whole data reader to CommonFunctions.DuplicateWithoutHvacId. It is
        /// protected, so a derived form can reach it.
        /// </summary>
        protected ToolStripMenuItem menuItemDuplicateWithoutHvacId;

        #region ControlPanel variables

        /// <summary>
        /// Revit command context used to reach the active document, the selection and the active
        /// view. Only the constructors that take it set it, so a form built with the parameterless
        /// constructor alone fails in any method that reaches through it.
        /// </summary>
        private ExternalCommandData _commandData;
        /// <summary>
        /// Document captured once from the active UI document at construction. Most creation,
        /// regeneration, deletion and searching goes through it. A few calls read the active UI
        /// document again, which is the same document unless the active one changes while the form
        /// is open.
        /// </summary>
        private Document _document;
        /// <summary>
        /// Phases of the active document. SetColors creates its probe space in the first entry, so
        /// with no phases that probe throws and is rolled back, leaving no column recognised as
        /// existing.
        /// </summary>
        private PhaseArray _phaseArray;
        /// <summary>
        /// Maps a column name to the parameter metadata the data reader holds for it: parameter
        /// type, unit type and display unit type. It is refreshed each time the grid's data source
        /// changes. SetColors builds definitions from it and SetParameterFromDataGridView uses its
        /// unit fields to convert numbers.
        /// </summary>
        public Dictionary<string, DataReaderParameterInfo> _dataReaderParameterInfo;
        /// <summary>
        /// Gets or sets the shared parameters group name.
        /// </summary>
        /// <value>
        /// The shared parameters group name.
        /// </value>
        public string SharedParametersGroupName { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [insert only yellow fields to configure].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [insert only yellow fields to configure]; otherwise, <c>false</c>.
        /// </value>
        public bool InsertOnlyYellowFieldsToConfigure { get; set; }
        /// <summary>
        /// Shared-parameter definitions that SetColors builds for mapped columns the probe space
        /// does not already expose. The dictionary is rebuilt on each SetColors run that has
        /// parameter info and is checked against the shared parameter file.
        /// </summary>
        private Dictionary<string, PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.SharedParameters.Definition> paramDefs;
        /// <summary>
        /// Subset of paramDefs that CheckSharedParameters reported as not created and whose grid
        /// column is visible and not a grouping field. When it is non-empty, every insert path
        /// first calls CreateSharedParametersFromColumns, which reruns SetColors and so refills
        /// this dictionary.
        /// </summary>
        private Dictionary<string, PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.SharedParameters.Definition> forCreationParamDefs;

        /// <summary>
        /// Result tag the caller reads after the dialog closes. It is PlaceSpace after the Insert
        /// button and NoRoomSelected when insert-by-room found no selected rooms. The constructor
        /// initializes it to empty.
        /// </summary>
        public string ExitCode;
        /// <summary>
        /// Grid row chosen by the OK or Insert button. InsertSpace reads every visible column's
        /// cell from this row, so it must be set before InsertSpace is called.
        /// </summary>
        public DataGridViewRow selectedRow;
        /// <summary>
        /// Title given at construction. SetFormNameWithOpendFileName always rebuilds the caption
        /// from it, so appended file names never pile up.
        /// </summary>
        private string _formName;
        /// <summary>
        /// Path of the first file the data reader has open, taken in SetColors. It feeds only the
        /// caption.
        /// </summary>
        private string _fileName;
        /// <summary>
        /// Set when the configuration dialog loop ends without OK, and cleared on every load.
        /// </summary>
        private bool _cancelInsert;

        /// <summary>
        /// Selected rooms grouped by their HVAC-ID text, so rooms that share an id share one list.
        /// It is created lazily and stays null until a selected room is seen.
        /// </summary>
        public Dictionary<string, List<Room>> _selectedRooms;
        /// <summary>
        /// Selected rooms whose HVAC-ID parameter is absent or has no value. In insert-by-room mode
        /// the OK handler gives each of them a space from the one chosen row.
        /// InsertSpacesBySelectedRooms also appends rooms whose id has no row in the table.
        /// </summary>
        public List<Room> _selectedRoomsWithoutHvacID;
        /// <summary>
        /// Existing spaces keyed by HVAC-ID. They are read from the model on the first
        /// ColorInsertedSpaces pass and afterwards only extended by the placement methods, so
        /// spaces removed elsewhere stay in the cache and keep tinting their rows.
        /// </summary>
        private Dictionary<string, List<Space>> _spacesWithHVACID;

        /// <summary>
        /// Link information taken from CommonFunctions.DocumentsInfo, and set only by
        /// AutomaticalyPlaceSpaces. While it is null, ExtractLevelForRoomAndDocumentInstance treats
        /// every room as a room of the host document and applies no link offset.
        /// </summary>
        private List<LinkedDocumentInformation> _documentsInfo;

        /// <summary>
        /// Starting folder and file that the path-taking constructors store and also hand to the
        /// data reader.
        /// </summary>
        private string _initialDirectory;

        private string _initialFile;

        /// <summary>
        /// Number of spaces the OK handler created for rooms without an HVAC-ID. It is set just
        /// before the dialog closes so the caller can read it.
        /// </summary>
        public int InsertedSpacesWithoutHvac;
        public bool _levelSetByElementInvoked;
        public Element _selectedElementForLevel;
        /// <summary>
        /// Rooms handed in by the constructor that takes an element list. They are classified by
        /// ExtractSelectedRoomsFromElementList only when the Revit selection produced no room with
        /// an id.
        /// </summary>
        public List<Element> selectedRoomsFromModify { get; set; }

        #endregion ControlPanel variables

        #region Configuration for method variables

        /// <summary>
        /// Name and file passed to every ConfigurationPlaceRoomSpaceForm this form builds, whether
        /// the form is shown or only read silently by CalculateInformationForSpace.
        /// </summary>
        private string _configurationFormName;

        private string _configurationFile;

        /// <summary>
        /// Level of the active view, recorded at the start of InsertSpace.
        /// CheckForLevelInPlacingPoint and LookForNewUpperLimit measure level distances from it,
        /// and fall back to InsertionLevel only while it is null.
        /// </summary>
        public Level _currentLevel;

        /// <summary>
        /// Level a point-placed space goes on when there is no room under the point. It is replaced
        /// by the room's level, the configuration dialog, a level picked from an element, or the
        /// level CheckForLevelInPlacingPoint detects.
        /// </summary>
        public Level InsertionLevel;
        /// <summary>
        /// Upper limit and offsets taken from the configuration. InsertSpace passes the offsets
        /// through MyUnit.CovertToAPI before assigning them, so these fields hold display units
        /// rather than internal ones.
        /// </summary>
        private Level UpperLimit;
        private double LimitOffset;
        private double BaseOffset;

        /// <summary>
        /// True only after AutomaticalyPlaceSpaces ran in confirmation mode and the user accepted
        /// its summary with OK. It is reset at the start of every run, so any early exit leaves it
        /// false.
        /// </summary>
        public bool confirmInsertion;

        /// <summary>
        /// Upper-limit level that LookForNewUpperLimit found above the detected level. It is
        /// cleared at the start of each CheckForLevelInPlacingPoint call and stays null when no
        /// level is found.
        /// </summary>
        private Level _foundNewUpperLimit;
        /// <summary>
        /// Tells the configuration dialog to apply UpperLimit. It is set when an upper limit is
        /// detected and cleared after every dialog outcome.
        /// </summary>
        public bool useUpperLimit;

        /// <summary>
        /// Point passed to InsertSpace. LookForNewUpperLimit starts its upward search at this
        /// point's Z. It is cleared on load and whenever InsertSpace fails.
        /// </summary>
        private XYZ _pickedPoint;
        /// <summary>
        /// Converted default height minus the gap between the detected upper limit and the detected
        /// level. A magnitude above 0.0001 means the two disagree, and CheckForLevelInPlacingPoint
        /// then opens the configuration dialog. Example: a default of 10 and an upper limit 12
        /// above the level give -2.
        /// </summary>
        private double _insertionAndUpperHeight;

        private bool _showedConfiguration;

        /// <summary>
        /// Default space height in display units. It is seeded from RoomSpaceGlobalParameters and
        /// replaced by configuration values. CheckForLevelInPlacingPoint converts it to internal
        /// units and uses half of it as search depth and height.
        /// </summary>
        public double defaultH;

        /// <summary>
        /// Copied from the configuration dialog. InsertSpace returns GoToView once because of it
        /// and then clears it.
        /// </summary>
        public bool GoToLevelView;

        /// <summary>
        /// Set when insert-by-room closes the form for lack of selected rooms. On the next load the
        /// form rereads the Revit selection, inserts spaces for it and clears the flag.
        /// </summary>
        public bool RoomSelectionInvoked;

        /// <summary>
        /// Set by CheckForLevelInPlacingPoint when the detected level or height differs from the
        /// current one. InsertSpace then deletes the first space and creates it again on the
        /// updated InsertionLevel.
        /// </summary>
        private bool _reinsertSpace;

        /// <summary>
        /// True by default. When it is true, both load handlers dispose the browser's extra
        /// buttons.
        /// </summary>
        public bool DisableButtons;

        /// <summary>
        /// Switches the OK button into insert-by-room mode. It also makes the designer load handler
        /// dispose the automatic-insert and Insert buttons, leaving OK and Cancel.
        /// </summary>
        public bool hideButtonsForInsertByRoom;
        #endregion Configuration for method variables

        /// <summary>
        /// These fields are static, so the last closed window's position and size carry over to the
        /// next instance in the same process. FormClosing writes them and SetPosition reads them.
        /// </summary>
        private static int locationX;
        private static int locationY;
        private static int height;
        private static int width;

        private System.ComponentModel.IContainer components = null;
        private DataReaderControl dataReader;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonCreateProjectParameters;
        private System.Windows.Forms.Button buttonAutomaticalyInsert;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button buttonInsertBySelectedRoom;

        public InsertSpacesDataReaderForm()
        {
            // Defaults for every instance. The other constructors chain here first through this(),
            // so these values are in place before any command data arrives.
            ExitCode = "";
            _fileName = string.Empty;
            _initialDirectory = string.Empty;
            _initialFile = string.Empty;
            defaultH = RoomSpaceGlobalParameters.DefaulHeight;
            DisableButtons = true;

            // InitializeComponent subscribes DataReaderForm_Load, so that handler runs before the
            // InsertSpacesDataReaderForm_Load handler added just below.
            InitializeComponent();
            HelpRequested += OpenHelp;
            Load += InsertSpacesDataReaderForm_Load;
            // Keeps the browser's copy-row command available in this form.
            dataReader.bidBrowser.hideCopyRow = false;
            // After the browser inserts a row, SetUiData refreshes the browser's display.
            dataReader.bidBrowser.AfterInsert += new EventHandler(bidBrowser_AfterInsert);

            menuItemDuplicateWithoutHvacId = new ToolStripMenuItem();
            menuItemDuplicateWithoutHvacId.Name = "menuItemDuplicateWithoutHvacId";
            menuItemDuplicateWithoutHvacId.Size = new System.Drawing.Size(203, 22);
            menuItemDuplicateWithoutHvacId.Text = Localization.GetString("menuItemDuplicateWithoutHvacId");
            menuItemDuplicateWithoutHvacId.Click += new EventHandler(menuItemDuplicateWithoutHvacId_Click);
            // Index 2 places the entry after the first two existing items.
            // ToolStripItemCollection.Insert throws if the menu holds fewer than two items.
            dataReader.bidBrowser.GridContextMenu.Items.Insert(2, menuItemDuplicateWithoutHvacId);
        }

        /// <summary>
        /// Handles the Click event of the menuItemDuplicateWithoutHvacId control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void menuItemDuplicateWithoutHvacId_Click(object sender, EventArgs e)
        {
            // All of the row handling happens in CommonFunctions; this handler only passes the
            // data reader.
            CommonFunctions.DuplicateWithoutHvacId(dataReader);
        }

        /// <summary>
        /// Handles the AfterInsert event of the bidBrowser control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void bidBrowser_AfterInsert(object sender, EventArgs e)
        {
            // A failed refresh is swallowed so it cannot escape the browser's AfterInsert event.
            try
            {
                dataReader.bidBrowser.SetUiData();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles the Load event of the InsertSpacesDataReaderForm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void InsertSpacesDataReaderForm_Load(object sender, EventArgs e)
        {
            // Runs after DataReaderForm_Load, which has already disposed the same browser buttons
            // when DisableButtons is set.
            if (DisableButtons)
            {
                DisableButtonsForForm();
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="InsertSpacesDataReaderForm"/> class.
        /// </summary>
        /// <param name="commandData">The command data.</param>
        public InsertSpacesDataReaderForm(ExternalCommandData commandData)
            : this()
        {
            _commandData = commandData;
            // Bound to the document that is active at construction. Later switches of the active
            // document do not change it.
            _document = commandData.Application.ActiveUIDocument.Document;
            dataReader.CommandData = commandData;
            // Hands the data reader the command data it needs and the word constant for MEP
            // spaces.
            dataReader.MustContainWord = RoomSpaceGlobalParameters.wordMEPSpaces;
            _phaseArray = commandData.Application.ActiveUIDocument.Document.Phases;
            // Reads the Revit selection once, here. Later selection changes are picked up only
            // through the RoomSelectionInvoked path on load.
            ExtractSelectedRooms(commandData);

            // Runs last so the localized texts replace the designer texts set by
            // InitializeComponent.
            Localization.SetControlsText(this);
        }

        /// <summary>
        /// Extracts the selected elements.
        /// </summary>
        /// <param name="commandData">The command data.</param>
        private void ExtractSelectedRooms(ExternalCommandData commandData)
        {
            // Wrapping the active document in a UIDocument gives access to the current selection.
            Autodesk.Revit.UI.UIDocument UIDOC = new Autodesk.Revit.UI.UIDocument(commandData.Application.ActiveUIDocument.Document);
            Autodesk.Revit.UI.Selection.Selection selection = UIDOC.Selection;

            // Non-room elements are skipped. Both collections are created on the first room seen,
            // so with no rooms selected they stay null on a fresh form.
            foreach (Element element in (ElementSet)selection.Elements)
            {
                if (element != null && element is Room)
                {
                    if (_selectedRooms == null)
                    {
                        _selectedRooms = new Dictionary<string, List<Room>>();
                    }
                    if (_selectedRoomsWithoutHvacID == null)
                    {
                        _selectedRoomsWithoutHvacID = new List<Room>();
                    }
                    Room currentRoom = element as Room;
                    Parameter hvacIdParameter = currentRoom.get_Parameter(RoomSpaceGlobalParameters.parameterName_HVACId);
                    // Rooms with a valued HVAC-ID are grouped by its text: two rooms with id H1
                    // end up in one list under key H1.
                    if (currentRoom != null && hvacIdParameter != null && hvacIdParameter.HasValue && _selectedRooms != null)
                    {
                        if (!_selectedRooms.ContainsKey(hvacIdParameter.AsString()))
                        {
                            List<Room> lst = new List<Room>();
                            lst.Add(currentRoom);
                            _selectedRooms.Add(hvacIdParameter.AsString(), lst);
                        }
                        else
                        {
                            _selectedRooms[hvacIdParameter.AsString()].Add(currentRoom);
                        }
                    }
                    else if ((currentRoom != null && hvacIdParameter == null) || (hvacIdParameter != null && !hvacIdParameter.HasValue))
                    {
                        _selectedRoomsWithoutHvacID.Add(currentRoom);
                    }
                }
            }
        }

        /// <summary>
        /// Same classification as ExtractSelectedRooms, but over selectedRoomsFromModify. It clears
        /// both collections first, so the result describes only the passed list, and it does
        /// nothing for a null or empty list.
        /// </summary>
        private void ExtractSelectedRoomsFromElementList()
        {
            if (selectedRoomsFromModify != null && selectedRoomsFromModify.Count > 0)
            {
                if (_selectedRooms == null)
                {
                    _selectedRooms = new Dictionary<string, List<Room>>();
                }
                else
                {
                    _selectedRooms.Clear();
                }

                if (_selectedRoomsWithoutHvacID == null)
                {
                    _selectedRoomsWithoutHvacID = new List<Room>();
                }
                else
                {
                    _selectedRoomsWithoutHvacID.Clear();
                }

                foreach (Element element in selectedRoomsFromModify)
                {
                    if (element != null && element is Room)
                    {
                        Room currentRoom = element as Room;
                        Parameter hvacIdParameter = currentRoom.get_Parameter(RoomSpaceGlobalParameters.parameterName_HVACId);
                        if (currentRoom != null && hvacIdParameter != null && hvacIdParameter.HasValue && _selectedRooms != null)
                        {
                            if (!_selectedRooms.ContainsKey(hvacIdParameter.AsString()))
                            {
                                List<Room> lst = new List<Room>();
                                lst.Add(currentRoom);
                                _selectedRooms.Add(hvacIdParameter.AsString(), lst);
                            }
                            else
                            {
                                _selectedRooms[hvacIdParameter.AsString()].Add(currentRoom);
                            }
                        }
                        else if ((currentRoom != null && hvacIdParameter == null) || (hvacIdParameter != null && !hvacIdParameter.HasValue))
                        {
                            _selectedRoomsWithoutHvacID.Add(currentRoom);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="InsertSpacesDataReaderForm"/> class.
        /// </summary>
        /// <param name="commandData">The command data.</param>
        /// <param name="FormName">Name of the form.</param>
        public InsertSpacesDataReaderForm(ExternalCommandData commandData, string FormName)
            : this(commandData)
        {
            // The caption starts as the given name. SetColors later appends the name of the open
            // file.
            Text = FormName;
            _formName = FormName;

            // Only constructors that chain through this one hook these grid events, so column
            // colouring, parameter detection and row tinting happen only for forms built that way.
            dataReader.bidBrowser.DataGridView.DataSourceChanged += bidBrowser_DataSourceChanged;

            dataReader.bidBrowser.DataGridView.Sorted += DataGridView_Sorted;
            dataReader.bidBrowser.DataGridView.DataBindingComplete += DataGridView_DataBindingComplete;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="InsertSpacesDataReaderForm"/> class.
        /// </summary>
        /// <param name="commandData">The command data.</param>
        /// <param name="FormName">Name of the form.</param>
        /// <param name="initialDirectory">The initial directory.</param>
        /// <param name="initialFile">The initial file.</param>
        public InsertSpacesDataReaderForm(ExternalCommandData commandData, string FormName, string initialDirectory,
            string initialFile)
            : this(commandData, FormName)
        {
            _initialDirectory = initialDirectory;
            _initialFile = initialFile;

            // The data reader keeps its own copy of the starting folder and file.
            dataReader.InitialDirectoryPath = initialDirectory;
            dataReader.InitialFilePath = initialFile;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="InsertSpacesDataReaderForm"/> class.
        /// </summary>
        /// <param name="commandData">The command data.</param>
        /// <param name="FormName">Name of the form.</param>
        /// <param name="initialDirectory">The initial directory.</param>
        /// <param name="initialFile">The initial file.</param>
        /// <param name="configurationFormName">Name of the configuration form.</param>
        /// <param name="configurationFile">The configuration file.</param>
        public InsertSpacesDataReaderForm(ExternalCommandData commandData, string FormName, string initialDirectory,
            string initialFile, string configurationFormName, string configurationFile)
            : this(commandData, FormName, initialDirectory, initialFile)
        {
            // Kept for every configuration form built later, whether it is shown or only read.
            _configurationFormName = configurationFormName;
            _configurationFile = configurationFile;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="InsertSpacesDataReaderForm"/> class.
        /// </summary>
        /// <param name="commandData">The command data.</param>
        /// <param name="FormName">Name of the form.</param>
        /// <param name="initialDirectory">The initial directory.</param>
        /// <param name="initialFile">The initial file.</param>
        /// <param name="configurationFormName">Name of the configuration form.</param>
        /// <param name="configurationFile">The configuration file.</param>
        /// <param name="InsertOnlyYellowFieldsToConfigure">if set to <c>true</c> [insert only yellow fields to configure].</param>
        /// <param name="hideButtonsForInsertByRoom">if set to <c>true</c> [hide buttons for insert by room].</param>
        public InsertSpacesDataReaderForm(ExternalCommandData commandData, string FormName, string initialDirectory,
            string initialFile, string configurationFormName, string configurationFile, bool InsertOnlyYellowFieldsToConfigure, bool hideButtonsForInsertByRoom = false)
            : this(commandData, FormName, initialDirectory, initialFile, configurationFormName, configurationFile)
        {
            this.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
            // The flag is stored on the form and also pushed into the data reader control.
            dataReader.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
            this.hideButtonsForInsertByRoom = hideButtonsForInsertByRoom;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InsertSpacesDataReaderForm"/> class.
        /// </summary>
        /// <param name="commandData">The command data.</param>
        /// <param name="FormName">Name of the form.</param>
        /// <param name="initialDirectory">The initial directory.</param>
        /// <param name="initialFile">The initial file.</param>
        /// <param name="configurationFormName">Name of the configuration form.</param>
        /// <param name="configurationFile">The configuration file.</param>
        /// <param name="InsertOnlyYellowFieldsToConfigure">if set to <c>true</c> [insert only yellow fields to configure].</param>
        /// <param name="hideButtonsForInsertByRoom">if set to <c>true</c> [hide buttons for insert by room].</param>
        /// <param name="rooms">The rooms.</param>
        public InsertSpacesDataReaderForm(ExternalCommandData commandData, string FormName, string initialDirectory,
            string initialFile, string configurationFormName, string configurationFile, bool InsertOnlyYellowFieldsToConfigure, bool hideButtonsForInsertByRoom, List<Element> rooms)
            : this(commandData, FormName, initialDirectory, initialFile, configurationFormName, configurationFile)
        {
            this.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
            dataReader.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
            this.hideButtonsForInsertByRoom = hideButtonsForInsertByRoom;
            // The list is stored first because ExtractSelectedRoomsFromElementList reads it from
            // the field.
            selectedRoomsFromModify = rooms;

            if (selectedRoomsFromModify != null && selectedRoomsFromModify.Count > 0)
            {
                // The Revit selection read by the chained constructor takes precedence. The passed
                // list is used only when the selection produced no room with an HVAC-ID, and that
                // extraction also discards any rooms without an id that the selection gave.
                if (_selectedRooms == null || (_selectedRooms != null && _selectedRooms.Count == 0))
                {
                    ExtractSelectedRoomsFromElementList();
                }
            }
        }

        public void InvokeDataTableInitializationForInitialFileInDataReader()
        {
            // Loads the initial file into the reader's table and binds the grid to it. When the
            // assignment changes the source, DataSourceChanged reruns SetColors.
            if (dataReader != null)
            {
                dataReader.InitializeDataTableForInitialFile();

                if (dataReader.bidBrowser != null)
                {
                    dataReader.bidBrowser.dataGridView.DataSource = dataReader.bidBrowser.DataTable;
                }
            }
        }

        /// <summary>
        /// Handles the Sorted event of the DataGridView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void DataGridView_Sorted(object sender, EventArgs e)
        {
            // Tints are per-cell styles, so they are applied again after the grid reorders its
            // rows.
            ColorInsertedSpaces();
        }

        /// <summary>
        /// Handles the DataBindingComplete event of the DataGridView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DataGridViewBindingCompleteEventArgs"/> instance containing the event data.</param>
        private void DataGridView_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // Binding completion, from new data or a rebind, also reapplies the tints.
            ColorInsertedSpaces();
        }

        /// <summary>
        /// Handles the DataSourceChanged event of the bidBrowser control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void bidBrowser_DataSourceChanged(object sender, EventArgs e)
        {
            // An empty grid, such as after the source is cleared, leaves the previous parameter
            // info, definitions and colours in place.
            if (dataReader.bidBrowser.dataGridView.Columns.Count > 0)
            {
                // The snapshot must be taken before SetColors, which reads
                // _dataReaderParameterInfo.
                _dataReaderParameterInfo = dataReader.DataReaderParameterInfo;
                SetColors();
            }
        }

        /// <summary>
        /// Sets the colors.
        /// </summary>
        private void SetColors()
        {
            // Records the first open file only when there is one. With none, _fileName keeps its
            // previous value for the caption.
            if (dataReader != null && dataReader._openFiles != null && dataReader._openFiles.Count > 0)
            {
                _fileName = dataReader._openFiles[0];
            }

            SetFormNameWithOpendFileName();

            // Header colours are reset first, so a column that no longer waits for creation loses
            // its dark-gray header on the rerun after CreateSharedParametersFromColumns.
            foreach (DataGridViewColumn c in dataReader.bidBrowser.DataGridView.Columns)
            {
                c.HeaderCell.Style.BackColor = System.Windows.Forms.Control.DefaultBackColor;

                // Columns whose name contains the ID header text, unless they are grouping fields,
                // get pink cells and become read-only.
                if (c.Name.Contains(DataReaderGlobalParameters.header_ID) && !dataReader.bidBrowser.GroupFields.Contains(c.Name))
                {
                    dataReader.bidBrowser.DataGridView.Columns[c.Name].DefaultCellStyle.BackColor =
                        System.Drawing.Color.LightPink;
                    dataReader.bidBrowser.DataGridView.Columns[c.Name].ReadOnly = true;
                }
            }

            // Without parameter info there is nothing to map, and paramDefs and
            // forCreationParamDefs keep the values from the previous run.
            if (_dataReaderParameterInfo != null && _dataReaderParameterInfo.Count > 0)
            {
                    List<string> columns = new List<string>();
                    List<string> existedColumns = new List<string>();

                    // Names come from the DataTable rather than the grid, so hidden columns are
                    // included here and are filtered out only when the creation queue is built.
                    foreach (DataColumn col in dataReader.bidBrowser.DataTable.Columns)
                    {
                        columns.Add(col.ColumnName);
                    }

                    // The sub-transaction lets the probe space be thrown away. Revit starts a
                    // sub-transaction only inside an open transaction, so the caller must have one
                    // running.
                    SubTransaction subtransaction = new SubTransaction(_commandData.Application.ActiveUIDocument.Document);
                    subtransaction.Start();
                    try
                    {
                        Phase phase0 = _phaseArray[0];
                        // A space created from a phase alone is not placed in any plan. Its
                        // parameter set shows which column names already exist as space
                        // parameters.
                        Autodesk.Revit.DB.Mechanical.Space space = _commandData.Application.ActiveUIDocument.Document.Create.NewSpace(phase0);

                        // A fresh GUID gives the probe a name that no other space uses.
                        space.Name = System.Guid.NewGuid().ToString();

                        ParameterSet p = space.Parameters;

                        foreach (Autodesk.Revit.DB.Parameter param in p)
                        {
                            if (param != null && columns.Contains(param.Definition.Name))
                            {
                                existedColumns.Add(param.Definition.Name);
                            }
                        }
                        // Rolling back removes the probe, so this check leaves no element in the
                        // model.
                        subtransaction.RollBack();
                    }
                    catch
                    {
                        // After a failure the sub-transaction is rolled back only if it is still
                        // running. existedColumns then holds just the names collected before the
                        // failure, possibly none, so more columns get definitions.
                        if (subtransaction.GetStatus() == TransactionStatus.Started)
                        {
                            subtransaction.RollBack();
                        }
                    }

                    // Every definition built below is bound to the MEP Spaces category only.
                    Categories categorySettings = _document.Settings.Categories;

                    paramDefs = new Dictionary<string, Utilities.SharedParameters.Definition>();
                    CategorySet catSet = new CategorySet();
                    catSet.Insert(categorySettings.get_Item(BuiltInCategory.OST_MEPSpaces));
                    foreach (string column in columns)
                    {
                        // A column gets a definition only if the reader mapped it, the probe lacks
                        // it and its parameter type is known, since that type is cast below.
                        if (_dataReaderParameterInfo.ContainsKey(column) && !existedColumns.Contains(column) && _dataReaderParameterInfo[column].parameterType != null)
                        {
                            string[] columnWords = column.Split(' ');
                            bool isNameOfId = false;

                            // A column counts as an id name when it has at least two
                            // space-separated words and one of them is id in any case. HVAC Id
                            // qualifies; a single word Id does not, and neither does Width.
                            if (columnWords.Length > 1)
                            {
                                for (int k = 0; k < columnWords.Length; k++)
                                {
                                    if (columnWords[k].ToLower().Equals("id"))
                                    {
                                        isNameOfId = true;
                                        break;
                                    }
                                }
                            }

                            try
                            {
                                // Id names go to the identity-data group. Other columns go to the
                                // reader's chosen group, or to the data group when the reader
                                // chose none.
                                if (!isNameOfId)
                                {
                                    if (dataReader.PG_ParameterGroup == null)
                                    {
                                        paramDefs[column] = new Utilities.SharedParameters.Definition(column,
                                            (ParameterType)_dataReaderParameterInfo[column].parameterType, catSet,
                                            BuiltInParameterGroup.PG_DATA, true, false);
                                    }
                                    else
                                    {
                                        paramDefs[column] = new Utilities.SharedParameters.Definition(column,
                                            (ParameterType)_dataReaderParameterInfo[column].parameterType, catSet,
                                            (BuiltInParameterGroup)dataReader.PG_ParameterGroup, true, false);
                                    }
                                }
                                else
                                {
                                    paramDefs[column] = new Utilities.SharedParameters.Definition(column,
                                        (ParameterType)_dataReaderParameterInfo[column].parameterType, catSet,
                                        BuiltInParameterGroup.PG_IDENTITY_DATA, true, false);
                                }
                            }
                            catch (Exception exc)
                            {
                                // A definition that cannot be built is reported as a warning, and
                                // that column is left out of paramDefs.
                                MessageBox.Show(exc.Message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                        }
                    }

                    // The group name is the configured one, else the component name, else a fixed
                    // fallback. CreateSharedParametersFromColumns uses the same rule, so checking
                    // and creation look in the same group.
                    if (string.IsNullOrEmpty(SharedParametersGroupName))
                    {
                        string compName = ConfigAppDomain.GetComponentName();

                        if (string.IsNullOrEmpty(compName))
                        {
                            compName = "RAS Manager";
                        }

                        PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.SharedParameters.CheckSharedParameters(_document, RoomSpaceGlobalParameters.tools4RevitSharedFile, compName,
                            paramDefs, false, true);
                    }
                    else
                    {
                        PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.SharedParameters.CheckSharedParameters(_document, RoomSpaceGlobalParameters.tools4RevitSharedFile, SharedParametersGroupName,
                            paramDefs, false, true);
                    }

                    // These static lists hold the outcome of the CheckSharedParameters call just
                    // made, so they are read immediately, before anything else can change them.
                    List<string> existingParameatersList = SharedParameters.ExistingParametersList;
                    List<string> forCreationColumns = SharedParameters.NotCreatedParameters;

                    forCreationParamDefs = new Dictionary<string, PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.SharedParameters.Definition>();
                    foreach (string forCreationColumn in forCreationColumns)
                    {
                        // Only visible, non-grouping columns are queued. Their headers turn dark
                        // gray to show that they still lack a parameter.
                        if (dataReader.bidBrowser.dataGridView.Columns.Contains(forCreationColumn) && dataReader.bidBrowser.dataGridView.Columns[forCreationColumn].Visible && !dataReader.bidBrowser.GroupFields.Contains(forCreationColumn))
                        {
                            dataReader.bidBrowser.dataGridView.Columns[forCreationColumn].HeaderCell.Style.BackColor = System.Drawing.Color.DarkGray;
                            forCreationParamDefs.Add(forCreationColumn, paramDefs[forCreationColumn]);
                        }
                    }
            }
        }

        /// <summary>
        /// Colors the inserted spaces.
        /// </summary>
        private void ColorInsertedSpaces()
        {
            // Any failure ends the pass silently, leaving only the rows that were already tinted.
            try
            {
                // Tinting needs a bound grid that has at least one row.
                if (dataReader.bidBrowser.DataTable != null && dataReader.bidBrowser.DataGridView != null && dataReader.bidBrowser.DataGridView.DataSource != null && dataReader.bidBrowser.DataGridView.Rows.Count > 0)
                {

                    // Existing spaces are read from the model only on the first pass for this
                    // form. After that, the placement methods add each new space to the cache.
                    if (_spacesWithHVACID == null)
                    {
                        _spacesWithHVACID = new Dictionary<string, List<Space>>();

                        CommonFunctions.ExtractExistingSpaces(_document, _spacesWithHVACID);
                    }

                    if (_spacesWithHVACID != null && _spacesWithHVACID.Count > 0)
                    {
                        foreach (DataGridViewRow row in dataReader.bidBrowser.DataGridView.Rows)
                        {
                            // A row is tinted when its HVAC-ID value has an entry in the cache,
                            // that is, when a space with that id is known.
                            if (dataReader.bidBrowser.DataGridView.Columns.Contains(RoomSpaceGlobalParameters.parameterName_HVACId)
                                && _spacesWithHVACID.ContainsKey(row.Cells[RoomSpaceGlobalParameters.parameterName_HVACId].Value.ToString()))
                            {
                                foreach (DataGridViewCell cell in row.Cells)
                                {
                                    // Grouping columns and the HVAC-ID column itself keep their
                                    // own colours. Every other cell in the row gets the fixed
                                    // tint.
                                    if (!dataReader.bidBrowser.GroupFields.Contains(cell.OwningColumn.Name) && !cell.OwningColumn.Name.ToLower().Equals(RoomSpaceGlobalParameters.parameterName_HVACId.ToLower()))
                                    {
                                        cell.Style.BackColor = System.Drawing.Color.FromArgb(255, 220, 231, 163);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets the name of the form with opend file.
        /// </summary>
        private void SetFormNameWithOpendFileName()
        {
            // The caption is the form name plus the last path segment of the file. For example,
            // name Spaces and file C:\data\rooms.xlsx give Spaces - rooms.xlsx. With several files
            // open, a localized note replaces the file name.
            Text = _formName;

            if (!string.IsNullOrEmpty(_fileName))
            {
                if (dataReader._openFiles.Count > 1)
                {
                    Text += " - " + Localization.GetString("messageOpenedVariousFiles");
                }
                else
                {
                    Text += " - " + _fileName.Split('\\')[_fileName.Split('\\').Length - 1];
                }
            }
            else
            {
                Text = _formName;
            }
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Outside insert-by-room mode, OK only closes the dialog with OK.
            if (!hideButtonsForInsertByRoom)
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                selectedRow = null;

                // One row must be chosen: either a single selected row, or any selected cell when
                // the grid has exactly one row. Otherwise the user is told and the dialog stays
                // open.
                if (dataReader.bidBrowser.dataGridView.SelectedRows.Count == 1)
                {
                    selectedRow = dataReader.bidBrowser.dataGridView.SelectedRows[0];
                }
                else if (dataReader.bidBrowser.dataGridView.Rows.Count == 1 && dataReader.bidBrowser.dataGridView.SelectedCells.Count > 0)
                {
                    selectedRow = dataReader.bidBrowser.dataGridView.SelectedCells[0].OwningRow;
                }

                if (selectedRow == null)
                {
                    MessageBox.Show(Localization.GetString("messagePleaseSelectOnlyOneRow"), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // Columns still lacking parameters are created first, so the new spaces can take
                // their values.
                if (forCreationParamDefs != null && forCreationParamDefs.Count > 0)
                {
                    CreateSharedParametersFromColumns();
                }

                int insertedSpaces = 0;
                // Each room without an HVAC-ID gets a space that carries the chosen row's values.
                // A failure for one room is swallowed and the loop moves on.
                foreach (Room r in _selectedRoomsWithoutHvacID)
                {
                    if (r != null)
                    {
                        try
                        {
                            Instance documentInstance;
                            Level roomLevel;
                            ExtractLevelForRoomAndDocumentInstance(r, out documentInstance, out roomLevel);

                            // A level found for the room is replaced by the host level at the same
                            // elevation. If that lookup throws, the first level stays.
                            if (roomLevel != null)
                            {
                                try
                                {
                                    roomLevel = CommonFunctions.GetLevelByElevation(r.Level.Elevation, false, _document);
                                }
                                catch
                                {
                                }
                            }

                            // This check only decides whether to warn. PlaceSpaceForRoom repeats
                            // the same level lookup itself before creating anything.
                            if (roomLevel != null)
                            {
                                insertedSpaces = PlaceSpaceForRoom(insertedSpaces, selectedRow, r);
                            }
                            else
                            {
                                MessageBox.Show(String.Format(Localization.GetString("messageLevelForRoomNotFound"), r.Name, r.Id.IntegerValue),
                                               ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                // The count is stored for the caller just before the dialog closes with OK.
                InsertedSpacesWithoutHvac = insertedSpaces;
                DialogResult = DialogResult.OK;
            }
        }

        private void buttonCreateProjectParameters_Click(object sender, EventArgs e)
        {
            // Makes the space category fully visible through CommonFunctions before the dialog
            // returns.
            CommonFunctions.SetFullVisibilityForCategory(_commandData);

            // The row is chosen by the same rule as in the OK handler.
            selectedRow = null;

            if (dataReader.bidBrowser.dataGridView.SelectedRows.Count == 1)
            {
                selectedRow = dataReader.bidBrowser.dataGridView.SelectedRows[0];
            }
            else if (dataReader.bidBrowser.dataGridView.Rows.Count == 1 && dataReader.bidBrowser.dataGridView.SelectedCells.Count > 0)
            {
                selectedRow = dataReader.bidBrowser.dataGridView.SelectedCells[0].OwningRow;
            }

            if (selectedRow == null)
            {
                MessageBox.Show(Localization.GetString("messagePleaseSelectOnlyOneRow"), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information); 
                return;
            }

            if (forCreationParamDefs != null && forCreationParamDefs.Count > 0)
            {
                CreateSharedParametersFromColumns();
            }
            // Collecting UI data lets pending cell edits reach the table before the form closes.
            dataReader.bidBrowser.CollectUiData(); //force input collection first
            DialogResult = DialogResult.Yes;
            // Yes together with PlaceSpace sets this exit apart from the insert-by-room Yes exit,
            // which sets NoRoomSelected.
            ExitCode = "PlaceSpace";
            Close();
        }

        private void CreateSharedParametersFromColumns()
        {
            // Same group-name rule as SetColors: the configured name, else the component name,
            // else the fixed fallback.
            if (string.IsNullOrEmpty(SharedParametersGroupName))
            {
                string compName = ConfigAppDomain.GetComponentName();

                if (string.IsNullOrEmpty(compName))
                {
                    compName = "RAS Manager";
                }

                // Creates the queued definitions for the MEP Spaces category in that group of the
                // shared parameter file.
                RoomSpaceGlobalParameters.CreateSharedParametersFromColumns(_document, BuiltInCategory.OST_MEPSpaces,
                    RoomSpaceGlobalParameters.tools4RevitSharedFile, compName,
                    forCreationParamDefs, true);
            }
            else
            {
                RoomSpaceGlobalParameters.CreateSharedParametersFromColumns(_document, BuiltInCategory.OST_MEPSpaces,
                    RoomSpaceGlobalParameters.tools4RevitSharedFile, SharedParametersGroupName,
                    forCreationParamDefs, true);
            }

            // Rerunning SetColors checks the parameters again, resets the headers of created
            // columns and rebuilds forCreationParamDefs, so a later insert does not try to create
            // them again.
            SetColors();
        }

        /// <summary>
        /// Sets the parameter from data grid view.
        /// </summary>
        /// <param name="param">The param.</param>
        /// <param name="p">The p.</param>
        /// <param name="value">The value.</param>
        private void SetParameterFromDataGridView(Parameter param, string p, object value)
        {
            // Writes a value only when the parameter is writable and the column's data type
            // matches its storage: double to double, string to string, int to int. Any other
            // pairing is skipped without notice.
            if (!param.IsReadOnly && param.StorageType == StorageType.Double)
            {
                // A number with a known display unit is converted to internal units, first through
                // its unit type and the document's units, then through the display unit. If both
                // attempts fail, the raw number is written.
                if (dataReader.bidBrowser.DataTable.Columns[p].DataType.Equals(typeof(double)))
                {
                    if (_dataReaderParameterInfo.ContainsKey(p))
                    {
                        if (_dataReaderParameterInfo.ContainsKey(p) && _dataReaderParameterInfo[p].displayUnitType != null)
                        {
                            try
                            {
                                double doubleValue = 0d;
                                try
                                {
                                    doubleValue = MyUnit.CovertToAPI((double)value, _document, (UnitType)_dataReaderParameterInfo[p].unitType);
                                }
                                catch
                                {
                                    doubleValue = MyUnit.CovertToAPI((double)value, (DisplayUnitType)_dataReaderParameterInfo[p].displayUnitType);
                                }
                                value = doubleValue;
                            }
                            catch
                            {
                            }
                        }
                    }
                    // An empty cell holds DBNull, so this cast throws. The callers catch that and
                    // show the message together with the column name.
                    param.Set((double)value);
                }
            }
            else if (!param.IsReadOnly && param.StorageType == StorageType.String)
            {
                if (dataReader.bidBrowser.DataTable.Columns[p].DataType.Equals(typeof(string)))
                {
                    // String and integer values are written unchanged, with no unit conversion.
                    param.Set(((string)value));
                }
            }
            else if (!param.IsReadOnly && param.StorageType == StorageType.Integer)
            {
                if (dataReader.bidBrowser.DataTable.Columns[p].DataType.Equals(typeof(int)))
                {
                    param.Set((int)value);
                }
            }
        }
        /// <summary>
        /// Handles the Cancel event of the buttonCancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Handles the Load event of the DataReaderForm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void DataReaderForm_Load(object sender, EventArgs e)
        {
            // Hides the reader's template-folder, save, save-view and add menu items.
            dataReader.menuItemOpenTemplateDirectory.Visible = false;
            dataReader.menuItemSave.Visible = false;
            dataReader.menuItemSaveView.Visible = false;
            dataReader.menuItemAdd.Visible = false;

            // Hides the automatic-insert button. AutomaticalyPlaceSpaces can still be called from
            // outside the form.
            buttonAutomaticalyInsert.Visible = false;

            // Disposing removes this button from the layout on every load.
            buttonInsertBySelectedRoom.Dispose(); //to be removed as button

            // In insert-by-room mode only the OK and Cancel buttons remain.
            if (hideButtonsForInsertByRoom)
            {
                buttonAutomaticalyInsert.Dispose();
                buttonCreateProjectParameters.Dispose();
            }

            // Per-session insert state is reset on each load.
            _cancelInsert = false;
            _pickedPoint = null;
            // When the form closed earlier so the user could select rooms, reopening it rereads
            // the selection and inserts spaces straight away, showing the summary.
            if (RoomSelectionInvoked)
            {
                RoomSelectionInvoked = false;
                ExtractSelectedRooms(_commandData);
                InsertSpacesBySelectedRooms(true);
            }

            if (_commandData != null && _commandData.Application != null && _commandData.Application.ActiveUIDocument != null && _commandData.Application.ActiveUIDocument.Document != null)
            {
                // The Insert button is disabled in family documents and enabled otherwise. Without
                // a usable document its state is left as it was.
                if (_commandData.Application.ActiveUIDocument.Document.IsFamilyDocument)
                {
                    buttonCreateProjectParameters.Enabled = false;
                }
                else
                {
                    buttonCreateProjectParameters.Enabled = true;
                }
            }

            // Relabels the Insert button after localization has run.
            buttonCreateProjectParameters.Text = Localization.GetString("buttonInsertSelectedSpace");
            SetPosition();

            if (DisableButtons)
            {
                DisableButtonsForForm();
            }
        }

        /// <summary>
        /// Disposes the browser's draw-table, Excel export, generic and grouping buttons when they
        /// exist. A disposed control leaves its parent, so the buttons disappear from the browser.
        /// </summary>
        private void DisableButtonsForForm()
        {
            if (dataReader.bidBrowser.buttonDrawTable != null)
            {
                dataReader.bidBrowser.buttonDrawTable.Dispose();
            }
            if (dataReader.bidBrowser.buttonExport2Excel != null)
            {
                dataReader.bidBrowser.buttonExport2Excel.Dispose();
            }
            if (dataReader.bidBrowser.btGeneric != null)
            {
                dataReader.bidBrowser.btGeneric.Dispose();
            }
            if (dataReader.bidBrowser.ConfigureGroupingButton != null)
            {
                dataReader.bidBrowser.ConfigureGroupingButton.Dispose();
            }
        }

        /// <summary>
        /// Handles the FormClosing event of the DataReaderForm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="FormClosingEventArgs"/> instance containing the event data.</param>
        private void DataReaderForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Saves the window's position and size in the static fields for the next instance.
            locationX = Location.X;
            locationY = Location.Y;
            height = Height;
            width = Width;
        }
        /// <summary>
        /// Sets the position.
        /// </summary>
        private void SetPosition()
        {
            // An X of zero means nothing was saved. A window that was closed exactly at X 0
            // therefore reopens at 100,100 with the designer size instead of its saved bounds.
            if (locationX != 0)
            {
                Location = new System.Drawing.Point(locationX, locationY);
                this.Size = new System.Drawing.Size(width, height);
            }
            else
            {
                Location = new System.Drawing.Point(100, 100);
            }
        }

        /// <summary>
        /// Opens the help.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="hlpevent">The <see cref="HelpEventArgs"/> instance containing the event data.</param>
        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            // Public so it can serve the F1Help contract. Both arguments are ignored.
            ConfigAppDomain.ShowHelp();
        }
        /// <summary>
        /// Inserts the space.
        /// </summary>
        /// <param name="placePoint">The place point.</param>
        public RoomSpaceGlobalParameters.ExitCodesForSpace InsertSpace(XYZ placePoint)
        {
            // A failure to set category visibility is ignored, and placement goes on.
            try
            {
                CommonFunctions.SetFullVisibilityForCategory(_commandData);
            }
            catch
            {
            }

            try
            {
                // Records the active view's level and the picked point, and clears the reinsert
                // flag that CheckForLevelInPlacingPoint may set.
                _currentLevel = _commandData.Application.ActiveUIDocument.ActiveView.GenLevel;
                _pickedPoint = placePoint;
                _reinsertSpace = false;
                // The room probe is raised 0.5 internal units (feet) above the picked point, so it
                // lies above the level plane instead of on it.
                XYZ pointForRoomSearch = new XYZ(placePoint.X, placePoint.Y, placePoint.Z + 0.5);

                Room roomAtPoint = _document.GetRoomAtPoint(pointForRoomSearch);
                List<Document> docs = null;

                try
                {
                    // Every document that DocumentManager returns is probed, with the host as
                    // fallback when the list is empty. A room found in a later document replaces
                    // an earlier hit, so the last hit wins.
                    docs = DocumentManager.GetAllDocuments(_document);

                    if (docs == null || (docs != null && docs.Count == 0))
                    {
                        docs = new List<Document>();
                        docs.Add(_document);
                    }

                    foreach (Document doc in docs)
                    {
                        if (doc != null)
                        {
                            Room r = doc.GetRoomAtPoint(pointForRoomSearch);

                            if (r != null)
                            {
                                roomAtPoint = r;
                            }
                        }
                    }
                }
                catch
                {
                }

                // The offsets start at zero. They are filled from the room, or, when there is no
                // room, from the configuration.
                double limitOffsetFromRoom = 0;
                double baseOffsetFromRoom = 0;
                Level upperLimit = UpperLimit;
                // Level choice: the active view's level, overridden by InsertionLevel, overridden
                // in turn by the room's level as matched in the host by elevation.
                Level currentLevel = _commandData.Application.ActiveUIDocument.ActiveView.GenLevel;

                if (InsertionLevel != null)
                {
                    currentLevel = InsertionLevel;
                }

                if (roomAtPoint != null)
                {
                    if (roomAtPoint.Level != null)
                    {
                        // Matching by elevation maps a linked room's level to the host level at
                        // that height. The match is also stored as InsertionLevel for later
                        // inserts.
                        Level roomLevel = CommonFunctions.GetLevelByElevation(roomAtPoint.Level.Elevation, false, _document);
                        if (roomLevel != null)
                        {
                            InsertionLevel = roomLevel;
                            currentLevel = roomLevel;
                        }
                    }

                    // The room's upper limit is mapped the same way. When it cannot be matched,
                    // the configured UpperLimit stays.
                    if (roomAtPoint.UpperLimit != null)
                    {
                        Level roomUpperLimit = CommonFunctions.GetLevelByElevation(roomAtPoint.UpperLimit.Elevation, false, _document);
                        if (roomUpperLimit != null)
                        {
                            upperLimit = roomUpperLimit;
                        }
                    }

                    limitOffsetFromRoom = roomAtPoint.LimitOffset;
                    baseOffsetFromRoom = roomAtPoint.BaseOffset;
                }
                // Without a room, the configuration for InsertionLevel is loaded silently and its
                // offsets are used.
                if (roomAtPoint == null)
                {
                    CalculateInformationForSpace();
                    limitOffsetFromRoom = LimitOffset;
                    baseOffsetFromRoom = BaseOffset;
                }

                UV roomLocationUV = new UV(placePoint.X, placePoint.Y);

                // The space is placed at the point's X and Y on the chosen level; the point's Z is
                // not used.
                Autodesk.Revit.DB.Mechanical.Space s = _commandData.Application.ActiveUIDocument.Document.Create.NewSpace(currentLevel, roomLocationUV);

                // Regenerates so the new space is current before its limits and values are edited.
                _document.Regenerate();

                // Room branch: the space copies the room's limits and offsets, then the row
                // values, then the room data, and the method returns Ok.
                if (roomAtPoint != null)
                {
                    if (upperLimit != null)
                    {
                        try
                        {
                            s.UpperLimit = upperLimit;
                        }
                        catch
                        {
                        }
                    }

                    try
                    {
                        double roomLimitOffset = roomAtPoint.LimitOffset;

                        // With no upper limit, the limit offset becomes the room height plus its
                        // base offset. For example, a height of 9 and a base offset of 1 give a
                        // limit offset of 10.
                        if (s.UpperLimit == null)
                        {
                            double limit = 0d;
                            Parameter limitOffset = roomAtPoint.get_Parameter(BuiltInParameter.ROOM_HEIGHT);

                            if (limitOffset != null)
                            {
                                limit = limitOffset.AsDouble() + roomAtPoint.BaseOffset;
                                roomLimitOffset = limit;
                            }
                        }

                        s.LimitOffset = roomLimitOffset;
                    }
                    catch
                    {
                        // If setting the room's limit offset fails, the stored offset is converted
                        // and tried next, and zero is used as the last resort.
                        try
                        {
                            double value = MyUnit.CovertToAPI(limitOffsetFromRoom, _document, UnitType.UT_Length);
                            s.LimitOffset = value;
                        }
                        catch
                        {
                            s.LimitOffset = 0d;
                        }
                    }

                    try
                    {
                        // The base offset follows the same chain: the room's value, then the
                        // converted value, then zero.
                        s.BaseOffset = roomAtPoint.BaseOffset;
                    }
                    catch
                    {
                        try
                        {
                            double value = MyUnit.CovertToAPI(baseOffsetFromRoom, _document, UnitType.UT_Length);
                            s.BaseOffset = value;
                        }
                        catch
                        {
                            s.BaseOffset = 0d;
                        }
                    }

                    if (s != null)
                    {
                        // Each visible column except the GUID column and grouping fields is
                        // written to the space parameter of the same name. Columns with no such
                        // parameter are skipped, and write errors are shown column by column.
                        foreach (DataGridViewColumn gridColumn in dataReader.bidBrowser.dataGridView.Columns)
                        {
                            if (!gridColumn.Name.ToLower().Equals(DataReaderGlobalParameters.columnName_Guid.ToLower()) && !dataReader.bidBrowser.GroupFields.Contains(gridColumn.Name) && gridColumn.Visible)
                            {
                                Parameter s1 = s.get_Parameter(gridColumn.Name);

                                if (s1 != null)
                                {
                                    try
                                    {
                                        SetParameterFromDataGridView(s1, gridColumn.Name, selectedRow.Cells[gridColumn.Name].Value);
                                    }
                                    catch (Exception exc)
                                    {
                                        MessageBox.Show(exc.Message + "\n" + gridColumn.Name, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                }
                            }
                        }
                        // The new space joins the HVAC-ID cache under its id value so that its row
                        // is tinted. A space whose id has no value is not cached.
                        Parameter hVACIDParameter = s.get_Parameter(RoomSpaceGlobalParameters.parameterName_HVACId);
                        if (_spacesWithHVACID != null)
                        {
                            if (hVACIDParameter.HasValue)
                            {
                                if (!_spacesWithHVACID.ContainsKey(hVACIDParameter.AsString()))
                                {
                                    List<Space> lst = new List<Space>();
                                    lst.Add(s);
                                    _spacesWithHVACID.Add(hVACIDParameter.AsString(), lst);
                                }
                                else
                                {
                                    _spacesWithHVACID[hVACIDParameter.AsString()].Add(s);
                                }
                            }
                        }

                        if (roomAtPoint != null)
                        {
                            AssignRoomNameNumberComments(roomAtPoint, s);
                        }
                    }
                }
                _document.Regenerate();

                // No-room branch: the level under the point is checked, and the space may be
                // recreated on another level before its limits and values are set.
                if (roomAtPoint == null)
                {
                    // False means the user cancelled the configuration dialog that the check
                    // opened.
                    if (!CheckForLevelInPlacingPoint(s))
                    {
                        return RoomSpaceGlobalParameters.ExitCodesForSpace.Fail;
                    }

                    // A level change makes the first space obsolete. It is deleted and a new one
                    // is created at the same X and Y on the updated InsertionLevel.
                    if (_reinsertSpace)
                    {
                        if (s != null)
                        {
                            _document.Delete(s.Id);
                        }
                        s = null;

                        s = _commandData.Application.ActiveUIDocument.Document.Create.NewSpace(InsertionLevel, roomLocationUV);

                        _document.Regenerate();
                    }

                    SpatialElementBoundaryOptions opt = new SpatialElementBoundaryOptions();
                    IList<IList<BoundarySegment>> boundarySegs = s.GetBoundarySegments(opt);

                    // A space with no boundary segments is not enclosed. The user is told and None
                    // is returned instead of Ok.
                    if (boundarySegs == null || boundarySegs.Count < 1)
                    {
                        MessageBox.Show(Localization.GetString("messageNoBoundaryForSpace"), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return RoomSpaceGlobalParameters.ExitCodesForSpace.None;
                    }

                    // The configured upper limit and offsets apply here. The offsets are converted
                    // from display to internal units, and failed assignments are skipped.
                    if (UpperLimit != null)
                    {
                        s.UpperLimit = UpperLimit;
                    }

                    try
                    {
                        double value1 = MyUnit.CovertToAPI(limitOffsetFromRoom, _document, UnitType.UT_Length);
                        s.LimitOffset = value1;
                    }
                    catch
                    {
                    }

                    try
                    {
                        double value2 = MyUnit.CovertToAPI(baseOffsetFromRoom, _document, UnitType.UT_Length);
                        s.BaseOffset = value2;
                    }
                    catch
                    {
                    }

                    try
                    {
                        // Refreshes the active view and regenerates the document; failures are
                        // ignored.
                        _commandData.Application.ActiveUIDocument.RefreshActiveView();
                        _commandData.Application.ActiveUIDocument.Document.Regenerate();
                    }
                    catch
                    {
                    }

                    if (s != null)
                    {
                        foreach (DataGridViewColumn gridColumn in dataReader.bidBrowser.dataGridView.Columns)
                        {
                            if (!gridColumn.Name.ToLower().Equals(DataReaderGlobalParameters.columnName_Guid.ToLower()) && !dataReader.bidBrowser.GroupFields.Contains(gridColumn.Name) && gridColumn.Visible)
                            {
                                Parameter s1 = s.get_Parameter(gridColumn.Name);

                                if (s1 != null)
                                {
                                    try
                                    {
                                        SetParameterFromDataGridView(s1, gridColumn.Name, selectedRow.Cells[gridColumn.Name].Value);
                                    }
                                    catch (Exception exc)
                                    {
                                        MessageBox.Show(exc.Message + "\n" + gridColumn.Name, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                }
                            }
                        }
                        Parameter hVACIDParameter = s.get_Parameter(RoomSpaceGlobalParameters.parameterName_HVACId);
                        if (_spacesWithHVACID != null)
                        {
                            if (hVACIDParameter.HasValue)
                            {
                                if (!_spacesWithHVACID.ContainsKey(hVACIDParameter.AsString()))
                                {
                                    List<Space> lst = new List<Space>();
                                    lst.Add(s);
                                    _spacesWithHVACID.Add(hVACIDParameter.AsString(), lst);
                                }
                                else
                                {
                                    _spacesWithHVACID[hVACIDParameter.AsString()].Add(s);
                                }
                            }
                        }

                        if (roomAtPoint != null)
                        {
                            AssignRoomNameNumberComments(roomAtPoint, s);
                        }
                    }

                    // GoToView is returned once and the flag is cleared, so the next insert
                    // returns Ok.
                    if (GoToLevelView)
                    {
                        GoToLevelView = false;
                        return RoomSpaceGlobalParameters.ExitCodesForSpace.GoToView;
                    }

                    return RoomSpaceGlobalParameters.ExitCodesForSpace.Ok;
                }
                else
                {
                    return RoomSpaceGlobalParameters.ExitCodesForSpace.Ok;
                }
            }
            catch (Exception exc)
            {
                // Any unhandled failure clears the picked point, shows the message and returns
                // Fail.
                _pickedPoint = null;
                MessageBox.Show(exc.Message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return RoomSpaceGlobalParameters.ExitCodesForSpace.Fail;
            }
        }

        /// <summary>
        /// Configurations the form invoke.
        /// </summary>
        private void ConfigurationFormInvoke()
        {
            ConfigurationPlaceRoomSpaceForm configurationForm;

            while (true)
            {
                configurationForm = new ConfigurationPlaceRoomSpaceForm(_commandData, _configurationFormName,
                    _configurationFile);

                if (InsertionLevel != null)
                {
                    configurationForm.InsertionLevel = InsertionLevel;
                }
                else
                {
                    configurationForm.InsertionLevel = _commandData.Application.ActiveUIDocument.ActiveView.GenLevel;
                }

                if (UpperLimit != null)
                {
                    configurationForm.UpperLimit = UpperLimit;
                }

                if (useUpperLimit)
                {
                    configurationForm.useUpperLimit = true;
                }

                configurationForm.BaseOffset = BaseOffset;
                configurationForm.LimitOffset = LimitOffset;

                DialogResult dr = configurationForm.ShowDialog();

                if (dr == DialogResult.OK)
                {
                    useUpperLimit = false;
                    InsertionLevel = configurationForm.InsertionLevel;
                    UpperLimit = configurationForm.UpperLimit;
                    LimitOffset = configurationForm.LimitOffset;
                    BaseOffset = configurationForm.BaseOffset;
                    defaultH = configurationForm._defaultH;
                    CommonFunctions.SetFullVisibilityForCategory(_commandData);
                    GoToLevelView = configurationForm.GoToLevelView;

                    configurationForm.Close();
                    return;
                }
                else
                {
                    if (dr == DialogResult.Yes)
                    {
                        useUpperLimit = false;
                        Document doc = _commandData.Application.ActiveUIDocument.Document;
                        Autodesk.Revit.UI.UIDocument UIDoc = new Autodesk.Revit.UI.UIDocument(doc);
                        try
                        {
                            Reference pickedReference = null;
                            pickedReference = UIDoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element);

                            Element selectedElement = doc.GetElement(pickedReference);
                            Level foundLevel = ElementInfoCS.GetLevel(selectedElement);

                            while (foundLevel == null)
                            {
                                MessageBox.Show(Localization.GetString("messageNoLevel"), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);

                                pickedReference = null;
                                pickedReference = UIDoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element);

                                selectedElement = doc.GetElement(pickedReference);
                                foundLevel = ElementInfoCS.GetLevel(selectedElement);
                            }

                            configurationForm.InsertionLevel = foundLevel;
                            InsertionLevel = foundLevel;
                            configurationForm.Close();
                        }
                        catch
                        {
                            useUpperLimit = false;
                            configurationForm.Close();
                        }
                    }
                    else
                    {
                        useUpperLimit = false;

                        _cancelInsert = true;
                        configurationForm.Close();
                        break;
                    }
                }
            }

            useUpperLimit = false;
            _cancelInsert = true;
            configurationForm.Close();
        }

        /// <summary>
        /// Handles the Click event of the buttonAutomaticalyInsert control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void buttonAutomaticalyInsert_Click(object sender, EventArgs e)
        {
            // Runs only when the table has rows. The colours are refreshed after placing.
            if (dataReader.bidBrowser.DataTable != null && dataReader.bidBrowser.DataTable.Rows.Count > 0)
            {
                CommonFunctions.SetFullVisibilityForCategory(_commandData);
                AutomaticalyPlaceSpaces();
                ColorInsertedSpaces();
            }
        }

        /// <summary>
        /// Automaticalies the place spaces.
        /// </summary>
        public void AutomaticalyPlaceSpaces(bool messageWithConfirmation = false)
        {
            // Reset first, so every early exit leaves it false.
            confirmInsertion = false;

            if (dataReader.bidBrowser.DataTable != null && dataReader.bidBrowser.DataTable.Rows.Count > 0)
            {
                Dictionary<string, List<Room>> roomsWithHVACID = new Dictionary<string, List<Room>>();

                try
                {
                    // Without an HVAC-ID column nothing is placed and no message appears.
                    if (dataReader.bidBrowser.DataTable.Columns.Contains(RoomSpaceGlobalParameters.parameterName_HVACId))
                    {
                        _documentsInfo = null;

                        // Fills roomsWithHVACID from the model and returns how many rooms lack an
                        // id. The summary reports that count.
                        int rooomsWithoutHvacId = CommonFunctions.ExtractExistingRooms(_document, roomsWithHVACID);

                        // DocumentsInfo is read right after ExtractExistingRooms, which fills it,
                        // so rooms in linked documents can be resolved to their link instance.
                        _documentsInfo = CommonFunctions.DocumentsInfo;

                        // Rooms that already have a space at their location are dropped before any
                        // placement.
                        RemoveRoomsWithSpaces(roomsWithHVACID);
                        int spaceInserted = 0;

                        if (roomsWithHVACID != null && roomsWithHVACID.Count > 0)
                        {
                            if (forCreationParamDefs != null && forCreationParamDefs.Count > 0)
                            {
                                CreateSharedParametersFromColumns();
                            }

                            try
                            {
                                bool confirmInv = true;

                                // Rows are walked in table order. Each row with a non-empty id
                                // places spaces for every remaining room with that id. A second
                                // row with the same id revisits the same rooms; the space-at-point
                                // probe in PlaceSpaceForRoom keeps it from placing again, so the
                                // first row's values win.
                                foreach (DataRow row in dataReader.bidBrowser.DataTable.Rows)
                                {
                                    string hvacId = row[RoomSpaceGlobalParameters.parameterName_HVACId].ToString();
                                    if (!string.IsNullOrEmpty(hvacId) && roomsWithHVACID.ContainsKey(hvacId))
                                    {
                                        foreach (Room r in roomsWithHVACID[hvacId])
                                        {
                                            if (roomsWithHVACID.ContainsKey(hvacId))
                                            {
                                                if (r != null && r.Level != null)
                                                {
                                                    Instance documentInstance;
                                                    Level roomLevel;
                                                    ExtractLevelForRoomAndDocumentInstance(r, out documentInstance, out roomLevel);

                                                    // As in PlaceSpaceForRoom, a found level is swapped
                                                    // for the host level at the same elevation.
                                                    if (roomLevel != null)
                                                    {
                                                        try
                                                        {
                                                            roomLevel = CommonFunctions.GetLevelByElevation(r.Level.Elevation, false, _document);
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }

                                                    if (roomLevel != null)
                                                    {
                                                        spaceInserted = PlaceSpaceForRoom(spaceInserted, row, r);
                                                    }
                                                    else
                                                    {
                                                        // For a room without a level: Cancel stops the run
                                                        // with confirmInsertion false and no summary. Yes
                                                        // skips the room and suppresses further prompts. No
                                                        // skips it and keeps prompting.
                                                        if (confirmInv)
                                                        {
                                                            DialogResult dr = MessageBox.Show(String.Format(Localization.GetString("messageLevelForRoomNotFoundYesNoCancel"), r.Name, r.Id.IntegerValue),
                                                            ConfigAppDomain.GetComponentName(), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Information);

                                                            if (dr == DialogResult.Cancel)
                                                            {
                                                                confirmInsertion = false;
                                                                return;
                                                            }
                                                            else
                                                            {
                                                                if (dr == DialogResult.Yes)
                                                                {
                                                                    confirmInv = false;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // The summary reports spaces placed and rooms without an id. In
                                // confirmation mode, OK sets confirmInsertion.
                                if (!messageWithConfirmation)
                                {
                                    MessageBox.Show(String.Format(Localization.GetString("messageInsertedSpaces"), spaceInserted, rooomsWithoutHvacId),
                                            _formName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }
                                else
                                {
                                    if (MessageBox.Show(String.Format(Localization.GetString("messageInsertedSpaces"), spaceInserted, rooomsWithoutHvacId),
                                            _formName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
                                    {
                                        confirmInsertion = true;
                                    }
                                }

                                SetColors();
                                ColorInsertedSpaces();
                            }
                            catch (Exception exc)
                            {
                                MessageBox.Show(exc.Message, Localization.GetString("messageBoxCaptionError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                        else
                        {
                            // When no candidate rooms remain, the summary reports zero placed.
                            MessageBox.Show(String.Format(Localization.GetString("messageInsertedSpaces"), 0, rooomsWithoutHvacId),
                                        _formName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
                catch
                {
                }
                ColorInsertedSpaces();
            }
        }

        /// <summary>
        /// Filters each id's room list in place. It removes rooms with no point location and rooms
        /// whose raised location point already lies in a space in any loaded document.
        /// </summary>
        private void RemoveRoomsWithSpaces(Dictionary<string, List<Room>> roomsWithHVACID)
        {
            List<Document> docs = null;

            try
            {
                docs = DocumentManager.GetAllDocuments(_document);
            }
            catch
            {
            }

            foreach (KeyValuePair<string, List<Room>> zmz in roomsWithHVACID)
            {
                if (zmz.Value != null && zmz.Value.Count > 0)
                {
                    // An exception ends filtering for that id's list only; the other lists are
                    // still processed.
                    try
                    {
                        for (int i = 0; i < zmz.Value.Count; i++)
                        {
                            Room currentRoom = zmz.Value[i];

                            if (currentRoom != null && currentRoom.Location != null && currentRoom.Location is LocationPoint)
                            {
                                XYZ midP = ((LocationPoint)currentRoom.Location).Point;
                                // The probe is raised 0.5 internal units above the room point, the
                                // same offset the other space checks use.
                                midP = new XYZ(midP.X, midP.Y, midP.Z + 0.5);

                                // With no document list, only the host document is searched.
                                if (docs == null || (docs != null && docs.Count == 0))
                                {
                                    docs = new List<Document>();
                                    docs.Add(_document);
                                }

                                foreach (Document doc in docs)
                                {
                                    if (doc != null)
                                    {
                                        Space s = doc.GetSpaceAtPoint(midP);

                                        if (s != null)
                                        {
                                            // After each removal the index restarts at 0, so the
                                            // list is scanned again from the start. With A, B, C
                                            // and a space in B, B is removed, then A and C are
                                            // checked again.
                                            zmz.Value.RemoveAt(i);
                                            i = -1;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                zmz.Value.RemoveAt(i);
                                i = -1;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Places the space for room.
        /// </summary>
        /// <param name="spaceInserted">The space inserted.</param>
        /// <param name="row">The row.</param>
        /// <param name="r">The r.</param>
        private int PlaceSpaceForRoom(int spaceInserted, DataRow row, Room r)
        {
            // Returns spaceInserted plus one when a space is created and kept. The count comes
            // back unchanged when the room is skipped, already has a space, yields an unbounded
            // space, or throws.
            try
            {
                Instance documentInstance;
                Level roomLevel;
                // Finds the link instance that holds the room, if any, together with the room's
                // level.
                ExtractLevelForRoomAndDocumentInstance(r, out documentInstance, out roomLevel);

                // A found level is swapped for the host level at the elevation of the room's
                // level. If that lookup throws, the first level is kept.
                if (roomLevel != null)
                {
                    try
                    {
                        roomLevel = CommonFunctions.GetLevelByElevation(r.Level.Elevation, false, _document);
                    }
                    catch
                    {
                    }
                }

                if (roomLevel != null)
                {
                    UV roomLocationUV = null;
                    XYZ roomLocation = null;

                    // Host rooms use their location point as it is. Linked rooms are shifted by
                    // the link transform's origin: point 10, 20 with origin 100, 0 gives 110, 20.
                    if (documentInstance == null)
                    {
                        roomLocationUV = new UV(((LocationPoint)r.Location).Point.X, ((LocationPoint)r.Location).Point.Y);
                        roomLocation = new XYZ(((LocationPoint)r.Location).Point.X, ((LocationPoint)r.Location).Point.Y, ((LocationPoint)r.Location).Point.Z);
                    }
                    else
                    {
                        Transform transform = documentInstance.GetTransform();

                        if (transform != null && transform.Origin != null)
                        {
                            roomLocationUV = new UV(((LocationPoint)r.Location).Point.X + transform.Origin.X,
                                ((LocationPoint)r.Location).Point.Y + transform.Origin.Y);

                            roomLocation = new XYZ(((LocationPoint)r.Location).Point.X + transform.Origin.X,
                                ((LocationPoint)r.Location).Point.Y + transform.Origin.Y, ((LocationPoint)r.Location).Point.Z + transform.Origin.Z);
                        }
                        else
                        {
                            roomLocationUV = new UV(((LocationPoint)r.Location).Point.X,
                                ((LocationPoint)r.Location).Point.Y);
                            roomLocation = new XYZ(((LocationPoint)r.Location).Point.X, ((LocationPoint)r.Location).Point.Y, ((LocationPoint)r.Location).Point.Z);
                        }
                    }

                    List<Document> docs = null;

                    try
                    {
                        // The existence probe is raised 0.5 above the room point. If any loaded
                        // document has a space there, the room is skipped and the count returned
                        // unchanged.
                        docs = DocumentManager.GetAllDocuments(_document);

                        roomLocation = new XYZ(
                            roomLocation.X, roomLocation.Y, roomLocation.Z + 0.5);

                        if (docs == null || (docs != null && docs.Count == 0))
                        {
                            docs = new List<Document>();
                            docs.Add(_document);
                        }

                        foreach (Document doc in docs)
                        {
                            if (doc != null)
                            {
                                Autodesk.Revit.DB.Mechanical.Space s = doc.GetSpaceAtPoint(roomLocation);
                                if (s != null)
                                {
                                    return spaceInserted;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }

                    // Creates the space at the room's X and Y on the resolved host level.
                    Autodesk.Revit.DB.Mechanical.Space newSpace = _document.Create.NewSpace(roomLevel, roomLocationUV);

                    try
                    {
                        // The room's upper limit is mapped to the host level at its elevation. A
                        // failure leaves the space's default upper limit.
                        if (r.UpperLimit != null)
                        {
                            Level roomUpperLimit = CommonFunctions.GetLevelByElevation(r.UpperLimit.Elevation, false, _document);
                            if (roomUpperLimit != null)
                            {
                                newSpace.UpperLimit = roomUpperLimit;
                            }
                        }
                    }
                    catch
                    {
                    }

                    try
                    {
                        double roomLimitOffset = r.LimitOffset;

                        // Without an upper limit, the limit offset is the room height plus the
                        // base offset: a height of 9 and a base offset of 1 give 10.
                        if (newSpace.UpperLimit == null)
                        {
                            double limit = 0d;
                            Parameter limitOffset = r.get_Parameter(BuiltInParameter.ROOM_HEIGHT);

                            if (limitOffset != null)
                            {
                                limit = limitOffset.AsDouble() + r.BaseOffset;
                                roomLimitOffset = limit;
                            }
                        }

                        newSpace.LimitOffset = roomLimitOffset;
                    }
                    catch
                    {
                    }

                    try
                    {
                        newSpace.BaseOffset = r.BaseOffset;
                    }
                    catch
                    {
                    }

                    // Regenerates before the boundary check so the new space's boundary reflects
                    // the model.
                    _document.Regenerate();

                    SpatialElementBoundaryOptions opt = new SpatialElementBoundaryOptions();

                    IList<IList<BoundarySegment>> boundarySegs = null;

                    try
                    {
                        boundarySegs = newSpace.GetBoundarySegments(opt);

                        // An unbounded space is deleted and the room counts as not placed. If
                        // reading the boundaries throws, the space is kept.
                        if (boundarySegs == null || boundarySegs.Count < 1)
                        {
                            _document.Delete(newSpace.Id);
                            return spaceInserted;
                        }
                    }
                    catch
                    {
                    }

                    // Values come from the DataRow fields of visible, non-GUID, non-grouping
                    // columns that have a same-named space parameter.
                    foreach (DataGridViewColumn gridColumn in dataReader.bidBrowser.dataGridView.Columns)
                    {
                        if (!gridColumn.Name.ToLower().Equals(DataReaderGlobalParameters.columnName_Guid.ToLower()) && !dataReader.bidBrowser.GroupFields.Contains(gridColumn.Name) && gridColumn.Visible)
                        {
                            Parameter s1 = newSpace.get_Parameter(gridColumn.Name);

                            if (s1 != null)
                            {
                                try
                                {
                                    SetParameterFromDataGridView(s1, gridColumn.Name, row[gridColumn.Name]);
                                }
                                catch (Exception exc)
                                {
                                    MessageBox.Show(exc.Message + "\n" + gridColumn.Name, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                        }
                    }

                    if (r != null && newSpace != null)
                    {
                        // Room name, number, comments and department are copied after the row
                        // values, so they override any same-named column values.
                        AssignRoomNameNumberComments(r, newSpace);
                    }

                    spaceInserted = spaceInserted + 1;

                    // The space is cached under its HVAC-ID so that its row is tinted.
                    Parameter hVACIDParameter = newSpace.get_Parameter(RoomSpaceGlobalParameters.parameterName_HVACId);
                    if (_spacesWithHVACID != null)
                    {
                        if (hVACIDParameter.HasValue)
                        {
                            if (!_spacesWithHVACID.ContainsKey(hVACIDParameter.AsString()))
                            {
                                List<Space> lst = new List<Space>();
                                lst.Add(newSpace);
                                _spacesWithHVACID.Add(hVACIDParameter.AsString(), lst);
                            }
                            else
                            {
                                _spacesWithHVACID[hVACIDParameter.AsString()].Add(newSpace);
                            }
                        }
                    }
                }
                else
                {
                    MessageBox.Show(String.Format(Localization.GetString("messageLevelForRoomNotFound"), r.Name, r.Id.IntegerValue),
                            ConfigAppDomain.GetComponentName(), MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                }
            }
            catch (Exception exc)
            {
                string s = exc.Message;
            }

            return spaceInserted;
        }

        /// <summary>
        /// Extracts the level for room.
        /// </summary>
        /// <param name="r">The r.</param>
        /// <param name="documentInstance">The document instance.</param>
        /// <param name="roomLevel">The room level.</param>
        private void ExtractLevelForRoomAndDocumentInstance(Room r, out Instance documentInstance, out Level roomLevel)
        {
            documentInstance = null;
            // A room belongs to a link when its document title matches an entry's title, ignoring
            // case. The first match that has an instance wins.
            if (_documentsInfo != null && r != null && r.Document != null && r.Document.Title != null)
            {
                foreach (LinkedDocumentInformation info in _documentsInfo)
                {
                    if (r.Document.Title.ToLower().Equals(info.documentTitle.ToLower()) && info.instance != null)
                    {
                        documentInstance = info.instance;

                        break;
                    }
                }
            }

            roomLevel = null;
            try
            {
                // Host rooms take the level from ElementInfoCS, or else the room's own level.
                // Linked rooms take the host level found from the room's location point.
                if (documentInstance == null)
                {
                    roomLevel = ElementInfoCS.GetLevel(r);
                    if (roomLevel == null && r.Level != null)
                    {
                        roomLevel = r.Level;
                    }
                }
                else
                {
                    roomLevel = CommonFunctions.GetLevelFromStartPoint(((LocationPoint)r.Location).Point, _document);
                }
            }
            catch (Exception)
            {
                // Any failure yields a null level, which the callers treat as level not found.
                roomLevel = null;
            }
        }

        /// <summary>
        /// Assigns the room name number comments.
        /// </summary>
        /// <param name="r">The r.</param>
        /// <param name="s">The s.</param>
        private static void AssignRoomNameNumberComments(Room r, Autodesk.Revit.DB.Mechanical.Space s)
        {
            // Works only through parameters of the two elements, so it needs no form state.
            Parameter roomNameParameter = r.get_Parameter(BuiltInParameter.ROOM_NAME);
            Parameter roomNumberParameter = r.get_Parameter(BuiltInParameter.ROOM_NUMBER);
            Parameter roomCommentsParameter = r.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
            Parameter roomDepartmentParameter = r.get_Parameter(BuiltInParameter.ROOM_DEPARTMENT);
            // The space's department is looked up by the built-in parameter's label text, while
            // the room's department is read by the built-in id.
            string department = LabelUtils.GetLabelFor(BuiltInParameter.ROOM_DEPARTMENT);

            Parameter spaceNameParameter = s.get_Parameter(BuiltInParameter.ROOM_NAME);
            Parameter spaceNumberParameter = s.get_Parameter(BuiltInParameter.ROOM_NUMBER);
            Parameter spaceCommentsParameter = s.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
            Parameter spaceDepartmentParameter = s.get_Parameter(department);

            Parameter ridParameter = r.get_Parameter(RoomSpaceGlobalParameters.parameterName_HVACId);
            Parameter sridParameter = s.get_Parameter(RoomSpaceGlobalParameters.parameterName_HVACId);

            // Each copy runs on its own and its failure is ignored, so one read-only parameter
            // does not block the others.
            if (roomNameParameter != null && spaceNameParameter != null)
            {
                try
                {
                    spaceNameParameter.Set(roomNameParameter.AsString());
                }
                catch
                {
                }
            }
            if (roomNumberParameter != null && spaceNumberParameter != null)
            {
                try
                {
                    spaceNumberParameter.Set(roomNumberParameter.AsString());
                }
                catch
                {
                }
            }
            if (roomCommentsParameter != null && spaceCommentsParameter != null)
            {
                try
                {
                    spaceCommentsParameter.Set(roomCommentsParameter.AsString());
                }
                catch
                {
                }
            }
            try
            {
                // The department is copied only when both parameters store strings.
                if (roomDepartmentParameter != null && spaceDepartmentParameter != null && roomDepartmentParameter.StorageType == StorageType.String && spaceDepartmentParameter.StorageType == StorageType.String)
                {
                    try
                    {
                        spaceDepartmentParameter.Set(roomDepartmentParameter.AsString());
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            if (ridParameter != null && sridParameter != null)
            {
                try
                {
                    // This writes back to the room: when the room's HVAC-ID text is 0 or 0.0, the
                    // room takes the space's id. For example, room 0 and space H12 leave the room
                    // with H12.
                    if (ridParameter.AsString().ToLower().Equals("0".ToLower()) || ridParameter.AsString().ToLower().Equals("0.0".ToLower()))
                    {
                        ridParameter.Set(sridParameter.AsString());
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Places the space for room.
        /// </summary>
        /// <param name="spaceInserted">The space inserted.</param>
        /// <param name="row">The row.</param>
        /// <param name="r">The r.</param>
        private int PlaceSpaceForRoom(int spaceInserted,DataGridViewRow row, Room r)
        {
            // Counterpart of the DataRow overload, with the same level, location, existence, limit
            // and boundary steps, but the values come from a grid row's cells.
            try
            {
                Instance documentInstance;
                Level roomLevel;
                ExtractLevelForRoomAndDocumentInstance(r, out documentInstance, out roomLevel);

                if (roomLevel != null)
                {
                    try
                    {
                        roomLevel = CommonFunctions.GetLevelByElevation(r.Level.Elevation, false, _document);
                    }
                    catch
                    {
                    }
                }
                if (roomLevel != null)
                {
                    UV roomLocationUV = null;
                    XYZ roomLocation = null;

                    // Same link handling: only the transform origin is added to the room point.
                    if (documentInstance == null)
                    {
                        roomLocationUV = new UV(((LocationPoint)r.Location).Point.X, ((LocationPoint)r.Location).Point.Y);
                        roomLocation = new XYZ(((LocationPoint)r.Location).Point.X, ((LocationPoint)r.Location).Point.Y, ((LocationPoint)r.Location).Point.Z);
                    }
                    else
                    {
                        Transform transform = documentInstance.GetTransform();

                        if (transform != null && transform.Origin != null)
                        {
                            roomLocationUV = new UV(((LocationPoint)r.Location).Point.X + transform.Origin.X,
                                ((LocationPoint)r.Location).Point.Y + transform.Origin.Y);

                            roomLocation = new XYZ(((LocationPoint)r.Location).Point.X + transform.Origin.X,
                                ((LocationPoint)r.Location).Point.Y + transform.Origin.Y, ((LocationPoint)r.Location).Point.Z + transform.Origin.Z);
                        }
                        else
                        {
                            roomLocationUV = new UV(((LocationPoint)r.Location).Point.X,
                                ((LocationPoint)r.Location).Point.Y);
                            roomLocation = new XYZ(((LocationPoint)r.Location).Point.X, ((LocationPoint)r.Location).Point.Y, ((LocationPoint)r.Location).Point.Z);
                        }
                    }

                    List<Document> docs = null;

                    // A space already at the raised room point in any document means no new space
                    // is created.
                    try
                    {
                        docs = DocumentManager.GetAllDocuments(_document);

                        roomLocation = new XYZ(
                            roomLocation.X, roomLocation.Y, roomLocation.Z + 0.5);

                        if (docs == null || (docs != null && docs.Count == 0))
                        {
                            docs = new List<Document>();
                            docs.Add(_document);
                        }

                        foreach (Document doc in docs)
                        {
                            if (doc != null)
                            {
                                Autodesk.Revit.DB.Mechanical.Space s = doc.GetSpaceAtPoint(roomLocation);
                                if (s != null)
                                {
                                    return spaceInserted;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }

                    // Created in the active UI document's document, which is the one held in
                    // _document unless the active document changed.
                    Autodesk.Revit.DB.Mechanical.Space newSpace = _commandData.Application.ActiveUIDocument.Document.Create.NewSpace(roomLevel, roomLocationUV);

                    try
                    {
                        if (r.UpperLimit != null)
                        {
                            Level roomUpperLimit = CommonFunctions.GetLevelByElevation(r.UpperLimit.Elevation, false, _document);
                            if (roomUpperLimit != null)
                            {
                                newSpace.UpperLimit = roomUpperLimit;
                            }
                        }
                    }
                    catch
                    {
                    }

                    try
                    {
                        double roomLimitOffset = r.LimitOffset;

                        // Same limit rule: height plus base offset when there is no upper limit.
                        if (newSpace.UpperLimit == null)
                        {
                            double limit = 0d;
                            Parameter limitOffset = r.get_Parameter(BuiltInParameter.ROOM_HEIGHT);

                            if (limitOffset != null)
                            {
                                limit = limitOffset.AsDouble() + r.BaseOffset;
                                roomLimitOffset = limit;
                            }
                        }

                        newSpace.LimitOffset = roomLimitOffset;
                    }
                    catch
                    {
                    }

                    try
                    {
                        newSpace.BaseOffset = r.BaseOffset;
                    }
                    catch
                    {
                    }

                    _document.Regenerate();

                    SpatialElementBoundaryOptions opt = new SpatialElementBoundaryOptions();

                    IList<IList<BoundarySegment>> boundarySegs = null;

                    try
                    {
                        boundarySegs = newSpace.GetBoundarySegments(opt);

                        // An unbounded space is removed and not counted.
                        if (boundarySegs == null || boundarySegs.Count < 1)
                        {
                            _document.Delete(newSpace.Id);
                            return spaceInserted;
                        }
                    }
                    catch
                    {
                    }

                    foreach (DataGridViewColumn gridColumn in dataReader.bidBrowser.dataGridView.Columns)
                    {
                        if (!gridColumn.Name.ToLower().Equals(DataReaderGlobalParameters.columnName_Guid.ToLower()) && !dataReader.bidBrowser.GroupFields.Contains(gridColumn.Name) && gridColumn.Visible)
                        {
                            Parameter s1 = newSpace.get_Parameter(gridColumn.Name);

                            if (s1 != null)
                            {
                                try
                                {
                                    // Values come from the grid cells rather than DataRow fields.
                                    SetParameterFromDataGridView(s1, gridColumn.Name, row.Cells[gridColumn.Name].Value);
                                }
                                catch (Exception exc)
                                {
                                    MessageBox.Show(exc.Message + "\n" + gridColumn.Name, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                        }
                    }

                    if (r != null && newSpace != null)
                    {
                        AssignRoomNameNumberComments(r, newSpace);
                    }

                    spaceInserted = spaceInserted + 1;

                    Parameter hVACIDParameter = newSpace.get_Parameter(RoomSpaceGlobalParameters.parameterName_HVACId);
                    if (_spacesWithHVACID != null)
                    {
                        if (hVACIDParameter.HasValue)
                        {
                            if (!_spacesWithHVACID.ContainsKey(hVACIDParameter.AsString()))
                            {
                                List<Autodesk.Revit.DB.Mechanical.Space> lst = new List<Autodesk.Revit.DB.Mechanical.Space>();
                                lst.Add(newSpace);
                                _spacesWithHVACID.Add(hVACIDParameter.AsString(), lst);
                            }
                            else
                            {
                                _spacesWithHVACID[hVACIDParameter.AsString()].Add(newSpace);
                            }
                        }
                    }
                }
                else
                {
                    // When no level is found, the room is reported and the count is returned
                    // unchanged.
                    MessageBox.Show(String.Format(Localization.GetString("messageLevelForRoomNotFound"), r.Name, r.Id.IntegerValue),
                            ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception exc)
            {
                string s = exc.Message;
            }

            return spaceInserted;
        }

        private void RemoveRoomsWithSpacesByRoomNumber(Dictionary<string, List<Room>> roomsWithHVACID)
        {
            List<string> numbers = new List<string>();

            foreach (KeyValuePair<string, List<Space>> zmz in _spacesWithHVACID)
            {
                List<Space> spaces = zmz.Value;

                if (spaces != null)
                {
                    foreach (Space sp in spaces)
                    {
                        if (sp != null)
                        {
                            Parameter numberPar = sp.get_Parameter(BuiltInParameter.ROOM_NUMBER);

                            if (numberPar != null && numberPar.HasValue && numberPar.StorageType == StorageType.String)
                            {
                                numbers.Add(numberPar.AsString());
                            }
                        }
                    }
                }
            }

            foreach (KeyValuePair<string, List<Room>> zmz in roomsWithHVACID)
            {
                List<Room> rooms = zmz.Value;

                if (rooms != null)
                {
                    for (int i = 0; i < rooms.Count; i++)
                    {
                        Parameter numberPar = rooms[i].get_Parameter(BuiltInParameter.ROOM_NUMBER);
                        if (numberPar != null && numberPar.HasValue && numberPar.StorageType == StorageType.String)
                        {
                            if (numbers.Contains(numberPar.AsString()))
                            {
                                rooms.RemoveAt(i);
                                i = -1;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Handles the Click event of the buttonInsertBySelectedRoom control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void buttonInsertBySelectedRoom_Click(object sender, EventArgs e)
        {
            CommonFunctions.SetFullVisibilityForCategory(_commandData);

            if ((_selectedRooms == null) || (_selectedRooms != null && _selectedRooms.Count == 0))
            {
                if (MessageBox.Show(Localization.GetString("messagePleaseSelectOneRoom"),
                    ConfigAppDomain.GetComponentName(), MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
                {
                    RoomSelectionInvoked = true;

                    ExitCode = "NoRoomSelected";
                    DialogResult = DialogResult.Yes;
                    Close();
                }
            }
            else
            {
                InsertSpacesBySelectedRooms();
            }
        }

        /// <summary>
        /// Inserts the spaces by selected rooms.
        /// </summary>
        public int InsertSpacesBySelectedRooms(bool showMessage = true)
        {
            // Returns the number of spaces placed, which is zero when any precondition fails.
            int spaceInserted = 0;

            List<Document> docs = null;

            try
            {
                // Document list for the existing-space probe. If the call fails or the list is
                // empty, only the host document is searched.
                docs = DocumentManager.GetAllDocuments(_document);
            }
            catch
            {
            }

            // Needs selected rooms with ids, a table with rows and an HVAC-ID column. With no
            // selection, or an empty table that has the column, it returns zero and shows no
            // message.
            if (_selectedRooms != null && _selectedRooms.Count > 0 && dataReader.bidBrowser.DataTable != null && dataReader.bidBrowser.DataTable.Rows.Count > 0 && dataReader.bidBrowser.DataTable.Columns.Contains(RoomSpaceGlobalParameters.parameterName_HVACId))
            {
                if (forCreationParamDefs != null && forCreationParamDefs.Count > 0)
                {
                    CreateSharedParametersFromColumns();
                }

                // counter is the number of selected rooms that have an id, and the summary uses it
                // as the total: for example, 3 placed of 5.
                int counter = 0;
                foreach (KeyValuePair<string, List<Room>> zmz in _selectedRooms)
                {
                    List<Room> lst = zmz.Value;
                    if (lst != null && lst.Count > 0)
                    {
                        foreach (Room r in lst)
                        {
                            if (r != null)
                            {
                                counter = counter + 1;
                            }
                        }
                    }
                }

                try
                {
                    // Collects every HVAC-ID in the table, so selected rooms whose id the table
                    // lacks can be set aside.
                    HashSet<string> hashIDInTable = new HashSet<string>();
                    for (int i = 0; i < dataReader.bidBrowser.DataTable.Rows.Count; i++)
                    {
                        if (!hashIDInTable.Contains(dataReader.bidBrowser.DataTable.Rows[i][RoomSpaceGlobalParameters.parameterName_HVACId].ToString()))
                        {
                            hashIDInTable.Add(dataReader.bidBrowser.DataTable.Rows[i][RoomSpaceGlobalParameters.parameterName_HVACId].ToString());
                        }
                    }

                    // Those rooms are appended to the without-id list, which the insert-by-room OK
                    // handler later fills from one chosen row; they get no space here.
                    foreach (KeyValuePair<string, List<Room>> zmz in _selectedRooms)
                    {
                        if (zmz.Key != null && !hashIDInTable.Contains(zmz.Key))
                        {
                            foreach (Room r in zmz.Value)
                            {
                                if (r != null)
                                {
                                    _selectedRoomsWithoutHvacID.Add(r);
                                }
                            }
                        }
                    }
                    // For each row whose id is a selected key, every room with that id is a
                    // candidate.
                    foreach (DataRow row in dataReader.bidBrowser.DataTable.Rows)
                    {
                        string hvacId = row[RoomSpaceGlobalParameters.parameterName_HVACId].ToString();
                        if (_selectedRooms.ContainsKey(hvacId))
                        {
                            List<Room> lst = _selectedRooms[hvacId];
                            if (lst != null && lst.Count > 0)
                            {
                                foreach (Room r in lst)
                                {
                                    if (r != null)
                                    {
                                        bool canPlaceRoom = true;

                                        try
                                        {
                                            // Rooms without a point location, or with a space
                                            // already at their raised point, are skipped. If the
                                            // probe itself fails, the room stays placeable.
                                            if (r != null && r.Location != null && r.Location is LocationPoint)
                                            {
                                                XYZ midPoint = ((LocationPoint)r.Location).Point;
                                                midPoint = new XYZ(
                                                midPoint.X, midPoint.Y, midPoint.Z + 0.5);

                                                if (docs == null || (docs != null && docs.Count == 0))
                                                {
                                                    docs = new List<Document>();
                                                    docs.Add(_document);
                                                }

                                                foreach (Document doc in docs)
                                                {
                                                    if (doc != null)
                                                    {
                                                        Autodesk.Revit.DB.Mechanical.Space s = doc.GetSpaceAtPoint(midPoint);
                                                        if (s != null)
                                                        {
                                                            canPlaceRoom = false;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                canPlaceRoom = false;
                                            }
                                        }
                                        catch
                                        {
                                        }

                                        if (canPlaceRoom)
                                        {
                                            Instance documentInstance;
                                            Level roomLevel;
                                            ExtractLevelForRoomAndDocumentInstance(r, out documentInstance, out roomLevel);
                                            if (roomLevel != null)
                                            {
                                                try
                                                {
                                                    roomLevel = CommonFunctions.GetLevelByElevation(r.Level.Elevation, false, _document);
                                                }
                                                catch
                                                {
                                                }
                                            }
                                            if (roomLevel != null)
                                            {
                                                // PlaceSpaceForRoom repeats the level lookup and the
                                                // existence check before it creates the space.
                                                spaceInserted = PlaceSpaceForRoom(spaceInserted, row, r);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // showMessage lets the caller suppress the summary. The refresh and recolour
                    // run either way.
                    if (showMessage)
                    {
                        MessageBox.Show(String.Format(Localization.GetString("messageInsertedSpacesByRoom"), spaceInserted, counter), _formName,
                                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }

                    try
                    {
                        _commandData.Application.ActiveUIDocument.RefreshActiveView();
                        _commandData.Application.ActiveUIDocument.Document.Regenerate();
                    }
                    catch
                    {
                    }

                    try
                    {
                        SetColors();
                        ColorInsertedSpaces();
                    }
                    catch
                    {
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message, Localization.GetString("messageBoxCaptionError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else if (dataReader.bidBrowser.DataTable != null && !dataReader.bidBrowser.DataTable.Columns.Contains(RoomSpaceGlobalParameters.parameterName_HVACId))
            {
                // A table without the HVAC-ID column gets its own message.
                MessageBox.Show(Localization.GetString("messageColumnHVACIDMustExist")
                    , ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else if (dataReader.bidBrowser.DataTable == null)
            {
                // A missing table gets a separate message.
                MessageBox.Show(Localization.GetString("messageNoDataToProcess")
                    , ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            return spaceInserted;
        }

        /// <summary>
        /// Checks for level in placing point.
        /// </summary>
        /// <param name="placedSpace">The placed space.</param>
        private bool CheckForLevelInPlacingPoint(Autodesk.Revit.DB.Mechanical.Space placedSpace)
        {
            // Decides which level a space with no room belongs on by looking at elements around
            // it. It returns false only when the user cancels the configuration dialog it opens.
            _foundNewUpperLimit = null;
            // A null view gives the model bounding box. When there is no box, nothing is checked
            // and the method returns true.
            BoundingBoxXYZ bBox = placedSpace.get_BoundingBox(null);

            if (bBox != null)
            {
                // The search box reaches 1 unit either side of the centre in X and Y, and runs
                // from half the default height below the space's bottom up to its top. A default
                // height of 10 gives half 5, so a space from Z 0 to 8 is searched from -5 to 8.
                XYZ midP = 0.5 * (bBox.Min + bBox.Max);

                double half = MyUnit.CovertToAPI(defaultH,
                _document, UnitType.UT_Length) / 2;

                XYZ low = new XYZ(midP.X - 1, midP.Y - 1, bBox.Min.Z - half);
                XYZ high = new XYZ(midP.X + 1, midP.Y + 1, bBox.Max.Z);

                Outline o = new Outline(low, high);

                BoundingBoxIntersectsFilter filter = new BoundingBoxIntersectsFilter(o);

                Level foundLevel = null;
                // Searches the host and every other document that DocumentManager returns.
                List<Document> _documents = DocumentManager.GetAllDocuments(_document);
                List<Element> elementsOnLevels = new List<Element>();

                foreach (Document doc in _documents)
                {
                    if (doc != null)
                    {
                        FilteredElementCollector collector = new FilteredElementCollector(doc);
                        IList<Element> coll = collector.WherePasses(filter).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElements();

                        foreach (Element e in coll)
                        {
                            if (e != null)
                            {
                                // Floors, roofs, ceiling-and-floor elements and structural
                                // foundations that report a level are the candidates.
                                if (e is Floor || e is RoofBase || e is CeilingAndFloor || (e.Category != null && e.Category.Id != null && e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFoundation))
                                {
                                    if (e.Level != null)
                                    {
                                        elementsOnLevels.Add(e);
                                    }
                                }
                            }
                        }
                    }
                }

                if (elementsOnLevels != null && elementsOnLevels.Count > 0)
                {
                    double minDiff = double.MaxValue;

                    foreach (Element e in elementsOnLevels)
                    {
                        if (e != null)
                        {
                            Level l = ElementInfoCS.GetLevel(e);

                            if (l != null)
                            {
                                // Each candidate's level is mapped to the host level at the same
                                // elevation before distances are measured.
                                l = CommonFunctions.GetLevelByElevation(l.Elevation, true, _document);
                                double elevation = 0;

                                if (_currentLevel != null)
                                {
                                    elevation = l.Elevation - _currentLevel.Elevation;
                                }
                                else
                                {
                                    elevation = l.Elevation - InsertionLevel.Elevation;
                                }

                                // The level nearest the current level (by absolute difference)
                                // wins; a difference within 0.0001 always replaces the choice.
                                if (Math.Abs(elevation) < minDiff || (elevation > -0.0001 && elevation < 0.0001))
                                {
                                    minDiff = Math.Abs(elevation);
                                    foundLevel = l;
                                }
                            }
                        }
                    }
                }

                // No slab was found. The most common level among doors, or else windows, inside
                // the space's own box is used instead. A later document with doors or windows
                // overrides an earlier document's choice.
                if (foundLevel == null)
                {
                    foreach (Document doc in _documents)
                    {
                        if (doc != null)
                        {
                            // reframed min max bbox - only for boundigboxintersectsfilter
                            o = new Outline(bBox.Min, bBox.Max);

                            // refresh filter with refamed boundingbox
                            filter = new BoundingBoxIntersectsFilter(o);

                            FilteredElementCollector collector = new FilteredElementCollector(doc);
                            IList<Element> coll = collector.WherePasses(filter).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElements();

                            List<Element> _doors = new List<Element>();
                            List<Element> _windows = new List<Element>();

                            foreach (Element e in coll)
                            {
                                if (e != null && e.Category != null)
                                {
                                    if (e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                                    {
                                        _doors.Add(e);
                                    }
                                    else if (e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                                    {
                                        _windows.Add(e);
                                    }
                                }
                            }

                            if (_doors != null && _doors.Count > 0)
                            {
                                Dictionary<int, Level> _foundedLevels = new Dictionary<int, Level>();
                                Dictionary<int, int> _foundLevelsCount = new Dictionary<int, int>();

                                for (int i = 0; i < _doors.Count; i++)
                                {
                                    if (_doors[i] != null)
                                    {
                                        Level doorLevel = ElementInfoCS.GetLevel(_doors[i]);
                                        if (doorLevel != null && doorLevel.Id != null)
                                        {
                                            doorLevel = CommonFunctions.GetLevelByElevation(doorLevel.Elevation, true, _document);

                                            if (!_foundedLevels.ContainsKey(doorLevel.Id.IntegerValue))
                                            {
                                                _foundedLevels.Add(doorLevel.Id.IntegerValue, doorLevel);
                                                _foundLevelsCount.Add(doorLevel.Id.IntegerValue, 1);
                                            }
                                            else
                                            {
                                                _foundLevelsCount[doorLevel.Id.IntegerValue] = _foundLevelsCount[doorLevel.Id.IntegerValue] + 1;
                                            }
                                        }
                                    }
                                }

                                // Majority vote: doors on L1, L1 and L2 give counts of 2 and 1, so
                                // L1 wins. On a tie, the level met first in enumeration keeps the
                                // choice, because only a strictly higher count replaces it.
                                int _distinctLevelCount = 0;
                                foreach (KeyValuePair<int, int> kvp in _foundLevelsCount)
                                {
                                    if (kvp.Value > _distinctLevelCount)
                                    {
                                        _distinctLevelCount = kvp.Value;
                                        foundLevel = _foundedLevels[kvp.Key];
                                    }
                                }
                            }
                            else if (_windows != null && _windows.Count > 0)
                            {
                                Dictionary<int, Level> _foundedLevels = new Dictionary<int, Level>();
                                Dictionary<int, int> _foundLevelsCount = new Dictionary<int, int>();

                                for (int i = 0; i < _windows.Count; i++)
                                {
                                    if (_windows[i] != null)
                                    {
                                        Level windowLevel = ElementInfoCS.GetLevel(_windows[i]);
                                        if (windowLevel != null && windowLevel.Id != null)
                                        {
                                            windowLevel = CommonFunctions.GetLevelByElevation(windowLevel.Elevation, true, _document);

                                            if (!_foundedLevels.ContainsKey(windowLevel.Id.IntegerValue))
                                            {
                                                _foundedLevels.Add(windowLevel.Id.IntegerValue, windowLevel);
                                                _foundLevelsCount.Add(windowLevel.Id.IntegerValue, 1);
                                            }
                                            else
                                            {
                                                _foundLevelsCount[windowLevel.Id.IntegerValue] = _foundLevelsCount[windowLevel.Id.IntegerValue] + 1;
                                            }
                                        }
                                    }
                                }

                                // Windows are voted on the same way as doors.
                                int _distinctLevelCount = 0;
                                foreach (KeyValuePair<int, int> kvp in _foundLevelsCount)
                                {
                                    if (kvp.Value > _distinctLevelCount)
                                    {
                                        _distinctLevelCount = kvp.Value;
                                        foundLevel = _foundedLevels[kvp.Key];
                                    }
                                }
                            }
                        }
                    }
                }

                // When nothing was found at all, the current InsertionLevel is assumed.
                if (foundLevel == null)
                {
                    if (InsertionLevel != null)
                    {
                        foundLevel = InsertionLevel;
                    }
                }

                // Looks for the next level above the detected one and leaves the result in
                // _foundNewUpperLimit.
                LookForNewUpperLimit(bBox, midP, half, _documents, foundLevel);

                if (foundLevel != null && InsertionLevel != null)
                {
                    bool showConfig = false;

                    // With an upper limit found, the default height is compared with the real gap:
                    // a default of 10 and a gap of 12 leave -2, which triggers the dialog.
                    if (_foundNewUpperLimit != null)
                    {
                        useUpperLimit = true;
                        UpperLimit = _foundNewUpperLimit;

                        _insertionAndUpperHeight = MyUnit.CovertToAPI(defaultH,
                        _document, UnitType.UT_Length) - (_foundNewUpperLimit.Elevation - foundLevel.Elevation);

                        if (Math.Abs(_insertionAndUpperHeight) > 0.0001)
                        {
                            showConfig = true;
                        }
                    }

                    // If the level moved by more than 0.001, or the heights disagree,
                    // InsertionLevel becomes the detected level and its configuration is reloaded.
                    // That reload also replaces UpperLimit and the height difference.
                    if (Math.Abs(foundLevel.Elevation - InsertionLevel.Elevation) > 0.001 || Math.Abs(_insertionAndUpperHeight) > 0.0001)
                    {
                        InsertionLevel = foundLevel;
                        CalculateInformationForSpace();

                        // When the heights disagree, the dialog opens with the detected upper
                        // limit. OK asks InsertSpace to recreate the space; a cancel returns
                        // false.
                        if (Math.Abs(_insertionAndUpperHeight) > 0.0001 || showConfig)
                        {
                            _insertionAndUpperHeight = 0;
                            UpperLimit = null;

                            if (_foundNewUpperLimit != null)
                            {
                                useUpperLimit = true;
                                UpperLimit = _foundNewUpperLimit;
                            }

                            if (ConfigurationFormInvoke(true))
                            {
                                _reinsertSpace = true;
                                return true;
                            }

                            return false;
                        }

                        // The level changed and the heights match, so the space is recreated
                        // without asking.
                        _reinsertSpace = true;
                    }
                    else
                    {
                        // Level and height agree, so the space is kept as placed.
                        return true;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Looks for new upper limit.
        /// </summary>
        /// <param name="bBox">The bounding box.</param>
        /// <param name="midP">The middle point.</param>
        /// <param name="half">The half height.</param>
        /// <param name="_allDocs">The _all docs.</param>
        /// <param name="insertionCheckLevel">The insertion check level.</param>
        private void LookForNewUpperLimit(BoundingBoxXYZ bBox, XYZ midP, double half, List<Document> _allDocs, Level insertionCheckLevel)
        {
            // Searches a column above the space for slab-like elements whose level lies above
            // insertionCheckLevel, and stores the nearest such level as the new upper limit.
            XYZ low = null;
            XYZ high = null;

            // The half height is at least 5, so the column always reaches at least 50 units up.
            if (half < 5)
            {
                half = 5;
            }

            // The column starts at the picked point's Z when there is one, or else at the space's
            // bottom, and reaches 10 times half upward. Half 5 from Z 0 gives 0 to 50.
            if (_pickedPoint != null)
            {
                low = new XYZ(midP.X - 1, midP.Y - 1, _pickedPoint.Z);

                high = new XYZ(midP.X + 1, midP.Y + 1, _pickedPoint.Z + 10 * half);
            }
            else
            {
                low = new XYZ(midP.X - 1, midP.Y - 1, bBox.Min.Z);

                high = new XYZ(midP.X + 1, midP.Y + 1, bBox.Min.Z + 10 * half);
            }

            Outline o = new Outline(low, high);

            BoundingBoxIntersectsFilter filter = new BoundingBoxIntersectsFilter(o);

            Level foundLevel = null;
            List<Element> elementsOnLevels = new List<Element>();

            foreach (Document doc in _allDocs)
            {
                if (doc != null)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(doc);
                    IList<Element> coll = collector.WherePasses(filter).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElements();

                    foreach (Element e in coll)
                    {
                        if (e != null)
                        {
                            if (e is Floor || e is RoofBase || e is CeilingAndFloor || (e.Category != null && e.Category.Id != null && e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFoundation))
                            {
                                if (e.Level != null)
                                {
                                    elementsOnLevels.Add(e);
                                }
                            }
                        }
                    }
                }
            }

            if (elementsOnLevels != null && elementsOnLevels.Count > 0)
            {
                double minDiff = double.MaxValue;

                foreach (Element e in elementsOnLevels)
                {
                    if (e != null)
                    {
                        Level l = ElementInfoCS.GetLevel(e);

                        // Only levels strictly above insertionCheckLevel count. Among them, the
                        // smallest difference to the current level wins.
                        if (Math.Abs(l.Elevation - insertionCheckLevel.Elevation) > 0.0000D && l.Elevation - insertionCheckLevel.Elevation > 0.0000d && l != null)
                        {
                            l = CommonFunctions.GetLevelByElevation(l.Elevation, true, _document);
                            double elevation = 0;

                            if (_currentLevel != null)
                            {
                                elevation = l.Elevation - _currentLevel.Elevation;
                            }
                            else
                            {
                                elevation = l.Elevation - InsertionLevel.Elevation;
                            }

                            if (elevation < minDiff || (elevation > -0.0001 && elevation < 0.0001))
                            {
                                minDiff = elevation;
                                foundLevel = l;
                            }
                        }
                    }
                }
            }

            // When nothing is found, _foundNewUpperLimit stays as it was, which is null after the
            // reset in CheckForLevelInPlacingPoint.
            if (foundLevel != null)
            {
                _foundNewUpperLimit = foundLevel;
            }
        }

        /// <summary>
        /// Calculates the information for space.
        /// </summary>
        private void CalculateInformationForSpace()
        {
            // Builds a configuration form without showing it, only to read the stored settings for
            // the insertion level.
            ConfigurationPlaceRoomSpaceForm configurationForm = new ConfigurationPlaceRoomSpaceForm(_commandData, _configurationFormName, _configurationFile);

            // InsertionLevel, or else the active view's level, must be set before the two calls
            // below, which read it.
            if (InsertionLevel != null)
            {
                configurationForm.InsertionLevel = InsertionLevel;
            }
            else
            {
                configurationForm.InsertionLevel = _commandData.Application.ActiveUIDocument.ActiveView.GenLevel;
            }

            configurationForm.InitializeLevelsAndTable();
            configurationForm.AssignRoomSpaceInsertionParameters();

            // Overwrites the level, upper limit, offsets, default height and height difference
            // with the configuration values.
            InsertionLevel = configurationForm.InsertionLevel;
            UpperLimit = configurationForm.UpperLimit;
            LimitOffset = configurationForm.LimitOffset;
            BaseOffset = configurationForm.BaseOffset;
            defaultH = configurationForm._defaultH;
            _insertionAndUpperHeight = configurationForm.insertionAndUpperHeight;
        }

        /// <summary>
        /// Configurations the form invoke.
        /// </summary>
        /// <param name="disableLevelSelection">if set to <c>true</c> [disable level selection].</param>
        private bool ConfigurationFormInvoke(bool disableLevelSelection)
        {
            ConfigurationPlaceRoomSpaceForm configurationForm;
            
            // Loops until the dialog ends with OK, which returns true, or with any result other
            // than OK or Yes, which sets _cancelInsert and returns false.
            while (true)
            {
                // A fresh dialog is built on each pass and preloaded with the current level, upper
                // limit and offsets.
                configurationForm = new ConfigurationPlaceRoomSpaceForm(_commandData, _configurationFormName,
                    _configurationFile, false, true);

                if (InsertionLevel != null)
                {
                    configurationForm.InsertionLevel = InsertionLevel;
                }
                else
                {
                    configurationForm.InsertionLevel = _commandData.Application.ActiveUIDocument.ActiveView.GenLevel;
                }

                if (UpperLimit != null)
                {
                    configurationForm.UpperLimit = UpperLimit;
                }

                if (useUpperLimit)
                {
                    configurationForm.useUpperLimit = true;
                }

                configurationForm.BaseOffset = BaseOffset;
                configurationForm.LimitOffset = LimitOffset;

                DialogResult dr = configurationForm.ShowDialog();

                // OK copies every value back, makes the space category visible and clears
                // useUpperLimit.
                if (dr == DialogResult.OK)
                {
                    InsertionLevel = configurationForm.InsertionLevel;
                    UpperLimit = configurationForm.UpperLimit;
                    LimitOffset = configurationForm.LimitOffset;
                    BaseOffset = configurationForm.BaseOffset;
                    defaultH = configurationForm._defaultH;
                    CommonFunctions.SetFullVisibilityForCategory(_commandData);
                    GoToLevelView = configurationForm.GoToLevelView;

                    configurationForm.Close();
                    useUpperLimit = false;
                    return true;
                }
                else
                {
                    // Yes lets the user pick an element in Revit, and that element's level becomes
                    // InsertionLevel. The pick repeats until the element has a level, then the
                    // loop reopens the dialog.
                    if (dr == DialogResult.Yes)
                    {
                        useUpperLimit = false;
                        Document doc = _commandData.Application.ActiveUIDocument.Document;
                        Autodesk.Revit.UI.UIDocument UIDoc = new Autodesk.Revit.UI.UIDocument(doc);
                        try
                        {
                            Reference pickedReference = null;

                            pickedReference = UIDoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element);

                            Element selectedElement = doc.GetElement(pickedReference);
                            Level foundLevel = ElementInfoCS.GetLevel(selectedElement);

                            while (foundLevel == null)
                            {
                                MessageBox.Show(Localization.GetString("messageNoLevel"), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);

                                pickedReference = null;
                                pickedReference = UIDoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element);

                                selectedElement = doc.GetElement(pickedReference);
                                foundLevel = ElementInfoCS.GetLevel(selectedElement);
                            }

                            configurationForm.InsertionLevel = foundLevel;
                            InsertionLevel = foundLevel;
                            configurationForm.Close();
                        }
                        catch
                        {
                            // A failed or cancelled pick only closes this dialog, and the loop
                            // opens it again.
                            useUpperLimit = false;
                            configurationForm.Close();
                        }
                    }
                    else
                    {
                        // Any other result cancels the insertion.
                        useUpperLimit = false;

                        _cancelInsert = true;
                        configurationForm.Close();
                        break;
                    }
                }
            }

            // Reached only through the break; the cancel state is set again before returning
            // false.
            useUpperLimit = false;

            _cancelInsert = true;
            configurationForm.Close();

            return false;
        }

        /// <summary>
        /// Disposes the designer components before the base form cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the data reader fills the form, and a one-row, five-column table at the
        /// bottom right holds the buttons. It also registers DataReaderForm_Load and the
        /// FormClosing handler that saves the window bounds.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonCreateProjectParameters = new System.Windows.Forms.Button();
            this.buttonAutomaticalyInsert = new System.Windows.Forms.Button();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonInsertBySelectedRoom = new System.Windows.Forms.Button();
            this.dataReader = new DataReaderControl();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonOk.AutoSize = true;
            this.buttonOk.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonOk.Location = new System.Drawing.Point(340, 3);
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
            this.buttonCancel.Location = new System.Drawing.Point(426, 3);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(80, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonCreateProjectParameters
            // 
            this.buttonCreateProjectParameters.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonCreateProjectParameters.AutoSize = true;
            this.buttonCreateProjectParameters.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCreateProjectParameters.Location = new System.Drawing.Point(254, 3);
            this.buttonCreateProjectParameters.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonCreateProjectParameters.Name = "buttonCreateProjectParameters";
            this.buttonCreateProjectParameters.Size = new System.Drawing.Size(80, 23);
            this.buttonCreateProjectParameters.TabIndex = 2;
            this.buttonCreateProjectParameters.Text = "Insert";
            this.buttonCreateProjectParameters.UseVisualStyleBackColor = true;
            this.buttonCreateProjectParameters.Click += new System.EventHandler(this.buttonCreateProjectParameters_Click);
            // 
            // buttonAutomaticalyInsert
            // 
            this.buttonAutomaticalyInsert.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonAutomaticalyInsert.AutoSize = true;
            this.buttonAutomaticalyInsert.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonAutomaticalyInsert.Location = new System.Drawing.Point(3, 3);
            this.buttonAutomaticalyInsert.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonAutomaticalyInsert.Name = "buttonAutomaticalyInsert";
            this.buttonAutomaticalyInsert.Size = new System.Drawing.Size(106, 23);
            this.buttonAutomaticalyInsert.TabIndex = 3;
            this.buttonAutomaticalyInsert.Text = "Automaticaly Insert";
            this.buttonAutomaticalyInsert.UseVisualStyleBackColor = true;
            this.buttonAutomaticalyInsert.Click += new System.EventHandler(this.buttonAutomaticalyInsert_Click);
            // 
            // dataReader
            // 
            this.dataReader.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataReader.CommandData = null;
            this.dataReader.Location = new System.Drawing.Point(0, -1);
            this.dataReader.MustContainWord = null;
            this.dataReader.Name = "dataReader";
            this.dataReader.Size = new System.Drawing.Size(1140, 421);
            this.dataReader.TabIndex = 0;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel2.ColumnCount = 5;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.buttonCancel, 4, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonAutomaticalyInsert, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonOk, 3, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonCreateProjectParameters, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonInsertBySelectedRoom, 1, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(632, 384);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(509, 29);
            this.tableLayoutPanel2.TabIndex = 12;
            // 
            // buttonInsertBySelectedRoom
            // 
            this.buttonInsertBySelectedRoom.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonInsertBySelectedRoom.AutoSize = true;
            this.buttonInsertBySelectedRoom.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonInsertBySelectedRoom.Location = new System.Drawing.Point(115, 3);
            this.buttonInsertBySelectedRoom.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonInsertBySelectedRoom.Name = "buttonInsertBySelectedRoom";
            this.buttonInsertBySelectedRoom.Size = new System.Drawing.Size(133, 23);
            this.buttonInsertBySelectedRoom.TabIndex = 4;
            this.buttonInsertBySelectedRoom.Text = "Insert by Selected Room";
            this.buttonInsertBySelectedRoom.UseVisualStyleBackColor = true;
            this.buttonInsertBySelectedRoom.Click += new System.EventHandler(this.buttonInsertBySelectedRoom_Click);
            // 
            // InsertSpacesDataReaderForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1140, 415);
            this.Controls.Add(this.tableLayoutPanel2);
            this.Controls.Add(this.dataReader);
            this.Name = "InsertSpacesDataReaderForm";
            this.ShowIcon = false;
            this.Text = "RoomsDataReaderForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DataReaderForm_FormClosing);
            this.Load += new System.EventHandler(this.DataReaderForm_Load);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
