using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
    /// <summary>
    /// A form that opens the add-in's help when the user presses F1.
    /// </summary>
    public interface F1Help
    {
        void OpenHelp(object sender, HelpEventArgs hlpevent);
    }
}
