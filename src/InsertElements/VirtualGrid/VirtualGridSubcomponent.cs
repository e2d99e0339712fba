/*
 * Gathers family instances for virtual-grid and grouping commands in a Revit document and reads
 * their extensible-storage data. Two methods take the current selection, keep what a selection
 * filter accepts, and prompt the user to pick in the model when nothing fits. Two more search each
 * given spatial element: a bounding-box collector finds candidates, category filters narrow them,
 * and only instances whose own spatial element has the same UniqueId are kept, optionally limited
 * to a list of group IDs. The remaining methods follow a stored group binding to a virtual-grid
 * subcomponent and collect distinct GroupID strings, the same List<string> shape the searches take
 * as uniqueGroupIds.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.Grouping;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Ac.Mui;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Binding;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Schemas;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid
{

    public class VirtualGridSubcomponent
    {
        /// <summary>
        /// Returns every selected element that passes the filter and is a FamilyInstance. Only when
        /// that yields nothing does the user get a prompt, so the result is either the filtered
        /// selection or at most one picked instance. It is empty if the picked element is not a
        /// FamilyInstance.
        /// </summary>
        public static List<FamilyInstance> GetVGSubComponentsFromSelectionOrPrompt(Document doc, ISelectionFilter filter)
        {
            //Select some components in the GUI

            List<Element> selectionVGSubComponents = ElementInfoCS.GetElementsSelected(doc);
            List<FamilyInstance> resultVGSubcomponents = new List<FamilyInstance>();
            FamilyInstance vgs = null;
            if (selectionVGSubComponents != null && selectionVGSubComponents.Count > 0)
            {
                foreach (var item in selectionVGSubComponents)
                {
                    // The filter runs before the cast, so an element the filter accepts but which
                    // is not a FamilyInstance is dropped without notice.
                    if (filter.AllowElement(item))
                    {
                        vgs = item as FamilyInstance;
                        if (vgs != null)
                        {
                            resultVGSubcomponents.Add(vgs);
                        }
                    }
                }
            }
            // For example, if three walls are selected and the filter rejects them all, the list
            // is still empty and the prompt runs.
            if (resultVGSubcomponents.Count == 0)
            {
                Element elem = SelectionUtils.PromptUserToSelectInModel(new UIDocument(doc), ObjectType.Element, filter, Localization.GetString("globalCaptionSelectVirtuallGrid"));
                vgs = elem as FamilyInstance;
                if (vgs != null)
                {
                    resultVGSubcomponents.Add(vgs);
                }
            }

            return resultVGSubcomponents;
        }

        /// <summary>
        /// En funktion som retunerar alla virtualGridSubkomponenter som finns i rummet,
        /// som också tillhör GRoupID listan.
        /// </summary>
        /// <param name="foundSpatialElements">En lista av rum</param>
        /// <param name="uniqueGroupIds">en lista med alla virtual grid ID som man vill välja ut
        /// Om denna är null tas alla komponenter med</param>
        /// <param name="filter">Används för GUI valet i t.ex revitGUI.</param>
        /// <returns></returns>
        ///
        public static List<FamilyInstance> GetAllVGSubcomponentsInSpatialElements(List<SpatialElement> foundSpatialElements, List<string> uniqueGroupIds, ICollection<int> categoryIds, ISelectionFilter filter)
        {
            // Built once and reused for every spatial element; the OR filter lets an instance
            // through when it matches any one of the given categories.
            ElementFilter categoryFilt = new LogicalOrFilter(ElementFilterUtilities.GetCategoryFilter(categoryIds));

            List<FamilyInstance> fis = new List<FamilyInstance>();
            // Each spatial element gets its own collector. An instance is kept only for the
            // spatial element it resolves to, so it appears once unless that spatial element is
            // listed twice.
            foreach (SpatialElement spatialElement in foundSpatialElements)
            {
                string spatialElemId = spatialElement.UniqueId;
                // Spatial elements with no model bounding box are skipped and the loop goes on
                // with the next one.
                BoundingBoxXYZ bb = spatialElement.get_BoundingBox(null);
                if (bb == null)
                {
                    continue;
                }
                Outline ol = new Outline(bb.Min, bb.Max);
                if (ol == null)
                {
                    return null;
                }

                //A filter that finds all elements that crosses the outline.
                BoundingBoxIntersectsFilter boundingBoxFilter = new BoundingBoxIntersectsFilter(ol);
                // The box test uses a tolerance of 0.1 internal units (feet). It only gathers
                // candidates; membership is decided later by the spatial-element match.
                boundingBoxFilter.Tolerance = 0.1;
                FilteredElementCollector collector =
                    new FilteredElementCollector(spatialElement.Document);
                collector.WherePasses(boundingBoxFilter);


                if (collector != null)
                {
                    // These calls narrow the same collector in place, on top of the bounding-box
                    // filter already applied. The result is placed instances of the chosen
                    // categories only.
                    collector.OfClass(typeof(FamilyInstance)).
                            WhereElementIsNotElementType().
                            WherePasses(categoryFilt);
                    foreach (Element item in collector)
                    {
                        FamilyInstance fi = item as FamilyInstance;
                        if (fi != null)
                        {
                            if (item != null && fi.Category != null)
                            {
                                // Box overlap is not containment. For example, a fixture in the
                                // next room whose box overlaps this room's box is dropped here,
                                // because its spatial element has a different UniqueId.
                                SpatialElement spatialFi = MyElement.GetSpatialElement(fi, false);

                                if (spatialFi != null && spatialFi.UniqueId == spatialElemId)
                                {
                                    // A null list means no group restriction, though the selection
                                    // filter still applies. An empty list keeps nothing, because
                                    // Contains is then always false.
                                    if (uniqueGroupIds == null)
                                    {
                                        if (filter.AllowElement(item))
                                        {
                                            fis.Add(fi);
                                        }
                                    }
                                    else
                                    {
                                        // The instance's group ID comes from RvtGroup.GetGroupID
                                        // and must match an entry exactly, as an ordinal string
                                        // comparison, before the selection filter is consulted.
                                        string resultGroup = RvtGroup.GetGroupID(fi);
                                        if (uniqueGroupIds != null && uniqueGroupIds.Contains(resultGroup) && filter.AllowElement(item))
                                        {
                                            fis.Add(fi);
                                        }

                                    }

                                }
                            }
                        }
                    }
                }
            }
            // Can be empty when no spatial element holds a matching instance.
            return fis;
        }

        /// <summary>
        /// En funktion som retunerar alla grupperingselement som finns i rummet,
        /// som också tillhör GRoupID listan.
        /// </summary>
        /// <param name="foundSpatialElements">En lista av rum</param>
        /// <param name="uniqueGroupIds">en lista med alla grupp ID som man vill välja ut
        /// Om denna är null tas alla element med</param>
        /// <returns></returns>
        public static List<FamilyInstance> GetAllGroupingElementsInSpatialElements(List<SpatialElement> foundSpatialElements, List<string> uniqueGroupIds, ICollection<int> categoryIds)
        {
            // Same search as the virtual-grid method above, but with no selection filter, and the
            // group is read with RvtGroup.GetGroup instead of GetGroupID.
            ElementFilter categoryFilt = new LogicalOrFilter(ElementFilterUtilities.GetCategoryFilter(categoryIds));

            List<FamilyInstance> fis = new List<FamilyInstance>();
            foreach (SpatialElement spatialElement in foundSpatialElements)
            {
                string spatialElemId = spatialElement.UniqueId;
                BoundingBoxXYZ bb = spatialElement.get_BoundingBox(null);
                if (bb == null)
                {
                    continue;
                }
                Outline ol = new Outline(bb.Min, bb.Max);

                if (ol == null)
                {
                    return null;
                }
                //A filter that finds all elements that crosses the outline.
                BoundingBoxIntersectsFilter boundingBoxFilter = new BoundingBoxIntersectsFilter(ol);
                boundingBoxFilter.Tolerance = 0.1;
                FilteredElementCollector collector =
                    new FilteredElementCollector(spatialElement.Document);
                collector.WherePasses(boundingBoxFilter);

                if (collector != null)
                {
                    collector.OfClass(typeof(FamilyInstance)).
                            WhereElementIsNotElementType().
                            WherePasses(categoryFilt);

                    foreach (Element item in collector)
                    {
                        FamilyInstance fi = item as FamilyInstance;
                        if (fi != null)
                        {
                            if (item != null && fi.Category != null)
                            {
                                SpatialElement spatialFi = MyElement.GetSpatialElement(fi, false);

                                // Only instances whose own spatial element is the one being
                                // searched are kept, which rules out box-only neighbours.
                                if (spatialFi != null && spatialFi.UniqueId == spatialElemId)
                                {
                                    // A null list keeps every contained instance of the given
                                    // categories; an empty list keeps none.
                                    if (uniqueGroupIds == null)
                                    {
                                        fis.Add(fi);
                                    }
                                    else
                                    {
                                        // The value compared here comes from GetGroup, so
                                        // uniqueGroupIds must hold the values that call returns.
                                        string resultGroup = RvtGroup.GetGroup(fi);
                                        if (uniqueGroupIds != null && uniqueGroupIds.Contains(resultGroup))
                                        {
                                            fis.Add(fi);
                                        }

                                    }

                                }
                            }
                        }
                    }
                }
            }
            return fis;
        }

        /// <summary>
        /// Hämtar det första godkända elementet i markeringen, annars får användaren välja ett virtual grid.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="vgFilter"></param>
        /// <returns></returns>
        public static FamilyInstance GetVirtualGridFromSelectionOrPrompt(Document doc, ISelectionFilter vgFilter)
        {
            //Select some components in the GUI

            List<Element> selectionVGGrid = ElementInfoCS.GetElementsSelected(doc);
            // The first selected element the filter accepts is returned at once after an as-cast.
            // If that element is not a FamilyInstance, the result is null and no prompt follows.
            FamilyInstance retVirtualGrid = null;
            if (selectionVGGrid != null && selectionVGGrid.Count > 0)
            {
                foreach (var item in selectionVGGrid)
                {
                    if (vgFilter.AllowElement(item))
                    {
                        retVirtualGrid = item as FamilyInstance;
                        return retVirtualGrid;

                    }
                }
            }
            if (retVirtualGrid != null)
            {
                return retVirtualGrid;
            }

            // Reached only when no selected element passed the filter, so the user picks one in
            // the model.
            Element elem = SelectionUtils.PromptUserToSelectInModel(new UIDocument(doc), ObjectType.Element, vgFilter, Localization.GetString("globalCaptionSelectVirtuallGrid"));
            if (elem != null)
            {
                retVirtualGrid = elem as FamilyInstance;
            }

            return retVirtualGrid;
        }

        /// <summary>
        /// Finds the selected instance's spatial element and reads its grouping-schema entity. It
        /// deserializes the XML stored in the "TypeName" field into a MepSchemaSubclass, then looks
        /// up the elements of binding.BindsToGroup inside that same spatial element. Any missing
        /// step returns null.
        /// </summary>
        public static FamilyInstance GetVGSubComponentFromElement(Document doc, FamilyInstance selectedFI)
        {
            // The spatial element does two jobs: without one there is nothing to return, and it
            // also limits the group lookup below.
            SpatialElement spaceElement = MyElement.GetSpatialElement(selectedFI, false);
            if (spaceElement != null)
            {
                Schema schema = GroupingSchema.GetSchema();
                if (schema == null)
                {
                    return null;
                }
                Entity groupIDBySelectedElement;

                groupIDBySelectedElement = selectedFI.GetEntity(schema);

                // The entity is invalid when the instance carries no data for this schema; that
                // case returns null.
                if (groupIDBySelectedElement.IsValid())
                {
                    string serilizeString = groupIDBySelectedElement.Get<string>("TypeName");
                    // The as-cast gives null if the deserializer returns anything other than a
                    // MepSchemaSubclass.
                    MepSchemaSubclass deserialize = Serializer.DeserializeXml(serilizeString, typeof(MepSchemaSubclass)) as MepSchemaSubclass;
                    if (deserialize != null)
                    {
                        GroupToGroupBinding retGroupsBindinng = deserialize.binding;
                        if (retGroupsBindinng != null)
                        {
                            List<FamilyInstance> virtualGridSubCompList = RvtGroup.GetGroupElementsVG(spaceElement, retGroupsBindinng.BindsToGroup);
                            // The first element, in the order GetGroupElementsVG returns them, is
                            // taken as the result.
                            if (virtualGridSubCompList.Count > 0)
                            {
                                return virtualGridSubCompList[0];
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Collects GroupID values from VGridSchema entities, skipping blank ones and keeping
        /// first-seen order. For example, IDs "A", "A", " ", "B" give ["A", "B"]. A null list or a
        /// missing schema returns an empty list, not null.
        /// </summary>
        public static List<string> GetUniqueGroupsFromElements(List<FamilyInstance> vgSubcomponents)
        {
            List<string> groups = new List<string>();

            if (vgSubcomponents != null)
            {
                Schema schema = VGridSchema.GetSchema();

                if (schema != null)
                {
                    foreach (FamilyInstance fi in vgSubcomponents)
                    {
                        Entity groupIDBySelectedElement = fi.GetEntity(schema);
                        if (groupIDBySelectedElement.IsValid())
                        {
                            string groupID = groupIDBySelectedElement.Get<string>("GroupID");
                            // Duplicates are found by exact, case-sensitive comparison, so "a" and
                            // "A" both stay.
                            if (!string.IsNullOrWhiteSpace(groupID) && !groups.Any(x => x == groupID))
                                groups.Add(groupID);
                        }
                    }
                }
            }
            return groups;
        }
    }
}
