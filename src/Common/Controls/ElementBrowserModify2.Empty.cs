using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ModifyValues;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.View;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.AcGuiHelperExtensions;
using WinForms = System.Windows.Forms;
using PelreLia.Revit.BIDShell.Common;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations;

using PelreLia.Revit.BIDShell.Common.EventArg;



namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    public partial class ElementBrowserModify2 : UserControl
    {
    }
}
