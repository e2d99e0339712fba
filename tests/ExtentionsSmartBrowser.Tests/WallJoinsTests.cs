/*
 * Tests the wall-join commands on the four walls described in the class summary. Each test writes
 * the general and per-type settings through Configure, presses one or more commands on a selection
 * or a queued pick, and checks end points, join flags or stored records in the model that
 * Host.Saved returns. Several tests press two commands in one session, so the second command works
 * on the ends the first one shortened and on the records it stored in the WallJoinsSchema entity.
 * StartOf2102AfterGapChange fixes the disallow step and the gap-change step, so the tests that use
 * it differ only in the model edit made between the two.
 */
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Configuration;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Enums;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using RevitHost;
using Xunit;

namespace ExtentionsSmartBrowser.Tests
{
    /// <summary>
    /// Walls of type 2100 (1 ft thick): 2101 (200,0)-(220,0) and 2102 (220,0)-(220,15) joined end to end;
    /// 2104 (215,30)-(215,45) joined in T into 2103 (200,30)-(230,30).
    /// </summary>
    public class WallJoinsTests
    {
        /// <summary>
        /// Both files are rewritten on every call, so a call without typeGap also removes a type
        /// entry saved by an earlier call; the commands pressed afterwards run with the values
        /// written here.
        /// </summary>
        private static void Configure(double gap, WallShorteningType type, WallTypeGapInformation typeGap = null)
        {
            // GapDistanceInFeet is in feet; all gap arithmetic in these tests uses walls 1 ft
            // thick, whose half thickness is 0.5.
            ApplicationData.SerializeXml(new WallJoinsConfiguration { GapDistanceInFeet = gap, ShorteringType = type }, "WallJoinsConfiguration.xml");
            WallTypesXmlInformation types = new WallTypesXmlInformation();
            if (typeGap != null) types.AddUpdateType(typeGap);
            ApplicationData.SerializeXml(types, "WallTypesJoinsConfiguration.xml");
        }

        private static HostSession Press(HostSession host, string button, params int[] selection)
        {
            host.Select(selection);
            string message;
            // A command that fails or is cancelled stops the test here; returning the session lets
            // later presses continue on the same open model.
            Assert.Equal(Result.Succeeded, host.Press(button, out message));
            return host;
        }

        private static Curve LineOf(Document document, int id)
        {
            // The cast throws when the element has no curve location.
            return ((LocationCurve)document.GetElement(new ElementId(id)).Location).Curve;
        }

        private static Wall WallOf(Document document, int id)
        {
            return (Wall)document.GetElement(new ElementId(id));
        }

        [Fact]
        public void DisallowShortensAtTheConfiguredEndLeavingTheGapAndKeepsTheOriginalState()
        {
            // At a gap of 0.25, 2102's start moves from (220,0) to 0.5 + 0.25 = 0.75, which is
            // 2101's half thickness plus the gap. 2101's end goes out to 220.5, the far face of
            // 2102.
            Configure(0.25, WallShorteningType.AtStartPoint);
            Press(Host.Open(), "DisallowWallJoins", 2101, 2102, 2103, 2104);
            Document saved = Host.Saved();
            // 2102 starts the gap beyond 2101's near face; 2101 runs on to 2102's far face.
            Assert.True(LineOf(saved, 2102).GetEndPoint(0).IsAlmostEqualTo(new XYZ(220, 0.75, 0)));
            Assert.True(LineOf(saved, 2101).GetEndPoint(1).IsAlmostEqualTo(new XYZ(220.5, 0, 0)));
            // The T-joined 2104 shortens the same way, to 30 + 0.5 + 0.25 = 30.75, while 2103, the
            // wall it meets, keeps its end at 230.
            Assert.True(LineOf(saved, 2104).GetEndPoint(0).IsAlmostEqualTo(new XYZ(215, 30.75, 0)));
            Assert.True(LineOf(saved, 2103).GetEndPoint(1).IsAlmostEqualTo(new XYZ(230, 30, 0)));
            // End index 0 is the start and index 1 is the end; each moved end has its join
            // disallowed.
            Assert.False(WallUtils.IsWallJoinAllowedAtEnd(WallOf(saved, 2102), 0));
            Assert.False(WallUtils.IsWallJoinAllowedAtEnd(WallOf(saved, 2101), 1));
            // First throws if no schema named WallJoinsSchema was ever created; the stored record
            // is XML text.
            Entity entity = WallOf(saved, 2102).GetEntity(System.Linq.Enumerable.First(Schema.ListSchemas(), s => s.SchemaName == "WallJoinsSchema"));
            Assert.Contains("<Shortened>true</Shortened>", entity.Get<string>("WallEnds"));
        }

