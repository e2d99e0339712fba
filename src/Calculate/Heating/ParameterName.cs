namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Calculate.Heating
{
    /// <summary>
    /// Names of family parameters read by the heating calculation.
    /// </summary>
    public class ParameterName
    {
        /// <summary>
        /// The width of a furniture or equipment type (a radiator's length along the wall).
        /// </summary>
        public const string FurnitureWidth = "Width";
    }
}
