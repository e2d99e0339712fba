/*
 * A dialog for editing a RuleParameterSet in a grid. The second constructor turns the set into a
 * DataTable, binds it, hides the Name and RuleParameter columns and applies the widths and title.
 * On Load, each row's Value cell becomes a checkbox or a list-backed cell, depending on the
 * parameter, and read-only rows are locked and styled. OK writes the edited table back into the
 * set with Refresh, saves it when a serialization name is set, and closes with DialogResult.OK.
 * Cancel closes without touching the set.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Drawing;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations.RuleParameters;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;




namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms
{
    public partial class FormRuleParameters : Form, F1Help
    {
        #region Fields (3)

        /// <summary>
        /// Load and OK read this without a null check, so it must be set before the form is shown
        /// or confirmed.
        /// </summary>
        public RuleParameterSet ParameterSet;
        /// <summary>
        /// Becomes true only after the Load handler has finished building and styling the cells.
        /// </summary>
        protected bool _isLoaded;
        /// <summary>
        /// The grid's data source: user edits land here, and OK hands it to ParameterSet.Refresh.
        /// </summary>
        private DataTable _data;

        #endregion Fields

        #region Constructors (2)

        /// <summary>
        /// ctor
        /// </summary>
        public FormRuleParameters()
        {
            this.InitializeComponent();

            // Localization and the F1 help hook are skipped when DesignMode is true.
            if (!DesignMode)
            {
                Ac.Mui.Localization.SetControlsText(this);
                this.HelpRequested += new HelpEventHandler(OpenHelp);
            }

        }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="oParameterSet"></param>
        /// <param name="formText"></param>
        public FormRuleParameters(RuleParameterSet oParameterSet, string formText, bool columnHeadersVisible)
            : this()
        {
            this.ParameterSet = oParameterSet;
            // The lines below look up columns named Name, RuleParameter, Caption and Value. If the
            // table lacks one, the name indexer returns null and the following property access
            // throws.
            this._data = this.ParameterSet.ToDataTable();
            this.dgData.DataSource = this._data;
            this.dgData.Columns["Name"].Visible = false;
            this.dgData.Columns["Name"].ReadOnly = true;

            this.dgData.Columns["RuleParameter"].Visible = false;
            this.dgData.Columns["RuleParameter"].ReadOnly = true;

            this.dgData.Columns["Caption"].ReadOnly = true;
            this.dgData.Columns["Value"].ReadOnly = false;

            this.dgData.ColumnHeadersVisible = columnHeadersVisible;

            // A width of 10 or less, including an unset zero, keeps the grid's default. A larger
            // one is cast to int, so 150.7 becomes 150.
            if (oParameterSet.CaptionWidth > 10) this.dgData.Columns["Caption"].Width = (int)oParameterSet.CaptionWidth;
            if (oParameterSet.ValueWidth > 10) this.dgData.Columns["Value"].Width = (int)oParameterSet.ValueWidth;

            // A null title keeps the designer's text.
            if (formText != null)
            {
                this.Text = formText;
            }
        }
        #endregion Constructors

        #region Methods (4)

        /// <summary>
        /// Cancel edit
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Refresh Parameter Values from edited form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btOK_Click(object sender, EventArgs e)
        {
            // Refresh comes first so that the serialized file holds the edited values.
            this.ParameterSet.Refresh(this._data);
            if (this.ParameterSet.SerializationName != null)
            {
                // When the name is null or empty, changes stay only in the in-memory set.
                if (!string.IsNullOrEmpty(this.ParameterSet.SerializationName))
                {
                    this.ParameterSet.Serialize(this.ParameterSet.SerializationName);
                }
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        /// <summary>
        /// Activate DataGridView first Value cell
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormRuleParameters_Load(object sender, EventArgs e)
        {
            if (this.dgData.Rows.Count > 0)
            {
                // Any failure to make the first Value cell current is ignored so the rest of Load
                // still runs.
                try
                {
                    this.dgData.CurrentCell = dgData.Rows[0].Cells["Value"];
                }
                catch { }
            }

            // Rows are matched to RuleParameters by index, so the grid rows must come in the same
            // order and count as the parameter list behind ToDataTable.
            for (int i = 0; i <= (int)this.ParameterSet.RuleParameters.Count - 1; i++)
            {
                // The branches are exclusive: bool wins over KeyValues. A non-null but empty
                // KeyValues list also skips the DataSource branch and leaves a plain cell.
                if (this.ParameterSet.RuleParameters[i].DataType.Equals(typeof(bool)))
                {
                    this.dgData.Rows[i].Cells["Value"] = new DataGridViewCheckBoxCell();
                }
                else if (this.ParameterSet.RuleParameters[i].KeyValues != null)
                {
                    if (this.ParameterSet.RuleParameters[i].KeyValues.Count > 0)
                    {
                        // The cell is passed by ref so SetDataSource can hand back a different
                        // cell, which is then put into the row.
                        DataGridViewCell oCell = this.dgData.Rows[i].Cells["Value"];
                        this.ParameterSet.RuleParameters[i].SetDataSource(ref oCell);
                        this.dgData.Rows[i].Cells["Value"] = oCell;
                    }
                }
                else if (this.ParameterSet.RuleParameters[i].DataSource != null)
                {
                    DataGridViewCell oCell = this.dgData.Rows[i].Cells["Value"];
                    this.ParameterSet.RuleParameters[i].SetDataSource1(ref oCell);
                    this.dgData.Rows[i].Cells["Value"] = oCell;
                    try
                    {
                        // An empty (DBNull) value is filled from the first row of the data
                        // source's DefaultView under ValueName. An empty view throws here, and the
                        // catch leaves the cell empty.
                        if (this.dgData.Rows[i].Cells["Value"].Value is System.DBNull)
                        {
                            this.dgData.Rows[i].Cells["Value"].Value = this.ParameterSet.RuleParameters[i].DataSource.DataTable.DefaultView[0][this.ParameterSet.RuleParameters[i].DataSource.ValueName];
                        }
                    }
                    catch { }
                }


                // Read-only rows are locked at both row and cell level. Separtator rows show bold
                // text on light gray, with the same colors when selected. Other read-only rows get
                // gray text.
                if (this.ParameterSet.RuleParameters[i].ReadOnly)
                {
                    this.dgData.Rows[i].ReadOnly = true;
                    if (this.ParameterSet.RuleParameters[i].Separtator)
                    {
                        DataGridViewCellStyle dgvcs = new DataGridViewCellStyle();
                        dgvcs.BackColor = Color.LightGray;
                        dgvcs.SelectionBackColor = Color.LightGray;
                        dgvcs.SelectionForeColor = Color.Black;
                        dgvcs.Font = new Font(this.dgData.Font, FontStyle.Bold);
                        this.dgData.Rows[i].DefaultCellStyle = dgvcs;
                    }
                    else
                    {
                        DataGridViewCellStyle dgvcs = new DataGridViewCellStyle();
                        dgvcs.ForeColor = Color.Gray;
                        this.dgData.Rows[i].DefaultCellStyle = dgvcs;
                    }
                    foreach (DataGridViewCell oCell in this.dgData.Rows[i].Cells)
                    {
                        oCell.ReadOnly = true;
                    }
                }
            }
            MyGUI.SetFormLocationByMouse(this);
            this._isLoaded = true;
        }

        // Public Methods (1) 

        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            Common.ConfigAppDomain.ShowHelp();
        }

        #endregion Methods
    }
}
