using System;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
    public static class DoubleUtilities
    {
        public const double Tolerance = 1e-9;

        public static bool IsDoublesEqual(double a, double b)
        {
            return Math.Abs(a - b) < Tolerance;
        }

        /// <summary>
        /// Drops the fraction (toward zero) after rounding away floating-point noise, so 2.9999999999 gives 3.
        /// </summary>
        public static double RoundTruncate(this double value)
        {
            return Math.Truncate(Math.Round(value, 6));
        }
    }
}
