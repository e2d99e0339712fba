/*
 * Runs the MEP commands on the example's pipe system and placeholders in the test host and checks
 * their effects. These are which elements end up selected, what the system form's tree shows, how
 * connectors are joined, and which rows the interference command leaves in its browser. Commands
 * that ask for an element get it from a queued pick. Commands that show a form run inside
 * Ui.Answer, whose handler reads the form and closes it so the press can finish.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.MEP.SystemElementsWalker;
using RevitHost;
using Xunit;

namespace ExtentionsSmartBrowser.Tests
{
    /// <summary>
    /// The MEP jobs on the example's sprinkler pipe system (2220-2226 in spaces 2201, 2202) and placeholders (2240-2244).
    /// </summary>
    public class MepTests
    {
        /// <summary>
        /// Opens a fresh session, sets the selection, queues one pick and presses. The session is
        /// returned because the selection the command leaves is read from it afterwards.
        /// </summary>
        private static HostSession PressWithPick(string button, int[] selection, int pick, out Result result)
        {
            HostSession host = Host.Open();
            host.Select(selection);
            host.QueuePick(pick);
            string message;
            result = host.Press(button, out message);
            return host;
        }

        private static int[] Selected(HostSession host)
        {
            // Sorted so the comparison does not depend on the order in which the command selected.
            return host.CommandData.Application.ActiveUIDocument.Selection.GetElementIds().Select(i => i.IntegerValue).OrderBy(i => i).ToArray();
        }

        [Fact]
        public void SelectSystemSelectsTheTreeDownstreamOfThePickedPipe()
        {
            Result result;
            HostSession host = PressWithPick("SelectSystem", new int[0], 2220, out result);
            Assert.Equal(Result.Succeeded, result);
            // The six elements reached downstream of 2220; box 2226 is not among them.
            Assert.Equal(new[] { 2220, 2221, 2222, 2223, 2224, 2225 }, Selected(host));
        }

        [Fact]
        public void WalkingFromABranchDoesNotGoUpstreamAndWithoutEndsLeavesTheSprinklersOut()
        {
            Result result;
            HostSession host = PressWithPick("SelectSystemWithoutEnds", new int[0], 2222, out result);
            // Only 2222 remains: the walk from the branch does not return to 2220 or 2221, and the
            // sprinkler ends are left out.
            Assert.Equal(new[] { 2222 }, Selected(host));
        }

        [Fact]
        public void ShowSystemListsTheTreeInTheSystemForm()
        {
            List<string> nodes = new List<string>();
            Ui.Answer(form =>
            {
                // The handler is offered every form shown during the press; all but the system
                // form are ignored.
                if (!(form is SystemElementsForm)) return;
                TreeView tree = form.Find<TreeView>("treeViewIn");
                foreach (TreeNode n in tree.Nodes) Collect(n, nodes);
                // Closing the form lets the press finish.
                form.Close();
            }, () => { Result r; PressWithPick("ShowSystem", new int[0], 2220, out r); });
            // Six nodes in all, counted over every level of the tree.
            Assert.Equal(6, nodes.Count);
            Assert.StartsWith("Pipes", nodes[0]);
        }

        /// <summary>
        /// Adds the node's text, then its children depth first, so every parent precedes its
        /// children.
        /// </summary>
        private static void Collect(TreeNode node, List<string> texts)
        {
            texts.Add(node.Text);
            foreach (TreeNode child in node.Nodes) Collect(child, texts);
        }

        [Fact]
        public void ConnectPlaceholdersAtTeeJoinsTheThreePlaceholders()
        {
            Assert.Equal(Result.Succeeded, Host.Press("ConnectPlaceholdersTee", 2242, 2240, 2241));
            Document saved = Host.Saved();
            MEPCurve branch = (MEPCurve)saved.GetElement(new ElementId(2242));
            // The tee connector of branch 2242 at (405, 5) must be joined to both runs, 2240 and
            // 2241.
            Connector atTee = branch.ConnectorManager.Connectors.Cast<Connector>().First(c => c.Origin.X == 405 && c.Origin.Y == 5);
            Assert.Equal(new[] { 2240, 2241 }, atTee.AllRefs.Cast<Connector>().Select(c => c.Owner.Id.IntegerValue).OrderBy(i => i));
        }

        [Fact]
        public void ConnectPlaceholdersAtCrossSplitsTwoCrossingPlaceholders()
        {
            Assert.Equal(Result.Succeeded, Host.Press("ConnectPlaceholdersCross", 2243, 2244));
            Document saved = Host.Saved();
            MEPCurve first = (MEPCurve)saved.GetElement(new ElementId(2243));
            Connector atCross = first.ConnectorManager.Connectors.Cast<Connector>().First(c => c.Origin.X == 415);
            // Three references meet the connector of 2243 at the cross.
            Assert.Equal(3, atCross.AllRefs.Size);
        }

        private static List<int> SprinklerInterferenceRows()
        {
            // Results are read from the one open MODIFY2_TEST form. It is closed afterwards so
            // that Single again finds exactly one in the next test.
            Host.Press("SprinklerInterference");
            // The results are left open beside the model.
            MODIFY2_TEST browser = Application.OpenForms.OfType<MODIFY2_TEST>().Single();
            List<int> rows = browser.elementBrowser.GetAllElementsAsElements().Select(e => e.Id.IntegerValue).ToList();
            browser.Close();
            return rows;
        }

        [Fact]
        public void SprinklerInterferenceShowsTheClashingBoxInTheModifyBrowser()
        {
            List<int> rows = SprinklerInterferenceRows();
            // Sprinkler 2225 with the box 2226 near it; not the sprinkler 2223 with nothing near, nor their own pipes.
            Assert.Contains(2225, rows);
            Assert.Contains(2226, rows);
            Assert.DoesNotContain(2223, rows);
            Assert.DoesNotContain(2224, rows);
        }

        [Fact]
        public void SprinklerInterferenceListsAnElementFoundInTwoSpacesOnce()
        {
            // Sprinkler 2500 stands on the wall between spaces 2201 and 2202, box 2501 beside it.
            List<int> rows = SprinklerInterferenceRows();
            // Although it is found from both spaces, the sprinkler must appear only once.
            Assert.Equal(1, rows.Count(id => id == 2500));
            Assert.Contains(2501, rows);
        }

        [Fact]
        public void ShowSystemShowsTheFormForAPipeWhoseSystemTypeHasNoValue()
        {
            HostSession host = Host.Open();
            using (Transaction t = host.Document.Transaction())
            {
                // Sets the system type parameter of pipe 2220 to a null string before the form is
                // shown.
                Host.E(host.Document, 2220).get_Parameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM).Set((string)null);
                t.Commit();
            }
            List<string> nodes = new List<string>();
            // Starts as Failed, so the assertion fails if the press never ran.
            Result result = Result.Failed;
            Ui.Answer(form =>
            {
                if (!(form is SystemElementsForm)) return;
                TreeView tree = form.Find<TreeView>("treeViewIn");
                foreach (TreeNode n in tree.Nodes) Collect(n, nodes);
                form.Close();
            }, () => { host.QueuePick(2220); string message; result = host.Press("ShowSystem", out message); });
            Assert.Equal(Result.Succeeded, result);
            Assert.Equal(6, nodes.Count);
        }

        [Fact]
        public void SprinklerInterferenceSkipsAnUnplacedSpace()
        {
            HostSession host = Host.Open();
            using (Transaction t = host.Document.Transaction())
            {
                // A space created with only a phase has no placement. The command must pass over
                // it and still report the clash.
                host.Document.Create.NewSpace((Phase)Host.E(host.Document, 800));
                t.Commit();
            }
            string message;
            Assert.Equal(Result.Succeeded, host.Press("SprinklerInterference", out message));
            MODIFY2_TEST browser = Application.OpenForms.OfType<MODIFY2_TEST>().Single();
            List<int> rows = browser.elementBrowser.GetAllElementsAsElements().Select(e => e.Id.IntegerValue).ToList();
            browser.Close();
            Assert.Contains(2225, rows);
            Assert.Contains(2226, rows);
        }
    }
}
