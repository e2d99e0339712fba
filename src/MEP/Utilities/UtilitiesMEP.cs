/*
 * Declares UtilitiesMEP, a public class with no fields, properties or methods.
 */
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using Autodesk.Revit.DB.Analysis;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.MEP.Utilities
{
    public class UtilitiesMEP
    {
    }
}
