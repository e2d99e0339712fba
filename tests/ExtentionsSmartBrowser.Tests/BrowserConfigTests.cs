/*
 * Checks that a browser configuration saved under a new name is offered again on a later press of
 * ModifyElements. The first press deletes any earlier "sp_Config A.xml" and saves through the Save
 * As button and the name dialog, counting the browser forms. The second press only reads the
 * saved-configuration list and cancels.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using Xunit;

namespace ExtentionsSmartBrowser.Tests
{
    public class BrowserConfigTests
    {
        /// <summary>
        /// Reads the Files column of each DataRowView in the saved-configuration combo box.
        /// </summary>
        private static string[] SavedConfigurations(Form form)
        {
            return form.Find<ComboBox>("comboBoxSavedConfiguration").Items.Cast<DataRowView>()
                .Select(r => r["Files"].ToString()).ToArray();
        }

        [Fact]
        public void SavedConfigurationIsListedOnTheNextRun()
        {
            foreach (string file in Directory.GetFiles(Host.AppData, "sp_Config A.xml", SearchOption.AllDirectories))
            {
                File.Delete(file);
            }
            int browsers = 0;
            Ui.Answer(f =>
            {
                // Post-increment: the first browser form sees 0 and raises the count to 1, so only
                // it saves; the reopened form falls to the next branch.
                if (f is MODIFY2_TEST && browsers++ == 0)
                {
                    Assert.DoesNotContain("Config A", SavedConfigurations(f));
                    f.Find<Button>("_buttonSaveAs").PerformClick();
                }
                else if (f is MODIFY2_TEST)
                {
                    // The save closed the browser for a refresh; it opens again with the configuration chosen.
                    Assert.Equal("Config A", ((DataRowView)f.Find<ComboBox>("comboBoxSavedConfiguration").SelectedItem)["Files"]);
                    f.Find<Button>("buttonCancel").PerformClick();
                }
                else if (f is FormGetValue)
                {
                    f.Find<TextBox>("tbValue").Text = "Config A";
                    f.Find<Button>("buttonOK").PerformClick();
                }
            }, () => Host.Press("ModifyElements", 30));
            // Two browser forms: the one that saved and the one reopened after the refresh.
            Assert.Equal(2, browsers);

            string[] listed = null;
            Ui.Answer(f =>
            {
                if (f is MODIFY2_TEST)
                {
                    listed = SavedConfigurations(f);
                    f.Find<Button>("buttonCancel").PerformClick();
                }
            }, () => Host.Press("ModifyElements", 30));
            Assert.Contains("Config A", listed);
        }
    }
}
