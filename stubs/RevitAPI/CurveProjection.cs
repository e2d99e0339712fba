// Stand-in for Revit's API: curve projection and intersection results, unbound lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum SetComparisonResult
    {
        LeftEmpty = 2,
        RightEmpty = 4,
        BothEmpty = 6,
        Disjoint = 8,
        Overlap = 16,
        Subset = 32,
        Superset = 64,
        Equal = 128,
    }

    public class IntersectionResult : APIObject
    {
        public XYZ XYZPoint { get; internal set; }
        public double Parameter { get; internal set; }
        public double Distance { get; internal set; }
    }

    public class IntersectionResultArray : APIObject, IEnumerable
    {
        internal readonly List<IntersectionResult> items = new List<IntersectionResult>();

        public int Size { get { return items.Count; } }
        public bool IsEmpty { get { return items.Count == 0; } }
        public IntersectionResult this[int index] { get { return items[index]; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public abstract partial class Curve
    {
        /// <summary>The nearest point of the curve to the point.</summary>
        public IntersectionResult Project(XYZ point)
        {
            Line line = this as Line;
            if (line != null)
            {
                return line.ProjectOnLine(point);
            }
            IList<XYZ> points = Tessellate();
            IntersectionResult best = null;
            double walked = 0;
            for (int i = 0; i + 1 < points.Count; i++)
            {
                double segment = points[i].DistanceTo(points[i + 1]);
                if (segment < 1e-12) continue;
                IntersectionResult r = Line.CreateBound(points[i], points[i + 1]).ProjectOnLine(point);
                if (best == null || r.Distance < best.Distance)
                {
                    best = r;
                    best.Parameter += walked;
                }
                walked += segment;
            }
            return best;
        }

        /// <summary>Where two curves meet: Overlap with the crossing points, or Disjoint; Equal for the same line.</summary>
        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            resultArray = null;
            IntersectionResultArray results = new IntersectionResultArray();
            foreach (Line a in Pieces(this))
            {
                foreach (Line b in Pieces(curve))
                {
                    XYZ da = a.GetEndPoint(1) - a.Origin;
                    XYZ db = b.GetEndPoint(1) - b.Origin;
                    XYZ n = da.CrossProduct(db);
                    if (n.GetLength() < 1e-9 * da.GetLength() * db.GetLength())
                    {
                        if (Pieces(this).Count == 1 && Pieces(curve).Count == 1 && b.Project(a.Origin).Distance < 1e-9 && !a.IsBound && !b.IsBound)
                        {
                            return SetComparisonResult.Equal;
                        }
                        continue;
                    }
                    XYZ w = b.Origin - a.Origin;
                    double ta = w.CrossProduct(db).DotProduct(n) / n.DotProduct(n);
                    double tb = w.CrossProduct(da).DotProduct(n) / n.DotProduct(n);
                    XYZ pa = a.Origin + da * ta;
                    XYZ pb = b.Origin + db * tb;
                    bool inA = !a.IsBound || (ta > -1e-9 && ta < 1 + 1e-9);
                    bool inB = !b.IsBound || (tb > -1e-9 && tb < 1 + 1e-9);
                    if (inA && inB && pa.DistanceTo(pb) < 1e-6 && !results.items.Any(r => r.XYZPoint.DistanceTo(pa) < 1e-9))
                    {
                        results.items.Add(new IntersectionResult { XYZPoint = pa, Parameter = ta * da.GetLength() });
                    }
                }
            }
            if (results.Size == 0) return SetComparisonResult.Disjoint;
            resultArray = results;
            return SetComparisonResult.Overlap;
        }

        public SetComparisonResult Intersect(Curve curve)
        {
            IntersectionResultArray results;
            return Intersect(curve, out results);
        }

        private static List<Line> Pieces(Curve curve)
        {
            if (curve is Line) return new List<Line> { (Line)curve };
            IList<XYZ> points = curve.Tessellate();
            List<Line> lines = new List<Line>();
            for (int i = 0; i + 1 < points.Count; i++)
            {
                if (points[i].DistanceTo(points[i + 1]) > 1e-9) lines.Add(Line.CreateBound(points[i], points[i + 1]));
            }
            return lines;
        }
    }

    public partial class Line
    {
        private bool unbound;

        /// <summary>An endless line through the origin along the direction.</summary>
        public static Line CreateUnbound(XYZ origin, XYZ direction)
        {
            if (direction.GetLength() < 1e-9) throw new Autodesk.Revit.Exceptions.ArgumentException("The direction is zero.");
            return new Line(origin, origin + direction.Normalize()) { unbound = true };
        }

        public override bool IsBound { get { return !unbound; } }

        /// <summary>Makes the line endless (as Curve.MakeUnbound).</summary>
        public void MakeUnbound()
        {
            unbound = true;
        }

        internal IntersectionResult ProjectOnLine(XYZ point)
        {
            XYZ d = GetEndPoint(1) - Origin;
            double t = (point - Origin).DotProduct(d) / d.DotProduct(d);
            if (!unbound) t = Math.Max(0, Math.Min(1, t));
            XYZ p = Origin + d * t;
            return new IntersectionResult { XYZPoint = p, Parameter = t * d.GetLength(), Distance = p.DistanceTo(point) };
        }
    }
}
