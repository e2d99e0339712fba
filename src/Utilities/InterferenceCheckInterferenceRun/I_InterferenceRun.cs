namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.InterferenceCheckInterferenceRun
{
    /// <summary>
    /// One interference check run whose results an element browser shows. The browser only
    /// keeps it; the runs add what they need.
    /// </summary>
    public partial interface I_InterferenceRun
    {
    }
}
