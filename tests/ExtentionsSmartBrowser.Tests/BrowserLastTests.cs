using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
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
                    grid.Rows.Cast<DataGridViewRow>().First(r => ((Element)r.Cells["AGAElementHid"].Value).Id.IntegerValue == 31).Cells["Comments"].Value = "compact";
                    f.Find<Button>("buttonOK").PerformClick();
                }
            }, () => result = Host.Press("ModifyElementsGroupingCompact", 30, 31));

            Assert.Equal(Result.Succeeded, result);
            Assert.Equal("compact", Host.Saved().GetElement(new ElementId(31)).get_Parameter("Comments").AsString());
        }
    }
}
