using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitHost;
using Xunit;

namespace ExtentionsSmartBrowser.Tests
{
    public class ExplodeWallTests
    {
        // Walls 1320 (0,-40)-(20,-40) and 1321 (20,-40)-(20,-25), joined at (20,-40), exterior outside the corner:
        // brick 100 mm, mineral wool 50 mm, concrete 200 mm (350 mm, exterior first). Door 1350 and window 1351 in 1320.
        private const double Mm = 1 / 304.8;

        private static List<T> All<T>(Document document) where T : Element
        {
            return new FilteredElementCollector(document).OfClass(typeof(T)).Cast<T>().ToList();
        }

        private static Line LineOf(Element element)
        {
            return (Line)((LocationCurve)element.Location).Curve;
        }

        [Fact]
        public void ExplodeWallsMakesOneWallPerLayerTrimmedAtTheCornerWithTheOpeningsInTheStructure()
        {
            Assert.Equal(Result.Succeeded, Host.Press("ExplodeWalls", 1320, 1321));
            Document saved = Host.Saved();
            foreach (int id in new[] { 1320, 1321, 1350, 1351 }) Assert.Null(saved.GetElement(new ElementId(id)));

            Dictionary<string, WallType> types = All<WallType>(saved).ToDictionary(t => t.Name);
            Assert.Equal(100 * Mm, types["Brick 100 mm"].GetCompoundStructure().GetLayers().Single().Width, 9);
            Assert.Equal(MaterialFunctionAssignment.Insulation, types["Mineral Wool 50 mm"].GetCompoundStructure().GetLayers().Single().Function);
            WallType concrete = types["Concrete 200 mm"];

            List<Wall> layerWalls = All<Wall>(saved).Where(w => w.WallType.Name.EndsWith(" mm")).ToList();
            Assert.Equal(6, layerWalls.Count);
            Assert.All(layerWalls, w => Assert.Equal(9.84251968503937, w.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble(), 9));
            // Each layer sits at its offset from the original line (brick 175 - 50 mm outside, concrete 250 - 100 mm
            // inside) and both layer walls of a material end at their common corner.
            XYZ brickCorner = new XYZ(20 + 125 * Mm, -40 - 125 * Mm, 0);
            XYZ concreteCorner = new XYZ(20 - 75 * Mm, -40 + 75 * Mm, 0);
            foreach (Wall wall in layerWalls.Where(w => w.WallType.Name.StartsWith("Brick")))
                Assert.Contains(new[] { 0, 1 }, i => LineOf(wall).GetEndPoint(i).IsAlmostEqualTo(brickCorner, 1e-9));
            List<Wall> concreteWalls = layerWalls.Where(w => w.WallType.Id == concrete.Id).ToList();
            Assert.All(concreteWalls, wall => Assert.Contains(new[] { 0, 1 }, i => LineOf(wall).GetEndPoint(i).IsAlmostEqualTo(concreteCorner, 1e-9)));
            // Each keeps its original's exterior side.
            Assert.All(layerWalls, w => Assert.True(w.Orientation.IsAlmostEqualTo(LineOf(w).Direction.Y == 0 ? -XYZ.BasisY : XYZ.BasisX, 1e-9)));

            // The door and the window are in the concrete wall along the first wall, flips and marks kept.
            Wall core = concreteWalls.Single(w => LineOf(w).Direction.Y == 0);
            List<FamilyInstance> openings = All<FamilyInstance>(saved).Where(f => f.Host != null && f.Host.Id == core.Id).OrderBy(f => f.get_Parameter("Mark").AsString()).ToList();
            Assert.Equal(new[] { "D1350", "W1351" }, openings.Select(f => f.get_Parameter("Mark").AsString()));
            Assert.Equal(new[] { false, true }, openings.Select(f => f.FacingFlipped));
            Assert.Equal(-40 + 75 * Mm, ((LocationPoint)openings[0].Location).Point.Y, 9);
            Assert.Equal(2, All<FamilyInstance>(saved).Count(f => f.Host != null && layerWalls.Any(w => w.Id == f.Host.Id)));
        }

        [Fact]
        public void ExplodeWallsKeepsTheHeightOfWallsRaisedByABaseOffset()
        {
            HostSession host = Host.Open();
            using (var t = host.Document.Transaction())
            {
                foreach (int id in new[] { 1320, 1321 })
                    Host.E(host.Document, id).get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).Set(1.0);
                t.Commit();
            }
            host.Select(new[] { 1320, 1321 });
            string message;
            Assert.Equal(Result.Succeeded, host.Press("ExplodeWalls", out message));
            List<Wall> layerWalls = All<Wall>(Host.Saved()).Where(w => w.WallType.Name.EndsWith(" mm")).ToList();
            Assert.Equal(6, layerWalls.Count);
            Assert.All(layerWalls, w => Assert.Equal(1.0, w.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble(), 9));
            Assert.All(layerWalls, w => Assert.Equal(9.84251968503937, w.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble(), 9));
        }

