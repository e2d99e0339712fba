using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.InterferenceCheckUtilitiesSelectionMethods
{
    /// <summary>
    /// Gathers, per spatial element, the elements an interference check looks at, and maps each
    /// gathered element's id to its spatial element's id.
    /// </summary>
    public interface I_InterferenceElementFillManager
    {
        void FillSpatialElementCategoriesList(Dictionary<int, Dictionary<int, List<Element>>> spatialCategoryElements,
            Dictionary<int, SpatialElement> spatialElementsDictionary, ref List<Element> selectedElements,
            ref Dictionary<int, int> elementSpaceDictionary, Document doc = null);
    }
}
