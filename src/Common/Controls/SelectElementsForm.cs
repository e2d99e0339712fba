/*
 * Backs the two grids with two DataTables of identical columns, Name, Description and
 * ParameterInfo. A row moves between them by copying its values into a new row of the other table,
 * deleting the source and accepting changes. Name is the identity: duplicate names are dropped on
 * entry, and the available table never lists a name already chosen. dgSelected_SelectionChanged
 * keeps Remove and Move enabled only when they can act. The constructor and Add call it directly,
 * and selection changes raise it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    /// <summary>
    /// Chooses the parameters shown as columns: the available parameters on the left, the chosen
    /// ones on the right in their column order. With "common parameters" ticked only the parameters
    /// every element has are offered.
    /// </summary>
    public partial class SelectElementsForm : Form
    {
        protected DataTable selected;
        protected DataTable available;
        protected Dictionary<string, ParameterInfo> allParameters;
        protected Dictionary<string, ParameterInfo> commonParameters;

        public SelectElementsForm(Dictionary<string, ParameterInfo> allParameters, Dictionary<string, ParameterInfo> commonParameters,
            List<ParameterInfo> selectedParameters)
        {
            InitializeComponent();
            if (!DesignMode)
            {
                Ac.Mui.Localization.SetControlsText(this);
            }
            // Null dictionaries become empty, so FillAvailable and the ContainsKey check in
            // btRemove_Click need no null checks.
            this.allParameters = allParameters ?? new Dictionary<string, ParameterInfo>();
            this.commonParameters = commonParameters ?? new Dictionary<string, ParameterInfo>();

            selected = CreateTable();
            available = CreateTable();
            HashSet<string> chosen = new HashSet<string>();
            if (selectedParameters != null)
            {
                foreach (ParameterInfo parameter in selectedParameters)
                {
                    // HashSet.Add returns false for a name already seen, so of two entries named
                    // "Width" only the first is kept; null entries are skipped.
                    if (parameter != null && chosen.Add(parameter.Name))
                    {
                        selected.Rows.Add(parameter.Name, GetDescription(parameter), parameter);
                    }
                }
            }
            // Passing the chosen names keeps a parameter from appearing in both grids.
            FillAvailable(chosen);

            BindingContext = new BindingContext();
            dgSelected.DataSource = selected;
            dgAvailable.DataSource = available;
            // Only the available list is sorted; the selected list must keep its row order,
            // because that order is the column order.
            available.DefaultView.Sort = "Description";
            foreach (DataGridView grid in new[] { dgSelected, dgAvailable })
            {
                // Name and ParameterInfo serve only for lookup, leaving Description as the one
                // visible column.
                grid.Columns["Name"].Visible = false;
                grid.Columns["ParameterInfo"].Visible = false;
                grid.Columns["Description"].HeaderText = Ac.Mui.Localization.GetString("globalCaptionParameter");
                grid.Columns["Description"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
            dgSelected_SelectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// The chosen parameters in column order.
        /// </summary>
        public List<ParameterInfo> SelectedParameters
        {
            get
            {
                // Rows marked Deleted or Detached are skipped, because reading fields of a deleted
                // row throws. The order returned is the table order that Move maintains.
                return selected.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Detached)
                    .Select(r => r["ParameterInfo"] as ParameterInfo).Where(p => p != null).ToList();
            }
        }

        private static DataTable CreateTable()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Description", typeof(string));
            table.Columns.Add("ParameterInfo", typeof(ParameterInfo));
            return table;
        }

        private static string GetDescription(ParameterInfo parameter)
        {
            // A parameter with an mlCode shows its localized text; otherwise its raw name is
            // shown.
            return string.IsNullOrEmpty(parameter.mlCode) ? parameter.Name : Ac.Mui.Localization.GetString(parameter.mlCode);
        }

        private void FillAvailable(HashSet<string> chosen)
        {
            available.Rows.Clear();
            // With the box unticked, every known parameter is offered except those already chosen.
            Dictionary<string, ParameterInfo> offered = checkBoxCommonParameters.Checked ? commonParameters : allParameters;
            foreach (ParameterInfo parameter in offered.Values)
            {
                if (!chosen.Contains(parameter.Name))
                {
                    available.Rows.Add(parameter.Name, GetDescription(parameter), parameter);
                }
            }
        }

        protected void InitRowData(ref DataRow target, ref DataRow source)
        {
            target["Name"] = source["Name"];
            target["Description"] = source["Description"];
            target["ParameterInfo"] = source["ParameterInfo"];
        }

        private List<int> SelectedIndexes()
        {
            // The indexes come from the selected cells, one per row and in ascending order: cells
            // in rows 3, 1 and 3 give [1, 3]. They double as table indexes because the selected
            // table is not sorted.
            return dgSelected.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Distinct().OrderBy(i => i).ToList();
        }

        protected virtual bool CanMoveUp()
        {
            List<int> rows = SelectedIndexes();
            // If the top row is in the selection, the whole block cannot move up.
            return rows.Count > 0 && rows[0] > 0;
        }

        protected virtual bool CanMoveDown()
        {
            List<int> rows = SelectedIndexes();
            return rows.Count > 0 && rows[rows.Count - 1] < dgSelected.RowCount - 1;
        }

        protected virtual void btAdd_Click(object sender, EventArgs e)
        {
            // The rows are copied to a list first, because deleting source rows changes the grid's
            // rows during the loop. They are added in their displayed order, which is sorted by
            // Description.
            foreach (DataGridViewRow row in dgAvailable.SelectedRows.Cast<DataGridViewRow>().OrderBy(r => r.Index).ToList())
            {
                DataRow source = (row.DataBoundItem as DataRowView).Row;
                DataRow target = selected.NewRow();
                InitRowData(ref target, ref source);
                selected.Rows.Add(target);
                source.Delete();
            }
            // Commits the deletes so the moved rows leave the available table.
            available.AcceptChanges();
            dgSelected_SelectionChanged(sender, e);
        }

        protected virtual void btRemove_Click(object sender, EventArgs e)
        {
            // Working from the highest index down means a row taken out of the grid never shifts
            // the rows still to be handled.
            foreach (int index in SelectedIndexes().OrderByDescending(i => i))
            {
                DataRow source = (dgSelected.Rows[index].DataBoundItem as DataRowView).Row;
                // While the common filter is on, a non-common parameter is not returned to the
                // available table. Unticking the box later lists it again, since it is no longer
                // chosen.
                if (!checkBoxCommonParameters.Checked || commonParameters.ContainsKey((string)source["Name"]))
                {
                    DataRow target = available.NewRow();
                    InitRowData(ref target, ref source);
                    available.Rows.Add(target);
                }
                source.Delete();
            }
            selected.AcceptChanges();
        }

        protected virtual void btMoveUp_Click(object sender, EventArgs e)
        {
            if (CanMoveUp())
            {
                Move(-1);
            }
        }

        protected virtual void btMoveDown_Click(object sender, EventArgs e)
        {
            if (CanMoveDown())
            {
                Move(1);
            }
        }

        /// <summary>
        /// Each selected row is removed and reinserted one place over as a copy of its values.
        /// Moving down processes the rows from the bottom. With rows X, A, B, C and A and B
        /// selected, ascending order would move A to index 2 and then move A again to 3. Descending
        /// moves B to 3 and then A to 2, giving X, C, A, B.
        /// </summary>
        private void Move(int step)
        {
            List<int> indexes = SelectedIndexes();
            if (step > 0)
            {
                indexes.Reverse();
            }
            foreach (int index in indexes)
            {
                DataRow row = selected.Rows[index];
                object[] values = row.ItemArray;
                selected.Rows.RemoveAt(index);
                DataRow moved = selected.NewRow();
                moved.ItemArray = values;
                selected.Rows.InsertAt(moved, index + step);
            }
            dgSelected.ClearSelection();
            foreach (int index in indexes)
            {
                // Reselects the moved rows at their new positions, through Description because it
                // is the only visible cell.
                dgSelected.Rows[index + step].Cells["Description"].Selected = true;
            }
        }

        /// <summary>
        /// Empty here; derived forms can override it because the designer wires the event to this
        /// method.
        /// </summary>
        protected virtual void dgSelected_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
        }

        protected virtual void dgSelected_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
        }

        protected void dgSelected_SelectionChanged(object sender, EventArgs e)
        {
            // Remove needs any selection at all; the move buttons also check the selection's edge
            // rows.
            btRemove.Enabled = dgSelected.SelectedCells.Count > 0;
            btMoveUp.Enabled = CanMoveUp();
            btMoveDown.Enabled = CanMoveDown();
        }

        private void checkBoxCommonParameters_CheckedChanged(object sender, EventArgs e)
        {
            // Rebuilds only the available list, excluding the names now selected. Parameters
            // already chosen stay selected even when they are not common.
            FillAvailable(new HashSet<string>(SelectedParameters.Select(p => p.Name)));
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