        [Fact]
        public void DisallowByTypeTakesTheGapOfTheWallsType()
        {
            // The type's gap of 1 ft replaces the general 0.25, so the start lands at 0.5 + 1 =
            // 1.5.
            Configure(0.25, WallShorteningType.AtStartPoint,
                new WallTypeGapInformation { TypeName = "Generic - 1ft", TypeFamilyName = "Basic Wall", GapDistance = 1, AllowJoins = true });
            Press(Host.Open(), "DisallowWallJoinsByType", 2101, 2102);
            Assert.True(LineOf(Host.Saved(), 2102).GetEndPoint(0).IsAlmostEqualTo(new XYZ(220, 1.5, 0)));
        }

        [Fact]
        public void DisallowByTypeAtBothEndsGivesAWallOfATypeWithoutEntryTheDefaultGap()
        {
            Configure(0.25, WallShorteningType.AtBothEnds,
                new WallTypeGapInformation { TypeName = "Generic - 1ft", TypeFamilyName = "Basic Wall", GapDistance = 1, AllowJoins = true });
            HostSession host = Host.Open();
            using (Transaction t = host.Document.Transaction())
            {
                // The duplicated type has no entry, so 2102 falls back to the general gap and
                // starts at 0.5 + 0.25 = 0.75. 2101 keeps the listed type and is shortened at its
                // end to 220 − 1.5 = 218.5.
                WallOf(host.Document, 2102).WallType = (WallType)WallOf(host.Document, 2102).WallType.Duplicate("Generic - 1ft B");
                t.Commit();
            }
            Press(host, "DisallowWallJoinsByType", 2101, 2102);
            Document saved = Host.Saved();
            Assert.True(LineOf(saved, 2101).GetEndPoint(1).IsAlmostEqualTo(new XYZ(218.5, 0, 0)));
            Assert.True(LineOf(saved, 2102).GetEndPoint(0).IsAlmostEqualTo(new XYZ(220, 0.75, 0)));
        }

        [Fact]
        public void RestoreBringsBackTheOriginalEndsAndJoins()
        {
            Configure(0.25, WallShorteningType.AtEndPoint);
            HostSession host = Press(Host.Open(), "DisallowWallJoins", 2101, 2102);
            // With AtEndPoint, 2101 is cut at its end to 220 − 0.5 − 0.25 = 219.25.
            Assert.True(LineOf(host.Document, 2101).GetEndPoint(1).IsAlmostEqualTo(new XYZ(219.25, 0, 0)));
            Press(host, "RestoreWallJoins", 2101, 2102);
            Document saved = Host.Saved();
            // Restoring nudges each wall by 0.0001 ft along itself to rebuild its joins.
            Assert.True(LineOf(saved, 2101).GetEndPoint(1).IsAlmostEqualTo(new XYZ(220, 0, 0), 1e-3));
            // The two ends must meet to 1e-6, while the absolute position gets 1e-3 to allow for
            // the nudge.
            Assert.True(LineOf(saved, 2102).GetEndPoint(0).IsAlmostEqualTo(LineOf(saved, 2101).GetEndPoint(1), 1e-6));
            Assert.True(WallUtils.IsWallJoinAllowedAtEnd(WallOf(saved, 2101), 1) && WallUtils.IsWallJoinAllowedAtEnd(WallOf(saved, 2102), 0));
        }

