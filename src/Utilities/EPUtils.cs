/*
 * Converts a list of Revit elements or family instances into their integer element ids, in input
 * order; the two overloads run the same loop and differ only in the list type they accept.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
    public class EPUtils
    {
        public static List<int> GetElementIds(List<Element> selectedElements)
        {
            // An empty input gives an empty list, while a null list makes the foreach throw.
            List<int> result = new List<int>();
            foreach (var element in selectedElements)
            {
                result.Add(element.Id.IntegerValue);
            }
            return result;
        }
        public static List<int> GetElementIds(List<FamilyInstance> selectedElements)
        {
            List<int> result = new List<int>();
            foreach (var element in selectedElements)
            {
                // Duplicate elements in the input give duplicate ids, since nothing is filtered.
                result.Add(element.Id.IntegerValue);
            }
            return result;
        }
    }
}
