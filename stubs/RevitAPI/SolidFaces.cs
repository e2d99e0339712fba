// Stand-in for Revit's API: the faces of solids. A wall on a line is a box: its location line is the middle of
// its width, from its base up to its top.
namespace Autodesk.Revit.DB
{
    public partial class Solid
    {
        private readonly FaceArray faces = new FaceArray();

        public FaceArray Faces { get { return faces; } }

        /// <summary>A wall's solid; a wall on a line gets the six faces of its box.</summary>
        internal static Solid OfWall(Wall wall, double volume)
        {
            Solid solid = new Solid(volume);
            LocationCurve lc = wall.Location as LocationCurve;
            Line line = lc == null ? null : lc.Curve as Line;
            if (line != null && wall.Width > 0 && wall.TopZ > wall.BaseZ)
            {
                XYZ along = line.Direction;
                XYZ across = XYZ.BasisZ.CrossProduct(along).Normalize();
                XYZ start = line.GetEndPoint(0);
                XYZ corner = new XYZ(start.X, start.Y, wall.BaseZ) - across * (wall.Width / 2);
                solid.AddBox(corner, along, across, XYZ.BasisZ, line.Length, wall.Width, wall.TopZ - wall.BaseZ);
            }
            return solid;
        }

        /// <summary>The faces of a box from a corner along three perpendicular unit vectors.</summary>
        internal void AddBox(XYZ corner, XYZ a, XYZ b, XYZ c, double la, double lb, double lc)
        {
            XYZ far = corner + a * la + b * lb + c * lc;
            faces.items.Add(new PlanarFace(corner, b, a, lb, la));
            faces.items.Add(new PlanarFace(corner, a, c, la, lc));
            faces.items.Add(new PlanarFace(corner, c, b, lc, lb));
            faces.items.Add(new PlanarFace(far, a.Negate(), b.Negate(), la, lb));
            faces.items.Add(new PlanarFace(far, c.Negate(), a.Negate(), lc, la));
            faces.items.Add(new PlanarFace(far, b.Negate(), c.Negate(), lb, lc));
        }
    }
}
