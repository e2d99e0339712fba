// Stand-in for Revit's API: what a click at a point picks: the nearest element drawn there in plan (a wall
// within its width, another curve element within a small distance of its line, a point element near its point).
using System.Linq;
using Autodesk.Revit.UI.Selection;

namespace Autodesk.Revit.DB
{
    internal static class PickAtPoint
    {
        private const double Reach = 0.5;

        internal static Element ElementAt(Document document, XYZ point, ISelectionFilter filter)
        {
            XYZ flat = new XYZ(point.X, point.Y, 0);
            Element best = null;
            double bestDistance = double.MaxValue;
            foreach (Element e in document.elements.Values)
            {
                if (filter != null && !filter.AllowElement(e)) continue;
                double distance;
                double reach = Reach;
                LocationCurve lc = e.Location as LocationCurve;
                LocationPoint lp = e.Location as LocationPoint;
                if (lc != null)
                {
                    distance = lc.Curve.Tessellate().Zip(lc.Curve.Tessellate().Skip(1), (a, b) =>
                        Line.CreateBound(new XYZ(a.X, a.Y, 0), new XYZ(b.X, b.Y, 0)).Project(flat).Distance).DefaultIfEmpty(double.MaxValue).Min();
                    Wall wall = e as Wall;
                    if (wall != null && wall.Width / 2 > reach) reach = wall.Width / 2;
                }
                else if (lp != null)
                {
                    distance = new XYZ(lp.Point.X, lp.Point.Y, 0).DistanceTo(flat);
                }
                else
                {
                    continue;
                }
                if (distance <= reach && distance < bestDistance)
                {
                    best = e;
                    bestDistance = distance;
                }
            }
            return best;
        }
    }
}
