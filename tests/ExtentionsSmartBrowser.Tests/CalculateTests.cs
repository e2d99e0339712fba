/*
 * Checks the wall-layer jobs, KValue and the regression helpers against hand-computed values.
 * Button tests press on given elements and read parameters back from Host.Saved(). Two KValue
 * tests call Calculator.CalculateType directly on Host.Open().Document, and the regression tests
 * call Regression with small point lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Calculate.KValue;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Regression;
using Xunit;

namespace ExtentionsSmartBrowser.Tests
{
    public class CalculateTests
    {
        // Wall 30: 10 m long, 3 m high, layers plaster 20 mm, mineral wool 100 mm, concrete 200 mm, plaster 15 mm
        // (unit weights 16, 0.3, 24, 16 kN/m3). Plaster stands in two layers; its whole volume counts once.
        [Theory]
        [InlineData("TotalMass", "Total Mass", (0.035 * 16 + 0.1 * 0.3 + 0.2 * 24) * 30 * 1000 / 9.80665)]
        [InlineData("StructureMass", "Structure Mass", 0.2 * 24 * 30 * 1000 / 9.80665)]
        [InlineData("StructureVolume", "Structure Volume", 0.2 * 30)]
        public void WallLayerJobsWriteIntoTheSelectedWalls(string button, string parameter, double expected)
        {
            // Worked numbers: Total Mass is (0.56 + 0.03 + 4.8) kN/m² × 30 m² = 161.7 kN, and ×
            // 1000 / 9.80665 ≈ 16,489 kg; Structure Mass is 144 kN ≈ 14,684 kg; Structure Volume
            // is 0.2 × 30 = 6.
            Assert.Equal(Result.Succeeded, Host.Press(button, 30, 34));
            Document saved = Host.Saved();
            // Agreement is required to six decimal places; element 34 only needs a positive value,
            // and element 31, which was not pressed on, must read 0.
            Assert.Equal(expected, saved.Value(30, parameter), 6);
            Assert.True(saved.Value(34, parameter) > 0);
            Assert.Equal(0, saved.Value(31, parameter));
        }

        /// <summary>
        /// Takes every number that follows ") = " in the comment text, in order, as the list of
        /// side sums.
        /// </summary>
        private static List<double> Sums(string comment)
        {
            return Regex.Matches(comment, @"\) = ([-0-9.E]+)").Cast<Match>().Select(m => double.Parse(m.Groups[1].Value, CultureInfo.CurrentCulture)).ToList();
        }

        [Fact]
        public void KValueWritesBothSidesIntoTheTypeComments()
        {
            Assert.Equal(Result.Succeeded, Host.Press("KValue", 30, 31));
            string comment = Host.Saved().GetElement(new ElementId(20)).get_Parameter("Type Comments").AsString();
            // 335 mm wall: 100 mm from each face. Inside: plaster 15 mm, then 85 mm of concrete.
            // Outside: plaster 20 mm, then the insulation stops the sum.
            List<double> sums = Sums(comment);
            Assert.Equal(2, sums.Count);
            // Inside: 23.04 + 171.36 = 194.4; outside: 30.72.
            Assert.Equal(0.96 * 1600 * 0.015 + 0.84 * 2400 * 0.085, sums[0], 3);
            Assert.Equal(0.96 * 1600 * 0.02, sums[1], 3);
        }

        [Fact]
        public void KValueOfAThinWallSearchesHalfItsWidthFromEachSide()
        {
            Host.Press("KValue", 34);
            string comment = Host.Saved().GetElement(new ElementId(21)).get_Parameter("Type Comments").AsString();
            Assert.Contains("Search Depth = 0.075 ", comment);
            List<double> sums = Sums(comment);
            // 23.04 + 90.72 = 113.76, and the depths 0.015 + 0.06 add up to the 0.075 search
            // depth; both sides must give this value.
            double expected = 0.96 * 1600 * 0.015 + 0.84 * 1800 * 0.06;
            Assert.Equal(expected, sums[0], 3);
            Assert.Equal(expected, sums[1], 3);
        }

        [Fact]
        public void KValueIsNotCalculatedForATypeWithoutLayers()
        {
            var document = Host.Open().Document;
            double ce, ci;
            Assert.False(Calculator.CalculateType((ElementType)document.GetElement(new ElementId(41)), out ce, out ci, document));
        }

        [Fact]
        public void KValueCountsTheDepthOfALayerWithoutSpecificHeat()
        {
            var document = Host.Open().Document;
            using (var t = new Transaction(document, "test"))
            {
                t.Start();
                // Zeroing Csph on element 13 must drop the 23.04 term yet keep its 0.015 depth,
                // which leaves 0.06 for the next layer: 0.84 × 1800 × 0.06 = 90.72.
                document.GetElement(new ElementId(13)).get_Parameter("Csph").Set(0.0);
                double ce, ci;
                Assert.True(Calculator.CalculateType((ElementType)document.GetElement(new ElementId(21)), out ce, out ci, document));
                Assert.Equal(0.84 * 1800 * 0.06, ci, 3);
                t.RollBack();
            }
        }

        [Fact]
        public void LinearRegressionFitsInterceptAndSlope()
        {
            bool ok;
            RegressionPoint r = Regression.LinearRegression(new List<RegressionPoint> { new RegressionPoint(1, 2), new RegressionPoint(2, 4), new RegressionPoint(3, 6) }, out ok);
            Assert.True(ok);
            // The points lie on y = 2x: intercept 0 comes back in X and slope 2 in Y.
            Assert.Equal(0, r.X, 9);
            Assert.Equal(2, r.Y, 9);

            // Both points share x = 1, so no line can be fitted: ok is false and Y is 0.
            r = Regression.LinearRegression(new List<RegressionPoint> { new RegressionPoint(1, 2), new RegressionPoint(1, 4) }, out ok);
            Assert.False(ok);
            Assert.Equal(0, r.Y);
        }

        [Fact]
        public void PowerRegressionFitsTheLogarithms()
        {
            bool ok;
            var points = new List<RegressionPoint> { new RegressionPoint(1, 3), new RegressionPoint(2, 12), new RegressionPoint(4, 48) };
            RegressionPoint r = Regression.PowerRegression(points, out ok);
            // y = 3x² gives ln y = ln 3 + 2 ln x, so X holds ln 3 and Y holds the exponent 2.
            Assert.Equal(Math.Log(3), r.X, 9);
            Assert.Equal(2, r.Y, 9);
            // The test expects the input points to be left rewritten to their logarithms, so
            // points[1].X is ln 2.
            Assert.Equal(Math.Log(2), points[1].X, 9);
        }
    }
}
