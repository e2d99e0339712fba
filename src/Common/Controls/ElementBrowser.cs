/*
 * Wraps a BidBrowser and feeds it a DataTable of elements. Init(string) names the column file and
 * attaches the grid handlers once. Init with elements builds the table through
 * ElementsToDataTable, asking for categories when no elements are given. Init with a table adds
 * the two hidden carrier columns and hands everything to the BidBrowser. The carrier columns hold
 * each row's element and its writable parameter names, which the formatting, editing and
 * context-menu handlers read back. Edits reach the elements only after Init(string) has run,
 * because that is where the cell handlers are attached.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    /// <summary>
    /// The plain element browser: given elements in a BidBrowser grouped by the controller's
    /// grouping, with the columns of the controller's (or the column file's) parameters. Edits are
    /// written to the elements' own parameters, so the caller must hold an open transaction.
    /// </summary>
    public partial class ElementBrowser : UserControl
    {
        public ExternalCommandData commandData;
        public ElementInfoControler controler;
        /// <summary>
        /// Column names passed to the BidBrowser; Init with a table always adds the two carrier
        /// columns to it.
        /// </summary>
        public List<string> selectedParameters = new List<string>();
        /// <summary>
        /// Filled by ElementsToDataTable; a column whose name is not a key here is treated as a
        /// non-parameter column and locked.
        /// </summary>
        public Dictionary<string, ParameterInfo> allParameters = new Dictionary<string, ParameterInfo>();
        public Dictionary<string, ParameterInfo> commonParameters = new Dictionary<string, ParameterInfo>();
        /// <summary>
        /// Columns kept in the table but not shown; Init with a table always adds AGAElementHid and
        /// AGAElementHIDParameters.
        /// </summary>
        public HashSet<string> hiddenColumns = new HashSet<string>();
        public HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();
        protected string _specifiedParametersFileName;
        protected List<ElementInfoCS> _allElements = new List<ElementInfoCS>();
        protected List<Document> _allDocuments;
        protected DataTable _dataTable;
        /// <summary>
        /// Set on the first Init(string) call so that later calls do not subscribe the handlers
        /// again, which would write each edit more than once.
        /// </summary>
        private bool _eventsAttached;

        public ElementBrowser()
        {
            InitializeComponent();
            if (!DesignMode)
            {
                Ac.Mui.Localization.SetControlsText(this);
                InitalizeMenuItems();
            }
        }

        /// <summary>
        /// Names the column file and wires the grid; the default controller is made when none was
        /// set.
        /// </summary>
        public virtual void Init(string specifiedParametersFileName)
        {
            // The file name is replaced on every call, even when the handlers are already
            // attached.
            _specifiedParametersFileName = specifiedParametersFileName;
            if (controler == null)
            {
                controler = new ElementInfoControler();
            }
            if (_eventsAttached)
            {
                return;
            }
            _eventsAttached = true;
            bidBrowser.GenericButton.Visible = true;
            bidBrowser.GenericButton.Text = Ac.Mui.Localization.GetString("globalCaptionSelectParameters");
            bidBrowser.GenericButton.Click += GenericButton_Click;
            bidBrowser.DataSourceChanged += DataGridView_DataSourceChanged;
            // Mono makes the grid's columns anew when the form is shown: they are hidden and locked again then.
            bidBrowser.DataGridView.DataBindingComplete += DataGridView_DataSourceChanged;
            bidBrowser.RowDeleted += bidBrowser_RowDeleted;
            bidBrowser.DataGridView.CellValueChanged += DataGridView_CellValueChanged;
            bidBrowser.DataGridView.CellFormatting += DataGridView_CellFormatting;
        }

        /// <summary>
        /// Shows the elements, or the elements of the categories the user picks when there are
        /// none. False when nothing is to be shown.
        /// </summary>
        public virtual bool Init(Form form, ExternalCommandData commandData, List<Document> allDocuments,
            List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements)
        {
            this.commandData = commandData;
            // A null selection becomes an empty set, so later code can use it without a null
            // check.
            this.selectedElements = selectedElements ?? new HashSet<ElementInfoCS>();
            _allDocuments = allDocuments;
            // A null or empty element list opens the category picker; cancelling it, or picking
            // categories with no elements, returns false and shows nothing.
            if (elements == null || elements.Count == 0)
            {
                SelectCategoryModify2 selectCategory = new SelectCategoryModify2(commandData);
                if (selectCategory.ShowDialog() != DialogResult.OK || selectCategory.CategoryElements.Count == 0)
                {
                    return false;
                }
                elements = selectCategory.CategoryElements;
            }
            _allElements = elements;
            // Fresh dictionaries are made on each call and filled by BuildTable through ref, so
            // parameters of earlier elements do not linger.
            allParameters = new Dictionary<string, ParameterInfo>();
            commonParameters = new Dictionary<string, ParameterInfo>();
            Dictionary<string, ParameterInfo> groupingParameters = new Dictionary<string, ParameterInfo>();
            DataTable dataTable = new ElementsToDataTable(false).BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters,
                allDocuments, false, true, ref groupingParameters);
            if (dataTable == null)
            {
                return false;
            }
            // Runs after BuildTable so that commonParameters is already filled when
            // LoadSelectedParameters falls back to it.
            selectedParameters = LoadSelectedParameters().Select(x => x.Name).ToList();
            return Init(commandData, dataTable);
        }

        /// <summary>
        /// Shows a table already built, with its element in AGAElementHid and the element's
        /// writable parameter names in AGAElementHIDParameters.
        /// </summary>
        public bool Init(ExternalCommandData commandData, DataTable dataTable)
        {
            this.commandData = commandData;
            _dataTable = dataTable;
            if (controler == null)
            {
                controler = new ElementInfoControler();
            }
            // Both carrier columns are forced into the shown set and the hidden set. The Contains
            // check keeps repeat calls, such as the one after the parameter dialog, from adding
            // duplicates.
            foreach (string column in new[] { "AGAElementHid", "AGAElementHIDParameters" })
            {
                hiddenColumns.Add(column);
                if (!selectedParameters.Contains(column))
                {
                    selectedParameters.Add(column);
                }
            }
            // When this overload is called directly, _allElements and _allDocuments are whatever
            // an earlier Init left, initially an empty list and null.
            bidBrowser.Init(commandData, dataTable, selectedParameters, controler, _allElements, _allDocuments);
            return true;
        }

        /// <summary>
        /// The controller's parameters when it keeps its own list, else the column file's; the
        /// shown elements' common parameters when neither has any.
        /// </summary>
        protected List<ParameterInfo> LoadSelectedParameters()
        {
            List<ParameterInfo> list = null;
            // Only this controller type keeps its own parameter list; the filter outputs of
            // GetFilter are not used here.
            ElementInfoControler4SelectedParameters selectedParametersControler = controler as ElementInfoControler4SelectedParameters;
            if (selectedParametersControler != null)
            {
                DataSerializations.ElementFilter filter;
                ElementFilterSelected filterSelected;
                selectedParametersControler.GetFilter(out filter, out filterSelected, out list);
            }
            else if (!string.IsNullOrEmpty(_specifiedParametersFileName))
            {
                // The as-cast yields null when the file content is not a List<ParameterInfo>,
                // which then falls through to the common parameters.
                list = ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), _specifiedParametersFileName) as List<ParameterInfo>;
            }
            return list ?? commonParameters.Values.ToList();
        }

        public DataTable GetDataTable()
        {
            return _dataTable;
        }

        public List<string> GetSelectedCategoriesNames()
        {
            // Distinct category names of the shown elements; entries with a null element or null
            // category are skipped.
            return _allElements.Where(x => x != null && x.Category != null).Select(x => x.Category).Distinct().ToList();
        }

        protected virtual void GenericButton_Click(object sender, EventArgs e)
        {
            // The dialog starts from the current selection, so the same controller, file or
            // common-parameter fallback applies.
            SelectElementsForm form = new SelectElementsForm(allParameters, commonParameters, LoadSelectedParameters());
            if (form.ShowDialog() == DialogResult.OK)
            {
                if (!string.IsNullOrEmpty(_specifiedParametersFileName))
                {
                    // Without a column file, the choice lasts only while this control lives.
                    ApplicationData.SerializeXml(form.SelectedParameters, _specifiedParametersFileName);
                }
                selectedParameters = form.SelectedParameters.Select(x => x.Name).ToList();
                // Rebinds the same table with the new column list; the table is not rebuilt.
                Init(commandData, _dataTable);
            }
        }

        protected virtual void DataGridView_DataSourceChanged(object sender, EventArgs e)
        {
            // Also runs on every DataBindingComplete. The hidden check comes first, so carrier
            // columns are hidden but never marked read-only here.
            foreach (DataGridViewColumn column in bidBrowser.DataGridView.Columns)
            {
                if (hiddenColumns.Contains(column.Name))
                {
                    column.Visible = false;
                }
                else if (!allParameters.ContainsKey(column.Name))
                {
                    column.ReadOnly = true;
                }
            }
        }

        /// <summary>
        /// Intentionally empty hook for derived browsers.
        /// </summary>
        protected virtual void bidBrowser_RowDeleted(object sender, DataRowChangeEventArgs e)
        {
        }

        /// <summary>
        /// Greys and locks the cells of parameters the row's element has not got as its own
        /// writable parameter, and every cell of a read-only element.
        /// </summary>
        public virtual void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            FormatCell(bidBrowser.DataGridView, e);
        }

        /// <summary>
        /// The cell rule of both browsers: a visible, writable column's cell is greyed and locked
        /// unless IsEditable.
        /// </summary>
        internal static void FormatCell(DataGridView dataGridView, DataGridViewCellFormattingEventArgs e)
        {
            // Header cells and tables without the writable-names column are left as they are, so
            // nothing is greyed in such tables.
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || !dataGridView.Columns.Contains("AGAElementHIDParameters"))
            {
                return;
            }
            DataGridViewColumn column = dataGridView.Columns[e.ColumnIndex];
            // Hidden columns and columns already locked by DataGridView_DataSourceChanged need no
            // per-cell rule.
            if (column.ReadOnly || !column.Visible)
            {
                return;
            }
            if (!IsEditable(dataGridView.Rows[e.RowIndex], column.Name))
            {
                e.CellStyle.BackColor = System.Drawing.Color.LightGray;
                // Locking the cell as well as greying it stops the user from typing a value that
                // could not be written.
                dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
            }
        }

        /// <summary>
        /// True when the row's element (an ElementInfoCS that is not read-only, or a plain Element
        /// as in the compact table) has the parameter as its own writable parameter.
        /// </summary>
        internal static bool IsEditable(DataGridViewRow row, string parameterName)
        {
            // Example: an ElementInfoCS with ReadOnly false and a writable set {"Comments"} gives
            // true for "Comments" and false for "Mark". Any other cell value, or a missing name
            // set, gives false.
            object cell = row.Cells["AGAElementHid"].Value;
            ElementInfoCS info = cell as ElementInfoCS;
            HashSet<string> writable = row.Cells["AGAElementHIDParameters"].Value as HashSet<string>;
            return (info != null ? !info.ReadOnly : cell is Element) && writable != null && writable.Contains(parameterName);
        }

        protected virtual void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dataGridView = bidBrowser.DataGridView;
            // Header cells and tables without the element column have nothing to write to.
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || !dataGridView.Columns.Contains("AGAElementHid"))
            {
                return;
            }
            object cell = dataGridView.Rows[e.RowIndex].Cells["AGAElementHid"].Value;
            ElementInfoCS info = cell as ElementInfoCS;
            // Rows of the compact table carry a plain Element instead of an ElementInfoCS, so both
            // are accepted; read-only infos are never written.
            Element element = info != null ? info.Element : cell as Element;
            if (element == null || (info != null && info.ReadOnly))
            {
                return;
            }
            // The column name is used as the parameter name. A missing or read-only parameter is
            // skipped silently, leaving the typed value in the grid but not in the model.
            Parameter parameter = element.get_Parameter(dataGridView.Columns[e.ColumnIndex].Name);
            if (parameter != null && !parameter.IsReadOnly)
            {
                ElementsToDataTable.SetParameterFromCell(parameter, dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
            }
        }

        #region Context menu

        private void InitalizeMenuItems()
        {
            // Items are appended after a separator to the BidBrowser's own grid menu; the
            // constructor adds them only outside design mode.
            ContextMenuStrip menu = bidBrowser.GridContextMenu;
            ToolStripSeparator separator = new ToolStripSeparator();
            separator.Name = "menuItemSeparator";
            menu.Items.Add(separator);
            AddMenuItem(menu, "menuItemUnhideHiddenElements", menuItemUnhideHiddenElements_Click);
            AddMenuItem(menu, "menuItemIsolateSelectedElementsInActiveView", menuItemIsolateSelectedElementsInActiveView_Click);
            AddMenuItem(menu, "menuItemShowElementById", menuItemShowElementById_Click);
        }

        private static void AddMenuItem(ContextMenuStrip menu, string name, EventHandler click)
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Name = name;
            // The item name doubles as the localization key for its text.
            item.Text = Ac.Mui.Localization.GetString(name);
            item.Click += click;
            menu.Items.Add(item);
        }

        /// <summary>
        /// Collects each row's element once, in row order. A row whose carrier cell holds neither
        /// an ElementInfoCS nor an Element adds nothing.
        /// </summary>
        private List<Element> GetRowsElements(IEnumerable<DataGridViewRow> rows)
        {
            List<Element> elements = new List<Element>();
            foreach (DataGridViewRow row in rows)
            {
                object cell = row.Cells["AGAElementHid"].Value;
                Element element = cell is ElementInfoCS ? ((ElementInfoCS)cell).Element : cell as Element;
                if (element != null && !elements.Contains(element))
                {
                    elements.Add(element);
                }
            }
            return elements;
        }

        /// <summary>
        /// Shows the grid's elements hidden in the active view again.
        /// </summary>
        private void menuItemUnhideHiddenElements_Click(object sender, EventArgs e)
        {
            ElementSet set = new ElementSet();
            // Acts on the elements of every grid row, not only the selected ones.
            foreach (Element element in GetRowsElements(bidBrowser.DataGridView.Rows.Cast<DataGridViewRow>()))
            {
                set.Insert(element);
            }
            commandData.Application.ActiveUIDocument.Document.ActiveView.Unhide(set);
        }

        /// <summary>
        /// Hides the grid's elements that are not selected in the active view.
        /// </summary>
        private void menuItemIsolateSelectedElementsInActiveView_Click(object sender, EventArgs e)
        {
            // A row with several selected cells counts once because of Distinct.
            List<Element> selectedRowsElements = GetRowsElements(bidBrowser.DataGridView.SelectedCells.Cast<DataGridViewCell>().Select(c => c.OwningRow).Distinct());
            ElementSet set = new ElementSet();
            foreach (Element element in GetRowsElements(bidBrowser.DataGridView.Rows.Cast<DataGridViewRow>()))
            {
                // Elements of selected rows are not touched, so ones already hidden in the view
                // stay hidden.
                if (!selectedRowsElements.Contains(element))
                {
                    set.Insert(element);
                }
            }
            commandData.Application.ActiveUIDocument.Document.ActiveView.Hide(set);
        }

        /// <summary>
        /// Selects the row of the element with the id the user types.
        /// </summary>
        private void menuItemShowElementById_Click(object sender, EventArgs e)
        {
            FormGetValue form = new FormGetValue(Ac.Mui.Localization.GetString("menuItemShowElementById"), typeof(int), "");
            if (form.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            int id;
            // Input that is not a whole number ends the command without a message.
            if (!int.TryParse(form.ReturnValue, out id))
            {
                return;
            }
            foreach (DataGridViewRow row in bidBrowser.DataGridView.Rows)
            {
                // The first row whose element has the id wins; an id not in the grid changes
                // nothing.
                List<Element> elements = GetRowsElements(new[] { row });
                if (elements.Count == 1 && elements[0].Id.IntegerValue == id)
                {
                    bidBrowser.DataGridView.ClearSelection();
                    row.Selected = true;
                    // Scrolls the found row to the top of the visible area.
                    bidBrowser.DataGridView.FirstDisplayedScrollingRowIndex = row.Index;
                    return;
                }
            }
        }

        #endregion
    }
}
