/*
 * GetRoomsWalls is the only public entry. It collects the rooms from the selection and the
 * candidate walls once, then walks every boundary loop of each room. Each straight segment is
 * matched by IsAlong to the first wall it runs along, and GetHeight and GetOpeningsArea give that
 * segment's height and opening area. A room's rows are held back until all of its segments are
 * known, then given the room totals and added to the table. The finished table replaces any table
 * of the same name in the DataSet. Lengths, heights and areas stay in Revit internal units.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.RoomData.HellperClasses
{
    /// <summary>
    /// The walls around rooms: one row per boundary segment of a room that lies along a wall, with
    /// the segment's length, the height it is calculated with, gross and net (less doors and
    /// windows) wall area, the wall's material and id, and the room's own data.
    /// </summary>
    public static class RoomWalls
    {
        /// <summary>
        /// Used both to name the new table and to find an older one to replace.
        /// </summary>
        public const string RoomCurvesTableName = "RoomCurves";

        /// <summary>
        /// In internal length units; it widens the width and end checks so that segments lying
        /// exactly on a wall face or end still match.
        /// </summary>
        private const double Tolerance = 0.01;

        /// <summary>
        /// Fills the table "RoomCurves" of ds for the rooms among the selection's "ElementObject"
        /// rows. The height is the room's (Room), the lower of room and wall (LessWall) or the
        /// ceiling's above the room's level (CeilingHeight, the room's without a ceiling). With
        /// curtainWallAsWindow curtain walls count wholly as openings. wallIds, when given, limits
        /// the walls looked at; withRoomData adds room name, level, department, area and volume.
        /// False when the selection holds no room.
        /// </summary>
        public static bool GetRoomsWalls(ExternalCommandData commandData, ref DataSet ds, ref DataTable selection, WallCalculationMetod method, bool curtainWallAsWindow, bool subtractOpenings, ICollection<ElementId> wallIds, bool withRoomData)
        {
            Document document = commandData.Application.ActiveUIDocument.Document;
            // Rows whose ElementObject is not a Room are skipped without notice.
            List<Room> rooms = selection.Rows.Cast<DataRow>().Select(r => r["ElementObject"] as Room).Where(r => r != null).ToList();
            if (rooms.Count == 0)
                return false;

            // Collected once for all rooms; a null wallIds means every wall in the document is a
            // candidate.
            List<Wall> walls = new FilteredElementCollector(document).OfClass(typeof(Wall)).Cast<Wall>()
                .Where(w => wallIds == null || wallIds.Contains(w.Id)).ToList();

            DataTable table = CreateTable();
            foreach (Room room in rooms)
            {
                // 0 when the room has no such double parameter, which gives zero heights and areas
                // under the default method.
                double roomHeight = GetParameterDouble(room, BuiltInParameter.ROOM_HEIGHT);
                // Counts every straight segment, including those along no wall, so it can exceed
                // the summed Length of the room's rows.
                double perimeter = 0;
                List<DataRow> roomRows = new List<DataRow>();
                foreach (IList<BoundarySegment> loop in room.GetBoundarySegments(new SpatialElementBoundaryOptions()))
                {
                    foreach (BoundarySegment segment in loop)
                    {
                        // Curved segments are left out of both the perimeter and the rows.
                        Line line = segment.GetCurve() as Line;
                        if (line == null)
                            continue;
                        perimeter += line.Length;
                        // Only the first matching wall is used, so a segment never yields more
                        // than one row.
                        Wall wall = walls.FirstOrDefault(w => IsAlong(w, line));
                        if (wall == null)
                            continue;
                        double height = GetHeight(document, room, wall, roomHeight, method);
                        double gross = line.Length * height;
                        double openings = 0;
                        // The curtain rule takes precedence over subtractOpenings: the whole gross
                        // area counts as opening, so the net area is 0.
                        if (curtainWallAsWindow && wall.WallType.Kind == WallKind.Curtain)
                            openings = gross;
                        else if (subtractOpenings)
                            openings = GetOpeningsArea(document, wall, line);
                        DataRow row = table.NewRow();
                        row["RoomObject"] = room;
                        row["RoomId"] = room.Id.IntegerValue;
                        row["RoomNumber"] = room.Number;
                        row["RoomUnboundedHeight"] = roomHeight;
                        row["Length"] = line.Length;
                        row["CalculatingHeigth"] = height;
                        row["AreaBruttoS"] = gross;
                        // Clamped so that openings larger than the gross area give 0; for example,
                        // gross 10 and openings 12 give 0, not -2.
                        row["AreaNettoS"] = Math.Max(0, gross - openings);
                        row["Material"] = GetMaterialName(document, wall);
                        row["WallId"] = wall.Id.IntegerValue;
                        roomRows.Add(row);
                    }
                }
                // Room totals are known only after all of the room's segments, so they are filled
                // in here. For example, segments 3 × 2.5 and 4 × 2.5 give AreaBruttoS 7.5 and 10,
                // and both rows get AreaBrutto 17.5. Summing AreaBrutto over rows therefore counts
                // a room more than once.
                foreach (DataRow row in roomRows)
                {
                    row["Perimeter"] = perimeter;
                    row["AreaBrutto"] = roomRows.Sum(r => (double)r["AreaBruttoS"]);
                    row["AreaNetto"] = roomRows.Sum(r => (double)r["AreaNettoS"]);
                    table.Rows.Add(row);
                }
            }
            // Otherwise the room name, level, department, area and volume columns stay empty;
            // RoomObject is the key column for filling them.
            if (withRoomData)
                RoomsDataUtil.SetDataTableWithRoomData(new[] { document }, ref table, "RoomObject", new[] { "RoomName", "RoomLevel", "RoomDepartment", "RoomArea", "RoomVolume" });

            // Removing the old table first lets repeated calls succeed, since a DataSet rejects a
            // second table with the same name.
            if (ds.Tables.Contains(RoomCurvesTableName))
                ds.Tables.Remove(RoomCurvesTableName);
            ds.Tables.Add(table);
            return true;
        }

        private static DataTable CreateTable()
        {
            DataTable table = new DataTable(RoomCurvesTableName);
            // Holds the Room element itself; callers use it as a lookup key and hide it from
            // display.
            table.Columns.Add("RoomObject", typeof(Element));
            table.Columns.Add("RoomId", typeof(int));
            table.Columns.Add("RoomNumber", typeof(string));
            table.Columns.Add("RoomName", typeof(string));
            table.Columns.Add("RoomLevel", typeof(string));
            table.Columns.Add("RoomDepartment", typeof(string));
            table.Columns.Add("RoomArea", typeof(double));
            table.Columns.Add("RoomVolume", typeof(double));
            table.Columns.Add("RoomUnboundedHeight", typeof(double));
            table.Columns.Add("Perimeter", typeof(double));
            table.Columns.Add("AreaBrutto", typeof(double));
            table.Columns.Add("AreaNetto", typeof(double));
            table.Columns.Add("Length", typeof(double));
            table.Columns.Add("CalculatingHeigth", typeof(double));
            table.Columns.Add("AreaBruttoS", typeof(double));
            table.Columns.Add("AreaNettoS", typeof(double));
            table.Columns.Add("Material", typeof(string));
            table.Columns.Add("WallId", typeof(int));
            return table;
        }

        /// <summary>
        /// The segment lies along the wall: parallel to its location line, its middle within half
        /// the wall's width of it.
        /// </summary>
        private static bool IsAlong(Wall wall, Line segment)
        {
            LocationCurve location = wall.Location as LocationCurve;
            Line wallLine = location == null ? null : location.Curve as Line;
            // Only walls located on a straight line can match; arc walls never do.
            if (wallLine == null)
                return false;
            XYZ a = wallLine.get_EndPoint(0), b = wallLine.get_EndPoint(1);
            XYZ wallDirection = new XYZ(b.X - a.X, b.Y - a.Y, 0).Normalize();
            XYZ s0 = segment.get_EndPoint(0), s1 = segment.get_EndPoint(1);
            XYZ segmentDirection = new XYZ(s1.X - s0.X, s1.Y - s0.Y, 0).Normalize();
            // Directions are compared in plan with Z dropped; a dot product of +1 or -1 counts as
            // parallel, so segments drawn in either direction match.
            if (Math.Abs(Math.Abs(wallDirection.DotProduct(segmentDirection)) - 1) > 1e-6)
                return false;
            // Both measures are taken from the wall line's start. For a wall from (0,0) to (10,0),
            // 1 thick, a segment from (2,0.5) to (6,0.5) has its middle at (4,0.5): along 4 and
            // across 0.5, which is no more than 0.51, so it matches.
            XYZ middle = new XYZ((s0.X + s1.X) / 2 - a.X, (s0.Y + s1.Y) / 2 - a.Y, 0);
            double along = middle.DotProduct(wallDirection);
            // The 2D cross product with the unit direction gives the perpendicular distance from
            // the wall line.
            double across = Math.Abs(middle.X * wallDirection.Y - middle.Y * wallDirection.X);
            return across <= wall.Width / 2 + Tolerance && along >= -Tolerance && along <= wallLine.Length + Tolerance;
        }

        private static double GetHeight(Document document, Room room, Wall wall, double roomHeight, WallCalculationMetod method)
        {
            switch (method)
            {
                case WallCalculationMetod.LessWall:
                    // Reads the wall's own height parameter; when it is missing or 0, the room
                    // height is used. With a room height of 3 and a wall height of 2.7, the result
                    // is 2.7.
                    double wallHeight = GetParameterDouble(wall, BuiltInParameter.WALL_USER_HEIGHT_PARAM);
                    return wallHeight > 0 ? Math.Min(roomHeight, wallHeight) : roomHeight;
                case WallCalculationMetod.CeilingHeight:
                    double? ceiling = GetCeilingHeight(document, room);
                    // Falls back to the room height when no ceiling on the room's level passes the
                    // checks.
                    return ceiling ?? roomHeight;
                default:
                    return roomHeight;
            }
        }

        /// <summary>The lowest "Height Offset From Level" of the ceilings on the room's level over the room.</summary>
        private static double? GetCeilingHeight(Document document, Room room)
        {
            double? lowest = null;
            foreach (Ceiling ceiling in new FilteredElementCollector(document).OfClass(typeof(Ceiling)).Cast<Ceiling>())
            {
                // Only ceilings on the same level as the room are considered.
                if (ceiling.LevelId != room.LevelId)
                    continue;
                BoundingBoxXYZ box = ceiling.get_BoundingBox(null);
                BoundingBoxXYZ roomBox = room.get_BoundingBox(null);
                if (box != null && roomBox != null)
                {
                    // The room's bounding-box centre must lie inside the ceiling's box in plan; if
                    // either box is missing, the ceiling is not filtered by position.
                    double x = (roomBox.Min.X + roomBox.Max.X) / 2, y = (roomBox.Min.Y + roomBox.Max.Y) / 2;
                    if (x < box.Min.X || x > box.Max.X || y < box.Min.Y || y > box.Max.Y)
                        continue;
                }
                // Found by its parameter name; the lowest offset among the matching ceilings is
                // kept.
                Parameter offset = ceiling.LookupParameter("Height Offset From Level");
                if (offset != null && (lowest == null || offset.AsDouble() < lowest))
                    lowest = offset.AsDouble();
            }
            return lowest;
        }

        /// <summary>Width × height of the doors and windows in the wall whose point lies on the segment.</summary>
        private static double GetOpeningsArea(Document document, Wall wall, Line segment)
        {
            double area = 0;
            foreach (ElementId id in wall.FindInserts(true, false, false, false))
            {
                FamilyInstance insert = document.GetElement(id) as FamilyInstance;
                LocationPoint point = insert == null ? null : insert.Location as LocationPoint;
                // The insert's point is moved to the segment's height and projected onto the
                // segment. Inserts farther than half the wall width plus the tolerance belong to
                // another part of the wall. Inserts that are not door or window family instances
                // with a location point are skipped.
                if (point == null || segment.Project(new XYZ(point.Point.X, point.Point.Y, segment.get_EndPoint(0).Z)).Distance > wall.Width / 2 + Tolerance || insert.Category == null
                    || (insert.Category.Id.IntegerValue != (int)BuiltInCategory.OST_Doors && insert.Category.Id.IntegerValue != (int)BuiltInCategory.OST_Windows))
                    continue;
                // Width × height; an insert with no positive size adds 0.
                area += GetSize(document, insert, BuiltInParameter.FAMILY_WIDTH_PARAM, BuiltInParameter.WINDOW_WIDTH)
                    * GetSize(document, insert, BuiltInParameter.FAMILY_HEIGHT_PARAM, BuiltInParameter.WINDOW_HEIGHT);
            }
            return area;
        }

        /// <summary>The door's or the window's size, from the instance or else its type.</summary>
        private static double GetSize(Document document, FamilyInstance instance, BuiltInParameter doorParameter, BuiltInParameter windowParameter)
        {
            // The instance is tried before its type, and the first positive value wins; for each,
            // the larger of the door and window parameters is taken.
            foreach (Element element in new Element[] { instance, instance.Symbol })
            {
                double value = element == null ? 0 : Math.Max(GetParameterDouble(element, doorParameter), GetParameterDouble(element, windowParameter));
                if (value > 0)
                    return value;
            }
            return 0;
        }

        private static double GetParameterDouble(Element element, BuiltInParameter builtInParameter)
        {
            Parameter parameter = element.get_Parameter(builtInParameter);
            // A missing parameter, or one not stored as a double, reads as 0, which callers treat
            // as no value.
            return parameter != null && parameter.StorageType == StorageType.Double ? parameter.AsDouble() : 0;
        }

        /// <summary>The material of the wall type's first (exterior) layer.</summary>
        private static string GetMaterialName(Document document, Wall wall)
        {
            CompoundStructure structure = wall.WallType.GetCompoundStructure();
            // Walls without a compound structure or layers get an empty material name.
            if (structure == null || structure.LayerCount == 0)
                return string.Empty;
            Element material = document.GetElement(structure.GetMaterialId(0));
            // If layer 0's material id does not resolve to an element, the name is empty.
            return material == null ? string.Empty : material.Name;
        }
    }
}
