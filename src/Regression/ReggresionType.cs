/*
 * Declares an empty public class whose only member is a parameterless constructor that does
 * nothing; it holds no state.
 */
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using Autodesk.Revit.DB.Architecture;
using System.Drawing.Printing;
using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Regression
{
    public class ReggresionType
    {
        public ReggresionType()
        { 
        }
    }
}
