using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2.Controllers;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Interfaces
    {
    /// <summary>
    /// The main INTERFACE of Sort & Filter Controller II
    /// Базово - идейно това е вариант на IBidBrowserSortFilter с тази разлика че вече имплементиращния клас
    /// обособен и реализиран като отделен контролер е .
    /// </summary>
    public interface IBidBrowserSortFilter2
        {
        /// <summary>
        /// The sort and filter logic sits in this separate controller, reached through this
        /// property.
        /// </summary>
        SortFilterController2 SortFilterController { get; set; }
        }
    }
