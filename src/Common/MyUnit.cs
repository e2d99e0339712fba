using System;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    /// <summary>
    /// Converts values between Revit's internal units and display units: given ones, or the
    /// project's units for a kind of value.
    /// </summary>
    public partial class MyUnit
    {
        public static double CovertFromAPI(DisplayUnitType to, double value)
        {
            return UnitUtils.ConvertFromInternalUnits(value, to);
        }

        public static double CovertToAPI(double value, DisplayUnitType from)
        {
            return UnitUtils.ConvertToInternalUnits(value, from);
        }

        public static double CovertFromAPI(Document document, UnitType unitType, double value)
        {
            return CovertFromAPI(document.ProjectUnit.get_FormatOptions(unitType).Units, value);
        }

        public static double CovertFromAPI(Document document, UnitType unitType, double value, int digits)
        {
            return Math.Round(CovertFromAPI(document, unitType, value), digits);
        }

        public static double CovertToAPI(double value, Document document, UnitType unitType)
        {
            return CovertToAPI(value, document.ProjectUnit.get_FormatOptions(unitType).Units);
        }

        /// <summary>
        /// The number of decimals the project shows values of that kind with.
        /// </summary>
        public static int GetDispalyUnitRounding(UnitType unitType, Document document)
        {
            double accuracy = document.ProjectUnit.get_FormatOptions(unitType).Accuracy;
            return accuracy >= 1 ? 0 : (int)Math.Round(-Math.Log10(accuracy));
        }

        /// <summary>
        /// The value in the display unit, rounded as the project shows values of that kind.
        /// </summary>
        public static double ConvertFromApiWithRounding(double value, DisplayUnitType displayUnit, UnitType unitType, Document document)
        {
            return Math.Round(CovertFromAPI(displayUnit, value), GetDispalyUnitRounding(unitType, document));
        }
    }
}
