// Stand-in for Revit's API: faces (planar rectangles and vertical cylindrical faces, each bounded by one edge
// loop: bottom, end, top, end) and where curves cross them, a wall's side faces, its bounding box and computed
// width, wall joins (walls whose location curves meet at an end, unless joins are disallowed at that end) and
// curve intersections.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Unlike Revit, a wall's side faces here are built from its location curve, base and top
    /// heights and width. Each face is a single-loop planar rectangle or vertical cylindrical band.
    /// Crossings of curves with faces and with other curves are solved analytically, and
    /// curve-to-curve intersection handles only lines and arcs. Wall joins are found by comparing
    /// end-point distances in plan.
    /// </summary>
    public enum ShellLayerType
    {
        Exterior = 0,
        Interior = 1,
    }

    public class CurveArray : APIObject, IEnumerable
    {
        internal readonly List<Curve> items = new List<Curve>();

        public int Size { get { return items.Count; } }
        public bool IsEmpty { get { return items.Count == 0; } }
        public Curve get_Item(int index) { return items[index]; }
        public void Append(Curve curve) { items.Add(curve); }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class Edge : GeometryObject
    {
        private readonly Curve curve;

        internal Edge(Curve curve)
        {
            this.curve = curve;
        }

        public Curve AsCurve() { return curve; }

        public double ApproximateLength { get { return curve.Length; } }
    }

    public class EdgeArray : APIObject, IEnumerable
    {
        internal readonly List<Edge> items = new List<Edge>();

        public int Size { get { return items.Count; } }
        public bool IsEmpty { get { return items.Count == 0; } }
        public Edge this[int index] { get { return items[index]; } }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class EdgeArrayArray : APIObject, IEnumerable
    {
        internal readonly List<EdgeArray> items = new List<EdgeArray>();

        public int Size { get { return items.Count; } }
        public bool IsEmpty { get { return items.Count == 0; } }
        public EdgeArray this[int index] { get { return items[index]; } }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class BoundingBoxUV : APIObject
    {
        internal BoundingBoxUV(UV min, UV max)
        {
            Min = min;
            Max = max;
        }

        public UV Min { get; private set; }
        public UV Max { get; private set; }
    }

    /// <summary>A face bounded by one loop of edges; U runs along its bottom edge, V upwards.</summary>
    public abstract class Face : GeometryObject
    {
        /// <summary>
        /// Every face gets exactly one edge loop. Openings therefore never show up as inner loops,
        /// as they can on Revit faces.
        /// </summary>
        internal Face(IEnumerable<Curve> loop)
        {
            EdgeArray edges = new EdgeArray();
            edges.items.AddRange(loop.Select(c => new Edge(c)));
            EdgeLoops = new EdgeArrayArray();
            EdgeLoops.items.Add(edges);
        }

        public EdgeArrayArray EdgeLoops { get; private set; }

        internal Curve Bottom { get { return EdgeLoops[0][0].AsCurve(); } }

        internal double Height { get { return EdgeLoops[0][1].AsCurve().Length; } }

        public BoundingBoxUV GetBoundingBox()
        {
            return new BoundingBoxUV(new UV(0, 0), new UV(Bottom.Length, Height));
        }

        public virtual XYZ Evaluate(UV point)
        {
            return Bottom.Evaluate(point.U, false) + XYZ.BasisZ * point.V;
        }

        public abstract XYZ ComputeNormal(UV point);

        /// <summary>Where the curve crosses the face: Overlap with the points, or Disjoint (and no results).</summary>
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
                // Other curves are cut into straight chords here. The points found lie on those
                // chords rather than exactly on the curve, as Revit's would.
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

    /// <summary>A rectangle: from Origin along XVector by its width (the bottom edge) and along YVector by its height.</summary>
    public class PlanarFace : Face
    {
        private readonly XYZ normal;

        /// <summary>The normal is XVector x YVector unless one is given.</summary>
        internal PlanarFace(XYZ origin, XYZ xVector, XYZ yVector, double width, double height, XYZ normal = null)
            : base(Rectangle(origin, xVector.Normalize() * width, yVector.Normalize() * height))
        {
            Origin = origin;
            XVector = xVector.Normalize();
            YVector = yVector.Normalize();
            this.normal = normal ?? XVector.CrossProduct(YVector);
        }

        private static IEnumerable<Curve> Rectangle(XYZ o, XYZ x, XYZ y)
        {
            return new Curve[] { Line.CreateBound(o, o + x), Line.CreateBound(o + x, o + x + y), Line.CreateBound(o + x + y, o + y), Line.CreateBound(o + y, o) };
        }

        public XYZ Origin { get; private set; }
        public XYZ XVector { get; private set; }
        public XYZ YVector { get; private set; }
        public XYZ Normal { get { return normal; } }

        public override XYZ ComputeNormal(UV point) { return normal; }

        public override XYZ Evaluate(UV point)
        {
            return Origin + XVector * point.U + YVector * point.V;
        }

        internal override void AddCrossing(Line line, IntersectionResultArray results)
        {
            XYZ p0 = line.Origin;
            XYZ d = line.GetEndPoint(1) - p0;
            double denominator = normal.DotProduct(d);
            // A line parallel to the plane gives no point here, and that includes a line lying in
            // the face. Such a curve comes back Disjoint, whereas Revit reports a curve lying in a
            // face as Subset.
            if (Math.Abs(denominator) < 1e-12) return;
            double t = normal.DotProduct(Origin - p0) / denominator;
            if (line.IsBound && (t < -1e-9 || t > 1 + 1e-9)) return;
            XYZ point = p0 + d * t;
            double u = (point - Origin).DotProduct(XVector);
            double v = (point - Origin).DotProduct(YVector);
            if (u < -1e-9 || u > Bottom.Length + 1e-9 || v < -1e-9 || v > Height + 1e-9) return;
            results.items.Add(new IntersectionResult { XYZPoint = point, Parameter = t * d.GetLength(), Distance = 0 });
        }
    }

    /// <summary>A vertical cylindrical face over its bottom arc.</summary>
    public class CylindricalFace : Face
    {
        private readonly bool outward;

        internal CylindricalFace(IEnumerable<Curve> loop, bool outward) : base(loop)
        {
            this.outward = outward;
        }

        public override XYZ ComputeNormal(UV point)
        {
            Arc arc = (Arc)Bottom;
            XYZ radial = (Bottom.Evaluate(point.U, false) - arc.Center).Normalize();
            return outward ? radial : radial.Negate();
        }

        /// <summary>The line meets the circle in plan; the points within the arc's span and the face's height count.</summary>
        internal override void AddCrossing(Line line, IntersectionResultArray results)
        {
            Arc arc = (Arc)Bottom;
            double z = arc.GetEndPoint(0).Z;
            XYZ p0 = line.Origin;
            XYZ d = line.GetEndPoint(1) - p0;
            double fx = p0.X - arc.Center.X, fy = p0.Y - arc.Center.Y;
            double a = d.X * d.X + d.Y * d.Y, b = fx * d.X + fy * d.Y, c = fx * fx + fy * fy - arc.Radius * arc.Radius;
            double disc = b * b - a * c;
            if (a < 1e-12 || disc < 0) return;
            foreach (double t in new[] { (-b - Math.Sqrt(disc)) / a, (-b + Math.Sqrt(disc)) / a })
            {
                XYZ point = p0 + d * t;
                if (line.IsBound && (t < -1e-9 || t > 1 + 1e-9)) continue;
                if (point.Z < z - 1e-9 || point.Z > z + Height + 1e-9 || !arc.OnArc(new XYZ(point.X, point.Y, arc.Center.Z))) continue;
                if (!results.items.Any(r => r.XYZPoint.IsAlmostEqualTo(point, 1e-9))) results.items.Add(new IntersectionResult { XYZPoint = point, Parameter = t * d.GetLength() });
            }
        }
    }

    public class FaceArray : APIObject, IEnumerable
    {
        internal readonly List<Face> items = new List<Face>();

        public int Size { get { return items.Count; } }
        public bool IsEmpty { get { return items.Count == 0; } }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    /// <summary>A reference to a face of an element.</summary>
    internal class FaceReference : Reference
    {
        internal FaceReference(Element element, Face face) : base(element)
        {
            Face = face;
        }

        internal Face Face { get; private set; }
    }

    public partial class Element
    {
        /// <summary>
        /// Only a FaceReference belonging to this element resolves here; any other reference gives
        /// null. Revit also resolves edge and other geometry references.
        /// </summary>
        public GeometryObject GetGeometryObjectFromReference(Reference reference)
        {
            FaceReference f = reference as FaceReference;
            return f != null && f.ElementId == Id ? f.Face : null;
        }
    }

    public static class HostObjectUtils
    {
        /// <summary>The wall's exterior or interior side face.</summary>
        public static IList<Reference> GetSideFaces(HostObject hostObject, ShellLayerType side)
        {
            Wall wall = hostObject as Wall;
            List<Reference> list = new List<Reference>();
            if (wall != null && wall.Location is LocationCurve) list.Add(new FaceReference(wall, wall.SideFace(side)));
            return list;
        }
    }

    public partial class WallType
    {
        internal override void RefreshComputed()
        {
            SetComputed("Width", BuiltInParameter.WALL_ATTR_WIDTH_PARAM, ParameterType.Length, Width);
            // The system family the type belongs to, as Revit names it.
            SetComputed("Family Name", BuiltInParameter.ALL_MODEL_FAMILY_NAME, ParameterType.Text,
                kind == WallKind.Curtain ? "Curtain Wall" : kind == WallKind.Stacked ? "Stacked Wall" : "Basic Wall", StorageType.String);
        }
    }

    public partial class Wall
    {
        /// <summary>The ends (0, 1) at which joins are disallowed; the model file's "joinDisallowed".</summary>
        internal List<int> joinDisallowed = new List<int>();

        private double ParameterValue(BuiltInParameter parameter)
        {
            Parameter p = get_Parameter(parameter);
            return p == null || p.StorageType != StorageType.Double ? 0 : p.AsDouble();
        }

        /// <summary>The base: the location curve's height plus "Base Offset".</summary>
        internal double BaseZ
        {
            get { return ((LocationCurve)Location).Curve.GetEndPoint(0).Z + ParameterValue(BuiltInParameter.WALL_BASE_OFFSET); }
        }

        /// <summary>The top: the top level's elevation plus "Top Offset", or without a top level the base plus "Unconnected Height".</summary>
        internal double TopZ
        {
            get
            {
                Parameter top = get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE);
                Level level = top == null || top.StorageType != StorageType.ElementId ? null : Document.GetElement(top.AsElementId()) as Level;
                return level != null ? level.ProjectElevation + ParameterValue(BuiltInParameter.WALL_TOP_OFFSET) : BaseZ + Height;
            }
        }

        /// <summary>The location curve moved sideways by the distance (towards Orientation), at the height.</summary>
        internal Curve OffsetCurve(double distance, double z)
        {
            Curve c = ((LocationCurve)Location).Curve;
            Func<XYZ, XYZ> atZ = p => new XYZ(p.X, p.Y, z);
            Arc arc = c as Arc;
            if (arc == null)
            {
                XYZ shift = Orientation * distance;
                return Line.CreateBound(atZ(c.GetEndPoint(0) + shift), atZ(c.GetEndPoint(1) + shift));
            }
            double sign = (c.GetEndPoint(0) + Orientation).DistanceTo(arc.Center) > arc.Radius ? 1 : -1;
            Func<XYZ, XYZ> move = p => atZ(p + (p - arc.Center).Normalize() * (sign * distance));
            return Arc.Create(move(c.GetEndPoint(0)), move(c.GetEndPoint(1)), move(c.Evaluate(0.5, true)));
        }

        /// <summary>
        /// The face is the bare band between BaseZ and TopZ along the offset location curve. Unlike
        /// Revit's wall geometry, it is not trimmed by joins, openings or profile edits.
        /// </summary>
        internal Face SideFace(ShellLayerType side)
        {
            double distance = side == ShellLayerType.Exterior ? Width / 2 : -Width / 2;
            Curve bottom = OffsetCurve(distance, BaseZ);
            Curve top = OffsetCurve(distance, TopZ);
            XYZ b0 = bottom.GetEndPoint(0), b1 = bottom.GetEndPoint(1), t0 = top.GetEndPoint(0), t1 = top.GetEndPoint(1);
            Curve reversedTop = top is Arc ? (Curve)Arc.Create(t1, t0, top.Evaluate(0.5, true)) : Line.CreateBound(t1, t0);
            List<Curve> loop = new List<Curve> { bottom, Line.CreateBound(b1, t1), reversedTop, Line.CreateBound(t0, b0) };
            XYZ normal = side == ShellLayerType.Exterior ? Orientation : Orientation.Negate();
            if (bottom is Arc)
            {
                Arc arc = (Arc)bottom;
                return new CylindricalFace(loop, (arc.GetEndPoint(0) + normal).DistanceTo(arc.Center) > arc.Radius);
            }
            return new PlanarFace(b0, b1 - b0, XYZ.BasisZ, bottom.Length, TopZ - BaseZ, normal);
        }

        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            if (!(Location is LocationCurve)) return null;
            List<XYZ> points = OffsetCurve(Width / 2, BaseZ).Tessellate().Concat(OffsetCurve(-Width / 2, TopZ).Tessellate()).ToList();
            return new BoundingBoxXYZ
            {
                Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z)),
            };
        }
    }

    public static class WallUtils
    {
        /// <summary>
        /// This stub does no range check, so any end value is stored. Revit accepts only 0 and 1 as
        /// the end.
        /// </summary>
        public static void DisallowWallJoinAtEnd(Wall wall, int end)
        {
            wall.CheckModifiable();
            if (!wall.joinDisallowed.Contains(end)) wall.joinDisallowed.Add(end);
        }

        public static void AllowWallJoinAtEnd(Wall wall, int end)
        {
            wall.CheckModifiable();
            wall.joinDisallowed.Remove(end);
        }

        public static bool IsWallJoinAllowedAtEnd(Wall wall, int end)
        {
            return !wall.joinDisallowed.Contains(end);
        }
    }

    public partial class LocationCurve
    {
        private const double JoinTolerance = 1e-4;

        /// <summary>
        /// The walls joined at the end: this wall, and each other wall whose location curve touches that end
        /// point (at one of its own ends, where joins must be allowed too, or along its length), in plan.
        /// </summary>
        public ElementArray get_ElementsAtJoin(int end)
        {
            ElementArray result = new ElementArray();
            Wall wall = owner as Wall;
            if (wall == null) return result;
            result.Append(wall);
            if (wall.joinDisallowed.Contains(end)) return result;
            XYZ point = Flat(curve.GetEndPoint(end));
            foreach (Wall other in wall.Document.elements.Values.OfType<Wall>())
            {
                LocationCurve lc = other.Location as LocationCurve;
                if (other == wall || lc == null) continue;
                bool atEnd = false;
                for (int i = 0; i < 2; i++)
                {
                    if (Flat(lc.curve.GetEndPoint(i)).DistanceTo(point) < JoinTolerance && !other.joinDisallowed.Contains(i)) atEnd = true;
                }
                bool alongLength = lc.curve.Tessellate().Count > 0 && DistanceInPlan(lc.curve, point) < JoinTolerance
                    && Flat(lc.curve.GetEndPoint(0)).DistanceTo(point) >= JoinTolerance && Flat(lc.curve.GetEndPoint(1)).DistanceTo(point) >= JoinTolerance;
                if (atEnd || alongLength) result.Append(other);
            }
            return result;
        }

        private static XYZ Flat(XYZ p)
        {
            return new XYZ(p.X, p.Y, 0);
        }

        private static double DistanceInPlan(Curve c, XYZ point)
        {
            Line line = c as Line;
            if (line != null)
            {
                XYZ a = Flat(line.GetEndPoint(0)), b = Flat(line.GetEndPoint(1));
                double t = Math.Max(0, Math.Min(1, (point - a).DotProduct(b - a) / (b - a).DotProduct(b - a)));
                return (a + (b - a) * t).DistanceTo(point);
            }
            Arc arc = (Arc)c;
            XYZ centre = Flat(arc.Center);
            return arc.OnArc(new XYZ(point.X, point.Y, arc.Center.Z)) ? Math.Abs(centre.DistanceTo(point) - arc.Radius) : double.MaxValue;
        }
    }

    public partial class Arc
    {
        private bool fullCircle;

        /// <summary>A circle in the plane: its start point lies along the plane's X vector.</summary>
        internal Arc(Plane plane, double radius)
            : this(plane.Origin + plane.XVec * radius, plane.Origin - plane.XVec * radius, plane.Origin + plane.YVec * radius)
        {
            end = start;
            fullCircle = true;
            Normal = plane.Normal;
        }

        /// <summary>True when the point (on the circle) lies within the arc's span.</summary>
        internal bool OnArc(XYZ point)
        {
            if (fullCircle) return true;
            double angle = (start - Center).AngleOnPlaneTo(point - Center, Normal);
            return angle <= Sweep + 1e-9 || angle >= 2 * Math.PI - 1e-9;
        }
    }

    public abstract partial class Curve
    {
        public SetComparisonResult Intersect(Curve curve)
        {
            IntersectionResultArray results;
            return Intersect(curve, out results);
        }

        /// <summary>The points where the curves (lines and arcs in one horizontal plane) cross.</summary>
        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results)
        {
            results = new IntersectionResultArray();
            foreach (XYZ p in CrossPoints(this, curve).Where(p => Contains(this, p) && Contains(curve, p)))
            {
                if (!results.items.Any(r => r.XYZPoint.IsAlmostEqualTo(p, 1e-9))) results.items.Add(new IntersectionResult { XYZPoint = p });
            }
            if (results.Size > 0) return SetComparisonResult.Overlap;
            results = null;
            return SetComparisonResult.Disjoint;
        }

        private static bool Contains(Curve c, XYZ p)
        {
            Line line = c as Line;
            if (line != null)
            {
                if (!line.IsBound) return true;
                double t = (p - line.GetEndPoint(0)).DotProduct(line.Direction);
                return t >= -1e-9 && t <= line.Length + 1e-9;
            }
            return ((Arc)c).OnArc(p);
        }

        private static IEnumerable<XYZ> CrossPoints(Curve a, Curve b)
        {
            if (a is Arc && b is Line) return CrossPoints(b, a);
            Line la = a as Line, lb = b as Line;
            if (la != null && lb != null)
            {
                // Only X and Y enter the solve, so lines that cross in plan give a point even when
                // they pass at different heights. The point lies on this line. Revit tests the
                // intersection in 3D.
                XYZ d1 = la.Direction, d2 = lb.Direction, w = lb.Origin - la.Origin;
                double den = d1.X * d2.Y - d1.Y * d2.X;
                // Parallel lines give no point, including collinear lines that overlap, so they
                // come back Disjoint. Revit reports overlapping collinear lines as Equal, Subset
                // or Superset.
                if (Math.Abs(den) < 1e-12) return new XYZ[0];
                double t = (w.X * d2.Y - w.Y * d2.X) / den;
                return new[] { la.Origin + d1 * t };
            }
            if (la != null)
            {
                Arc circle = (Arc)b;
                XYZ d = la.Direction, f = la.Origin - circle.Center;
                double bq = f.DotProduct(d), cq = f.DotProduct(f) - circle.Radius * circle.Radius, disc = bq * bq - cq;
                if (disc < -1e-12) return new XYZ[0];
                double s = Math.Sqrt(Math.Max(0, disc));
                return new[] { la.Origin + d * (-bq - s), la.Origin + d * (-bq + s) };
            }
            Arc c1 = (Arc)a, c2 = (Arc)b;
            XYZ between = c2.Center - c1.Center;
            double dist = between.GetLength();
            if (dist < 1e-12 || dist > c1.Radius + c2.Radius + 1e-9 || dist < Math.Abs(c1.Radius - c2.Radius) - 1e-9) return new XYZ[0];
            double along = (dist * dist + c1.Radius * c1.Radius - c2.Radius * c2.Radius) / (2 * dist);
            double h = Math.Sqrt(Math.Max(0, c1.Radius * c1.Radius - along * along));
            XYZ u = between / dist, across = XYZ.BasisZ.CrossProduct(u);
            XYZ m = c1.Center + u * along;
            return new[] { m + across * h, m - across * h };
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Application
    {
        public Line NewLineUnbound(XYZ origin, XYZ direction)
        {
            return Line.CreateUnbound(origin, direction);
        }

        /// <summary>An arc of the circle in the plane between the angles (from the plane's X vector); 0 to 2 pi gives the full circle.</summary>
        public Arc NewArc(Plane plane, double radius, double startAngle, double endAngle)
        {
            if (endAngle - startAngle >= 2 * System.Math.PI - 1e-9) return new Arc(plane, radius);
            System.Func<double, XYZ> at = a => plane.Origin + (plane.XVec * System.Math.Cos(a) + plane.YVec * System.Math.Sin(a)) * radius;
            return Arc.Create(at(startAngle), at(endAngle), at((startAngle + endAngle) / 2));
        }
    }
}
