// Stand-in for Revit's API: display units, unit types and conversions from and to the internal units
// (feet, kilograms, seconds, kelvin, radians), with real factors.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum DisplayUnitType
    {
        DUT_UNDEFINED = -2,
        DUT_GENERAL = 0,
        DUT_DECIMAL_FEET,
        DUT_METERS,
        DUT_CENTIMETERS,
        DUT_MILLIMETERS,
        DUT_SQUARE_FEET,
        DUT_SQUARE_METERS,
        DUT_CUBIC_FEET,
        DUT_CUBIC_METERS,
        DUT_DECIMAL_DEGREES,
        DUT_CELSIUS,
        DUT_KELVIN,
        DUT_NEWTONS,
        DUT_PASCALS,
        DUT_WATTS,
        DUT_POUNDS_MASS_PER_CUBIC_FOOT,
        DUT_KILOGRAMS_PER_CUBIC_METER,
        DUT_CUBIC_METERS_PER_HOUR,
        DUT_LITERS_PER_SECOND,
        DUT_CUBIC_METERS_PER_HOUR_SQUARE_METER,
        DUT_METERS_PER_SECOND,
    }

    public enum UnitType
    {
        UT_Undefined = -2,
        UT_Custom = -1,
        UT_Length = 0,
        UT_Area,
        UT_Volume,
        UT_Angle,
        UT_General,
        UT_Number,
        UT_HVAC_Velocity,
        UT_Piping_Pressure,
        UT_HVAC_Pressure,
        UT_HVAC_Temperature,
        UT_HVAC_Airflow,
        UT_HVAC_Power,
        UT_Mass_Density,
        UT_Force,
    }

    public enum ParameterType
    {
        Invalid = 0,
        Text,
        Integer,
        Number,
        Length,
        Area,
        Volume,
        Angle,
        URL,
        Material,
        YesNo,
        HVACAirflow,
        HVACHeatingLoad,
        HVACPressure,
        HVACTemperature,
        HVACVelocity,
        FamilyType,
    }

    public static class UnitUtils
    {
        private const double Foot = 0.3048;

        // value in display unit = internal value * factor + offset
        private static readonly Dictionary<DisplayUnitType, double> Factors = new Dictionary<DisplayUnitType, double>
        {
            { DisplayUnitType.DUT_GENERAL, 1 },
            { DisplayUnitType.DUT_DECIMAL_FEET, 1 },
            { DisplayUnitType.DUT_METERS, Foot },
            { DisplayUnitType.DUT_CENTIMETERS, Foot * 100 },
            { DisplayUnitType.DUT_MILLIMETERS, Foot * 1000 },
            { DisplayUnitType.DUT_SQUARE_FEET, 1 },
            { DisplayUnitType.DUT_SQUARE_METERS, Foot * Foot },
            { DisplayUnitType.DUT_CUBIC_FEET, 1 },
            { DisplayUnitType.DUT_CUBIC_METERS, Foot * Foot * Foot },
            { DisplayUnitType.DUT_DECIMAL_DEGREES, 180 / Math.PI },
            { DisplayUnitType.DUT_CELSIUS, 1 },
            { DisplayUnitType.DUT_KELVIN, 1 },
            // force: kg*ft/s^2
            { DisplayUnitType.DUT_NEWTONS, Foot },
            // pressure: kg/(ft*s^2)
            { DisplayUnitType.DUT_PASCALS, 1 / Foot },
            // power: kg*ft^2/s^3
            { DisplayUnitType.DUT_WATTS, Foot * Foot },
            // density: kg/ft^3
            { DisplayUnitType.DUT_POUNDS_MASS_PER_CUBIC_FOOT, 1 / 0.45359237 },
            { DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER, 1 / (Foot * Foot * Foot) },
            // airflow: ft^3/s
            { DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR, Foot * Foot * Foot * 3600 },
            { DisplayUnitType.DUT_LITERS_PER_SECOND, Foot * Foot * Foot * 1000 },
            // airflow per area: ft/s
            { DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR_SQUARE_METER, Foot * 3600 },
            { DisplayUnitType.DUT_METERS_PER_SECOND, Foot },
        };

        private static double Offset(DisplayUnitType unit)
        {
            return unit == DisplayUnitType.DUT_CELSIUS ? -273.15 : 0;
        }

        public static double ConvertFromInternalUnits(double value, DisplayUnitType unit)
        {
            return value * Factor(unit) + Offset(unit);
        }

        public static double ConvertToInternalUnits(double value, DisplayUnitType unit)
        {
            return (value - Offset(unit)) / Factor(unit);
        }

        private static double Factor(DisplayUnitType unit)
        {
            double f;
            if (!Factors.TryGetValue(unit, out f))
            {
                // Display units missing from the table throw here, though Revit converts every
                // display unit type it defines.
                throw new ArgumentException("The display unit is not supported: " + unit);
            }
            return f;
        }
    }
}
