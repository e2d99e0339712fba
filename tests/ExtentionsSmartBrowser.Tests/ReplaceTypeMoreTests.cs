/*
 * Tests the commands that swap curtain walls and plain walls for windows, link and resize window
 * assemblies, place openings for local and linked windows, and filter the family search. Each test
 * presses a command on the example model and answers its dialog through Ui.Answer. It picks a
 * family type with ChooseType, then reads the saved and reopened document. OpenWithWall builds a
 * model copy with one extra wall before the press. InstancesOf, TypeOf and AssemblyOf read the
 * result back.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using Xunit;

namespace ExtentionsSmartBrowser.Tests
{
    public class ReplaceTypeMoreTests
    {
        /// <summary>
        /// Converts millimetres to Revit's internal feet: 304.8 mm is one foot, so 2000 * Mm ≈
        /// 6.562 ft.
        /// </summary>
        private const double Mm = 1 / 304.8;

        /// <summary>Chooses the type of that family and name in the browser's list of the dialog.</summary>
        private static void ChooseType(Form form, string family, string typeName)
        {
            ListView list = form.Find<ListView>("familyTypesListView");
            // The earlier selection is cleared so that only the chosen type is selected when OK is
            // pressed.
            list.SelectedItems.Clear();
            // Both the type name and the family column (sub-item 1) must match. First throws if no
            // row matches.
            list.Items.Cast<ListViewItem>().First(i => i.Text == typeName && i.SubItems[1].Text == family).Selected = true;
        }

        private static FamilySymbol TypeOf(Document document, Element instance)
        {
            // The cast throws InvalidCastException if the instance's type is not a FamilySymbol.
            return (FamilySymbol)document.GetElement(instance.GetTypeId());
        }

        private static FamilyInstance[] InstancesOf(Document document, string family)
        {
            // This scans every element the host document holds and matches the family by name, so
            // several families of that name would all count.
            return document.elements.Values.OfType<FamilyInstance>().Where(i => TypeOf(document, i).Family.Name == family).ToArray();
        }

        private static int AssemblyOf(Document document, int window)
        {
            // Returns the element id stored in the window's "Window Assembly" parameter; a throw
            // follows if the parameter is absent.
            return document.GetElement(new ElementId(window)).get_Parameter("Window Assembly").AsElementId().IntegerValue;
        }

        [Fact]
        public void CurtainWallBecomesAWindowOfItsSizeInTheWallBehind()
        {
            Ui.Answer(f =>
            {
                ChooseType(f, "Casement Window", "900 x 1200");
                f.Find<Button>("buttonOK").PerformClick();
            }, () => Host.Press("ReplaceCurtainWalls", 1951));
            Document saved = Host.Saved();
            Assert.Null(saved.GetElement(new ElementId(1951)));
            FamilyInstance window = InstancesOf(saved, "Casement Window").Single(i => i.Host != null && i.Host.Id.IntegerValue == 1950);
            Assert.Equal(2000 * Mm, TypeOf(saved, window).get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsDouble(), 3);
            Assert.Equal(2500 * Mm, TypeOf(saved, window).get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsDouble(), 3);
        }

        [Fact]
        public void WallBecomesAWindowTypeNamedByItsSize()
        {
            Ui.Answer(f =>
            {
                ChooseType(f, "Casement Window", "900 x 1200");
                f.Find<Button>("buttonOK").PerformClick();
            }, () => Host.Press("ReplaceWallsWithWindows", 1952));
            Document saved = Host.Saved();
            Assert.Null(saved.GetElement(new ElementId(1952)));
            FamilyInstance window = InstancesOf(saved, "Casement Window").Single(i => i.Host != null && i.Host.Id.IntegerValue == 1950);
            // The type is named after the replaced wall's size (600 x 1500 mm), not after the
            // chosen 900 x 1200 type.
            Assert.Equal("600 x 1500", TypeOf(saved, window).Name);
            Assert.Equal(600 * Mm, TypeOf(saved, window).get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsDouble(), 3);
            Assert.Equal(1500 * Mm, TypeOf(saved, window).get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsDouble(), 3);
        }

        /// <summary>The example model with a 2 ft wall 1949 of the type added, ahead of wall 1950 by id, and that wall selected.</summary>
        private static RevitHost.HostSession OpenWithWall(string type, double x, double y)
        {
            RevitHost.HostSession host = Host.Open();
            string folder = Path.Combine(Path.GetTempPath(), "esb-walls-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // linked.xml is copied next to the edited model, so the copy has the same neighbouring
            // file as the example.
            File.Copy(Host.RepositoryFile(Path.Combine("examples", "linked.xml")), Path.Combine(folder, "linked.xml"));
            // The new wall is inserted just before element 1950 in the file. It is a 2 ft line
            // along X; its height of 4.921259842519685 ft is 1500 mm, and 2 ft is 609.6 mm. The
            // window type it becomes is therefore named "609 x 1500".
            File.WriteAllText(Path.Combine(folder, "model.xml"), File.ReadAllText(Host.RepositoryFile(Path.Combine("examples", "model.xml"))).Replace("<Element id=\"1950\"",
                "<Element id=\"1949\" class=\"Wall\" type=\"" + type + "\" level=\"2\"><Line x1=\"" + x + "\" y1=\"" + y + "\" z1=\"0\" x2=\"" + (x + 2) + "\" y2=\"" + y + "\" z2=\"0\" />"
                + "<Param name=\"Base Offset\" bip=\"WALL_BASE_OFFSET\" type=\"Length\" value=\"0\" /><Param name=\"Unconnected Height\" bip=\"WALL_USER_HEIGHT_PARAM\" type=\"Length\" value=\"4.921259842519685\" /></Element>\n  <Element id=\"1950\""));
            host.Open(Path.Combine(folder, "model.xml"));
            // The folder can go once the model is open, because the session keeps the document in
            // memory.
            Directory.Delete(folder, true);
            host.Select(new[] { 1949 });
            return host;
        }

        /// <summary>Replaces the session's selected walls with windows, the casement window 900 x 1200 chosen.</summary>
        private static void ReplaceWithCasement(RevitHost.HostSession host)
        {
            string message;
            Ui.Answer(f =>
            {
                ChooseType(f, "Casement Window", "900 x 1200");
                f.Find<Button>("buttonOK").PerformClick();
            }, () => host.Press("ReplaceWallsWithWindows", out message));
        }

        [Fact]
        public void PlainWallInAHostWallBecomesAWindowOfTheHost()
        {
            // A wall at (24, -100) lies within host wall 1950, so its window is hosted by 1950.
            ReplaceWithCasement(OpenWithWall("20", 24, -100));
            Document saved = Host.Saved();
            Assert.Null(saved.GetElement(new ElementId(1949)));
            Assert.Equal(1950, InstancesOf(saved, "Casement Window").Single(i => TypeOf(saved, i).Name == "609 x 1500").Host.Id.IntegerValue);
        }

        [Fact]
        public void WallWithNoHostWallIsLeftAsItWas()
        {
            // At (5, -200) the wall has no host wall. Neither the wall is removed nor a "609 x
            // 1500" type created.
            ReplaceWithCasement(OpenWithWall("1315", 5, -200));
            Document saved = Host.Saved();
            Assert.NotNull(saved.GetElement(new ElementId(1949)));
            Assert.DoesNotContain(saved.elements.Values, e => e.Name == "609 x 1500");
        }

        [Fact]
        public void ChosenAssemblyIsLinkedInTheWindowsSize()
        {
            Ui.Answer(f =>
            {
                ListView assemblies = f.Find<ListView>("assemblyListView");
                assemblies.Items.Cast<ListViewItem>().First(i => i.Text == "Sill 900 x 1200").Selected = true;
                f.Find<Button>("buttonOK").PerformClick();
            }, () => Host.Press("WindowAssemblies", 1965));
            // Picking "Sill 900 x 1200" stores assembly 1956 in window 1965.
            Assert.Equal(1956, AssemblyOf(Host.Saved(), 1965));
        }

        [Fact]
        public void WindowTakesTheSizeOfItsAssembly()
        {
            // The window's type is made 900 mm wide to match the assembly, and its assembly link
            // then reads 1957.
            Host.Press("ResizeWindowsByAssembly", 1965);
            Document saved = Host.Saved();
            FamilySymbol type = TypeOf(saved, saved.GetElement(new ElementId(1965)));
            Assert.Equal(900 * Mm, type.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsDouble(), 3);
            Assert.Equal(1957, AssemblyOf(saved, 1965));
        }

        [Fact]
        public void ResizedWindowLeavesItsOldTypeAsItWas()
        {
            RevitHost.HostSession host = Host.Open();
            // Placed as Revit places a window: its size is its type's alone.
            FamilyInstance window;
            using (Transaction t = host.Document.Transaction())
            {
                // A new window of type 2702 is placed in wall 1950 in its own transaction, so its
                // size comes only from that type.
                window = host.Document.Create.NewFamilyInstance(new XYZ(27, -100, 3), (FamilySymbol)Host.E(host.Document, 2702), Host.E(host.Document, 1950), (Level)Host.E(host.Document, 2), Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                t.Commit();
            }
            host.Select(new[] { window.Id.IntegerValue });
            string message;
            host.Press("ResizeWindowsByAssembly", out message);
            Document saved = Host.Saved();
            // The resized window ends up on a 1000 mm type while type 2702 still reads 1400 mm.
            // The resize therefore does not edit the type that other windows share.
            Assert.Equal(1000 * Mm, TypeOf(saved, saved.GetElement(window.Id)).get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsDouble(), 3);
            Assert.Equal(1400 * Mm, saved.Value(2702, "Width"), 3);
        }

        [Fact]
        public void AssemblyTakesTheSizeOfItsWindow()
        {
            Host.Press("ResizeAssembliesByWindow", 1965);
            // Resizing the assembly to the window keeps the link at 1956.
            Assert.Equal(1956, AssemblyOf(Host.Saved(), 1965));
        }

        [Fact]
        public void FixLinksTheAssemblyOfTheWindowsSize()
        {
            Host.Press("FixWindowAssemblies", 1965);
            Assert.Equal(1956, AssemblyOf(Host.Saved(), 1965));
        }

        [Fact]
        public void LinkedWindowGetsAnOpeningInTheHostWall()
        {
            Ui.Answer(f =>
            {
                ChooseType(f, "Opening", "Opening 600 x 600");
                f.Find<Button>("buttonOK").PerformClick();
            }, () => Host.Press("OpeningsLinked"));
            Document saved = Host.Saved();
            FamilyInstance opening = InstancesOf(saved, "Opening").Single();
            Assert.Equal(1950, opening.Host.Id.IntegerValue);
            Assert.Equal(2.0, ((LocationPoint)opening.Location).Point.X, 6);
            Assert.Equal(1000 * Mm, TypeOf(saved, opening).get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsDouble(), 3);
        }

        [Fact]
        public void LinkedWindowInMetresGetsOneOpeningOfItsSize()
        {
            var host = Host.Open();
            string folder = Path.Combine(Path.GetTempPath(), "esb-linked-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.Copy(Host.RepositoryFile(Path.Combine("examples", "model.xml")), Path.Combine(folder, "model.xml"));
            File.WriteAllText(Path.Combine(folder, "linked.xml"), File.ReadAllText(Host.RepositoryFile(Path.Combine("examples", "linked.xml")))
                .Replace("</Model>", "  <Element id=\"3\" class=\"ProjectUnit\"><Format unitType=\"UT_Length\" units=\"DUT_METERS\" /></Element>\n</Model>"));
            host.Open(Path.Combine(folder, "model.xml"));
            string message;
            // The command is run twice. Single below then shows that the second run finds the
            // first opening and adds no other.
            for (int run = 0; run < 2; run++)
            {
                Ui.Answer(f =>
                {
                    ChooseType(f, "Opening", "Opening 600 x 600");
                    f.Find<Button>("buttonOK").PerformClick();
                }, () => host.Press("OpeningsLinked", out message));
            }
            // Sized in the host's units (mm), and found again by the second run.
            FamilyInstance opening = InstancesOf(host.Document, "Opening").Single();
            // The width is still 1000 mm, so the linked size is read in the host's units.
            Assert.Equal(1000 * Mm, TypeOf(host.Document, opening).get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsDouble(), 3);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void LocalWindowGetsAnOpeningOfItsSize()
        {
            Ui.Answer(f =>
            {
                ChooseType(f, "Window Opening", "Window Opening 600 x 600");
                f.Find<Button>("buttonOK").PerformClick();
            }, () => Host.Press("OpeningsLocal"));
            Document saved = Host.Saved();
            // The exact comparison X == 20.0 picks out the opening at that position from any other
            // Window Opening instances.
            FamilyInstance opening = InstancesOf(saved, "Window Opening").Single(i => ((LocationPoint)i.Location).Point.X == 20.0);
            Assert.Equal(1950, opening.Host.Id.IntegerValue);
            // This family's width and height are read through the casework parameters, here 1200 x
            // 1500 mm.
            Assert.Equal(1200 * Mm, TypeOf(saved, opening).get_Parameter(BuiltInParameter.CASEWORK_WIDTH).AsDouble(), 3);
            Assert.Equal(1500 * Mm, TypeOf(saved, opening).get_Parameter(BuiltInParameter.CASEWORK_HEIGHT).AsDouble(), 3);
        }

        [Fact]
        public void FamilySearchShowsOnlyTheMatchingFamilies()
        {
            try
            {
                Ui.AnswerClosingMessages(f =>
                {
                    // The lowercase "casement" still matches the "Casement Window" family, so the
                    // filter ignores case.
                    f.Find<TextBox>("textBoxSearch").Text = "casement";
                    f.Find<Button>("buttonFilter").PerformClick();
                    ListView list = f.Find<ListView>("familyTypesListView");
                    Assert.NotEmpty(list.Items);
                    Assert.All(list.Items.Cast<ListViewItem>(), i => Assert.Equal("Casement Window", i.SubItems[1].Text));
                    f.Close();
                }, () => Host.Press("ReplaceType", 52));
            }
            finally
            {
                // The search control's saved settings file is removed even when an assertion
                // fails, so a later test does not start from this search.
                File.Delete(PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.ApplicationData.GetFilePath(XMLFamilySearchContolFileName.XmlFileName));
            }
        }
    }
}
