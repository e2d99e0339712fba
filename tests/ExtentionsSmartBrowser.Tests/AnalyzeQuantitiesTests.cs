using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace ExtentionsSmartBrowser.Tests
{
    public class AnalyzeQuantitiesTests
    {
        private static List<string> Rows(DataGridView grid, string column)
        {
            return grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[column].Value as string).ToList();
        }

        [Fact]
        public void CalculateAreasWritesTheOpeningAreaOfEachWindowIntoTheChosenParameter()
        {
            Ui.Answer(f =>
            {
                DataGridView grid = f.Find<DataGridView>("dataGrid");
                grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Parameter"].Value == "Opening Area").Selected = true;
                f.Find<Button>("buttonOK").PerformClick();
            }, () => Assert.Equal(Result.Succeeded, Host.Press("CalculateAreas", 51, 52)));
            Document saved = Host.Saved();
            // Windows 1200 x 1500 (3.937 x 4.921 ft).
            Assert.Equal(3.9370078740157477 * 4.921259842519685, saved.Value(51, "Opening Area"), 6);
            Assert.Equal(3.9370078740157477 * 4.921259842519685, saved.Value(52, "Opening Area"), 6);
        }

        [Fact]
        public void ChooseCategoriesListsTheModelCategoriesOfTheProjectAndItsLinks()
        {
            List<string> listed = null;
            string message = null;
            Ui.Answer(f =>
            {
                DataGridView grid = f.Find<DataGridView>("dataGrid");
                listed = Rows(grid, "Category");
                grid.ClearSelection();
                foreach (DataGridViewRow row in grid.Rows.Cast<DataGridViewRow>().Where(r => (string)r.Cells["Category"].Value == "Walls" || (string)r.Cells["Category"].Value == "Windows"))
                    row.Selected = true;
                f.Find<Button>("buttonOK").PerformClick();
            }, () =>
            {
                RevitHost.HostSession host = Host.Open();
                host.Select(new int[0]);
                Assert.Equal(Result.Succeeded, host.Press("ChooseCategories", out message));
            });
            Assert.Contains("Doors", listed);
            Assert.DoesNotContain("Levels", listed);
            Assert.Equal(new[] { "Walls", "Windows" }, message.Split(new[] { ", " }, System.StringSplitOptions.None).OrderBy(s => s));
        }
    }
}
