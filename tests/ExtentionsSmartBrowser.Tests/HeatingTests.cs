/*
 * Checks the heating commands by pressing them in the test host and reading back the saved model.
 * UpdateRadiators sizes and places radiators, PlanRadiators places new ones, RecalculateRadiator
 * writes type factors, and SpaceRectangle places a grid. Expected values are recomputed here with
 * the rating model of the example types, so FactorTC and Watt must agree with it. Several tests
 * change the model in a transaction before pressing. Some press twice so that data stored by the
 * first run is read by the second.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitHost;
using Xunit;

namespace ExtentionsSmartBrowser.Tests
{
    // Example model, ids 1100-1199: space H1 (1500 W, 22 °C) with window 1125 (1.5 m wide, at x = 110) and radiator
    // 1140 (type 1132, 0.8 m / 800 W, 1 ft beside the window); space H2 (2000 W, 20 °C) with windows 1126 (1.5 m)
    // and 1127 (0.9 m); panel radiator types 1131-1135 of 600-1600 W rated at 75;65;20 (n = 1.3, Factor FSL 49.83);
    // column radiator 1152 (type 1151, 70;55;20) outside the spaces; space H4 (1112), floor 1113, special grid type 628208.
    public class HeatingTests
    {
        /// <summary>
        /// Turns watts into the internal unit the model stores powers in, by dividing by 0.3048
        /// squared. It is used both to write a load and to compare a power read back.
        /// </summary>
        private const double Watt = 1 / (0.3048 * 0.3048);

        /// <summary>
        /// Output share of a radiator at supply ts, return tr and room troom: the log-mean
        /// temperature difference over the rated 49.83, raised to 1.3. For 75, 65, 22: ln(53 / 43)
        /// ≈ 0.2091, so the difference is about 47.83, the ratio 0.960 and the factor about 0.948.
        /// </summary>
        private static double FactorTC(double ts, double tr, double troom)
        {
            return Math.Pow((ts - tr) / Math.Log((ts - troom) / (tr - troom)) / 49.83, 1.3);
        }

        /// <summary>
        /// Casts without a check, so an id that is not a family instance throws
        /// InvalidCastException.
        /// </summary>
        private static FamilyInstance Instance(Document document, int id)
        {
            return (FamilyInstance)document.GetElement(new ElementId(id));
        }

        /// <summary>
        /// Reads the string field in project information where the radiator commands keep
        /// radiator-to-window links. Tests only check that UniqueIds occur in it, not its layout.
        /// </summary>
        private static string StoredLinks(Document document)
        {
            var entity = document.ProjectInformation.GetEntity(Autodesk.Revit.DB.ExtensibleStorage.Schema.Lookup(new Guid("30a7cf80-38a9-4c8b-87e2-ba5ae6f87d8b")));
            return entity.Get<string>("InsertedRadiatorDataField1");
        }

        [Fact]
        public void UpdateRadiatorsSizesTheRadiatorAndMovesItUnderItsWindow()
        {
            Assert.Equal(Result.Succeeded, Host.Press("UpdateRadiators"));
            Document saved = Host.Saved();
            FamilyInstance radiator = Instance(saved, 1140);
            // 1500 W less 60 W; at 22 °C the 1200 W type gives 1137.6 W, the 1600 W type 1516.9 W.
            double factor = FactorTC(75, 65, 22);
            // The 1200 W type falls short of the 1440 W need, so 1135 is expected to be the 1600 W
            // type.
            Assert.Equal(1135, radiator.Symbol.Id.IntegerValue);
            Assert.Equal(factor, saved.Value(1140, "Factor TC"), 6);
            // Flow from the delivered 1516.9 W: 1.163 Wh per kg·K times the 10 K spread gives
            // about 130.4 kg/h, about 0.0362 l/s. The next line turns that into cubic feet per
            // second.
            double litresPerSecond = 1600 * factor / (1.163 * 10) / 3600;
            Assert.Equal(litresPerSecond / 1000 / Math.Pow(0.3048, 3), saved.Value(1140, "Flow"), 9);
            XYZ point = ((LocationPoint)radiator.Location).Point;
            // X = 110 is the window's position, so the radiator was moved under window 1125.
            Assert.Equal(110, point.X, 6);
            Assert.Equal(0, point.Y, 6);
            // Both the radiator's and the window's UniqueIds must be stored, so that a later run
            // can find the window again.
            string links = StoredLinks(saved);
            Assert.Contains(radiator.UniqueId, links);
            Assert.Contains(saved.GetElement(new ElementId(1125)).UniqueId, links);
        }

        [Fact]
        public void UpdateRadiatorsMovesADisplacedRadiatorBackToItsStoredWindow()
        {
            HostSession host = Host.Open();
            string message;
            // The first press, with nothing selected, writes the stored link before the radiator
            // is moved.
            host.Select(new int[0]);
            host.Press("UpdateRadiators", out message);
            Document document = host.Document;
            using (Transaction t = document.Transaction())
            {
                // 6 ft into the room: beyond the reach of the window search, so only the stored link finds the window
                document.GetElement(new ElementId(1140)).Location.Move(new XYZ(2, 6, 0));
                t.Commit();
            }
            // The second press must find window 1125 from the stored link alone.
            Assert.Equal(Result.Succeeded, host.Press("UpdateRadiators", out message));
            XYZ point = ((LocationPoint)document.GetElement(new ElementId(1140)).Location).Point;
            Assert.Equal(110, point.X, 6);
            Assert.Equal(0, point.Y, 6);
        }

        [Fact]
        public void ASizeLockedRadiatorKeepsItsType()
        {
            HostSession host = Host.Open();
            Document document = host.Document;
            using (Transaction t = document.Transaction())
            {
                // With Size Lock set to 1, the selected radiator must keep type 1132 even though
                // its space needs the 1600 W type.
                document.GetElement(new ElementId(1140)).get_Parameter("Size Lock").Set(1);
                t.Commit();
            }
            host.Select(new[] { 1140 });
            string message;
            Assert.Equal(Result.Succeeded, host.Press("UpdateRadiators", out message));
            Assert.Equal(1132, Instance(Host.Saved(), 1140).Symbol.Id.IntegerValue);
        }

        [Fact]
        public void PlanRadiatorsPlacesTypesSharedByWindowWidth()
        {
            // 1131 gives the radiator type, and 1126 and 1127 the windows to plan under.
            Assert.Equal(Result.Succeeded, Host.Press("PlanRadiators", 1131, 1126, 1127));
            Document saved = Host.Saved();
            // Radiators of family 1130 other than the existing 1140 are the ones the command
            // placed.
            var placed = new FilteredElementCollector(saved).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(f => f.Symbol.Family.Id.IntegerValue == 1130 && f.Id.IntegerValue != 1140).ToList();
            Assert.Equal(2, placed.Count);
            // 1940 W shared 1.5 : 0.9 gives 1212.5 W and 727.5 W: the 1600 W and the 800 W types.
            FamilyInstance under1126 = placed.Single(f => Math.Abs(((LocationPoint)f.Location).Point.X - 126) < 1e-6);
            FamilyInstance under1127 = placed.Single(f => Math.Abs(((LocationPoint)f.Location).Point.X - 134) < 1e-6);
            Assert.Equal(1135, under1126.Symbol.Id.IntegerValue);
            Assert.Equal(1132, under1127.Symbol.Id.IntegerValue);
            // The radiator under 1126 must be hosted by element 1104.
            Assert.Equal(1104, under1126.Host.Id.IntegerValue);
            Assert.Contains(under1127.UniqueId, StoredLinks(saved));
        }

        [Fact]
        public void RecalculateRadiatorWritesFactorAndPower()
        {
            Assert.Equal(Result.Succeeded, Host.Press("RecalculateRadiator", 1152));
            Document saved = Host.Saved();
            // At 70;55;20: ln(50 / 35) ≈ 0.3567, the difference is about 42.05, the ratio 0.844
            // and the factor about 0.802. Factor is written to type 1151, not to instance 1152.
            double factor = FactorTC(70, 55, 20);
            Assert.Equal(factor, saved.Value(1151, "Factor"), 6);
            // FSL 1000 per 1000 mm, 1000 mm long
            Assert.Equal(Math.Round(1000 * factor, 2) * Watt, saved.Value(1151, "Power Calculated"), 6);
            // Only a positive pressure drop is required here.
            Assert.True(saved.Value(1152, "Pressure Drop") > 0);
        }

        [Fact]
        public void SpaceRectangleTakesTheTurnedRectangleOfTheSpace()
        {
            HostSession host = Host.Open();
            // Space 1112 is selected, and floor 1113 is queued as the element returned when the
            // command asks for a pick.
            host.Select(new[] { 1112 });
            host.QueuePick(1113);
            string message;
            Assert.Equal(Result.Succeeded, host.Press("SpaceRectangle", out message));
            FamilyInstance grid = new FilteredElementCollector(Host.Saved()).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Single(f => f.Symbol.Id.IntegerValue == 628208);
            // H4 is a rectangle turned by 45° with a notch; its corner of least X is (200, 10), while the
            // axis-aligned box would give (200, 0).
            XYZ point = ((LocationPoint)grid.Location).Point;
            // The expected point is (200, 10), the corner of least X of the turned rectangle.
            Assert.Equal(200, point.X, 6);
            Assert.Equal(10, point.Y, 6);
            Assert.Equal(1113, grid.Host.Id.IntegerValue);
        }

        [Fact]
        public void UpdateRadiatorsTakesThePressureDropOfAKCoefficientFromTheFlowVelocity()
        {
            // The panel types without kv and with K = 2: Δp = K·ρ·v²/2 with ρ = 980 kg/m³ and v the flow
            // through the 15 mm nominal diameter.
            HostSession host = Host.Open();
            Document document = host.Document;
            using (Transaction t = document.Transaction())
            {
                // All five panel types are changed, so whichever type is chosen has K = 2 and no
                // kv.
                for (int id = 1131; id <= 1135; id++)
                {
                    document.GetElement(new ElementId(id)).get_Parameter("kv").Set(0.0);
                    document.GetElement(new ElementId(id)).get_Parameter("K Coefficient").Set(2.0);
                }
                t.Commit();
            }
            host.Select(new int[0]);
            string message;
            Assert.Equal(Result.Succeeded, host.Press("UpdateRadiators", out message));
            Document saved = Host.Saved();
            // The chosen type stays 1135, so the flow is the same as in the sizing test.
            Assert.Equal(1135, Instance(saved, 1140).Symbol.Id.IntegerValue);
            double litresPerSecond = 1600 * FactorTC(75, 65, 22) / (1.163 * 10) / 3600;
            // The flow area of the 15 mm bore is 3.14 × 0.015² / 4 ≈ 1.766e-4 m². About 3.62e-5
            // m³/s then gives v ≈ 0.205 m/s and Δp ≈ 2 × 980 × 0.0421 / 2 ≈ 41.2 Pa.
            double velocity = litresPerSecond / 1000 / (3.14 * 0.015 * 0.015 / 4);
            // Pressure Drop R is read in internal units and converted to pascals before the
            // comparison to 3 decimals.
            double pascal = UnitUtils.ConvertFromInternalUnits(saved.Value(1140, "Pressure Drop R"), DisplayUnitType.DUT_PASCALS);
            Assert.Equal(2 * 980 * velocity * velocity / 2, pascal, 3);
        }

        [Fact]
        public void PlanRadiatorsPlacesNoneWhereTheRoomsRadiatorCoversTheLoad()
        {
            HostSession host = Host.Open();
            Document document = host.Document;
            using (Transaction t = document.Transaction())
            {
                // Radiator 1140 (800 W) moved into H2 away from its windows; H2's load cut to 500 W.
                document.GetElement(new ElementId(1140)).Location.Move(new XYZ(19, 10, 0));
                // The load is written in internal units through Watt; 1111 is the space H2 named
                // in the comment above.
                document.GetElement(new ElementId(1111)).get_Parameter(BuiltInParameter.ROOM_DESIGN_HEATING_LOAD_PARAM).Set(500 * Watt);
                t.Commit();
            }
            // Same inputs as in PlanRadiatorsPlacesTypesSharedByWindowWidth, given through the
            // session's selection.
            host.Select(new[] { 1131, 1126, 1127 });
            string message;
            Assert.Equal(Result.Succeeded, host.Press("PlanRadiators", out message));
            var placed = new FilteredElementCollector(Host.Saved()).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(f => f.Symbol.Family.Id.IntegerValue == 1130 && f.Id.IntegerValue != 1140).ToList();
            // The moved 800 W radiator exceeds the 500 W load, so nothing may be placed.
            Assert.Empty(placed);
        }
    }
}
