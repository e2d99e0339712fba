using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    /// <summary>
    /// Geometry helpers on element locations, curves and points.
    /// </summary>
    public static partial class MyGeometry
    {
        /// <summary>
        /// Draws a model line between the points on a sketch plane through them: horizontal lines on a
        /// horizontal plane, others on the vertical plane that holds them. Needs an open transaction.
        /// </summary>
        public static ModelLine DrawLine(Document document, XYZ start, XYZ end)
        {
            XYZ direction = (end - start).Normalize();
            XYZ normal = direction.CrossProduct(XYZ.BasisZ);
            normal = normal.IsZeroLength() ? XYZ.BasisX : direction.CrossProduct(normal).Normalize();
            if (System.Math.Abs(direction.Z) < 1e-9)
            {
                normal = XYZ.BasisZ;
            }
            Plane plane = document.Application.Create.NewPlane(normal, start);
            SketchPlane sketchPlane = document.Create.NewSketchPlane(plane);
            return document.Create.NewModelCurve(document.Application.Create.NewLineBound(start, end), sketchPlane) as ModelLine;
        }

        public static XYZ GetLocationPointPoint(this Element element)
        {
            LocationPoint lp = element.Location as LocationPoint;
            return lp == null ? null : lp.Point;
        }

        public static LocationCurve GetLocationCurve(Element element)
        {
            return element.Location as LocationCurve;
        }

        public static Curve GetLocationCurveCurve(Element element)
        {
            LocationCurve lc = GetLocationCurve(element);
            return lc == null ? null : lc.Curve;
        }

        public static XYZ GetBoundingBoxMidPoint(BoundingBoxXYZ box)
        {
            return (box.Min + box.Max) / 2;
        }
        public static XYZ GetMiddlePointOfCurve(Curve curve)
        {
            return curve.Evaluate(0.5, true);
        }

        /// <summary>The curve made endless (the same line through its start, along its direction).</summary>
        public static Line MakeLineUnbound(ref Autodesk.Revit.ApplicationServices.Application app, Line line)
        {
            return app.Create.NewLineUnbound(line.GetEndPoint(0), line.Direction);
        }

        /// <summary>
        /// The points where the curve crosses the faces of the element's solids; the faces are added to
        /// the list.
        /// </summary>
        public static List<XYZ> FindIntersectionsMethod(Curve curve, Element element, ref List<Face> faces, ExternalCommandData commandData)
        {
            return FindIntersections(curve, element, faces, null, commandData.Application.Application);
        }

        /// <summary>
        /// The points where the curve crosses the faces of the element's solids; the face of each
        /// point is added to the list at the same position (a null list is made first).
        /// </summary>
        public static List<XYZ> FindIntersectionsMethod(Curve curve, Element element, ref List<Face> faces, Autodesk.Revit.ApplicationServices.Application application)
        {
            if (faces == null)
            {
                faces = new List<Face>();
            }
            return FindIntersections(curve, element, null, faces, application);
        }

        /// <summary>
        /// Every face of the element's solids goes to allFaces and the face of each crossing point
        /// to pointFaces, when the list is given.
        /// </summary>
        private static List<XYZ> FindIntersections(Curve curve, Element element, List<Face> allFaces, List<Face> pointFaces, Autodesk.Revit.ApplicationServices.Application application)
        {
            List<XYZ> points = new List<XYZ>();
            Options options = application.Create.NewGeometryOptions();
            options.ComputeReferences = true;
            GeometryElement geometry = element.get_Geometry(options);
            if (geometry == null)
            {
                return points;
            }
            foreach (GeometryObject geometryObject in geometry.Objects)
            {
                Solid solid = geometryObject as Solid;
                if (solid == null)
                {
                    continue;
                }
                foreach (Face face in solid.Faces)
                {
                    if (allFaces != null)
                    {
                        allFaces.Add(face);
                    }
                    IntersectionResultArray results;
                    if (face.Intersect(curve, out results) == SetComparisonResult.Overlap && results != null)
                    {
                        foreach (IntersectionResult result in results)
                        {
                            points.Add(result.XYZPoint);
                            if (pointFaces != null)
                            {
                                pointFaces.Add(face);
                            }
                        }
                    }
                }
            }
            return points;
        }

        /// <summary>
        /// The unit vector from the first point to the second; equal points give the zero vector.
        /// </summary>
        public static XYZ GetVector(XYZ from, XYZ to)
        {
            XYZ vector = to - from;
            return vector.IsZeroLength() ? XYZ.Zero : vector.Normalize();
        }

        public static List<XYZ> FindIntersectionsMethod(Curve curve, Element element)
        {
            List<Face> faces = null;
            return FindIntersectionsMethod(curve, element, ref faces, element.Document.Application);
        }

        /// <summary>
        /// The unit vector from the curve's start to its end (an arc's chord direction).
        /// </summary>
        public static XYZ GetVectorOfCurve(Curve curve)
        {
            return (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();
        }

        /// <summary>
        /// The curve nearest to the point; nearestPoint gets the point of that curve nearest to it.
        /// An empty list gives null and leaves nearestPoint as it was.
        /// </summary>
        public static Curve GetNearestCurve(List<Curve> curves, XYZ point, ref XYZ nearestPoint)
        {
            Curve nearest = null;
            double distance = double.MaxValue;
            foreach (Curve curve in curves ?? new List<Curve>())
            {
                IntersectionResult result = curve.Project(point);
                if (result != null && result.Distance < distance)
                {
                    distance = result.Distance;
                    nearest = curve;
                    nearestPoint = result.XYZPoint;
                }
            }
            return nearest;
        }

        public static XYZ GetPointTransformed(Transform transform, XYZ point)
        {
            return transform.OfPoint(point);
        }

        /// <summary>
        /// The foot of the perpendicular from the point to the line (unbound lines are taken
        /// without ends).
        /// </summary>
        public static XYZ GetPointProjected(Curve line, XYZ point)
        {
            return line.Project(point).XYZPoint;
        }

        /// <summary>
        /// The point where the line through p0 and p1 meets the plane given by its normal and a
        /// point on it; null when the line runs parallel to the plane.
        /// </summary>
        public static XYZ LinePlaneIntersection(XYZ planeNormal, XYZ planePoint, XYZ p0, XYZ p1)
        {
            XYZ direction = p1 - p0;
            double denominator = planeNormal.DotProduct(direction);
            if (System.Math.Abs(denominator) < 1e-12)
            {
                return null;
            }
            double t = planeNormal.DotProduct(planePoint - p0) / denominator;
            return p0 + direction * t;
        }

        /// <summary>
        /// The point where the two lines, taken without ends, cross in plan (at the first line's
        /// height there); null for parallel lines.
        /// </summary>
        public static XYZ GetLinesIntersectionPoint(Line line0, Line line1)
        {
            XYZ a = line0.GetEndPoint(0);
            XYZ d0 = line0.GetEndPoint(1) - a;
            XYZ b = line1.GetEndPoint(0);
            XYZ d1 = line1.GetEndPoint(1) - b;
            double cross = d0.X * d1.Y - d0.Y * d1.X;
            if (System.Math.Abs(cross) < 1e-12)
            {
                return null;
            }
            double t = ((b.X - a.X) * d1.Y - (b.Y - a.Y) * d1.X) / cross;
            return a + d0 * t;
        }
    }
}
