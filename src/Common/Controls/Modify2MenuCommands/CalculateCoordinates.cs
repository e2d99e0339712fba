using System.Globalization;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands
{
    /// <summary>
    /// Works out elevations and coordinates of elements in project coordinates (the model's own)
    /// or in shared coordinates (moved and turned by the active project location).
    /// </summary>
    public class CalculateCoordinates
    {
        /// <summary>
        /// Which point of the element and which coordinate system; a point-based element has the
        /// same start, middle and end point.
        /// </summary>
        public enum CurveCalculationtype
        {
            SharedStartPoint,
            SharedMiddlePoint,
            SharedEndPoint,
            ProjectStartPoint,
            ProjectMiddlePoint,
            ProjectEndPoint
        }

        private readonly Document _document;
        private readonly bool _displayUnits;
        private readonly ProjectPosition _position;

        /// <summary>
        /// With displayUnits the results are in the project's length unit, else in Revit's
        /// internal unit (feet).
        /// </summary>
        public CalculateCoordinates(ExternalCommandData commandData, bool displayUnits)
        {
            _document = commandData.Application.ActiveUIDocument.Document;
            _displayUnits = displayUnits;
            _position = _document.ActiveProjectLocation.get_ProjectPosition(XYZ.Zero);
        }

        public double CalculateProjectElevationTop(Element element)
        {
            return ToUnits(GetElevation(element, true));
        }

        public double CalculateProjectElevationBottom(Element element)
        {
            return ToUnits(GetElevation(element, false));
        }

        public double CalculateSharedElevationTop(Element element)
        {
            return ToUnits(GetElevation(element, true) + _position.Elevation);
        }

        public double CalculateSharedElevationBottom(Element element)
        {
            return ToUnits(GetElevation(element, false) + _position.Elevation);
        }

        /// <summary>
        /// "X; Y; Z" of the chosen point, three decimals; empty when the element has no location.
        /// </summary>
        public string CalculateCoordinatess(Element element, CurveCalculationtype type)
        {
            XYZ point = GetPoint(element, type);
            if (point == null)
                return string.Empty;
            if (type == CurveCalculationtype.SharedStartPoint || type == CurveCalculationtype.SharedMiddlePoint || type == CurveCalculationtype.SharedEndPoint)
                point = ToShared(point);
            return string.Format(CultureInfo.InvariantCulture, "{0:F3}; {1:F3}; {2:F3}", ToUnits(point.X), ToUnits(point.Y), ToUnits(point.Z));
        }

        private static XYZ GetPoint(Element element, CurveCalculationtype type)
        {
            LocationPoint locationPoint = element.Location as LocationPoint;
            if (locationPoint != null)
                return locationPoint.Point;
            LocationCurve locationCurve = element.Location as LocationCurve;
            if (locationCurve == null || locationCurve.Curve == null)
                return null;
            switch (type)
            {
                case CurveCalculationtype.SharedStartPoint:
                case CurveCalculationtype.ProjectStartPoint:
                    return locationCurve.Curve.get_EndPoint(0);
                case CurveCalculationtype.SharedEndPoint:
                case CurveCalculationtype.ProjectEndPoint:
                    return locationCurve.Curve.get_EndPoint(1);
                default:
                    return locationCurve.Curve.Evaluate(0.5, true);
            }
        }

        /// <summary>
        /// Turns the point by the angle to true north and moves it by the project's offsets.
        /// </summary>
        private XYZ ToShared(XYZ point)
        {
            double cos = System.Math.Cos(_position.Angle);
            double sin = System.Math.Sin(_position.Angle);
            return new XYZ(point.X * cos - point.Y * sin + _position.EastWest,
                point.X * sin + point.Y * cos + _position.NorthSouth,
                point.Z + _position.Elevation);
        }

        /// <summary>
        /// Top or bottom of the element's bounding box; without one, the height of its location.
        /// </summary>
        private static double GetElevation(Element element, bool top)
        {
            BoundingBoxXYZ box = element.get_BoundingBox(null);
            if (box != null)
                return top ? box.Max.Z : box.Min.Z;
            XYZ point = GetPoint(element, CurveCalculationtype.ProjectStartPoint);
            return point == null ? 0 : point.Z;
        }

        private double ToUnits(double value)
        {
            return _displayUnits ? MyUnit.CovertFromAPI(_document, UnitType.UT_Length, value) : value;
        }
    }
}
