using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    // Temporary, for Sort Mark's window settings (FormSettings.FormData looks for these two
    // controls) until the element browsers come into the build: delete this file then.
    public partial class ElementBrowser : UserControl
    {
    }

    public partial class BidBrowser : UserControl
    {
    }
}
