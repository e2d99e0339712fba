/*
 * Checks the readers that turn a grid selection into a category, a parameter name and an element
 * list for the Modify browser's grid commands. Also checks the element orientation, wall-join
 * storage, column-width and element-info table helpers. The reader test drives the whole Modify
 * form through GridCommandsTests.Modify and answers each parameter-choice dialog from a queue of
 * picks. Read selects the cells, calls a reader and flattens what it set into one string, which is
 * compared with the expected list. The other tests open the example model through Host or build
 * WinForms grids directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SwingDirection;
using RevitHost;
using Xunit;

namespace ExtentionsSmartBrowser.Tests
{
    /// <summary>
    /// The grid-selection readers of the grid commands on the Modify browser's grid, and the grid,
    /// orientation and wall-join helpers that no job calls.
    /// </summary>
    public class HelpersGridTests
    {
        /// <summary>
        /// GridData has the readers' shared ref signature, so every reader can be stored in one
        /// dictionary and called through Read.
        /// </summary>
        private delegate bool GridData(ref Category category, ref string parameterName, ref List<Element> elements, ref DataGridView dg, Document doc);

        /// <summary>
        /// Selects the column's cells (whole rows when null) in the rows of the model's elements, calls the
        /// reader as a grid command does and tells what it found: "result|parameter|element ids|category".
        /// </summary>
        private static string Read(MODIFY2_TEST form, GridData reader, string column, params int[] ids)
        {
            DataGridView grid = form.elementBrowser.bidBrowser.dataGridView;
            Document active = form.elementBrowser.commandData.Application.ActiveUIDocument.Document;
            grid.ClearSelection();
            foreach (DataGridViewRow row in grid.Rows)
            {
                // Each row's hidden AGAElementHid cell holds the ElementInfoCS that wraps the
                // row's element.
                Element element = ((ElementInfoCS)row.Cells["AGAElementHid"].Value).Element;
                // A row whose element belongs to another document is skipped even when its id
                // matches.
                if (element.Document != active || !ids.Contains(element.Id.IntegerValue))
                    continue;
                if (column == null)
                    row.Selected = true;
                else
                    row.Cells[column].Selected = true;
            }
            Category category = null;
            string parameter = null;
            List<Element> elements = null;
            // The ref arguments start as null, so the string shows only what the reader set. No
            // elements print as an empty id list and no category as an empty name, as in
            // "False|Mark||Walls".
            bool result = reader(ref category, ref parameter, ref elements, ref grid, active);
            return result + "|" + parameter + "|" + string.Join(",", (elements ?? new List<Element>()).Select(e => e.Id.IntegerValue).OrderBy(i => i))
                + "|" + (category == null ? "" : category.Name);
        }

        [Fact]
        public void GridReadersTakeTheColumnAndElementsOfOneCategory()
        {
            Dictionary<string, GridData> textReaders = new Dictionary<string, GridData>
            {
                { "CopyValue", CopyValue.CopyValueGetDataFromDataGrid },
                { "SortMark", SortMarkCommon.SortMarkGetDataFromDataGrid },
                { "FramingLocationMark", SetFramingLocationMark.SetFramingLocationMarkGetDataFromDataGrid },
                { "SwingDirection", SwingDirection.SwingDirectionGetDataFromDataGrid },
                { "HostElementMark", CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGrid },
            };
            List<string> found = new List<string>();
            // The dialog handler takes these picks in order. The first parameter prompt gets
            // "Structure Mass", the second gets "Swing".
            Queue<string> picks = new Queue<string>(new[] { "Structure Mass", "Swing" });
            // The form opens on elements 30, 2320, 2321 and 2322. The first callback answers the
            // dialogs and the second works with the open form.
            Result result = GridCommandsTests.Modify(d =>
                {
                    DataGridView list = d.Find<DataGridView>("dataGrid");
                    list.ClearSelection();
                    string pick = picks.Dequeue();
                    // The first row whose first cell equals the pick is selected before OK is
                    // clicked.
                    list.Rows.Cast<DataGridViewRow>().First(r => pick.Equals(r.Cells[0].Value)).Selected = true;
                    d.Find<Button>("buttonOK").PerformClick();
                }, new[] { 30, 2320, 2321, 2322 },
                form =>
                {
                    // The columns as the user shows them with the column chooser.
                    foreach (string column in new[] { "Id", "Host Mark", "Total Mass" })
                        form.elementBrowser.AddToSelectedParameters(column);
                    // The grid is rebuilt so the added columns exist before their cells are
                    // selected.
                    form.elementBrowser.RefreshAllData(false);
                    foreach (KeyValuePair<string, GridData> reader in textReaders)
                    {
                        // Each reader is called three ways: one door, two doors, and a wall with a
                        // door in Mark. Only the result is kept for the mixed case.
                        found.Add(reader.Key + ":" + Read(form, reader.Value, "Host Mark", 2321));
                        found.Add(reader.Key + ":" + Read(form, reader.Value, "Host Mark", 2321, 2322));
                        found.Add(reader.Key + ":" + Read(form, reader.Value, "Mark", 30, 2321).Split('|')[0]);
                    }
                    found.Add(Read(form, SwingDirection.SwingDirectionGetDataFromDataGrid, "Mark", 30));
                    found.Add(Read(form, CalculateElevations.CalculateElevationsGetDataFromDataGrid, "Total Mass", 30));
                    found.Add(Read(form, CalculateElevations.CalculateElevationsGetDataFromDataGrid, "Mark", 30));
                    found.Add(Read(form, CopyValue.CopyValueGetDataFromDataGrid, null, 2321, 2322));
                    form.buttonOK.PerformClick();
                });

            Assert.Equal(Result.Succeeded, result);
            List<string> expected = new List<string>();
            foreach (string reader in textReaders.Keys)
            {
                // A writable text column is kept; cells of two categories are refused.
                expected.Add(reader + ":True|Host Mark|2321|Doors");
                expected.Add(reader + ":True|Host Mark|2321,2322|Doors");
                expected.Add(reader + ":False");
            }
            expected.AddRange(new[]
            {
                // Swing directions are for doors and windows only.
                "False|Mark||Walls",
                // Elevations keep a Number column and ask for one instead of a text column.
                "True|Total Mass|30|Walls",
                "True|Structure Mass|30|Walls",
                // Whole rows give no column: a writable text parameter is asked for.
                "True|Swing|2321,2322|Doors",
            });
            // Both lists are built by enumerating the same dictionary, so its order is the same on
            // both sides.
            Assert.Equal(expected, found);
        }

        [Fact]
        public void OrientationIsTheHostWallsForDoorsAndNoneWithoutAnOrientationParameter()
        {
            Document document = Host.Open().Document;
            // GetElementOrientation gives a compass letter, or null when there is none for the
            // element.
            Func<int, string> orientation = id => OrientationServices.GetElementOrientation(document.GetElement(new ElementId(id)));
            // Wall 2320 runs along +X, its exterior faces south; wall 30 has no Orientation parameter, a beam no facing.
            Assert.Equal(new[] { "S", "S", null, null }, new[] { orientation(2320), orientation(2321), orientation(30), orientation(2302) });
        }

        [Fact]
        public void WallJoinInformationIsDeletedOnlyInATransaction()
        {
            HostSession host = Host.Open();
            host.Select(new[] { 2101, 2102 });
            string message;
            // The command stores join information on walls 2101 and 2102, which the later checks
            // read.
            Assert.Equal(Result.Succeeded, host.Press("DisallowWallJoins", out message));
            Wall wall = (Wall)host.Document.GetElement(new ElementId(2101));

            // Without a transaction the failure is swallowed and the information stays.
            WallJoinsPersistance.DeleteWallJoinsInformation(wall);
            Assert.NotNull(WallJoinsPersistance.GetWallJoinInformation(wall));
            using (Transaction transaction = host.Document.Transaction())
            {
                // Inside a transaction the delete succeeds, and only wall 2101's information goes,
                // while 2102 keeps its own.
                WallJoinsPersistance.DeleteWallJoinsInformation(wall);
                transaction.Commit();
            }
            Assert.Null(WallJoinsPersistance.GetWallJoinInformation(wall));
            Assert.NotNull(WallJoinsPersistance.GetWallJoinInformation((Wall)host.Document.GetElement(new ElementId(2102))));
        }

        [Fact]
        public void ColumnWidthsAreTheWidestTextOfEachColumn()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Remark", typeof(string));
            table.Rows.Add("Door", DBNull.Value);
            table.Rows.Add("Curtain Wall Door", DBNull.Value);
            using (Form form = new Form())
            {
                // AllowUserToAddRows is off so the blank new-row line is not among the measured
                // rows.
                DataGridView grid = new DataGridView { AllowUserToAddRows = false, BindingContext = new BindingContext() };
                form.Controls.Add(grid);
                // A grid with no data source gives null instead of a dictionary.
                Assert.Null(CommonFunctions.GetColumnWidthsForDataGridView(grid));
                grid.DataSource = table;
                Dictionary<string, double> widths = CommonFunctions.GetColumnWidthsForDataGridView(grid);
                using (Graphics graphics = grid.CreateGraphics())
                {
                    // Widths are measured with the grid's font, so "Curtain Wall Door", the widest
                    // Name text, sets that column. The comparison holds to 3 decimals.
                    Assert.Equal(graphics.MeasureString("Curtain Wall Door", grid.Font).Width, widths["Name"], 3);
                    // Empty cells are skipped: the header's width stays.
                    Assert.Equal(graphics.MeasureString("Remark", grid.Font).Width, widths["Remark"], 3);
                }
            }
        }

        [Fact]
        public void ElementInfoTableKeysRowsByElementInfo()
        {
            Element door = Host.Open().Document.GetElement(new ElementId(2321));
            // The table has an AGAElementHid column for the ElementInfoCS wrapper and an
            // AGAElementHIDParameters column for the set of parameter names.
            DataTable table = ElementInfoControler4SelectedParametersCompact.CreateDataTableElementInfoCS();
            table.Rows.Add(new ElementInfoCS(door), new HashSet<string> { "Mark" });
            Assert.Same(door, ((ElementInfoCS)table.Rows[0]["AGAElementHid"]).Element);
            Assert.Contains("Mark", (HashSet<string>)table.Rows[0]["AGAElementHIDParameters"]);
            // The element itself is not taken, as it is by CreateDataTable's table.
            Assert.Throws<ArgumentException>(() => table.Rows.Add(door, null));
        }
    }
}