        [Fact]
        public void AllowOnlyIntersectionsAllowsTheJoinsWithoutMovingTheWalls()
        {
            Configure(0.25, WallShorteningType.AtStartPoint);
            HostSession host = Press(Host.Open(), "DisallowWallJoins", 2101, 2102);
            Press(host, "AllowWallJoinsOnlyIntersections", 2101, 2102);
            Document saved = Host.Saved();
            Assert.True(WallUtils.IsWallJoinAllowedAtEnd(WallOf(saved, 2102), 0) && WallUtils.IsWallJoinAllowedAtEnd(WallOf(saved, 2101), 1));
            // Only the join flags change; 2102's start stays at the shortened 0.75.
            Assert.True(LineOf(saved, 2102).GetEndPoint(0).IsAlmostEqualTo(new XYZ(220, 0.75, 0)));
        }

        [Fact]
        public void ChangeGapMovesTheShortenedEndsToTheNewGap()
        {
            Configure(0.25, WallShorteningType.AtStartPoint);
            HostSession host = Press(Host.Open(), "DisallowWallJoins", 2101, 2102, 2103, 2104);
            // Only the gap changes between the two presses: 0.5 + 1 gives 1.5 for 2102, and 30 +
            // 1.5 gives 31.5 for 2104.
            Configure(1, WallShorteningType.AtStartPoint);
            Press(host, "ChangeWallJoinsGap", 2102, 2104);
            Document saved = Host.Saved();
            Assert.True(LineOf(saved, 2102).GetEndPoint(0).IsAlmostEqualTo(new XYZ(220, 1.5, 0)));
            Assert.True(LineOf(saved, 2104).GetEndPoint(0).IsAlmostEqualTo(new XYZ(215, 31.5, 0)));
        }

        /// <summary>
        /// Disallows the joins of 2101 and 2102 at a gap of 0.25, edits the model, then changes 2102's gap to 1: 2102's
        /// saved start point.
        /// </summary>
        private static XYZ StartOf2102AfterGapChange(System.Action<Document> edit)
        {
            Configure(0.25, WallShorteningType.AtStartPoint);
            HostSession host = Press(Host.Open(), "DisallowWallJoins", 2101, 2102);
            using (Transaction t = host.Document.Transaction())
            {
                // The edit is committed between the two commands, so the gap change sees the
                // edited model together with the first run's records.
                edit(host.Document);
                t.Commit();
            }
            Configure(1, WallShorteningType.AtStartPoint);
            Press(host, "ChangeWallJoinsGap", 2102);
            return LineOf(Host.Saved(), 2102).GetEndPoint(0);
        }

        [Fact]
        public void ChangeGapMeasuresFromTheJoinedWallInLineWhenAnotherIsListedFirst()
        {
            XYZ start = StartOf2102AfterGapChange(document =>
            {
                // 2102's start record lists 2104, parallel to 2102 and so never in line with it, ahead of 2101.
                WallEnds ends = WallJoinsPersistance.GetWallJoinInformation(WallOf(document, 2102));
                // Index 0 puts 2104 first in the start's JoinsTo list; the expected 1.5 shows the
                // gap is still measured from 2101.
                ends.wallEnds[WallEndType.Start].JoinsTo.Insert(0, new IdWallEndType(new ElementId(2104), WallEndType.Start));
                WallJoinsPersistance.SetWallJoinInformation(WallOf(document, 2102), ends);
            });
            Assert.True(start.IsAlmostEqualTo(new XYZ(220, 1.5, 0)));
        }

        [Fact]
        public void ChangeGapLeavesAnEndWhoseJoinedWallWasDeleted()
        {
            // Once 2101 is deleted, 2102's start keeps the 0.75 from the first run instead of
            // moving to 1.5.
            XYZ start = StartOf2102AfterGapChange(document => document.Delete(new ElementId(2101)));
            Assert.True(start.IsAlmostEqualTo(new XYZ(220, 0.75, 0)));
        }

        [Fact]
        public void ChangeGapLeavesAShortenedWallThatIsNowAnArc()
        {
            XYZ start = StartOf2102AfterGapChange(document =>
                ((LocationCurve)WallOf(document, 2102).Location).Curve = Arc.Create(new XYZ(220, 0.75, 0), new XYZ(220, 15, 0), new XYZ(222, 7.875, 0)));
            Assert.True(start.IsAlmostEqualTo(new XYZ(220, 0.75, 0)));
        }

