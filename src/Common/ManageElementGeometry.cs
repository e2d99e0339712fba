/*
 * Small geometry helpers for Revit curves: the midpoint of a curve, and the unit direction of a
 * straight line.
 */
using System;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    public class ManageElementGeometry
    {
        public XYZ GetMiddlePointOfCurve(Curve curve)
        {
            // Normalized parameter 0.5 is halfway along the curve, whatever the curve's raw
            // parameter range.
            return curve.Evaluate(0.5, true);
        }

        public XYZ GetVectorOfLine(Curve curve)
        {
            try
            {
                if (curve is Line)
                {
                    XYZ pointStart = curve.get_EndPoint(0);
                    XYZ pointEnd = curve.get_EndPoint(1);
                    return (pointEnd - pointStart).Normalize();
                }
            }
            catch (Exception) { }
            // Curves that are not a Line, and any exception, give null, so callers must check for
            // null.
            return null;
        }
    }
}
