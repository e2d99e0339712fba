/*
 * Selects, for each space, the sprinkler-system elements that an interference check should
 * consider. A first pass collects the system classification strings of the sprinkler family
 * instances in each space. A second pass gathers the sprinklers, pipes, pipe fittings and pipe
 * accessories in each space. It keeps a pipe-category element only when that element's
 * classification is one of the space's sprinkler classifications. Kept elements are appended to
 * the caller's selectedElements and mapped from element id to space key in elementSpaceDictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.MEP.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.InterferenceCheckUtilitiesSelectionMethods
{
    public class SprinklerSystemInterferenceElementFillManager : I_InterferenceElementFillManager
    {
        

        #region Constructors

        public SprinklerSystemInterferenceElementFillManager() { }

        #endregion

        #region Public methods

        /// <summary>
        /// Spaces are taken from the keys of spatialCategoryElements, and the inner dictionaries
        /// are never read. Each key must exist in spatialElementsDictionary; a missing key throws
        /// outside the per-element try. When doc is null, the method only creates
        /// elementSpaceDictionary.
        /// </summary>
        public void FillSpatialElementCategoriesList(Dictionary<int, Dictionary<int, List<Element>>> spatialCategoryElements, Dictionary<int, SpatialElement> spatialElementsDictionary, ref List<Element> selectedElements, ref Dictionary<int, int> elementSpaceDictionary, Document doc = null)
        {
            if (elementSpaceDictionary == null)
            {
                elementSpaceDictionary = new Dictionary<int, int>();
            }
            if (doc != null)
            {
                Dictionary<int, HashSet<string>> sprinklerSystemClasificationDictionary = new Dictionary<int, HashSet<string>>();
                
                List<int> categoryIdSprinkler = new List<int> { Convert.ToInt32(BuiltInCategory.OST_Sprinklers) };

                // Classifications must be gathered before the loop below, because the loop reads
                // them to filter pipe elements.
                GetSpaceSprinklerSystemClassifications(spatialCategoryElements, spatialElementsDictionary, sprinklerSystemClasificationDictionary, categoryIdSprinkler);
                
                List<int> categoriesId = new List<int>  { Convert.ToInt32(BuiltInCategory.OST_Sprinklers),
                                                         Convert.ToInt32(BuiltInCategory.OST_PipeCurves),
                                                         Convert.ToInt32(BuiltInCategory.OST_PipeFitting), 
                                                         Convert.ToInt32(BuiltInCategory.OST_PipeAccessory) };
                foreach (KeyValuePair<int, Dictionary<int, List<Element>>> item in spatialCategoryElements)
                {
                    List<Element> itemElements = SpatialElementUtilities.GetAllElementsInSpatialElements(spatialElementsDictionary[item.Key], categoriesId, false);
                    if ((itemElements != null) && (itemElements.Count > 0))
                    {
                        foreach (var element in itemElements)
                        {
                            try
                            {
                                // Elements outside the three pipe categories, such as sprinklers,
                                // are kept without a classification check. An element with no
                                // category throws at Category.Id and is skipped by the empty
                                // catch.
                                bool isToAdd = true;
                                if ((element.Category.Id.IntegerValue == Convert.ToInt32(BuiltInCategory.OST_PipeFitting)) ||
                                    (element.Category.Id.IntegerValue == Convert.ToInt32(BuiltInCategory.OST_PipeAccessory)) ||
                                    (element.Category.Id.IntegerValue == Convert.ToInt32(BuiltInCategory.OST_PipeCurves)))
                                {
                                    Parameter paramSK = element.get_Parameter(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);
                                    if (paramSK != null)
                                    {
                                        if (sprinklerSystemClasificationDictionary.ContainsKey(item.Key))
                                        {
                                            string SK = paramSK.AsString();
                                            // Empty classifications and classifications not in the
                                            // space's set are rejected. For example, if the
                                            // sprinklers in space 5 are classified A, a pipe in
                                            // space 5 classified A is kept, and one classified B
                                            // or left blank is dropped.
                                            if ((string.IsNullOrEmpty(SK)) || ((!string.IsNullOrEmpty(SK)) && (!sprinklerSystemClasificationDictionary[item.Key].Contains(SK))))
                                            {
                                                isToAdd = false;
                                            }
                                        }
                                        else
                                        {
                                            // A missing key means the space had no sprinkler
                                            // elements, so none of its pipes, fittings or
                                            // accessories are kept.
                                            isToAdd = false;
                                        }

                                    }
                                    else
                                    {
                                        // A pipe-category element with no classification parameter
                                        // is dropped.
                                        isToAdd = false;
                                    }
                                }
                                if (isToAdd)
                                {
                                    // Add throws on a duplicate element id, for example an element
                                    // found in two spaces, so the element is appended only once.
                                    elementSpaceDictionary.Add(element.Id.IntegerValue, item.Key);
                                    selectedElements.Add(element);
                                }
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Adds a key for every space that holds at least one sprinkler element, even when none of
        /// them yields a classification. Such an empty set rejects all of that space's pipe
        /// elements, just as a missing key does. Only FamilyInstance elements are read, and empty
        /// classifications are not stored.
        /// </summary>
        private static void GetSpaceSprinklerSystemClassifications(Dictionary<int, Dictionary<int, List<Element>>> spatialCategoryElements, 
            Dictionary<int, SpatialElement> spatialElementsDictionary, 
            Dictionary<int, HashSet<string>> sprinklerSystemClasificationDictionary, 
            List<int> categoryIdSprinkler)
        {
            foreach (KeyValuePair<int, Dictionary<int, List<Element>>> item in spatialCategoryElements)
            {
                List<Element> listSprinklerElements = SpatialElementUtilities.GetAllElementsInSpatialElements(spatialElementsDictionary[item.Key], categoryIdSprinkler, false);
                if ((listSprinklerElements != null) && (listSprinklerElements.Count > 0))
                {
                    if (!sprinklerSystemClasificationDictionary.ContainsKey(item.Key))
                    {
                        sprinklerSystemClasificationDictionary.Add(item.Key, new HashSet<string>());
                    }
                    foreach (var el in listSprinklerElements)
                    {
                        if ((el != null) && (el is FamilyInstance))
                        {
                            Parameter paramSK = el.get_Parameter(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);
                            if (paramSK != null)
                            {
                                string SK = paramSK.AsString();
                                if ((!string.IsNullOrEmpty(SK)) && (!sprinklerSystemClasificationDictionary[item.Key].Contains(SK)))
                                {
                                    sprinklerSystemClasificationDictionary[item.Key].Add(SK);
                                }
                            }
                        }
                    }
                }
            }
        }
        
        #endregion

    }
}
