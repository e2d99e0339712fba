// Stand-in for Revit's API: the rooms and spaces of family instances and spaces
// (FamilyInstance.Space, get_FromRoom, get_ToRoom; Space.Room; Document.GetSpaceAtPoint by phase).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class FamilyInstance
    {
        /// <summary>How far from the instance's point, along its facing, its from and to rooms are looked for (feet).</summary>
        private const double RoomSideOffset = 1.0;

        private XYZ LocationPointOrNull
        {
            get { LocationPoint p = Location as LocationPoint; return p == null ? null : p.Point; }
        }

        /// <summary>The space at the instance's point.</summary>
        public Autodesk.Revit.DB.Mechanical.Space Space
        {
            get { XYZ p = LocationPointOrNull; return p == null || Document == null ? null : Document.GetSpaceAtPoint(p); }
        }

        /// <summary>The room behind the instance: against its facing.</summary>
        public Autodesk.Revit.DB.Architecture.Room get_FromRoom(Phase phase)
        {
            XYZ p = LocationPointOrNull;
            return p == null || Document == null ? null : Document.GetRoomAtPoint(p - FacingOrientation * RoomSideOffset, phase);
        }

        /// <summary>The room in front of the instance: along its facing.</summary>
        public Autodesk.Revit.DB.Architecture.Room get_ToRoom(Phase phase)
        {
            XYZ p = LocationPointOrNull;
            return p == null || Document == null ? null : Document.GetRoomAtPoint(p + FacingOrientation * RoomSideOffset, phase);
        }
    }

    public partial class Document
    {
        /// <summary>The space at the point that exists in the phase: created in it or in an earlier one.</summary>
        public Autodesk.Revit.DB.Mechanical.Space GetSpaceAtPoint(XYZ point, Phase phase)
        {
            List<Phase> order = Phases.Cast<Phase>().ToList();
            return elements.Values.OfType<Autodesk.Revit.DB.Mechanical.Space>().FirstOrDefault(s =>
                s.IsPointInSpace(point) && (phase == null || s.PhaseCreated == null || order.IndexOf(s.PhaseCreated) <= order.IndexOf(phase)));
        }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public partial class Space
    {
        /// <summary>The room at the space's point.</summary>
        public Autodesk.Revit.DB.Architecture.Room Room
        {
            get
            {
                LocationPoint p = Location as LocationPoint;
                return p == null || Document == null ? null : Document.GetRoomAtPoint(p.Point, PhaseCreated);
            }
        }
    }
}
