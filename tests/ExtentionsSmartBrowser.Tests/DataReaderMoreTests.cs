/*
 * Runs the Normatives and ProjectParameters commands through their forms and checks the parameters
 * they leave in the saved document.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using Xunit;

namespace ExtentionsSmartBrowser.Tests
{
    public class DataReaderMoreTests
    {
        [Fact]
        public void NormativesStoresTheStandardAndWritesTheChosenRow()
        {
            Result result = Result.Failed;
            Ui.AnswerClosingMessages(f =>
            {
                // The folder list is recognized by its Name, not its type; any other form is
                // treated as the data reader form.
                if (f.Name == "FormShowData")
                {
                    DataGridView folders = f.Find<DataGridView>("dataGrid");
                    // EN is the directory chosen here; the test later expects it stored as
                    // Calculation Standard.
                    folders.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Directories"].Value == "EN").Selected = true;
                    f.Find<Button>("buttonOK").PerformClick();
                    return;
                }
                DataGridView grid = f.Find<DataReaderControl>("dataReader").Find<BidBrowser>("bidBrowser").dataGridView;
                // The Northern Europe row supplies the -24 that is expected as Outdoor Design
                // Temperature.
                grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Type"].Value == "Northern Europe").Selected = true;
                f.Find<Button>("buttonCreateProjectParameters").PerformClick();
            }, () => result = Host.Press("Normatives"));
            Assert.Equal(Result.Succeeded, result);
            Element info = Host.Saved().GetElement(new ElementId(1));
            Assert.Equal("EN", info.LookupParameter("Calculation Standard").AsString());
            Assert.Equal(-24, info.LookupParameter("Outdoor Design Temperature").AsDouble(), 6);
        }

        [Fact]
        public void ProjectParametersCreatesTheDefinitionsAndTheNormativeRow()
        {
            Result result = Result.Failed;
            // The handler closes whatever form it is given without entering anything.
            Ui.AnswerClosingMessages(f => f.Close(), () => result = Host.Press("ProjectParameters"));
            Assert.Equal(Result.Succeeded, result);
            Document saved = Host.Saved();
            Element room = saved.GetElement(new ElementId(60));
            Assert.NotNull(room.LookupParameter("Zone Code"));
            Assert.NotNull(room.LookupParameter("Heat Gain per Area"));
            Assert.Equal("V2", room.LookupParameter("Ventilation Class").AsString());
            // No parameter named Type may be added to element 60.
            Assert.Null(room.LookupParameter("Type"));
            // Element 1001 is also checked for the Heat Gain per Area parameter.
            Assert.NotNull(saved.GetElement(new ElementId(1001)).LookupParameter("Heat Gain per Area"));
        }
    }
}
