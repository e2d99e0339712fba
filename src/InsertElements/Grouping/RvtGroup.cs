/*
 * Finds, groups and keeps in step sets of Revit family instances that carry extensible-storage
 * entities. Group keys are read from three places: a GroupID field in the VGridSchema schema, a
 * GroupName field in the GroupingSchema schema, or the GroupName, TypeName and SpaceInfo fields of
 * the schema this class loads by GUID, which serves as a fallback for older elements.
 * UpdateGroupElementsXYAuto is the main editing path. It compares a requested item count with the
 * current members and adds or deletes instances against a 2D coordinate array through the private
 * helpers. It then copies type, parameters and entities from a reference instance onto every
 * member, re-stamps grouping entities and records the group's element ids in a persistence object.
 * Grid indices are 1-based, so an element with index (x, y) belongs to coords[x-1, y-1].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Binding;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Schemas;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI.Selection;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.Grouping
{
    /// <summary>
    /// All members are static and the class holds no state beyond one constant; every change goes
    /// straight to the Revit document of the elements or the document passed in.
    /// </summary>
    public static class RvtGroup
    {
        /// <summary>
        /// Sentinel returned by GetGroup when no entity exists. UpdateGroupElementsXYAuto turns it
        /// into an empty name so that MakeGroupXY creates a fresh GUID instead of storing the
        /// sentinel.
        /// </summary>
        public const string invalidGroup = "-INVALID_GROUP-";

        /// <summary>
        /// Returns an empty list when the VGridSchema schema is not loaded, when spatialElement is
        /// null or when it has no bounding box. Otherwise it returns every element near the room
        /// whose GroupID field equals groupID exactly.
        /// </summary>
        public static List<FamilyInstance> GetGroupElementsVG(this SpatialElement spatialElement, string groupID)
        {
            var groupElements = new List<FamilyInstance>();
            Schema sch = VGridSchema.GetSchema();
            if (sch == null) return groupElements;

            if (spatialElement != null)
            {
                // Passing null to get_BoundingBox asks for the model-space box rather than a
                // view's box; it can still be null, so the result is checked before use.
                var bb = spatialElement.get_BoundingBox(null);
                if (bb != null)
                {
                    // add some extra margin to ensure that elements that are directly attached to things outside this room are also found
                    var room3DOutline = new Outline(new XYZ(bb.Min.X, bb.Min.Y, bb.Min.Z - 1), new XYZ(bb.Max.X, bb.Max.Y, bb.Max.Z + 1));
                    // create a filter for a bounding box
                    var filter = new BoundingBoxIntersectsFilter(room3DOutline);
                    // The same box filter is applied to each document returned here, so matching
                    // elements from any of those documents join the one result list.
                    var allDocuments = DocumentManager.GetAllDocuments(spatialElement.Document);
                    // collect all elements
                    foreach (Document doc in allDocuments)
                    {
                        var collector = new FilteredElementCollector(doc);
                        // Element types and view-specific elements are excluded, so only placed
                        // model elements are tested for the entity.
                        var ie = collector.WherePasses(filter).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElements();

                        foreach (var elem in ie)
                        {
                            if (elem == null) continue;
                            var entity = elem.GetEntity(sch);
                            // GetEntity yields an invalid Entity for elements that never had this
                            // schema written, and those elements are skipped.
                            if (entity.IsValid())
                            {
                                var otherGID = entity.Get<string>(sch.GetField("GroupID"));
                                if (otherGID == groupID)
                                    groupElements.Add(elem as FamilyInstance);
                            }
                        }
                    }
                }
            }
            return groupElements;
        }

        /// <summary>
        /// Writes VGridSchema fields onto each inserted element. All elements get the same group
        /// name, binding and extend info, plus their own X and Y index; gridInfo is serialized to
        /// XML again on every pass of the loop.
        /// </summary>
        public static void MakeGroupSubcomponents(this List<InsertedElement> insertedElements, string groupName, VirtualGridInfo gridInfo, SpatialElement spatialElement, GroupToGroupBinding binding, LockedGroupExtendInfo extendInfo)
        {
            foreach (var insertedElement in insertedElements)
                VGridSchema.SetSchemaFieldsSubComponents(insertedElement.Fi, groupName, insertedElement.XIndex, insertedElement.YIndex, Serializer.SerializeXml(gridInfo), spatialElement, binding, extendInfo);
        }

        /// <summary>
        /// A null, empty or whitespace groupName is replaced by one new GUID string, so every
        /// element in this call shares a fresh group. Passing an existing name keeps them in that
        /// group.
        /// </summary>
        public static void MakeGroupXY(List<InsertedElement> duplicatedElements, SpatialElement spatialElement, string xParameterName, GroupToGroupBinding binding, string groupName = "", IVirtualGridManager vgManager = null)
        {
            if (string.IsNullOrWhiteSpace(groupName))
            {
                var g = Guid.NewGuid();
                groupName = g.ToString();
            }
            foreach (var insertedElement in duplicatedElements)
                GroupingSchema.SetSchemaFieldsXY(insertedElement.Fi, xParameterName, insertedElement.XIndex, insertedElement.YIndex, binding, spatialElement, groupName, vgManager);
        }

        /// <summary>
        /// Returns the literal "--INVALID--" when the schema is not loaded, the element has no
        /// valid entity, or reading the GroupID field throws. This literal differs from the
        /// invalidGroup constant, and GetUniqueGroupsFromElements tests for it by value.
        /// </summary>
        public static string GetGroupID(FamilyInstance groupElement)
        {
            var groupId = "--INVALID--";
            Schema sch = VGridSchema.GetSchema();
            if (sch == null) return groupId;

            var ent = groupElement.GetEntity(sch);
            if (ent.IsValid())
                try
                {
                    groupId = ent.Get<string>("GroupID");
                }
                catch
                { }
            return groupId;
        }

        /// <summary>
        /// Reads GroupName from the schema loaded by GetSchema and returns invalidGroup when that
        /// schema is missing or the element has no valid entity of it.
        /// </summary>
        public static string GetGroup(Element el)
        {
            var sch = GetSchema();
            if (sch != null)
            {
                var ent = el.GetEntity(sch);
                if (ent.IsValid())
                {
                    var groupName = ent.Get<string>(sch.GetField("GroupName"));
                    return groupName;
                }
            }
            return invalidGroup;
        }

        /// <summary>
        /// Collects distinct group keys in first-seen order. GroupID is preferred and GroupName is
        /// used when GroupID is invalid. For example, elements with GroupID A, GroupID A, and no
        /// GroupID but GroupName B give ["A", "B"]. A null list gives an empty list.
        /// </summary>
        public static List<string> GetUniqueGroupsFromElements(List<FamilyInstance> vgSubcomponents)
        {
            var allGroups = new List<string>();
            if (vgSubcomponents != null)
            {
                foreach (var fi in vgSubcomponents)
                {
                    var groupId = GetGroupID(fi);
                    if (groupId != "--INVALID--")
                    {
                        if (!allGroups.Any(x => x == groupId))
                        {
                            allGroups.Add(groupId);
                        }
                    }
                    else
                    {
                        // check old type
                        groupId = GetGroup(fi);
                        // An element with neither key is left out, because its GroupName read
                        // returns invalidGroup.
                        if (GetGroup(fi) != invalidGroup && !allGroups.Any(x => x == groupId))
                        {
                            allGroups.Add(groupId);
                        }
                    }
                }
            }

            return allGroups;
        }

        /// <summary>
        /// Brings a group to nrOfItems members laid out by coords and returns the same list,
        /// changed in place. fi is passed by ref because the helpers move it to another member when
        /// the current reference instance is deleted, so callers see the instance that survived.
        /// </summary>
        public static List<InsertedElement> UpdateGroupElementsXYAuto(IElementInsertion insertManager, ref FamilyInstance fi, List<InsertedElement> groupElements, int nrOfItems, XYZ[,] coords, Document doc,
            string bindsToGroup, Level l = null, bool ungroupElements = false, bool createHiddenGroup = true, bool diffusers = false, IVirtualGridManager vgManager = null, bool createVGGroup = false)
        {
            int elementsInGroup = groupElements.Count;

            int elementsToAdd = 0;
            int elementsToDelete = 0;

            // For example, nrOfItems 6 with 4 members gives diff 2 and two additions; with 7
            // members diff is -3 and three deletions are requested.
            int diff = nrOfItems - elementsInGroup;

            if (diff > 0)
                elementsToAdd = diff;
            else if (diff < 0) elementsToDelete = Math.Abs(diff);

            // With no change in count, only the type and parameters of the members are brought in
            // line with fi.
            if (diff == 0)
            {
                UpdateFamilySymbolIfNeededXY(fi, groupElements);
                UpdateGroupParametersXY(fi, groupElements);
            }

            if (elementsToAdd != 0)
            {
                // AddElementsToGroupXY visits every grid cell, so besides adding it also deletes
                // members whose cell in coords is null.
                AddElementsToGroupXY(insertManager, ref fi, elementsToAdd, ref groupElements, coords, doc, l);
                UpdateFamilySymbolIfNeededXY(fi, groupElements);
                UpdateGroupParametersXY(fi, groupElements);
            }
            else if (elementsToDelete != 0)
            {
                RemoveElementsFromGroupXYAuto(ref fi, elementsToDelete, ref groupElements, coords);
                UpdateFamilySymbolIfNeededXY(fi, groupElements);
                UpdateGroupParametersXY(fi, groupElements);
            }

            // If the GroupID read in the virtual-grid step below throws, groupName keeps the value
            // left by the hidden-group step, or stays empty when that step did not run.
            var groupName = "";
            // ovo je groupName u instanci realno
            if (!ungroupElements && createHiddenGroup)
            {
                var binding = new GroupToGroupBinding(GroupToGroupBindingType.ObjectToPalceHolder, bindsToGroup);
                // Reading the first member throws when the list is empty; the catch then leaves
                // groupName empty, and MakeGroupXY gets no elements to stamp.
                try { groupName = RvtGroup.GetGroup(groupElements[0].Fi); }
                catch { }
                // Because of this mapping, members with no GroupName yet get a new GUID group
                // instead of the sentinel text.
                if (groupName == invalidGroup) groupName = "";
                MakeGroupXY(groupElements, fi.GetSpatialElement(), "", binding, groupName, vgManager);
            }

            // grouping, needed for virtual grid
            if (createVGGroup)
            {
                // This binding points the other way, PlaceHolderToObject, compared with the
                // ObjectToPalceHolder binding written for the hidden group above.
                var binding = new GroupToGroupBinding(GroupToGroupBindingType.PlaceHolderToObject, bindsToGroup);
                try { groupName = RvtGroup.GetGroupID(groupElements[0].Fi); }
                catch { }
                // Grid info and extended info come from vgManager, so without it nothing is
                // written for the virtual grid.
                if (vgManager != null)
                    MakeGroupSubcomponents(groupElements, groupName, vgManager.GridInfo, fi.GetSpatialElement(), binding, vgManager.ExtendedInfo);
            }

            // save for exception handling
            if (groupElements.Count > 0 && !diffusers)
            {
                // The persistence key is the VGridSchema GroupID for ordinary groups and the older
                // GroupName when diffusers is true. In both cases the ids of all current members
                // are stored and serialized at once.
                var pers = GroupProjectInfoPersistence.Init(doc, true);
                pers.SetGroupIds(RvtGroup.GetGroupID(groupElements[0].Fi), InsertedElement.ToElementIds(groupElements));
                pers.Serialize();
            }
            else if (groupElements.Count > 0)
            {
                var pers = GroupProjectInfoPersistence.Init(doc, true);
                pers.SetGroupIds(RvtGroup.GetGroup(groupElements[0].Fi), InsertedElement.ToElementIds(groupElements));
                pers.Serialize();
            }
            return groupElements;
        }

        /// <summary>
        /// Deletes up to elementsToDelete members whose index lies outside coords or whose cell is
        /// null, scanning from the end so that RemoveAt never shifts entries not yet visited.
        /// Members with an index of -1 are never touched, and the reference instance fi is never
        /// deleted. Exceptions in the first pass reach the caller, while the second pass logs them.
        /// </summary>
        private static void RemoveElementsFromGroupXYAuto(ref FamilyInstance fi, int elementsToDelete, ref List<InsertedElement> groupElements, XYZ[,] coords)
        {
            var deleted = 0;
            // Indices are 1-based, so for a 3×2 array an element at (4, 1) counts as out of range,
            // while (2, 2) is checked against coords[1, 1].
            var max1 = coords.GetLength(0);
            var max2 = coords.GetLength(1);
            for (var i = groupElements.Count - 1; i >= 0; i--)
            {
                var elem = groupElements[i];
                if (elem != null && elem.XIndex != -1 && elem.YIndex != -1)
                {
                    if (elem.XIndex > max1 || elem.YIndex > max2)
                    {
                        // Before the reference instance can be deleted, fi is moved to the first
                        // member, or to the second when the first is fi itself. With a single
                        // member there is nothing to move it to, and the check below skips the
                        // deletion.
                        if (fi.Id == groupElements[i].Fi.Id)
                        {
                            if (groupElements[0].Fi.Id != fi.Id)
                                fi = groupElements[0].Fi;
                            else if (groupElements.Count > 1)
                                fi = groupElements[1].Fi;
                        }

                        if (fi.Id == groupElements[i].Fi.Id)
                            continue;

                        groupElements[i].Fi.Document.Delete(groupElements[i].Fi);
                        groupElements.RemoveAt(i);
                        if (++deleted == elementsToDelete)
                            return;
                    }
                    else
                    {
                        // An in-range index whose point is null marks a cell that the new layout
                        // no longer uses.
                        if (coords[elem.XIndex - 1, elem.YIndex - 1] == null)
                        {
                            if (fi.Id == groupElements[i].Fi.Id)
                            {
                                if (groupElements[0].Fi.Id != fi.Id)
                                    fi = groupElements[0].Fi;
                                else if (groupElements.Count > 1)
                                    fi = groupElements[1].Fi;
                            }

                            if (fi.Id == groupElements[i].Fi.Id)
                                continue;

                            groupElements[i].Fi.Document.Delete(groupElements[i].Fi);
                            groupElements.RemoveAt(i);
                            if (++deleted == elementsToDelete)
                                return;
                        }
                    }
                }
            }

            // This pass repeats the null-cell test but simply skips fi instead of moving it. It
            // runs only when the first pass did not reach the requested count.
            try
            {
                for (var i = groupElements.Count - 1; i >= 0; i--)
                {
                    var elem = groupElements[i];
                    if (elem != null && elem.XIndex != -1 && elem.YIndex != -1)
                    {
                        if (elem.XIndex <= max1 && elem.YIndex <= max2)
                        {
                            if (fi.Id != groupElements[i].Fi.Id && coords[elem.XIndex - 1, elem.YIndex - 1] == null)
                            {
                                groupElements[i].Fi.Document.Delete(groupElements[i].Fi);
                                groupElements.RemoveAt(i);
                                if (++deleted == elementsToDelete)
                                    return;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("private static void RemoveElementsFromGroupXYAuto(FamilyInstance fi, int elementsToDelete, ref List<InsertedElement> groupElements, XYZ[,] coords)",
                    ex);
            }
        }

        /// <summary>
        /// Visits every cell of coords with x as the outer loop. An empty cell with a point gets a
        /// new instance, inserted according to how the reference symbol is hosted. An occupied cell
        /// whose point is null loses its member. Stored indices are x + 1 and y + 1. If more
        /// instances end up added than requested, members outside the array bounds are deleted at
        /// the end.
        /// </summary>
        private static void AddElementsToGroupXY(IElementInsertion insertManager, ref FamilyInstance fi, int elementsToAdd, ref List<InsertedElement> groupElements, XYZ[,] coords,
            Document doc, Level l = null)
        {
            // The outline of the room's bounding box is handed to the hosted insert methods and
            // bounds the ceiling search for face-hosted families. It stays null when fi has no
            // spatial element or that element has no box.
            var spatialElement = fi.GetSpatialElement();
            // Outline rozmatranog prostora
            Outline outline = null;
            if (spatialElement != null)
            {
                var bb3d = spatialElement.get_BoundingBox(null);
                if (bb3d != null)
                    outline = bb3d.GetOutline();
            }

            // The hosting behavior of the reference symbol decides which insertion method of
            // insertManager is used for every new cell.
            var familyHostingBehavior = ElementInfoCS.GetFamilyHostingBehavior(fi.Symbol);

            var added = 0;

            for (var x = 0; x < coords.GetLength(0); x++)
            {
                for (var y = 0; y < coords.GetLength(1); y++)
                {
                    // The occupancy test scans the whole member list for each cell, so the cost
                    // grows with cells times members.
                    if (!groupElements.Any(q => q.XIndex == x + 1 && q.YIndex == y + 1))
                    {
                        if (coords[x, y] != null)
                        {
                            var inserted = new List<InsertedElement>();
                            // Hosted cases get the point lowered by one internal unit. The None
                            // case rebuilds it at the exact coordinate, and the Wall case inserts
                            // nothing, so such cells stay empty.
                            var p = new XYZ(coords[x, y].X, coords[x, y].Y, coords[x, y].Z - 1);
                            switch (familyHostingBehavior)
                            {
                                case FamilyHostingBehavior.None:
                                    p = new XYZ(coords[x, y].X, coords[x, y].Y, coords[x, y].Z);
                                    var nonHosted = insertManager.AddNoneSingle(doc, p, fi.Symbol, x + 1, y + 1, l);
                                    if (nonHosted != null)
                                    {
                                        inserted.Add(nonHosted);
                                    }

                                    break;

                                case FamilyHostingBehavior.Wall:
                                    break;

                                case FamilyHostingBehavior.Floor:
                                    insertManager.AddFloorSingle(doc, fi.Symbol, inserted, true, doc, coords[x, y], p, x + 1, y + 1, l, outline);

                                    break;

                                case FamilyHostingBehavior.Ceiling:
                                    insertManager.AddCeilingSingle(doc, fi.Symbol, inserted, true, doc, coords[x, y], p, x + 1, y + 1, l, outline);
                                    break;

                                case FamilyHostingBehavior.Roof:
                                    insertManager.AddRoofSingle(doc, fi.Symbol, inserted, true, doc, coords[x, y], p, x + 1, y + 1, l, outline);
                                    break;

                                case FamilyHostingBehavior.Face:
                                    // Search height runs from the point to the top of the room box
                                    // plus one. For example, a box top at 12 and p.Z of 3 give 10;
                                    // with no outline it stays 2. Only ceiling instances near the
                                    // point are offered as faces.
                                    var maxHght = 2d;
                                    if (outline != null)
                                    {
                                        maxHght = outline.MaximumPoint.Z - p.Z;
                                        maxHght += 1;
                                    }
                                    var iei = FilteredElementCollectorUtilities.GetFilteredElementCollectorByPoint(doc, p, maxHght);
                                    iei = iei.OfCategory(BuiltInCategory.OST_Ceilings).WhereElementIsNotElementType();
                                    insertManager.AddFaceSingle(doc, fi.Symbol, inserted, true, doc, coords[x, y], p, x + 1, y + 1, l, iei);

                                    break;
                            }

                            // Insert methods add to the local list, so added counts only what
                            // really got placed; a failed placement adds nothing and the cell
                            // stays empty.
                            added += inserted.Count;
                            groupElements.AddRange(inserted);
                        }
                    }
                    else if (coords[x, y] == null)
                    {
                        try
                        {
                            // This branch runs only when a member with this index exists, so Find
                            // returns an entry. Any failure while deleting is swallowed and the
                            // loop moves on.
                            var el = groupElements.Find(q => q.XIndex == x + 1 && q.YIndex == y + 1).Fi;

                            var index = -1;
                            // Searching from the end gives the list position of that member, which
                            // RemoveAt needs below.
                            for (var k = groupElements.Count - 1; k >= 0; k--)
                            {
                                if (groupElements[k].Fi.Id == el.Id)
                                {
                                    index = k;
                                    break;
                                }
                            }

                            if (index != -1)
                            {

                                // The reference instance is moved to another member before its
                                // element is deleted, so the caller's fi stays a live instance.
                                if (el.Id == fi.Id)
                                {
                                    if (index != 0)
                                        fi = groupElements[0].Fi;
                                    else if (groupElements.Count > 1)
                                        fi = groupElements[1].Fi;
                                }

                                doc.Delete(el);
                                groupElements.RemoveAt(index);
                            }
                        }
                        catch { }
                    }
                }
            }

            // Trimming happens only after an overshoot. It removes every member whose index
            // exceeds the array dimensions, however many there are.
            if (added > elementsToAdd)
            {
                var max1 = coords.GetLength(0);
                var max2 = coords.GetLength(1);

                for (var i = groupElements.Count - 1; i >= 0; i--)
                {
                    if (groupElements[i].XIndex > max1 || groupElements[i].YIndex > max2)
                    {
                        // Here fi moves to the previous entry, or to the second when the match is
                        // first, unlike the first-member rule used in the other helpers.
                        if (groupElements[i].Fi.Id == fi.Id)
                        {
                            if (i != 0)
                                fi = groupElements[i - 1].Fi;
                            else if (groupElements.Count > 1)
                                fi = groupElements[1].Fi;
                        }

                        doc.Delete(groupElements[i].Fi);
                        groupElements.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Each member whose symbol differs from fi's is switched in its own GlobalTransaction. A
        /// failing ChangeTypeId is swallowed and that transaction is still committed. Members that
        /// already match start no transaction.
        /// </summary>
        private static void UpdateFamilySymbolIfNeededXY(FamilyInstance fi, IEnumerable<InsertedElement> groupElements)
        {
            foreach (var item in groupElements)
                if (item.Fi.Symbol.Id != fi.Symbol.Id)
                {
                    GlobalTransaction.StartTransaction();
                    try { item.Fi.ChangeTypeId(fi.Symbol.Id); }
                    catch { }

                    GlobalTransaction.CommitTransaction();
                }
        }

        /// <summary>
        ///     Update group elements in specified list
        /// </summary>
        public static void UpdateGroupParametersXY(FamilyInstance fi, List<InsertedElement> groupElements)
        {
            // Parameters are taken from fi once and then applied to every member, including fi
            // when it is in the list.
            var pl = VirtualGrid.Parameters.SaveParameters(fi);

            foreach (var elem in groupElements)
                VirtualGrid.Parameters.RestoreParameters(elem.Fi, pl);

            try
            {
                // Whatever entities GetAllEntities returns for fi are written onto all members.
                // Failures are ignored, so a member can keep its parameters but miss entities.
                var list = EntityUtilities.GetAllEntities(fi);
                var flist = InsertedElement.ToFamilyInstances(groupElements);
                EntityUtilities.SetEntities(flist, list);
            }
            catch
            { }
        }

        /// <summary>
        ///     Get all elements in specified group that have XY indices
        /// </summary>
        public static List<InsertedElement> GetGroupElementsXY(this List<FamilyInstance> groupElements)
        {
            // Members without valid XY indices in their entity are dropped. The others become
            // InsertedElement entries that carry their location point and indices.
            var ls = new List<InsertedElement>();

            var y = -1;
            foreach (var fi in groupElements)
                if (GetXYIndex(fi, out var x, out y))
                    ls.Add(new InsertedElement(fi, fi.GetLocationPointPoint(), x, y));

            return ls;
        }

        public static Schema GetSchema()
        {
            // The schema is looked up by a fixed GUID and can come back null, which every caller
            // checks.
            var schema = MySchema.GetSchema(Guid.Parse("AC2D1A6E-012E-487D-A751-B81D63F92ADC"));
            return schema;
        }

        /// <summary>
        /// Returns true only when the TypeName field deserializes from XML into a MepSchemaSubclass
        /// whose X and Y indices are both not -1. Every other case, including any exception,
        /// returns false with both values left at -1.
        /// </summary>
        internal static bool GetXYIndex(FamilyInstance groupFi, out int x, out int y)
        {
            x = -1;
            y = -1;
            try
            {
                var schema = GetSchema();
                if (schema != null)
                {
                    var entity = groupFi.GetEntity(schema);
                    if (entity != null && entity.IsValid())
                    {
                        var info = entity.Get<string>("TypeName");
                        if (Serializer.DeserializeXml(info, typeof(MepSchemaSubclass)) is MepSchemaSubclass mepSchema
                            && mepSchema.XIndex != -1 && mepSchema.YIndex != -1)
                        {
                            x = mepSchema.XIndex;
                            y = mepSchema.YIndex;
                            return true;
                        }
                    }
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Scans the whole room document, not a bounding box. It matches non-curve-driven generic model
        /// instances whose SpaceInfo equals the room's UniqueId. Entities whose read throws are
        /// skipped.
        /// </summary>
        public static List<FamilyInstance> GetGroupElementsSubComp(SpatialElement spatialElement, ISelectionFilter additionalFilter = null)
        {
            var groupElements = new List<FamilyInstance>();
            Schema sch = VGridSchema.GetSchema();
            if (sch == null) return groupElements;

            // The three filters are combined with a logical AND, so only elements meeting all of
            // them are returned.
            var filterListCategory = new List<ElementFilter>();
            filterListCategory.Add(new ElementCategoryFilter(BuiltInCategory.OST_GenericModel));
            filterListCategory.Add(new ElementIsCurveDrivenFilter(true));
            filterListCategory.Add(new ElementClassFilter(typeof(FamilyInstance)));

            var filterC = new LogicalAndFilter(filterListCategory);

            // Only the room's own document is searched here, unlike the bounding-box lookups that
            // run over every document from DocumentManager.
            var collectorSubComp = new FilteredElementCollector(spatialElement.Document);

            var filteredElements1 = collectorSubComp.WherePasses(filterC).ToElements();
            if (filteredElements1.Count > 0)
                foreach (Element item in filteredElements1)
                {
                    // Check if it's null
                    if (item == null) continue;
                    var entity = item.GetEntity(sch);
                    if (entity.IsValid())
                        try
                        {
                            // The comparison is exact string equality with the room's UniqueId.
                            // When additionalFilter is given, it may still reject a matching
                            // element.
                            if (entity.Get<string>("SpaceInfo") == spatialElement.UniqueId)
                            {
                                if (additionalFilter != null)
                                {
                                    if (additionalFilter.AllowElement(item))
                                        groupElements.Add((FamilyInstance)item);
                                }
                                else groupElements.Add((FamilyInstance)item);
                            }
                        }
                        catch
                        { }
                }
            return groupElements;
        }

        /// <summary>
        /// Works like GetGroupElementsVG but reads the GroupingSchema schema and compares its
        /// GroupName field with groupID.
        /// </summary>
        public static List<FamilyInstance> GetGroupElements(this SpatialElement spatialElement, string groupID)
        {
            var groupElements = new List<FamilyInstance>();
            Schema sch = GroupingSchema.GetSchema();
            if (sch == null) return groupElements;

            if (spatialElement != null)
            {
                var bb = spatialElement.get_BoundingBox(null);
                if (bb != null)
                {
                    // add some extra margin to ensure that elements that are directly attached to things outside this room are also found
                    var room3DOutline = new Outline(new XYZ(bb.Min.X, bb.Min.Y, bb.Min.Z - 1), new XYZ(bb.Max.X, bb.Max.Y, bb.Max.Z + 1));
                    // create a filter for a bounding box
                    var filter = new BoundingBoxIntersectsFilter(room3DOutline);
                    var allDocuments = DocumentManager.GetAllDocuments(spatialElement.Document);
                    // collect all elements
                    foreach (Document doc in allDocuments)
                    {
                        var collector = new FilteredElementCollector(doc);
                        var ie = collector.WherePasses(filter).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElements();

                        foreach (var elem in ie)
                        {
                            if (elem == null) continue;
                            var entity = elem.GetEntity(sch);
                            if (entity.IsValid())
                            {
                                // Elements whose GroupName differs, or which have no valid
                                // GroupingSchema entity, are skipped.
                                var otherGID = entity.Get<string>(sch.GetField("GroupName"));
                                if (otherGID == groupID)
                                    groupElements.Add(elem as FamilyInstance);
                            }
                        }
                    }
                }
            }
            return groupElements;
        }

        /// <summary>
        /// Keys come from GetGroupID, so elements without a readable GroupID collect under
        /// "--INVALID--". A key is created before additionalFilter is applied, so a group whose
        /// members are all rejected still appears with an empty list.
        /// </summary>
        public static Dictionary<string, List<FamilyInstance>> SortToGroups(List<FamilyInstance> groupElements, ISelectionFilter additionalFilter = null)
        {
            var all = new Dictionary<string, List<FamilyInstance>>();
            var allLists = new List<List<FamilyInstance>>();
            Schema sch = VGridSchema.GetSchema();
            if (sch == null) return all;

            if (groupElements.Count > 0)
                foreach (var item in groupElements)
                    if (item != null)
                    {
                        var groupId = RvtGroup.GetGroupID(item);
                        // One dictionary entry is made per distinct group key on its first
                        // occurrence. Later elements with the same key are appended to that list
                        // in input order.
                        if (!all.ContainsKey(groupId)) all.Add(groupId, new List<FamilyInstance>());

                        if (additionalFilter != null)
                        {
                            if (additionalFilter.AllowElement(item))
                                all[groupId].Add(item);
                        }
                        else all[groupId].Add(item);
                    }
            return all;
        }
    }
}
