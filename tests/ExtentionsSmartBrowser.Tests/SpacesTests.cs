/*
 * Checks the space commands: inserting and placing spaces from the Spaces table in
 * examples/Library, computing Specified Supply Airflow from area, creating spaces for selected
 * rooms, and duplicating a table row without its HVAC ID. Each test answers the command's forms
 * through Ui, and message boxes are closed along the way. The resulting space is then found in the
 * saved model by its location point, through SpaceAt, or by id, and its parameters are checked.
 */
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
    public class SpacesTests
    {
        private static string Table(string name)
        {
            // Resolves a file under examples/Library in the repository.
            return Host.RepositoryFile(Path.Combine("examples", "Library", name));
        }

        /// <summary>The space in the saved model that holds the given point of a room.</summary>
        private static Element SpaceAt(Document document, double x, double y)
        {
            // Matches X and Y within 1e-6 and ignores Z; returns null when no space stands at the
            // point.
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
                // Passing true to Controls.Find searches nested controls as well, because the
                // reader sits inside the form.
                DataReaderControl dataReader = f.Controls.Find("dataReader", true).OfType<DataReaderControl>().First();
                dataReader.OpenFileFromString(Table("Spaces.SN_0.PN_2.PG_DATA.OST_MEPSpaces.txt"));
                f.Find<Button>("buttonOk").PerformClick();
            }, () => result = Host.Press("InsertSpaces"));
            Assert.Equal(Result.Succeeded, result);
            // A space with the Office row's Supply Rate of 2.5 must stand at (508, 10) and carry
            // room number 201.
            Element space = SpaceAt(Host.Saved(), 508, 10);
            Assert.NotNull(space);
            Assert.Equal(2.5, space.LookupParameter("Supply Rate").AsDouble(), 6);
            Assert.Equal("201", space.get_Parameter(BuiltInParameter.ROOM_NUMBER).AsString());
        }
    
        [Fact]
        public void SpecifiedSupplyAirflowByAreaWritesAreaTimesAirPerArea()
        {
            // The user's saved column choice (the browser's first run shows only Name and Mark).
            string columns = Path.Combine(Host.AppData, "PelreLia", "ExtentionsSmartBrowser", "SpecifiedSupplyAirflowSelectedParameters.xml");
            // The folder is created before writing, because WriteAllText does not create it.
            Directory.CreateDirectory(Path.GetDirectoryName(columns));
            // Writes an ArrayOfParameterInfo list of four instance parameters, so the grid shows
            // the Supply Air per Area column that is right-clicked below.
            File.WriteAllText(columns, "<ArrayOfParameterInfo>" + string.Concat(new[] { "Name", "Area", "Supply Air per Area", "Specified Supply Airflow" }
                .Select(n => "<ParameterInfo><Instance>true</Instance><Name>" + n + "</Name></ParameterInfo>")) + "</ArrayOfParameterInfo>");
            Result result = Result.Failed;
            Ui.AnswerClosingMessages(f =>
            {
                DataGridView grid = f.Find<BidBrowser>("bidBrowser").dataGridView;
                // The row is found through the element held in the hidden AGAElementHid column,
                // here space 852.
                DataGridViewCell cell = grid.Rows.Cast<DataGridViewRow>().First(r => ((ElementInfoCS)r.Cells["AGAElementHid"].Value).Element.Id.IntegerValue == 852)
                    .Cells["Supply Air per Area"];
                // Ui.RightClick makes the cell current and sets the menu's source control before
                // the calculation item is clicked.
                Ui.RightClick(cell).Items["menuItemCalculateSpecifiedSupplyAirflowByArea"].PerformClick();
                f.Find<Button>("buttonOK").PerformClick();
            }, () => result = Host.Press("SpecifiedSupplyAirflow", 852));
            Assert.Equal(Result.Succeeded, result);
            Element space = Host.Saved().GetElement(new ElementId(852));
            double area = UnitUtils.ConvertFromInternalUnits(space.get_Parameter(BuiltInParameter.ROOM_AREA).AsDouble(), DisplayUnitType.DUT_SQUARE_METERS);
            // The grid's refresh leaves the right-clicked cell's parameter as it was, not its rounded 0.004557.
            Assert.Equal(0.0045567220, space.LookupParameter("Supply Air per Area").AsDouble(), 10);
            // Both values are converted to display units, cubic metres per hour per square metre
            // and cubic metres per hour, so area times perArea is in the airflow's unit.
            double perArea = UnitUtils.ConvertFromInternalUnits(space.LookupParameter("Supply Air per Area").AsDouble(), DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR_SQUARE_METER);
            double airflow = UnitUtils.ConvertFromInternalUnits(space.get_Parameter(BuiltInParameter.ROOM_DESIGN_SUPPLY_AIRFLOW_PARAM).AsDouble(), DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR);
            Assert.Equal(area * perArea, airflow, 6);
            // Checks that the airflow is not zero, because an all-zero result would also pass the
            // product check.
            Assert.NotEqual(0, airflow);
        }
    
        [Fact]
        public void PlaceSpacePlacesTheChosenRowAtThePickedPoint()
        {
            Result result = Result.Failed;
            var host = Host.Open();
            // The queued point answers the command's point pick, and is where the space must
            // appear.
            host.QueuePick(new XYZ(508, 10, 0));
            string message;
            Ui.AnswerClosingMessages(f =>
            {
                DataReaderControl dataReader = f.Controls.Find("dataReader", true).OfType<DataReaderControl>().FirstOrDefault();
                // Forms without a data reader are accepted through their AcceptButton.
                if (dataReader == null)
                {
                    f.AcceptButton.PerformClick();
                    return;
                }
                dataReader.OpenFileFromString(Table("Spaces.SN_0.PN_2.PG_DATA.OST_MEPSpaces.txt"));
                DataGridView grid = dataReader.Find<BidBrowser>("bidBrowser").dataGridView;
                grid.ClearSelection();
                // The Meeting row is chosen; its Supply Rate of 4 is what the placed space must
                // carry.
                grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Type"].Value == "Meeting").Selected = true;
                f.Find<Button>("buttonCreateProjectParameters").PerformClick();
            }, () => result = host.Press("PlaceSpace", out message));
            Assert.Equal(Result.Succeeded, result);
            Element space = SpaceAt(Host.Saved(), 508, 10);
            Assert.NotNull(space);
            Assert.Equal(4, space.LookupParameter("Supply Rate").AsDouble(), 6);
        }
    
        [Fact]
        public void SpacesForSelectedRoomsPlacesOnlyTheSelectedRoomsWithKnownHvacId()
        {
            Result result = Result.Failed;
            // The messages are answered with OK: the job succeeds only when its summary is confirmed.
            Ui.Answer(f => f.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick(),
                () => result = Host.Press("SpacesForSelectedRooms", 850));
            Assert.Equal(Result.Succeeded, result);
            Document saved = Host.Saved();
            Assert.Equal(2.5, SpaceAt(saved, 508, 10).LookupParameter("Supply Rate").AsDouble(), 6);
            // Only the selected room gets a space, so nothing stands at (528, 10).
            Assert.Null(SpaceAt(saved, 528, 10));
        }
    
        [Fact]
        public void DuplicateWithoutHvacIdCopiesTheRowUnderItWithHvacIdDash()
        {
            string[] rows = null;
            Ui.AnswerClosingMessages(f =>
            {
                DataReaderControl dataReader = f.Controls.Find("dataReader", true).OfType<DataReaderControl>().First();
                dataReader.OpenFileFromString(Table("Spaces.SN_0.PN_2.PG_DATA.OST_MEPSpaces.txt"));
                BidBrowser browser = dataReader.Find<BidBrowser>("bidBrowser");
                DataGridView grid = browser.dataGridView;
                grid.ClearSelection();
                grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Type"].Value == "Office").Selected = true;
                // The menu item is clicked directly from GridContextMenu, with no right-click, so
                // it acts on the row selected above.
                browser.GridContextMenu.Items["menuItemDuplicateWithoutHvacId"].PerformClick();
                // Each row is recorded as Type, HVAC ID and Supply Rate before Cancel closes the
                // form.
                rows = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Type"].Value + "," + r.Cells["HVAC ID"].Value + "," + r.Cells["Supply Rate"].Value).ToArray();
                f.Find<Button>("buttonCancel").PerformClick();
            }, () => Host.Press("InsertSpaces"));
            // The copy sits right under the Office row, with HVAC ID "-" and the same Supply Rate,
            // ahead of Meeting.
            Assert.Equal(new[] { "Office,O-1,2.5", "Office,-,2.5", "Meeting,M-1,4" }, rows);
        }
    }
}
