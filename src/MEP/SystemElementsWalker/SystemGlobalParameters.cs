/*
 * Shared names used while walking MEP systems: the label for the balancing tree root, the supply
 * and return direction labels, names of Revit parameters looked up on elements, and the file name
 * for saved radiator parameter selections. The fields are public, static and not readonly, so any
 * code can reassign them and every reader then sees the new value.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.MEP.SystemElementsWalker
{
    public class SystemGlobalParameters
    {
        public static string treeParentNodeName = "Balancing";
        public static string supplyDirection = "Supply";
        public static string returnDirection = "Return";
        public static string AGAElementHid_ParameterName = "AGAElementHid";
        public static string AGAElementHIDParameters_ParameterName = "AGAElementHIDParameters";
        public static string Mark_ParameterName = "Mark";
        /// <summary>
        /// A bare file name with no directory.
        /// </summary>
        public static string SelectedParametersRadiatorsDataFile = "SelectedParametersRadiators.xml";
        public static string Balanced_ParameterName = "Balanced";
        public static string PressureDropB_ParameterName = "Pressure Drop B";
        public static string PressureDropR_ParameterName = "Pressure Drop R";
        public static string PressureDropV_ParameterName = "Pressure Drop V";
        public static string PressureDrop_ParameterName = "Pressure Drop";
        public static string CenterRadius_ParameterName = "Center Radius";
        public static string NominalDiameter_ParameterName = "Nominal Diameter";
    }
}
