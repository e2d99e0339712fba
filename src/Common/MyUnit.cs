using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    /// <summary>
    /// Converts values between Revit's internal units and display units.
    /// </summary>
    public class MyUnit
    {
        public static double CovertFromAPI(DisplayUnitType to, double value)
        {
            return UnitUtils.ConvertFromInternalUnits(value, to);
        }

        public static double CovertToAPI(double value, DisplayUnitType from)
        {
            return UnitUtils.ConvertToInternalUnits(value, from);
        }
    }
}
