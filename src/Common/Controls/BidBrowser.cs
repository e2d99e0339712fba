/*
 * Shows a DataTable of elements in two panes: a tree that nests rows by the chosen grouping
 * fields, and a grid of the rows under the selected tree node. Init stores the table and
 * controller, reads the grouping fields from the controller's filter and calls UpdateTree, which
 * maps each node where a row's grouping path ends to its rows in _treeRows. Selecting a node
 * builds a fresh temporary table (group columns first, read-only), copies in the rows of that node
 * and its descendants, and records in _newOldRows which source row each copy came from. Filtering,
 * searching and sorting rebuild the temporary table from the rows on screen and carry that mapping
 * along, so grid edits are written back to the source rows and deletions reach them too.
 * CollectUiData and SetUiData save and restore sort, filters and the current cell around a
 * regrouping; Init must run before any tree or grid operation.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser;
using Autodesk.Revit.UI;
using System.Data;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using System.ComponentModel;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations;
using System.Linq;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Interfaces;
using Autodesk.Revit.DB;
using Ac.Gui.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    public partial class BidBrowser : UserControl
    {
        /// <summary>
        /// Documents handed to RefillDataTable when new field groups are added; set only by the
        /// six-argument Init overload.
        /// </summary>
        private List<Autodesk.Revit.DB.Document> _allDocuments;

        /// <summary>
        /// Elements whose data is reloaded into the table by FillMoreElementInfoIfNeeded; set only
        /// by the six-argument Init overload.
        /// </summary>
        public List<ElementInfoCS> _elements;

        public List<ParameterInfo> _allParameters;

        public List<ParameterInfo> _selectedParameter;

        /// <summary>
        /// Command context supplied to Init: source of the active document, passed to the
        /// table-drawing dialog and used to delete elements.
        /// </summary>
        private ExternalCommandData _commandData;        
        /// <summary>
        /// Supplies the grouping filter and its selected state through GetFilter; read at Init and
        /// again each time grouping is configured.
        /// </summary>
        private BidBrowserControler _controler;
        /// <summary>
        /// Maps each tree node where a row's grouping path ends to the source rows in that group.
        /// Rows with no usable grouping field end at the root. Rebuilt from scratch by UpdateTree.
        /// </summary>
        private Dictionary<TreeNode, List<DataRow>> _treeRows;
        /// <summary>
        /// Grouping filter; DeserializeSelected().Fields gives the ordered grouping columns stored
        /// in _groupFields.
        /// </summary>
        private DataSerializations.ElementFilter _filter;
        /// <summary>
        /// Selected state of the grouping filter; its Groups list is the baseline
        /// GetNewlyAddedGroups compares against.
        /// </summary>
        private DataSerializations.ElementFilterSelected _filterSelected;
        /// <summary>
        /// Columns that nest the tree, outermost first. They also become the first, read-only,
        /// tinted columns of every temporary table.
        /// </summary>
        private List<String> _groupFields;
        /// <summary>
        /// Key is a row of the temporary table bound to the grid; value is the source row in
        /// _dataTable it was copied from. Every row on screen should have an entry: the filters and
        /// sorts remove the old key and add the new copy with the same value, and edits and
        /// deletions look rows up here.
        /// </summary>
        private Dictionary<DataRow, DataRow> _newOldRows;
        /// <summary>
        /// When set, limits and orders the non-group columns of the temporary table; null means
        /// every column of _dataTable.
        /// </summary>
        private List<String> _visibleColumns;
        private Document _document;
        private UIDocument _uidoc;

        /// <summary>
        /// Width per column name, recorded by the width handler and reapplied by ShowTmpTable after
        /// each rebind, so widths survive regrouping and filtering.
        /// </summary>
        private Dictionary<String, Int32> _columnsWidths;

        /// <summary>
        /// Column names of the last sort applied; saved by CollectUiData and reapplied by SetUiData
        /// after regrouping.
        /// </summary>
        public List<String> Sort = new List<string>();

        /// <summary>
        /// Tree path of the selected node, filled by the hosting form; ExpandNodes matches each
        /// entry's Value to a node's text, one level per entry.
        /// </summary>
        public List<KeyValue> RowFilter = new List<KeyValue>();

        /// <summary>
        /// Column name and cell text pairs of the last grid filter, reapplied by SetUiData after
        /// the tree has been rebuilt.
        /// </summary>
        public List<KeyValue> RowFilterGrid = new List<KeyValue>();

        /// <summary>
        /// Column of the saved current cell; -1 means nothing saved.
        /// </summary>
        public Int32 ColumnIndex = -1;

        /// <summary>
        /// Row of the saved current cell; -1 means nothing saved. Both indices are positions, so
        /// after a sort they may point at a different row.
        /// </summary>
        public Int32 RowIndex = -1;

        /// <summary>
        /// When false, the next ShowTmpTable skips binding once and sets this back to true.
        /// </summary>
        public Boolean RefreshDataNeeded = true;

        /// <summary>
        /// Copy of Sort held between CollectUiData and SetUiData.
        /// </summary>
        private List<String> _sortTmp = new List<string>();

        /// <summary>
        /// Copy of RowFilter held between CollectUiData and SetUiData.
        /// </summary>
        public List<KeyValue> _rowFilterTmp = new List<KeyValue>();

        /// <summary>
        /// Set by the grid's Sorted event and consumed by the next column header click handler.
        /// </summary>
        bool sorted = false;

        /// <summary>
        /// Makes SetData run once until cleared; while set, node selection keeps the current
        /// RowFilter instead of asking the form for a new one. Cleared by clicking the tree and by
        /// SetUiData before it calls SetData.
        /// </summary>
        public bool DataSettingsStarted = false;

        /// <summary>
        /// Source table; every temporary table shown in the grid is built from its columns and
        /// rows.
        /// </summary>
        public DataTable _dataTable;

        /// <summary>
        /// When set, the next node selection clears RowFilterGrid and resets this flag.
        /// </summary>
        public bool _resetRowFilterGrid = false;

        /// <summary>
        /// When set, UpdateTree sorts the default view by the grouping fields while building, so
        /// sibling nodes are created in sorted order; the sort is removed afterwards.
        /// </summary>
        public bool SortTreeView = false;

        /// <summary>
        /// Applied each time the grid menu opens: while true, the duplicate-row item is hidden; the
        /// two flags below do the same for insert and search.
        /// </summary>
        public bool hideCopyRow = true;
        public bool hideInserRow = true;
        public bool hideSearch = true;

        /// <summary>
        /// One-shot: the next menu opening removes the last separator, then clears this flag so
        /// nothing more is removed later.
        /// </summary>
        public bool hideLastSeparator = false;

        /// <summary>
        /// Cells captured by the last filter-by-selected-data command.
        /// </summary>
        private List<DataGridViewCell> selected;

        /// <summary>
        /// Outside the designer, texts are localized and the maps created; buttons and the grid
        /// menu stay disabled until Init has supplied data.
        /// </summary>
        public BidBrowser()
        {
            this.InitializeComponent();
            if (!DesignMode)
            {
                // Localizes the control texts; the menu items get their own texts just after.
                Ac.Mui.Localization.SetControlsText(this);

                SetMenuItemsMultiLanguage();

                _treeRows = new Dictionary<TreeNode, List<DataRow>>();
                _newOldRows = new Dictionary<DataRow, DataRow>();
                _columnsWidths = new Dictionary<String, Int32>();
                buttonConfigureGrouping.Enabled = false;
                buttonExport2Excel.Enabled = false;
                buttonDrawTable.Enabled = false;
                cmGrid.Enabled = false;
            }
        }

        /// <summary>
        /// Each grid menu item's text is looked up with its field name as key and replaces the
        /// designer text.
        /// </summary>
        private void SetMenuItemsMultiLanguage()
        {
            menuItemDeleteRows.Text = Ac.Mui.Localization.GetString("menuItemDeleteRows");
            menuItemChangeValue.Text = Ac.Mui.Localization.GetString("menuItemChangeValue");
            menuItemSelectColumn.Text = Ac.Mui.Localization.GetString("menuItemSelectColumn");
            menuItemSort.Text = Ac.Mui.Localization.GetString("menuItemSort");
            menuItemFilterBySelectedData.Text = Ac.Mui.Localization.GetString("menuItemFilterBySelectedData");
            menuItemDistinctValues.Text = Ac.Mui.Localization.GetString("menuItemDistinctValues");
            menuItemRemoveFilter.Text = Ac.Mui.Localization.GetString("menuItemRemoveFilter");
            menuItemCopyToClipboard.Text = Ac.Mui.Localization.GetString("menuItemCopyToClipboard");
            menuItemCopyDataRow.Text = Ac.Mui.Localization.GetString("menuItemCopyDataRow");
            menuItemInsertNewDataRow.Text = Ac.Mui.Localization.GetString("menuItemInsertNewDataRow");
            menuItemSearch.Text = Ac.Mui.Localization.GetString("menuItemSearch");
       
        }

        /// <summary>
        /// The live map, not a copy: changes a caller makes here alter where grid edits and
        /// deletions are written.
        /// </summary>
        public Dictionary<DataRow, DataRow> NewOldRows
        {
            get
            {
                return _newOldRows;
            }
        }

        public ContextMenuStrip GridContextMenu
        {
            get
            {
                return cmGrid;
            }
        }

        public DataGridView DataGridView
        {
            get
            {
                return dataGridView;
            }
        }

        /// <summary>
        /// Replacing the table does not rebuild the tree; call UpdateTree afterwards or the tree
        /// keeps pointing at rows of the old table.
        /// </summary>
        public DataTable DataTable
        {
            get
            {
                return _dataTable;
            }
            set
            {
                _dataTable = value;
            }
        }

        /// <summary>
        /// Null until Init has run.
        /// </summary>
        public List<String> GroupFields
        {
            get
            {
                return _groupFields;
            }
        }

        public DataSerializations.ElementFilterSelected FilterSelected
        {
            get
            {
                return _filterSelected;
            }
        }

        public Button GenericButton { get { return btGeneric; } }

        public Button GenericButton1 { get { return btGeneric1; } }

        public Button ConfigureGroupingButton { get { return buttonConfigureGrouping; } }

        public TreeView TreeView { get {return treeView; } }

        /// <summary>
        /// Distinct columns owning any selected cell; three cells in two columns give two entries.
        /// The menu enables single-column commands only when one column results.
        /// </summary>
        private List<DataGridViewColumn> GetSelectedColumns()
        {
            return dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(c => c.OwningColumn).Distinct().ToList();
        }

        /// <summary>
        /// Raised by ShowTmpTable after each rebind, with the grid as sender.
        /// </summary>
        public event EventHandler DataSourceChanged;

        /// <summary>
        /// Raised after every node selection that rebuilt the grid.
        /// </summary>
        public event EventHandler TreeAfterSelect;

        public event EventHandler DataUpdate;

        /// <summary>
        /// Never invoked here; having any subscriber is what makes row deletion also collect and
        /// delete the matching Revit elements.
        /// </summary>
        public event DataRowChangeEventHandler RowDeleted;

        public event EventHandler BeforeConfigure;

        public event EventHandler AfterConfigure;

        public event EventHandler BeforeSelectColumns;

        public event EventHandler AfterSelectColumns;

        public event EventHandler BeforeDelete;

        public event EventHandler AfterDelete;

        /// <summary>
        /// Raised after every node selection that rebuilt the grid, right after TreeAfterSelect.
        /// </summary>
        public event EventHandler AfterInsert;

        public event EventHandler InsertNewDataRow;

        /// <summary>
        /// When subscribed, replaces the built-in sort: the handler fills the empty temporary table
        /// and maps each new row to the shown row it copies.
        /// </summary>
        public event SortDataEventHandler SortDataEvent;

        public delegate void SortDataEventHandler(Object sender, EventHandlers.BidBrowserSortDataEventArgs e);

        /// <summary>
        /// True only when the grouping dialog closed with OK; set before AfterConfigure is raised.
        /// </summary>
        protected bool ConfigureGroupingOK;


        /// <summary>
        /// Order matters: the filter must be read so _groupFields is set before UpdateTree builds
        /// the tree from _dataTable. _uidoc is taken from the active document so the tree root can
        /// carry the project name. The buttons and menu are enabled only here.
        /// </summary>
        public void Init(ExternalCommandData commandData, DataTable dataTable, BidBrowserControler controler)
        {
            _dataTable = dataTable;
            _commandData = commandData;
            _controler = controler;
            _document = _commandData.Application.ActiveUIDocument.Document;
            _uidoc = new UIDocument(_document);
            _controler.GetFilter(out _filter, out _filterSelected);
            _groupFields = _filter.DeserializeSelected().Fields;
            this.UpdateTree();
            buttonConfigureGrouping.Enabled = true;
            buttonExport2Excel.Enabled = true;
            buttonDrawTable.Enabled = true;
            cmGrid.Enabled = true;
        }

        /// <summary>
        /// Sets the visible columns before the shared Init builds the tree, so the first grid
        /// already uses them.
        /// </summary>
        public void Init(ExternalCommandData commandData, DataTable dataTable, List<String> visibleColumns, BidBrowserControler controler)
        {
            _visibleColumns = visibleColumns;
            Init(commandData, dataTable, controler);
        }

        /// <summary>
        /// Also stores the element list and documents FillMoreElementInfoIfNeeded needs to refill
        /// the table.
        /// </summary>
        public void Init(ExternalCommandData commandData, DataTable dataTable, List<String> visibleColumns, BidBrowserControler controler, List<ElementInfoCS> elements, List<Autodesk.Revit.DB.Document> allDocuments)
        {
            this._allDocuments = allDocuments;
            this._elements = elements;
            _visibleColumns = visibleColumns;
            Init(commandData, dataTable, controler);

        }

        /// <summary>
        /// Exports what the grid holds: the rows and columns of the current temporary table, not
        /// the whole source table.
        /// </summary>
        private void buttonExport2Excel_Click(Object sender, EventArgs e)
        {
            Export.Excel.ExportToExcel(dataGridView);
        }

        

        /// <summary>
        /// Turns off the new-row placeholder before the grid is handed to the modal table dialog,
        /// whose caption is the button text.
        /// </summary>
        private void buttonDrawTable_Click(Object sender, EventArgs e)
        {
            var form = FindForm();
            this.dataGridView.AllowUserToAddRows = false;
            var tdForm = new DrawDataTable.TableDataFormatForm(dataGridView, _commandData, buttonDrawTable.Text);
            tdForm.ShowDialog();
        }

        /// <summary>
        /// The clipboard is cleared even when nothing is selected, so earlier content never stays
        /// behind.
        /// </summary>
        private void miCopyToClipboard_Click(Object sender, EventArgs e)
        {
            Clipboard.Clear();
            if (dataGridView.SelectedCells.Count > 0)
            {
                Clipboard.SetDataObject(this.dataGridView.GetClipboardContent());
            }
        }

        /// <summary>
        /// Only the first visible column among the selected cells is used; its cell in every row is
        /// added to the existing selection rather than replacing it.
        /// </summary>
        private void miSelectColumn_Click(Object sender, EventArgs e)
        {
            if (BeforeSelectColumns != null)
            {
                BeforeSelectColumns(sender, e);
            }
            var selCells = dataGridView.SelectedCells.Cast<DataGridViewCell>().Where(cell => cell.OwningColumn.Visible);
            var col = selCells.Select(cell => cell.OwningColumn).Distinct().FirstOrDefault();
            if (col != null)
            {
                foreach (var item in dataGridView.Rows)
                {
                    var r = (DataGridViewRow)item;
                    r.Cells[col.Index].Selected = true;
                }
            }
            if (AfterSelectColumns != null)
            {
                AfterSelectColumns(sender, e);
            }
        }

        /// <summary>
        /// Re-runs node selection for the selected node, rebuilding the grid from source rows,
        /// which drops grid filters and sorts. A node must be selected, as the selection handler
        /// reads the node's tag.
        /// </summary>
        public void Refresh()
        {
            TreeViewEventArgs e = new TreeViewEventArgs(this.treeView.SelectedNode);
            this.treeView_AfterSelect(this.treeView, e);
        }

        /// <summary>
        /// The flag makes the selection handler empty RowFilterGrid; the grid is rebuilt from the
        /// node's rows, so every grid filter disappears.
        /// </summary>
        private void miRemoveFilter_Click(Object sender, EventArgs e)
        {
            TreeViewEventArgs e1 = new TreeViewEventArgs(this.treeView.SelectedNode);
            _resetRowFilterGrid = true;
            this.treeView_AfterSelect(sender, e1);
        }

        /// <summary>
        /// Compares the controller's current groups with _filterSelected, kept from Init or the
        /// last configure. If groups were added, only those are refilled into the table with empty
        /// parameter collections, the returned table replaces _dataTable and the tree is rebuilt.
        /// Its event-handler signature lets it be attached to an event such as AfterConfigure.
        /// </summary>
        public void FillMoreElementInfoIfNeeded(object sender, EventArgs e)
        {
            DataSerializations.ElementFilterSelected filterSelected;
            DataSerializations.ElementFilter filter;
            this._controler.GetFilter(out filter, out filterSelected);
            ElementInfoCS.ElementFieldGroups newGroups = GetNewlyAddedGroups(filterSelected.Groups);
            if (newGroups != ElementInfoCS.ElementFieldGroups.None)
            {
                var elementsToDataTable = new ElementsToDataTable(false);
                Dictionary< String, ParameterInfo> param1 = new Dictionary<string, ParameterInfo>();
                var paramstr = new System.Collections.Generic.HashSet<String>();
                Dictionary<String, ParameterInfo> param2 = new Dictionary<String, ParameterInfo>(param1);

                this._dataTable = elementsToDataTable.RefillDataTable(this._elements, paramstr, ref param1, ref param2, this._allDocuments, true, this._dataTable, newGroups, this._allDocuments);
                UpdateTree();
            }
        }

        /// <summary>
        /// ORs in the flag of each listed group missing from _filterSelected.Groups; only the five
        /// names below are recognised and others are ignored. With current groups Common and Cost
        /// and list Common, Host, Cost, Mechanical, the result is Host|Mechanical; an empty list or
        /// no new name gives None.
        /// </summary>
        public ElementInfoCS.ElementFieldGroups GetNewlyAddedGroups(List<string> groupList)
        {
            ElementInfoCS.ElementFieldGroups result = ElementInfoCS.ElementFieldGroups.None;

            foreach (string group in groupList)
            {
                if (!this._filterSelected.Groups.Contains(group))
                {
                    if(group == "Architectural") result |= ElementInfoCS.ElementFieldGroups.Architectural;
                    if (group == "Common") result |= ElementInfoCS.ElementFieldGroups.Common;
                    if (group == "Host") result |= ElementInfoCS.ElementFieldGroups.Host;
                    if (group == "Mechanical") result |= ElementInfoCS.ElementFieldGroups.Mechanical;
                    if (group == "Cost") result |= ElementInfoCS.ElementFieldGroups.Cost;
                }
            }
            return result;
        }
        /// <summary>
        /// The filter is reread before the dialog so it edits the current state. On OK,
        /// CollectUiData saves sort, filter and current cell before UpdateTree rebuilds the grid,
        /// AfterConfigure runs, then SetUiData restores them. The sender must be a Button, as its
        /// text becomes the dialog caption.
        /// </summary>
        protected virtual void buttonConfigureGrouping_Click(object sender, EventArgs e)
        {
            
            if (BeforeConfigure != null)
            {
                BeforeConfigure(sender, e);
            }
            ConfigureGroupingOK = false;
            this._controler.GetFilter(out this._filter, out this._filterSelected);
            PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms.FormConfgirueFilter sf = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms.FormConfgirueFilter(_filter, _filterSelected, ((Button)sender).Text);
            sf.ShowDialog();
            if (sf.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                CollectUiData();
                this._groupFields = this._filter.DeserializeSelected().Fields;
                UpdateTree();
                ConfigureGroupingOK = true;
                if (AfterConfigure != null)
                {
                    AfterConfigure(sender, e);
                }
                SetUiData();

            }
        }

        /// <summary>
        /// Clones so later changes to Sort or RowFilter do not alter the saved copies. With no
        /// selected cell the index access throws and both indices become -1.
        /// </summary>
        public void CollectUiData()
        {

            _sortTmp = Utilities.Utilities.Clone(Sort);
            _rowFilterTmp = KeyValue.Clone(RowFilter);
            try
            {
                ColumnIndex = dataGridView.SelectedCells[0].ColumnIndex;
                RowIndex = dataGridView.SelectedCells[0].RowIndex;
            }
            catch (Exception ex)
            {
                ColumnIndex = -1;
                RowIndex = -1;
                DebugUtilities.WriteLine(" CollectUiData() ", ex);
            }

        }

        /// <summary>
        /// Restores in a fixed order: tree path first (SetData selects the node and so rebuilds the
        /// grid), then the grid cell filter on those rows, then the sort, then the current cell. A
        /// failing grid filter is swallowed so the sort is still applied.
        /// </summary>
        public void SetUiData()
        {
            try
            {


                if (_rowFilterTmp.Count > 0)
                {
                    RowFilter = KeyValue.Clone(_rowFilterTmp);
                    // Cleared so SetData does not return at its one-shot guard.
                    DataSettingsStarted = false;
                    this.SetData();
                }

                try
                {
                    if (RowFilterGrid.Count > 0)
                    {
                        FilterByCells(RowFilterGrid);
                    }
                }
                catch
                {

                }

                if (_sortTmp.Count > 0)
                {
                    Sort = Utilities.Utilities.Clone(_sortTmp);
                    SortDataGridView(Sort);
                }

                // Emptied so a later SetUiData without a matching CollectUiData reapplies nothing.
                _sortTmp = new List<string>();
                _rowFilterTmp = new List<KeyValue>();

                // The saved position refers to the grid before regrouping; an index now out of
                // range throws and is ignored.
                if (ColumnIndex >= 0 && RowIndex >= 0)
                {
                    try
                    {
                        dataGridView.CurrentCell = dataGridView.Rows[RowIndex].Cells[ColumnIndex];
                    }
                    catch
                    {
                    }
                }
                ColumnIndex = -1;
                RowIndex = -1;

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SetUiData() ", ex);
            }
        }

        /// <summary>
        /// For each row of the default view it walks _groupFields, reusing the child whose tag
        /// value equals the row's value or adding one, and appends the row to the last node
        /// reached. With fields Level and Category, a row with L1 and Walls lands under root, L1,
        /// Walls; a second such row reuses both nodes. A field missing from the table is skipped,
        /// so its rows end one level higher.
        /// </summary>
        public void UpdateTree(TreeNode selectedNode = null)
        {
            // Old nodes and their row lists are dropped before the rebuild; node identity does not
            // survive, so callers pass a node only to pick a match by name or text.
            _treeRows.Clear();
            treeView.Nodes.Clear();
            treeView.BeginUpdate();
            TreeNode parentNode = null;

            if (_uidoc != null
              && _uidoc.Document != null
              && _uidoc.Document.ProjectInformation != null
              && !string.IsNullOrEmpty(_uidoc.Document.ProjectInformation.Name))
            {
                // The root is named after the project, or gets a localized caption when the
                // project has no name.
                parentNode = treeView.Nodes.Add(_uidoc.Document.ProjectInformation.Name);
            }
            else
            {
                parentNode = treeView.Nodes.Add(Ac.Mui.Localization.GetString("globalCaptionDocument"));
            }

            if (SortTreeView)
            {
                try
                {
                    // An invalid sort string throws; the tree is then built in the view's current
                    // order.
                    String sort = DataSetUtilities.GetSortString4DataView(_groupFields);
                    _dataTable.DefaultView.Sort = sort;
                }
                catch
                {
                }
            }
                

            foreach (DataRowView r in _dataTable.DefaultView)
            {
                DataRow row = r.Row;
                TreeNode node = parentNode;
                foreach (String s in _groupFields)
                {
                    if (_dataTable.Columns.Contains(s))
                    {
                        // A DataRow returns DBNull.Value, not null, for an empty field, so empty
                        // values compare equal to each other and share one node.
                        Object value = row[s];
                        TreeNode node1 = null;
                        // Linear search of the current level; every node created below the root
                        // carries a BidBrowserTreeViewTag, so the tag cast only fails on nodes
                        // added elsewhere.
                        foreach (TreeNode n in node.Nodes)
                        {
                            BidBrowserTreeViewTag tag = n.Tag as BidBrowserTreeViewTag;
                            if (value.Equals(tag.FieldValue))
                            {
                                node1 = n;
                                break;
                            }
                        }
                        if (node1 == null)
                        {
                            // DBNull.Value prints as an empty string, so empty fields get the
                            // localized empty caption.
                            if (value == null || String.IsNullOrEmpty(value.ToString()))
                            {
                                node1 = node.Nodes.Add(Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                            }
                            else
                                node1 = node.Nodes.Add(value.ToString());
                            node1.Tag = new BidBrowserTreeViewTag(s, value);
                        }
                        node = node1;
                    }
                }
                // With no grouping fields every row attaches to the root.
                if (!_treeRows.ContainsKey(node))
                {
                    _treeRows.Add(node, new List<DataRow>());
                }
                _treeRows[node].Add(row);
            }
            treeView.EndUpdate();
            parentNode.Expand();
            // Only first-level children of the root are matched. Nodes added by text have an empty
            // Name, so for them the comparison falls back to ToString, which includes the node
            // text. If nothing matches, no node is selected here; a match raises AfterSelect,
            // which rebuilds the grid.
            if (selectedNode == null)
            {
                treeView.SelectedNode = parentNode;
            }
            else
            {
                try
                {
                    foreach (TreeNode node in parentNode.Nodes)
                    {
                        if (!string.IsNullOrEmpty(node.Name) && !string.IsNullOrEmpty(selectedNode.Name) && node.Name.Equals(selectedNode.Name)
                            || 
                            string.IsNullOrEmpty(node.Name) && string.IsNullOrEmpty(selectedNode.Name) && node.ToString().Equals(selectedNode.ToString())
                            )
                        {
                            treeView.SelectedNode = node;
                            break;
                        }
                    }
                }
                catch
                {
                    treeView.SelectedNode = parentNode;
                }
            }
            if (SortTreeView)
            {
                // The sort was only needed for node order; it is removed so the default view is
                // left unsorted.
                _dataTable.DefaultView.Sort = "";
            }
        }

        /// <summary>
        /// The selected cells are kept as name and text pairs so the same filter can be reapplied
        /// after regrouping, then applied now.
        /// </summary>
        private void miFilterBySelectedData_Click(Object sender, EventArgs e)
        {
            selected = new List<DataGridViewCell>();

            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                selected.Add(cell);
            }

            RowFilterGrid = this.GetDictionary(selected);
            this.FilterByCells(RowFilterGrid);
           
        }

        /// <summary>
        /// One pair per cell, duplicates kept; ToString on a null cell value throws, while DBNull
        /// gives an empty string.
        /// </summary>
        private List<KeyValue> GetDictionary(List<DataGridViewCell> cells)
        {
            var result = new List<KeyValue>();
            
            foreach (var item in cells)
            {
                result.Add(new KeyValue(item.OwningColumn.Name, item.Value.ToString()));
            }

            return result;
        }

        

        /// <summary>
        /// A row stays when, for every column among the filter cells, its value equals at least one
        /// of that column's filter values: OR inside a column, AND across columns. With cells Level
        /// 1, Level 2 and Category Walls, a row stays only if Level is 1 or 2 and Category is
        /// Walls. Each shown row must have a _newOldRows entry, or the indexer throws.
        /// </summary>
        private void FilterByCells(List<DataGridViewCell> cells)
        {
            DataTable newData = GetTmpTable();
            var colsRows = new Dictionary<Int32, Boolean>(cells.Count);
            foreach (var item in dataGridView.Rows)
            {
                var row = (DataGridViewRow)item;
                colsRows.Clear();
                foreach (var cell in cells)
                {
                    if (!colsRows.ContainsKey(cell.ColumnIndex))
                    {
                        colsRows.Add(cell.ColumnIndex, false);
                    }
                    // Object.Equals on boxed values, so a value of another type never matches.
                    if (row.Cells[cell.ColumnIndex].Value.Equals(cell.Value))
                    {
                        colsRows[cell.ColumnIndex] = true;
                    }
                }
                Boolean ok = true;
                foreach (var v in colsRows.Values)
                {
                    if (!v)
                    {
                        ok = false;
                        break;
                    }

                }
                DataRow oldRow = ((DataRowView)row.DataBoundItem).Row;
                DataRow oldRow1 = _newOldRows[oldRow];
                // The old key is removed for every row; kept rows are registered again under their
                // new copy with the same source row.
                _newOldRows.Remove(oldRow);
                if (ok)
                {
                    DataRow newRow = newData.NewRow();
                    foreach (DataColumn dataColumn in newData.Columns)
                    {

                        newRow[dataColumn.ColumnName] = oldRow[dataColumn.ColumnName];
                    }
                    newData.Rows.Add(newRow);
                    _newOldRows.Add(newRow, oldRow1);
                }
            }
            this.ShowTmpTable(newData);
        }

        /// <summary>
        /// Same AND/OR rule as the cell version, but matching cell text to stored text, so it still
        /// works after the rows were rebuilt. Each Key must name a grid column, or the lookup
        /// returns null and the index access throws.
        /// </summary>
        public void FilterByCells(List<KeyValue> filterData)
        {
            DataTable newData = GetTmpTable();
            var colsRows = new Dictionary<Int32, Boolean>(filterData.Count);
            foreach (var item in dataGridView.Rows)
            {
                var row = (DataGridViewRow)item;
                colsRows.Clear();
                foreach (KeyValue fd in filterData)
                {
                    DataGridViewColumn column = dataGridView.Columns[fd.Key];

                    if (!colsRows.ContainsKey(column.Index))
                    {
                        colsRows.Add(column.Index, false);
                    }

                    if (row.Cells[column.Index].Value.ToString() == fd.Value)
                    {
                        colsRows[column.Index] = true;
                    }
                }

                Boolean ok = true;
                foreach (var v in colsRows.Values)
                {
                    if (!v)
                    {
                        ok = false;
                        break;
                    }
                }

                DataRow oldRow = ((DataRowView)row.DataBoundItem).Row;
                DataRow oldRow1 = null;
                // Rows without an entry are treated as their own source, so this version also
                // works on unregistered rows.
                if (_newOldRows.ContainsKey(oldRow))
                {
                    oldRow1 = _newOldRows[oldRow];
                    _newOldRows.Remove(oldRow);
                }
                else
                {
                    oldRow1 = oldRow;
                }
                if (ok)
                {
                    DataRow newRow = newData.NewRow();
                    foreach (DataColumn dataColumn in newData.Columns)
                    {
                        newRow[dataColumn.ColumnName] = oldRow[dataColumn.ColumnName];
                    }
                    newData.Rows.Add(newRow);
                    _newOldRows.Add(newRow, oldRow1);
                }
            }
            this.ShowTmpTable(newData);
        }

        /// <summary>
        /// The predicate receives the row of the shown temporary table, not the source row. A null
        /// predicate removes every row from the grid.
        /// </summary>
        public void FilterRows(ShowRow<Object> showRow)
        {
            DataTable newData = GetTmpTable();
            foreach (var item in dataGridView.Rows)
            {
                var row = (DataGridViewRow)item;
                DataRow oldRow = ((DataRowView)row.DataBoundItem).Row;
                DataRow oldRow1 = _newOldRows[oldRow];
                _newOldRows.Remove(oldRow);
                if (showRow != null && showRow(oldRow))
                {
                    DataRow newRow = newData.NewRow();
                    foreach (DataColumn dataColumn in newData.Columns)
                    {
                        newRow[dataColumn.ColumnName] = oldRow[dataColumn.ColumnName];
                    }
                    newData.Rows.Add(newRow);
                    _newOldRows.Add(newRow, oldRow1);
                }
            }
            this.ShowTmpTable(newData);
        }

        public delegate Boolean ShowRow<T>(T x);

        /// <summary>
        /// Unbinding first drops the old columns, so the grid builds its columns from the new
        /// table. Group columns are tinted light yellow and remembered widths reapplied.
        /// </summary>
        private void ShowTmpTable(DataTable t)
        {
            if (!RefreshDataNeeded)
            {
                RefreshDataNeeded = true;
                return;
            }
            dataGridView.DataSource = null;
            GC.Collect();
            dataGridView.DataSource = t;

            foreach (String s in _groupFields)
            {
                if (_dataTable.Columns.Contains(s))
                {
                    dataGridView.Columns[s].DefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(255, 255, 255, 128);
                }
            }
            // Detached while widths are restored: the handler writes to _columnsWidths, and
            // changing the dictionary while its keys are enumerated below throws.
            dataGridView.ColumnWidthChanged -= dataGridView_ColumnWidthChanged;

            foreach (String s in _columnsWidths.Keys)
            {
                if (dataGridView.Columns.Contains(s))
                {
                    dataGridView.Columns[s].Width = _columnsWidths[s];
                }
            }
            dataGridView.ColumnWidthChanged += dataGridView_ColumnWidthChanged;

            if (DataSourceChanged != null)
            {
                DataSourceChanged(dataGridView, new EventArgs());
            }
        }

        /// <summary>
        /// Group columns come first and read-only, so grouping values cannot be edited in the grid;
        /// then the visible columns in their given order without group columns, or all other
        /// columns. Group Level and visible Name, Level, Area give Level (read-only), Name, Area.
        /// Names absent from _dataTable are skipped and column types are copied.
        /// </summary>
        private DataTable GetTmpTable()
        {
            DataTable result = new DataTable();

            //add readonly group columns
            foreach (String s in _groupFields)
            {
                if (_dataTable.Columns.Contains(s))
                {
                    result.Columns.Add(s, _dataTable.Columns[s].DataType).ReadOnly = true;
                }
            }

            if (_visibleColumns != null)
            {
                foreach (String s in _visibleColumns)
                {
                    if (_dataTable.Columns.Contains(s)
                      && !_groupFields.Contains(s))
                    {
                        result.Columns.Add(s, _dataTable.Columns[s].DataType);
                    }
                }
            }
            else
            {
                foreach (DataColumn c in _dataTable.Columns)
                {
                    if (!_groupFields.Contains(c.ColumnName))
                    {
                        result.Columns.Add(c.ColumnName, c.DataType);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Nodes tagged with commands are handed to the hosting form when it implements the command
        /// interface, and the grid is left alone. Otherwise the map is cleared, the row filter
        /// recomputed unless restoration is running, the node's rows copied into a fresh table and
        /// bound.
        /// </summary>
        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeViewNodeCommands com = e.Node.Tag as TreeViewNodeCommands;
            if (com != null)
            {
                

                ITreeViewNodeCommandsProceeder br = this.FindForm() as ITreeViewNodeCommandsProceeder;
                if (br != null)
                {
                    br.AfterSelect(ref dataGridView, e.Node);
                }
                return;
            }

            // Every previous temporary row becomes unreachable here, so the map is rebuilt only
            // from the rows about to be shown.
            _newOldRows.Clear();
            DataTable t = GetTmpTable();

            if (!this.DataSettingsStarted)
            {
                this.SetRowFilter(e.Node);
                if (_resetRowFilterGrid)
                {
                    this.RowFilterGrid = new List<KeyValue>();
                    _resetRowFilterGrid = false;
                }
            }

            ViewGridRows(t, e.Node);
            ShowTmpTable(t);
            if (TreeAfterSelect != null)
            {
                TreeAfterSelect(sender, e);
            }
            if (AfterInsert != null)
            {
                AfterInsert(sender, e);
            }
        }

        /// <summary>
        /// Depth first, children before the node itself, so rows ending at a parent come after all
        /// rows of its descendants. Deleted and detached source rows are skipped. Each source row
        /// sits in one list only, so no copy is registered twice.
        /// </summary>
        private void ViewGridRows(DataTable t, TreeNode node)
        {
            foreach (TreeNode n in node.Nodes)
            {
                ViewGridRows(t, n);
            }
            if (_treeRows.ContainsKey(node))
            {
                foreach (DataRow row in _treeRows[node])
                {
                    if (row.RowState != DataRowState.Deleted && row.RowState != DataRowState.Detached)
                    {
                        DataRow newRow = t.NewRow();
                        {
                            foreach (DataColumn dataColumn in t.Columns)
                            {
                                newRow[dataColumn.ColumnName] = row[dataColumn.ColumnName];
                            }
                        }
                        _newOldRows.Add(newRow, row);
                        t.Rows.Add(newRow);
                    }
                }
            }
        }
        

        /// <summary>
        /// Builds one column per selected visible column, in grid order, each filled with the
        /// sorted distinct non-DBNull values of visible rows. The columns share rows: row n holds
        /// the nth value of each column, and shorter columns stay DBNull. Level 1, 2, 3 with
        /// Category Walls gives three rows, Walls only in the first.
        /// </summary>
        private void miDistinctValues_Click(Object sender, EventArgs e)
        {
            var cols = dataGridView.SelectedCells.Cast<DataGridViewCell>().Where(cell => cell.OwningColumn.Visible).Select(cell => cell.OwningColumn).Distinct();

            DataTable dt = new DataTable();

            Dictionary<String, String> columnCaptions = new Dictionary<String, String>();

            foreach (DataGridViewColumn col in dataGridView.Columns)
            {
                if (cols.Contains(col))
                {
                    dt.Columns.Add(col.Name, col.ValueType);
                    columnCaptions.Add(col.Name, col.HeaderText);
                }
            }
            int num;
            foreach (var dgvc in cols)
            {
                var col = dgvc;
                var uniqueValues = Enumerable.Cast<DataGridViewRow>(dataGridView.Rows).Where(row =>
                row.Visible && (row.Cells[col.Index].Value != DBNull.Value)).OrderBy(row => row.Cells[col.Index].Value).Select(row => row.Cells[col.Index].Value).Distinct();
                num = 0;
                foreach (var item in uniqueValues)
                {
                    DataRow dr;
                    if (num < dt.Rows.Count)
                    {
                        dr = dt.Rows[num];
                    }
                    else
                    {
                        dr = dt.NewRow();
                        dt.Rows.Add(dr);
                    }
                    dr[col.Name] = item;
                    num++;
                }
            }
            var form = new DistinctValuesForm(dt, columnCaptions);
            form.ShowDialog();
            // Each chosen value is mapped to the first grid cell of its column holding that value,
            // then the grid is filtered by those cells; duplicates collapse because the filter
            // matches by value.
            if (form.DialogResult == DialogResult.OK)
            {
                List<DataGridViewCell> selected = new List<DataGridViewCell>();

                foreach (DataGridViewCell cell in form.SelectedCells)
                {
                    foreach (DataGridViewRow row in dataGridView.Rows)
                    {
                        if (cell.Value.Equals(row.Cells[cell.OwningColumn.Name].Value))
                        {
                            selected.Add(row.Cells[cell.OwningColumn.Name]);
                            break;
                        }
                    }
                }
                this.RowFilterGrid = this.GetDictionary(selected);
                FilterByCells(selected);
            }
        }

        private void menuItemSearch_Click(object sender, EventArgs e)
        {

            this.InitializeSearchInSelectedColumn(dataGridView);
        }

        /// <summary>
        /// The search type combo uses the localized text as both key and display, starting at
        /// begins-with. On OK with a non-blank value, matching rows are searched in the column of
        /// the first selected cell. Any exception ends the command silently.
        /// </summary>
        private void InitializeSearchInSelectedColumn(DataGridView currentDataGridView)
        {
            try
            {
                FormGetValueComboBox formGetValue = new FormGetValueComboBox(Ac.Mui.Localization.GetString("menuItemSearch"), typeof(string));

                DataTable dt = new DataTable();
                dt.Columns.Add("Key");
                dt.Columns.Add("Value");
                dt.Rows.Add(Ac.Mui.Localization.GetString("comboBoxItemSearchEquals"), Ac.Mui.Localization.GetString("comboBoxItemSearchEquals"));
                dt.Rows.Add(Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotEqual"), Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotEqual"));
                dt.Rows.Add(Ac.Mui.Localization.GetString("comboBoxItemSearchContains"), Ac.Mui.Localization.GetString("comboBoxItemSearchContains"));
                dt.Rows.Add(Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotContain"), Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotContain"));
                dt.Rows.Add(Ac.Mui.Localization.GetString("comboBoxItemSearchBeginsWith"), Ac.Mui.Localization.GetString("comboBoxItemSearchBeginsWith"));
                dt.Rows.Add(Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotBeginWith"), Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotBeginWith"));
                dt.Rows.Add(Ac.Mui.Localization.GetString("comboBoxItemSearchEndsWith"), Ac.Mui.Localization.GetString("comboBoxItemSearchEndsWith"));
                dt.Rows.Add(Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotEndWith"), Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotEndWith"));

                formGetValue.comboBoxValues.DataSource = dt.DefaultView;
                formGetValue.comboBoxValues.DisplayMember = "Value";
                formGetValue.comboBoxValues.ValueMember = "Key";
                formGetValue.comboBoxValues.SelectedValue = Ac.Mui.Localization.GetString("comboBoxItemSearchBeginsWith");
                formGetValue.Width = 250;
                formGetValue.FormBorderStyle = FormBorderStyle.FixedSingle;

                formGetValue.labelValue.Text = "Value";
                formGetValue.labelValueSelectComboBox.Text = Ac.Mui.Localization.GetString("labelSearchType");

                formGetValue.ShowDialog();

                if (formGetValue.DialogResult == DialogResult.OK && !string.IsNullOrEmpty(formGetValue.ReturnValue.Trim()))
                {
                    // The displayed localized text, compared in Search against the same localized
                    // strings.
                    String searchType = formGetValue.comboBoxValues.Text;
                    String searchValue = formGetValue.ReturnValue;

                    var returnRows = Search(searchType, searchValue, currentDataGridView);

                    if (returnRows != null && returnRows.Count > 0)
                    {
                        List<DataGridViewCell> selected = new List<DataGridViewCell>();

                        // Each match becomes the first grid cell in that column with the same
                        // value; filtering by those cells then keeps every row holding a matched
                        // value. Values A1, A1 and B2 with begins-with A give two matches, both
                        // mapped to the first A1 cell, and the filter keeps both A1 rows.
                        foreach (DataGridViewRow row in returnRows)
                        {
                            foreach (DataGridViewRow currentRow in currentDataGridView.Rows)
                            {
                                if (currentRow.Cells[currentDataGridView.SelectedCells[0].OwningColumn.Name].Value.Equals(row.Cells[currentDataGridView.SelectedCells[0].OwningColumn.Name].Value))
                                {
                                    selected.Add(currentRow.Cells[currentDataGridView.SelectedCells[0].OwningColumn.Name]);
                                    break;
                                }
                            }
                        }

                        this.RowFilterGrid = this.GetDictionary(selected);
                        FilterByCells(selected);
                    }
                    else
                    {
                       Utilities.MessageBoxUtilities.ShowMessage("messageSearchYieldedNoResults", MessageBoxIcon.Information);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Only visible rows with a non-null, non-DBNull value in the first selected cell's column
        /// are tested, by the value's string form. Equals and Contains compare ordinally;
        /// StartsWith and EndsWith compare case-sensitively by culture. An unknown type or any
        /// exception returns null, which the caller reports as no results.
        /// </summary>
        private List<DataGridViewRow> Search(String searchType, String searchValue, DataGridView searchDatagridView)
        {
            List<DataGridViewRow> returnRows = null;

            try
            {
                if (searchType.Equals(Ac.Mui.Localization.GetString("comboBoxItemSearchEquals")))
                {
                    var temp = searchDatagridView.Rows.Cast<DataGridViewRow>().Where(row => row.Visible && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != DBNull.Value && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != null && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value.ToString().Equals(searchValue));
                    returnRows = temp.ToList();
                    return returnRows;
                }
                else if (searchType.Equals(Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotEqual")))
                {
                    var returnRows1 = searchDatagridView.Rows.Cast<DataGridViewRow>().Where(row => row.Visible && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != DBNull.Value && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != null && !row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value.ToString().Equals(searchValue));
                    returnRows = returnRows1.ToList();
                    return returnRows;
                }
                else if (searchType.Equals(Ac.Mui.Localization.GetString("comboBoxItemSearchContains")))
                {
                    var returnRows1 = searchDatagridView.Rows.Cast<DataGridViewRow>().Where(row => row.Visible && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != DBNull.Value && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != null && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value.ToString().Contains(searchValue));
                    returnRows = returnRows1.ToList();
                    return returnRows;
                }
                else if (searchType.Equals(Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotContain")))
                {
                    var returnRows1 = searchDatagridView.Rows.Cast<DataGridViewRow>().Where(row => row.Visible && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != DBNull.Value && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != null && !row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value.ToString().Contains(searchValue));
                    returnRows = returnRows1.ToList();
                    return returnRows;
                }
                else if (searchType.Equals(Ac.Mui.Localization.GetString("comboBoxItemSearchBeginsWith")))
                {
                    var returnRows1 = searchDatagridView.Rows.Cast<DataGridViewRow>().Where(row => row.Visible && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != DBNull.Value && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != null && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value.ToString().StartsWith(searchValue));
                    returnRows = returnRows1.ToList();
                    return returnRows;
                }
                else if (searchType.Equals(Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotBeginWith")))
                {
                    var returnRows1 = searchDatagridView.Rows.Cast<DataGridViewRow>().Where(row => row.Visible && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != DBNull.Value && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != null && !row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value.ToString().StartsWith(searchValue));
                    returnRows = returnRows1.ToList();
                    return returnRows;
                }
                else if (searchType.Equals(Ac.Mui.Localization.GetString("comboBoxItemSearchEndsWith")))
                {
                    var returnRows1 = searchDatagridView.Rows.Cast<DataGridViewRow>().Where(row => row.Visible && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != DBNull.Value && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != null && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value.ToString().EndsWith(searchValue));
                    returnRows = returnRows1.ToList();
                    return returnRows;
                }
                else if (searchType.Equals(Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotEndWith")))
                {
                    var returnRows1 = searchDatagridView.Rows.Cast<DataGridViewRow>().Where(row => row.Visible && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != DBNull.Value && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != null && !row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value.ToString().EndsWith(searchValue));
                    returnRows = returnRows1.ToList();
                    return returnRows;
                }
            }
            catch
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// Having a DataError handler stops the grid's default error dialog; invalid input is left
        /// to the grid.
        /// </summary>
        private void dataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
        }

        /// <summary>
        /// Copies every column of the edited temporary row to its source row. Columns the source
        /// refuses are skipped one by one. Header events (row index -1) and rows without a map
        /// entry are ignored.
        /// </summary>
        private void dataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                DataRow row = ((DataRowView)this.dataGridView.Rows[e.RowIndex].DataBoundItem).Row;
                if (_newOldRows.ContainsKey(row))
                {
                    DataRow raeCadRow = _newOldRows[row];
                    foreach (DataColumn dc in row.Table.Columns)
                    {
                        try
                        {
                            raeCadRow[dc.ColumnName] = row[dc.ColumnName];
                        }
                        catch
                        { 
                        }
                    }
                }
            }
        }

        private void cmGrid_Opening(object sender, CancelEventArgs e)
        {
            // Mono's right-click puts the current cell into edit mode: a typed edit is committed
            // and an untouched one dropped, so that no command's refresh writes its old text back.
            if (!dataGridView.IsCurrentCellDirty || !dataGridView.EndEdit())
            {
                dataGridView.CancelEdit();
            }
            // Hide flags are applied on each opening; setting one back to false does not make its
            // item visible again here.
            if (hideCopyRow)
            {
                menuItemCopyDataRow.Visible = false;
            }
            if (hideInserRow)
            {
                menuItemInsertNewDataRow.Visible = false;
            }
            if (hideSearch)
                if (this.menuItemSearch != null)
                    this.menuItemSearch.Visible = false;
            

            if (hideLastSeparator)
            {
                try
                {
                    // The index comes from the current menu items; if finding or removing it
                    // throws, the flag stays set and removal is tried again at the next opening.
                    int lastmenu = FormsUtilities.GetLastMenuSeparatorIndex(cmGrid.Items);
                    cmGrid.Items.RemoveAt(lastmenu);
                    hideLastSeparator = false;
                }
                catch
                {

                }
            }

            // Change Value needs one selected column that is not read-only and no read-only
            // selected cell. Select Column needs one column. Search needs one column whose
            // selected cells are all text box cells of type string.
            List<DataGridViewColumn> selectedcols = GetSelectedColumns();

            menuItemChangeValue.Enabled = false;
            menuItemSelectColumn.Enabled = false;
            if (this.menuItemSearch != null)
                this.menuItemSearch.Enabled = false;
            if (selectedcols.Count == 1)
            {
                menuItemSelectColumn.Enabled = true;
                if (this.menuItemSearch != null)
                    this.menuItemSearch.Enabled = true;

                if (!selectedcols[0].ReadOnly)
                {
                    menuItemChangeValue.Enabled = true;
                }
            }
            // Deletion works on whole selected rows only; cell selections keep it disabled.
            if (dataGridView.SelectedRows.Count == 0)
            {
                menuItemDeleteRows.Enabled = false;
            }
            else
            {
                menuItemDeleteRows.Enabled = true;
            }

            foreach (var item in dataGridView.SelectedCells)
            {
                DataGridViewCell cell = (DataGridViewCell)item;
                if (cell.ReadOnly)
                {
                    menuItemChangeValue.Enabled = false;
                    break;
                }
            }

            foreach (var item in dataGridView.SelectedCells)
            {
                DataGridViewCell cell = (DataGridViewCell)item;
                if (cell.ValueType!= typeof(string) || !(cell is DataGridViewTextBoxCell))
                {
                    menuItemSearch.Enabled = false;
                    break;
                }
            }
        }

        /// <summary>
        /// The dialog is seeded with the first selected cell; the result goes into every editable
        /// selected cell, and each assignment raises CellValueChanged, which writes it back to the
        /// source row.
        /// </summary>
        public void miChangeValue_Click(Object sender, EventArgs e)
        {
            if (dataGridView.SelectedCells.Count > 0)
            {
                FormGetValue formGetValue = new FormGetValue("Change Value", dataGridView.SelectedCells[0]);
                formGetValue.ShowDialog();
                if (formGetValue.DialogResult == DialogResult.OK)
                {
                    foreach (var item in dataGridView.SelectedCells)
                    {
                        DataGridViewCell gridViewCell = (DataGridViewCell)item;
                        if (!gridViewCell.ReadOnly)
                        {
                            gridViewCell.Value = formGetValue.ReturnValue;
                        }
                    }
                    buttonExport2Excel.Focus();
                }
            }
        }

        /// <summary>
        /// BeforeDelete runs first. Source rows of the selected rows are collected and, when
        /// RowDeleted has subscribers and the grid has an AGAElementHid column, the Revit elements
        /// held there. Each source row and its shown copy are deleted, AfterDelete runs after the
        /// last row, the elements are deleted and the tree rebuilt. On any failure the progress
        /// window is hidden and AfterDelete still runs.
        /// </summary>
        private void miDeleteRows_Click(Object sender, EventArgs e)
        {
            if (dataGridView.SelectedRows.Count > 0)
            {
                try
                {
                    if (BeforeDelete != null)
                    {
                        BeforeDelete(sender, e);
                    }
                    var deteleRowList = new List<DataRow>(dataGridView.SelectedRows.Count);

                    ElementSet elementSetForDelete = new ElementSet();

                    foreach (var item in dataGridView.SelectedRows)
                    {
                        var row = (DataGridViewRow)item;
                        deteleRowList.Add(((DataRowView)row.DataBoundItem).Row);
                        if (RowDeleted != null)
                        {
                            if (row.DataGridView.Columns.Contains("AGAElementHid"))
                            {
                                // The column may hold a Revit element or an ElementInfoCS wrapping
                                // one; both lead to the element itself.
                                if (row.Cells["AGAElementHid"].Value is Autodesk.Revit.DB.Element)
                                {
                                    Autodesk.Revit.DB.Element el = row.Cells["AGAElementHid"].Value as Autodesk.Revit.DB.Element;
                                    if (e != null)
                                    {
                                        try
                                        {
                                            elementSetForDelete.Insert(el);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }

                                if (row.Cells["AGAElementHid"].Value is ElementInfoCS)
                                {
                                    var el = row.Cells["AGAElementHid"].Value as ElementInfoCS;
                                    if (el != null && el.Element != null)
                                    {
                                        try
                                        {
                                            elementSetForDelete.Insert(el.Element);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }
                    DataTable t = (DataTable)dataGridView.DataSource;

                    Ac.Gui.Forms.Progress.Show(Ac.Mui.Localization.GetString("messageBoxCaptionDeletingElements"), true);
                    Ac.Gui.Forms.Progress.ProgressMargue();

                    int all = deteleRowList.Count;
                    int totalcount = deteleRowList.Count;

                    for (int i = 0; i < deteleRowList.Count; ++i)
                    {
                        Ac.Gui.Forms.Progress.SetComment(string.Format(Ac.Mui.Localization.GetString("messageDeletingElement"), all.ToString(), totalcount));

                        // Throws for a shown row without a map entry; the outer catch then stops
                        // the remaining deletions.
                        DataRow raeCadRow = _newOldRows[deteleRowList[i]];
                        _newOldRows.Remove(deteleRowList[i]);
                        // A source row that was never accepted is detached by Delete; others are
                        // marked Deleted, which ViewGridRows skips when the grid is rebuilt.
                        raeCadRow.Delete();
                        deteleRowList[i].Delete();
                        if (all - 1 == i)
                        {
                            if (AfterDelete != null)
                            {
                                AfterDelete(sender, e);
                            }
                        }
                    }

                    if (RowDeleted != null)
                    {
                        // Elements are removed only after all rows were handled.
                        DeleteElements(elementSetForDelete);
                    }

                    Ac.Gui.Forms.Progress.Hide();

                    // Rebuilds the tree so groups left without rows disappear.
                    UpdateTree();
                }
                catch (Exception)
                {
                    Ac.Gui.Forms.Progress.Hide();
                    if (AfterDelete != null)
                    {
                        AfterDelete(sender, e);
                    }
                }
            }
        }

        /// <summary>
        /// Runs only with a non-empty set and a command context. Any exception from the deletion is
        /// swallowed, so the rows stay deleted even if the elements remain.
        /// </summary>
        private void DeleteElements(ElementSet elementSetForDelete)
        {
            try
            {
                if (elementSetForDelete != null && elementSetForDelete.Size > 0 && _commandData != null)
                {
                    _commandData.Application.ActiveUIDocument.Document.Delete(elementSetForDelete);
                }
            }
            catch
            {
            }
        }

        private void BidBrowser_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Recorded by column name so the width is reapplied to the same column after any rebind.
        /// </summary>
        private void dataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            _columnsWidths[e.Column.Name] = e.Column.Width;
        }

        /// <summary>
        /// Same as the DataTable setter: the tree is not rebuilt.
        /// </summary>
        public void SetDataTable(DataTable dataTable)
        {
            _dataTable = dataTable;
        }

        /// <summary>
        /// The sort controller builds a filter from the grid's columns; the dialog picks the sort
        /// fields. The current cell is restored by position, so after sorting it usually lands on a
        /// different row.
        /// </summary>
        private void miSort_Click(object sender, EventArgs e)
        {
            BidBrowserSortControler f2 = new BidBrowserSortControler(dataGridView);

            DataSerializations.ElementFilter filter = null;
            DataSerializations.ElementFilterSelected filterSelected = null;

            f2.GetFilter(out filter, out filterSelected);

            try 
            { 
                ColumnIndex = dataGridView.SelectedCells[0].ColumnIndex;
                RowIndex = dataGridView.SelectedCells[0].RowIndex;
            } 
            catch 
            { 
                ColumnIndex = -1;
                RowIndex = -1;
            }

            PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms.FormConfgirueFilter sf = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms.FormConfgirueFilter(filter, filterSelected, Ac.Mui.Localization.GetString("message052"));
            sf.ShowDialog();
            if (sf.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                try
                {

                    List<String> fields = filter.DeserializeSelected().Fields;

                    this.SortDataGridView(fields);

                    if (this.ColumnIndex >= 0 && this.RowIndex >= 0)
                    {
                        try
                        {
                            dataGridView.CurrentCell = dataGridView.Rows[this.RowIndex].Cells[this.ColumnIndex];
                        }
                        catch
                        {
                        }
                    }

                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine("miSort_Click(object sender, EventArgs e)", ex);
                }
            }
 
            ColumnIndex = -1;
            RowIndex = -1;
        }

        /// <summary>
        /// A snapshot of the map lets each new row be registered with the source row of the shown
        /// row it copies. Without a handler, the bound table's default view is sorted and copied in
        /// view order, taking only columns present in both tables. With a handler, the handler
        /// fills the table and MapToSourceRows finishes the mapping. On any failure Sort is
        /// emptied.
        /// </summary>
        public void SortDataGridView(List<string> fields)
        {
            try
            {
                DataTable dets = dataGridView.DataSource as DataTable;

                var oldMap = new Dictionary<DataRow, DataRow>(_newOldRows);
                _newOldRows.Clear();

                if (dets != null)
                {
                    DataTable p = GetTmpTable();
                    if (SortDataEvent == null)
                    {
                        var view = dets.DefaultView;
                        // Sorting the default view leaves the bound table's rows unchanged; only
                        // the copy in view order reaches the grid.
                        view.Sort = DataSetUtilities.GetSortString4DataView(fields);
                        this.Sort = fields;
                        foreach (DataRowView drv in view)
                        {
                            DataRow row = drv.Row;
                            DataRow newrow = p.NewRow();
                            foreach (DataColumn col in dets.Columns)
                            {
                                if (p.Columns.Contains(col.ColumnName))
                                {
                                    newrow[col.ColumnName] = row[col.ColumnName];
                                }
                            }

                            p.Rows.Add(newrow);
                            // Each new row is registered with the source row of the shown row it
                            // was copied from.
                            _newOldRows.Add(newrow, oldMap.ContainsKey(row) ? oldMap[row] : row);
                        }
                    }
                    else
                    {
                        PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.EventHandlers.BidBrowserSortDataEventArgs h = new EventHandlers.BidBrowserSortDataEventArgs(dets, p, fields, _newOldRows);
                        // The handler maps new rows to the shown rows it copied; MapToSourceRows
                        // then translates them to source rows.
                        SortDataEvent(this, h);
                        MapToSourceRows(oldMap);
                    }
                    this.ShowTmpTable(p);
                    
                }
            }
            catch(Exception ex)
            {
                this.Sort = new List<string>();
                DebugUtilities.WriteLine(" SortDataGridView(List<String> fields) ", ex);
            }

        }

        /// <summary>
        /// One-shot guard until DataSettingsStarted is cleared. It needs a tree with exactly one
        /// root, follows RowFilter down from it, and if the path is not found fully, empties
        /// RowFilter and selects the root, which rebuilds the grid with all rows.
        /// </summary>
        public void SetData()
        {
            if (DataSettingsStarted)
            {
                return;
            }
            DataSettingsStarted = true;

            if (this.treeView.Nodes == null)
            {
                return;
            }

            if (this.treeView.Nodes.Count != 1)
            {
                return;
            }

            Boolean allNodesFound = false;

            int index = 0;

            this.ExpandNodes(this.treeView.Nodes[0], ref index, ref allNodesFound);

            if (!allNodesFound)
            {
                try
                {
                    RowFilter = new List<KeyValue>();
                    this.treeView.SelectedNode = this.treeView.Nodes[0];
                    this.treeView.Focus();
                }
                catch 
                { 
                }
            }
        }

        /// <summary>
        /// At each level it expands the first child whose text equals the next entry's Value and
        /// recurses; once every entry is used, that node is selected. With entries L1 and Walls it
        /// goes root, L1, Walls and selects Walls. Keys are not compared; an empty RowFilter
        /// selects the root at once.
        /// </summary>
        private void ExpandNodes(TreeNode node, ref int index, ref Boolean allNodesFound)
        {
            if (RowFilter.Count <= index)
            {
                this.treeView.SelectedNode = node;
                this.treeView.Focus();
                return;
            }

            Boolean found = false;
            foreach (TreeNode childNode in node.Nodes)
            {
                if (childNode.Text == RowFilter[index].Value)
                {
                    childNode.Expand();
                    index = index + 1;
                    allNodesFound = true;
                    found = true;
                    this.ExpandNodes(childNode, ref index, ref allNodesFound);
                    break;
                }
            }

            // After the recursive call, allNodesFound reports whether the deeper levels matched
            // too; a missing child at any level leaves it false.
            if (found && allNodesFound)
            {
                return;
            }
            allNodesFound = false;
        }

        /// <summary>
        /// The hosting form decides the row filter for the node; without such a form RowFilter is
        /// emptied.
        /// </summary>
        private void SetRowFilter(TreeNode node)
        {
            IBidBrowserForm br = this.FindForm() as IBidBrowserForm;
            if (br != null)
            {
                br.SetRowFilter(node);
                return;
            }

            RowFilter.Clear();
        }

        /// <summary>
        /// Collects the tags from the node up to, but not including, the root, deepest first.
        /// </summary>
        private void SetRowFilter(TreeNode node, ref List<BidBrowserTreeViewTag> fields)
        {
            if (node.Parent == null)
            {
                return;
            }
            fields.Add(node.Tag as BidBrowserTreeViewTag);
            SetRowFilter(node.Parent, ref fields);
        }

        /// <summary>
        /// Records that a grid sort happened and where the current cell was; the next header click
        /// handler acts only while this flag is set.
        /// </summary>
        private void dataGridView_Sorted(object sender, EventArgs e)
        {
            sorted = true;
            try
            {
                ColumnIndex = dataGridView.SelectedCells[0].ColumnIndex;
                RowIndex = dataGridView.SelectedCells[0].RowIndex;
            }
            catch (Exception ex)
            {
                ColumnIndex = -1;
                RowIndex = -1;
                DebugUtilities.WriteLine(" dataGridView_Sorted(object sender, EventArgs e) ", ex);
            }
        }

        /// <summary>
        /// Sort becomes just the clicked column. With a sort handler, the grid is rebuilt from a
        /// freshly sorted table; without one, the grid's own sort stays. The saved cell is then
        /// restored by position and the flag cleared.
        /// </summary>
        private void dataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            
            if (sorted)
            {
                Sort = new List<string>();
                try
                {
                    Sort.Add(dataGridView.Columns[e.ColumnIndex].Name);
                    if (SortDataEvent != null)
                    {
                        DataTable dets = dataGridView.DataSource as DataTable;

                        var oldMap = new Dictionary<DataRow, DataRow>(_newOldRows);
                        _newOldRows.Clear();

                        if (dets != null)
                        {
                            DataTable p = GetTmpTable();

                            PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.EventHandlers.BidBrowserSortDataEventArgs h = new EventHandlers.BidBrowserSortDataEventArgs(dets, p, Sort, _newOldRows);
                            SortDataEvent(this, h);
                            MapToSourceRows(oldMap);
                            this.ShowTmpTable(h.Temporary);
                        }
                    }
                    SetCurrentCell();
                }
                catch(Exception ex)
                {
                    DebugUtilities.WriteLine(" dataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e) ", ex);
                }
                ColumnIndex = -1;
                RowIndex = -1;
                GC.Collect();
                sorted = false;
            }
        }

        /// <summary>
        /// A sort handler maps each new row to the shown row it was copied from; this carries the
        /// mapping on to that shown row's source row.
        /// </summary>
        private void MapToSourceRows(Dictionary<DataRow, DataRow> oldMap)
        {
            // The keys are copied first because changing values while enumerating the dictionary's
            // keys throws. Values not found in the snapshot are left as the handler set them.
            foreach (DataRow newRow in new List<DataRow>(_newOldRows.Keys))
            {
                DataRow source;
                if (oldMap.TryGetValue(_newOldRows[newRow], out source))
                {
                    _newOldRows[newRow] = source;
                }
            }
        }

        /// <summary>
        /// Indices are reset in the finally block, so a failed restore also clears them.
        /// </summary>
        private void SetCurrentCell()
        {
            if (this.ColumnIndex >= 0 && this.RowIndex >= 0)
            {
                try
                {
                    dataGridView.CurrentCell = dataGridView.Rows[this.RowIndex].Cells[this.ColumnIndex];
                }
                catch
                {
                }
                finally
                {
                    this.RowIndex = -1;
                    this.ColumnIndex = -1;
                }
            }
        }

        /// <summary>
        /// Flags the next node selection to recompute the row filter and clear the grid filter, so
        /// a user's click starts fresh.
        /// </summary>
        private void treeView_MouseClick(object sender, MouseEventArgs e)
        {
            this.DataSettingsStarted = false;
            _resetRowFilterGrid = true;
        }

        /// <summary>
        /// Returns the node's rows without binding them; it also adds each copy to _newOldRows,
        /// though those rows never appear in the grid.
        /// </summary>
        public DataTable GetNodeData(TreeNode node)
        {
            DataTable t = GetTmpTable();

            ViewGridRows(t, node);

            return t;
        }

        /// <summary>
        /// Needs one selected row, or a one-row grid with a selected cell. A new source row is
        /// built from the grid values with a new guid and inserted after the copied row's source
        /// position. When the grid shows every row, grid index plus one is used; otherwise the guid
        /// column locates the source row, and without a guid column nothing is inserted. Any
        /// exception is ignored.
        /// </summary>
        private void menuItemCopyDataRow_Click(Object sender, EventArgs e)
        {
            try
            {
                DataTable dt = dataGridView.DataSource as DataTable; ;
                if (dt != null)
                {
                    DataGridViewRow row = null;

                    if (dataGridView.SelectedRows.Count == 1)
                    {
                        row = dataGridView.SelectedRows[0];
                    }
                    else if (dataGridView.Rows.Count == 1 && dataGridView.SelectedCells.Count > 0)
                    {
                        row = dataGridView.SelectedCells[0].OwningRow;
                    }

                    if (row == null)
                    {
                        MessageBox.Show(Ac.Mui.Localization.GetString("messagePleaseSelectOnlyOneRow"), Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }

                    var node = treeView.SelectedNode;

                    // Copies the grid's columns into a row of _dataTable; this works because every
                    // grid column was taken from _dataTable.
                    DataRow newRow = _dataTable.NewRow();
                    newRow = CloneWithValues(row, newRow);

                    if(this.dataGridView.Rows.Count == this._dataTable.Rows.Count)
                    {
                        _dataTable.Rows.InsertAt(newRow, row.Index + 1);
                    }
                    else
                    {
                        Int32 index = row.Index;
                        if (this._dataTable.Columns.Contains("guid"))
                        {
                            for (int i = 0; i < this._dataTable.Rows.Count; i++)
                            {
                                // With 5 of 20 rows on screen and the copied guid at source index
                                // 7, the copy goes to index 8; with no match, the grid index is
                                // used.
                                if (this._dataTable.Rows[i]["guid"].ToString().Equals(row.Cells["guid"].Value.ToString()))
                                {
                                    index = i + 1;
                                    break;
                                }
                            }
                            _dataTable.Rows.InsertAt(newRow, index);
                        }
                    }

                    // Rebuilding the tree drops the old nodes; a non-root node is passed so the
                    // matching first-level node is selected again.
                    if (node.Parent != null)
                    {
                        UpdateTree(node);
                    }
                    else
                    {
                        UpdateTree();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies by column name, so every grid column must exist in rowTo. A
        /// column named guid, in any case, gets a new Guid.
        /// </summary>
        private DataRow CloneWithValues(DataGridViewRow rowFrom, DataRow rowTo)
        {
            for (int i = 0; i < rowFrom.Cells.Count; i++)
            {
                if (rowFrom.Cells[i].OwningColumn.Name.ToLower().Equals("guid"))
                {
                    rowTo[rowFrom.Cells[i].OwningColumn.Name] = Guid.NewGuid().ToString();
                }
                else
                {
                    rowTo[rowFrom.Cells[i].OwningColumn.Name] = rowFrom.Cells[i].Value;
                }
            }

            return rowTo;
        }

        /// <summary>
        /// The row is inserted only by subscribers; without one the menu item does nothing.
        /// </summary>
        private void menuItemInsertNewDataRow_Click(object sender, EventArgs e)
        {
            if (InsertNewDataRow != null)
            {
                InsertNewDataRow(sender, e);
            }
        }
    }


}
