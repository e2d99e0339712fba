using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using ClosedXML.Excel;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Export
{
    /// <summary>
    /// Writes a grid or a table to a new workbook (one sheet, a header row with the column names,
    /// then one row per data row) in the temporary folder and opens it with the program the system
    /// gives .xlsx files.
    /// </summary>
    public class Excel
    {
        /// <summary>
        /// Exports the visible columns of the grid in their display order; the blank new-row line is left out.
        /// Returns the workbook's path.
        /// </summary>
        public static string ExportToExcel(DataGridView dataGridView)
        {
            DataTable dt = new DataTable("Data");
            var columns = new System.Collections.Generic.List<DataGridViewColumn>();
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                if (column.Visible)
                {
                    columns.Add(column);
                }
            }
            columns.Sort((a, b) => a.DisplayIndex.CompareTo(b.DisplayIndex));
            foreach (DataGridViewColumn column in columns)
            {
                dt.Columns.Add(UniqueName(dt, column.HeaderText), typeof(object));
            }
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                if (row.IsNewRow)
                {
                    continue;
                }
                DataRow dr = dt.NewRow();
                for (int i = 0; i < columns.Count; i++)
                {
                    object value = row.Cells[columns[i].Index].Value;
                    dr[i] = value ?? DBNull.Value;
                }
                dt.Rows.Add(dr);
            }
            return ExportToExcel(dt);
        }

        /// <summary>
        /// Exports all columns and rows of the table. Returns the workbook's path.
        /// </summary>
        public static string ExportToExcel(DataTable dataTable)
        {
            string path = Path.Combine(Path.GetTempPath(), "BID_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".xlsx");
            using (XLWorkbook workbook = new XLWorkbook())
            {
                string sheetName = string.IsNullOrEmpty(dataTable.TableName) ? "Data" : dataTable.TableName;
                IXLWorksheet sheet = workbook.Worksheets.Add(sheetName.Length > 31 ? sheetName.Substring(0, 31) : sheetName);
                for (int c = 0; c < dataTable.Columns.Count; c++)
                {
                    sheet.Cell(1, c + 1).Value = dataTable.Columns[c].ColumnName;
                    sheet.Cell(1, c + 1).Style.Font.Bold = true;
                }
                for (int r = 0; r < dataTable.Rows.Count; r++)
                {
                    for (int c = 0; c < dataTable.Columns.Count; c++)
                    {
                        SetCell(sheet.Cell(r + 2, c + 1), dataTable.Rows[r][c]);
                    }
                }
                sheet.Columns().AdjustToContents();
                workbook.SaveAs(path);
            }
            Open(path);
            return path;
        }

        /// <summary>
        /// Numbers stay numbers; everything else is written as its text.
        /// </summary>
        private static void SetCell(IXLCell cell, object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return;
            }
            if (value is double || value is float || value is decimal || value is int || value is long || value is short)
            {
                cell.Value = Convert.ToDouble(value);
            }
            else if (value is bool)
            {
                cell.Value = (bool)value;
            }
            else
            {
                cell.Value = value.ToString();
            }
        }

        private static string UniqueName(DataTable dt, string name)
        {
            string result = string.IsNullOrEmpty(name) ? "Column" : name;
            int n = 1;
            while (dt.Columns.Contains(result))
            {
                result = name + " (" + (++n) + ")";
            }
            return result;
        }

        /// <summary>
        /// Opens the workbook with the system's program for it; no such program is not an error.
        /// </summary>
        private static void Open(string path)
        {
            try
            {
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            }
            catch (Exception)
            {
            }
        }
    }
}
