/*
 * Contract that initializes an ElementBrowser from a form, command data, a document list, the
 * elements and the selected elements.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Interfaces
    {
    /// <summary>
    /// The browser is passed by reference so an implementer may replace it, and the bool result
    /// reports the outcome.
    /// </summary>
    public interface IElementBrowserDataProceeder
        {
        /// <summary>
        ///  Интерфейс, който предоставя лек достъп за приложенията 
        ///  на правила за ElementBrowserUCD.
        /// </summary> 
        bool InitElementBrowserData(Form form, ExternalCommandData commandData, List<Document> allDocuments,
                List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, ref ElementBrowser elementBrowser);
        }

    }
