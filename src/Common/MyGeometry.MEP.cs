using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    public static partial class MyGeometry
    {
        private const double CollinearTolerance = 1e-6;

        /// <summary>
        /// True when both elements lie on lines of one straight line (parallel, and each end of the
        /// second on the line of the first).
        /// </summary>
        public static bool IsCollinearLocationCurveCurves(Element element1, Element element2)
        {
            XYZ point = null;
            return IsCollinearLocationCurveCurves(element1, element2, ref point);
        }

        /// <summary>
        /// As above; point is set to an end the two lines share, or left as it was when they share
        /// none.
        /// </summary>
        public static bool IsCollinearLocationCurveCurves(Element element1, Element element2, ref XYZ point)
        {
            Line line1 = GetLocationCurveCurve(element1) as Line;
            Line line2 = GetLocationCurveCurve(element2) as Line;
            if (line1 == null || line2 == null)
            {
                return false;
            }
            if (line1.Direction.CrossProduct(line2.Direction).GetLength() > CollinearTolerance)
            {
                return false;
            }
            XYZ origin = line1.GetEndPoint(0);
            for (int i = 0; i < 2; i++)
            {
                XYZ offset = line2.GetEndPoint(i) - origin;
                if (offset.CrossProduct(line1.Direction).GetLength() > CollinearTolerance)
                {
                    return false;
                }
            }
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    if (line1.GetEndPoint(i).IsAlmostEqualTo(line2.GetEndPoint(j), CollinearTolerance))
                    {
                        point = line1.GetEndPoint(i);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The non-empty solids of the element's geometry.
        /// </summary>
        public static List<Solid> GetSolids(Element element)
        {
            List<Solid> solids = new List<Solid>();
            Options options = new Options();
            options.ComputeReferences = true;
            GeometryElement geometry = element.get_Geometry(options);
            if (geometry != null)
            {
                foreach (GeometryObject geometryObject in geometry)
                {
                    Solid solid = geometryObject as Solid;
                    if (solid != null && solid.Volume > 0)
                    {
                        solids.Add(solid);
                    }
                }
            }
            return solids;
        }
    }
}
