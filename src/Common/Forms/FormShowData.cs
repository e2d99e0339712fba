using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms
{
    /// <summary>
    /// Shows the rows of a DataView in the grid dataGrid; the caller reads the grid's selected rows
    /// after OK. Hidden columns stay in the grid, so their cells can still be read from a selected row.
    /// </summary>
    public partial class FormShowData : Form
    {
        /// <summary>
        /// Raised after the form is shown, when the grid holds its rows, so callers can select rows
        /// or add menu items.
        /// </summary>
        public event EventHandler ShowDataAfterShown;

        private readonly bool[] _columnsVisible;
        private readonly int[] _columnsWidth;
        private readonly string[] _columnsHeader;
        private readonly int _autoSizeColumnMode;
        private DataGridViewColumn _columnsSetFor;
        private bool _setFormLocationByMouse = true;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="dataView">rows to show</param>
        /// <param name="caption">form text</param>
        /// <param name="selectionMode">the grid's selection mode</param>
        /// <param name="columnsVisible">visibility of the columns by index; columns past its end stay visible</param>
        /// <param name="columnsWidth">widths of the columns by index; columns past its end keep their width</param>
        /// <param name="columnsHeader">header texts of the columns by index; columns past its end, and null entries, keep the column name</param>
        /// <param name="autoSizeColumnMode">a DataGridViewAutoSizeColumnMode value for every column; 0 (NotSet) and 1 (None) keep the widths given</param>
        /// <param name="formSize">size of the form; an empty size keeps the default</param>
        /// <param name="gridContextMenuStrip">context menu of the grid, or null for none</param>
        public FormShowData(DataView dataView, string caption,
            DataGridViewSelectionMode selectionMode = DataGridViewSelectionMode.FullRowSelect,
            bool[] columnsVisible = null, int[] columnsWidth = null, string[] columnsHeader = null,
            int autoSizeColumnMode = 0, Size formSize = default(Size), ContextMenuStrip gridContextMenuStrip = null)
        {
            InitializeComponent();

            if (!DesignMode)
            {
                Ac.Mui.Localization.SetControlsText(this);
            }

            this.Text = caption;
            this.StartPosition = FormStartPosition.Manual;
            if (!formSize.IsEmpty)
            {
                this.Size = formSize;
            }

            _columnsVisible = columnsVisible;
            _columnsWidth = columnsWidth;
            _columnsHeader = columnsHeader;
            _autoSizeColumnMode = autoSizeColumnMode;

            dataGrid.SelectionMode = selectionMode;
            dataGrid.DataBindingComplete += DataGrid_DataBindingComplete;
            dataGrid.DataSource = dataView;
            SetColumns();

            if (gridContextMenuStrip != null)
            {
                InitGridContextMenuStrip(gridContextMenuStrip);
            }
        }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="autoSizeColumns">true: every column is as wide as its contents</param>
        public FormShowData(DataView dataView, string caption, DataGridViewSelectionMode selectionMode, bool autoSizeColumns)
            : this(dataView, caption, selectionMode)
        {
            if (autoSizeColumns)
            {
                dataGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            }
        }

        /// <summary>
        /// true (the default): the form opens at the mouse position; false: it opens centred on the screen
        /// (or where StartPosition, set afterwards, puts it).
        /// </summary>
        public bool SetFormLocationByMouse
        {
            get { return _setFormLocationByMouse; }
            set
            {
                _setFormLocationByMouse = value;
                this.StartPosition = value ? FormStartPosition.Manual : FormStartPosition.CenterScreen;
            }
        }

        /// <summary>
        /// The grid's context menu, null until InitGridContextMenuStrip is called.
        /// </summary>
        public ContextMenuStrip GridContextMenuStrip
        {
            get { return dataGrid.ContextMenuStrip; }
        }

        /// <summary>
        /// Gives the grid a context menu: the one passed, else the grid's present one, else a new
        /// empty one. Returns it, so the caller can add items.
        /// </summary>
        public ContextMenuStrip InitGridContextMenuStrip(ContextMenuStrip contextMenuStrip = null)
        {
            if (contextMenuStrip == null)
            {
                contextMenuStrip = dataGrid.ContextMenuStrip ?? new ContextMenuStrip();
            }
            dataGrid.ContextMenuStrip = contextMenuStrip;
            return contextMenuStrip;
        }

        /// <summary>
        /// A double click on a row closes the form with OK.
        /// </summary>
        public void EnableDoubleClick()
        {
            dataGrid.CellDoubleClick -= DataGrid_CellDoubleClick;
            dataGrid.CellDoubleClick += DataGrid_CellDoubleClick;
        }

        private void DataGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        private void DataGrid_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            SetColumns();
        }

        /// <summary>
        /// Applies visibility, widths and headers to the columns the grid made, once per set of
        /// columns (the grid may make them again when it binds).
        /// </summary>
        private void SetColumns()
        {
            if (dataGrid.Columns.Count == 0 || dataGrid.Columns[0] == _columnsSetFor)
            {
                return;
            }
            _columnsSetFor = dataGrid.Columns[0];

            for (int i = 0; i < dataGrid.Columns.Count; i++)
            {
                DataGridViewColumn column = dataGrid.Columns[i];
                if (_columnsVisible != null && i < _columnsVisible.Length)
                {
                    column.Visible = _columnsVisible[i];
                }
                if (_columnsWidth != null && i < _columnsWidth.Length && _columnsWidth[i] > 0)
                {
                    column.Width = _columnsWidth[i];
                }
                if (_columnsHeader != null && i < _columnsHeader.Length && _columnsHeader[i] != null)
                {
                    column.HeaderText = _columnsHeader[i];
                }
                if (_autoSizeColumnMode > 1 && Enum.IsDefined(typeof(DataGridViewAutoSizeColumnMode), _autoSizeColumnMode))
                {
                    column.AutoSizeMode = (DataGridViewAutoSizeColumnMode)_autoSizeColumnMode;
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            SetColumns();
            if (_setFormLocationByMouse)
            {
                // The form's top left corner goes to the mouse, moved back inside the screen.
                Point mouse = Cursor.Position;
                Rectangle area = Screen.FromPoint(mouse).WorkingArea;
                int x = Math.Max(area.Left, Math.Min(mouse.X, area.Right - this.Width));
                int y = Math.Max(area.Top, Math.Min(mouse.Y, area.Bottom - this.Height));
                this.Location = new Point(x, y);
            }
            base.OnLoad(e);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            SetColumns();
            ShowDataAfterShown?.Invoke(this, EventArgs.Empty);
        }
    }
}
