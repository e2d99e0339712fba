/*
 * Shows a RuleParameterSet as an editable caption/value grid and writes the edits back into the
 * set, serializing it on OK when it has a serialization name. BindData turns the set into a
 * DataTable bound to dgData. InitalizeGridLook then puts special cells (checkbox, supplied
 * data-source cells, buttons) into the Value column and styles read-only and separator rows,
 * leaving markers in row Tags that the paint and click handlers read. Some actions close the
 * dialog with an ExitCode for the caller. The spacing button recomputes the virtual grid through
 * the IVirtualGridManager and rebinds. Lock and unlock toggle the manager's IsLocked and the
 * grid's editability, and static fields carry the window geometry from one instance to the next.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using System.Drawing;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations.RuleParameters;
using System.Linq;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Properties;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms
{
    public partial class FormExtendedRuleParameters : Form, F1Help
    {

        /// <summary>
        /// Called by dgData_CellValidating with the value cell's Tag (the parameter name) and the
        /// parsed number; returning false rejects the edit.
        /// </summary>
        private Func<string, double, bool> _checkValuesFunc;

        /// <summary>
        /// Replaced whenever BindData runs, so after a spacing recalculation it holds the set built
        /// by the grid manager, not the one passed to the constructor.
        /// </summary>
        public RuleParameterSet ParameterSet;

        protected bool _isLoaded = false;

        /// <summary>
        /// Column and row of the most recent cell whose value _checkValuesFunc rejected; static, so
        /// shared by every instance.
        /// </summary>
        private static int cValidating = -1;
        private static int rValidating = -1;
        private string format = "{0:0.##}";

        /// <summary>
        /// Table produced by ParameterSet.ToDataTable, plus an IsValueChanged column; it is the
        /// grid's data source and RefreshParameterSet pushes it back into ParameterSet.
        /// </summary>
        private DataTable _data;
        private Document _doc;

        /// <summary>
        /// Set to AdjustView or PickElement just before the dialog closes with DialogResult.Cancel,
        /// so the caller can tell these closes from a plain cancel.
        /// </summary>
        public FormExitCodes ExitCode;

        /// <summary>
        /// Written in FormClosing and restored by SetPosition on the next Load, so a new dialog
        /// reopens where the last one closed.
        /// </summary>
        private static int locationX;
        private static int locationY;
        private static int formHeight;
        private static int formWidth;
        VirtualGridType gridType;
        IVirtualGridManager vgManager;
        /// <summary>
        /// Cleared by value changes, spacing recalculation, Lock and UnLock, and set only by Apply;
        /// Apply itself does not touch ParameterSet, so the caller reads this flag.
        /// </summary>
        public bool applyPerformed = true;

        /// <summary>
        /// locationX of zero is read as "nothing stored yet" and keeps the defaults set in Load; a
        /// dialog last closed at exactly X = 0 is therefore also not restored.
        /// </summary>
        private void SetPosition()
        {
            if (locationX != 0)
            {
                this.Location = new Point(FormExtendedRuleParameters.locationX, FormExtendedRuleParameters.locationY);
                this.Size = new Size(FormExtendedRuleParameters.formWidth, FormExtendedRuleParameters.formHeight);
            }           
         }

        /// <summary>
        /// Localization and the F1 help hook are skipped while the form is being shown in the
        /// designer.
        /// </summary>
        public FormExtendedRuleParameters()
        {
            this.InitializeComponent();

            if (!DesignMode)
            {
                Localization.SetControlsText(this);
                this.HelpRequested += OpenHelp;
            }

        }

        /// <summary>
        /// BindData has to run before the width settings, because the Caption and Value columns
        /// exist only once the table is bound. A stored width of 10 or less keeps the default
        /// column width, and a null formText keeps the designer title.
        /// </summary>
        public FormExtendedRuleParameters(RuleParameterSet oParameterSet, string formText, bool columnHeadersVisible, Document doc, Func<string, double, bool> checkValuesFunc, VirtualGridType gridType, IVirtualGridManager vgManager)
            : this()
        {
            this.vgManager = vgManager;
            this.gridType = gridType;

            this._checkValuesFunc = checkValuesFunc;
            this._doc = doc;
            this.ParameterSet = oParameterSet;
            this.BindData(this.ParameterSet);

            this.dgData.ColumnHeadersVisible = columnHeadersVisible;
            if (oParameterSet.CaptionWidth > 10)
            {
                this.dgData.Columns["Caption"].Width = oParameterSet.CaptionWidth;

            }
            if (oParameterSet.ValueWidth > 10)
            {
                this.dgData.Columns["Value"].Width = oParameterSet.ValueWidth;
            }
            if (formText != null)
            {
                this.Text = formText;
            }


        }

        /// <summary>
        /// Rebinds the grid to a parameter set; every Calculate_Array_Distance toggle and every
        /// spacing recalculation calls it again.
        /// </summary>
        public void BindData(RuleParameterSet oParameterSet)
        {
            this.ParameterSet = oParameterSet;
            try
            {
                // Each call flips the stored boolean of Calculate_Array_Distance before the table
                // is built. For example, "True" in the set is shown unchecked. A missing parameter
                // or an unparsable value is left as is, and any exception is ignored.
                // dgData_CellValueChanged writes the opposite of the user's choice first, so this
                // flip turns it back.
                var ruleParam1 = ParameterSet.GetRuleParameter("Calculate_Array_Distance");
                if (ruleParam1 != null)
                {
                    bool tmp = false;
                    if (bool.TryParse(ruleParam1.ValueString, out tmp))
                    {
                        tmp = !tmp;
                        ruleParam1.ValueString = tmp.ToString();


                    }
                }

            }
            catch
            {
            }

            // IsValueChanged is set to true by dgData_CellValueChanged for each row whose Value
            // was edited, and it stays hidden.
            this._data = oParameterSet.ToDataTable();

            this._data.Columns.Add("IsValueChanged", typeof(Boolean));


            // Binding generates a grid column for each table column; Name and RuleParameter are
            // hidden, and only Value stays editable.
            this.dgData.DataSource = this._data;

            this.dgData.Columns["Name"].Visible = false;
            this.dgData.Columns["Name"].ReadOnly = true;
            this.dgData.Columns["RuleParameter"].Visible = false;
            this.dgData.Columns["RuleParameter"].ReadOnly = true;
            this.dgData.Columns["Caption"].ReadOnly = true;
            this.dgData.Columns["Value"].ReadOnly = false;
            this.dgData.Columns["IsValueChanged"].Visible = false;
            // Format is an unbound column added on the first bind only, so rebinds don't duplicate
            // it; InitalizeGridLook refills its per-row values each time.
            if (!this.dgData.Columns.Contains("Format"))
            {
                this.dgData.Columns.Add("Format", "FormatHeader");
                this.dgData.Columns["Format"].Visible = false;
            }

        }


        /// <summary>
        /// A pending checkbox edit is cancelled so it doesn't commit while the dialog closes;
        /// ExitCode is not set here.
        /// </summary>
        private void btCancel_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.dgData.IsCurrentCellDirty && this.dgData.CurrentCell is DataGridViewDisabledCheckBoxCell)
                {
                    this.dgData.CancelEdit();
                }
            }
            catch
            {
            }

            this.DialogResult = DialogResult.Cancel;
            this.Close();



        }
        /// <summary>
        /// Grid values must reach ParameterSet before Serialize runs, otherwise the last edits
        /// would not be saved.
        /// </summary>
        private void btOK_Click(object sender, EventArgs e)
        {
            this.RefreshParameterSet();


            if (this.ParameterSet.SerializationName != null && !string.IsNullOrEmpty(this.ParameterSet.SerializationName))
            {
                this.ParameterSet.Serialize(this.ParameterSet.SerializationName);
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }


        /// <summary>
        /// Copies the bound table back into ParameterSet; called on OK, before a spacing
        /// recalculation, and when Calculate_Array_Distance is toggled.
        /// </summary>
        public void RefreshParameterSet()
        {
            this.ParameterSet.Refresh(this._data);
        }

        /// <summary>
        /// Puts the current cell on the first row's Value so editing starts there; with no rows
        /// this is skipped, and other failures are ignored.
        /// </summary>
        private void FormRuleParameters_Load(object sender, EventArgs e)
        {
            if (this.dgData.Rows.Count > 0)
            {
                try
                {
                    this.dgData.CurrentCell = dgData.Rows[0].Cells["Value"];

                }
                catch
                {
                }
            }

            // Fixed starting location and height come first so that SetPosition, called at the
            // end, can override them with stored geometry.
            InitalizeGridLook();
            this.Location = new Point(150, 150);

            this.Height = 627;

            int deltaHeigth = this.dgData.Columns["Caption"].Width;
            int deltaWidth = this.dgData.Columns["Value"].Width;

            int difference = 0;
            int Width;

            // The grid's outer width minus its client width is the border and scrollbar allowance;
            // for example, a 353-wide grid with a 336 client width gives 17, so the form becomes
            // 353 + 17 + 33 = 403 wide.
            var diff1 = this.dgData.Bounds.Width - this.dgData.ClientSize.Width;
            difference = diff1;
            Width = this.dgData.Width + difference + 33;

            this.Width = Width;
            this.SetPosition();
            this._isLoaded = true;





        }

        /// <summary>
        /// Rebuilds the table straight from ParameterSet without BindData, so
        /// Calculate_Array_Distance is not flipped and no IsValueChanged column is added before the
        /// cell look is reapplied.
        /// </summary>
        public void PostAdjustView()
        {
            this._data = this.ParameterSet.ToDataTable();
            this.dgData.DataSource = this._data;
            InitalizeGridLook();

        }

        /// <summary>
        /// Walks RuleParameters by index and treats grid row i as parameter i, so the rows must
        /// match the set's order and count. Any exception ends the pass through the catch, which
        /// also skips the lock-state step, but Apply is still disabled at the end.
        /// </summary>
        public void InitalizeGridLook()
        {
            try
            {
                for (var i = 0; i <= this.ParameterSet.RuleParameters.Count - 1; i++)
                {
                    // The Format cell feeds dgData_CellFormatting, and the Value cell's Tag is the
                    // parameter name that dgData_CellValidating passes to _checkValuesFunc.
                    this.dgData.Rows[i].Cells["Format"].Value = ParameterSet.RuleParameters[i].Format;
                    this.dgData.Rows[i].Cells["Value"].Tag = ParameterSet.RuleParameters[i].Name;
                    this.dgData.Rows[i].Height = 20;

                    // The replacement checkbox cell carries the parameter name in its Tag;
                    // dgData_CellValueChanged switches on that Tag.
                    if (ParameterSet.RuleParameters[i].DataType.Equals(typeof(bool)))
                    {
                        var dd = new DataGridViewDisabledCheckBoxCell();
                        dd.Tag = ParameterSet.RuleParameters[i].Name;
                        this.dgData.Rows[i].Cells["Value"] = dd;
                    }
                    else if (ParameterSet.RuleParameters[i].KeyValues != null)
                    {
                        // The parameter swaps in its own cell through the ref argument, and that
                        // cell is then placed back into the row.
                        if (ParameterSet.RuleParameters[i].KeyValues.Count > 0)
                        {
                            DataGridViewCell cell = this.dgData.Rows[i].Cells["Value"];
                            this.ParameterSet.RuleParameters[i].SetDataSource(ref cell);
                            this.dgData.Rows[i].Cells["Value"] = cell;
                        }
                    }

                    else if (ParameterSet.RuleParameters[i].DataSource != null)
                    {
                        DataGridViewCell cell = this.dgData.Rows[i].Cells["Value"];
                        this.ParameterSet.RuleParameters[i].SetDataSource1(ref cell);
                        this.dgData.Rows[i].Cells["Value"] = cell;

                        // An empty (DBNull) value defaults to the first row of the source's
                        // default view, taken from the ValueName column; an empty source throws
                        // and the cell stays empty.
                        try
                        {
                            if (this.dgData.Rows[i].Cells["Value"].Value is DBNull)
                            {
                                this.dgData.Rows[i].Cells["Value"].Value = ParameterSet.RuleParameters[i].DataSource.DataTable.DefaultView[0][ParameterSet.RuleParameters[i].DataSource.ValueName];
                            }
                        }
                        catch
                        {
                        }
                    }

                    else if (ParameterSet.RuleParameters[i].DataType.Equals(typeof(DataGridViewButtonCell)))
                    {
                        // The row Tag marks the button's action for dgData_CellMouseClick: 15
                        // recalculates by spacing and 10 closes the dialog to pick an element.
                        var dd = new DataGridViewDisableButtonCell();

                        this.dgData.Rows[i].Cells["Value"] = dd;
                        if (ParameterSet.RuleParameters[i].Name == "calculateBySpacingButton")
                        this.dgData.Rows[i].Tag = 15;
                        else
                        this.dgData.Rows[i].Tag = 10;
                    }

                    // Read-only rows are locked cell by cell and then skip the Calculater check
                    // below; a separator's Tag "True" overrides any button marker set above, and
                    // dgData_CellPainting uses it to drop the caption's right border.
                    if (ParameterSet.RuleParameters[i].ReadOnly)
                    {
                        this.dgData.Rows[i].ReadOnly = true;
                        if (ParameterSet.RuleParameters[i].Separtator)
                        {
                            var style = new DataGridViewCellStyle();
                            style.BackColor = Color.LightGray;
                            style.SelectionBackColor = Color.LightGray;
                            style.SelectionForeColor = Color.Black;
                            style.Font = new Font(this.dgData.Font, FontStyle.Bold);
                            this.dgData.Rows[i].DefaultCellStyle = style;
                            this.dgData.Rows[i].Tag = true.ToString();
                            this.dgData.Rows[i].Height = 22;

                        }
                        else
                        {
                            var style = new DataGridViewCellStyle();
                            style.ForeColor = Color.Gray;
                            this.dgData.Rows[i].DefaultCellStyle = style;
                        }

                        foreach (DataGridViewCell cell in this.dgData.Rows[i].Cells)
                        {
                            cell.ReadOnly = true;

                        }

                        continue;
                    }

                    // The X and Y counts are always shown read-only and greyed, whatever the
                    // parameter's own ReadOnly flag says.
                    if (ParameterSet.RuleParameters[i].Name == "Calculater_Nr_Of_X" || ParameterSet.RuleParameters[i].Name == "Calculater_Nr_Of_Y")
                    {
                        this.dgData.Rows[i].Cells["Value"].ReadOnly = true;
                        this.dgData.Rows[i].Cells["Value"].Style.ForeColor = Color.Gray;

                    }


                }

                // The manager's lock state is reapplied on every rebuild, because rebinding
                // recreates the cells and their read-only flags.
                if (this.vgManager.IsLocked)
                {
                    this.Lock();
                    buttonLock.BackgroundImage = Resources.LockIcon24x24;
                }
                else
                {
                    buttonLock.BackgroundImage = Resources.UnLockIcon24x30;
                }


            }

            catch
            {
            }
            // Apply is disabled after each rebuild; callers that need it enabled, such as the
            // spacing recalculation and dgData_CellValueChanged, enable it afterwards.
            this.buttonApply.Enabled = false;




        }

        /// <summary>
        /// Wired to HelpRequested in the constructor, so F1 anywhere on the form lands here.
        /// </summary>
        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }

        /// <summary>
        /// Closes with Cancel, but ExitCode AdjustView tells the caller to adjust the view rather
        /// than discard the edits.
        /// </summary>
        private void buttonAdjustView_Click(object sender, EventArgs e)
        {
            this.ExitCode = FormExitCodes.AdjustView;

            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Only records that the current values were applied; the grid values are not copied into
        /// ParameterSet here.
        /// </summary>
        private void buttonApply_Click(object sender, EventArgs e)
        {
            this.buttonApply.Enabled = false;
            this.applyPerformed = true;
        }

        /// <summary>
        /// Only caption cells of rows whose Tag parses as true, the separator rows, are painted
        /// here. Drawing them without the right border lets the bold header read across the row,
        /// while button rows tagged 10 or 15 fail the bool parse and paint normally.
        /// </summary>
        private void dgData_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {


            if (e.ColumnIndex == this.dgData.Columns["Caption"].Index && this.dgData.Rows[e.RowIndex].Tag != null)
            {

                try
                {
                    bool tmpI = false;
                    if (bool.TryParse(this.dgData.Rows[e.RowIndex].Tag.ToString(), out tmpI))
                    {
                        if (tmpI)
                        {
                            e.AdvancedBorderStyle.Right = DataGridViewAdvancedCellBorderStyle.None;

                            e.Paint(e.CellBounds, DataGridViewPaintParts.All);
                            e.Handled = true;
                        }
                    }
                }
                catch
                {
                }

            }

        }

        private void dgData_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {

        }

        /// <summary>
        /// Stores the geometry that SetPosition restores on the next Load.
        /// </summary>
        private void FormExtendedRuleParameters_FormClosing(object sender, FormClosingEventArgs e)
        {
            FormExtendedRuleParameters.locationX = this.Location.X;
            FormExtendedRuleParameters.locationY = this.Location.Y;
            FormExtendedRuleParameters.formHeight = this.Height;
            FormExtendedRuleParameters.formWidth = this.Width;
        }

        /// <summary>
        /// Acts only on the Value column of rows whose Tag parses as an integer; separator rows
        /// tagged "True" fail the parse and are ignored.
        /// </summary>
        private void dgData_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.ColumnIndex == this.dgData.Columns["Value"].Index && this.dgData.Rows[e.RowIndex].Tag != null)
            {
                try
                {
                    int tmpI = 0;
                    if (int.TryParse(this.dgData.Rows[e.RowIndex].Tag.ToString(), out tmpI))
                    {
                        if (tmpI == 10)
                        {
                            this.ExitCode = FormExitCodes.PickElement;
                            this.DialogResult = DialogResult.Cancel;
                            this.Close();
                        }
                        else if (tmpI == 15)
                        {
                            // Edits have to be in ParameterSet before VirtualGridInfo reads it, or
                            // the recalculation would use stale values.
                            this.RefreshParameterSet();


                            // A temporary info with fixed counts switched off and the current
                            // origin and axes is applied to VGrid, so the grid works out the true
                            // X and Y counts from the spacing.
                            var vgInfo = new VirtualGridInfo();
                            vgInfo.GridType = this.gridType;
                            vgInfo.UpdateFromRuleParameters(_doc, ParameterSet);

                            var calc = vgInfo.Calculate_Array_Distance;


                            vgInfo.Use_Predefined_Number = false;
                            vgInfo.Origin = vgManager.GridInfo.Origin;
                            vgInfo.XVec = vgManager.GridInfo.XVec;
                            vgInfo.YVec = vgManager.GridInfo.YVec;

                            vgManager.VGrid.SetInfo(vgInfo);

                            // The manager's own info then takes the same parameters, switches to
                            // fixed counts filled from the computed X_Number_True and
                            // Y_Number_True, and gets back the Calculate_Array_Distance value read
                            // before the temporary info was applied.
                            vgManager.GridInfo.UpdateFromRuleParameters(_doc, ParameterSet);
                            vgManager.GridInfo.Use_Predefined_Number = true;
                            vgManager.GridInfo.Number_X = vgManager.VGrid.GridInfo.X_Number_True;
                            vgManager.GridInfo.Number_Y = vgManager.VGrid.GridInfo.Y_Number_True;
                            vgManager.GridInfo.Calculate_Array_Distance = calc;


                            // The rebuilt set replaces ParameterSet through BindData, which also
                            // flips its Calculate_Array_Distance; Apply is enabled after
                            // InitalizeGridLook, which disables it.
                            var ruleparamters = vgManager.GridInfo.CreateRuleParameterSet(_doc, vgManager.Space, vgManager);
                            BindData(ruleparamters);
                            InitalizeGridLook();
                            applyPerformed = false;
                            buttonApply.Enabled = true;



                        }
                    }


                }

                catch
                {
                }
            }


        }

        /// <summary>
        /// Checkbox cells dispatch on their Tag. For Calculate_Array_Distance, checking it makes
        /// Distance_X and Distance_Y editable and unchecking it makes them read-only. The stored
        /// value is written inverted because the BindData call then flips it. Rebinding inside this
        /// event recreates the rows before IsValueChanged is marked below.
        /// </summary>
        private void dgData_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (this.dgData.Rows[e.RowIndex].Cells[e.ColumnIndex] is DataGridViewDisabledCheckBoxCell)
            {
                var cell = this.dgData.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewDisabledCheckBoxCell;
                bool value1 = false;




                switch (cell.Tag.ToString())
                {
                    case "Calculate_Array_Distance":


                        if (Boolean.TryParse(cell.Value.ToString(), out value1))
                        {
                            this.RefreshParameterSet();
                            if (value1)
                            {
                                var ruleParam1 = ParameterSet.GetRuleParameter("Calculate_Array_Distance");
                                if (ruleParam1 != null)
                                {
                                    ruleParam1.ValueString = false.ToString();
                                }
                                var ruleParam2 = ParameterSet.GetRuleParameter("Distance_X");
                                if (ruleParam2 != null)
                                {
                                    ruleParam2.ReadOnly = false;
                                }
                                var ruleParam3 = ParameterSet.GetRuleParameter("Distance_Y");
                                if (ruleParam3 != null)
                                {
                                    ruleParam3.ReadOnly = false;
                                }

                            }
                            else
                            {
                                var ruleParam1 = ParameterSet.GetRuleParameter("Calculate_Array_Distance");
                                if (ruleParam1 != null)
                                {
                                    ruleParam1.ValueString = true.ToString();
                                }
                                var ruleParam2 = ParameterSet.GetRuleParameter("Distance_X");
                                if (ruleParam2 != null)
                                {
                                    ruleParam2.ReadOnly = true;
                                }
                                var ruleParam3 = ParameterSet.GetRuleParameter("Distance_Y");
                                if (ruleParam3 != null)
                                {
                                    ruleParam3.ReadOnly = true;
                                }

                            }

                        }
                        this.BindData(this.ParameterSet);

                        this.InitalizeGridLook();
                        break;


                    default:
                        break;
                }

            }

            // Marks the row as edited in the bound table; any failure, such as a table without
            // that column, is ignored.
            try
            {
                if (e.ColumnIndex == this.dgData.Columns["Value"].Index)
                {
                    this.dgData.Rows[e.RowIndex].Cells["IsValueChanged"].Value = true;
                }

            }
            catch
            {
            }

            // This comes after any rebuild above, because InitalizeGridLook disables Apply.
            this.buttonApply.Enabled = true;
            this.applyPerformed = false;

        }

        /// <summary>
        /// Commits checkbox edits at once, so dgData_CellValueChanged fires on the click instead of
        /// when the cell loses focus.
        /// </summary>
        private void dgData_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.dgData.IsCurrentCellDirty && this.dgData.CurrentCell is DataGridViewDisabledCheckBoxCell)
                {
                    this.dgData.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            }
            catch
            {
            }
        }

        private void dgData_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Checks only cells with a Tag, that is Value cells named by parameter. Blank or
        /// non-numeric text passes unchecked. A number that _checkValuesFunc rejects cancels
        /// validation so focus stays in the cell, reverts the pending edit and turns the editor
        /// red. A failure to reach the editing control is ignored.
        /// </summary>
        private void dgData_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (this.dgData.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag != null)
            {
                var tag = this.dgData.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag.ToString();
                double val = 0.0;




                if (this.dgData.Rows[e.RowIndex].IsNewRow)
                {
                    return;
                }
                if (!string.IsNullOrWhiteSpace(e.FormattedValue.ToString()))
                {
                    if (double.TryParse(e.FormattedValue.ToString(), out val))
                    {
                        if (!_checkValuesFunc(tag, val))
                        {
                            cValidating = e.ColumnIndex;
                            rValidating = e.RowIndex;

                            e.Cancel = true;
                            if (this.dgData.IsCurrentCellDirty)
                            {
                                this.dgData.CancelEdit();
                            }

                            try
                            {
                                this.dgData.EditingControl.BackColor = Color.Red;
                            }
                            catch
                            {
                            }

                        }
                    }
                }


            }


        }

        /// <summary>
        /// Numeric values in the Value column are shown with the row's Format string; with
        /// "{0:0.##}", 3.14159 displays as 3.14. A missing or invalid format throws and is caught,
        /// so the raw value is shown.
        /// </summary>
        private void dgData_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {

            double value;

            if (e.ColumnIndex == this.dgData.Columns["Value"].Index && e.RowIndex != this.dgData.NewRowIndex)
            {
                if (e.Value != null)
                {
                    if (double.TryParse(e.Value.ToString(), out value))
                    {
                        try
                        {
                            string format = this.dgData.Rows[e.RowIndex].Cells["Format"].Value.ToString();
                            e.Value = string.Format(format, value);
                            e.FormattingApplied = true;
                        }
                        catch
                        {
                        }
                    }
                }
            }

        }


        /// <summary>
        /// Focus leaves the grid first, so the current cell ends editing before the grid changes.
        /// Locking also clicks Apply, which records the values as applied.
        /// </summary>
        private void buttonLock_Click(object sender, EventArgs e)
        {
            this.buttonCancel.Focus();
            if (this.vgManager.IsLocked)
            {
                UnLock();
            }
            else
            {
                this.buttonApply.PerformClick();
                this.Lock();
            }
        }

        /// <summary>
        /// Makes the grid read-only and grey, disables button cells, makes checkbox cells read-only
        /// and disables Apply, keeping the lock icon in step with the manager's flag.
        /// </summary>
        private void Lock()
        {
            this.vgManager.IsLocked = true;
            this.dgData.ReadOnly = true;
            this.dgData.ForeColor = Color.Gray;

            this.DisableButtonAndCheckboxCells(false);
            this.applyPerformed = false;
            this.buttonApply.Enabled = false;
            buttonLock.BackgroundImage = Resources.LockIcon24x24;
        }

        /// <summary>
        /// Enables Apply, then calls InitalizeGridLook, which ends by disabling it, so Apply stays
        /// disabled after unlocking. InitalizeGridLook also reapplies the per-row read-only states
        /// that the grid-wide ReadOnly = false does not restore.
        /// </summary>
        private void UnLock()
        {
            this.vgManager.IsLocked = false;
            this.dgData.ReadOnly = false;
            this.applyPerformed = false;
            this.buttonApply.Enabled = true;
            this.dgData.ForeColor = SystemColors.ControlText;
            this.DisableButtonAndCheckboxCells(true);
            InitalizeGridLook();

            buttonLock.BackgroundImage = Resources.UnLockIcon24x30;
        }

        /// <summary>
        /// With enable true, button cells become clickable and checkbox cells editable; with false,
        /// the reverse. Other cell types are left alone.
        /// </summary>
        public void DisableButtonAndCheckboxCells(bool enable)
        {
            foreach (DataGridViewRow row in this.dgData.Rows)
            {
                if (row.Cells["Value"] is DataGridViewDisableButtonCell)
                {
                    var cell = row.Cells["Value"] as DataGridViewDisableButtonCell;
                    cell.Enabled = enable;

                }
                else if (row.Cells["Value"] is DataGridViewDisabledCheckBoxCell)
                {
                    var cell = row.Cells["Value"] as DataGridViewDisabledCheckBoxCell;
                    cell.ReadOnly = !enable;
                }
            }
        }

        /// <summary>
        /// Sets the tooltip on every mouse move, so its text always describes the action the next
        /// click will take.
        /// </summary>
        private void buttonLock_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.vgManager.IsLocked)
            {
                this.toolTip.SetToolTip(sender as Control, "Unlock Placement Parameters");
            }
            else
                this.toolTip.SetToolTip(sender as Control, "Lock Placement Parameters");
        }
    }
}
