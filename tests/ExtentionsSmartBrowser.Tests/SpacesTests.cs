using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using Xunit;

namespace ExtentionsSmartBrowser.Tests
{
    public class SpacesTests
    {
        private static string Table(string name)
        {
            return Host.RepositoryFile(Path.Combine("examples", "Library", name));
        }

        /// <summary>The space in the saved model that holds the given point of a room.</summary>
        private static Element SpaceAt(Document document, double x, double y)
        {
            return new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_MEPSpaces).ToElements()
                .FirstOrDefault(s => s.Location is LocationPoint && System.Math.Abs(((LocationPoint)s.Location).Point.X - x) < 1e-6
                    && System.Math.Abs(((LocationPoint)s.Location).Point.Y - y) < 1e-6);
        }

        [Fact]
        public void InsertSpacesPlacesTheTableRowInTheRoomOfItsHvacId()
        {
            Result result = Result.Failed;
            Ui.AnswerClosingMessages(f =>
            {
                DataReaderControl dataReader = f.Controls.Find("dataReader", true).OfType<DataReaderControl>().First();
                dataReader.OpenFileFromString(Table("Spaces.SN_0.PN_2.PG_DATA.OST_MEPSpaces.txt"));
                f.Find<Button>("buttonOk").PerformClick();
            }, () => result = Host.Press("InsertSpaces"));
            Assert.Equal(Result.Succeeded, result);
            Element space = SpaceAt(Host.Saved(), 508, 10);
            Assert.NotNull(space);
            Assert.Equal(2.5, space.LookupParameter("Supply Rate").AsDouble(), 6);
            Assert.Equal("201", space.get_Parameter(BuiltInParameter.ROOM_NUMBER).AsString());
        }
    }
}
