using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using RevitHost;
using Xunit;

namespace ExtentionsSmartBrowser.Tests
{
    /// <summary>
    /// Keynotes, the chart formula of a duct terminal family and the development commands.
    /// </summary>
    public class KeynoteTests
    {
        private static string Keynote(Document document, int id)
        {
            return document.GetElement(new ElementId(id)).get_Parameter("Keynote").AsString();
        }

        [Fact]
        public void ApplyKeyNoteWritesThePickedKeyIntoAllSelectedElements()
        {
            // 2010 matches the rule (furniture marked F2), so the picker opens on "12 50 00" and "desk";
            // 2011 matches no rule and gets the key too.
            string shown = null;
            Result result = Result.Failed;
            Ui.Answer(f =>
            {
                TreeView tree = f.Find<TreeView>("treeViewKeyNotes");
                // The matching entry is shown under its parents.
                for (TreeNode n = tree.Nodes.Count == 1 ? tree.Nodes[0] : null; n != null; n = n.Nodes.Count == 1 ? n.Nodes[0] : null)
                {
                    shown += "|" + n.Text;
                }
                f.Find<Button>("buttonOK").PerformClick();
            }, () => result = Host.Press("ApplyKeyNote", 2010, 2011));

            Assert.Equal(Result.Succeeded, result);
            Assert.Equal("|12  Furnishings|12 50 00  Furniture|12 50 00.A1  Office desk", shown);
            Document saved = Host.Saved();
            Assert.Equal("12 50 00.A1", Keynote(saved, 2010));
            Assert.Equal("12 50 00.A1", Keynote(saved, 2011));
        }

        [Fact]
        public void ApplyKeyNoteWritesTheKeynoteThatTheUserPicked()
        {
            // The user clears the search ("desk") and picks the meeting table instead of the desk shown first.
            Ui.Answer(f =>
            {
                f.Find<TextBox>("textBoxSearch").Text = "";
                TreeView tree = f.Find<TreeView>("treeViewKeyNotes");
                // The key "12 50 00" still narrows the tree to 12 / 12 50 00 / its entries.
                tree.SelectedNode = tree.Nodes[0].Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == "12 50 00.A2  Meeting table");
                f.Find<Button>("buttonOK").PerformClick();
            }, () => Assert.Equal(Result.Succeeded, Host.Press("ApplyKeyNote", 2010)));
            Assert.Equal("12 50 00.A2", Keynote(Host.Saved(), 2010));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ChartFormulaGivesThePressureDropOfTheChartInEveryType(bool widthsInverted)
        {
            // The family's readings follow p = 2e6 q² / d⁴ (q m³/h, d mm, p Pa), d the type's name. With the
            // widths set to 25000 mm² / d (Ø125 200 mm, Ø160 156.25 mm, Ø200 125 mm) B grows with the width.
            string family = Host.RepositoryFile(System.IO.Path.Combine("examples", "duct_terminal_family.xml"));
            if (widthsInverted)
            {
                string copy = System.IO.Path.GetTempFileName();
                System.IO.File.WriteAllText(copy, System.IO.File.ReadAllText(family).Replace("0.4101049868766404", "w200")
                    .Replace("0.6561679790026247", "0.4101049868766404").Replace("w200", "0.6561679790026247")
                    .Replace("0.5249343832020997", "0.5126312335958005"));
                family = copy;
            }
            HostSession host = Host.Open();
            host.Open(family);
            string message = null;
            Result result = Result.Failed;
            Ui.AnswerClosingMessages(f =>
            {
                f.Find<Button>("buttonCalculate").PerformClick();
                f.Find<Button>("buttonClose").PerformClick();
            }, () => result = host.Press("ChartFormula", out message));
            Assert.Equal(Result.Succeeded, result);

            Document saved = Host.Saved();
            FamilyManager manager = saved.FamilyManager;
            FamilyType type = manager.Types.Cast<FamilyType>().First(t => t.Name == "Ø160");
            using (Transaction transaction = saved.Transaction())
            {
                manager.CurrentType = type;
                manager.Set(manager.get_Parameter("Air Flow"), UnitUtils.ConvertToInternalUnits(250, DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR));
                double pascal = UnitUtils.ConvertFromInternalUnits(type.AsDouble(manager.get_Parameter("Pressure Drop")).Value, DisplayUnitType.DUT_PASCALS);
                Assert.Equal(2e6 * 250 * 250 / Math.Pow(160, 4), pascal, 6);
                Assert.Equal(2, type.AsDouble(manager.get_Parameter("A")).Value, 9);
            }
        }

        [Fact]
        public void ChartFormulaNeedsAFamilyDocument()
        {
            Assert.Equal(Result.Cancelled, Host.Press("ChartFormula"));
        }

        [Fact]
        public void TestConnectorInfoAndAnalyticalOpeningsShowWhatTheyRead()
        {
            // The valve's inlet (3.048 internal units, 10 Pa) and the pipe whose end it takes, in FormShowData.
            string shown = null;
            Ui.Answer(f =>
            {
                shown = string.Join("|", f.Find<DataGridView>("dataGrid").Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Id"].Value + " " + r.Cells["PresureDropDisplay"].Value));
                f.Find<Button>("buttonOK").PerformClick();
            }, () => Assert.Equal(Result.Succeeded, Host.Press("TestConnectorInfo", 2022)));
            Assert.Equal("2022 10|2023 0", shown);

            // One line per opening: window 51 is 1200 x 1500 mm.
            string message;
            Assert.Equal(Result.Succeeded, Host.Open().Press("AnalyticalOpenings", out message));
            Assert.Contains("{ id = 51, mark = W1, Height = 1500, Width = 1200, area = 1.8 }", message);
        }

        [Fact]
        public void StoreDataInWallKeepsTheWallsMidPoint()
        {
            Assert.Equal(Result.Succeeded, Host.Press("StoreDataInWall", 30));

            Document saved = Host.Saved();
            Wall wall = (Wall)saved.GetElement(new ElementId(30));
            Schema schema = Schema.Lookup(new Guid("720080CB-DA99-40DC-9415-E53F280AA1F0"));
            XYZ stored = wall.GetEntity(schema).Get<XYZ>(schema.GetField("WireSpliceLocation"), DisplayUnitType.DUT_METERS);
            XYZ middle = ((LocationCurve)wall.Location).Curve.Evaluate(0.5, true);
            Assert.True(stored.IsAlmostEqualTo(middle), stored + " " + middle);
        }
    }
}
