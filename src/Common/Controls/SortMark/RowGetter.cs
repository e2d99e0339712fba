using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark
{
    /// <summary>
    /// Gives the grid row that stands for a row of the element browser.
    /// </summary>
    public static class RowGetter
    {
        /// <summary>
        /// A row stands for itself.
        /// </summary>
        public static DataGridViewRow SortMarkGetCurrentRow(DataGridViewRow row)
        {
            return row;
        }
    }
}
