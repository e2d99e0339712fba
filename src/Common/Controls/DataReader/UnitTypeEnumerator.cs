using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader
{
    /// <summary>
    /// Reads the words of data file names and headers: the category ("OST_Rooms") and parameter
    /// group ("PG_DATA") of a file name, and the type ("Area", "UT_Area", "HVAC_Airflow") and units
    /// ("m2", "DUT_SQUARE_METERS") of a header "Name##Type##Units". Case, spaces and underscores
    /// are ignored. A word that names nothing gives null.
    /// </summary>
    public static class UnitTypeEnumerator
    {
        private static readonly Dictionary<ParameterType, UnitType> unitTypes = new Dictionary<ParameterType, UnitType>
        {
            { ParameterType.Length, UnitType.UT_Length },
            { ParameterType.Area, UnitType.UT_Area },
            { ParameterType.Volume, UnitType.UT_Volume },
            { ParameterType.Angle, UnitType.UT_Angle },
            { ParameterType.Number, UnitType.UT_Number },
            { ParameterType.HVACAirflow, UnitType.UT_HVAC_Airflow },
            { ParameterType.HVACHeatingLoad, UnitType.UT_HVAC_Power },
            { ParameterType.HVACPressure, UnitType.UT_HVAC_Pressure },
            { ParameterType.HVACTemperature, UnitType.UT_HVAC_Temperature },
            { ParameterType.HVACVelocity, UnitType.UT_HVAC_Velocity },
        };

        private static readonly Dictionary<string, DisplayUnitType> unitSymbols = new Dictionary<string, DisplayUnitType>
        {
            { "m", DisplayUnitType.DUT_METERS },
            { "cm", DisplayUnitType.DUT_CENTIMETERS },
            { "mm", DisplayUnitType.DUT_MILLIMETERS },
            { "ft", DisplayUnitType.DUT_DECIMAL_FEET },
            { "m2", DisplayUnitType.DUT_SQUARE_METERS },
            { "m²", DisplayUnitType.DUT_SQUARE_METERS },
            { "sf", DisplayUnitType.DUT_SQUARE_FEET },
            { "m3", DisplayUnitType.DUT_CUBIC_METERS },
            { "m³", DisplayUnitType.DUT_CUBIC_METERS },
            { "cf", DisplayUnitType.DUT_CUBIC_FEET },
            { "m3/h", DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR },
            { "m³/h", DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR },
            { "l/s", DisplayUnitType.DUT_LITERS_PER_SECOND },
            { "m3/hm2", DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR_SQUARE_METER },
            { "m/s", DisplayUnitType.DUT_METERS_PER_SECOND },
            { "°", DisplayUnitType.DUT_DECIMAL_DEGREES },
            { "°c", DisplayUnitType.DUT_CELSIUS },
            { "c", DisplayUnitType.DUT_CELSIUS },
            { "k", DisplayUnitType.DUT_KELVIN },
            { "pa", DisplayUnitType.DUT_PASCALS },
            { "w", DisplayUnitType.DUT_WATTS },
            { "n", DisplayUnitType.DUT_NEWTONS },
            { "kg/m3", DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER },
        };

        private static string Normalize(string word)
        {
            return word == null ? string.Empty : word.Trim().Replace("_", "").Replace(" ", "").ToLowerInvariant();
        }

        private static object Find(Type enumType, string word, string prefix)
        {
            string wanted = Normalize(word);
            foreach (object value in Enum.GetValues(enumType))
            {
                string name = Normalize(value.ToString());
                if (name == wanted || (prefix != null && name == prefix + wanted))
                {
                    return value;
                }
            }
            return null;
        }

        /// <summary>The parameter type of a header's type word; Text when the word names no type.</summary>
        public static ParameterType GetParameterType(string word)
        {
            object parameterType = Find(typeof(ParameterType), word, null);
            if (parameterType != null && (ParameterType)parameterType != ParameterType.Invalid)
            {
                return (ParameterType)parameterType;
            }
            object unitType = Find(typeof(UnitType), word, "ut");
            if (unitType != null)
            {
                foreach (KeyValuePair<ParameterType, UnitType> pair in unitTypes)
                {
                    if (pair.Value == (UnitType)unitType)
                    {
                        return pair.Key;
                    }
                }
            }
            return ParameterType.Text;
        }

        /// <summary>The unit type (boxed UnitType) of a header's type word, or null.</summary>
        public static object GetUnitTypeFromFormatOptionsName(string word)
        {
            object unitType = Find(typeof(UnitType), word, "ut");
            if (unitType != null)
            {
                return unitType;
            }
            object parameterType = Find(typeof(ParameterType), word, null);
            if (parameterType != null && unitTypes.ContainsKey((ParameterType)parameterType))
            {
                return unitTypes[(ParameterType)parameterType];
            }
            return null;
        }

        /// <summary>The display units (boxed DisplayUnitType) of a header's units word, or null.</summary>
        public static object GetDisplayUnitType(string word)
        {
            if (string.IsNullOrEmpty(word))
            {
                return null;
            }
            DisplayUnitType units;
            if (unitSymbols.TryGetValue(word.Trim().ToLowerInvariant(), out units))
            {
                return units;
            }
            return Find(typeof(DisplayUnitType), word, "dut");
        }

        /// <summary>The parameter group (boxed BuiltInParameterGroup) named by a file name part ("PG_DATA"), or null.</summary>
        public static object GetParameterGroup(string word)
        {
            object group = Find(typeof(BuiltInParameterGroup), word, null);
            if (group != null && (BuiltInParameterGroup)group == BuiltInParameterGroup.INVALID)
            {
                return null;
            }
            return group;
        }

        /// <summary>The category id (boxed int) named by a file name part ("OST_Rooms"), or null.</summary>
        public static object GetCategoryId(string word)
        {
            object category = Find(typeof(BuiltInCategory), word, null);
            if (category == null || (int)(BuiltInCategory)category == -1)
            {
                return null;
            }
            return (int)(BuiltInCategory)category;
        }

        /// <summary>The unit types the file headers may name.</summary>
        public static IEnumerable<UnitType> GetUnitTypeList()
        {
            return unitTypes.Values;
        }
    }
}
