// Stand-in for Revit's API: faces of solids (planar rectangles) and where curves cross them. A wall on a
// line is a box: its location line is the middle of its width, from the line's height up by the wall's height.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public abstract class Face : GeometryObject
    {
        public abstract double Area { get; }

        /// <summary>Where the curve crosses the face: Overlap with the points, or Disjoint.</summary>
        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results)
        {
            results = new IntersectionResultArray();
            Line line = curve as Line;
            if (line != null)
            {
                AddCrossing(line, results);
            }
            else
            {
                IList<XYZ> points = curve.Tessellate();
                for (int i = 0; i + 1 < points.Count; i++)
                {
                    if (points[i].DistanceTo(points[i + 1]) > 1e-9) AddCrossing(Line.CreateBound(points[i], points[i + 1]), results);
                }
            }
            if (results.Size == 0)
            {
                results = null;
                return SetComparisonResult.Disjoint;
            }
            return SetComparisonResult.Overlap;
        }

        public SetComparisonResult Intersect(Curve curve)
        {
            IntersectionResultArray results;
            return Intersect(curve, out results);
        }

        internal abstract void AddCrossing(Line line, IntersectionResultArray results);
    }

    /// <summary>A rectangle: from Origin along XVector by its width and along YVector by its height.</summary>
    public class PlanarFace : Face
    {
        private readonly double width;
        private readonly double height;

        internal PlanarFace(XYZ origin, XYZ xVector, XYZ yVector, double width, double height)
        {
            Origin = origin;
            XVector = xVector.Normalize();
            YVector = yVector.Normalize();
            this.width = width;
            this.height = height;
        }

        public XYZ Origin { get; private set; }
        public XYZ XVector { get; private set; }
        public XYZ YVector { get; private set; }
        public XYZ Normal { get { return XVector.CrossProduct(YVector); } }
        public XYZ FaceNormal { get { return Normal; } }
        public override double Area { get { return width * height; } }

        internal override void AddCrossing(Line line, IntersectionResultArray results)
        {
            XYZ p0 = line.Origin;
            XYZ d = line.GetEndPoint(1) - p0;
            double denominator = Normal.DotProduct(d);
            if (Math.Abs(denominator) < 1e-12) return;
            double t = Normal.DotProduct(Origin - p0) / denominator;
            if (line.IsBound && (t < -1e-9 || t > 1 + 1e-9)) return;
            XYZ point = p0 + d * t;
            double u = (point - Origin).DotProduct(XVector);
            double v = (point - Origin).DotProduct(YVector);
            if (u < -1e-9 || u > width + 1e-9 || v < -1e-9 || v > height + 1e-9) return;
            results.items.Add(new IntersectionResult { XYZPoint = point, Parameter = t * d.GetLength(), Distance = 0 });
        }
    }

    public class FaceArray : APIObject, IEnumerable
    {
        internal readonly List<Face> items = new List<Face>();

        public int Size { get { return items.Count; } }
        public bool IsEmpty { get { return items.Count == 0; } }
        public Face get_Item(int index) { return items[index]; }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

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
            if (line != null && wall.Width > 0 && wall.Height > 0)
            {
                XYZ along = line.Direction;
                XYZ across = XYZ.BasisZ.CrossProduct(along).Normalize();
                XYZ corner = line.GetEndPoint(0) - across * (wall.Width / 2);
                solid.AddBox(corner, along, across, XYZ.BasisZ, line.Length, wall.Width, wall.Height);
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
