/*
 * Holds one static, reassignable string naming the SortMark shared parameter group.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark
{
    public static class SortMarkGlobalParameters
    {
        public static string SortMarkSharedParameterGroup = "SortMark";
    }
}
