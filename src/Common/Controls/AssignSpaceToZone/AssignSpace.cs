/*
 * Declares AssignSpace, an empty public class with no members.
 */
using Autodesk.Revit.DB;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.AssignSpaceToZone
{
    public class AssignSpace
    {
    }
}
