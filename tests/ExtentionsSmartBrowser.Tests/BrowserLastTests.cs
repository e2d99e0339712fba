/*
 * Drives two grouping browsers through their forms. The first test edits one row's Comments in the
 * compact grouping form and checks the saved document. The second saves a column configuration in
 * one run and changes the live columns in another. It then reopens the saved configuration from
 * the grid menu and checks that its columns return, both in the live file and on the reopened
 * form. Each test first deletes the files its form stores under Host.AppData, so runs start alike.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms;
using Xunit;

namespace ExtentionsSmartBrowser.Tests
{
    public class BrowserLastTests
    {
        [Fact]
        public void ModifyElementsGroupingCompactWritesAnEditedValue()
        {
            foreach (string file in Directory.GetFiles(Host.AppData, "ModifyGroupingCompact_*.xml", SearchOption.AllDirectories))
            {
                File.Delete(file);
            }
            Result result = Result.Failed;
            Ui.Answer(f =>
            {
                if (f is FormModifyElementsGroupingByParametersCompact)
                {
                    DataGridView grid = f.Find<BidBrowser>("bidBrowser").dataGridView;
                    Assert.Equal(2, grid.Rows.Count);
                    // Here the AGAElementHid cell holds the Element itself, unlike the
                    // ElementInfoCS wrapper that the ModifyElements grids use.
                    grid.Rows.Cast<DataGridViewRow>().First(r => ((Element)r.Cells["AGAElementHid"].Value).Id.IntegerValue == 31).Cells["Comments"].Value = "compact";
                    f.Find<Button>("buttonOK").PerformClick();
                }
            }, () => result = Host.Press("ModifyElementsGroupingCompact", 30, 31));

            Assert.Equal(Result.Succeeded, result);
            Assert.Equal("compact", Host.Saved().GetElement(new ElementId(31)).get_Parameter("Comments").AsString());
        }

        /// <summary>Answers the column dialog by adding or removing Comments.</summary>
        private static void Columns(Form form, bool add)
        {
            // One flag picks both sides: add selects Comments in dgAvailable and presses btAdd,
            // and remove selects it in dgSelected and presses btRemove; btOK then closes the
            // dialog.
            DataGridView list = form.Find<DataGridView>(add ? "dgAvailable" : "dgSelected");
            // Selection is cleared first so that only the Comments row is moved.
            list.ClearSelection();
            list.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Name"].Value == "Comments").Selected = true;
            form.Find<Button>(add ? "btAdd" : "btRemove").PerformClick();
            form.Find<Button>("btOK").PerformClick();
        }

        [Fact]
        public void SavedConfigurationOpensAgainFromTheGridMenu()
        {
            // Deletes both the live ModifyConfigurations_ files and any saved Config V files, so
            // the Single lookups below find only what this test writes.
            foreach (string file in Directory.GetFiles(Host.AppData, "*", SearchOption.AllDirectories).Where(f => f.Contains("ModifyConfigurations_") || f.Contains("Config V")))
            {
                File.Delete(file);
            }
            // First run: Comments is added to the columns and the configuration saved as "Config V".
            Ui.Answer(f =>
            {
                if (f is FormModifyElementsGroupingByParameters)
                {
                    f.Find<Button>("btGeneric").PerformClick();
                    f.Find<BidBrowser>("bidBrowser").cmGrid.Items["miSave"].PerformClick();
                    f.Find<Button>("buttonCancel").PerformClick();
                }
                else if (f is SelectElementsForm)
                {
                    Columns(f, true);
                }
                else
                {
                    // Any other form is taken as the name prompt: its first text box gets the name
                    // and its accept button confirms it.
                    f.Controls.OfType<TextBox>().First().Text = "Config V";
                    f.AcceptButton.PerformClick();
                }
            }, () => Host.Press("ModifyElementsConfigurations", 30, 31));
            string saved = Directory.GetFiles(Host.AppData, "sp_Config V.xml", SearchOption.AllDirectories).Single();
            Assert.Contains("Comments", File.ReadAllText(saved));
            // The save writes an sg_ file next to the sp_ one.
            Assert.Single(Directory.GetFiles(Host.AppData, "sg_Config V.xml", SearchOption.AllDirectories));

            // Second run: Comments is removed, then "Config V" is chosen from the saved list and its
            // columns replace the live ones; the form opens again with them.
            string live = Directory.GetFiles(Host.AppData, "ModifyConfigurations_SelectedParameters.xml", SearchOption.AllDirectories).Single();
            string[] listed = null;
            string[] reopened = null;
            Ui.Answer(f =>
            {
                // listed is set only when the FormShowData list has been answered, so a browser
                // form seen after that is the reopened one.
                if (f is FormModifyElementsGroupingByParameters && listed != null)
                {
                    reopened = f.Find<BidBrowser>("bidBrowser").dataGridView.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.Name).ToArray();
                    f.Find<Button>("buttonCancel").PerformClick();
                }
                else if (f is FormModifyElementsGroupingByParameters)
                {
                    f.Find<Button>("btGeneric").PerformClick();
                    // The removal must already be in the live file; otherwise the later Contains
                    // would prove nothing about the saved configuration replacing it.
                    Assert.DoesNotContain("Comments", File.ReadAllText(live));
                    f.Find<BidBrowser>("bidBrowser").cmGrid.Items["miOpen"].PerformClick();
                    f.Find<Button>("buttonCancel").PerformClick();
                }
                else if (f is SelectElementsForm)
                {
                    Columns(f, false);
                }
                else
                {
                    // The cast makes any unexpected form type fail the test with an
                    // InvalidCastException.
                    FormShowData list = (FormShowData)f;
                    listed = list.dataGrid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["Files"].Value).ToArray();
                    list.dataGrid.ClearSelection();
                    list.dataGrid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Files"].Value == "Config V").Selected = true;
                    list.Find<Button>("buttonOK").PerformClick();
                }
            }, () => Host.Press("ModifyElementsConfigurations", 30, 31));
            Assert.Contains("Config V", listed);
            Assert.Contains("Comments", File.ReadAllText(live));
            Assert.Contains("Comments", reopened);
        }
    }
}
