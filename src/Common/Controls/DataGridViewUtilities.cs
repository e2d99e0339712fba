/*
 * Helpers that turn a DataGridView's cell selection into rows, and that test whether the selected
 * cells share one column or one row.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    public class DataGridViewUtilities
    {
        /// <summary>
        /// The rows of the selected cells, each once, in grid order.
        /// </summary>
        public static List<DataGridViewRow> GetSelectedRows(DataGridView grid)
        {
            // SelectedRows covers whole-row selection; Distinct keeps one entry per row when
            // several of its cells are selected, so two cells in row 3 give a single row.
            return grid.SelectedCells.Cast<DataGridViewCell>().Select(c => c.OwningRow)
                .Concat(grid.SelectedRows.Cast<DataGridViewRow>())
                .Distinct().OrderBy(r => r.Index).ToList();
        }

        public static bool IsSelectedCellsOnSameColumn(DataGridViewSelectedCellCollection cells)
        {
            // An empty selection gives false, not true.
            return cells.Count > 0 && cells.Cast<DataGridViewCell>().Select(c => c.ColumnIndex).Distinct().Count() == 1;
        }

        public static bool IsSelectedCellsOnSameRow(DataGridViewSelectedCellCollection cells)
        {
            return cells.Count > 0 && cells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Distinct().Count() == 1;
        }
    }
}
