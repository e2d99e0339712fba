/*
 * Windows Forms dialog that lists Revit elements of the selected categories in an element browser
 * grid and fills the design supply or exhaust airflow parameter from per-area, air-change,
 * per-person, per-fixture or per-space rates. A bool chosen at construction picks the mode.
 * ShowDialog(commandData) then inserts that mode's calculation items into the grid context menu,
 * collects every element of each selected category across all documents, and hands them to
 * ShowDialog2, which builds the default columns and initializes the browser before showing the
 * form modally. While the dialog is open, the context menu enables only the calculation whose rate
 * column is the sole selected column, and each calculation writes to the selected non-read-only
 * rows and then refreshes the grid. Window position and size are kept in static fields, so every
 * instance reopens where the last one closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Normatives;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.IO;
using ElementFilter = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations.ElementFilter;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader
{
    /// <summary>
    /// Hosts one ElementBrowserModify2 plus OK and Cancel buttons. Each call to
    /// ShowDialog(ExternalCommandData) inserts a new set of context menu items, so calling it once
    /// per instance keeps the menu free of duplicate entries.
    /// </summary>
    public class CalculateSpecifiedSupplyAirflowForm : System.Windows.Forms.Form
    {
        #region Designer

        /// <summary>
        /// Designer container released in Dispose; the controls created in InitializeComponent are
        /// owned through the form's Controls collection instead.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Grid host used by every handler: selections are read from its bidBrowser.dataGridView,
        /// elements come back through GetBoundRow, and RefreshAllData(false) redraws the grid after
        /// each write.
        /// </summary>
        private ElementBrowserModify2 elementBrowser;
        private Button buttonOK;
        private Button buttonCancel;
        private TableLayoutPanel tableLayoutPanel1;
        /// <summary>
        /// These three supply items stay null until CreateContextMenuForSupplyAirflow runs inside
        /// ShowDialog, which is why cmGrid_Opening checks them for null before touching them.
        /// </summary>
        private ToolStripMenuItem menuItemCalculateSpecifiedSupplyAirflowByArea;
        private ToolStripMenuItem menuItemCalculateSpecifiedSupplyAirflowByChanges;
        private ToolStripMenuItem menuItemCalculateSpecifiedSupplyAirflowByPerson;
        /// <summary>
        /// These five exhaust items are created only by CreateContextMenuForExhaustAirflow; in
        /// supply mode they remain null for the whole life of the form.
        /// </summary>
        private ToolStripMenuItem menuItemCalculateSpecifiedExhaustAirflowByArea;
        private ToolStripMenuItem menuItemCalculateSpecifiedExhaustAirflowByChangesPerHour;
        private ToolStripMenuItem menuItemCalculateSpecifiedExhaustAirflowByPerson;
        private ToolStripMenuItem menuItemCalculateSpecifiedExhaustAirflowByFixtureUnit;
        private ToolStripMenuItem menuItemCalculateSpecifiedExhaustAirflowBySpace;

        /// <summary>
        /// Standard designer disposal: components is released only when disposing is true, and
        /// base.Dispose is called in both cases so the window handle is always freed.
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
        /// Builds the browser and a two-column button table. Because the table has RightToLeft set,
        /// column 0 (Cancel) is drawn on the right and OK sits to its left. The form Name doubles
        /// as the localization key that SelectedCategoriesChanged uses to rebuild the title, and
        /// the Load and FormClosing hooks wired here restore and save the window geometry.
        /// </summary>
        private void InitializeComponent()
        {
            buttonOK = new Button();
            elementBrowser = new ElementBrowserModify2();
            buttonCancel = new Button();
            tableLayoutPanel1 = new TableLayoutPanel();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            //
            // buttonOK
            //
            buttonOK.AutoSize = true;
            buttonOK.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonOK.Location = new System.Drawing.Point(3, 3);
            buttonOK.MinimumSize = new System.Drawing.Size(80, 23);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new System.Drawing.Size(75, 23);
            buttonOK.TabIndex = 1;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += buttonOK_Click;
            //
            // elementBrowser
            //
            elementBrowser.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            elementBrowser.Location = new System.Drawing.Point(9, 9);
            elementBrowser.Margin = new Padding(0);
            elementBrowser.Name = "elementBrowser";
            elementBrowser.Size = new System.Drawing.Size(898, 349);
            elementBrowser.TabIndex = 0;
            //
            // buttonCancel
            //
            buttonCancel.AutoSize = true;
            buttonCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonCancel.Location = new System.Drawing.Point(84, 3);
            buttonCancel.MinimumSize = new System.Drawing.Size(80, 23);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 23);
            buttonCancel.TabIndex = 0;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += buttonCancel_Click;
            //
            // tableLayoutPanel1
            //
            tableLayoutPanel1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            tableLayoutPanel1.AutoSize = true;
            tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.Controls.Add(buttonCancel, 0, 0);
            tableLayoutPanel1.Controls.Add(buttonOK, 1, 0);
            tableLayoutPanel1.Location = new System.Drawing.Point(745, 326);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RightToLeft = RightToLeft.Yes;
            tableLayoutPanel1.RowCount = 1;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.Size = new System.Drawing.Size(162, 29);
            tableLayoutPanel1.TabIndex = 2;
            //
            // CalculateSpecifiedSupplyAirflowForm
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(914, 377);
            Controls.Add(tableLayoutPanel1);
            Controls.Add(elementBrowser);
            Name = "MODIFY2_TEST";
            ShowIcon = false;
            SizeGripStyle = SizeGripStyle.Show;
            Text = "MODIFY2_TEST";
            FormClosing += MODIFY2_TEST_FormClosing;
            Load += MODIFY2_TEST_Load;
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion Designer

        #region Attributtes

        /// <summary>
        /// Base folder handed to space placement and combined with the type file name in
        /// menuItemUpdateRoomSpace_Click; it starts as string.Empty.
        /// </summary>
        private string _initialDirectory = string.Empty;
        /// <summary>
        /// File name passed with _initialDirectory to
        /// CommonFunctions.PlaceSpacesByRoomFromModifyForm.
        /// </summary>
        private string _initialFile = string.Empty;
        /// <summary>
        /// Set to true only by the ShowDialog overload that takes a Category.
        /// </summary>
        private bool collectAssemblyCategories;

        //Form location and size
        private static int locationX;
        /// <summary>
        /// Together with locationX, these statics are shared by every instance of the form.
        /// FormClosing stores the geometry and SetPosition restores it, so a second dialog opens
        /// where the previous one was closed.
        /// </summary>
        private static int locationY;
        private static int height;
        private static int width;

        //Command data from revit
        private ExternalCommandData commandData;
        /// <summary>
        /// Filled with the category name of the first selected element, passed by ref into
        /// elementBrowser.Init (which may replace it), and then appended to the window title.
        /// </summary>
        private string selectedCategoriesName;
        /// <summary>
        /// Chooses supply (true) or exhaust (false) mode, which decides the menu items inserted,
        /// the selected-parameters file, and the default columns. It defaults to true and is
        /// overridden only by the bool constructor.
        /// </summary>
        private bool supplyAirflowForm;

        /// <summary>
        /// Starts as true and is overwritten with the result of space placement in
        /// menuItemInsertSpaceBySelectedRooms_Click; it is public so callers can read it after the
        /// dialog closes.
        /// </summary>
        public bool insertion;
        /// <summary>
        /// When it is null, the parameter creation handler opens GeneralParameterCreatorForm;
        /// otherwise it drives NormativeData inside a subtransaction.
        /// </summary>
        public string LibraryLocation;
        #endregion Attributes

        #region Constructors

        /// <summary>
        /// Sets supply mode and insertion first, then builds the controls. The designer path
        /// returns before localization and event wiring, so a designer-hosted instance has no grid
        /// hooks.
        /// </summary>
        public CalculateSpecifiedSupplyAirflowForm()
        {
            supplyAirflowForm = true;
            insertion = true;
            InitializeComponent();

            // Skips runtime-only work when hosted in the Visual Studio designer, where the
            // localization and browser internals are not available.
            if (DesignMode)
                return;
            // Replaces control texts with localized strings; this must run after
            // InitializeComponent so the controls already exist.
            Ac.Mui.Localization.SetControlsText(this);

            // The browser raises SelectedCategoriesChanged with the category name as the sender,
            // and cmGrid.Opening lets the form enable the matching calculation item each time the
            // menu opens.
            elementBrowser.SelectedCategoriesChanged += SelectedCategoriesChanged;
            elementBrowser.bidBrowser.cmGrid.Opening += cmGrid_Opening;
        }

        /// <summary>
        /// Runs each time the grid context menu opens. It first finds the name of the single column
        /// covered by the current cell selection. It then disables every calculation item of the
        /// active mode and re-enables only the item whose rate parameter name equals that column
        /// name, ignoring case. For example, selecting only cells in the supply-air-per-area column
        /// enables just the by-area supply item. A selection spanning two columns leaves columnName
        /// unset, so no item is enabled by a match.
        /// </summary>
        private void cmGrid_Opening(object sender, CancelEventArgs e)
        {
            bool oneColumnSelected = false;
            string columnName = string.Empty;
            try
            {
                // Maps each selected cell to its owning column; Distinct collapses many cells in
                // the same column into one entry, so a block of 10 cells in one column counts as a
                // single column.
                IEnumerable<DataGridViewColumn> columns = from DataGridViewCell cell in elementBrowser.BidBrowser.dataGridView.SelectedCells
                                                          select cell.OwningColumn;
                columns = columns.Distinct();
                if (columns != null){
                    oneColumnSelected = true;
                    // Only a selection lying entirely in one column qualifies; with 0 or 2 or more
                    // distinct columns, columnName is never assigned.
                    if (columns.Count() != 1){
                        oneColumnSelected = false;
                    }

                    if (oneColumnSelected){
                        DataGridViewColumn dataGridViewColumn = columns.First();
                        columnName = dataGridViewColumn.Name;
                    }
                }
            }
            catch{ oneColumnSelected = false; }

            // Supply mode touches only the three supply items and returns early, leaving the
            // exhaust fields (null in this mode) alone.
            if (supplyAirflowForm){
                if (menuItemCalculateSpecifiedSupplyAirflowByArea != null &&
                    menuItemCalculateSpecifiedSupplyAirflowByChanges != null &&
                    menuItemCalculateSpecifiedSupplyAirflowByPerson != null){
                    // Disabling all items first means an item stays enabled only while its column
                    // is the sole selected one, instead of carrying over from a previous opening.
                    menuItemCalculateSpecifiedSupplyAirflowByArea.Enabled = false;
                    menuItemCalculateSpecifiedSupplyAirflowByChanges.Enabled = false;
                    menuItemCalculateSpecifiedSupplyAirflowByPerson.Enabled = false;


                    // ToLower on both sides makes the match case-insensitive, so a column named
                    // with different capitalization from the parameter name still enables the
                    // item.
                    if (columnName.ToLower().Equals(RoomSpaceGlobalParameters.SupplyAirPerArea_ParameterName.ToLower()))
                        menuItemCalculateSpecifiedSupplyAirflowByArea.Enabled = true;

                    if (columnName.ToLower().Equals(RoomSpaceGlobalParameters.SupplyAirChangesPerHour_ParameterName
                        .ToLower()))
                        menuItemCalculateSpecifiedSupplyAirflowByChanges.Enabled = true;

                    if (columnName.ToLower().Equals(RoomSpaceGlobalParameters.SupplyAirPerPerson_ParameterName
                        .ToLower()))
                        menuItemCalculateSpecifiedSupplyAirflowByPerson.Enabled = true;
                }
                // Return keeps the exhaust branch below from running in supply mode.
                return;
            }

            // All five exhaust items must exist; before ShowDialog has inserted them, this block
            // is skipped and the menu opens without changes.
            if (menuItemCalculateSpecifiedExhaustAirflowByArea != null &&
                menuItemCalculateSpecifiedExhaustAirflowByChangesPerHour != null &&
                menuItemCalculateSpecifiedExhaustAirflowByPerson != null &&
                menuItemCalculateSpecifiedExhaustAirflowByFixtureUnit != null && menuItemCalculateSpecifiedExhaustAirflowBySpace != null){

                menuItemCalculateSpecifiedExhaustAirflowByArea.Enabled = false;
                menuItemCalculateSpecifiedExhaustAirflowByChangesPerHour.Enabled = false;
                menuItemCalculateSpecifiedExhaustAirflowByPerson.Enabled = false;
                menuItemCalculateSpecifiedExhaustAirflowByFixtureUnit.Enabled = false;
                menuItemCalculateSpecifiedExhaustAirflowBySpace.Enabled = false;

                if (columnName.ToLower().Equals(RoomSpaceGlobalParameters.ExhaustAirPerArea_ParameterName.ToLower()))
                    menuItemCalculateSpecifiedExhaustAirflowByArea.Enabled = true;

                if (columnName.ToLower().Equals(RoomSpaceGlobalParameters.ExhaustAirChangesPerHour_ParameterName
                    .ToLower()))
                    menuItemCalculateSpecifiedExhaustAirflowByChangesPerHour.Enabled = true;

                if (columnName.ToLower().Equals(RoomSpaceGlobalParameters.ExhaustAirPerPerson_ParameterName
                    .ToLower()))
                    menuItemCalculateSpecifiedExhaustAirflowByPerson.Enabled = true;

                if (columnName.ToLower().Equals(RoomSpaceGlobalParameters.ExhaustAirPerFixtureUnit_ParameterName
                    .ToLower()))
                    menuItemCalculateSpecifiedExhaustAirflowByFixtureUnit.Enabled = true;

                if (columnName.ToLower().Equals(RoomSpaceGlobalParameters.ExhaustAirPerSpace_ParameterName
                    .ToLower()))
                    menuItemCalculateSpecifiedExhaustAirflowBySpace.Enabled = true;
            }

        }

        /// <summary>
        /// Returns the distinct rows that own at least one selected cell, so selecting three cells
        /// in one row yields that row once. The calculation handlers build the same list inline.
        /// </summary>
        private List<DataGridViewRow> GetSelectedRows()
        {
            var selectedrows =
                (from DataGridViewCell cell in elementBrowser.bidBrowser.dataGridView.SelectedCells
                    select cell.OwningRow).Distinct().ToList();

            return selectedrows;
        }

        /// <summary>
        /// My constructor
        /// </summary>
        /// <param name="supplyAirflow">Bool parameter used for calculate air specified parameters </param>
        public CalculateSpecifiedSupplyAirflowForm(bool supplyAirflow):this()
        {
            // Chains to the parameterless constructor first, so controls, localization and event
            // hooks are in place before the mode flag is overwritten. The flag matters only later,
            // in ShowDialog and cmGrid_Opening.
            supplyAirflowForm = supplyAirflow;
            
        }

        #endregion Constructors

        #region Properties

        #endregion Properties

        #region public methods

        /// <summary>
        /// Refreshes the form titel whenever the selected category changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SelectedCategoriesChanged(object sender, EventArgs e)
        {
            // The browser passes the category name as the sender object; if it is not a string,
            // the cast throws, the exception is swallowed, and the title stays as it was.
            try
            {
                var senderValue = (string)sender;
                // Rebuilds the title from the localized form Name each time instead of appending
                // to it, so repeated category changes do not stack suffixes. ShowDialog2, by
                // contrast, appends once.
                Text = Ac.Mui.Localization.GetString(Name) + " - " + senderValue;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Set revit commands data
        /// </summary>
        /// <param name="commandData"></param>
        public void SetCommandData(ExternalCommandData commandData)
        {
            // Stores the Revit context later used for the active document by the fixture-unit
            // collector, space placement, and parameter creation. ShowDialog2 also overwrites this
            // field.
            this.commandData = commandData;
        }

        /// <summary>
        /// Display dialog with categories that have only one instance
        /// </summary>
        /// <param name="commandData">Revit data</param>
        /// <param name="showAssemblyMenus">Show Assembly menus</param>
        /// <param name="cat">Category</param>
        /// <returns></returns>
        public DialogResult ShowDialog(ExternalCommandData commandData, bool showAssemblyMenus, Category cat)
        {
            // Restricts the browser's assembly categories to the single given category; cat must
            // be non-null because its Id is read directly. The rest of the work is delegated to
            // the main ShowDialog.
            elementBrowser.assCategories = new HashSet<int>();
            elementBrowser.assCategories.Add(cat.Id.IntegerValue);
            collectAssemblyCategories = true;
            // Continues with the standard flow, which inserts the menu items and loads the
            // elements.
            return ShowDialog(commandData);
        }


        /// <summary>
        /// Collects the data and displays the dialog
        /// </summary>
        /// <param name="commandData">Revit data</param>
        /// <returns></returns>
        public DialogResult ShowDialog(ExternalCommandData commandData)
        {
            //Add new strip items
            int IndexSeparatorFirst =
                elementBrowser.GetFirstMenuSeparatorIndex(elementBrowser.bidBrowser.GridContextMenu.Items);
            // The new items are placed just after the first separator of the grid menu; only the
            // current mode's set is created, so the other mode's item fields stay null.
            if (supplyAirflowForm)
                CreateContextMenuForSupplyAirflow(IndexSeparatorFirst);
            else
                CreateContextMenuForExhaustAirflow(IndexSeparatorFirst);
            List<ElementInfoCS> elements = new List<ElementInfoCS>();
            HashSet<ElementId> selectedCategories = new HashSet<ElementId>();
            var selectedElements = new HashSet<ElementInfoCS>();
            // Records every distinct category in the current Revit selection, plus a selected-flag
            // ElementInfoCS per element. Elements without a category are skipped, so they neither
            // add a category nor count as selected.
            foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (element != null && element.Category != null && element.Category.Id != null)
                {
                    selectedCategories.Add(element.Category.Id);
                    selectedElements.Add(new ElementInfoCS(element, true));
                }
            }
            // Document list from DocumentManager, starting from the active document; the element
            // search below walks every entry and skips null ones.
            var allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

            string selectedPartFileName = string.Empty;
            // Both branches stop at the first selected element with a category. They set the
            // mode's selected-parameters file name and use that element's category for the title;
            // if nothing qualifies, the file name stays string.Empty.
            if (supplyAirflowForm) {
                foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements) {
                    if (element != null && element.Category != null) {
                        selectedPartFileName = RoomSpaceGlobalParameters.SpecifiedSupplyAirflowSelectedParametersFile;
                        selectedCategoriesName = element.Category.Name;
                        break;
                    }
                }
            } else {
                foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements) {
                    if (element != null && element.Category != null) {
                        selectedPartFileName = RoomSpaceGlobalParameters.SpecifiedExaustAirflowSelectedParametersFile;
                        selectedCategoriesName = element.Category.Name;
                        break;
                    }
                }
            }
           
            // Computes the field groups requested by the saved column selection, so each
            // ElementInfoCS below only initializes the fields those groups need.
            ElementInfoCS.ElementFieldGroups aggregatedGroup = GetAgregattedGroups(selectedPartFileName);

            // Builds a controller for the same file and reads its filters. The grouping key is the
            // file name prefixed with "grouping_", the same form ShowDialog2 uses.
            ElementInfoControlerModify2 contoler = new ElementInfoControlerModify2("grouping_" + selectedPartFileName, selectedPartFileName, null);
            ElementFilter filter;
            ElementFilterSelected selectedFilter;
            contoler.GetFilter(out filter, out selectedFilter);

            // For each selected category, collects all instances (never types) from every
            // document. This means the grid lists every element of those categories, not just the
            // selected ones, for example all spaces when one space was selected.
            if (selectedCategories != null && selectedCategories.Count > 0) {
                foreach (ElementId categoryId in selectedCategories) {
                    foreach (Document doc in allDocuments) {
                        if (doc != null) {
                            FilteredElementCollector col = new FilteredElementCollector(doc);
                            foreach (Element element in col.OfCategoryId(categoryId).WhereElementIsNotElementType()) {
                                if (element != null) {
                                    ElementInfoCS newElement = new ElementInfoCS(element, false);
                                    newElement.InitalizeFieldsByGroups(element, allDocuments,
                                        false, aggregatedGroup);

                                    #region Read Only

                                    // Elements whose document path differs from the active
                                    // document are marked read-only. This compares PathName, so
                                    // two documents with the same path are treated alike.
                                    if (commandData.Application.ActiveUIDocument.Document.PathName != doc.PathName) {
                                        newElement.ReadOnly = true;
                                    }

                                    #endregion Read Only

                                    elements.Add(newElement);
                                }
                            }
                        }
                    }
                }
            }
            // The collected lists and the chosen file name flow into ShowDialog2, which shows the
            // form and returns its result.
            return ShowDialog2(commandData, allDocuments, elements, selectedElements, selectedPartFileName);
        }

 
        /// <summary>
        /// Inserts three supply calculation items and a closing separator directly after the first
        /// existing separator. Each item gets a localized text keyed by its own name and a click
        /// handler that writes ROOM_DESIGN_SUPPLY_AIRFLOW_PARAM.
        /// </summary>
        private void CreateContextMenuForSupplyAirflow(int firstSeparatorIndex){

            menuItemCalculateSpecifiedSupplyAirflowByArea = new ToolStripMenuItem();
            menuItemCalculateSpecifiedSupplyAirflowByArea.Name = "menuItemCalculateSpecifiedSupplyAirflowByArea";
            menuItemCalculateSpecifiedSupplyAirflowByArea.Size = new System.Drawing.Size(203, 22);
            menuItemCalculateSpecifiedSupplyAirflowByArea.Text = Ac.Mui.Localization.GetString(
                        "menuItemCalculateSpecifiedSupplyAirflowByArea");
            menuItemCalculateSpecifiedSupplyAirflowByArea.Click += menuItemCalculateSpecifiedSupplyAirflowByArea_Click;
            // Positions are relative to the separator: if the first separator sits at index 5, the
            // items land at 6, 7 and 8. Inserting in increasing order keeps each offset valid.
            elementBrowser.BidBrowser.GridContextMenu.Items.Insert(firstSeparatorIndex + 1,
                menuItemCalculateSpecifiedSupplyAirflowByArea);

            menuItemCalculateSpecifiedSupplyAirflowByChanges = new ToolStripMenuItem();
            menuItemCalculateSpecifiedSupplyAirflowByChanges.Name = "menuItemCalculateSpecifiedSupplyAirflowByChanges";
            menuItemCalculateSpecifiedSupplyAirflowByChanges.Size = new System.Drawing.Size(203, 22);
            menuItemCalculateSpecifiedSupplyAirflowByChanges.Text = Ac.Mui.Localization.GetString(
                        "menuItemCalculateSpecifiedSupplyAirflowByChanges");
            menuItemCalculateSpecifiedSupplyAirflowByChanges.Click +=
                menuItemCalculateSpecifiedSupplyAirflowByChanges_Click;
            elementBrowser.BidBrowser.GridContextMenu.Items.Insert(firstSeparatorIndex + 2,
                menuItemCalculateSpecifiedSupplyAirflowByChanges);

            menuItemCalculateSpecifiedSupplyAirflowByPerson = new ToolStripMenuItem();
            menuItemCalculateSpecifiedSupplyAirflowByPerson.Name = "menuItemCalculateSpecifiedSupplyAirflowByPerson";
            menuItemCalculateSpecifiedSupplyAirflowByPerson.Size = new System.Drawing.Size(203, 22);
            menuItemCalculateSpecifiedSupplyAirflowByPerson.Text = Ac.Mui.Localization.GetString(
                        "menuItemCalculateSpecifiedSupplyAirflowByPerson");
            menuItemCalculateSpecifiedSupplyAirflowByPerson.Click +=
                menuItemCalculateSpecifiedSupplyAirflowByPerson_Click;
            elementBrowser.BidBrowser.GridContextMenu.Items.Insert(firstSeparatorIndex + 3,
                menuItemCalculateSpecifiedSupplyAirflowByPerson);
            // Separator at offset 4 (index 9 in the example) divides the new group from the menu's
            // existing entries below it.
            elementBrowser.bidBrowser.GridContextMenu.Items.Insert(firstSeparatorIndex + 4, new ToolStripSeparator());
        }

        /// <summary>
        /// Same pattern as the supply version, with five exhaust items at offsets 1 to 5 and a
        /// separator at offset 6. Each click handler writes ROOM_DESIGN_EXHAUST_AIRFLOW_PARAM.
        /// </summary>
        private void CreateContextMenuForExhaustAirflow(int firstSeparatorIndex){
            menuItemCalculateSpecifiedExhaustAirflowByArea = new ToolStripMenuItem();
            menuItemCalculateSpecifiedExhaustAirflowByArea.Name = "menuItemCalculateSpecifiedExhaustAirflowByArea";
            menuItemCalculateSpecifiedExhaustAirflowByArea.Size = new System.Drawing.Size(203, 22);
            menuItemCalculateSpecifiedExhaustAirflowByArea.Text = Ac.Mui.Localization.GetString(
                "menuItemCalculateSpecifiedExhaustAirflowByArea");
            menuItemCalculateSpecifiedExhaustAirflowByArea.Click +=
                menuItemCalculateSpecifiedExhaustAirflowByArea_Click;
            elementBrowser.BidBrowser.GridContextMenu.Items.Insert(firstSeparatorIndex + 1,
                menuItemCalculateSpecifiedExhaustAirflowByArea);

            menuItemCalculateSpecifiedExhaustAirflowByChangesPerHour = new ToolStripMenuItem();
            menuItemCalculateSpecifiedExhaustAirflowByChangesPerHour.Name =
                "menuItemCalculateSpecifiedExhaustAirflowByChangesPerHour";
            menuItemCalculateSpecifiedExhaustAirflowByChangesPerHour.Size = new System.Drawing.Size(203, 22);
            menuItemCalculateSpecifiedExhaustAirflowByChangesPerHour.Text = Ac.Mui.Localization.GetString(
                "menuItemCalculateSpecifiedExhaustAirflowByChangesPerHour");
            menuItemCalculateSpecifiedExhaustAirflowByChangesPerHour.Click +=
                menuItemCalculateSpecifiedExhaustAirflowByChangesPerHour_Click;
            elementBrowser.BidBrowser.GridContextMenu.Items.Insert(firstSeparatorIndex + 2,
                menuItemCalculateSpecifiedExhaustAirflowByChangesPerHour);

            menuItemCalculateSpecifiedExhaustAirflowByPerson = new ToolStripMenuItem();
            menuItemCalculateSpecifiedExhaustAirflowByPerson.Name = "menuItemCalculateSpecifiedExhaustAirflowByPerson";
            menuItemCalculateSpecifiedExhaustAirflowByPerson.Size = new System.Drawing.Size(203, 22);
            menuItemCalculateSpecifiedExhaustAirflowByPerson.Text = Ac.Mui.Localization.GetString(
                "menuItemCalculateSpecifiedExhaustAirflowByPerson");
            menuItemCalculateSpecifiedExhaustAirflowByPerson.Click +=
                menuItemCalculateSpecifiedExhaustAirflowByPerson_Click;
            elementBrowser.BidBrowser.GridContextMenu.Items.Insert(firstSeparatorIndex + 3,
                menuItemCalculateSpecifiedExhaustAirflowByPerson);

            menuItemCalculateSpecifiedExhaustAirflowByFixtureUnit = new ToolStripMenuItem();
            menuItemCalculateSpecifiedExhaustAirflowByFixtureUnit.Name =
                "menuItemCalculateSpecifiedExhaustAirflowByFixtureUnit";
            menuItemCalculateSpecifiedExhaustAirflowByFixtureUnit.Size = new System.Drawing.Size(203, 22);
            menuItemCalculateSpecifiedExhaustAirflowByFixtureUnit.Text = Ac.Mui.Localization.GetString(
                "menuItemCalculateSpecifiedExhaustAirflowByFixtureUnit");
            menuItemCalculateSpecifiedExhaustAirflowByFixtureUnit.Click +=
                menuItemCalculateSpecifiedExhaustAirflowByFixtureUnit_Click;
            elementBrowser.BidBrowser.GridContextMenu.Items.Insert(firstSeparatorIndex + 4,
                menuItemCalculateSpecifiedExhaustAirflowByFixtureUnit);

            menuItemCalculateSpecifiedExhaustAirflowBySpace = new ToolStripMenuItem();
            menuItemCalculateSpecifiedExhaustAirflowBySpace.Name =
                "menuItemCalculateSpecifiedExhaustAirflowBySpace";
            menuItemCalculateSpecifiedExhaustAirflowBySpace.Size = new System.Drawing.Size(203, 22);
            menuItemCalculateSpecifiedExhaustAirflowBySpace.Text = Ac.Mui.Localization.GetString(
                "menuItemCalculateSpecifiedExhaustAirflowBySpace");
            menuItemCalculateSpecifiedExhaustAirflowBySpace.Click +=
                menuItemCalculateSpecifiedExhaustAirflowBySpace_Click;
            elementBrowser.BidBrowser.GridContextMenu.Items.Insert(firstSeparatorIndex + 5,
                menuItemCalculateSpecifiedExhaustAirflowBySpace);

            elementBrowser.bidBrowser.GridContextMenu.Items.Insert(firstSeparatorIndex + 6, new ToolStripSeparator());
        }

        /// <summary>
        /// Copies the per-space exhaust value straight into the design exhaust airflow parameter of
        /// each selected editable row. If a row lacks either parameter, a message lists the missing
        /// ones; calculateDone limits this to a single message per click even when many rows are
        /// missing them, and rows with both parameters are still written.
        /// </summary>
        private void menuItemCalculateSpecifiedExhaustAirflowBySpace_Click(object sender, EventArgs e)
        {
            try
            {
                // Distinct rows of the selected cells; the same row is never written twice in one
                // click.
                var selectedRowsFromSelectedCell =
                       (from DataGridViewCell cell in elementBrowser.bidBrowser.dataGridView.SelectedCells
                           select cell.OwningRow).Distinct().ToList();

                if (selectedRowsFromSelectedCell != null)
                {
                    // Rows flagged ReadOnly in the grid are dropped here, so only editable rows
                    // are ever written.
                    var selectedRows =
                        (from r in selectedRowsFromSelectedCell where !r.ReadOnly select r).ToList();
                    if (selectedRows != null)
                    {
                        var calculateDone = true;
                        foreach (var row in selectedRows)
                        {
                            // The bound ElementInfoCS is stored in the hidden column named here.
                            // If the cast yields null, reading .Element throws, and the outer
                            // catch ends the whole loop silently.
                            var element =
                                (elementBrowser.GetBoundRow(row)["AGAElementHid"] as ElementInfoCS).Element;
                            if (element != null)
                            {
                                var paramAirflowPerSpace =
                                    element.get_Parameter(RoomSpaceGlobalParameters.ExhaustAirPerSpace_ParameterName);
                                var paramAirflowSpecifiedAPI =element.get_Parameter(BuiltInParameter.ROOM_DESIGN_EXHAUST_AIRFLOW_PARAM);

                                if (paramAirflowPerSpace != null && paramAirflowSpecifiedAPI != null)
                                {
                                    // The value is read with AsDouble and written back unchanged,
                                    // in Revit internal units, with no MyUnit conversion; the
                                    // three local variables all hold the same number.
                                    var valueAirflowPerSpace = paramAirflowPerSpace.AsDouble();
                                    var valuetAirflowSpecifiedMETRIC = valueAirflowPerSpace;
                                    var valuetAirflowSpecifiedAPI = valuetAirflowSpecifiedMETRIC;
                                    paramAirflowSpecifiedAPI.Set(valuetAirflowSpecifiedAPI);
                                }
                                else if (calculateDone)
                                {
                                    var missingParam = string.Empty;
                                    if (paramAirflowPerSpace == null)
                                        missingParam = missingParam + "- Exhaust Air per Space\n";
                                    if (paramAirflowSpecifiedAPI == null)
                                        missingParam = missingParam + "- Specified Exhaust Airflow";

                                    MessageBox.Show(
                                        string.Format(Ac.Mui.Localization.GetString("messageFollowingParametersAreMissing"), missingParam),
                                        ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK,
                                        MessageBoxIcon.Information);
                                    // Clearing the flag means later rows with missing parameters
                                    // are skipped silently instead of each raising another message
                                    // box.
                                    calculateDone = false;
                                }
                            }
                        }
                        // Refresh runs once after the loop so the grid shows all written values
                        // together.
                        elementBrowser.RefreshAllData(false);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets exhaust airflow to the rate per fixture unit multiplied by the number of plumbing
        /// fixtures found in the space. Each element has its own try block, so a failure on one row
        /// skips only that row; failures outside it end the loop silently.
        /// </summary>
        private void menuItemCalculateSpecifiedExhaustAirflowByFixtureUnit_Click(object sender, EventArgs e){
            try {
                var selectedRowsFromSelectedCell =
                    (from DataGridViewCell cell in elementBrowser.bidBrowser.dataGridView.SelectedCells
                        select cell.OwningRow).Distinct().ToList();

                if (selectedRowsFromSelectedCell != null) {
                    var selectedRows =
                        (from r in selectedRowsFromSelectedCell where !r.ReadOnly select r).ToList();
                    if (selectedRows != null) {
                        foreach (var row in selectedRows) {
                            var element = (elementBrowser.GetBoundRow(row)["AGAElementHid"] as ElementInfoCS)
                                .Element;
                            if (element != null) {
                                try {
                                    var airPerFixtureUnitExhaust =
                                        element.get_Parameter(RoomSpaceGlobalParameters
                                            .ExhaustAirPerFixtureUnit_ParameterName);

                                    var specifiedExhausAirFlow =
                                        element.get_Parameter(BuiltInParameter
                                            .ROOM_DESIGN_EXHAUST_AIRFLOW_PARAM);
                                    // The string read from ROOM_NUMBER is the space number that
                                    // fixtures are matched against below; the handler needs it
                                    // along with both airflow parameters.
                                    var parameterDrainageFixtureUnit =
                                        element.get_Parameter(BuiltInParameter.ROOM_NUMBER);
                                    if (parameterDrainageFixtureUnit != null &&
                                        airPerFixtureUnitExhaust != null && specifiedExhausAirFlow != null) {
                                        // A null model bounding box (for example, an unplaced
                                        // space) skips the element and leaves its airflow
                                        // untouched.
                                        BoundingBoxXYZ bb = element.get_BoundingBox(null); //world bb
                                        if (bb != null) {
                                            var spaceNumber = string.Empty;
                                            try {
                                                spaceNumber = parameterDrainageFixtureUnit.AsString();
                                            } catch {
                                            }

                                            // Candidate fixtures are family instances of the
                                            // plumbing fixtures category, in the active document
                                            // only, whose bounding boxes intersect the space's
                                            // box. The box test alone can also catch fixtures from
                                            // neighbouring spaces, hence the number check below.
                                            Outline outl = new Outline(bb.Min, bb.Max);
                                            BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(outl);
                                            FilteredElementCollector collector = new FilteredElementCollector(commandData.Application.ActiveUIDocument.Document);
                                            collector =
                                                collector.WherePasses(bbfilter).OfClass(typeof(FamilyInstance))
                                                    .OfCategory(BuiltInCategory.OST_PlumbingFixtures);
                                            IList<Element> collection = collector.ToElements();
                                            var nrPlumFix = 0;
                                            if (collection != null) {
                               
                                                foreach (
                                                    FamilyInstance fi in collection) {
                                                    try {
                                                        ElementInfoCS elementForSpaces = new ElementInfoCS(fi, true);
                                                        // A candidate counts only if the space number
                                                        // reported by its ElementInfoCS equals this space's
                                                        // number, ignoring case; a fixture that throws while
                                                        // being read is skipped and not counted.
                                                        if (elementForSpaces.SpaceNumber.ToLower()
                                                            .Equals(spaceNumber.ToLower()))
                                                            nrPlumFix = nrPlumFix + 1;
                                                    } catch {
                                                    }
                                                }
                                            }

                                            // The rate is converted from internal units to m³/h,
                                            // multiplied by the count, and converted back. For
                                            // example, 3 fixtures at 30 m³/h each give 90 m³/h.
                                            // Zero matching fixtures writes 0. Note the argument
                                            // order: CovertFromAPI takes (unit, value), while
                                            // CovertToAPI takes (value, unit).
                                            var valueAirPerFixtureUnitExhaustMETRIC =
                                                airPerFixtureUnitExhaust.AsDouble();
                                            valueAirPerFixtureUnitExhaustMETRIC =
                                                MyUnit.CovertFromAPI(DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR,
                                                    valueAirPerFixtureUnitExhaustMETRIC);
                                            var valueSpecifiedExhausAirFlowMETRIC =
                                                valueAirPerFixtureUnitExhaustMETRIC*nrPlumFix;
                                            specifiedExhausAirFlow.Set(
                                                MyUnit.CovertToAPI(valueSpecifiedExhausAirFlowMETRIC,
                                                    DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR));
                                        }
                                    }
                                }
                                catch {
                                }
                            }
                        }

                        elementBrowser.RefreshAllData(false);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Exhaust airflow equals the number of occupants times the exhaust air per person; rows
        /// missing any of the three parameters are skipped without a message.
        /// </summary>
        private void menuItemCalculateSpecifiedExhaustAirflowByPerson_Click(object sender, EventArgs e)
        {
            try
            {
                var selectedRowsFromSelectedCell =
                    (from DataGridViewCell cell in elementBrowser.bidBrowser.dataGridView.SelectedCells
                        select cell.OwningRow).Distinct().ToList();

                if (selectedRowsFromSelectedCell != null)
                {
                    var selectedRows =
                        (from r in selectedRowsFromSelectedCell where !r.ReadOnly select r).ToList();
                    if (selectedRows != null)
                    {
                        foreach (var row in selectedRows)
                        {
                            var element = (elementBrowser.GetBoundRow(row)["AGAElementHid"] as ElementInfoCS)
                                .Element;
                            if (element != null)
                            {
                                // Despite its local name, this parameter is
                                // ROOM_NUMBER_OF_PEOPLE_PARAM, the occupant count, and it is used
                                // without unit conversion.
                                var parameterArea = element.get_Parameter(BuiltInParameter.ROOM_NUMBER_OF_PEOPLE_PARAM);
                                var parameterExhaustAirPerPerson =
                                    element.get_Parameter(RoomSpaceGlobalParameters.ExhaustAirPerPerson_ParameterName);
                                var parameterExhaustSpecifiedAPI =
                                    element.get_Parameter(BuiltInParameter.ROOM_DESIGN_EXHAUST_AIRFLOW_PARAM);

                                if (parameterArea != null && parameterExhaustAirPerPerson != null &&
                                    parameterExhaustSpecifiedAPI != null)
                                {
                                    var valueArea = parameterArea.AsDouble();
                                    var valueAirPerPerson = parameterExhaustAirPerPerson.AsDouble();
                                    valueAirPerPerson =
                                        MyUnit.CovertFromAPI(DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR,
                                            valueAirPerPerson);
                                    // For example, 4 occupants at 25 m³/h per person give 100
                                    // m³/h, which is converted back to internal units before Set.
                                    var valueExhaustAirflowMETRIC = valueArea*valueAirPerPerson;
                                    parameterExhaustSpecifiedAPI.Set(
                                        MyUnit.CovertToAPI(valueExhaustAirflowMETRIC,
                                            DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR));
                                }
                            }
                        }
                        elementBrowser.RefreshAllData(false);
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Exhaust airflow equals room volume times the air changes per hour; rows missing volume,
        /// rate or target parameter are skipped silently.
        /// </summary>
        private void menuItemCalculateSpecifiedExhaustAirflowByChangesPerHour_Click(object sender, EventArgs e)
        {
            try
            {
                var selectedRowsFromSelectedCell =
                    (from DataGridViewCell cell in elementBrowser.bidBrowser.dataGridView.SelectedCells
                        select cell.OwningRow).Distinct().ToList();

                if (selectedRowsFromSelectedCell != null)
                {
                    var selectedRows =
                        (from r in selectedRowsFromSelectedCell where !r.ReadOnly select r).ToList();
                    if (selectedRows != null)
                    {
                        foreach (var row in selectedRows)
                        {
                            var element = (elementBrowser.GetBoundRow(row)["AGAElementHid"] as ElementInfoCS)
                                .Element;
                            if (element != null)
                            {
                                var parameterVolume = element.get_Parameter(BuiltInParameter.ROOM_VOLUME);
                                // The rate parameter is looked up by this literal name rather than
                                // through RoomSpaceGlobalParameters, so changing that class's
                                // constant does not change which parameter this handler reads.
                                var parameterChangePerHourExhaust =
                                    element.get_Parameter("Exaust Air Changes per Hour");
                                var parameterExhaustSpecifiedAPI =
                                    element.get_Parameter(BuiltInParameter.ROOM_DESIGN_EXHAUST_AIRFLOW_PARAM);
                                if (parameterVolume != null && parameterChangePerHourExhaust != null &&
                                    parameterExhaustSpecifiedAPI != null)
                                {
                                    var valueVolume = parameterVolume.AsDouble();
                                    // Volume is converted from internal units to cubic metres
                                    // before the product; the air-change rate is used as read,
                                    // without conversion.
                                    valueVolume = MyUnit.CovertFromAPI(DisplayUnitType.DUT_CUBIC_METERS, valueVolume);
                                    var valueChangePerHourExhaust = parameterChangePerHourExhaust.AsDouble();
                                    // For example, 50 m³ at 2 changes per hour gives 100 m³/h,
                                    // which CovertToAPI converts back to internal units.
                                    var valueAirflowExhaustMETRIC = valueVolume*valueChangePerHourExhaust;
                                    parameterExhaustSpecifiedAPI.Set(
                                        MyUnit.CovertToAPI(valueAirflowExhaustMETRIC,
                                            DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR));
                                }
                            }
                        }
                        elementBrowser.RefreshAllData(false);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Exhaust airflow equals floor area times exhaust air per square metre; rows missing any
        /// of the three parameters are skipped without a message.
        /// </summary>
        private void menuItemCalculateSpecifiedExhaustAirflowByArea_Click(object sender, EventArgs e)
        {
            try
            {
                var selectedRowsFromSelectedCell =
                    (from DataGridViewCell cell in elementBrowser.bidBrowser.dataGridView.SelectedCells
                        select cell.OwningRow).Distinct().ToList();

                if (selectedRowsFromSelectedCell != null)
                {
                    var selectedRows =
                        (from r in selectedRowsFromSelectedCell where !r.ReadOnly select r).ToList();
                    if (selectedRows != null)
                    {
                        foreach (var row in selectedRows)
                        {
                            var element = (elementBrowser.GetBoundRow(row)["AGAElementHid"] as ElementInfoCS)
                                .Element;
                            if (element != null)
                            {
                                var parameterArea = element.get_Parameter(BuiltInParameter.ROOM_AREA);
                                var parameterExhaustAirPerArea =
                                    element.get_Parameter(RoomSpaceGlobalParameters.ExhaustAirPerArea_ParameterName);
                                var parameterExhaustSpecifiedAPI =
                                    element.get_Parameter(BuiltInParameter.ROOM_DESIGN_EXHAUST_AIRFLOW_PARAM);

                                if (parameterArea != null && parameterExhaustAirPerArea != null &&
                                    parameterExhaustSpecifiedAPI != null)
                                {
                                    var valueArea = parameterArea.AsDouble();
                                    // Both inputs are converted from internal units (m² and
                                    // m³/h·m²), so their product is in m³/h before conversion
                                    // back.
                                    valueArea = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, valueArea);
                                    var valueAirPerArea = parameterExhaustAirPerArea.AsDouble();
                                    valueAirPerArea =
                                        MyUnit.CovertFromAPI(
                                            DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR_SQUARE_METER,
                                            valueAirPerArea);
                                    // For example, 20 m² at 5 m³/h per m² gives 100 m³/h.
                                    var valueExhaustAirflowMETRIC = valueArea*valueAirPerArea;
                                    parameterExhaustSpecifiedAPI.Set(
                                        MyUnit.CovertToAPI(valueExhaustAirflowMETRIC,
                                            DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR));
                                }
                            }
                        }
                        elementBrowser.RefreshAllData(false);
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Supply airflow equals the occupant count times the supply air per person, written to
        /// ROOM_DESIGN_SUPPLY_AIRFLOW_PARAM; rows missing a parameter are skipped.
        /// </summary>
        private void menuItemCalculateSpecifiedSupplyAirflowByPerson_Click(object sender, EventArgs e)
        {
            try
            {
                var selectedRowsFromSelectedCell =
                    (from DataGridViewCell cell in elementBrowser.bidBrowser.dataGridView.SelectedCells
                        select cell.OwningRow).Distinct().ToList();

                if (selectedRowsFromSelectedCell != null)
                {
                    var selectedRows =
                        (from r in selectedRowsFromSelectedCell where !r.ReadOnly select r).ToList();
                    if (selectedRows != null)
                    {
                        foreach (var row in selectedRows)
                        {
                            var element = (elementBrowser.GetBoundRow(row)["AGAElementHid"] as ElementInfoCS)
                                .Element;

                            if (element != null)
                            {
                                // ROOM_NUMBER_OF_PEOPLE_PARAM supplies the occupant count, taken
                                // as a raw double with no unit conversion.
                                var parameterArea = element.get_Parameter(BuiltInParameter.ROOM_NUMBER_OF_PEOPLE_PARAM);
                                var parameterSupplyAirPerPerson =
                                    element.get_Parameter(RoomSpaceGlobalParameters.SupplyAirPerPerson_ParameterName);
                                var parameterSupplySpecifiedAPI =
                                    element.get_Parameter(BuiltInParameter.ROOM_DESIGN_SUPPLY_AIRFLOW_PARAM);

                                if (parameterArea != null && parameterSupplyAirPerPerson != null &&
                                    parameterSupplySpecifiedAPI != null)
                                {
                                    var valueArea = parameterArea.AsDouble();
                                    var valueAirPerPerson = parameterSupplyAirPerPerson.AsDouble();
                                    valueAirPerPerson =
                                        MyUnit.CovertFromAPI(DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR,
                                            valueAirPerPerson);
                                    // For example, 6 occupants at 30 m³/h per person give 180
                                    // m³/h.
                                    var valueSupplyAirflowMETRIC = valueArea*valueAirPerPerson;
                                    parameterSupplySpecifiedAPI.Set(
                                        MyUnit.CovertToAPI(valueSupplyAirflowMETRIC,
                                            DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR));
                                }
                            }
                        }
                        elementBrowser.RefreshAllData(false);
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Supply airflow equals room volume times the supply air changes per hour; the result is
        /// converted from m³/h back to internal units.
        /// </summary>
        private void menuItemCalculateSpecifiedSupplyAirflowByChanges_Click(object sender, EventArgs e)
        {
            try
            {
                var selectedRowsFromSelectedCell =
                    (from DataGridViewCell cell in elementBrowser.bidBrowser.dataGridView.SelectedCells
                        select cell.OwningRow).Distinct().ToList();

                if (selectedRowsFromSelectedCell != null)
                {
                    var selectedRows =
                        (from r in selectedRowsFromSelectedCell where !r.ReadOnly select r).ToList();
                    if (selectedRows != null)
                    {
                        foreach (var row in selectedRows)
                        {
                            var element = (elementBrowser.GetBoundRow(row)["AGAElementHid"] as ElementInfoCS)
                                .Element;
                            if (element != null)
                            {
                                var parameterVolume = element.get_Parameter(BuiltInParameter.ROOM_VOLUME);
                                var parameterChangePerHourSupply =
                                    element.get_Parameter(RoomSpaceGlobalParameters
                                        .SupplyAirChangesPerHour_ParameterName);
                                var parameterSupplySpecifiedAPI =
                                    element.get_Parameter(BuiltInParameter.ROOM_DESIGN_SUPPLY_AIRFLOW_PARAM);
                                if (parameterVolume != null && parameterChangePerHourSupply != null &&
                                    parameterSupplySpecifiedAPI != null)
                                {
                                    var valueVolume = parameterVolume.AsDouble();
                                    // Only the volume is converted; for example, 75 m³ at 4
                                    // changes per hour gives 300 m³/h.
                                    valueVolume = MyUnit.CovertFromAPI(DisplayUnitType.DUT_CUBIC_METERS, valueVolume);
                                    var valueChangePerHourSupply = parameterChangePerHourSupply.AsDouble();
                                    var valueAirflowSupplyMETRIC = valueVolume*valueChangePerHourSupply;
                                    parameterSupplySpecifiedAPI.Set(
                                        MyUnit.CovertToAPI(valueAirflowSupplyMETRIC,
                                            DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR));
                                }
                            }
                        }
                        elementBrowser.RefreshAllData(false);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Supply airflow equals floor area times supply air per square metre, using the same row
        /// filtering and conversions as the exhaust by-area handler.
        /// </summary>
        private void menuItemCalculateSpecifiedSupplyAirflowByArea_Click(object sender, EventArgs e){
            try
            {
                //read from form
                var selectedRowsFromSelectedCell =
                    (from DataGridViewCell cell in elementBrowser.bidBrowser.dataGridView.SelectedCells
                        select cell.OwningRow).Distinct().ToList();

                if (selectedRowsFromSelectedCell != null)
                {
                    var selectedRows =
                        (from r in selectedRowsFromSelectedCell where !r.ReadOnly select r).ToList();
                    if (selectedRows != null)
                    {
                        foreach (var row in selectedRows)
                        {
                            var element = (elementBrowser.GetBoundRow(row)["AGAElementHid"] as ElementInfoCS)
                                .Element;
                            if (element != null)
                            {
                                var parameterArea = element.get_Parameter(BuiltInParameter.ROOM_AREA);
                                var parameterSupplyAirPerArea =
                                    element.get_Parameter(RoomSpaceGlobalParameters.SupplyAirPerArea_ParameterName);
                                var parameterSupplySpecifiedAPI =
                                    element.get_Parameter(BuiltInParameter.ROOM_DESIGN_SUPPLY_AIRFLOW_PARAM);

                                if (parameterArea != null && parameterSupplyAirPerArea != null &&
                                    parameterSupplySpecifiedAPI != null)
                                {
                                    var valueArea = parameterArea.AsDouble();
                                    // Area goes to m² and the rate to m³/h·m² before multiplying;
                                    // for example, 12 m² at 10 m³/h per m² gives 120 m³/h.
                                    valueArea = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, valueArea);
                                    var valueAirPerArea = parameterSupplyAirPerArea.AsDouble();
                                    valueAirPerArea =
                                        MyUnit.CovertFromAPI(
                                            DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR_SQUARE_METER,
                                            valueAirPerArea);
                                    var valueSupplyAirflowMETRIC = valueArea*valueAirPerArea;
                                    parameterSupplySpecifiedAPI.Set(
                                        MyUnit.CovertToAPI(valueSupplyAirflowMETRIC,
                                            DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR));
                                }
                            }
                        }


                        //Refresh grid
                        elementBrowser.RefreshAllData(false);
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Insert or update rooms as space
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuItemInsertSpaceBySelectedRooms_Click(object sender, EventArgs e)
        {
            // Passes only the Room elements among the browser's selected entries to space
            // placement; other categories in the selection are ignored. Nothing happens when the
            // selection is empty or null.
            var selectedElements = elementBrowser.GetSelectedElementInfoCSList();
            if (selectedElements != null && selectedElements.Count > 0)
            {
                var elementlist = new List<Element>();
                foreach (var item in selectedElements)
                {
                    if (item != null && item.Element != null && item.Element is Autodesk.Revit.DB.Architecture.Room)
                    {
                        elementlist.Add(item.Element);
                    }
                }
                // The placement result is also stored in the public insertion field; the grid is
                // refreshed only on success, and a refresh failure is reported in an error box.
                insertion = CommonFunctions.PlaceSpacesByRoomFromModifyForm(commandData, elementlist, _initialDirectory,
                    _initialFile);
                if (insertion)
                {
                    try
                    {
                        elementBrowser.RefreshAllData(false);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageRefreshDataError"), ex.Message), ConfigAppDomain.GetComponentName(),
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }


        /// <summary>
        /// Insert or update room with space geometry
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuItemUpdateRoomSpace_Click(object sender, EventArgs e)
        {
            // Opens GeneralParameterCreatorForm to update rooms or spaces from a type file. The
            // selection must span exactly one category, and only rooms or MEP spaces proceed; any
            // other single category returns silently.
            var selectedElements = elementBrowser.GetSelectedElementInfoCSList();
            if (selectedElements != null && selectedElements.Count > 0)
            {
                var elementlist = new List<Element>();
                var categoryList = new HashSet<int>();
                foreach (var item in selectedElements)
                {
                    if (item != null && item.Element != null)
                    {
                        elementlist.Add(item.Element);
                        if (item.Element.Category != null && item.Element.Category.Id != null &&
                            !categoryList.Contains(item.Element.Category.Id.IntegerValue))
                        {
                            categoryList.Add(item.Element.Category.Id.IntegerValue);
                        }
                    }
                }
                // Elements without a category add nothing to categoryList, so a selection of only
                // such elements gives a count of 0 and is rejected like a mixed selection.
                if (categoryList.Count > 1 || categoryList.Count == 0)
                {
                    MessageBox.Show(Ac.Mui.Localization.GetString("messagePleaseSelectOnlyOneCartegory"), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                if (elementlist[0].Category.Id.IntegerValue != (int)BuiltInCategory.OST_Rooms &&
                   elementlist[0].Category.Id.IntegerValue != (int)BuiltInCategory.OST_MEPSpaces)
                    return;

                string csvFile = string.Empty;
                // The type file is chosen by category and resolved under _initialDirectory: one
                // file for rooms, another for MEP spaces.
                if (elementlist[0].Category.Id.IntegerValue == (int)BuiltInCategory.OST_Rooms)
                    csvFile = Path.Combine(_initialDirectory,
                        "Room_Types.PN_3.PG_ENERGY_ANALYSIS.OST_Rooms.txt");
                else if (elementlist[0].Category.Id.IntegerValue == (int)BuiltInCategory.OST_MEPSpaces)
                    csvFile = Path.Combine(_initialDirectory,
                        "Space_Types.PN_14.PG_ENERGY_ANALYSIS.OST_MEPSpaces.txt");

                // The grid is refreshed only when the creator form closes with OK.
                var generalParameterCreatorForm = new GeneralParameterCreatorForm(commandData,
                    Ac.Mui.Localization.GetString("menuItemUpdateRoomSpace"),
                    elementlist, _initialDirectory, csvFile, true, true, false);
                if (generalParameterCreatorForm.ShowDialog() == DialogResult.OK)
                {
                    //Refresh grid
                    elementBrowser.RefreshAllData(false);
                }
            }
            else
            {
                MessageBox.Show(Ac.Mui.Localization.GetString("messagePleaseSelectOneDataRow"), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        /// <summary>
        /// Show general parameter creation form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuItemShowGeneralParameterCreationForm_Click(object sender, EventArgs e)
        {
            // Creates or fills parameters for the selected elements. It rejects selections
            // spanning more than one category; unlike the room/space update, a selection with no
            // categorised elements is allowed here. LibraryLocation decides between NormativeData
            // and GeneralParameterCreatorForm.
            var selectedElements = elementBrowser.GetSelectedElementInfoCSList();

            if (selectedElements != null && selectedElements.Count > 0)
            {
                var elementlist = new List<Element>();
                var categoryList = new HashSet<int>();
                foreach (var item in selectedElements)
                {
                    if (item != null && item.Element != null)
                    {
                        elementlist.Add(item.Element);
                        if (item.Element.Category != null && item.Element.Category.Id != null &&
                            !categoryList.Contains(item.Element.Category.Id.IntegerValue))
                        {
                            categoryList.Add(item.Element.Category.Id.IntegerValue);
                        }
                    }
                }
                if (categoryList.Count > 1)
                {
                    MessageBox.Show(Ac.Mui.Localization.GetString("messagePleaseSelectOnlyOneCartegory"), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                if (LibraryLocation != null)
                {
                    // NormativeData changes are wrapped in a subtransaction so a failed or
                    // unsuccessful run is rolled back as a whole.
                    Autodesk.Revit.DB.SubTransaction trans = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
                    try
                    {
                        var allCategories = elementBrowser.GetAllElementsCategories();
                        // This requires the browser as a whole to hold exactly one category.
                        // Otherwise the subtransaction is never started, and the click does
                        // nothing further.
                        if (allCategories != null && allCategories.Count == 1)
                        {
                            trans.Start();
                            // The category id comes from the browser's category map, not from the
                            // selection, and the element list holds the selected elements.
                            NormativeData normativeData = new NormativeData(commandData, LibraryLocation);
                            normativeData.CategoryId = allCategories.ElementAt(0).Key;
                            normativeData.Elements = elementlist;
                            Autodesk.Revit.UI.Result result = normativeData.ManageData("PV_M_", "Project Data - Proceed Files");
                            if (result == Autodesk.Revit.UI.Result.Succeeded)
                            {
                                // The document is regenerated before and after the grid refresh,
                                // so the refresh reads updated values and the commit sees a
                                // regenerated model.
                                Utilities.Utilities.RegenerateDocument(commandData.Application.ActiveUIDocument.Document);
                                elementBrowser.RefreshAllData(false);
                                Utilities.Utilities.RegenerateDocument(commandData.Application.ActiveUIDocument.Document);
                                SubTransactionUtilities.Commit(trans);
                            }
                            else
                            {
                                // A non-Succeeded result, and any exception in the catch below,
                                // both roll the subtransaction back through
                                // SubTransactionUtilities.
                                SubTransactionUtilities.RollBack(trans);
                            }
                        }
                    }
                    catch
                    {
                        SubTransactionUtilities.RollBack(trans);
                    }
                }
                else
                {
                    // Without a library location, the generic creator form runs on the selected
                    // elements, and the grid refreshes only when it closes with OK.
                    var generalParameterCreatorForm = new GeneralParameterCreatorForm(commandData, Ac.Mui.Localization.GetString("commandCreateParametes"),
                    elementlist, true);
                    if (generalParameterCreatorForm.ShowDialog() == DialogResult.OK)
                    {
                        //Refresh grid
                        elementBrowser.RefreshAllData(false);
                    }
                }
            }
            else
            {
                MessageBox.Show(Ac.Mui.Localization.GetString("messagePleaseSelectOneDataRow"), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }




        /// <summary>
        /// Collects the data and displays the dialog
        /// </summary>
        /// <param name="commandData">Revit data</param>
        /// <param name="allDocuments">All loaded documents</param>
        /// <param name="elements">Elements to be displayed</param>
        /// <param name="selectedElements">The selected set of elements</param>
        /// <param name="categorySelectedParametersXmlFile"></param>
        /// <returns></returns>
        public DialogResult ShowDialog2(ExternalCommandData commandData, List<Document> allDocuments,
            List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements,
            string categorySelectedParametersXmlFile)
        {
            
            // Shows a marquee progress indicator while the browser loads. Both exit paths below
            // hide it, the failure path before returning Cancel and the success path before the
            // form is shown.
            Ac.Gui.Forms.Progress.Show("Processing Data", true);
            Ac.Gui.Forms.Progress.ProgressMargue();

            //Revit data
            this.commandData = commandData;

            //Collect parameters for calculated parameters
            List<ParameterInfo> defaultParameters = new List<ParameterInfo>();
            // The first element enumerated from the selected set serves as the sample for
            // FillDefaultParameters; with no selection, space stays null and every column becomes
            // a name-only placeholder.
            Element space = null;
            if (selectedElements != null && selectedElements.Count > 0)
            {
                space = selectedElements.ElementAt(0).Element;
            }
            FillDefaultParameters(defaultParameters, space);
            // Default columns are registered before the controller is replaced and before Init, so
            // Init loads the grid with them for this parameters file.
            elementBrowser.InitWithDefaultSelectedParameters(categorySelectedParametersXmlFile, defaultParameters);
            elementBrowser.controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile, null);

            //Initialize
            if (!elementBrowser.Init(commandData, allDocuments, elements, selectedElements, null, true, ref selectedCategoriesName, false))
            {
                if (Ac.Gui.Forms.Progress.IsShown) Ac.Gui.Forms.Progress.Hide();
                return DialogResult.Cancel;
            }

            // Appends the category name, possibly updated by Init through ref, to the existing
            // title.
            Text += " - " + selectedCategoriesName;

            if (Ac.Gui.Forms.Progress.IsShown) Ac.Gui.Forms.Progress.Hide();

            // Opens the form modally; its result comes from the OK or Cancel handlers.
            return ShowDialog();
        }

        #endregion public methods

        #region private methods


        /// <summary>
        /// Appends the default grid columns for the current mode in a fixed order, with Level
        /// always first. Supply mode adds 7 entries (Level, Area, Volume, supply changes per hour,
        /// per area, per person, specified supply); exhaust mode adds 9 (Level, Area, Volume,
        /// exhaust changes per hour, per area, per fixture unit, per person, per space, specified
        /// exhaust). Where the sample element has the parameter, its real Parameter is used;
        /// otherwise a Double placeholder with the global name is added.
        /// </summary>
        private void FillDefaultParameters(List<ParameterInfo> defaultParameters, Element space){
            if (supplyAirflowForm)
            {
                // Level is always added by name as a String column with the caption key
                // "globalCaptionLevel", independent of the sample element.
                defaultParameters.Add(new ParameterInfo(RoomSpaceGlobalParameters.Level_ParameterName, StorageType.String, "globalCaptionLevel"));

                Parameter parameterArea = null;
                Parameter parameterVolume = null;
                Parameter parameterChangePerHourSupply = null;
                Parameter parameterSupplyAirPerArea = null;
                Parameter parameterSupplyAirPerPerson = null;
                Parameter parameterSupplySpecified = null;


                // With a null space, all lookups are skipped and each column below falls back to
                // its name-only placeholder.
                if (space != null)
                {
                    parameterArea = space.get_Parameter(BuiltInParameter.ROOM_AREA);
                    parameterVolume = space.get_Parameter(BuiltInParameter.ROOM_VOLUME);

                    parameterChangePerHourSupply =
                        space.get_Parameter(RoomSpaceGlobalParameters.SupplyAirChangesPerHour_ParameterName);
                    parameterSupplyAirPerArea =
                        space.get_Parameter(RoomSpaceGlobalParameters.SupplyAirPerArea_ParameterName);
                    parameterSupplyAirPerPerson =
                        space.get_Parameter(RoomSpaceGlobalParameters.SupplyAirPerPerson_ParameterName);
                    parameterSupplySpecified = space.get_Parameter(BuiltInParameter.ROOM_DESIGN_SUPPLY_AIRFLOW_PARAM);
                }

                // Each pair follows the same rule: a real parameter found on the sample element,
                // passed with true, or otherwise a placeholder built from the parameter name and
                // StorageType.Double.
                if (parameterArea != null)
                {
                    defaultParameters.Add(new ParameterInfo(parameterArea, true));
                }
                else
                {
                    defaultParameters.Add(new ParameterInfo(RoomSpaceGlobalParameters.Area_ParameterName, StorageType.Double));
                }


                if (parameterVolume != null)
                {
                    defaultParameters.Add(new ParameterInfo(parameterVolume, true));
                }
                else
                {
                    defaultParameters.Add(new ParameterInfo(RoomSpaceGlobalParameters.Volume_ParameterName, StorageType.Double));
                }


                if (parameterChangePerHourSupply != null)
                {
                    defaultParameters.Add(new ParameterInfo(parameterChangePerHourSupply, true));
                }
                else
                {
                    defaultParameters.Add(new ParameterInfo(RoomSpaceGlobalParameters.SupplyAirChangesPerHour_ParameterName, StorageType.Double));
                }


                if (parameterSupplyAirPerArea != null)
                {
                    defaultParameters.Add(new ParameterInfo(parameterSupplyAirPerArea, true));
                }
                else
                {
                    defaultParameters.Add(new ParameterInfo(RoomSpaceGlobalParameters.SupplyAirPerArea_ParameterName, StorageType.Double));
                }


                if (parameterSupplyAirPerPerson != null)
                {
                    defaultParameters.Add(new ParameterInfo(parameterSupplyAirPerPerson, true));
                }
                else
                {
                    defaultParameters.Add(new ParameterInfo(RoomSpaceGlobalParameters.SupplyAirPerPerson_ParameterName, StorageType.Double));
                }

                if (parameterSupplySpecified != null)
                {
                    defaultParameters.Add(new ParameterInfo(parameterSupplySpecified, true));
                }
                else
                {
                    defaultParameters.Add(new ParameterInfo(
                        RoomSpaceGlobalParameters.SpecifiedSupplyAirflow_ParameterName, StorageType.Double));
                }
            }
            else
            {
                // The exhaust list follows the same fallback rule as supply but has its own order:
                // fixture unit comes before per person and per space, and the specified exhaust
                // airflow comes last.
                defaultParameters.Add(new ParameterInfo(RoomSpaceGlobalParameters.Level_ParameterName, StorageType.String, "globalCaptionLevel"));


                Parameter parameterArea = null;
                Parameter parameterVolume = null;
                Parameter parameterChangePerHourExhaust = null;
                Parameter parameterExhaustSpecifiedAPI = null;
                Parameter parameterExhaustAirPerArea = null;
                Parameter parameterExhaustAirPerPerson = null;
                Parameter parameterExhaustAirPerSpace = null;
                Parameter parameterExhaustAirPerFixtureUnit = null;

                if (space != null)
                {
                    parameterArea = space.get_Parameter(BuiltInParameter.ROOM_AREA);
                    parameterVolume = space.get_Parameter(BuiltInParameter.ROOM_VOLUME);
                    parameterChangePerHourExhaust =
                        space.get_Parameter(RoomSpaceGlobalParameters.ExhaustAirChangesPerHour_ParameterName);
                    parameterExhaustAirPerArea =
                        space.get_Parameter(RoomSpaceGlobalParameters.ExhaustAirPerArea_ParameterName);
                    parameterExhaustAirPerPerson =
                        space.get_Parameter(RoomSpaceGlobalParameters.ExhaustAirPerPerson_ParameterName);
                    parameterExhaustAirPerSpace =
                        space.get_Parameter(RoomSpaceGlobalParameters.ExhaustAirPerSpace_ParameterName);
                    parameterExhaustAirPerFixtureUnit =
                        space.get_Parameter(RoomSpaceGlobalParameters.ExhaustAirPerFixtureUnit_ParameterName);
                    parameterExhaustSpecifiedAPI = space.get_Parameter(BuiltInParameter.ROOM_DESIGN_EXHAUST_AIRFLOW_PARAM);
                }

                if (parameterArea != null)
                {
                    defaultParameters.Add(new ParameterInfo(parameterArea, true));
                }
                else
                {
                    defaultParameters.Add(new ParameterInfo(RoomSpaceGlobalParameters.Area_ParameterName, StorageType.Double));
                }

                if (parameterVolume != null)
                {
                    defaultParameters.Add(new ParameterInfo(parameterVolume, true));
                }
                else
                {
                    defaultParameters.Add(new ParameterInfo(RoomSpaceGlobalParameters.Volume_ParameterName, StorageType.Double));
                }

                if (parameterChangePerHourExhaust != null)
                {
                    defaultParameters.Add(new ParameterInfo(parameterChangePerHourExhaust, true));
                }
                else
                {
                    defaultParameters.Add(new ParameterInfo(
                        RoomSpaceGlobalParameters.ExhaustAirChangesPerHour_ParameterName, StorageType.Double));
                }

                if (parameterExhaustAirPerArea != null)
                {
                    defaultParameters.Add(new ParameterInfo(parameterExhaustAirPerArea, true));
                }
                else
                {
                    defaultParameters.Add(new ParameterInfo(RoomSpaceGlobalParameters.ExhaustAirPerArea_ParameterName, StorageType.Double));
                }

                // Both the per-fixture-unit and per-space columns are added here, matching the two
                // extra exhaust calculations in the context menu.
                if (parameterExhaustAirPerFixtureUnit != null)
                {
                    defaultParameters.Add(new ParameterInfo(parameterExhaustAirPerFixtureUnit, true));
                }
                else
                {
                    defaultParameters.Add(new ParameterInfo(RoomSpaceGlobalParameters.ExhaustAirPerFixtureUnit_ParameterName, StorageType.Double));
                }


                if (parameterExhaustAirPerPerson != null)
                {
                    defaultParameters.Add(new ParameterInfo(parameterExhaustAirPerPerson, true));
                }
                else
                {
                    defaultParameters.Add(new ParameterInfo(RoomSpaceGlobalParameters.ExhaustAirPerPerson_ParameterName, StorageType.Double));
                }

                if (parameterExhaustAirPerSpace != null)
                {
                    defaultParameters.Add(new ParameterInfo(parameterExhaustAirPerSpace, true));
                }
                else
                {
                    defaultParameters.Add(new ParameterInfo(RoomSpaceGlobalParameters.ExhaustAirPerSpace_ParameterName, StorageType.Double));
                }


                if (parameterExhaustSpecifiedAPI != null)
                {
                    defaultParameters.Add(new ParameterInfo(parameterExhaustSpecifiedAPI, true));
                }
                else
                {
                    defaultParameters.Add(new ParameterInfo(
                        RoomSpaceGlobalParameters.SpecifiedExhaustAirflow_ParameterName, StorageType.Double));
                }
            }
            
        }

        /// <summary>
        /// Turns the saved group selection in the parameters file into an ElementFieldGroups flag
        /// set by OR-ing one flag per recognised invariant group name. For example, Groups
        /// {"Common","Mechanical"} gives Common | Mechanical. Unknown names add nothing, and a null
        /// selected filter returns None.
        /// </summary>
        private ElementInfoCS.ElementFieldGroups GetAgregattedGroups(string categorySelectedParametersXmlFile){
            var controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile, null);
            ElementFilter filter;
            ElementFilterSelected selectedFilter;
            controler.GetFilter(out filter, out selectedFilter);
            var aggregattedGroup = ElementInfoCS.ElementFieldGroups.None;

            #region Aggregated category Group

            if (selectedFilter != null) {
                foreach (string groupName in selectedFilter.Groups) {
                    // These comparisons are exact and case-sensitive against invariant names;
                    // "Costs" maps to the Cost flag, and a repeated name is harmless because OR is
                    // idempotent.
                    if (groupName == "Architectural") {
                        aggregattedGroup = aggregattedGroup | ElementInfoCS.ElementFieldGroups.Architectural;
                    }
                
                    if (groupName == "Common") {
                        aggregattedGroup = aggregattedGroup | ElementInfoCS.ElementFieldGroups.Common;
                    }
                
                    if (groupName == "Host") {
                        aggregattedGroup = aggregattedGroup | ElementInfoCS.ElementFieldGroups.Host;
                    }
                
                    if (groupName == "Mechanical") {
                        aggregattedGroup = aggregattedGroup | ElementInfoCS.ElementFieldGroups.Mechanical;
                    }
                
                    if (groupName == "Costs") {
                        aggregattedGroup = aggregattedGroup | ElementInfoCS.ElementFieldGroups.Cost;
                    }
                
                    if (groupName == "Assembly") {
                        aggregattedGroup = aggregattedGroup | ElementInfoCS.ElementFieldGroups.Assembly;
                    }
                }
                // When no groups were saved but individual fields were, the groups are derived
                // from the fields instead, replacing the still-None result.
                if (selectedFilter.Groups.Count == 0 && selectedFilter.Fields.Count != 0) {
                    aggregattedGroup = GetAgregattedGroupsFromFields(selectedFilter, filter);
                }
            }

           
            #endregion Aggregated groups

            return aggregattedGroup;
        }


        /// <summary>
        /// ORs the flag whose localized caption equals groupName into the ref argument, leaving
        /// other flags intact. It compares display captions in the current UI language, not the
        /// invariant names used in GetAgregattedGroups.
        /// </summary>
        private void GetAgregattedGroupFromGroupName(ref ElementInfoCS.ElementFieldGroups agregatedFieldGroup, string groupName)
        {
            if (groupName == Ac.Mui.Localization.GetString("globalCaptionArchitectural"))
            {
                agregatedFieldGroup = agregatedFieldGroup | ElementInfoCS.ElementFieldGroups.Architectural;
            }

            if (groupName == Ac.Mui.Localization.GetString("globalCaptionCommon"))
            {
                agregatedFieldGroup = agregatedFieldGroup | ElementInfoCS.ElementFieldGroups.Common;
            }

            if (groupName == Ac.Mui.Localization.GetString("globalCaptionHost"))
            {
                agregatedFieldGroup = agregatedFieldGroup | ElementInfoCS.ElementFieldGroups.Host;
            }

            if (groupName == Ac.Mui.Localization.GetString("globalCaptionMechanical"))
            {
                agregatedFieldGroup = agregatedFieldGroup | ElementInfoCS.ElementFieldGroups.Mechanical;
            }

            if (groupName == Ac.Mui.Localization.GetString("globalCaptionCosts"))
            {
                agregatedFieldGroup = agregatedFieldGroup | ElementInfoCS.ElementFieldGroups.Cost;
            }

            if (groupName == Ac.Mui.Localization.GetString("globalCaptionAssembly"))
            {
                agregatedFieldGroup = agregatedFieldGroup | ElementInfoCS.ElementFieldGroups.Assembly;
            }
        }

        /// <summary>
        /// Keeps the browser's category pick button visible but disabled, so the user sees it
        /// without being able to change categories.
        /// </summary>
        public void DissablePickCategoriesButton()
        {
            elementBrowser.bidBrowser.GenericButton1.Visible = true;
            elementBrowser.bidBrowser.GenericButton1.Enabled = false;
        }

        #endregion private methods
        

        /// <summary>
        /// Derives group flags from individually saved fields. Each saved field name is matched
        /// against the localized mlCode of the filter's fields; the first match's first group name
        /// is then looked up among the filter groups, and that group's localized caption is mapped
        /// to a flag. Fields with no match or no group contribute nothing.
        /// </summary>
        private ElementInfoCS.ElementFieldGroups GetAgregattedGroupsFromFields(ElementFilterSelected elementFilterSelected, ElementFilter elementFilter)
        {
            ElementInfoCS.ElementFieldGroups aggregattedGroup = ElementInfoCS.ElementFieldGroups.None;
            foreach (var field in elementFilterSelected.Fields)
            {
                // Matching uses localized strings, so saved field names must be in the current UI
                // language to be found.
                var typedfield =
                    elementFilter.Fields.Where(x => Ac.Mui.Localization.GetString(x.mlCode) == field).ToList();
                if (typedfield.Count > 0 && typedfield[0].GroupCollection != null &&
                    typedfield[0].GroupCollection.Count > 0)
                {
                    // Only the first group listed for the field is used, even if the field belongs
                    // to several groups.
                    var group =
                        elementFilter.Groups.Where(x => x.Name == typedfield[0].GroupCollection[0]).ToList();
                    if (group != null && group.Count > 0)
                    {
                        var groupName = Ac.Mui.Localization.GetString(group[0].mlCode);
                        GetAgregattedGroupFromGroupName(ref aggregattedGroup, groupName);
                    }
                }
            }
            return aggregattedGroup;
        }

        /// <summary>
        /// Hides the sort-mark item if the menu has one; the string indexer returns null when no
        /// item has that key, so the resulting exception is swallowed. It then restores the stored
        /// geometry and forces a normal window state.
        /// </summary>
        private void MODIFY2_TEST_Load(object sender, EventArgs e)
        {
            if (elementBrowser != null) {
                try {
                    elementBrowser.bidBrowser.cmGrid.Items["menuItemSortMark"].Visible = false;
                } catch { }

            }
            //Initial size
            SetPosition();
            WindowState = FormWindowState.Normal;
        }

        /// <summary>
        /// A saved X of 0 is taken to mean nothing was stored yet, so a form last closed at exactly
        /// X = 0 reopens at the default 100,100 with its designer size.
        /// </summary>
        private void SetPosition()
        {
            if (locationX != 0)
            {
                Location = new System.Drawing.Point(locationX, locationY);
                Size = new System.Drawing.Size(width, height);
            }
            else
                Location = new System.Drawing.Point(100, 100);
        }

        /// <summary>
        /// Saves position and size into the static fields on every close, including Cancel and the
        /// window close box, for SetPosition to reuse next time.
        /// </summary>
        private void MODIFY2_TEST_FormClosing(object sender, FormClosingEventArgs e)
        {
            System.Drawing.Point location = Location;
            locationX = location.X;
            System.Drawing.Point location2 = Location;
            locationY = location2.Y;
            height = Height;
            width = Width;
        }


        /// <summary>
        /// Setting DialogResult before Close makes the modal ShowDialog call return Cancel.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// For each element the browser holds as selected, constructs a selected-flag ElementInfoCS
        /// without keeping it, then closes the dialog with OK.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            var selectedElements = elementBrowser.selectedElements;

            foreach (ElementInfoCS row in selectedElements)
            {

                var curel = new ElementInfoCS(row.Element, true);
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
