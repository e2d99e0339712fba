/*
 * Declares two data holders. PipeFixtureInformation pairs an integer SK with a list of integer
 * fixture ids, and BalancingGlobalParameters holds static, reassignable parameter-name strings.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.MEP.SystemElementsWalker
{
    public class PipeFixtureInformation
    {
        public int SK;
        public List<int> FixturIdList;
        /// <summary>
        /// SK starts at 0 and the id list starts empty, so callers can add ids without a null
        /// check.
        /// </summary>
        public PipeFixtureInformation()
        {
            this.SK = 0;
            this.FixturIdList = new List<int>();
        }
    }

    public class BalancingGlobalParameters
    {

        public BalancingGlobalParameters()
        {

        }
        public static string PressureDropB_ParameterName = "Pressure Drop B";
        public static string Balanced_ParameterName = "Balanced";
        public static string CenterRadius_ParameterName = "Center Radius";
        public static string NominalDiameter_ParameterName = "Nominal Diameter";
        public static string PressureDrop_ParameterName = "Pressure Drop";
    }
}
