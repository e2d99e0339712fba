using System.Linq;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
    public static class FormsUtilities
    {
        /// <summary>
        /// Opens a combo-box cell's list on the first click instead of the second.
        /// </summary>
        public static void DataGridViewComboBox_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView grid = sender as DataGridView;
            if (grid == null || e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }
            if (grid.Rows[e.RowIndex].Cells[e.ColumnIndex] is DataGridViewComboBoxCell && !grid.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly)
            {
                grid.BeginEdit(true);
                ComboBox comboBox = grid.EditingControl as ComboBox;
                if (comboBox != null)
                {
                    comboBox.DroppedDown = true;
                }
            }
        }

        /// <summary>
        /// The nested control of that name, searched at any depth; null when there is none.
        /// </summary>
        public static Control GetControlByName(this Control parent, string name)
        {
            return parent.Controls.Find(name, true).FirstOrDefault();
        }

        /// <summary>
        /// The index of the first separator of the menu, or -1.
        /// </summary>
        public static int GetFirstMenuSeparatorIndex(this ToolStripItemCollection items)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] is ToolStripSeparator)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The index of the last separator of the menu, or -1.
        /// </summary>
        public static int GetLastMenuSeparatorIndex(ToolStripItemCollection items)
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (items[i] is ToolStripSeparator)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
