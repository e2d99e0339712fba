/*
 * Turns the boundary of a room or space into the corners of the smallest rectangle that encloses
 * it. GetBoundryPoints collects segment end points plus each arc's midpoint and drops
 * near-duplicates. GetRectange wraps those points in a convex hull, makes it counterclockwise and
 * passes it to PolygonXYZ for the rectangle search. GetSpecialGridElement places a family instance
 * at one corner of that rectangle.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Calculate.Polygons
{
    public class PolygonXYZManager
    {
        public List<XYZ> GetSpaceRectangle(SpatialElement spatialElement)
        {
            List<XYZ> boundryPoints = GetBoundryPoints(spatialElement);
            List<XYZ> pointList = new List<XYZ>();

            foreach (XYZ point in boundryPoints)
            {
                if (!pointList.Any(x => XYZComparer.EqualsXYZ(x, point)))
                {
                    pointList.Add(point);
                }
            }

            return GetRectange(pointList, spatialElement.Document);
        }

        /// <summary>
        /// Walks every boundary loop and segment with default boundary options and skips null
        /// segments and curves. The result keeps first-seen order, and no two points in it lie
        /// within 0.0001 of each other on every axis.
        /// </summary>
        public static List<XYZ> GetBoundryPoints(SpatialElement spatialElement)
        {
            List<XYZ> boundryPoints = new List<XYZ>();
            SpatialElementBoundaryOptions options = new SpatialElementBoundaryOptions();
            IList<IList<BoundarySegment>> segments = spatialElement.GetBoundarySegments(options);
            foreach (IList<BoundarySegment> bSegments in segments)
            {
                foreach (BoundarySegment bSegment in bSegments)
                {
                    if (!ReferenceEquals(bSegment, null))
                    {
                        if (!ReferenceEquals(bSegment.Curve, null))
                        {
                            boundryPoints.Add(bSegment.Curve.GetEndPoint(0));
                            boundryPoints.Add(bSegment.Curve.GetEndPoint(1));
                            // With only its end points, an arc would let the hull cut straight
                            // across its chord. Adding the point at normalized parameter 0.5 keeps
                            // the arc's bulge inside the rectangle.
                            if (bSegment.Curve.IsCyclic && bSegment.Curve is Arc)
                            {
                                Arc arc = bSegment.Curve as Arc;
                                if (!ReferenceEquals(arc, null))
                                {
                                    XYZ newp = arc.Evaluate(0.5, true);
                                    boundryPoints.Add(newp);
                                }
                            }
                        }
                    }
                }
            }

            // Adjacent segments share an end point, so each corner arrives twice: for a four-wall
            // room, 8 end points reduce to 4.
            List<XYZ> pointList = new List<XYZ>();

            foreach (XYZ point in boundryPoints)
            {
                if (!pointList.Any(x => XYZComparer.EqualsXYZ(x, point)))
                {
                    pointList.Add(point);
                }
            }

            return pointList;
        }

        private class XYZComparer
        {
            public static bool EqualsXYZ(XYZ a, XYZ b)
            {
                if (IsDoublesEqual(a.X, b.X) && IsDoublesEqual(a.Y, b.Y) && IsDoublesEqual(a.Z, b.Z))
                    return true;

                return false;
            }

            public int GetHashCode(XYZ obj)
            {
                return obj.GetHashCode();
            }

            private static bool IsDoublesEqual(double a, double b)
            {
                // The tolerance is absolute and applies per axis: 1.00005 matches 1.0, but 1.0002
                // does not.
                if (System.Math.Abs(a - b) < 0.0001) return true;
                return false;
            }
        }

        public List<XYZ> GetRectange(List<XYZ> points, Document doc = null)
        {
            points = PolygonXYZ.MakeConvexHull(points);
            PolygonXYZ poly = new PolygonXYZ(points.ToArray());
            poly._document = doc;
            // Reverses a clockwise hull in place, so the rectangle search gets its points
            // counterclockwise.
            if (poly.PolygonIsOrientedClockwise()) System.Array.Reverse(poly.Points);

            XYZ[] recPoints = poly.FindSmallestBoundingRectangle();

            return recPoints.ToList();
        }

        public FamilyInstance GetSpecialGridElement(ExternalCommandData commandData, SpatialElement spatialElement, Reference hostFace)
        {
            List<XYZ> spaceRectangle = GetSpaceRectangle(spatialElement);

            // Sorting by X and then Y makes the first corner the one with the least X, with ties
            // going to the least Y. Of (0,5), (0,2) and (4,1), it picks (0,2).
            spaceRectangle = spaceRectangle.OrderBy(x=>x.X).ThenBy(x=>x.Y).ToList();

            if (spaceRectangle.Count > 0)
            {
                // The symbol is looked up by a fixed id in the active document. If that element is
                // missing or is not a FamilySymbol, or the rectangle is empty, the method returns
                // null. Creating the instance changes the document, so Revit needs an open
                // transaction around this call.
                Element element = commandData.Application.ActiveUIDocument.Document.GetElement(new ElementId(628208));
                if (element != null && element is FamilySymbol)
                {
                    FamilySymbol symbol = element as FamilySymbol;
                    FamilyInstance instance =
                                commandData.Application.ActiveUIDocument.Document.Create.NewFamilyInstance(
                                    hostFace, spaceRectangle[0], new XYZ(), symbol);

                    return instance;
                }
            }

            return null;
        }
    }
}
