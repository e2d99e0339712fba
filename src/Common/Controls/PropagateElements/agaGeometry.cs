using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.PropagateElements
{
    /// <summary>
    /// Line helpers for the propagation commands.
    /// </summary>
    public static class agaGeometry
    {
        private const double Tolerance = 1e-6;

        /// <summary>
        /// The element's location line, or null when its location is a point or a curve other than a line.
        /// </summary>
        public static Line GetLocationCurveLine(Autodesk.Revit.ApplicationServices.Application application, Element element)
        {
            LocationCurve locationCurve = element.Location as LocationCurve;
            if (locationCurve == null)
                return null;
            return locationCurve.Curve as Line;
        }

        /// <summary>
        /// Where two bounded lines cross in plan (the Z of the point is taken on the first line).
        /// The result is Equal when the lines share that point, and Disjoint (with null returned)
        /// when they are parallel or cross outside either line.
        /// </summary>
        public static XYZ GetLinesIntersectionPoint(Line line1, Line line2, ref SetComparisonResult result)
        {
            result = SetComparisonResult.Disjoint;
            XYZ p = line1.get_EndPoint(0);
            XYZ r = line1.get_EndPoint(1) - p;
            XYZ q = line2.get_EndPoint(0);
            XYZ s = line2.get_EndPoint(1) - q;
            double denominator = r.X * s.Y - r.Y * s.X;
            if (System.Math.Abs(denominator) < Tolerance)
                return null;
            double t = ((q.X - p.X) * s.Y - (q.Y - p.Y) * s.X) / denominator;
            double u = ((q.X - p.X) * r.Y - (q.Y - p.Y) * r.X) / denominator;
            double tolerance1 = Tolerance / System.Math.Max(r.GetLength(), Tolerance);
            double tolerance2 = Tolerance / System.Math.Max(s.GetLength(), Tolerance);
            if (t < -tolerance1 || t > 1 + tolerance1 || u < -tolerance2 || u > 1 + tolerance2)
                return null;
            result = SetComparisonResult.Equal;
            return p + r * t;
        }
    }
}
