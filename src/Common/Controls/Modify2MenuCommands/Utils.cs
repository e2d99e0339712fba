using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands
{
    /// <summary>
    /// Helpers of the browser's grid commands.
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// The element of a browser row (its AGAElementHid cell holds the element or its
        /// ElementInfoCS), when it belongs to the given document; else null.
        /// </summary>
        public static Element GetElementFromDataGridRow(DataGridView dataGridView, DataGridViewRow row, Document document)
        {
            if (row == null || !dataGridView.Columns.Contains("AGAElementHid"))
            {
                return null;
            }
            object value = row.Cells["AGAElementHid"].Value;
            Element element = value is ElementInfoCS ? ((ElementInfoCS)value).Element : value as Element;
            return element != null && element.Document == document ? element : null;
        }
    }
}
