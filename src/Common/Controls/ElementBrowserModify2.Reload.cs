namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    public partial class ElementBrowserModify2
    {
        /// <summary>
        /// Reads the column list of the current configuration again and rebuilds the table with it,
        /// keeping the tree path, sort and filters.
        /// </summary>
        public void ReloadSelectedParameterAndRefreshBidBrowser()
        {
            RefreshSelectedParameters(_specifiedParametersFileName);
            RefreshDataHEAVY(false);
        }
    }
}
