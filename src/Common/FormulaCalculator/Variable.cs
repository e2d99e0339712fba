/*
 * Declares an empty Variable class in the formula calculator namespace, with only a parameterless
 * constructor and no fields or behavior.
 */
using System.Windows.Forms;
using Autodesk.Revit.Creation;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.FormulaCalculator
{
    public class Variable
    {
        #region Constructor

        public Variable()
        {
        }

        #endregion
    }
}
