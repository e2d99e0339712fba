/*
 * Runs the add-in's quantity commands through the test host and checks what they write or show.
 * CalculateAreas writes window opening areas, ChooseCategories lists categories, and
 * AnalyseQuantities groups, totals and selects elements. Each test fills the command's forms in a
 * handler lambda, finding controls and grid columns by name and clicking buttons. It then checks
 * the values it captured or the model returned by Host.Saved. Tests needing a saved column layout
 * or grouping write those settings files first and delete them in a finally block, so later tests
 * start from the defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations;
using ElementFilter = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations.ElementFilter;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Xunit;

namespace ExtentionsSmartBrowser.Tests
{
    public class AnalyzeQuantitiesTests
    {
        /// <summary>
        /// Each row gives the cell text of that column; a cell whose value is not a string gives
        /// null.
        /// </summary>
        private static List<string> Rows(DataGridView grid, string column)
        {
            return grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[column].Value as string).ToList();
        }

        /// <summary>Presses AnalyseQuantities on wall 34 with the user's saved wall columns and grouping by Type (in the
        /// test run's settings folder, which Host sets up); the form gets the handler. The settings are removed afterwards.</summary>
        private static void PressGroupedByType(List<ParameterInfo> columns, Action<Form> handler)
        {
            // The settings below are written into Host.AppData, so it must already exist.
            Assert.NotNull(Host.AppData);
            // The column layout saved for the Walls category: the columns and their Total marks
            // that AnalyseQuantities shows.
            ApplicationData.SerializeXml(columns, "spap_Walls.xml");
            // The Default grouping groups by the Type field alone, with no further groups.
            new ElementFilter { SerializationName = "grouping_Default.xml" }.SerializeSelected(
                new ElementFilterSelected { Fields = new List<string> { "Type" }, Groups = new List<string>() });
            // The finally block removes both files even when the press or an assertion in the
            // handler fails.
            try
            {
                // The press must return Succeeded with wall 34 selected.
                Ui.Answer(handler, () => Assert.Equal(Result.Succeeded, Host.Press("AnalyseQuantities", 34)));
            }
            finally
            {
                ApplicationData.DeleteFile("spap_Walls.xml");
                ApplicationData.DeleteFile("grouping_Default.xml");
            }
        }

        [Fact]
        public void CalculateAreasWritesTheOpeningAreaOfEachWindowIntoTheChosenParameter()
        {
            Ui.Answer(f =>
            {
                DataGridView grid = f.Find<DataGridView>("dataGrid");
                // Selecting the Opening Area row makes that parameter the target before OK is
                // clicked.
                grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Parameter"].Value == "Opening Area").Selected = true;
                f.Find<Button>("buttonOK").PerformClick();
            }, () => Assert.Equal(Result.Succeeded, Host.Press("CalculateAreas", 51, 52)));
            Document saved = Host.Saved();
            // Windows 1200 x 1500 (3.937 x 4.921 ft).
            Assert.Equal(3.9370078740157477 * 4.921259842519685, saved.Value(51, "Opening Area"), 6);
            Assert.Equal(3.9370078740157477 * 4.921259842519685, saved.Value(52, "Opening Area"), 6);
        }

        [Fact]
        public void ChooseCategoriesListsTheModelCategoriesOfTheProjectAndItsLinks()
        {
            // Both stay null unless the handler and the press actually run.
            List<string> listed = null;
            string message = null;
            Ui.Answer(f =>
            {
                DataGridView grid = f.Find<DataGridView>("dataGrid");
                // The list is read before the selection below changes anything.
                listed = Rows(grid, "Category");
                // The selection is cleared first so that only Walls and Windows end up chosen.
                grid.ClearSelection();
                foreach (DataGridViewRow row in grid.Rows.Cast<DataGridViewRow>().Where(r => (string)r.Cells["Category"].Value == "Walls" || (string)r.Cells["Category"].Value == "Windows"))
                    row.Selected = true;
                f.Find<Button>("buttonOK").PerformClick();
            }, () =>
            {
                RevitHost.HostSession host = Host.Open();
                // An empty selection is set before the press, so the command starts with nothing
                // selected.
                host.Select(new int[0]);
                Assert.Equal(Result.Succeeded, host.Press("ChooseCategories", out message));
            });
            // Doors is listed but Levels is not: only model categories are offered.
            Assert.Contains("Doors", listed);
            Assert.DoesNotContain("Levels", listed);
            // The message joins the chosen categories with ", " in no fixed order, so it is sorted
            // before comparing.
            Assert.Equal(new[] { "Walls", "Windows" }, message.Split(new[] { ", " }, System.StringSplitOptions.None).OrderBy(s => s));
        }

        [Fact]
        public void AnalyseQuantitiesOfSelectedCabinetsGroupsThemByLevelWithTheChosenQuantityAndTotal()
        {
            // Cabinets 2610-2614: widths 2, 3 and 4 ft on Level 1, 2 and 5 ft on Level 2. In the column
            // chooser the user adds Cabinet Width and the quantity and ticks Total for the width.
            Dictionary<string, string> byLevel = null;
            try
            {
                Ui.Answer(f =>
                {
                    // The column chooser comes first; any other form is taken to be the results
                    // form below.
                    if (f is SelectElementsForm4Agregation)
                    {
                        DataGridView available = f.Find<DataGridView>("dgAvailable");
                        foreach (string name in new[] { "Cabinet Width", "res_Quantity" })
                        {
                            // Clearing before each pick makes every Add click move just the one
                            // named row.
                            available.ClearSelection();
                            available.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Name"].Value == name).Selected = true;
                            f.Find<Button>("btAdd").PerformClick();
                        }
                        // Ticking Total on Cabinet Width makes the results sum the widths per
                        // group.
                        f.Find<DataGridView>("dgSelected").Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Name"].Value == "Cabinet Width").Cells["Total"].Value = true;
                        f.Find<Button>("btOK").PerformClick();
                        return;
                    }
                    f.Find<Button>("btGeneric").PerformClick();
                    // Each grid row is keyed by its level text, and the value is its quantity and
                    // its width total joined by a space.
                    byLevel = f.Find<DataGridView>("dataGridView").Rows.Cast<DataGridViewRow>().ToDictionary(r => "" + r.Cells["Level"].Value,
                        r => r.Cells["res_Quantity"].Value + " " + r.Cells["Cabinet Width"].Value);
                    f.Find<Button>("buttonCancel").PerformClick();
                }, () => Assert.Equal(Result.Succeeded, Host.Press("AnalyseQuantities", 2610)));
            }
            finally
            {
                // Removes the Casework column layout the chooser saved, so later tests start
                // without it.
                ApplicationData.DeleteFile("spap_Casework.xml");
            }
            // The widths totalled in millimetres.
            Assert.Equal(new Dictionary<string, string> { { "Level 1", "3 2743.2" }, { "Level 2", "2 2133.6" } }, byLevel);
        }

        [Fact]
        public void AnalyseQuantitiesGroupsTheCategoryOfModelAndLinksCountsTotalsAndShowsVaries()
        {
            // The user's saved choices: columns Quantity, Length (marked Total) and Mark for walls,
            // grouped by Type.
            List<ParameterInfo> columns = new List<ParameterInfo>
            {
                new ParameterInfo("res_Quantity", StorageType.Integer, "globalCaptionQuantity"),
                new ParameterInfo("Length", StorageType.Double, "Length") { KeyValueList = new List<KeyValue> { new KeyValue("Total", "True") } },
                new ParameterInfo("Mark", StorageType.String, "globalCaptionMark"),
            };
            Dictionary<string, object[]> byType = null;
            PressGroupedByType(columns, f =>
            {
                // Rows are keyed by the text of their Type cell, and each value holds the
                // quantity, length and mark cells in that order.
                byType = f.Find<DataGridView>("dataGridView").Rows.Cast<DataGridViewRow>().ToDictionary(r => "" + r.Cells["Type"].Value,
                    r => new[] { r.Cells["res_Quantity"].Value, r.Cells["Length"].Value, r.Cells["Mark"].Value });
                f.Find<Button>("buttonCancel").PerformClick();
            });
            // Interior - 150: every wall of that type, its lengths totalled in millimetres, marks differing.
            Document model = Host.Saved();
            // The expected values come from the saved model's own walls of that type.
            List<Wall> interior = new FilteredElementCollector(model).OfClass(typeof(Wall)).Cast<Wall>().Where(w => w.WallType.Name == "Interior - 150").ToList();
            Assert.Equal(interior.Count, byType["Interior - 150"][0]);
            // Curve lengths are in feet: the sum x 304.8, rounded, is compared as text with the
            // grid's cell.
            Assert.Equal("" + Math.Round(interior.Sum(w => ((LocationCurve)w.Location).Curve.Length) * 304.8), "" + byType["Interior - 150"][1]);
            // The walls' marks differ, so the cell holds the caption key rather than one mark.
            Assert.Equal("globalCaptionVaries", byType["Interior - 150"][2]);
            // The linked model's wall has its own type.
            Assert.Equal(1, byType["Generic - 200"][0]);
            // Every wall of the model and of the link is counted once.
            Assert.Equal(new FilteredElementCollector(model).OfClass(typeof(Wall)).GetElementCount() + 1, byType.Values.Sum(v => (int)v[0]));
        }

        [Fact]
        public void AnalyseQuantitiesSelectInRevitSelectsTheWallsOfTheShownGroupsOnly()
        {
            // Grouped by Type; the grid is narrowed to the Interior - 150 group before "Select in Revit".
            int[] selected = null;
            PressGroupedByType(new List<ParameterInfo>
            {
                new ParameterInfo("res_Quantity", StorageType.Integer, "globalCaptionQuantity"),
                new ParameterInfo("Mark", StorageType.String, "globalCaptionMark"),
            }, f =>
            {
                // The browser control lives inside the form, and its inner grid is the one
                // filtered below.
                var browser = f.Find<PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.AnalyzeQuantities.ElementBrowserAQ1>("elementBrowser");
                DataGridView grid = browser.bidBrowser.dataGridView;
                // Only rows whose bound Type column reads Interior - 150 stay shown.
                browser.bidBrowser.FilterRows(r => "" + ((System.Data.DataRowView)r.DataBoundItem)["Type"] == "Interior - 150");
                Ui.OpenContextMenu(grid).Items["miSelectInRevit"].PerformClick();
                // The ids in the Revit selection are sorted so that they can be compared with the
                // expected list.
                selected = browser.commandData.Application.ActiveUIDocument.Selection.GetElementIds().Select(id => id.IntegerValue).OrderBy(x => x).ToArray();
                f.Find<Button>("buttonCancel").PerformClick();
            });
            Document model = Host.Saved();
            int[] interior = new FilteredElementCollector(model).OfClass(typeof(Wall)).Cast<Wall>().Where(w => w.WallType.Name == "Interior - 150").Select(w => w.Id.IntegerValue).OrderBy(x => x).ToArray();
            // The selection must hold exactly the Interior - 150 walls: none missing and no walls
            // from hidden rows.
            Assert.Equal(interior, selected);
        }
    }
}
