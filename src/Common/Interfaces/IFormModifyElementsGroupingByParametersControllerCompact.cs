/*
 * Contract for a controller that sets itself up from an ElementBrowserCompact passed by reference,
 * which it may replace.
 */
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Interfaces
    {
    public interface IFormModifyElementsGroupingByParametersControllerCompact
        {
        void InitController(ref ElementBrowserCompact elementBrowser);
        }
    }
