/*
 * Contract for a controller initialized from an ElementBrowserModify2 passed by reference, which
 * it may replace.
 */
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Interfaces
    {
    public interface IModifyElementsController2
        {
        void InitController(ref ElementBrowserModify2 elementBrowser);
        }
    }