        private static List<FamilyInstance> Beams(Document document)
        {
            return All<FamilyInstance>(document).Where(f => f.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming && f.Symbol.Family.Name == "Lintel").ToList();
        }

        [Fact]
        public void InsertBeamOverADoorPlacesAPairOfBeamsFillingTheCoreOnTheDoorHead()
        {
            Assert.Equal(Result.Succeeded, Host.Press("InsertBeam", 1350));
            // 900 mm door: no single 200 mm type is chosen; two 100 mm lintels of 1300 mm (1300 - 900 - 2 x 150 >= 0)
            // side by side, centred on the concrete core (75 mm inside the wall line), 2100 mm up.
            List<FamilyInstance> beams = Beams(Host.Saved()).OrderBy(b => ((LocationPoint)b.Location).Point.Y).ToList();
            Assert.Equal(2, beams.Count);
            Assert.All(beams, b => Assert.Equal("Lintel 1300 x 100", b.Symbol.Name));
            Assert.Equal(-40 + 25 * Mm, ((LocationPoint)beams[0].Location).Point.Y, 9);
            Assert.Equal(-40 + 125 * Mm, ((LocationPoint)beams[1].Location).Point.Y, 9);
            Assert.All(beams, b => Assert.Equal(6.889763779527559, ((LocationPoint)b.Location).Point.Z, 9));
        }

        [Fact]
        public void InsertBeamPairIsTheShortestThatFillsTheCoreWhateverTheTypeOrder()
        {
            HostSession host = Host.Open();
            using (Transaction t = host.Document.Transaction())
            {
                // After the others: a longer 100 mm type, then a 200 mm type (a pair of it overshoots the core).
                ((FamilySymbol)Host.E(host.Document, 1363)).Duplicate("Lintel 2000 x 100").get_Parameter("Length").Set(2000 * Mm);
                ((FamilySymbol)Host.E(host.Document, 1361)).Duplicate("Lintel 1600 x 200 B");
                t.Commit();
            }
            host.Select(new[] { 1350 });
            string message;
            Assert.Equal(Result.Succeeded, host.Press("InsertBeam", out message));
            Assert.Equal(new[] { "Lintel 1300 x 100", "Lintel 1300 x 100" }, Beams(Host.Saved()).Select(b => b.Symbol.Name));
        }

        [Fact]
        public void InsertBeamOverAWindowFallsBackToTheShortestSingleTypeSpanningItsWidth()
        {
            Assert.Equal(Result.Succeeded, Host.Press("InsertBeam", 1351));
            // 1200 mm window: the 1300 mm pair is too short; 1600 mm (1600 - 1200 - 2 x 150 >= 0) is the shortest
            // 200 mm type that spans its width, not its 1500 mm height.
            FamilyInstance beam = Beams(Host.Saved()).Single();
            Assert.Equal("Lintel 1600 x 200", beam.Symbol.Name);
            Assert.Equal(-40 + 75 * Mm, ((LocationPoint)beam.Location).Point.Y, 9);
        }

        [Fact]
        public void InsertBeamByWidthPassesOverACloserWidthTypeTooShortToSpan()
        {
            HostSession host = Host.Open();
            using (Transaction t = host.Document.Transaction())
            {
                // A 2800 mm window: the 200 mm types and the 100 mm pair are too short; only a later 150 mm type spans it.
                Host.E(host.Document, 1351).get_Parameter(BuiltInParameter.WINDOW_WIDTH).Set(2800 * Mm);
                ElementType wide = ((FamilySymbol)Host.E(host.Document, 1363)).Duplicate("Lintel 3500 x 150");
                wide.get_Parameter("Length").Set(3500 * Mm);
                wide.get_Parameter("b").Set(150 * Mm);
                t.Commit();
            }
            host.Select(new[] { 1351 });
            string message;
            Assert.Equal(Result.Succeeded, host.Press("InsertBeam", out message));
            Assert.Equal("Lintel 3500 x 150", Beams(Host.Saved()).Single().Symbol.Name);
        }

        [Fact]
        public void InsertBeamOnACurtainWallPutsTheTypeLongEnoughOnItsTopMiddle()
        {
            Assert.Equal(Result.Succeeded, Host.Press("InsertBeam", 1330));
            FamilyInstance beam = Beams(Host.Saved()).Single();
            Assert.Equal("Lintel 3000 x 200", beam.Symbol.Name);
            Assert.True(((LocationPoint)beam.Location).Point.IsAlmostEqualTo(new XYZ(4, -60, 9.84251968503937), 1e-9));
        }
    }
}
