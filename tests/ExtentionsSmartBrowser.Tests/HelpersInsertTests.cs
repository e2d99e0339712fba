/*
 * Checks insert-side helpers on the example model. They cover linking or resizing a window by an
 * assembly, finding virtual-grid members in a space and sorting them by group, and placing air
 * terminals on a grid and tracing them back. They also cover reading grid members from the
 * selection or a pick, the throw-symbol prompt, initialising a special grid, and a parameter write
 * that survives a later rollback. Dialogs are answered through Ui.Answer with ChooseTypeAndOk.
 * Work committed in a transaction is checked on the model that Host.Saved reopens.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Commands;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.Grouping;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.Sprinklers;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.MEP.Utilities;
using RevitHost;
using Xunit;

namespace ExtentionsSmartBrowser.Tests
{
    /// <summary>
    /// Helpers of the insert, grid and window assembly code, run on the example's space 1500 (diffuser grid
    /// 1530-1533 "vg-1500", sprinkler grid 1540-1543 "vg-1540") and window 1965 (assembly 1957).
    /// </summary>
    public class HelpersInsertTests
    {
        /// <summary>
        /// Ids are sorted so comparisons do not depend on the order a search returns elements.
        /// </summary>
        private static int[] Ids(IEnumerable<Element> elements)
        {
            return elements.Select(e => e.Id.IntegerValue).OrderBy(i => i).ToArray();
        }

        private static FamilyInstance Instance(Document document, int id)
        {
            return (FamilyInstance)document.GetElement(new ElementId(id));
        }

        private static void ChooseTypeAndOk(Form form, string typeName)
        {
            TreeView tree = form.Find<TreeView>("familyTreeView");
            // The family node is the second-level tree node that has a child whose text is the
            // type name.
            tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(c => c.Nodes.Cast<TreeNode>()).First(n => n.Nodes.Cast<TreeNode>().Any(t => t.Text == typeName));
            ListView list = form.Find<ListView>("familyTypesListView");
            // Only after the family is selected is the type picked in the list and OK clicked.
            list.Items.Cast<ListViewItem>().First(i => i.Text == typeName).Selected = true;
            form.Find<Button>("buttonOK").PerformClick();
        }

        [Fact]
        public void WindowIsLinkedOrResizedByItsAssemblyInsideTheCallersTransaction()
        {
            Document doc = Host.Open().Document;
            // Both replacement calls run inside this one transaction, which commits them together.
            using (Transaction t = doc.Transaction())
            {
                // Same size as the window: only the link changes.
                CategoryBrowserController.replaceWindowByAssemblyDimensionOneNoTransaction(new ElementId(1956), 1965, doc);
                // The type stays 1961 and the instance's Window Assembly now points to 1956.
                Assert.Equal(1961, Instance(doc, 1965).GetTypeId().IntegerValue);
                Assert.Equal(1956, Instance(doc, 1965).get_Parameter("Window Assembly").AsElementId().IntegerValue);
                // Another size: the family's type of that size and assembly is taken.
                CategoryBrowserController.replaceWindowByAssemblyDimensionOneNoTransaction(new ElementId(1957), 1965, doc);
                t.Commit();
            }
            // After the switch to assembly 1957, the committed type read from the saved model is
            // 1962.
            Assert.Equal(1962, Instance(Host.Saved(), 1965).GetTypeId().IntegerValue);
        }

        [Fact]
        public void SpaceSearchesFindTheGridsOfTheSpaceAndSortThemByGroup()
        {
            Document doc = Host.Open().Document;
            SpatialElement space = (SpatialElement)doc.GetElement(new ElementId(1500));
            List<FamilyInstance> diffuserGrid = RvtGroup.GetGroupElementsSubComp(space);
            Assert.Equal(new[] { 1530, 1531, 1532, 1533 }, Ids(diffuserGrid));
            List<int> categories = new List<int> { (int)BuiltInCategory.OST_Sprinklers };
            List<FamilyInstance> sprinklerGrid = SpatialElementUtilities.GetAllFamilyInstancesInSpatialElements(new List<SpatialElement> { space }, categories);
            Assert.Equal(new[] { 1540, 1541, 1542, 1543 }, Ids(sprinklerGrid));
            // With null as the group list, the grouping search returns the same four sprinklers as
            // the plain category search.
            Assert.Equal(Ids(sprinklerGrid), Ids(VirtualGridSubcomponent.GetAllGroupingElementsInSpatialElements(new List<SpatialElement> { space }, null, categories)));
            // Groups are keyed by group id. With the sprinkler filter, the diffuser grid's key is
            // present but empty, while the sprinkler grid's group holds all four members.
            Dictionary<string, List<FamilyInstance>> groups = RvtGroup.SortToGroups(diffuserGrid.Concat(sprinklerGrid).ToList(), new SprinklerVirtualGridElementSelectionFilter());
            Assert.Empty(groups["vg-1500"]);
            Assert.Equal(Ids(sprinklerGrid), Ids(groups["vg-1540"]));
        }

        [Fact]
        public void PlacedAirTerminalsAreFoundByTheirGroupAndLeadBackToTheirGrid()
        {
            HostSession host = Host.Open();
            host.Select(new[] { 1530 });
            string message;
            // Pressing the command with grid member 1530 selected and type "600 x 600" chosen
            // places duct terminals in space 1500.
            Ui.Answer(f => ChooseTypeAndOk(f, "600 x 600"), () => host.Press("InsertAirTerminalsOnGrid", out message));
            Document doc = host.Document;
            List<SpatialElement> spaces = new List<SpatialElement> { (SpatialElement)doc.GetElement(new ElementId(1500)) };
            List<int> terminals = new List<int> { (int)BuiltInCategory.OST_DuctTerminal };
            List<FamilyInstance> placed = SpatialElementUtilities.GetAllFamilyInstancesInSpatialElements(spaces, terminals);
            Assert.Equal(4, placed.Count);
            string group = RvtGroup.GetGroup(placed[0]);
            // The placed terminals share one group, so filtering by it finds all four, while the
            // grid's own group "vg-1500" finds none.
            Assert.Equal(Ids(placed), Ids(VirtualGridSubcomponent.GetAllGroupingElementsInSpatialElements(spaces, new List<string> { group }, terminals)));
            Assert.Empty(VirtualGridSubcomponent.GetAllGroupingElementsInSpatialElements(spaces, new List<string> { "vg-1500" }, terminals));
            // A placed terminal leads back to its grid's member in group "vg-1500". A grid member
            // itself gives null.
            Assert.Equal("vg-1500", RvtGroup.GetGroupID(VirtualGridSubcomponent.GetVGSubComponentFromElement(doc, placed[0])));
            Assert.Null(VirtualGridSubcomponent.GetVGSubComponentFromElement(doc, Instance(doc, 1530)));
        }

        [Fact]
        public void GridMembersComeFromTheSelectionOrElseFromAPick()
        {
            HostSession host = Host.Open();
            VirtualGridElementSelectionFilter filter = new VirtualGridElementSelectionFilter();
            // The filter accepts only 1530 of the selection, so the queued pick 1532 is left
            // unused for the next call.
            host.Select(new[] { 1530, 1540, 1501 });
            host.QueuePick(1532);
            Assert.Equal(new[] { 1530 }, Ids(VirtualGridSubcomponent.GetVGSubComponentsFromSelectionOrPrompt(host.Document, filter)));
            host.Select(new[] { 1540 });
            // When the selection holds no accepted member, the queued pick 1532 is taken instead.
            Assert.Equal(new[] { 1532 }, Ids(VirtualGridSubcomponent.GetVGSubComponentsFromSelectionOrPrompt(host.Document, filter)));
        }

        [Fact]
        public void ThrowSymbolPromptOffersTheMarkedSprinklerTypes()
        {
            HostSession host = Host.Open();
            FamilySymbol chosen = null;
            Ui.Answer(f =>
            {
                Assert.Equal("Throw", f.Text);
                // Only the "Sprinkler Grid" type is offered in the list, and the form's title is
                // the text passed to the prompt.
                Assert.Equal(new[] { "Sprinkler Grid" }, f.Find<ListView>("familyTypesListView").Items.Cast<ListViewItem>().Select(i => i.Text));
                ChooseTypeAndOk(f, "Sprinkler Grid");
            }, () => chosen = PlacementGridUtilities.PromptToSelectThrowSymbol(host.CommandData, "Throw"));
            Assert.Equal(1523, chosen.Id.IntegerValue);
        }

        [Fact]
        public void InitialisedSpecialGridIsTwoByTwoWithItsOffsetAsElevation()
        {
            Document doc = Host.Open().Document;
            FamilyInstance grid = null;
            VirtualGridCommandUtilities.RunInGlobalTransaction(doc, "test", () =>
            {
                // Symbol 628208 is placed at the origin on level 2 inside the global transaction,
                // so its parameters can be set right away.
                grid = doc.Create.NewFamilyInstance(new XYZ(0, 0, 0), (FamilySymbol)doc.GetElement(new ElementId(628208)), (Level)doc.GetElement(new ElementId(2)), StructuralType.NonStructural);
                grid.get_Parameter("Offset").Set(2.5);
                // With false, the 2.5 Offset is copied to Diffuser Elevation and the grid is set
                // to a predefined 2 by 2.
                SpecialGrid.InitalizeGrid(grid, false);
                return Result.Succeeded;
            });
            Assert.Equal(2.5, grid.get_Parameter("Diffuser Elevation").AsDouble(), 6);
            Assert.Equal(new[] { 1, 2, 2 }, new[] { "Use Predefined Number", "Number X", "Number Y" }.Select(n => grid.get_Parameter(n).AsInteger()));
            // The call with the default argument resets both Offset and Diffuser Elevation to 0.
            VirtualGridCommandUtilities.RunInGlobalTransaction(doc, "test", () => { SpecialGrid.InitalizeGrid(grid); return Result.Succeeded; });
            Assert.Equal(0, grid.get_Parameter("Offset").AsDouble(), 6);
            Assert.Equal(0, grid.get_Parameter("Diffuser Elevation").AsDouble(), 6);
        }

        [Fact]
        public void AsIsWriteTakesTheParametersUnitAndIsKeptWhenWhatFollowsIsRolledBack()
        {
            Document doc = Host.Open().Document;
            FamilyInstance placeHolder = Instance(doc, 1530);
            VirtualGridCommandUtilities.RunInGlobalTransaction(doc, "test", () =>
            {
                // The value is read in the parameter's display unit (millimetres), whatever unit is passed.
                ParameterSetter.WriteDoubleParameterToFamilyInstanceAsIs(placeHolder, "Diffuser_Elevation", DisplayUnitType.DUT_DECIMAL_FEET, 600);
                placeHolder.get_Parameter("Diffuser_Elevation").Set(5.0);
                // The rollback undoes the later Set(5.0) but not the as-is write before it, as the
                // saved model shows.
                GlobalTransaction.RollBackTransaction();
                return Result.Succeeded;
            });
            // 600 millimetres are stored in internal feet as 600 / 304.8, about 1.9685.
            Assert.Equal(600 / 304.8, Host.Saved().Value(1530, "Diffuser_Elevation"), 6);
        }
    }
}
