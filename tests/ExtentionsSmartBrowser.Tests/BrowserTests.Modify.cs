/*
 * Runs the ModifyElements browser with wall 30 selected. It checks that an edited Mark and a
 * deleted row both reach the saved document, and that the row count covers every wall in the model
 * and its linked documents.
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
    // Comes into the build with ElementBrowserModify2 (see the Compile Remove in the project file).
    public partial class BrowserTests
    {
        /// <summary>
        /// Finds the grid row whose AGAElementHid cell wraps the element with the given id; First
        /// throws if no row matches.
        /// </summary>
        private static DataGridViewRow Row(ElementBrowserModify2 browser, int id)
        {
            return browser.bidBrowser.dataGridView.Rows.Cast<DataGridViewRow>()
                .First(r => ((ElementInfoCS)r.Cells["AGAElementHid"].Value).Element.Id.IntegerValue == id);
        }

        /// <summary>Presses ModifyElements with the selection; the browser form goes to the handler, other forms are left alone.</summary>
        private static Result Modify(Action<MODIFY2_TEST> browser, params int[] selection)
        {
            // Each run starts without saved columns, groupings and configurations.
            foreach (string file in Directory.GetFiles(Host.AppData, "*.xml", SearchOption.AllDirectories)
                .Where(f => Path.GetFileName(f).StartsWith("sp_") || Path.GetFileName(f).StartsWith("grouping_")))
            {
                File.Delete(file);
            }
            Result result = Result.Failed;
            Ui.Answer(f =>
            {
                // as gives null for any other form, which is then left unanswered.
                MODIFY2_TEST form = f as MODIFY2_TEST;
                if (form != null)
                {
                    browser(form);
                }
            }, () => result = Host.Press("ModifyElements", selection));
            return result;
        }

        [Fact]
        public void ModifyElementsWritesChangedValuesAndDeletesRowsElements()
        {
            int rows = 0, walls = -1;
            Result result = Modify(form =>
            {
                ElementBrowserModify2 browser = form.elementBrowser;
                rows = browser.bidBrowser.dataGridView.Rows.Count;
                // The browser lists the walls of all open documents (the model and its linked model).
                walls = DocumentManager.GetAllDocuments(browser.commandData.Application.ActiveUIDocument.Document)
                    .Sum(d => new FilteredElementCollector(d).OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType().Count());
                // Mark is edited on row 31 while only row 33 is selected for deletion, so element
                // 34 must survive.
                Row(browser, 31).Cells["Mark"].Value = "X31";
                DataGridView grid = browser.bidBrowser.dataGridView;
                // ClearSelection keeps any row selected earlier out of the delete.
                grid.ClearSelection();
                Row(browser, 33).Selected = true;
                browser.bidBrowser.cmGrid.Items["menuItemDeleteRows"].PerformClick();
                form.buttonOK.PerformClick();
            }, 30);

            Assert.Equal(Result.Succeeded, result);
            // The walls total is summed over all documents DocumentManager returns, and it must
            // match the browser's rows even though only wall 30 was selected.
            Assert.Equal(walls, rows);
            Document saved = Host.Saved();
            Assert.Equal("X31", saved.GetElement(new ElementId(31)).get_Parameter("Mark").AsString());
            Assert.Null(saved.GetElement(new ElementId(33)));
            // Element 34 had no row deleted, so it must remain.
            Assert.NotNull(saved.GetElement(new ElementId(34)));
        }
    }
}
