using System.Collections.Generic;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid;
 
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements
    {
    /// <summary>
    /// Интерфейс, който да подпомогне имплементацията на прокси класове
    /// </summary>
    public interface IVirtualGridBindingController
        {
        /// <summary>
        /// Checks the grid's bindings and returns the inserted elements that the check reports.
        /// </summary>
        List<InsertedElement> CheckBinding(IVirtualGridManager vgManger);
        }
    }
