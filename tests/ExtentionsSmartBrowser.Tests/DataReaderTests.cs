/*
 * Tests that press the add-in's data buttons in a hosted session and check the result. Each test
 * goes through Press, which handles the forms shown while the button runs: it opens the given
 * table file in the form's DataReaderControl, then runs the test's handler on that form. The
 * file-editing tests copy or write a table in the temp folder, edit grid cells, save through the
 * menu item, then read the file back and delete it. The parameter tests instead check parameters
 * on elements of the saved document.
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
    public class DataReaderTests
    {
        /// <summary>
        /// Resolves a file name under examples/Library in the repository through
        /// Host.RepositoryFile.
        /// </summary>
        private static string Table(string name)
        {
            return Host.RepositoryFile(Path.Combine("examples", "Library", name));
        }

        /// <summary>Presses the button; the data form gets the handler (its table opened from the file), message boxes are closed.</summary>
        private static Result Press(string button, string table, System.Action<Form, DataReaderControl> handler, params int[] selection)
        {
            // Failed stays the answer unless the pressing action at the end of the call runs and
            // assigns Host.Press's result.
            Result result = Result.Failed;
            Ui.AnswerClosingMessages(f =>
            {
                // Find with true searches nested controls as well, so the reader is found wherever
                // it sits on the form; forms without one are passed over and the handler is not
                // called for them.
                DataReaderControl dataReader = f.Controls.Find("dataReader", true).OfType<DataReaderControl>().FirstOrDefault();
                if (dataReader != null)
                {
                    // The table is opened before the handler runs, so the handler already sees the
                    // grid filled from the file.
                    dataReader.OpenFileFromString(table);
                    handler(f, dataReader);
                }
            }, () => result = Host.Press(button, selection));
            return result;
        }

        [Fact]
        public void DataTablesEditsAndSavesTheOpenedFile()
        {
            // The edits go to a temp copy that keeps the example's file name, so the repository
            // file stays as it is; overwrite is true, so a copy left by an earlier run is
            // replaced.
            string copy = Path.Combine(Path.GetTempPath(), "Rooms.SN_0.PN_3.PG_GENERAL.OST_Rooms.txt");
            File.Copy(Table("Rooms.SN_0.PN_3.PG_GENERAL.OST_Rooms.txt"), copy, true);
            Press("DataReader", copy, (form, dataReader) =>
            {
                DataGridView grid = dataReader.Find<BidBrowser>("bidBrowser").dataGridView;
                Assert.Equal(2, grid.Rows.Count);
                grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Type"].Value == "Office").Cells["Occupancy"].Value = 6.0;
                dataReader.menuItemSaveOpendFile.PerformClick();
                form.Close();
            });
            string[] lines = File.ReadAllLines(copy);
            // The copy is deleted before the asserts run, so a failing assert leaves no file
            // behind.
            File.Delete(copy);
            // The header must come back unchanged, with each column's ## suffixes kept.
            Assert.Equal("Type,HVAC ID##TEXT,Occupancy##NUMBER,Design Area##AREA##m2", lines[0]);
            Assert.Contains("Office,O-1,6,30", lines);
        }

        [Fact]
        public void RoomDataCreatesTheMissingRoomParameters()
        {
            Result result = Press("RoomsData", Table("Rooms.SN_0.PN_3.PG_GENERAL.OST_Rooms.txt"), (form, dataReader) =>
            {
                // Parameter creation is clicked before Ok, so the parameters exist when the
                // command finishes.
                form.Find<Button>("buttonCreateProjectParameters").PerformClick();
                form.Find<Button>("buttonOk").PerformClick();
            });
            Assert.Equal(Result.Succeeded, result);
            Element room = Host.Saved().GetElement(new ElementId(60));
            Assert.NotNull(room.LookupParameter("Occupancy"));
            Assert.Equal(ParameterType.Area, room.LookupParameter("Design Area").Definition.ParameterType);
        }

        [Fact]
        public void SpaceDataCreatesTheMissingSpaceParameters()
        {
            Result result = Press("SpaceData", Table("Spaces.SN_0.PN_2.PG_DATA.OST_MEPSpaces.txt"), (form, dataReader) =>
            {
                form.Find<Button>("buttonCreateProjectParameters").PerformClick();
                form.Find<Button>("buttonOk").PerformClick();
            });
            Assert.Equal(Result.Succeeded, result);
            Assert.NotNull(Host.Saved().GetElement(new ElementId(1001)).LookupParameter("Supply Rate"));
        }

        [Fact]
        public void ParametersFromTableWritesTheRowIntoProjectInformation()
        {
            Result result = Press("CreateParametersFromTable", Table("Project.SN_0.PN_2.PG_DATA.OST_ProjectInformation.txt"), (form, dataReader) =>
            {
                // Only the selected first row is expected to be written into element 1.
                dataReader.Find<BidBrowser>("bidBrowser").dataGridView.Rows[0].Selected = true;
                form.Find<Button>("buttonCreateProjectParameters").PerformClick();
            });
            Assert.Equal(Result.Succeeded, result);
            Element info = Host.Saved().GetElement(new ElementId(1));
            Assert.Equal("Zone 2", info.LookupParameter("Climate Zone").AsString());
            // The last argument compares to 6 decimal places.
            Assert.Equal(-20, info.LookupParameter("Design Temperature").AsDouble(), 6);
        }

        [Fact]
        public void DataTableKeepsARowWithAnEmptyNumberWhenSaved()
        {
            string copy = Path.Combine(Path.GetTempPath(), "Rooms.SN_0.PN_3.PG_GENERAL.OST_Rooms.txt");
            // The test writes its own table, in which Office has an empty Occupancy cell.
            File.WriteAllLines(copy, new[] { "Type,HVAC ID##TEXT,Occupancy##NUMBER,Design Area##AREA##m2", "Office,O-1,,30", "Meeting,M-1,10,20" });
            int rows = 0;
            Press("DataReader", copy, (form, dataReader) =>
            {
                rows = dataReader.Find<BidBrowser>("bidBrowser").dataGridView.Rows.Count;
                dataReader.menuItemSaveOpendFile.PerformClick();
                form.Close();
            });
            string[] lines = File.ReadAllLines(copy);
            File.Delete(copy);
            // The empty Occupancy is read as 0, as an empty number is; the row is neither hidden nor lost on saving.
            Assert.Equal(2, rows);
            Assert.Contains("Office,O-1,0,30", lines);
        }

        [Fact]
        public void AnEditAfterSortingIsSavedToTheOpenedFile()
        {
            string copy = Path.Combine(Path.GetTempPath(), "Rooms.SN_0.PN_3.PG_GENERAL.OST_Rooms.txt");
            File.Copy(Table("Rooms.SN_0.PN_3.PG_GENERAL.OST_Rooms.txt"), copy, true);
            Press("DataReader", copy, (form, dataReader) =>
            {
                BidBrowser browser = dataReader.Find<BidBrowser>("bidBrowser");
                // After sorting by Type the rows are in a new order, so the save must still map
                // the edited Office row back to its line in the file.
                browser.SortDataGridView(new System.Collections.Generic.List<string> { "Type" });
                DataGridView grid = browser.dataGridView;
                grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Type"].Value == "Office").Cells["Occupancy"].Value = 6.0;
                dataReader.menuItemSaveOpendFile.PerformClick();
                form.Close();
            });
            string[] lines = File.ReadAllLines(copy);
            File.Delete(copy);
            Assert.Contains("Office,O-1,6,30", lines);
        }

        [Fact]
        public void ATextWithACommaIsSavedSoThatTheFileOpensAgain()
        {
            string copy = Path.Combine(Path.GetTempPath(), "Rooms.SN_0.PN_3.PG_GENERAL.OST_Rooms.txt");
            File.Copy(Table("Rooms.SN_0.PN_3.PG_GENERAL.OST_Rooms.txt"), copy, true);
            Press("DataReader", copy, (form, dataReader) =>
            {
                DataGridView grid = dataReader.Find<BidBrowser>("bidBrowser").dataGridView;
                // The new value holds both a comma and double quotes, the characters that could
                // break a comma-separated line.
                grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Type"].Value == "Office").Cells["HVAC ID"].Value = "O-1, \"north\"";
                dataReader.menuItemSaveOpendFile.PerformClick();
                form.Close();
            });
            string[] ids = null;
            // A second Press reopens the saved file, so the check runs on what was read back
            // rather than on the grid that was edited.
            Press("DataReader", copy, (form, dataReader) =>
            {
                ids = dataReader.Find<BidBrowser>("bidBrowser").dataGridView.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["HVAC ID"].Value).ToArray();
                form.Close();
            });
            File.Delete(copy);
            Assert.Contains("O-1, \"north\"", ids);
            // Two values means the comma did not split the Office row into extra rows.
            Assert.Equal(2, ids.Length);
        }
    }
}
