using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    public class Util
    {
        /// <summary>
        /// A family type's parameter as a number in internal units; 0 when the type lacks it or
        /// it holds no number.
        /// </summary>
        public static double GetFamilyParameterAsDouble(FamilySymbol symbol, string parameterName)
        {
            if (symbol == null || string.IsNullOrEmpty(parameterName))
            {
                return 0.0;
            }
            return ElementInfoCS.GetParameterValueAsDoubleNullable(symbol.get_Parameter(parameterName)) ?? 0.0;
        }
    }
}
