namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Interfaces
    {
    /// <summary>
    /// All inheriting forms are expected to implement this interface.
    /// </summary>
    public interface IExitCodes
        {
        /// <summary>
        /// Closes the form so that the caller refreshes its data.
        /// </summary>
        void CloseDataRefresh();
        }
    }
