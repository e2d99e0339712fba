// Stand-in for Revit's API: the boundary of a room or space (SpatialElement.GetBoundarySegments). The boundary is
// the closed polygon of the model file's Boundary node, one loop of line segments at the level's elevation. The
// stand-in has no finish faces or wall centres, so every SpatialElementBoundaryLocation gives the same loop.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum SpatialElementBoundaryLocation
    {
        Finish = 0,
        Center = 1,
        CoreBoundary = 2,
        CoreCenter = 3,
    }

    public class SpatialElementBoundaryOptions : APIObject
    {
        public SpatialElementBoundaryLocation SpatialElementBoundaryLocation { get; set; }
    }

    public class BoundarySegment : APIObject
    {
        private readonly Curve curve;

        internal BoundarySegment(Curve curve)
        {
            this.curve = curve;
        }

        public Curve Curve { get { return curve; } }

        public Curve GetCurve()
        {
            return curve;
        }
    }

    public partial class SpatialElement
    {
        /// <summary>One loop of segments around the boundary polygon; none when the element has no boundary.</summary>
        public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions options)
        {
            List<IList<BoundarySegment>> loops = new List<IList<BoundarySegment>>();
            if (boundary.Count < 3) return loops;
            double z = Level == null ? 0 : Level.Elevation;
            List<BoundarySegment> loop = new List<BoundarySegment>();
            for (int i = 0; i < boundary.Count; i++)
            {
                XYZ a = boundary[i], b = boundary[(i + 1) % boundary.Count];
                if (a.IsAlmostEqualTo(b)) continue;
                loop.Add(new BoundarySegment(Line.CreateBound(new XYZ(a.X, a.Y, z), new XYZ(b.X, b.Y, z))));
            }
            loops.Add(loop);
            return loops;
        }
    }
}
