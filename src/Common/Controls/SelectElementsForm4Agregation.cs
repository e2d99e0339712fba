/*
 * Extends the element-selection form for aggregation: the grid of selected parameters gains a
 * Boolean "Total" column, and a user can tick it only for parameters whose column in the stored
 * all-elements table has type Double. "res_Quantity" is ticked when it is loaded or added, and its
 * Total cell never opens for editing. The constructor stores the all-elements table before
 * InitSelectElementsForm adds the column, sets read-only flags from that table's column types, and
 * restores ticks from each ParameterInfo's KeyValueList. The cell edit handlers gate Total edits
 * and write them back to that list. Move up and down reorder the selection by copying DataRows,
 * and add and remove transfer rows between the available and selected tables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
  public class SelectElementsForm4Agregation : SelectElementsForm
  {

    #region Class data
    /// <summary>
    /// Lookup table for column types: each selected parameter's Name is used as a column name here,
    /// and that column's DataType decides whether Total may be ticked.
    /// </summary>
    private DataTable _allElements = null;
    #endregion

    #region Ctors

    /// <summary>
    /// allElements is expected to hold a column for every selected parameter name. Its reference is
    /// stored as is.
    /// </summary>
    public SelectElementsForm4Agregation(Dictionary<string, ParameterInfo> allParameters, Dictionary<string, ParameterInfo> commonParameters, List<ParameterInfo> selectedParameters, ref DataTable allElements)
      : base(allParameters, commonParameters, selectedParameters)
    {
      Width += 100;
      _allElements = allElements;

      // Must run after _allElements is assigned, because the initializer reads a column type from
      // it for every grid row.
      InitSelectElementsForm(this);
    }
    #endregion

    #region Override methods

    /// <summary>
    /// The grid uses cell selection, so rows come from the selected cells. Moving is refused when
    /// nothing is selected or when any selected row is already at index 0. This keeps a block of
    /// rows moving together.
    /// </summary>
    protected override bool CanMoveUp()
    {
      List<DataGridViewRow> rows = GetSelectedRows();
      if (rows.Count == 0)
        return false;

      foreach (DataGridViewRow row in rows)
      {
        if (row.Index == 0)
          return false;
      }

      return true;
    }

    /// <summary>
    /// Same rule for the bottom: refused if any selected row sits at RowCount - 1.
    /// </summary>
    protected override bool CanMoveDown()
    {
      List<DataGridViewRow> rows = GetSelectedRows();
      if (rows.Count == 0)
        return false;

      foreach (DataGridViewRow row in rows)
      {
        if (row.Index == dgSelected.RowCount - 1)
          return false;
      }

      return true;

    }

    /// <summary>
    /// Each selected row is copied into a fresh DataRow, the original is deleted, and the copy is
    /// inserted one index lower.
    /// </summary>
    protected override void btMoveDown_Click(object sender, EventArgs e)
    {
      if (!CanMoveDown())
        return;
      List<DataGridViewRow> rows = GetSelectedRows();

      // Smallest selected index, used at the end to scroll the grid.
      int firstSelectedRowIndex = rows[0].Index;
      for (int i = 0; i < rows.Count; i++)
      {
        if (firstSelectedRowIndex > rows[i].Index)
          firstSelectedRowIndex = rows[i].Index;
      }

      List<Int32> movedIndexes = new List<int>();
      foreach (DataGridViewRow row in rows)
        movedIndexes.Add(row.Index);

      // Highest index first. With rows 3 and 4 selected, row 4 moves to 5 before row 3 moves to 4,
      // so the block ends as 4 and 5 without one move displacing the other.
      movedIndexes = movedIndexes.OrderByDescending(x => x).ToList();



      foreach (int movedIndex in movedIndexes)
      {
        DataRow row = selected.Rows[movedIndex];
        DataRow newRow = selected.NewRow();

        foreach (DataColumn col in row.Table.Columns)
        {
          newRow[col.ColumnName] = row[col.ColumnName];
        }
        row.Delete();
        selected.Rows.InsertAt(newRow, movedIndex + 1);
      }

      // Reselects the Description cell at each new index, so the selection follows the moved rows
      // and a repeated click keeps moving the same block.
      dgSelected.ClearSelection();
      foreach (int movedIndex in movedIndexes)
      {
        dgSelected.Rows[movedIndex + 1].Cells["Description"].Selected = true;
      }

      dgSelected.FirstDisplayedScrollingRowIndex = firstSelectedRowIndex + 1;
    }

    /// <summary>
    /// Mirror of the move down, using InsertAt at index - 1.
    /// </summary>
    protected override void btMoveUp_Click(object sender, EventArgs e)
    {
      if (!CanMoveUp())
        return;

      List<DataGridViewRow> rows = GetSelectedRows();

      int firstSelectedRowIndex = rows[0].Index;
      for (int i = 0; i < rows.Count; i++)
      {
        if (firstSelectedRowIndex > rows[i].Index)
          firstSelectedRowIndex = rows[i].Index;
      }

      List<Int32> movedIndexes = new List<int>();
      foreach (DataGridViewRow row in rows)
        movedIndexes.Add(row.Index);

      // Ascending order: with rows 3 and 4 selected, row 3 moves to 2 first, then row 4 moves into
      // 3.
      movedIndexes.Sort();


      foreach (int movedIndex in movedIndexes)
      {
        DataRow row = selected.Rows[movedIndex];
        DataRow newRow = selected.NewRow();

        foreach (DataColumn col in row.Table.Columns)
        {
          newRow[col.ColumnName] = row[col.ColumnName];
        }
        row.Delete();
        selected.Rows.InsertAt(newRow, movedIndex - 1);
      }

      dgSelected.ClearSelection();
      foreach (int movedIndex in movedIndexes)
      {
        dgSelected.Rows[movedIndex - 1].Cells["Description"].Selected = true;
      }

      dgSelected.FirstDisplayedScrollingRowIndex = firstSelectedRowIndex - 1;
    }
    #endregion

    /// <summary>
    /// The HashSet collapses several selected cells of one row into a single entry. The list
    /// follows set order, not row order, so callers find the minimum index and sort the indexes
    /// themselves.
    /// </summary>
    private List<DataGridViewRow> GetSelectedRows()
    {
      HashSet<DataGridViewRow> _selectedRows = new HashSet<DataGridViewRow>();
      foreach (DataGridViewCell cell in dgSelected.SelectedCells)
        _selectedRows.Add(cell.OwningRow);

      return _selectedRows.ToList();

    }

    /// <summary>
    /// Only Total cells open for editing, and only when the row carries a ParameterInfo whose name
    /// is not "res_Quantity" and whose _allElements column is Double. Any other Boolean column may
    /// be edited, and every other cell is cancelled.
    /// </summary>
    protected override void dgSelected_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
    {
      if (dgSelected.Columns[e.ColumnIndex].Name == "Total")
      {
        ParameterInfo pi = dgSelected.Rows[e.RowIndex].Cells["ParameterInfo"].Value as ParameterInfo;
        if (pi != null)
        {
          if (pi.Name == "res_Quantity")
          {
            e.Cancel = true;
          }
          else
          {
            if (_allElements.Columns[pi.Name].DataType == typeof(Double))
              e.Cancel = false;
            else
              e.Cancel = true;
          }
        }
        else
          e.Cancel = true;

      }
      else if (dgSelected.Columns[e.ColumnIndex].ValueType == typeof(Boolean))
        e.Cancel = false;
      else
        e.Cancel = true;
    }

    /// <summary>
    /// After a Total edit, the cell value is stored as text under key "Total" in the row's
    /// ParameterInfo KeyValueList. Edits to other columns are ignored, and an exception, for
    /// example from a null cell value, is discarded.
    /// </summary>
    protected override void dgSelected_CellEndEdit(object sender, DataGridViewCellEventArgs e)
    {
      try
      {
        DataGridViewRow row = dgSelected.Rows[e.RowIndex];
        ParameterInfo pi = row.Cells["ParameterInfo"].Value as ParameterInfo;
        if (pi != null)
        {
          List<KeyValue> kvlist = pi.KeyValueList;

          switch (dgSelected.Columns[e.ColumnIndex].Name)
          {
            case "Total":
              KeyValue.AddItem(ref kvlist, "Total", row.Cells[e.ColumnIndex].Value.ToString());
              break;
            default:
              break;

          }

        }

      }
      catch (Exception ex)
      { }
    }


    /// <summary>
    /// Works on the grid of the form passed in. Nothing happens unless that grid's DataSource is a
    /// DataTable.
    /// </summary>
    protected void InitSelectElementsForm(SelectElementsForm f)
    {
      DataTable selected = f.dgSelected.DataSource as DataTable;

      if (selected != null)
      {
        selected.Columns.Add("Total", typeof(Boolean));
        // Mono's grid does not take up a column added to its bound table: it gets one bound to it.
        if (f.dgSelected.Columns["Total"] == null)
          f.dgSelected.Columns.Add(new DataGridViewCheckBoxColumn { Name = "Total", DataPropertyName = "Total" });

        // Cell selection lets a single checkbox be clicked. The grid is made editable, but every
        // column is then locked except Total.
        f.dgSelected.SelectionMode = DataGridViewSelectionMode.CellSelect;
        f.dgSelected.ReadOnly = false;
        foreach (DataGridViewColumn col in f.dgSelected.Columns)
        {
          col.ReadOnly = true;
        }

        f.dgSelected.Columns["Total"].ReadOnly = false;
        f.dgSelected.Columns["Total"].HeaderText = Ac.Mui.Localization.GetString("globalCaptionTotal");

        // Order matters for each row: "res_Quantity" is ticked first, then ReadOnly is reset from
        // the column type, then a stored "Total" entry restores the tick. An exception skips the
        // rest of that row only.
        foreach (DataGridViewRow row in f.dgSelected.Rows)
        {
          try
          {
            ParameterInfo pi = row.Cells["ParameterInfo"].Value as ParameterInfo;
            if (pi != null)
            {
              if (pi.Name == "res_Quantity")
              {
                row.Cells["Total"].ReadOnly = true;
                row.Cells["Total"].Value = true;
              }

              // The type is compared by its full name string.
              if (_allElements.Columns[pi.Name].DataType.ToString() == "System.Double")
                row.Cells["Total"].ReadOnly = false;
              else
                row.Cells["Total"].ReadOnly = true;

              if (KeyValue.GetItemValueAsBoolean(pi.KeyValueList, "Total"))
              {
                row.Cells["Total"].Value = true;
              }
            }

          }
          catch (Exception ex)
          { }
        }

        // These two columns stay in the bound table but are hidden from the grid.
        f.dgSelected.Columns["ParameterInfo"].Visible = false;
        f.dgSelected.Columns["Name"].Visible = false;
      }
    }

    /// <summary>
    /// Each selected row goes back to the available table unless the common-parameters checkbox is
    /// on and the row's Name is not a key of commonParameters. The row is deleted from the selected
    /// table either way.
    /// </summary>
    protected override void btRemove_Click(object sender, EventArgs e)
    {
      List<DataGridViewRow> selectedRows = GetSelectedRows();

      foreach (DataGridViewRow row in selectedRows)
      {
        DataRow selectedRow = (row.DataBoundItem as DataRowView).Row;
        if ((!checkBoxCommonParameters.Checked) || (commonParameters.Keys.Contains((string)selectedRow["Name"])))
        {
          DataRow r = available.NewRow();
          InitRowData(ref r, ref selectedRow);
          available.Rows.Add(r);
        }
        selectedRow.Delete();
      }
    }
    /// <summary>
    /// Selected rows are walked from last to first and copied into the selected table, then deleted
    /// from the available table. The selection handler runs at the end to refresh the form.
    /// </summary>
    protected override void btAdd_Click(object sender, EventArgs e)
    {
      for (int i = dgAvailable.SelectedRows.Count - 1; i >= 0; --i)
      {
        DataGridViewRow row = dgAvailable.SelectedRows[i];
        DataRow selectedRow = (row.DataBoundItem as DataRowView).Row;

        DataRow r = selected.NewRow();
        InitRowData(ref r, ref selectedRow);
        selected.Rows.Add(r);

        // For "res_Quantity", the tick is also recorded in its KeyValueList as the text of
        // r["Total"] ("True"), and the list is assigned back to the ParameterInfo.
        if (r["Name"].ToString() == "res_Quantity")
        {
          r["Total"] = true;
          ParameterInfo pi = r["ParameterInfo"] as ParameterInfo;
          if (pi != null)
          {
            List<KeyValue> kvlist = pi.KeyValueList;
            KeyValue.AddItem(ref kvlist, "Total", r["Total"].ToString());
            pi.KeyValueList = kvlist;
          }
        }
        selectedRow.Delete();
      }
      dgSelected_SelectionChanged(sender, e);
    }
  }
}
