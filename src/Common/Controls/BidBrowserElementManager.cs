using Autodesk.Revit.UI;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    /// <summary>
    /// Ties a BidBrowser to the model: the browser, the column that holds the elements, the command
    /// data and the panel for the manager's controls. Derived managers build their menus and set
    /// _isLoaded once they have.
    /// </summary>
    public class BidBrowserElementManager
    {
        protected readonly BidBrowser _bidBrowser;
        protected readonly string _elementObjectColumnName;
        protected readonly ExternalCommandData _commandData;
        protected readonly Panel _panel;
        protected bool _isLoaded;

        public BidBrowserElementManager(BidBrowser formBidBrowser, string elementObjectColumnName, ExternalCommandData commandData, Panel panel)
        {
            _bidBrowser = formBidBrowser;
            _elementObjectColumnName = elementObjectColumnName;
            _commandData = commandData;
            _panel = panel;
        }
    }
}
