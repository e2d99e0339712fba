/*
 * Tests the ModifyElementsGrouping form. One test adds the Comments column, edits a Comments
 * value, deletes a row and checks the saved document. The other filters the grid by a selected
 * cell's value. The Press helper routes the grouping browser form to one handler and other forms
 * to an optional second one.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using Xunit;

namespace ExtentionsSmartBrowser.Tests
{
    public partial class BrowserTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this constructor clears the
        /// ModifyGrouping_ files before every test in the class, including those in the other part.
        /// </summary>
        public BrowserTests()
        {
            // Each test starts without saved columns and groupings.
            foreach (string file in Directory.GetFiles(Host.AppData, "ModifyGrouping_*.xml", SearchOption.AllDirectories))
            {
                File.Delete(file);
            }
        }

        private static DataGridView Grid(Form form)
        {
            return form.Find<BidBrowser>("bidBrowser").dataGridView;
        }

        /// <summary>
        /// Does the same lookup as the overload that takes ElementBrowserModify2, but on a grid
        /// given directly.
        /// </summary>
        private static DataGridViewRow Row(DataGridView grid, int id)
        {
            return grid.Rows.Cast<DataGridViewRow>().First(r => ((ElementInfoCS)r.Cells["AGAElementHid"].Value).Element.Id.IntegerValue == id);
        }

        /// <summary>Presses the button with the selection; the browser form goes to the handler, other forms to answer.</summary>
        private static Result Press(string button, Action<Form> browser, Action<Form> answer, params int[] selection)
        {
            Result result = Result.Failed;
            Ui.Answer(f =>
            {
                if (f is FormModifyElementsGroupingByParameters)
                {
                    browser(f);
                }
                else if (answer != null && !f.GetType().FullName.StartsWith("Ac."))
                {
                    answer(f);
                }
            }, () => result = Host.Press(button, selection));
            return result;
        }

        [Fact]
        public void ModifyElementsGroupingWritesValuesAndDeletesElements()
        {
            Result result = Press("ModifyElementsGrouping", form =>
            {
                DataGridView grid = Grid(form);
                Assert.Equal(3, grid.Rows.Count);
                // Only the first three visible columns are checked, in order.
                Assert.Equal(new[] { "Category", "Family", "Type" }, grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Take(3).Select(c => c.Name));
                form.Find<Button>("btGeneric").PerformClick();
                // The grid is looked up again after the column dialog rather than reusing the
                // earlier reference.
                grid = Grid(form);
                Row(grid, 31).Cells["Comments"].Value = "checked";
                grid.ClearSelection();
                Row(grid, 32).Selected = true;
                form.Find<BidBrowser>("bidBrowser").cmGrid.Items["menuItemDeleteRows"].PerformClick();
                form.Find<Button>("buttonOK").PerformClick();
            }, columns =>
            {
                // Answers the column dialog opened by btGeneric by moving Comments from the
                // available list to the selected list.
                DataGridView available = columns.Find<DataGridView>("dgAvailable");
                available.ClearSelection();
                available.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Name"].Value == "Comments").Selected = true;
                columns.Find<Button>("btAdd").PerformClick();
                columns.Find<Button>("btOK").PerformClick();
            }, 30, 31, 32);

            Assert.Equal(Result.Succeeded, result);
            Document saved = Host.Saved();
            Assert.Equal("checked", saved.GetElement(new ElementId(31)).get_Parameter("Comments").AsString());
            Assert.Null(saved.GetElement(new ElementId(32)));
        }
    
        [Fact]
        public void FilterBySelectedValueKeepsTheRowsWithThatValue()
        {
            string[] categories = null;
            Press("ModifyElementsGrouping", form =>
            {
                DataGridView grid = Grid(form);
                grid.ClearSelection();
                // Selecting a cell rather than a row gives the filter its value: the Category of
                // element 51.
                Row(grid, 51).Cells["Category"].Selected = true;
                form.Find<BidBrowser>("bidBrowser").cmGrid.Items["menuItemFilterBySelectedData"].PerformClick();
                categories = Grid(form).Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["Category"].Value).ToArray();
                form.Find<Button>("buttonCancel").PerformClick();
            }, null, 50, 51, 52);

            // Of elements 50, 51 and 52, only two share 51's category, so two Windows rows remain.
            Assert.Equal(new[] { "Windows", "Windows" }, categories);
        }
    }
}
