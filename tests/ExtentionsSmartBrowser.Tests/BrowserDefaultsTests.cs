/*
 * Checks the columns and tree grouping that the ModifyElements browser shows when no user sp_ or
 * grouping_ files exist. The test deletes those files, captures the grid's column names and the
 * rendered tree, then cancels.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using Xunit;

namespace ExtentionsSmartBrowser.Tests
{
    /// <summary>Default configurations from examples/Library/DefaultConfigurations.</summary>
    public class BrowserDefaultsTests
    {
        /// <summary>
        /// Renders the tree as text, joining siblings with commas and putting children in
        /// parentheses after their parent, so a node Example with one child 60 W gives "Example(60
        /// W)".
        /// </summary>
        private static string Tree(TreeNodeCollection nodes)
        {
            return string.Join(",", nodes.Cast<TreeNode>().Select(n => n.Text + (n.Nodes.Count > 0 ? "(" + Tree(n.Nodes) + ")" : "")));
        }

        [Fact]
        public void LightingFixturesWithoutUserFilesShowTheLibraryColumnsAndGrouping()
        {
            foreach (string file in Directory.GetFiles(Host.AppData, "*.xml", SearchOption.AllDirectories)
                .Where(f => Path.GetFileName(f).StartsWith("sp_") || Path.GetFileName(f).StartsWith("grouping_")))
            {
                File.Delete(file);
            }
            string[] columns = null;
            string tree = null;
            Ui.Answer(f =>
            {
                if (f is MODIFY2_TEST)
                {
                    BidBrowser browser = ((MODIFY2_TEST)f).elementBrowser.bidBrowser;
                    // Column names starting with AGA are set aside in the assertion below; the
                    // rest must be exactly Type, then Mark.
                    columns = browser.dataGridView.Columns.Cast<DataGridViewColumn>().Select(c => c.Name).ToArray();
                    tree = Tree(browser.TreeView.Nodes);
                    ((MODIFY2_TEST)f).buttonCancel.PerformClick();
                }
            }, () => Host.Press("ModifyElements", 53));
            // The library's Mark column and Type grouping instead of the built-in Name, Mark and Level.
            Assert.Equal(new[] { "Type", "Mark" }, columns.Where(c => !c.StartsWith("AGA")));
            Assert.Equal("Example(60 W)", tree);
        }
    }
}
