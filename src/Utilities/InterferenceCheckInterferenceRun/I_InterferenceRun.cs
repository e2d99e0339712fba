using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.InterferenceCheckInterferenceRun
{
    /// <summary>
    /// One interference check run whose results an element browser shows: the elements of the
    /// element's space that clash with the element's solids, or with a sprinkler's protection
    /// cylinder. Hits are appended to intersectingElements, which is created on the first hit.
    /// </summary>
    public partial interface I_InterferenceRun
    {
        void RunInterferenceCheckForElement(Element element, ref List<Element> intersectingElements,
            Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary);

        void RunInterferenceCheckForSelectedSprinkler(Element element, ref List<Element> intersectingElements, double defaultRadius,
            Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary);
    }
}
