using System;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    public partial class MyUnit
    {
        /// <summary>
        /// A number parameter's value in its display unit, rounded as the project shows values of
        /// that unit (lengths to the project's length accuracy, others to two decimals).
        /// </summary>
        public static double CovertFromApiWithRounding(Parameter parameter)
        {
            DisplayUnitType unit = parameter.DisplayUnitType;
            double value = parameter.AsDouble();
            if (unit == DisplayUnitType.DUT_UNDEFINED)
            {
                return value;
            }
            int digits = parameter.Definition.ParameterType == ParameterType.Length && parameter.Element != null
                ? GetDispalyUnitRounding(UnitType.UT_Length, parameter.Element.Document) : 2;
            return Math.Round(CovertFromAPI(unit, value), digits);
        }
    }
}
