using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    /// <summary>
    /// The strip above the rule-parameter panels that holds the configuration controls; it has
    /// none of its own yet.
    /// </summary>
    public class ControlMulticonfiguration : UserControl
    {
    }
}
