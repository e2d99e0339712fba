namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    /// <summary>
    /// The element browser of the compact Modify form: its caller builds the table (see
    /// ElementInfoControler4SelectedParametersCompact.BuildTable) and hands it to Init.
    /// </summary>
    public class ElementBrowserCompact : ElementBrowser
    {
        public ElementBrowserCompact()
        {
        }
    }
}
