/*
 * Declares an ElementInfoCS subtype that adds no members of its own.
 */
using Autodesk.Revit.DB;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    public class ElementInfoAnalysis : ElementInfoCS
    {

    }
}
