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
                if (f.Name == "FormShowData")
                {
                    DataGridView folders = f.Find<DataGridView>("dataGrid");
                    folders.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Directories"].Value == "EN").Selected = true;
                    f.Find<Button>("buttonOK").PerformClick();
                    return;
                }
                DataGridView grid = f.Find<DataReaderControl>("dataReader").Find<BidBrowser>("bidBrowser").dataGridView;
                grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Type"].Value == "Northern Europe").Selected = true;
                f.Find<Button>("buttonCreateProjectParameters").PerformClick();
            }, () => result = Host.Press("Normatives"));
            Assert.Equal(Result.Succeeded, result);
            Element info = Host.Saved().GetElement(new ElementId(1));
            Assert.Equal("EN", info.LookupParameter("Calculation Standard").AsString());
            Assert.Equal(-24, info.LookupParameter("Outdoor Design Temperature").AsDouble(), 6);
        }
    }
}