        [Fact]
        public void ChangeGapByTypeTakesTheTypesGapOverTheGeneralOne()
        {
            Configure(0.25, WallShorteningType.AtStartPoint);
            HostSession host = Press(Host.Open(), "DisallowWallJoins", 2101, 2102);
            // The general 0.5 would put the start at 1.0; the expected 1.5 comes from the type's 1
            // ft gap.
            Configure(0.5, WallShorteningType.AtStartPoint,
                new WallTypeGapInformation { TypeName = "Generic - 1ft", TypeFamilyName = "Basic Wall", GapDistance = 1, AllowJoins = true });
            Press(host, "ChangeWallJoinsGapByType", 2102);
            Assert.True(LineOf(Host.Saved(), 2102).GetEndPoint(0).IsAlmostEqualTo(new XYZ(220, 1.5, 0)));
        }

        [Theory]
        [InlineData("WallJoinsClickShorten", 219.5, -0.5)]
        [InlineData("WallJoinsClickLengthen", 220.5, 0.5)]
        public void ClickingAWallEndShortensOrLengthensThatEnd(string button, double end2101, double start2102)
        {
            // A gap of 0 leaves only the click's own change. The pick at (219,0) lies on 2101 near
            // its end: Shorten gives 219.5 and −0.5, and Lengthen gives 220.5 and 0.5.
            Configure(0, WallShorteningType.AtStartPoint);
            HostSession host = Host.Open();
            host.QueuePick(new XYZ(219, 0, 0));
            Press(host, button);
            Document saved = Host.Saved();
            Assert.True(LineOf(saved, 2101).GetEndPoint(1).IsAlmostEqualTo(new XYZ(end2101, 0, 0)));
            Assert.True(LineOf(saved, 2102).GetEndPoint(0).IsAlmostEqualTo(new XYZ(220, start2102, 0)));
        }

        [Fact]
        public void ClickReverseTurnsAShortenedEndIntoALengthenedOne()
        {
            Configure(0, WallShorteningType.AtStartPoint);
            HostSession host = Host.Open();
            host.QueuePick(new XYZ(219, 0, 0));
            Press(host, "WallJoinsClickShorten");
            host.QueuePick(new XYZ(219, 0, 0));
            // The second pick repeats the same point, so Reverse acts on the end that was just
            // shortened.
            Press(host, "WallJoinsClickReverse");
            // Reversing gives the same 220.5 that a Lengthen click from the original state gives.
            Assert.Equal(220.5, LineOf(Host.Saved(), 2101).GetEndPoint(1).X, 3);
        }

        [Fact]
        public void ClickingTheEndOfATJoinedWallLeavesItWhereItsTypeForbidsUnjoining()
        {
            Configure(0, WallShorteningType.AtStartPoint,
                new WallTypeGapInformation { TypeName = "Generic - 1ft", TypeFamilyName = "Basic Wall", GapDistance = 0, AllowJoins = false });
            HostSession host = Host.Open();
            host.QueuePick(new XYZ(215, 31, 0));
            Press(host, "WallJoinsClickShorten");
            Assert.True(LineOf(Host.Saved(), 2104).GetEndPoint(0).IsAlmostEqualTo(new XYZ(215, 30, 0)));
        }

        [Fact]
        public void ConfigurationDialogSavesTheGapInProjectUnitsAndTheShorteningType()
        {
            Configure(0, WallShorteningType.AtStartPoint);
            Ui.Answer(f =>
            {
                // 304.8 entered in project units is saved as 1 ft, per the assertion below, and
                // index 2 is saved as AtBothEnds.
                f.Find<TextBox>("tbValue").Text = "304.8";
                f.Find<ComboBox>("comboBoxValues").SelectedIndex = 2;
                f.Find<Button>("buttonOK").PerformClick();
            }, () => Assert.Equal(Result.Succeeded, Host.Press("WallJoinsConfiguration")));
            WallJoinsConfiguration configuration = WallJoinsConfiguration.GetConfiguration();
            Assert.Equal(1, configuration.GapDistanceInFeet, 6);
            Assert.Equal(WallShorteningType.AtBothEnds, configuration.ShorteringType);
        }
    }
}
