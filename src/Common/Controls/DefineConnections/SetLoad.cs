using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DefineConnections
{
    /// <summary>
    /// Defines how the ends of structural framing are connected, by the rules of a design code,
    /// and writes it into the beams' "Moment Connection Start" / "Moment Connection End"
    /// (0 none, 1 moment frame, 2 cantilever moment).
    /// </summary>
    public class SetLoad
    {
        public const string MomentConnectionStartParameterName = "Moment Connection Start";
        public const string MomentConnectionEndParameterName = "Moment Connection End";

        private const int ConnectionNone = 0;
        private const int ConnectionMomentFrame = 1;
        private const int ConnectionCantileverMoment = 2;

        /// <summary>Distance (feet) within which an end counts as resting on a support.</summary>
        private const double SupportTolerance = 0.05;

        private readonly ExternalCommandData _commandData;
        private readonly Document _document;

        public SetLoad(ExternalCommandData commandData)
        {
            _commandData = commandData;
            _document = commandData.Application.ActiveUIDocument.Document;
        }

        /// <summary>
        /// By EC (Eurocode 2, 9.2.1.2) an end built monolithically into a support carries a
        /// partial-fixity moment when the beam works together with the slab ("good cooperation"):
        /// such an end gets a moment-frame connection, otherwise it is a simple support (none). An
        /// end on no support, with the other end supported, is a cantilever. Returns the number of
        /// beams written; an unknown code writes nothing.
        /// </summary>
        public int SetLoads(HashSet<ElementInfoCS> elements, string code, bool goodCooperation)
        {
            if (code != "EC")
            {
                MessageBox.Show(Localization.GetString("messageUnknownDesignCode", code));
                return 0;
            }
            int written = 0;
            foreach (ElementInfoCS info in elements)
            {
                Element beam = info.Element;
                if (beam == null || beam.Category == null || beam.Category.Id.IntegerValue != (int)BuiltInCategory.OST_StructuralFraming)
                    continue;
                LocationCurve location = beam.Location as LocationCurve;
                if (location == null || location.Curve == null)
                    continue;
                bool startSupported = IsSupported(beam, location.Curve.get_EndPoint(0));
                bool endSupported = IsSupported(beam, location.Curve.get_EndPoint(1));
                bool startWritten = SetConnection(beam, MomentConnectionStartParameterName, GetConnection(startSupported, endSupported, goodCooperation));
                bool endWritten = SetConnection(beam, MomentConnectionEndParameterName, GetConnection(endSupported, startSupported, goodCooperation));
                if (startWritten || endWritten)
                    written++;
            }
            return written;
        }

        private static int GetConnection(bool supported, bool otherEndSupported, bool goodCooperation)
        {
            if (!supported)
                return otherEndSupported ? ConnectionCantileverMoment : ConnectionNone;
            return goodCooperation ? ConnectionMomentFrame : ConnectionNone;
        }

        private static bool SetConnection(Element beam, string parameterName, int connection)
        {
            Parameter parameter = beam.LookupParameter(parameterName);
            if (parameter == null || parameter.IsReadOnly || parameter.StorageType != StorageType.Integer)
                return false;
            return parameter.Set(connection);
        }

        /// <summary>
        /// True when a structural column, a wall or another beam of the model meets the point in plan.
        /// </summary>
        private bool IsSupported(Element beam, XYZ point)
        {
            foreach (Element column in new FilteredElementCollector(_document).OfCategory(BuiltInCategory.OST_StructuralColumns).WhereElementIsNotElementType())
            {
                BoundingBoxXYZ box = column.get_BoundingBox(null);
                LocationPoint columnPoint = column.Location as LocationPoint;
                if (box != null && point.X >= box.Min.X - SupportTolerance && point.X <= box.Max.X + SupportTolerance
                    && point.Y >= box.Min.Y - SupportTolerance && point.Y <= box.Max.Y + SupportTolerance)
                    return true;
                if (box == null && columnPoint != null && PlanDistance(point, columnPoint.Point) <= SupportTolerance)
                    return true;
            }
            foreach (Element wall in new FilteredElementCollector(_document).OfClass(typeof(Wall)))
            {
                LocationCurve wallLocation = wall.Location as LocationCurve;
                if (wallLocation != null && wallLocation.Curve is Line
                    && DistanceToLine(point, (Line)wallLocation.Curve) <= ((Wall)wall).Width / 2 + SupportTolerance)
                    return true;
            }
            foreach (Element other in new FilteredElementCollector(_document).OfCategory(BuiltInCategory.OST_StructuralFraming).WhereElementIsNotElementType())
            {
                if (other.Id.IntegerValue == beam.Id.IntegerValue)
                    continue;
                LocationCurve otherLocation = other.Location as LocationCurve;
                if (otherLocation != null && otherLocation.Curve is Line && DistanceToLine(point, (Line)otherLocation.Curve) <= SupportTolerance)
                    return true;
            }
            return false;
        }

        private static double PlanDistance(XYZ a, XYZ b)
        {
            return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
        }

        /// <summary>Plan distance from the point to the bounded line.</summary>
        private static double DistanceToLine(XYZ point, Line line)
        {
            XYZ a = line.get_EndPoint(0);
            XYZ b = line.get_EndPoint(1);
            double dx = b.X - a.X, dy = b.Y - a.Y;
            double length2 = dx * dx + dy * dy;
            double t = length2 < 1e-12 ? 0 : ((point.X - a.X) * dx + (point.Y - a.Y) * dy) / length2;
            t = Math.Max(0, Math.Min(1, t));
            return PlanDistance(point, new XYZ(a.X + t * dx, a.Y + t * dy, point.Z));
        }
    }
}
