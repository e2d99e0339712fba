// Stand-in for Revit's API: spaces placed at a point (Creation.Document.NewSpace(Level, UV)), the vertical limits
// of rooms and spaces (UpperLimit, LimitOffset, BaseOffset) and the rooms of family instances (Room, get_Room,
// FromRoom, ToRoom).
// - A space placed at a point of a level stands at that point (at the level's elevation). Its boundary is the
//   boundary of the room that contains the point just above the level; where there is no room, a square of
//   2 * PlacedSquareHalfSide feet around the point. It gets the Number and Name parameters and those bound to spaces.
// - The limits are the parameters "Upper Limit" (a level's id), "Limit Offset" (ROOM_HEIGHT, as the model file
//   names it) and "Base Offset" (feet). Without them a room or space reads its own level, 10 ft (Revit's default)
//   and 0. As elsewhere in the stand-in, the extent of a room or space is its level up by ROOM_HEIGHT: the upper
//   limit and the base offset are kept but do not move it.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class SpatialElement
    {
        internal const double DefaultLimitOffset = 10.0;

        public Level UpperLimit
        {
            get
            {
                Parameter p = LookupParameter("Upper Limit");
                return p == null ? Level : Document.GetElement(p.AsElementId()) as Level;
            }
            set
            {
                CheckModifiable();
                AddParameter("Upper Limit", BuiltInParameter.INVALID, ParameterType.Invalid, StorageType.ElementId, false).Load(value == null ? ElementId.InvalidElementId : value.Id);
            }
        }

        public double LimitOffset
        {
            get
            {
                Parameter h = get_Parameter(BuiltInParameter.ROOM_HEIGHT);
                return h == null || !h.HasValue ? DefaultLimitOffset : h.AsDouble();
            }
            set
            {
                CheckModifiable();
                (get_Parameter(BuiltInParameter.ROOM_HEIGHT) ?? AddParameter("Limit Offset", BuiltInParameter.ROOM_HEIGHT, ParameterType.Length, StorageType.Double, false)).Load(value);
            }
        }

        public double BaseOffset
        {
            get { Parameter p = LookupParameter("Base Offset"); return p == null ? 0 : p.AsDouble(); }
            set
            {
                CheckModifiable();
                AddParameter("Base Offset", BuiltInParameter.INVALID, ParameterType.Length, StorageType.Double, false).Load(value);
            }
        }
    }

    public partial class FamilyInstance
    {
        /// <summary>The room at the instance's point in the last phase.</summary>
        public Autodesk.Revit.DB.Architecture.Room Room
        {
            get { return get_Room(null); }
        }

        /// <summary>The room at the instance's point that exists in the phase.</summary>
        public Autodesk.Revit.DB.Architecture.Room get_Room(Phase phase)
        {
            XYZ p = LocationPointOrNull;
            return p == null || Document == null ? null : Document.GetRoomAtPoint(p, phase);
        }

        public Autodesk.Revit.DB.Architecture.Room FromRoom
        {
            get { return get_FromRoom(null); }
        }

        public Autodesk.Revit.DB.Architecture.Room ToRoom
        {
            get { return get_ToRoom(null); }
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;
    using Autodesk.Revit.DB.Mechanical;

    public partial class Document
    {
        internal const double PlacedSquareHalfSide = 2.0;

        public Space NewSpace(Level level, UV point)
        {
            document.CheckModifiable();
            double z = level == null ? 0 : level.Elevation;
            Room room = document.GetRoomAtPoint(new XYZ(point.U, point.V, z + 0.01));
            Space space = NewSpace((Phase)null);
            space.levelId = level == null ? ElementId.InvalidElementId : level.Id;
            space.Location = new LocationPoint(space, new XYZ(point.U, point.V, z), 0);
            space.boundary = room != null ? new List<XYZ>(room.boundary) : new List<XYZ>
            {
                new XYZ(point.U - PlacedSquareHalfSide, point.V - PlacedSquareHalfSide, 0),
                new XYZ(point.U + PlacedSquareHalfSide, point.V - PlacedSquareHalfSide, 0),
                new XYZ(point.U + PlacedSquareHalfSide, point.V + PlacedSquareHalfSide, 0),
                new XYZ(point.U - PlacedSquareHalfSide, point.V + PlacedSquareHalfSide, 0),
            };
            space.UpperLimit = level;
            space.LimitOffset = DefaultLimitOffset;
            space.BaseOffset = 0;
            return space;
        }

        private const double DefaultLimitOffset = SpatialElement.DefaultLimitOffset;
    }
}
