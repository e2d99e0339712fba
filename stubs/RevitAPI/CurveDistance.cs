// Stand-in for Revit's API: unbound lines (Line.CreateUnbound, Creation.Application.NewLineUnbound) and the distance
// from a point to a curve (Curve.Distance, Curve.Project).
using System;

namespace Autodesk.Revit.DB
{
    public abstract partial class Curve
    {
        /// <summary>The distance from the point to the nearest point of the curve.</summary>
        public double Distance(XYZ point)
        {
            return Project(point).Distance;
        }

        /// <summary>The nearest point of the curve; lines exactly, other curves on a fine tessellation.</summary>
        public virtual IntersectionResult Project(XYZ point)
        {
            const int steps = 1024;
            XYZ best = Evaluate(0, true);
            double bestT = 0;
            for (int i = 1; i <= steps; i++)
            {
                XYZ p = Evaluate(i / (double)steps, true);
                if (p.DistanceTo(point) < best.DistanceTo(point))
                {
                    best = p;
                    bestT = i / (double)steps;
                }
            }
            return new IntersectionResult(best, bestT, best.DistanceTo(point));
        }
    }

    public partial class Line
    {
        private bool unbound;

        /// <summary>A line without ends through the origin along the direction.</summary>
        public static Line CreateUnbound(XYZ origin, XYZ direction)
        {
            if (direction.IsZeroLength()) throw new Autodesk.Revit.Exceptions.ArgumentException("The direction is zero.");
            Line line = new Line(origin, origin + direction.Normalize());
            line.unbound = true;
            return line;
        }

        public override bool IsBound { get { return !unbound; } }

        public override IntersectionResult Project(XYZ point)
        {
            XYZ start = GetEndPoint(0), end = GetEndPoint(1);
            double length = start.DistanceTo(end);
            double t = (point - start).DotProduct(end - start) / (length * length);
            if (!unbound) t = Math.Max(0, Math.Min(1, t));
            XYZ p = start + (end - start) * t;
            return new IntersectionResult(p, t * length, p.DistanceTo(point));
        }
    }

    public class IntersectionResult : APIObject
    {
        internal IntersectionResult(XYZ point, double parameter, double distance)
        {
            XYZPoint = point;
            Parameter = parameter;
            Distance = distance;
        }

        public XYZ XYZPoint { get; private set; }
        public double Parameter { get; private set; }
        public double Distance { get; private set; }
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
    }
}
