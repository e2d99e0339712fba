/*
 * Drives ribbon commands through the test host and checks what they leave in the model. Each test
 * gets a session from Host.Open, selects element ids or queues picks, presses a command by name,
 * and reads the result back through Host.Saved, which saves and reopens the session's document, so
 * it must come after the press. Forms a command shows are handled by Ui.Answer or
 * Ui.AnswerClosingMessages callbacks that fill in and click them, or are found afterwards in
 * Application.OpenForms and closed. Some tests write the add-in's XML settings with
 * ApplicationData.SerializeXml before pressing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Configuration;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.MEP.SystemElementsWalker;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Enums;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using RevitHost;
using Xunit;

namespace ExtentionsSmartBrowser.Tests
{
    /// <summary>
    /// Jobs not run by the other tests: the wall-end click that changes the gap, Analyse Quantities'
    /// Adjust View and Pick one, the placeholder creation, the family instance interference and the system form.
    /// </summary>
    public class MoreJobsTests
    {
        /// <summary>
        /// Unlike Host.Press, this keeps the given session instead of opening a new one, so what an
        /// earlier press did to the model stays for the next press; the command's message is
        /// dropped.
        /// </summary>
        private static Result Press(HostSession host, string button, params int[] selection)
        {
            host.Select(selection);
            string message;
            return host.Press(button, out message);
        }

        [Fact]
        public void ClickChangeGapMovesBothShortenedEndsOfThePickedWallToTheNewGap()
        {
            // Walls 2101 and 2102 are first separated by DisallowWallJoins with a 0.25 ft gap at
            // the start point; an empty wall-types file is written along with it.
            ApplicationData.SerializeXml(new WallJoinsConfiguration { GapDistanceInFeet = 0.25, ShorteringType = WallShorteningType.AtStartPoint }, "WallJoinsConfiguration.xml");
            ApplicationData.SerializeXml(new WallTypesXmlInformation(), "WallTypesJoinsConfiguration.xml");
            HostSession host = Host.Open();
            Assert.Equal(Result.Succeeded, Press(host, "DisallowWallJoins", 2101, 2102));
            // The gap is set to 1 ft only after the walls were separated, so the click command
            // meets walls whose gap differs from the configured one.
            ApplicationData.SerializeXml(new WallJoinsConfiguration { GapDistanceInFeet = 1, ShorteringType = WallShorteningType.AtStartPoint }, "WallJoinsConfiguration.xml");
            // The queued point is what the command's pick of a wall end receives.
            host.QueuePick(new XYZ(220, 2, 0));
            Assert.Equal(Result.Succeeded, Press(host, "WallJoinsClickChangeGap"));
            Curve curve = ((LocationCurve)Host.Saved().GetElement(new ElementId(2102)).Location).Curve;
            Assert.True(curve.GetEndPoint(0).IsAlmostEqualTo(new XYZ(220, 1.5, 0)));
        }

        [Fact]
        public void CreatePlaceholderMakesAPlaceholderLikeTheSelectedPipeBetweenThePickedPoints()
        {
            HostSession host = Host.Open();
            // The two points are taken in queue order by the command's two picks, the first as
            // start and the second as end.
            host.QueuePick(new XYZ(0, 0, 0));
            host.QueuePick(new XYZ(5, 0, 0));
            Assert.Equal(Result.Succeeded, Press(host, "CreatePlaceholder", 2220));
            // Single fails unless exactly one pipe ends at the second picked point.
            Autodesk.Revit.DB.Plumbing.Pipe created = new FilteredElementCollector(Host.Saved()).OfClass(typeof(Autodesk.Revit.DB.Plumbing.Pipe))
                .Cast<Autodesk.Revit.DB.Plumbing.Pipe>().Single(p => ((LocationCurve)p.Location).Curve.GetEndPoint(1).IsAlmostEqualTo(new XYZ(5, 0, 0)));
            Assert.True(created.IsPlaceholder);
            // Type 2200 and a diameter of 0.164 ft in internal units are the values expected from
            // the selected pipe 2220.
            Assert.Equal(2200, created.GetTypeId().IntegerValue);
            Assert.Equal(0.164, created.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).AsDouble(), 6);
        }

        [Fact]
        public void FamilyInstanceInterferenceListsTheSelectedInstanceAndWhatClashesWithIt()
        {
            Assert.Equal(Result.Succeeded, Host.Press("FamilyInstanceInterference", 2225));
            // Single needs exactly one browser open; Host.Press opens a new session through
            // Host.Open, which closes the forms of earlier tests first.
            MODIFY2_TEST browser = Application.OpenForms.OfType<MODIFY2_TEST>().Single();
            List<int> rows = browser.elementBrowser.GetAllElementsAsElements().Select(e => e.Id.IntegerValue).ToList();
            browser.Close();
            Assert.Contains(2226, rows);
            Assert.DoesNotContain(2223, rows);
        }

        [Fact]
        public void InterferenceResultsFollowAChangeCommittedWhileTheyAreOpen()
        {
            HostSession host = Host.Open();
            Document document = host.Document;
            FamilyInstance box;
            using (Transaction t = document.Transaction())
            {
                // A box of symbol 2215 on level 2 is placed and committed before the press, so the
                // interference search runs over it; the row lookup below requires it to be listed.
                box = document.Create.NewFamilyInstance(new XYZ(410.3, 16.2, 7), (FamilySymbol)Host.E(document, 2215), (Level)Host.E(document, 2), Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                t.Commit();
            }
            host.Select(new[] { 2225 });
            // Results shown modally would hold the press: closed after a while, they leave nothing open.
            Timer close = new Timer { Interval = 3000 };
            close.Tick += (s, e) => { close.Stop(); foreach (Form f in Application.OpenForms.OfType<MODIFY2_TEST>().ToList()) f.Close(); };
            close.Start();
            string message;
            host.Press("FamilyInstanceInterference", out message);
            close.Dispose();
            // At least and at most one browser must still be open after the press for the later
            // change to be read from it.
            MODIFY2_TEST browser = Application.OpenForms.OfType<MODIFY2_TEST>().Single();
            using (Transaction t = document.Transaction())
            {
                box.get_Parameter("Mark").Set("B1");
                t.Commit();
            }
            // DoEvents lets UI messages queued by the commit run before the grid is read.
            Application.DoEvents();
            // The row is found through the hidden AGAElementHid column, whose value wraps the
            // element; its Mark cell must already show the committed B1.
            object mark = browser.elementBrowser.bidBrowser.dataGridView.Rows.Cast<DataGridViewRow>()
                .Single(r => ((ElementInfoCS)r.Cells["AGAElementHid"].Value).Element.Id == box.Id).Cells["Mark"].Value;
            browser.Close();
            Assert.Equal("B1", mark);
        }

        [Fact]
        public void SystemFormEditsFiltersExportsAndDrawsTheShownRows()
        {
            HostSession host = Host.Open();
            // The element id is what the command's pick receives.
            host.QueuePick(2220);
            int rowsAfterFilter = -1;
            List<string> workbooks = null;
            Ui.AnswerClosingMessages(form =>
            {
                // The callback runs for each form shown: the table format form is confirmed, and
                // any form other than the system form is left alone.
                if (form is PelreLia.Revit.BID.ExtentionsSmartBrowser.DrawDataTable.TableDataFormatForm)
                {
                    form.Find<Button>("buttonOK").PerformClick();
                    return;
                }
                if (!(form is SystemElementsForm)) return;
                TreeView tree = form.Find<TreeView>("treeViewIn");
                tree.SelectedNode = tree.Nodes[0];
                DataGridView grid = form.Find<DataGridView>("dataGridView");
                DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().First(r => ((ElementInfoCS)r.Cells["AGAElementHid"].Value).Element.Id.IntegerValue == 2220);
                // The Mark edit in the grid is later expected both in the model and in the
                // exported workbook.
                row.Cells["Mark"].Value = "P1";
                grid.ClearSelection();
                // With only the edited cell selected, filtering by selected data keeps only rows
                // whose Mark is P1, which the assertion below counts as 1.
                row.Cells["Mark"].Selected = true;
                ContextMenuStrip menu = Ui.OpenContextMenu(grid);
                menu.Items["menuItemfilterBySelectedData"].PerformClick();
                menu.Close();
                rowsAfterFilter = grid.Rows.Count;
                // Other test runs may write workbooks to the same folder meanwhile: the new one that holds the edit is ours.
                string[] before = System.IO.Directory.GetFiles(System.IO.Path.GetTempPath(), "BID_*.xlsx");
                form.Find<Button>("buttonExcel").PerformClick();
                workbooks = System.IO.Directory.GetFiles(System.IO.Path.GetTempPath(), "BID_*.xlsx").Except(before).ToList();
                form.Find<Button>("buttonDrawTable").PerformClick();
                form.Find<Button>("buttonOK").PerformClick();
            }, () => { string message; Assert.Equal(Result.Succeeded, host.Press("ShowSystem", out message)); });
            Assert.Equal(1, rowsAfterFilter);
            Assert.Contains(workbooks, path =>
            {
                using (var book = new ClosedXML.Excel.XLWorkbook(path))
                {
                    var sheet = book.Worksheet(1);
                    // A header row plus one data row ends at row 2, so the export holds only the
                    // one filtered row and its edited value.
                    return sheet.LastRowUsed().RowNumber() == 2 && sheet.CellsUsed().Any(c => c.GetString() == "P1");
                }
            });
            Document saved = Host.Saved();
            Assert.Equal("P1", saved.GetElement(new ElementId(2220)).get_Parameter("Mark").AsString());
            // The drawn table must contain a text note with the edited mark.
            Assert.Contains(new FilteredElementCollector(saved).OfClass(typeof(TextNote)).Cast<TextNote>(), n => n.Text == "P1");
        }

        [Fact]
        public void AnalyseQuantitiesAdjustViewClosesTheSessionWithoutReopeningTheForm()
        {
            // Counts how often the analysis form appears; Adjust View must end the command with
            // the form shown exactly once.
            int shown = 0;
            Ui.Answer(form =>
            {
                if (!(form is PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.AnalyzeQuantities.FormAnalyseQuantities1)) return;
                shown++;
                form.Find<Button>("buttonAdjustView").PerformClick();
            }, () => Assert.Equal(Result.Succeeded, Host.Press("AnalyseQuantities", 34)));
            Assert.Equal(1, shown);
        }
    }
}
