using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    /// <summary>
    /// Geometry helpers on element locations, curves and points.
    /// </summary>
    public class MyGeometry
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

        public static XYZ GetLocationPointPoint(Element element)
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
    }
}
