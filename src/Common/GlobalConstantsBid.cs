namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    /// <summary>
    /// Names shared by several parts of the add-in.
    /// </summary>
    public class GlobalConstantsBid
    {
        /// <summary>The hidden browser column that holds each row's ElementInfoCS.</summary>
        public static string BidBrowserField_AGAElementHid
        {
            get { return "AGAElementHid"; }
        }

        /// <summary>The library sub-folder with one folder per calculation standard.</summary>
        public static string Global_Normatives
        {
            get { return "Normatives"; }
        }
    }
}
