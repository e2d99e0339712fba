/*
 * Static entry points that build a TableDataFormatForm from a grid and the Revit command data,
 * optionally with a caption, and show it as a modal dialog.
 */
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.BidInterface
{
    public class BidInterface
    {
        public static void DrawTable(DataGridView dgData, ExternalCommandData commandData)
        {
            DrawDataTable.TableDataFormatForm oFormData = new PelreLia.Revit.BID.ExtentionsSmartBrowser.DrawDataTable.TableDataFormatForm(dgData, commandData);
            // ShowDialog blocks, so the caller resumes only after the user closes the table form.
            oFormData.ShowDialog();
        }

        public static void DrawTable(DataGridView dgData, ExternalCommandData commandData,string caption)
        {
            DrawDataTable.TableDataFormatForm oFormData = new PelreLia.Revit.BID.ExtentionsSmartBrowser.DrawDataTable.TableDataFormatForm(dgData, commandData,caption);
            oFormData.ShowDialog();
        }
    }
}
