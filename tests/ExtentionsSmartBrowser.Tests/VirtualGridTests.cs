/*
 * Covers the virtual grid commands: inserting air terminals, sprinklers and other types on a grid,
 * the hidden group dialog, group selection and the special grid. Grid members carry a VGridSchema
 * entity whose GroupID ties them to a grid, and whose ExtendInfo and ElementInfo fields hold XML
 * that the tests read back with Serializer.DeserializeXml. The private helpers open a fresh
 * session, select and queue picks, press a command, then filter family instances of a type id and
 * read their points. Type ids 1511, 1513, 1515, 1521, 1525 and 628208 belong to the example
 * document.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.Grouping;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Schemas;
using RevitHost;
using Xunit;

namespace ExtentionsSmartBrowser.Tests
{
    /// <summary>
    /// The example's space 1500 (20 x 16 ft, walls 1501-1504, ceiling 1505 at 9 ft) holds a diffuser grid
    /// (place holders 1530-1533, group "vg-1500") and a sprinkler grid (1540-1543, group "vg-1540"), 2 x 2
    /// points each.
    /// </summary>
    public class VirtualGridTests
    {
        /// <summary>
        /// The selected tree node is a second-level node, found because one of its children carries
        /// the type name; the list of that node's types is then searched for the item.
        /// </summary>
        private static void ChooseTypeAndOk(Form form, string typeName)
        {
            TreeView tree = form.Find<TreeView>("familyTreeView");
            tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(c => c.Nodes.Cast<TreeNode>()).First(n => n.Nodes.Cast<TreeNode>().Any(t => t.Text == typeName));
            ListView list = form.Find<ListView>("familyTypesListView");
            list.SelectedItems.Clear();
            list.Items.Cast<ListViewItem>().First(i => i.Text == typeName).Selected = true;
            form.Find<Button>("buttonOK").PerformClick();
        }

        /// <summary>Sets a row of the grid dialog by its parameter name; with scale, multiplies its value.</summary>
        private static void SetRule(Form form, string name, string value, double scale = 0)
        {
            DataGridView grid = form.Find<DataGridView>("dgData");
            DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Name"].Value == name);
            row.Cells["Value"].Value = scale != 0 ? (double.Parse(row.Cells["Value"].Value.ToString()) * scale).ToString() : value;
        }

        /// <summary>
        /// Each call opens a new session, so every press starts from the example document. Picks
        /// are element ids queued in order; the message from the command is discarded.
        /// </summary>
        private static Result Press(string button, int[] selection, params int[] picks)
        {
            HostSession host = Host.Open();
            host.Select(selection);
            foreach (int pick in picks) host.QueuePick(pick);
            string message;
            return host.Press(button, out message);
        }

        /// <summary>
        /// Returns every family instance whose type id matches, in collector order.
        /// </summary>
        private static List<FamilyInstance> Instances(Document document, int typeId)
        {
            return new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(f => f.GetTypeId().IntegerValue == typeId).ToList();
        }

        /// <summary>
        /// Yields null when the element has no valid VGridSchema entity, so elements outside a grid
        /// compare as null.
        /// </summary>
        private static string GridGroup(Element element)
        {
            Entity entity = element.GetEntity(VGridSchema.GetSchema());
            return entity.IsValid() ? entity.Get<string>("GroupID") : null;
        }

        private static XYZ Point(Element element)
        {
            return ((LocationPoint)element.Location).Point;
        }

        [Fact]
        public void InsertHiddenGroupPlacesTaggedAirTerminalsUnderTheCeilingAndOpensTheGridDialog()
        {
            bool dialog = false;
            // The same handler answers two dialogs: the type chooser first, then
            // FormExtendedRuleParameters, which is cancelled after recording that it appeared.
            Ui.Answer(f =>
            {
                if (f is FormExtendedRuleParameters)
                {
                    dialog = true;
                    f.Find<Button>("buttonCancel").PerformClick();
                }
                else ChooseTypeAndOk(f, "600 x 600");
            }, () => Press("InsertHiddenGroup", new[] { 1530 }, 1501));
            List<FamilyInstance> placed = Instances(Host.Saved(), 1511);
            Assert.True(dialog);
            Assert.Equal(4, placed.Count);
            Assert.All(placed, p => Assert.Equal(1505, p.Host.Id.IntegerValue));
            // The ceiling 1505 sits at 9 ft, so every terminal is hosted by it at Z = 9.
            Assert.All(placed, p => Assert.Equal(9, Point(p).Z, 6));
            // All four terminals share one nonempty grid group.
            Assert.Single(placed.Select(GridGroup).Distinct());
            Assert.False(string.IsNullOrEmpty(GridGroup(placed[0])));
        }

        [Fact]
        public void GridDialogOkRecalculatesTheGridAddsMembersAndMovesThem()
        {
            Ui.Answer(f =>
            {
                // Three columns with half the spacing around the centre X of 310: 310 − 6.562 =
                // 303.438 and 310 + 6.562 = 316.562. With the two rows this gives the six members
                // counted below.
                SetRule(f, "Number_X", "3");
                SetRule(f, "Distance_X", null, 0.5);
                f.Find<Button>("buttonOK").PerformClick();
            }, () => Press("ManageHiddenGroup", new[] { 1530 }));
            Document saved = Host.Saved();
            List<FamilyInstance> grid = Instances(saved, 1521);
            Assert.Equal(6, grid.Count);
            Assert.All(grid, g => Assert.Equal("vg-1500", GridGroup(g)));
            Assert.Equal(new[] { 303.438, 310.0, 316.562 }, grid.Select(g => System.Math.Round(Point(g).X, 3)).Distinct().OrderBy(x => x));
            // No instance of type 1525 may remain after the recalculation.
            Assert.Empty(Instances(saved, 1525));
        }

        [Fact]
        public void LockingAppliesTheValuesAndKeepsTheGroupLocked()
        {
            Ui.Answer(f =>
            {
                // A single column collapses both rows to the centre line X = 310, leaving two
                // members.
                SetRule(f, "Number_X", "1");
                f.Find<Button>("buttonLock").PerformClick();
                f.Find<Button>("buttonOK").PerformClick();
            }, () => Press("ManageHiddenGroup", new[] { 1530 }));
            List<FamilyInstance> grid = Instances(Host.Saved(), 1521);
            Assert.Equal(2, grid.Count);
            Assert.All(grid, g => Assert.Equal(310.0, Point(g).X, 6));
            // ExtendInfo holds LockedGroupExtendInfo as XML; its GroupLocked flag shows the lock
            // survived OK.
            LockedGroupExtendInfo info = (LockedGroupExtendInfo)PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.Serializer.DeserializeXml(
                grid[0].GetEntity(VGridSchema.GetSchema()).Get<string>("ExtendInfo"), typeof(LockedGroupExtendInfo));
            Assert.True(info.GroupLocked);
        }

        [Fact]
        public void SelectionsTakeTheHiddenGroupMembersOfTheSpace()
        {
            HostSession host = Host.Open();
            string message;
            // The same session is reused; each command gets member 1531 selected and must end with
            // all four place holders of grid vg-1500 selected.
            foreach (string button in new[] { "SelectHiddenGroupSameGroup", "SelectSameHiddenGroup", "SelectHiddenGroupsInSpaces" })
            {
                host.Select(new[] { 1531 });
                Assert.Equal(Result.Succeeded, host.Press(button, out message));
                Assert.Equal(new[] { 1530, 1531, 1532, 1533 }, host.CommandData.Application.ActiveUIDocument.Selection.GetElementIds().Select(i => i.IntegerValue).OrderBy(i => i));
            }
        }

        [Fact]
        public void AirTerminalsOnGridAreHostedByTheCeilingAndBoundToTheGrid()
        {
            Ui.Answer(f => ChooseTypeAndOk(f, "600 x 600"), () => Press("InsertAirTerminalsOnGrid", new[] { 1530 }));
            Document saved = Host.Saved();
            List<FamilyInstance> placed = Instances(saved, 1511);
            Assert.Equal(4, placed.Count);
            Assert.All(placed, p => Assert.Equal(1505, p.Host.Id.IntegerValue));
            // RvtGroup.GetGroup of the first terminal is taken as the shared group, and each grid
            // cell's ElementInfo must name it in binding.BindsToGroup.
            string group = RvtGroup.GetGroup(placed[0]);
            Assert.All(placed, p => Assert.Equal(group, RvtGroup.GetGroup(p)));
            List<FamilyInstance> grid = Instances(saved, 1521);
            // Each terminal must sit at the exact X and Y of some grid member of type 1521.
            Assert.All(placed, p => Assert.Contains(grid, g => Point(g).X == Point(p).X && Point(g).Y == Point(p).Y));
            string elementInfo = grid[0].GetEntity(VGridSchema.GetSchema()).Get<string>("ElementInfo");
            MepSchemaSubclass cell = (MepSchemaSubclass)PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.Serializer.DeserializeXml(elementInfo, typeof(MepSchemaSubclass));
            Assert.Equal(group, cell.binding.BindsToGroup);
        }

        [Fact]
        public void SprinklersAndOtherTypesGoOnTheirGrids()
        {
            // The first insert counts sprinklers of type 1513 hosted by the ceiling; the second
            // press opens a new session from the example document.
            Ui.Answer(f => ChooseTypeAndOk(f, "K80"), () => Press("InsertSprinklersOnGrid", new[] { 1540 }));
            Assert.Equal(4, Instances(Host.Saved(), 1513).Count(s => s.Host != null && s.Host.Id.IntegerValue == 1505));
            Ui.Answer(f => ChooseTypeAndOk(f, "Marker"), () => Press("InsertOnGrid", new[] { 1530 }));
            List<FamilyInstance> markers = Instances(Host.Saved(), 1515);
            Assert.Equal(4, markers.Count);
            // Markers are placed at Z = 5.9055 ft, not at the ceiling height.
            Assert.All(markers, m => Assert.Equal(5.9055, Point(m).Z, 3));
        }

        [Fact]
        public void SpecialGridIsPlacedUnderTheCeilingAlignedToTheWall()
        {
            Ui.Answer(f => ChooseTypeAndOk(f, "Special Grid"), () => Press("SpecialGrid", new[] { 1530 }, 1501));
            FamilyInstance grid = Instances(Host.Saved(), 628208).Single();
            Assert.Equal(9, Point(grid).Z, 6);
            // Both sizes are rounded and sorted so the check holds whichever way the grid is
            // aligned to wall 1501: the space is 16 by 20 ft.
            Assert.Equal(new[] { 16.0, 20.0 }, new[] { grid.get_Parameter("Width").AsDouble(), grid.get_Parameter("Length").AsDouble() }.Select(v => System.Math.Round(v, 3)).OrderBy(v => v));
        }

        [Fact]
        public void AGridPlaceHolderWithUnreadableGridDataPlacesNothingAndDoesNotFail()
        {
            HostSession host = Host.Open();
            // The stored entity is changed inside a committed transaction before the command runs.
            using (Transaction t = host.Document.Transaction())
            {
                Element placeHolder = Host.E(host.Document, 1530);
                Entity entity = placeHolder.GetEntity(VGridSchema.GetSchema());
                // The stored grid info reads back as null.
                entity.Set<string>("GridInfo", "<VirtualGridInfo xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:nil=\"true\" />");
                placeHolder.SetEntity(entity);
                t.Commit();
            }
            host.Select(new[] { 1530 });
            string message;
            // The command must still report success, while no air terminal of type 1511 is
            // created.
            Assert.Equal(Result.Succeeded, host.Press("InsertAirTerminalsOnGrid", out message));
            Assert.Empty(Instances(host.Document, 1511));
        }
    }
}
