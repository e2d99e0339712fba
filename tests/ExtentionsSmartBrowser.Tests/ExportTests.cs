/*
 * Drives four export commands through the test host and checks what each leaves behind: a table
 * drawn as text notes into a drafting view, a workbook written from a grid, keynote prices stored
 * on elements with an HTML report in the temp folder, and an XML project file. Commands run
 * through Host.Press or a HostSession, and results are read back from Host.Saved() or from the
 * files the command wrote. The drafting-view test draws the table twice in one session, and the
 * project tests list the temp files before exporting so the new file can be told apart from older
 * ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using ClosedXML.Excel;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.DrawDataTable;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.MSProject;
using Xunit;
using View = Autodesk.Revit.DB.View;

namespace ExtentionsSmartBrowser.Tests
{
    /// <summary>
    /// Drawn tables, the Excel export, the cost report from keynotes and the MS Project export.
    /// </summary>
    public class ExportTests
    {
        /// <summary>
        /// These eight elements become the eight rows of the drawn table.
        /// </summary>
        private static readonly int[] Listed = { 50, 51, 52, 53, 54, 1211, 1212, 1213 };

        /// <summary>Answers the table dialog (the drafting view chosen by its index, 4 rows per part) and closes messages.</summary>
        private static List<string> DrawTable(RevitHost.HostSession host, int viewIndex)
        {
            string message;
            // Every form other than the table dialog is left to the helper, which closes messages;
            // the test compares the returned list with "OK Information", so the list holds the
            // messages closed while the command ran.
            return Ui.AnswerClosingMessages(f =>
            {
                if (!(f is TableDataFormatForm)) return;
                // The test passes 0 on the first run and 1 on the second, and exactly one drafting
                // view exists afterwards, so the second run draws into the existing view.
                f.Find<ComboBox>("comboBoxDraftingView").SelectedIndex = viewIndex;
                f.Find<ComboBox>("comboBoxHeaderType").SelectedItem = "3.5mm Arial";
                f.Find<CheckBox>("checkBoxDivide").Checked = true;
                f.Find<NumericUpDown>("numericUpDownRowsPerPart").Value = 4;
                f.Find<Button>("buttonOK").PerformClick();
            }, () => host.Press("DrawTable", out message));
        }

        private static Group TableGroup(Document document, View view)
        {
            // Single() throws if the view owns no group or more than one, so after the second run
            // it also shows that the old table was replaced rather than added to.
            return new FilteredElementCollector(document).OfClass(typeof(Group)).OwnedByView(view.Id).Cast<Group>().Single();
        }

        [Fact]
        public void DrawTableDrawsTheSelectionInPartsIntoADraftingViewAndReplacesItInPlace()
        {
            var host = Host.Open();
            host.Select(Listed);
            Assert.Equal(new[] { "OK Information" }, DrawTable(host, 0));
            View view = new FilteredElementCollector(host.Document).OfClass(typeof(ViewDrafting)).Cast<View>().Single();
            Assert.Equal("Draw Table", view.Name);
            Group first = TableGroup(host.Document, view);
            Assert.Equal(view.Name, first.Name);
            using (var t = host.Document.Transaction())
            {
                // The move is committed so that the second drawing has a changed position to keep.
                host.Document.Move(first, new XYZ(5, 3, 0));
                t.Commit();
            }
            XYZ moved = ((LocationPoint)first.Location).Point;

            DrawTable(host, 1);
            Document saved = Host.Saved();
            view = new FilteredElementCollector(saved).OfClass(typeof(ViewDrafting)).Cast<View>().Single();
            Group group = TableGroup(saved, view);
            // The new group sits at the moved point rather than at a fresh placement.
            Assert.True(moved.IsAlmostEqualTo(((LocationPoint)group.Location).Point));
            var notes = group.Members.Cast<Element>().OfType<TextNote>().ToList();
            // 8 rows and the total in 3 parts of 4 rows, each part under its own header.
            Assert.Equal(3, notes.Count(n => n.Text == "Category"));
            Assert.Equal(new[] { "8", "D1", "D10", "F1", "L1", "W1", "W10", "W11", "W2" }, notes.Select(n => n.Text).Where(s => s.Length <= 3 && s.Any(char.IsDigit)).OrderBy(s => s));
            // The Type header lies more than 0.01 ft to the right of the Category header, so the
            // columns are laid out from left to right.
            Assert.True(notes.First(n => n.Text == "Type").Coord.X > notes.First(n => n.Text == "Category").Coord.X + 0.01);
            Assert.Equal("3.5mm Arial", notes.First(n => n.Text == "Category").TextNoteType.Name);
            // Headers use the 3.5mm type chosen in the dialog, while cell text such as W10 uses
            // 2.5mm Arial.
            Assert.Equal("2.5mm Arial", notes.First(n => n.Text == "W10").TextNoteType.Name);
            Assert.All(group.Members.Cast<Element>(), e => Assert.Equal(view.Id, e.OwnerViewId));
            // The collector also counts the group itself, since TableGroup finds it through
            // OwnedByView, so the view owns nothing beyond the group and its members.
            Assert.Equal(group.Members.Size, new FilteredElementCollector(saved).OwnedByView(view.Id).GetElementCount() - 1);
        }

        [Fact]
        public void ExcelWritesTheVisibleGridColumnsToAWorkbook()
        {
            // With AllowUserToAddRows off there is no blank new row, so the sheet ends at row 3:
            // one header row and two data rows.
            using (var grid = new DataGridView { AllowUserToAddRows = false })
            {
                grid.Columns.Add("Name", "Name");
                grid.Columns.Add("Hidden", "Hidden");
                grid.Columns.Add("Area", "Area");
                // The hidden column is not written, which is why Area lands in column 2.
                grid.Columns["Hidden"].Visible = false;
                grid.Rows.Add("Slab", "x", 30.5);
                grid.Rows.Add("Wall", "y", 12.0);
                string path = PelreLia.Revit.BID.ExtentionsSmartBrowser.Export.Excel.ExportToExcel(grid);
                using (var workbook = new XLWorkbook(path))
                {
                    IXLWorksheet sheet = workbook.Worksheet(1);
                    Assert.Equal("Name", sheet.Cell(1, 1).GetString());
                    Assert.Equal("Area", sheet.Cell(1, 2).GetString());
                    Assert.Equal("Wall", sheet.Cell(3, 1).GetString());
                    Assert.Equal(30.5, sheet.Cell(2, 2).GetDouble());
                    Assert.Equal(3, sheet.LastRowUsed().RowNumber());
                }
            }
        }

        [Fact]
        public void CostReportWritesTheKeynotePricesAndAnHtmlReport()
        {
            // The start time is taken one second back so that a report written right after the
            // press still passes the LastWriteTime filter.
            DateTime start = DateTime.Now.AddSeconds(-1);
            Assert.Equal(Autodesk.Revit.UI.Result.Succeeded, Host.Press("CostReport", 1210, 1211, 1212, 1213));
            Document saved = Host.Saved();
            // 30 m² of F-100: 0.35 h, 0.05 materials at 95 and 0.02 machinery at 40 per m², 12.50 an hour.
            Assert.Equal(297.75, saved.Value(1210, "BID_Cost"), 6);
            Assert.Equal(10.5, saved.Value(1210, "BID_Duration"), 6);
            Assert.Equal(131.25, saved.Value(1210, "BID_Job"), 6);
            Assert.Equal(24, saved.Value(1210, "BID_Machinery"), 6);
            Assert.Equal(142.5, saved.Value(1210, "BID_Materials"), 6);
            Assert.Equal(272.5, saved.Value(1212, "BID_Cost"), 6);
            // Earlier runs leave older BID_CostReport files in the temp folder, so the newest one
            // written since the start is read.
            string report = new DirectoryInfo(Path.GetTempPath()).GetFiles("BID_CostReport_*.html")
                .Where(f => f.LastWriteTime >= start).OrderBy(f => f.LastWriteTime).Last().FullName;
            string html = File.ReadAllText(report);
            Assert.Contains("<td>W-300</td><td>Window installation</td><td>vnt.</td><td>2</td>", html);
            Assert.Contains("<th>992.75</th></tr>", html);
        }

        [Fact]
        public void ExportToMSProjectWritesTheTaskTreeWithPhaseLinksAndStartsTheProgram()
        {
            // Points the export at a program built from the repository, so the command has a
            // program to start.
            Environment.SetEnvironmentVariable("BID_MSPROJECT_PROGRAM", Host.RepositoryFile(Path.Combine("stubs", "MSProject", "bin", "Release", "net48", "MSProject.exe")));
            var before = new HashSet<string>(ProjectFiles());
            Assert.Equal(Autodesk.Revit.UI.Result.Succeeded, Host.Press("ExportToMSProject", 1210, 1211, 1212, 1213));
            // Single over the GUID-named files that were not there before picks the one file this
            // export wrote, and it fails if there are none or several.
            string file = ProjectFiles().Single(f => !before.Contains(f));
            Project project;
            using (var stream = File.OpenRead(file))
            {
                project = (Project)new XmlSerializer(typeof(Project)).Deserialize(stream);
            }
            // The slab has no duration; the rest make Level › Category › Family › "Mark Type".
            Assert.Equal(new[] { "Level 1", "Windows", "Fixed Window", "W10 1200 x 1500", "Doors", "Single Door", "D10 900 x 2100", "Level 2", "Windows", "Fixed Window", "W11 1200 x 1500" },
                project.Tasks.Select(t => t.Name));
            ProjectTaskNode door = project.Tasks[6];
            // An ISO 8601 span of 3 hours 30 minutes, that is 3.5 h.
            Assert.Equal("PT3H30M0S", door.RemainingDuration);
            // The same scaling as the slab test below: a price of 272.50 is written as 27250.
            Assert.Equal(27250m, door.Cost);
            Assert.Null(door.PredecessorLink);
            // The Level 2 window task links back to the door task by its UID, while the door task
            // has no predecessor of its own.
            Assert.Equal(new[] { door.UID }, project.Tasks[10].PredecessorLink.Select(l => l.PredecessorUID));
            // Besides being readable by the serializer, the file's root must be in the Microsoft
            // Project namespace.
            Assert.Equal("{http://schemas.microsoft.com/project}Project", System.Xml.Linq.XDocument.Load(file).Root.Name.ToString());
        }

        [Fact]
        public void ExportToMSProjectKeepsTheSlabOfASystemFamily()
        {
            Environment.SetEnvironmentVariable("BID_MSPROJECT_PROGRAM", Host.RepositoryFile(Path.Combine("stubs", "MSProject", "bin", "Release", "net48", "MSProject.exe")));
            var before = new HashSet<string>(ProjectFiles());
            RevitHost.HostSession host = Host.Open();
            host.Select(new[] { 1210 });
            string message;
            // CostReport runs first so that the slab has a duration; without one it is left out,
            // as in the export test above.
            host.Press("CostReport", out message);
            host.Press("ExportToMSProject", out message);
            Project project = (Project)new XmlSerializer(typeof(Project)).Deserialize(System.Xml.Linq.XDocument.Load(ProjectFiles().Single(f => !before.Contains(f))).CreateReader());
            // The floor belongs to a system family, yet it still gets a Family level, "Floor", in
            // the tree.
            Assert.Equal(new[] { "Level 1", "Floors", "Floor", "S10 Slab 200" }, project.Tasks.Select(t => t.Name));
            // 29775 is 100 times the BID_Cost of 297.75 that the cost report gives this slab, so
            // project costs are written in hundredths.
            Assert.Equal(29775m, project.Tasks[3].Cost);
        }

        private static IEnumerable<string> ProjectFiles()
        {
            Guid guid;
            // Only file names that parse as a GUID are counted, so other XML files in the temp
            // folder are ignored.
            return Directory.GetFiles(Path.GetTempPath(), "*.xml").Where(f => Guid.TryParse(Path.GetFileNameWithoutExtension(f), out guid));
        }
    }
}
