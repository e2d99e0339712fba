using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
    public class MessageBoxUtilities
    {
        /// <summary>
        /// Shows a message under the add-in's component name.
        /// </summary>
        public static DialogResult ShowMessage(string message, MessageBoxIcon icon)
        {
            return MessageBox.Show(message, Common.ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, icon);
        }

        /// <summary>
        /// The same message box; the virtual-grid and hidden-group code calls it under this name.
        /// </summary>
        public static DialogResult ShowMessage1(string message, MessageBoxIcon icon)
        {
            return ShowMessage(message, icon);
        }
    }
}
