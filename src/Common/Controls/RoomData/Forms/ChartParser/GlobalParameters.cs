namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.RoomData.Forms.ChartParser
{
    /// <summary>
    /// Names of the family parameters the chart parser reads and writes in a duct terminal family.
    /// </summary>
    public class GlobalParameters
    {
        public const string chartInformationFamilyDocParametrName = "Chart Information";
        public const string chartInformationFileName = "Chart File";
        public const string AParameterName = "A";
        public const string BParameterName = "B";
        // ChartFamily's B formula names "Length Help" in its text.
        public const string LengthHelpParameterName = "Length Help";
        public const string BFormulaParameterName = "B Formula";
        public const string AirFlowParameterName = "Air Flow";
        public const string FlowHelpParameterName = "Flow Help";
        public const string PressureHelpParameterName = "Pressure Help";
        public const string AirPreassureDrop = "Pressure Drop";
        public const string ductWidthParameterName = "Duct Width";
    }
}
