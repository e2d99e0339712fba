/*
 * Compact counterpart of IElementBrowserDataProceeder. It initializes an ElementBrowserCompact
 * from the same form, command data, documents and element sets.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Interfaces
    {
    /// <summary>
    ///  Интерфейс, който предоставя лек достъп за приложенията 
    ///  на правила за ElementBrowserUCD.
    /// </summary>
    public interface IElementBrowserDataProceederCompact
        {
        /// <summary>
        /// elementBrowser is passed by reference, so the implementer may assign a new instance, and
        /// the bool result reports the outcome.
        /// </summary>
        bool InitElementBrowserData(
                Form form,
                ExternalCommandData commandData,
                List<Document> allDocuments,
                List<ElementInfoCS> elements,
                HashSet<ElementInfoCS> selectedElements,
                ref ElementBrowserCompact elementBrowser
                );
        }
    }
