/*
 * Selects the hidden-group family instances that share a spatial element (room, space or area)
 * with a chosen instance. SelectElementsWithSameHiddenGroup takes the instance from the selection
 * or a prompt, and GetSpatialElementsInElements finds its spatial element.
 * GetAllHiddenGroupInSpatialElements then collects same-category instances whose own spatial
 * element is that one, optionally limited to the chosen instance's group ids. The result becomes
 * the UI selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.HiddenGroup
{
    public class HidenGroupSelection
    {
        /// <summary>
        /// Returns Succeeded without changing anything when no element is chosen. Returns Cancelled
        /// after a warning when the element lies in no spatial element. With sellectAllGroups
        /// false, only instances in the chosen one's groups are selected; true drops that
        /// restriction.
        /// </summary>
        public static Result SelectElementsWithSameHiddenGroup(UIDocument uiDocument, bool sellectAllGroups = false)
        {

            FamilyInstance hiddenGroupElement = HiddenGroupUtilities.GetHiddenGroupElementFromSelectionOrPrompt(uiDocument.Document, new HiddenGroupElementSelectionFilter());
            if (hiddenGroupElement != null)
            {
                var families = new List<FamilyInstance>();
                families.Add(hiddenGroupElement);

                List<SpatialElement> currentSpatialElements = GetSpatialElementsInElements(uiDocument.Document, families);

                // Cleared before the check below, so the Cancelled path leaves nothing selected.
                uiDocument.Selection.Elements.Clear();

                if (currentSpatialElements.Count > 0)
                {

                    List<string> hostUniqueIds = null;
                    if (!sellectAllGroups)
                    {
                        // Stays null when sellectAllGroups is true, and a null list turns off
                        // group filtering in GetAllHiddenGroupInSpatialElements.
                        hostUniqueIds = VirtualGridSubcomponent.GetUniqueGroupsFromElements(families);
                    }
                    List<SpatialElement> foundSpatialElements = currentSpatialElements;
                    List<string> groupSearchFilter = hostUniqueIds;
                    List<FamilyInstance> agaElements;
                    var categoryIds = new List<int>();
                    // Restricts the search to the chosen instance's own category.
                    categoryIds.Add(hiddenGroupElement.Category.Id.IntegerValue);

                    agaElements = GetAllHiddenGroupInSpatialElements(foundSpatialElements, groupSearchFilter, categoryIds);
                    Utilities.Utilities.SelectElements(uiDocument, agaElements);
                }
                else
                {
                    MessageBoxUtilities.ShowMessage1(Ac.Mui.Localization.GetString("messageNoSpaceOrRoomFound"), System.Windows.Forms.MessageBoxIcon.Warning);

                    return Result.Cancelled;
                }
            }
            return Result.Succeeded;
        }
		
		
		
		
		
        /// <summary>
        /// For each spatial element, its bounding box gives a coarse set of candidates. A candidate
        /// is kept only if its own spatial element has the same UniqueId, so instances in
        /// neighbouring rooms whose boxes overlap are dropped. A null uniqueGroupIds means no group
        /// check, and a given filter must also accept the element. Spatial elements without a
        /// bounding box are skipped.
        /// </summary>
        public static List<FamilyInstance> GetAllHiddenGroupInSpatialElements(List<SpatialElement> foundSpatialElements, List<string> uniqueGroupIds, ICollection<int> categoryIds, ISelectionFilter filter = null)
        {
            var sameProject = false;
            var catFilter = ElementFilterUtilities.GetCategoryFilter(categoryIds);

            // GetCategoryFilter's result is passed as a list of filters, so OR-ing them lets an
            // instance of any listed category pass.
            var catFilter2 = new LogicalOrFilter(catFilter);

            IList<FamilyInstance> agaElements = new List<FamilyInstance>();

            foreach (SpatialElement foundElement in foundSpatialElements)
            {
                string foundcUid = foundElement.UniqueId;

                // A null view asks for the model bounding box.
                BoundingBoxXYZ foundElementBoundingBox = foundElement.get_BoundingBox(null);
                if (foundElementBoundingBox == null)
                {
                    continue;
                }
                Outline outline = new Outline(foundElementBoundingBox.Min, foundElementBoundingBox.Max);

                if (outline != null)
                {
                    BoundingBoxIntersectsFilter bbox_filter = new BoundingBoxIntersectsFilter(outline);
                    // The 0.1 tolerance is a length in Revit's internal units, which are feet.
                    bbox_filter.Tolerance = 0.1;

                    var fCollector = new FilteredElementCollector(foundElement.Document);

                    fCollector.WherePasses(bbox_filter);
                    if (fCollector != null)
                    {
                        // Narrows the collector further to placed family instances (no types) of
                        // the requested categories.
                        fCollector.OfClass(typeof(FamilyInstance)).WhereElementIsNotElementType().WherePasses(catFilter2);

                        foreach (var item in fCollector)
                        {
                            var item1 = item as FamilyInstance;
                            if (item1 != null &&
                                item != null &&
                                item1.Category != null)
                            {
                                SpatialElement se = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.MyElement.GetSpatialElement(item1, sameProject);
                                if (se != null)
                                {
                                    string currentuUid = se.UniqueId;

                                    // Example: room A's box overlaps the corridor's, so corridor
                                    // instances are collected too. Those instances resolve to the
                                    // corridor, their UniqueId differs, and they are skipped.
                                    if (currentuUid == foundcUid)
                                    {
                                        if (uniqueGroupIds == null)
                                        {
                                            if (filter != null)
                                            {
                                                if (filter.AllowElement(item))
                                                {
                                                    agaElements.Add(item1);
                                                }
                                            }
                                            else
                                            {
                                                agaElements.Add(item1);
                                            }
                                        }
                                        else
                                        {

                                            // The instance's group id must appear in
                                            // uniqueGroupIds for the instance to be kept.
                                            string groupId =
                                             Grouping.RvtGroup.GetGroupID(item1);

                                            if (uniqueGroupIds != null &&
                                                uniqueGroupIds.Contains(groupId))
                                            {
                                                if (filter != null)
                                                {
                                                    if (filter.AllowElement(item))
                                                    {
                                                        agaElements.Add(item1);
                                                    }
                                                }
                                                else
                                                {
                                                    agaElements.Add(item1);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Copied into a new List<FamilyInstance> to match the return type.
            return agaElements.ToList();
        }






        /// <summary>
        /// Maps each instance to its spatial element, drops instances with none, and removes
        /// duplicates by UniqueId before looking each one up again in doc. Example: two instances
        /// in room A and one in room B give a list of two, A then B, in first-seen order. Entries
        /// whose lookup does not return a SpatialElement are left out.
        /// </summary>
        public static List<SpatialElement> GetSpatialElementsInElements(Document doc, List<FamilyInstance> elements)
        {
            bool sameProject = false;
            var unique = elements
             .Select(item => new { item, roomEl = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.MyElement.GetSpatialElement(item, sameProject) })
             .Where(a => a.roomEl != null)
             .Select(a => new { a, uid = a.roomEl.UniqueId })
             .Select(a => a.uid).Distinct();

            var mySpatialElements = new List<SpatialElement>();
            foreach (string s in unique)
            {           
                var spatialElement =  PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ElementInfoCS.GetElement(doc, s) as SpatialElement;
                if (spatialElement != null)
                {
                    mySpatialElements.Add(spatialElement);
                }
            }
            return mySpatialElements;
        }

    }
}
