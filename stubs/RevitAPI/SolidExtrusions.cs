// Stand-in for Revit's API: extruded solids (GeometryCreationUtilities, CurveLoop), the solids of family
// instances and MEP curves, and the ElementIntersectsSolidFilter.
// - An extrusion keeps its profile (the curve loop's tessellated points) and its direction and depth.
// - A family instance's solid is its bounding box (BoundingBoxes.cs) as a box turned with the instance; a MEP
//   curve's is a box around its location line as wide as its diameter (RBS_PIPE_DIAMETER_PARAM, 0.1 ft without one).
// - The filter passes an element when one of its solids (or, without solids, its bounding box) meets the
//   filter's solid: vertical extrusions are tested exactly in plan (convex profiles, separating axes) and by
//   their height range; other solids by their axis-aligned boxes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class CurveLoop : APIObject, IEnumerable<Curve>
    {
        private readonly List<Curve> curves = new List<Curve>();

        public void Append(Curve curve)
        {
            curves.Add(curve);
        }

        public IEnumerator<Curve> GetEnumerator()
        {
            return curves.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public static class GeometryCreationUtilities
    {
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist)
        {
            List<XYZ> profile = new List<XYZ>();
            foreach (CurveLoop loop in profileLoops.Take(1))
            {
                foreach (Curve c in loop)
                {
                    IList<XYZ> points = c.Tessellate();
                    profile.AddRange(points.Take(points.Count - 1));
                }
            }
            return Solid.Extrusion(profile, extrusionDir.Normalize(), extrusionDist);
        }
    }

    public partial class Solid
    {
        internal List<XYZ> Profile { get; private set; }
        internal XYZ Direction { get; private set; }
        internal double Depth { get; private set; }

        internal static Solid Extrusion(List<XYZ> profile, XYZ direction, double depth)
        {
            double area = 0;
            for (int i = 0; i < profile.Count; i++)
            {
                XYZ a = profile[i], b = profile[(i + 1) % profile.Count];
                area += a.X * b.Y - b.X * a.Y;
            }
            return new Solid(Math.Abs(area) / 2 * depth) { Profile = profile, Direction = direction, Depth = depth };
        }

        internal bool IsVerticalExtrusion
        {
            get { return Profile != null && Profile.Count > 2 && Math.Abs(Math.Abs(Direction.Z) - 1) < 1e-9; }
        }

        internal BoundingBoxXYZ Box
        {
            get
            {
                if (Profile == null || Profile.Count == 0) return null;
                return Element.BoxAround(Profile.Concat(Profile.Select(p => p + Direction * Depth)));
            }
        }

        /// <summary>The solid's Z range and plan outline, for vertical extrusions; its box's otherwise.</summary>
        internal void Plan(out List<XYZ> outline, out double zMin, out double zMax)
        {
            if (IsVerticalExtrusion)
            {
                outline = Profile;
                double z0 = Profile[0].Z, z1 = z0 + Direction.Z * Depth;
                zMin = Math.Min(z0, z1);
                zMax = Math.Max(z0, z1);
                return;
            }
            BoxPlan(Box, out outline, out zMin, out zMax);
        }

        internal static void BoxPlan(BoundingBoxXYZ b, out List<XYZ> outline, out double zMin, out double zMax)
        {
            outline = new List<XYZ> { b.Min, new XYZ(b.Max.X, b.Min.Y, 0), b.Max, new XYZ(b.Min.X, b.Max.Y, 0) };
            zMin = b.Min.Z;
            zMax = b.Max.Z;
        }

        internal bool Meets(List<XYZ> outline, double zMin, double zMax)
        {
            List<XYZ> mine;
            double myMin, myMax;
            Plan(out mine, out myMin, out myMax);
            if (myMax < zMin || zMax < myMin) return false;
            return !Separated(mine, outline) && !Separated(outline, mine);
        }

        /// <summary>True when one of a's edge normals separates the convex outlines in plan.</summary>
        private static bool Separated(List<XYZ> a, List<XYZ> b)
        {
            for (int i = 0; i < a.Count; i++)
            {
                XYZ p = a[i], q = a[(i + 1) % a.Count];
                double nx = q.Y - p.Y, ny = p.X - q.X;
                if (Math.Abs(nx) < 1e-12 && Math.Abs(ny) < 1e-12) continue;
                double aMin = a.Min(v => v.X * nx + v.Y * ny), aMax = a.Max(v => v.X * nx + v.Y * ny);
                double bMin = b.Min(v => v.X * nx + v.Y * ny), bMax = b.Max(v => v.X * nx + v.Y * ny);
                if (aMax < bMin - 1e-9 || bMax < aMin - 1e-9) return true;
            }
            return false;
        }
    }

    public class ElementIntersectsSolidFilter : ElementSlowFilter, IDisposable
    {
        private readonly Solid solid;

        public ElementIntersectsSolidFilter(Solid solid)
        {
            this.solid = solid;
        }

        internal override bool Passes(Element e)
        {
            List<Solid> solids = new List<Solid>();
            GeometryElement g = e.get_Geometry(new Options());
            if (g != null) solids.AddRange(g.OfType<Solid>().Where(s => s.Profile != null));
            List<XYZ> outline;
            double zMin, zMax;
            if (solids.Count == 0)
            {
                BoundingBoxXYZ box = e.get_BoundingBox(null);
                if (box == null) return false;
                Solid.BoxPlan(box, out outline, out zMin, out zMax);
                return solid.Meets(outline, zMin, zMax);
            }
            foreach (Solid s in solids)
            {
                s.Plan(out outline, out zMin, out zMax);
                if (solid.Meets(outline, zMin, zMax)) return true;
            }
            return false;
        }

        public void Dispose() { }
    }

    public partial class FilteredElementCollector : IDisposable
    {
        public void Dispose() { }
    }

    public partial class FamilyInstance
    {
        /// <summary>One solid: the instance's box, turned with it.</summary>
        public override GeometryElement get_Geometry(Options options)
        {
            BoundingBoxXYZ box = get_BoundingBox(null);
            if (box == null) return null;
            GeometryElement g = new GeometryElement();
            g.Objects.items.Add(Solid.Extrusion(new List<XYZ> { box.Min, new XYZ(box.Max.X, box.Min.Y, box.Min.Z),
                new XYZ(box.Max.X, box.Max.Y, box.Min.Z), new XYZ(box.Min.X, box.Max.Y, box.Min.Z) }, XYZ.BasisZ, box.Max.Z - box.Min.Z));
            return g;
        }
    }

    public partial class MEPCurve
    {
        private double Size
        {
            get
            {
                Parameter p = get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                return p != null && p.HasValue && p.AsDouble() > 0 ? p.AsDouble() : 0.1;
            }
        }

        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            LocationCurve lc = Location as LocationCurve;
            if (lc == null) return null;
            double r = Size / 2;
            XYZ a = lc.Curve.GetEndPoint(0), b = lc.Curve.GetEndPoint(1);
            return BoxAround(new[] { a - new XYZ(r, r, r), a + new XYZ(r, r, r), b - new XYZ(r, r, r), b + new XYZ(r, r, r) });
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Application
    {
        /// <summary>The arc about the center from startAngle to endAngle, measured from xAxis towards yAxis.</summary>
        public Arc NewArc(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            Func<double, XYZ> at = t => center + xAxis * (radius * Math.Cos(t)) + yAxis * (radius * Math.Sin(t));
            return Arc.Create(at(startAngle), at(endAngle), at((startAngle + endAngle) / 2));
        }
    }
}
