using System;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader
{
    /// <summary>
    /// Type of a data file column as its header gives it ("Name##Type##Units"): the parameter type
    /// and, when known, the unit type and the display units of the file's values (null when unknown).
    /// </summary>
    public class DataReaderParameterInfo
    {
        public object parameterType;
        public object unitType;
        public object displayUnitType;

        public DataReaderParameterInfo(ParameterType parameterType, object unitType, object displayUnitType)
        {
            this.parameterType = parameterType;
            this.unitType = unitType;
            this.displayUnitType = displayUnitType;
        }
    }
}
