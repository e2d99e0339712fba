/*
 * Finds the room an element belongs to, and estimates the level above a room from nearby floors
 * and ceilings. GetRoom tries a chain of sources in order: the element's computed host-area
 * reference, the family-instance room queries, the element itself as a room, a point lookup for
 * areas, and finally the rooms of its group's other members. CheckForLevelInPlacingPoint boxes a
 * column around the room's centre in every document that DocumentManager returns. It picks a level
 * from the floors or ceilings found there, then passes that level to LookForNewUpperLimit to look
 * for the nearest floor level higher up. The only shared state is the static default height that
 * sizes these search boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    /// <summary>
    /// Utilities to handle the computation of a room value.
    /// </summary>
    public static class RoomUtil
    {
        /// <summary>
        /// Returns at the first step that yields a room, and returns null when every step fails.
        /// When checkGroup is true and nothing else matched, each group member is resolved with
        /// checkGroup false, so the search never goes more than one group level deep.
        /// </summary>
        public static Room GetRoom(Element element, bool checkGroup)
        {
            Room result = null;
            // When this parameter holds a valid id (-1 is the integer value of an invalid
            // ElementId), its element is returned straight away, cast to Room. If that element is
            // not a Room the method returns null without trying any later step.
            Parameter fromRoomParam = element.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED);
            Element tempRoom;
            if (fromRoomParam != null && fromRoomParam.AsElementId().IntegerValue != -1)
            {
                tempRoom = element.Document.get_Element(fromRoomParam.AsElementId());
                result = tempRoom as Room;
                return result;
            }
            if (element is FamilyInstance)
            {
                FamilyInstance famInst = element as FamilyInstance;
                // Phase-aware queries are used when the element has a creation phase; otherwise
                // the unphased properties are read.
                Phase phase;
                try
                {
                    phase = element.PhaseCreated;
                    if (phase != null)
                    {
                        result = famInst.get_Room(phase);
                    }
                    else
                    {
                        result = famInst.Room;
                    }
                    if (result != null)
                    {
                        return result;
                    }
                    else if (element.Category.Id.IntegerValue == -2000023)
                    {
                        // For category -2000023 the phased ToRoom is preferred over FromRoom,
                        // while every other category, in the branch below, checks FromRoom first.
                        if (phase != null)
                        {
                            if (famInst.get_ToRoom(phase) != null)
                            {
                                result = famInst.get_ToRoom(phase);
                            }
                            else if (famInst.get_FromRoom(phase) != null)
                            {
                                result = famInst.get_FromRoom(phase);
                            }
                        }
                        // These checks run only when the phase-based ones found no room; among
                        // them a non-null unphased FromRoom takes precedence over ToRoom.
                        if (result == null)
                        {
                            if (famInst.ToRoom != null)
                            {
                                result = famInst.ToRoom;
                            }
                            if (famInst.FromRoom != null)
                            {
                                result = famInst.FromRoom;
                            }
                        }
                    }
                    else
                    {
                        // Here FromRoom wins over ToRoom in both paths, and the unphased
                        // properties are read only when there is no creation phase. The -2000023
                        // branch differs: it falls back to them whenever the phased lookups return
                        // null.
                        if (phase != null)
                        {
                            if (famInst.get_FromRoom(phase) != null)
                            {
                                result = famInst.get_FromRoom(phase);
                            }
                            else if (famInst.get_ToRoom(phase) != null)
                            {
                                result = famInst.get_ToRoom(phase);
                            }
                        }
                        else if (famInst.FromRoom != null)
                        {
                            result = famInst.FromRoom;
                        }
                        else if (famInst.ToRoom != null)
                        {
                            result = famInst.ToRoom;
                        }
                    }
                    // A null result falls through to the Room and Area checks. An exception
                    // anywhere in this block is swallowed by the empty catch with the same effect.
                    if (result != null)
                    {
                        return result;
                    }
                }
                catch (Exception)
                {
                }
            }
            // Reached when the earlier steps found nothing or threw; a Room resolves to itself.
            if (element is Room)
            {
                return element as Room;
            }
            else if (element is Area && element.Location is LocationPoint)
            {
                // The area's location point is looked up as a room in the area's own document, in
                // its creation phase when it has one. GetRoomAtPoint gives null when no room
                // encloses the point.
                if (element.PhaseCreated != null)
                {
                    result = element.Document.GetRoomAtPoint((element.Location as LocationPoint).Point, element.PhaseCreated);
                }
                else
                {
                    result = element.Document.GetRoomAtPoint((element.Location as LocationPoint).Point);
                }
            }
            if (result != null)
            {
                return result;
            }
            if (checkGroup)
            {
                if (element.Group != null)
                {
                    // Element types are skipped, each remaining member is resolved with checkGroup
                    // false, and rooms are de-duplicated with ElementComparer<Room>.Instance. The
                    // query is lazy, so Take(2) below stops resolving members once two distinct
                    // rooms are seen. Example: members giving R1, null, R1 yield just R1; members
                    // giving R1 then R2 yield two rooms.
                    var members = element.Group.Members.Cast<Element>().Where(el => !(el is ElementType)).Select(el => GetRoom(el, false)).Where(room => room != null).Distinct(ElementComparer<Room>.Instance);

                    // Yields null if the group's members resolve to more than one distinct room,
                    // and also when none resolve.
                    var found = members.Take(2).ToList();
                    result = found.Count == 1 ? found[0] : null;
                }
            }
            return result;
        }

        public static void GetFloorsAndCeilingsOnRoomLocationPoint(Room room)
        {
 
        }

        /// <summary>
        /// Default height in feet, Revit's internal length unit; it sets the vertical reach of the
        /// search boxes below.
        /// </summary>
        private static double _defaulHeight = 13.123359580052494; // 4000 mm

        /// <summary>
        /// Uses the room's bounding box, and searches nothing when that box is null. Floors found
        /// near the room's centre take priority, and the category counts are a fallback. Returns
        /// true on every path.
        /// </summary>
        public static bool CheckForLevelInPlacingPoint(Room placedRoom)
        {
            int cc2 = -2000038;  // ceilings
            Autodesk.Revit.DB.Level _foundNewUpperLimit = null;
            Autodesk.Revit.DB.Level _currentLevel = placedRoom.Level; // level that was selected for element placement
            double _currentOffset = 0d;
            Autodesk.Revit.DB.Level _insertionLevel = null;
            Autodesk.Revit.DB.Document _document = placedRoom.Document;
            double _defHeght = _defaulHeight;
            BoundingBoxXYZ placedPoint = placedRoom.get_BoundingBox(null);
            if (placedPoint != null)
            {
                // The search column is 2 ft square around the box centre (±1 ft in X and Y). It
                // runs from half the default height below the box bottom up to the box top.
                // Example: a box spanning Z 0 to 10 gives a column from about -6.56 to 10.
                XYZ midP = 0.5 * (placedPoint.Min + placedPoint.Max);
                double half = _defHeght / 2;

                XYZ minPt = new XYZ(midP.X - 1, midP.Y - 1, placedRoom.get_BoundingBox(null).Min.Z - half);
                
                XYZ maxPt = new XYZ(midP.X + 1, midP.Y + 1, placedRoom.get_BoundingBox(null).Max.Z);

                Outline outl = new Outline(minPt, maxPt);
                BoundingBoxIntersectsFilter bbfIntersec = new BoundingBoxIntersectsFilter(outl);
                Autodesk.Revit.DB.Level insertionCheckLevel = null;
                List<Autodesk.Revit.DB.Floor> _roomHostFloors = new List<Autodesk.Revit.DB.Floor>();
                List<Autodesk.Revit.DB.CeilingAndFloor> _roomHostCeilings = new List<Autodesk.Revit.DB.CeilingAndFloor>();
                List<Document> _allDocs = DocumentManager.GetAllDocuments(_document);
                // Floors that have a level, and category -2000038 CeilingAndFloor elements that
                // have a level, are gathered from every listed document with the same outline.
                foreach (Document doc in _allDocs)
                {
                    FilteredElementCollector fec = new FilteredElementCollector(doc);
                    var elems = fec.WherePasses(bbfIntersec).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElements();
                    foreach (Element elem in elems)
                    {
                        if (elem != null && elem is Autodesk.Revit.DB.Floor && elem.Level != null)
                        {
                            _roomHostFloors.Add(elem as Autodesk.Revit.DB.Floor);
                        }
                        else if (elem != null && elem is Autodesk.Revit.DB.CeilingAndFloor && elem.Level != null && elem.Category != null && elem.Category.Id.IntegerValue == cc2)
                        {
                            _roomHostCeilings.Add(elem as CeilingAndFloor);
                        }
                    }
                }

                if (_roomHostFloors != null && _roomHostFloors.Count > 0)
                {
                    // Keeps the floor level closest in elevation to the room's level. The second
                    // test lets a later level within 0.0001 of the room's elevation replace an
                    // earlier pick even at equal distance. Example: diffs of 3.0 then -1.2 keep
                    // the -1.2 level; two levels both at diff 0 leave the later one.
                    double elevationDiff = double.MaxValue;
                    foreach (Floor floor in _roomHostFloors)
                    {
                        if (floor != null)
                        {
                            Autodesk.Revit.DB.Level level = ElementInfoCS.GetLevel(floor);
                            if (level != null)
                            {
                                // The floor's level is swapped for what
                                // CommonFunctions.GetLevelByElevation returns for its elevation
                                // and the room's document, and that returned level is the one
                                // compared and kept.
                                level = CommonFunctions.GetLevelByElevation(level.Elevation, true, _document);
                                double diff = 0d;
                                if (_currentLevel != null)
                                {
                                    diff = level.Elevation - _currentLevel.Elevation;
                                }
                                else
                                {
                                    diff = level.Elevation - insertionCheckLevel.Elevation;
                                }
                                if (Math.Abs(diff) < elevationDiff || (diff > -0.0001 && diff < 0.0001))
                                {
                                    elevationDiff = Math.Abs(diff);
                                    _foundNewUpperLimit = level;
                                }
                            }
                        }
                    }
                }

                // Fallback when no floor matched: each document is searched again within the
                // room's exact bounding box. Elements are split by category id into the two lists
                // below.
                if (_foundNewUpperLimit == null)
                {
                    foreach (Document doc in _allDocs)
                    {
                        outl = new Outline(placedPoint.Min, placedPoint.Max);
                        bbfIntersec = new BoundingBoxIntersectsFilter(outl);

                        FilteredElementCollector fec = new FilteredElementCollector(doc);
                        var elems = fec.WherePasses(bbfIntersec).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElements();
                        List<Element> __roomHostFloors = new List<Element>();
                        List<Element> __roomHostCeilings = new List<Element>();
                        foreach (Element elem in elems)
                        {
                            if (elem != null && elem.Category != null)
                            {
                                if (elem.Category.Id.IntegerValue == -2000023)
                                {
                                    __roomHostFloors.Add(elem);
                                }
                                else if (elem.Category.Id.IntegerValue == -2000014)
                                {
                                    __roomHostCeilings.Add(elem);
                                }
                            }
                        }
                        // Counts hits per level id and keeps the level with the most hits. Because
                        // the comparison is strict, on a tie the first level enumerated stays.
                        // Example: levels A and B with 3 hits each keep A if A is enumerated
                        // first.
                        if (__roomHostFloors != null && __roomHostFloors.Count > 0)
                        {
                            Dictionary<int, Autodesk.Revit.DB.Level> floorLevels = new Dictionary<int, Autodesk.Revit.DB.Level>();
                            Dictionary<int, int> floorLevelCounter = new Dictionary<int, int>();
                            for (int i = 0; i < __roomHostFloors.Count; ++i)
                            {
                                if (__roomHostFloors[i] != null)
                                {
                                    Autodesk.Revit.DB.Level level = ElementInfoCS.GetLevel(__roomHostFloors[i]);
                                    if (level != null && level.Id != null)
                                    {
                                        level = CommonFunctions.GetLevelByElevation(level.Elevation, true, _document);
                                        if (!floorLevels.ContainsKey(level.Id.IntegerValue))
                                        {
                                            floorLevels.Add(level.Id.IntegerValue, level);
                                            floorLevelCounter.Add(level.Id.IntegerValue, 1);
                                        }
                                        else
                                        {
                                            floorLevelCounter[level.Id.IntegerValue] = floorLevelCounter[level.Id.IntegerValue] + 1;
                                        }
                                    }
                                }
                            }
                            int lvlcounter = 0;
                            foreach (KeyValuePair<int, int> levelCounter in floorLevelCounter)
                            {
                                if (levelCounter.Value > lvlcounter)
                                {
                                    lvlcounter = levelCounter.Value;
                                    _foundNewUpperLimit = floorLevels[levelCounter.Key];
                                }
                            }
                            // Each document whose counted elements have levels reassigns
                            // _foundNewUpperLimit, so the last such document in _allDocs decides
                            // the level.
                            continue;
                        }

                        // if any floors found - no need to look for ceilings, because we found our link level
                        if (__roomHostCeilings != null && __roomHostCeilings.Count > 0)
                        {
                            // Same most-hits tally as for the -2000023 elements, applied here to
                            // the category -2000014 elements.
                            Dictionary<int, Autodesk.Revit.DB.Level> ceilingLevels = new Dictionary<int, Autodesk.Revit.DB.Level>();
                            Dictionary<int, int> ceilingLevelCounter = new Dictionary<int, int>();
                            for (int i = 0; i < __roomHostCeilings.Count; ++i)
                            {
                                if (__roomHostCeilings[i] != null)
                                {
                                    Autodesk.Revit.DB.Level level = ElementInfoCS.GetLevel(__roomHostCeilings[i]);
                                    if (level != null && level.Id != null)
                                    {
                                        level = CommonFunctions.GetLevelByElevation(level.Elevation, true, _document);
                                        if (!ceilingLevels.ContainsKey(level.Id.IntegerValue))
                                        {
                                            ceilingLevels.Add(level.Id.IntegerValue, level);
                                            ceilingLevelCounter.Add(level.Id.IntegerValue, 1);
                                        }
                                        else
                                        {
                                            ceilingLevelCounter[level.Id.IntegerValue] = ceilingLevelCounter[level.Id.IntegerValue] + 1;
                                        }
                                    }
                                }
                            }
                            int lvlcounter = 0;
                            foreach (KeyValuePair<int, int> levelCounter in ceilingLevelCounter)
                            {
                                if (levelCounter.Value > lvlcounter)
                                {
                                    lvlcounter = levelCounter.Value;
                                    _foundNewUpperLimit = ceilingLevels[levelCounter.Key];
                                }
                            }
                        }
                    }
                }

                if (_foundNewUpperLimit == null && insertionCheckLevel != null)
                {
                    _foundNewUpperLimit = insertionCheckLevel;
                }

                // LookForNewUpperLimit takes the level found so far as its reference. If it finds
                // a higher floor level, it writes that level back through the ref argument into
                // _insertionLevel.
                LookForNewUpperLimit(placedPoint, midP, half, _allDocs, _foundNewUpperLimit, _currentLevel, _document,
                    ref _insertionLevel, insertionCheckLevel);

                if (_foundNewUpperLimit != null && insertionCheckLevel != null)
                {
                    bool _offsetWasBiggerThanHeight = false;
                    if (_insertionLevel != null)
                    {
                        // The offset is the converted default height minus the height of
                        // _insertionLevel above _foundNewUpperLimit. Any result beyond 0.0001 sets
                        // the flag.
                        _currentOffset = MyUnit.CovertToAPI(_defHeght, _document, UnitType.UT_Length) - (_insertionLevel.Elevation - _foundNewUpperLimit.Elevation);
                        if (Math.Abs(_currentOffset) > 0.0001)
                        {
                            _offsetWasBiggerThanHeight = true;
                        }
                    }
                    // When the limit differs from insertionCheckLevel by more than 0.001, or the
                    // offset is non-zero, the limit replaces insertionCheckLevel and the offset is
                    // reset to zero.
                    if (Math.Abs(_foundNewUpperLimit.Elevation - insertionCheckLevel.Elevation) > 0.001 || Math.Abs(_currentOffset) > 0.0001)
                    {
                        insertionCheckLevel = _foundNewUpperLimit;   // _foundNewUpperLimit - is top of floor or ceiling
                        if (Math.Abs(_currentOffset) > 0.0001 || _offsetWasBiggerThanHeight)
                        {
                            _currentOffset = 0d;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Searches a 2 ft square column from the bottom of bBox up ten times half, about 65.6 ft
        /// with the default height, and collects the floors that have a level from every document.
        /// It then picks among floor levels strictly above insertionCheckLevel. The ref argument
        /// changes only when such a level is found; otherwise the caller's value stays.
        /// </summary>
        private static void LookForNewUpperLimit(BoundingBoxXYZ bBox, XYZ midP, double half, List<Autodesk.Revit.DB.Document> _allDocs, Autodesk.Revit.DB.Level insertionCheckLevel,
            Autodesk.Revit.DB.Level _currentLevel, Autodesk.Revit.DB.Document _document, ref Autodesk.Revit.DB.Level _foundNewUpperLimit, Autodesk.Revit.DB.Level insertionLevel)
        {
            XYZ topPtTrue = null;
            XYZ topPtFalse = null;
            XYZ bottomPtFalse = null;
            if (topPtTrue != null)
            {
                topPtFalse = new XYZ(midP.X - 1, midP.Y - 1, topPtTrue.Z);
                bottomPtFalse = new XYZ(midP.X + 1, midP.Y + 1, topPtTrue.Z + 10 * half);
            }
            else
            {
                topPtFalse = new XYZ(midP.X - 1, midP.Y - 1, bBox.Min.Z);
                bottomPtFalse = new XYZ(midP.X + 1, midP.Y + 1, bBox.Min.Z + 10 * half);
            }
            Outline outl = new Outline(topPtFalse, bottomPtFalse);
            BoundingBoxIntersectsFilter bbfIntersec = new BoundingBoxIntersectsFilter(outl);
            Autodesk.Revit.DB.Level newInsertionLevel = null;
            List<Autodesk.Revit.DB.Floor> _roomHostFloors = new List<Autodesk.Revit.DB.Floor>();
            foreach (Document doc in _allDocs)
            {
                FilteredElementCollector fec = new FilteredElementCollector(doc);
                var elems = fec.WherePasses(bbfIntersec).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElements();
                foreach (Element elem in elems)
                {
                    if (elem != null && elem is Autodesk.Revit.DB.Floor && elem.Level != null)
                    {
                        _roomHostFloors.Add(elem as Autodesk.Revit.DB.Floor);
                    }
                }
            }

            if (_roomHostFloors != null && _roomHostFloors.Count > 0)
            {
                // Among qualifying levels the smallest signed difference from _currentLevel wins,
                // so the lowest level above the reference is kept. A level within 0.0001 of
                // _currentLevel also replaces the pick. Example: reference and _currentLevel at 0,
                // with floors at 3.5 and 7.0, give the 3.5 level.
                double elevationDiff = double.MaxValue;
                foreach (Floor floor in _roomHostFloors)
                {
                    if (floor != null)
                    {
                        Autodesk.Revit.DB.Level level = ElementInfoCS.GetLevel(floor);
                        // Only floor levels strictly above insertionCheckLevel qualify. With no
                        // reference level nothing qualifies, and the ref argument is left alone.
                        if (insertionCheckLevel != null && Math.Abs(level.Elevation - insertionCheckLevel.Elevation) > 0 &&
                            (level.Elevation - insertionCheckLevel.Elevation) > 0 && level != null)
                        {
                            level = CommonFunctions.GetLevelByElevation(level.Elevation, true, _document);
                            double diff = 0d;
                            if (_currentLevel != null)
                            {
                                diff = level.Elevation - _currentLevel.Elevation;
                            }
                            else
                            {
                                diff = level.Elevation - insertionLevel.Elevation;
                            }
                            if (diff < elevationDiff || (diff > -0.0001 && diff < 0.0001))
                            {
                                elevationDiff = diff;
                                newInsertionLevel = level;
                            }
                        }
                    }
                }
            }
            if (newInsertionLevel != null)
            {
                _foundNewUpperLimit = newInsertionLevel;
            }
        }
    }
}
