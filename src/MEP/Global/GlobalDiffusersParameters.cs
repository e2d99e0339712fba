/*
 * Holds one static, reassignable string used as a configuration name.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.MEP.Global
{
    public static class GlobalDiffusersParameters
    {
        public static string chartReaderConfiguration = "T4R_ChartReaderConfiguration";
    }
}
