/*
 * Captures a DataGridView's sort expression, first visible row and column, and selected cell
 * coordinates so that they can be reapplied later, for example after the grid's data is reloaded.
 * Positions are stored as row and column indexes, not as row identities, so after the data changes
 * they point at whatever now sits at those positions. Each restore step has its own empty catch,
 * so a step that fails does not stop the later ones.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser
{
	public class DataGridViewState
	{
		private string _sortState;
		private int columnIndex;
		private int rowIndex;
		private List<Tuple<int, int>> selectedCells;

		public DataGridViewState(DataGridView dgv)
		{
			try
			{
				// Only a DataTable data source has its sort captured; any other source leaves
				// _sortState null.
				_sortState = (dgv.DataSource as System.Data.DataTable).DefaultView.Sort;
			}
			catch { }
			columnIndex = dgv.FirstDisplayedScrollingColumnIndex;
			rowIndex = dgv.FirstDisplayedScrollingRowIndex;
			selectedCells = new List<Tuple<int, int>>();
			foreach (DataGridViewCell cell in dgv.SelectedCells)
				selectedCells.Add(new Tuple<int, int>(cell.RowIndex, cell.ColumnIndex));
		}

		/// <summary>
		/// Sort is reapplied first, then selection, then scroll position; an index that is now out
		/// of range ends that step's loop silently.
		/// </summary>
		public void RestoreState(DataGridView dgv)
		{
			try
			{
				if (!String.IsNullOrWhiteSpace(_sortState))
				{
					(dgv.DataSource as System.Data.DataTable).DefaultView.Sort = _sortState;
				}
			}
			catch { }
			try
			{
				dgv.ClearSelection();
				foreach (Tuple<int, int> coordinates in selectedCells)
					dgv.Rows[coordinates.Item1].Cells[coordinates.Item2].Selected = true;
			}
			catch { }
			try
			{
				dgv.FirstDisplayedScrollingColumnIndex = columnIndex;
				dgv.FirstDisplayedScrollingRowIndex = rowIndex;
			}
			catch { }
		}
	}
}
