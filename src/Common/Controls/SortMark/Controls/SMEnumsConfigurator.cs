/*
 * Lists and edits the mark written for each value of the enum parameters. For each parameter in
 * Params that has an entry in Enums, RefreshRows adds one grid row per key of that entry's Marks,
 * showing the parameter, the value's name and its mark. Each row's Tag holds the SMEnum and the
 * key, so an edit in the Mark column is written straight back into that SMEnum's Marks. Setting
 * either Params or Enums rebuilds every row, and no rows show until Enums is set.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Config;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Controls
{
    /// <summary>
    /// Edits the marks written for the values of the enum parameters: one row per parameter and
    /// value, the Mark cell is written back into Enums.
    /// </summary>
    public partial class SMEnumsConfigurator : UserControl
    {
        /// <summary>
        /// Starts empty rather than null, so RefreshRows can loop over it before Params is set; the
        /// setter keeps this by turning null into an empty set.
        /// </summary>
        private SMParameters _params = new SMParameters();
        /// <summary>
        /// Null until Enums is set; while null the grid stays empty.
        /// </summary>
        private SMEnums _enums;

        public SMEnumsConfigurator()
        {
            InitializeComponent();
            Ac.Mui.Localization.SetControlsText(this);
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SMParameters Params
        {
            get { return _params; }
            set { _params = value ?? new SMParameters(); RefreshRows(); }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SMEnums Enums
        {
            get { return _enums; }
            set { _enums = value; RefreshRows(); }
        }

        /// <summary>
        /// In non-compact numbering the marks stay as they are: the grid is read-only.
        /// </summary>
        [DefaultValue(false)]
        public bool NonCompactNumbering
        {
            get { return DataGridViewMarks.ReadOnly; }
            set { DataGridViewMarks.ReadOnly = value; ColumnMark.ReadOnly = value; }
        }

        private void RefreshRows()
        {
            DataGridViewMarks.Rows.Clear();
            // Rows were already cleared above, so a null Enums leaves an empty grid rather than
            // stale rows.
            if (_enums == null)
            {
                return;
            }
            foreach (SMParameter parameter in _params)
            {
                SMEnum smEnum;
                // A parameter with no entry in Enums adds no rows.
                if (!_enums.TryGetValue(parameter.ID(), out smEnum))
                {
                    continue;
                }
                foreach (int key in smEnum.Marks.Keys)
                {
                    string name;
                    // A key with no name still gets a row; its name cell is left null.
                    smEnum.Names.TryGetValue(key, out name);
                    int row = DataGridViewMarks.Rows.Add(parameter.DisplayName, name, smEnum.Marks[key]);
                    // The SMEnum and the key are kept on the row so the value-changed handler can
                    // find which mark to overwrite without looking it up again.
                    DataGridViewMarks.Rows[row].Tag = new object[] { smEnum, key };
                }
            }
        }

        private void DataGridViewMarks_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Skips the header row (index -1) and every column but Mark.
            if (e.RowIndex < 0 || e.ColumnIndex != ColumnMark.Index)
            {
                return;
            }
            object[] tag = DataGridViewMarks.Rows[e.RowIndex].Tag as object[];
            // Only rows carrying this pair are written back; Convert.ToString turns a cleared cell
            // into an empty string, not null.
            if (tag != null)
            {
                ((SMEnum)tag[0]).Marks[(int)tag[1]] = Convert.ToString(DataGridViewMarks.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
            }
        }
    }
}
