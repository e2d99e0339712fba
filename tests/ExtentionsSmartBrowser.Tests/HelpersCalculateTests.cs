/*
 * Tests, against the example model opened through the add-in host, public helpers of the
 * calculation, wall-join, polygon, regression and grid-sorting code that no ribbon command calls.
 * Most tests open a fresh session with Host.Open, find elements by id with E and check the
 * helper's result. SpaceRectanglePoint edits one space's boundary in a temporary copy of the model
 * before pressing the command. Func reaches static methods of a non-public type through
 * reflection. The culture test restores the thread's culture in a finally block, so later tests
 * keep the culture they started with.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Enums;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Calculate.Heating;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Calculate.Polygons;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortGrids;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Regression;
using RevitHost;
using Xunit;
using static ExtentionsSmartBrowser.Tests.Host;

namespace ExtentionsSmartBrowser.Tests
{
    /// <summary>Public helpers of the calculations, wall joins and grid sorting that no job calls.</summary>
    public class HelpersCalculateTests
    {
        /// <summary>Calls a method of the grid sorter's internal MyFunc.</summary>
        private static object Func(string name, params object[] arguments)
        {
            // The type is looked up by its full name in the SortGrids assembly. GetType returns
            // null if that name is missing, and the next line would then throw a
            // NullReferenceException.
            Type type = typeof(SortGrids).Assembly.GetType("PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortGrids.MyFunc");
            // GetMethod(name) with no binding flags finds only public methods. The null target
            // means the method must be static, and Invoke throws if the argument count or types do
            // not match.
            return type.GetMethod(name).Invoke(null, arguments);
        }

        [Fact]
        public void WallConnectionsPairEveryJoinedWallOnceAsEndToEndOrT()
        {
            Document doc = Host.Open().Document;
            var list = new List<WallsToConnectJoin>();
            // Each of the four walls is investigated against the same list. A join seen from both
            // of its walls must therefore be added only once, so the four walls give two entries.
            foreach (int id in new[] { 2101, 2102, 2103, 2104 })
            {
                WallConnections.InvestigateWallsConnections2(list, (Wall)E(doc, id), null);
            }
            Assert.Equal(2, list.Count);
            // The first pair keeps the order 2101, 2102 and is an end-to-end join at (220, 0, 0).
            Assert.Equal(new[] { 2101, 2102 }, new[] { list[0].Wall0Id, list[0].Wall1Id });
            Assert.Equal(WallConnectionType.EndToEnd, list[0].connectionType);
            Assert.True(list[0].OriginalPoint.IsAlmostEqualTo(new XYZ(220, 0, 0)));
            // In the T join, Wall0Id is the joining wall (2104) and Wall1Id is the wall it meets
            // (2103), matching TTypeJoiner and TTypeJoinsTo below.
            Assert.Equal(new[] { 2104, 2103 }, new[] { list[1].Wall0Id, list[1].Wall1Id });
            Assert.Equal(WallConnectionType.TType, list[1].connectionType);
            Assert.Equal(2104, list[1].TTypeJoiner.Id.IntegerValue);
            Assert.Equal(2103, list[1].TTypeJoinsTo.Id.IntegerValue);
        }

        [Fact]
        public void WindowRealIsTheWindowOfItsCentreMarker()
        {
            Document doc = Host.Open().Document;
            Assert.Equal(51, RadiatorParameters.GetWindowReal(E(doc, 51)).Id.IntegerValue);
            // The window itself (51) and its centre marker (9102) both resolve to window 51. The
            // other ids below resolve to null.
            Assert.Equal(51, RadiatorParameters.GetWindowReal(E(doc, 9102)).Id.IntegerValue);
            Assert.Null(RadiatorParameters.GetWindowReal(E(doc, 1141)));
            Assert.Null(RadiatorParameters.GetWindowReal(E(doc, 50)));
            Assert.Null(RadiatorParameters.GetWindowReal(E(doc, 30)));
        }

        [Fact]
        public void AngleAtTheMiddlePointIsSignedByTheTurn()
        {
            // The arguments are three x, y pairs with the middle pair as the vertex. From (1,0) to
            // (0,1) around the origin is a left turn of +π/2. From (2,1) to (1,0) around (1,1) is
            // a right turn of -π/2. Opposite directions give π.
            Assert.Equal(Math.PI / 2, PolygonXYZ.GetAngle(1, 0, 0, 0, 0, 1), 5);
            Assert.Equal(-Math.PI / 2, PolygonXYZ.GetAngle(2, 1, 1, 1, 1, 0), 5);
            Assert.Equal(Math.PI, PolygonXYZ.GetAngle(1, 0, 0, 0, -3, 0), 5);
        }

        /// <summary>SpaceRectangle on space H4 (1112) with its boundary set to the points x, y, ...: the placed grid's point.</summary>
        private static XYZ SpaceRectanglePoint(params string[] xy)
        {
            HostSession host = Host.Open();
            string model = File.ReadAllText(host.Document.PathName);
            // The replaced block is the first <Boundary> found after the "Hall H4" name.
            // Everything up to the next </Boundary> is swapped for the given points.
            int start = model.IndexOf("<Boundary>", model.IndexOf("name=\"Hall H4\""));
            string points = "<Boundary>";
            // The arguments are read in pairs (x, y), so an odd count throws
            // IndexOutOfRangeException on xy[i + 1].
            for (int i = 0; i < xy.Length; i += 2) points += "<P x=\"" + xy[i] + "\" y=\"" + xy[i + 1] + "\" />";
            string path = Path.GetTempFileName();
            File.WriteAllText(path, model.Substring(0, start) + points + model.Substring(model.IndexOf("</Boundary>", start)));
            // The edited copy is opened before the temporary file is deleted. After this, the
            // session's document lives only in memory.
            host.Open(path);
            File.Delete(path);
            host.Select(new[] { 1112 });
            // A pick is queued before the press so that the command's point or element prompt gets
            // element 1113 without user input.
            host.QueuePick(1113);
            string message;
            Assert.Equal(Result.Succeeded, host.Press("SpaceRectangle", out message));
            // Single throws if the command placed no instance of that symbol, or more than one.
            FamilyInstance grid = new FilteredElementCollector(host.Document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Single(f => f.Symbol.Id.IntegerValue == 628208);
            return ((LocationPoint)grid.Location).Point;
        }

        [Fact]
        public void SpaceRectangleTakesASpaceWithACornerCutByAHundredthOfAFoot()
        {
            // This is a 10 x 5 ft rectangle from (200, 0) whose corner at (210, 5) is cut by 0.01
            // ft. It is still taken as the rectangle, and the grid goes to (200, 0).
            XYZ point = SpaceRectanglePoint("200", "0", "210", "0", "210", "4.99", "209.99", "5", "200", "5");
            Assert.Equal(200, point.X, 6);
            Assert.Equal(0, point.Y, 6);
        }

        [Fact]
        public void SpaceRectangleOfASmallTurnedSpaceKeepsItsFractionalCorners()
        {
            // A 1.5 x 1 ft space turned by 60°: its corner of least X is (200, 0.5).
            XYZ point = SpaceRectanglePoint("201.62", "1.3", "200.75", "1.8", "200", "0.5", "200.87", "0");
            Assert.Equal(200, point.X, 6);
            Assert.Equal(0.5, point.Y, 6);
        }

        [Fact]
        public void LogarithmicRegressionFitsTheLogOfXInPlace()
        {
            bool ok;
            // The points lie on y = 2 + 3 ln x: ln 1 = 0 gives 2, ln e = 1 gives 5, and ln e² = 2
            // gives 8.
            var points = new List<RegressionPoint> { new RegressionPoint(1, 2), new RegressionPoint(Math.E, 5), new RegressionPoint(Math.E * Math.E, 8) };
            RegressionPoint r = Regression.LogarithmicRegression(points, out ok);
            Assert.True(ok);
            // X of the result is the intercept (2) and Y is the slope (3).
            Assert.Equal(2, r.X, 9);
            Assert.Equal(3, r.Y, 9);
            // The input point at x = e now has X = ln e = 1, so the method overwrites the X values
            // of the caller's list.
            Assert.Equal(1, points[1].X, 9);
        }

        [Fact]
        public void SortGridsTextAndNumberHelpers()
        {
            // CompareByLeft is a case-sensitive prefix test. "Gr" is shorter than "Grid", so it
            // fails, and a null text gives false rather than throwing.
            Assert.True((bool)Func("CompareByLeft", "Grid A", "Grid"));
            Assert.False((bool)Func("CompareByLeft", "grid A", "Grid"));
            Assert.False((bool)Func("CompareByLeft", "Gr", "Grid"));
            Assert.False((bool)Func("CompareByLeft", null, "G"));
            // CompareByRight is a suffix test: "12" ends "A12", "1" does not, and the longer "12"
            // cannot end "2".
            Assert.True((bool)Func("CompareByRight", "A12", "12"));
            Assert.False((bool)Func("CompareByRight", "A12", "1"));
            Assert.False((bool)Func("CompareByRight", "2", "12"));
            // A double[] is not an object[], so params wraps it as the single argument that GetMin
            // takes. An empty array gives double.MaxValue, not an exception.
            Assert.Equal(-1.5, (double)Func("GetMin", new[] { 3, -1.5, 2 }));
            Assert.Equal(double.MaxValue, (double)Func("GetMin", new double[0]));

            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // A culture with comma decimals is set so that the effect of FixDecimalSymbols can
                // be seen.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                Func("FixDecimalSymbols");
                // The culture keeps its name, but afterwards it formats and parses with a dot
                // decimal and a comma group separator. For example, 1234.5 formats as "1,234.50".
                Assert.Equal("de-DE", Thread.CurrentThread.CurrentCulture.Name);
                Assert.Equal("1,234.50", 1234.5.ToString("N2"));
                Assert.Equal(2.5, double.Parse("2.5"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SortGridsMenuShowsForAGridOfTheActiveDocumentOnly()
        {
            HostSession host = Host.Open();
            Document doc = host.Document;
            Element grid = E(doc, 1701);
            Element linkedWall = E(((RevitLinkInstance)E(doc, 1980)).GetLinkDocument(), 30);
            // The menu is offered when the list holds the active document's grid 1701. A list
            // without the grid, or one that also holds element 800 or a wall from link 1980's
            // document, gives false.
            Assert.True(SortGrids.SetSetSortGridsMenu(new List<Element> { E(doc, 30), grid }, host.CommandData));
            Assert.False(SortGrids.SetSetSortGridsMenu(new List<Element> { E(doc, 30) }, host.CommandData));
            Assert.False(SortGrids.SetSetSortGridsMenu(new List<Element> { E(doc, 800), grid }, host.CommandData));
            Assert.False(SortGrids.SetSetSortGridsMenu(new List<Element> { linkedWall, grid }, host.CommandData));
        }

        [Fact]
        public void VolumeIsTheComputedHostVolumeElseTheSolids()
        {
            Document doc = Host.Open().Document;
            // Wall 2101: 20 ft long, 10 ft high, 1 ft thick; ceiling 1505: 20 x 16 ft, 0.1 ft thick.
            Assert.Equal(200, ElementUtil.GetVolume(E(doc, 2101)), 6);
            Assert.Equal(32, ElementUtil.GetVolume(E(doc, 1505)), 6);
            Assert.Equal(0, ElementUtil.GetVolume(E(doc, 800)));
        }
    }
}
