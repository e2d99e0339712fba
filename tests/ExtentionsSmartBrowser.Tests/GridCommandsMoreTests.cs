/*
 * Opens the Modify browser on a selection through GridCommandsTests.Modify, and each test then
 * selects grid rows or cells, clicks a context-menu item and answers the dialogs that follow;
 * afterwards the model is read back from Host.Saved(). Click finds a menu item by name and asserts
 * that it is offered before clicking it. Answers serves one queued answer per dialog, in order,
 * and throws on any extra dialog. ChooseColumnThen adds a parameter column through the column
 * chooser without using up an answer, so the queue stays aligned with the value dialogs.
 */
using System;
using System.Collections.Generic;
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
    /// <summary>
    /// More of the Modify browser's grid commands, reached from the ModifyElements button, cells
    /// selected in the grid and an item of the grid's context menu.
    /// </summary>
    public class GridCommandsMoreTests
    {
        private static Result Modify(Action<Form> dialogs, int[] selection, params Action<MODIFY2_TEST>[] browsers)
        {
            // Passes straight through to GridCommandsTests.Modify, so both test classes drive the
            // browser in the same way.
            return GridCommandsTests.Modify(dialogs, selection, browsers);
        }

        /// <summary>Selects the cells of the column (whole rows when null) in the rows of the elements and clicks the menu item.</summary>
        private static void Click(MODIFY2_TEST form, string item, string column, params int[] ids)
        {
            // Rows are matched by the element held in the AGAElementHid cell rather than by row
            // order, so sorting the grid does not change which rows are picked.
            DataGridView grid = form.elementBrowser.bidBrowser.dataGridView;
            // Clearing first keeps an earlier selection out of this command.
            grid.ClearSelection();
            foreach (DataGridViewRow row in grid.Rows)
            {
                if (!ids.Contains(((ElementInfoCS)row.Cells["AGAElementHid"].Value).Element.Id.IntegerValue))
                    continue;
                if (column == null)
                    row.Selected = true;
                else
                    row.Cells[column].Selected = true;
            }
            // The menu is opened for the current selection before the lookup, and Available and
            // Enabled are checked after it closes, so an item that is hidden or disabled for these
            // cells fails the test.
            ContextMenuStrip menu = Ui.OpenContextMenu(grid);
            // A missing name throws with that name instead of causing a null reference later.
            ToolStripItem found = Find(menu.Items, item) ?? throw new InvalidOperationException("No menu item " + item);
            menu.Close();
            Assert.True(found.Available && found.Enabled, item + " is not offered");
            found.PerformClick();
        }

        private static ToolStripItem Find(ToolStripItemCollection items, string name)
        {
            return GridCommandsTests.Find(items, name);
        }

        /// <summary>Answers a value dialog with the text, a list dialog with the row holding the text.</summary>
        private static Action<Form> Answers(params string[] answers)
        {
            // Answers are used one per dialog in the given order, so the strings must be listed in
            // the order the dialogs appear.
            Queue<string> queue = new Queue<string>(answers);
            return d =>
            {
                // A dialog beyond the listed answers throws with its name and caption, which fails
                // the test instead of leaving the dialog open.
                if (queue.Count == 0) throw new InvalidOperationException("Unexpected dialog " + d.Name + ": " + d.Text);
                string text = queue.Dequeue();
                if (d.Name == "CategoryBrowserForm")
                {
                    // The type browser: the type of that name, taking its own size.
                    CheckBox keep = d.Find<CheckBox>("checkBoxKeepOldDimensions");
                    // The keep-dimensions box is unticked only when it is shown, so the chosen
                    // type keeps its own size.
                    if (keep.Visible)
                        keep.Checked = false;
                    ListView list = d.Find<ListView>("familyTypesListView");
                    list.SelectedItems.Clear();
                    // First throws if no item has exactly this text.
                    list.Items.Cast<ListViewItem>().First(i => i.Text == text).Selected = true;
                    d.Find<Button>("buttonOK").PerformClick();
                    return;
                }
                if (d.Name == "FormGetValue")
                {
                    d.Find<TextBox>("tbValue").Text = text;
                    d.Find<Button>("buttonOK").PerformClick();
                    return;
                }
                // Any other dialog is taken to be a list with a grid named dataGrid; the first row
                // that has a string cell equal to the answer is selected, and a missing grid or
                // row makes Find or First throw.
                DataGridView grid = d.Find<DataGridView>("dataGrid");
                grid.ClearSelection();
                grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells.Cast<DataGridViewCell>().Any(c => text.Equals(c.Value as string))).Selected = true;
                d.Find<Button>("buttonOK").PerformClick();
            };
        }

        /// <summary>Answers the column chooser by adding the parameter as a column; other dialogs go to the answers.</summary>
        private static Action<Form> ChooseColumnThen(string parameter, Action<Form> answers)
        {
            return d =>
            {
                // Every dialog except the column chooser goes to the wrapped answers, and the
                // chooser uses none of them, so it can appear without shifting the queue.
                if (d.Name != "SelectElementsForm")
                {
                    answers(d);
                    return;
                }
                DataGridView available = d.Find<DataGridView>("dgAvailable");
                available.ClearSelection();
                // The parameter is matched against the Name cell of the available list, moved
                // across with Add and confirmed with OK.
                available.Rows.Cast<DataGridViewRow>().First(r => parameter.Equals(r.Cells["Name"].Value)).Selected = true;
                d.Find<Button>("btAdd").PerformClick();
                d.Find<Button>("btOK").PerformClick();
            };
        }

        private static string Text(Document document, int id, string parameter)
        {
            // Reads by parameter name; if the element has no such parameter, LookupParameter
            // returns null and the AsString call throws.
            return document.GetElement(new ElementId(id)).LookupParameter(parameter).AsString();
        }

        [Fact]
        public void FramingGetsMiddleMarkSharedCoordinatesAndElevation()
        {
            // Set inside the form action and checked after Modify returns, because the menu can
            // only be read while the browser is open.
            bool connections = false;
            // The three answers pick, in order, the parameter that each of the three commands
            // writes: Location Mark, Coordinates and Top Elevation.
            Result result = Modify(Answers("Location Mark", "Coordinates", "Top Elevation"), new[] { 2303 },
                form =>
                {
                    Click(form, "menuItemSetFramingLocationMarkLocation", null, 2303);
                    Click(form, "menuItemSharedByMiddlePoint", null, 2303);
                    Click(form, "menuItemCalculateElevationsSharedBottom", null, 2303);
                    // Beam connections are offered for structural framing (category -2001320).
                    ContextMenuStrip menu = Ui.OpenContextMenu(form.elementBrowser.bidBrowser.dataGridView);
                    connections = Find(menu.Items, "menuItemDefineConnections").Available;
                    menu.Close();
                    form.buttonOK.PerformClick();
                });

            Assert.Equal(Result.Succeeded, result);
            Document saved = Host.Saved();
            // Beam 2303 runs from grid 1 to x = 25 ft at y = 25 ft, 3 m up; the project lies 100 ft E, 200 ft N, 10 ft up in shared coordinates.
            Assert.Equal("1", Text(saved, 2303, "Location Mark"));
            // Worked: y is 200 + 25 = 225 ft = 68580 mm, z is 10 ft + 3000 mm = 3048 + 3000 = 6048
            // mm, and x 37338 mm is 122.5 ft, so the middle point lies 22.5 ft east of the project
            // origin.
            Assert.Equal("37338.000; 68580.000; 6048.000", Text(saved, 2303, "Coordinates"));
            // The same height in feet: 6048 / 304.8 = 19.84252.
            Assert.Equal(19.84252, saved.Value(2303, "Top Elevation"), 4);
            Assert.True(connections);
        }

        [Fact]
        public void DoorsGetAValueCopyItAndAreReplaced()
        {
            // Three answers for three commands: D-X as the new Mark, Host Mark as the parameter
            // that Copy Value writes into, and 1800 x 2100 as the replacement door type, which is
            // type 1906 in the model.
            Result result = Modify(Answers("D-X", "Host Mark", "1800 x 2100"), new[] { 2321, 2322 },
                form =>
                {
                    // The Mark cells of both rows are selected, so one command sets both doors.
                    Click(form, "menuItemChangeValue", "Mark", 2321, 2322);
                    Click(form, "menuItemCopyValue", "Mark", 2321, 2322);
                    // The replacement runs after the copy, and the assertions read Mark and Host
                    // Mark afterwards, so both values survive the type change.
                    Click(form, "menuItemReplaceDoor", null, 2321, 2322);
                    form.buttonOK.PerformClick();
                });

            Assert.Equal(Result.Succeeded, result);
            Document saved = Host.Saved();
            foreach (int id in new[] { 2321, 2322 })
            {
                Assert.Equal("D-X", Text(saved, id, "Mark"));
                Assert.Equal("D-X", Text(saved, id, "Host Mark"));
                Assert.Equal(1906, saved.GetElement(new ElementId(id)).GetTypeId().IntegerValue);
            }
        }

        [Fact]
        public void DeskGetsAMaterialAndIsReplacedByATypeOfItsCategoryKeepingItsMark()
        {
            // The chooser first adds Finish Material as a column; the answers then pick Brick in
            // the material picker, enter F-9 as the Mark and choose the 1200 x 600 type.
            Result result = Modify(ChooseColumnThen("Finish Material", Answers("Brick", "F-9", "1200 x 600")), new[] { 54 },
                form =>
                {
                    // GenericButton opens the column chooser that ChooseColumnThen answers.
                    form.elementBrowser.bidBrowser.GenericButton.PerformClick();
                    Click(form, "menuItemChangeValue", "Finish Material", 54);
                    Click(form, "menuItemChangeValue", "Mark", 54);
                    // Replace Type is clicked on the Mark cell, and the Mark still reads F-9
                    // afterwards, so the replacement keeps the mark.
                    Click(form, "menuItemReplaceType", "Mark", 54);
                    form.buttonOK.PerformClick();
                });

            Assert.Equal(Result.Succeeded, result);
            Document saved = Host.Saved();
            Assert.Equal(1910, saved.GetElement(new ElementId(54)).GetTypeId().IntegerValue);
            Assert.Equal("F-9", Text(saved, 54, "Mark"));
            // The material column opens the material picker: Brick is material 11.
            Assert.Equal(11, saved.GetElement(new ElementId(54)).LookupParameter("Finish Material").AsElementId().IntegerValue);
        }

        [Fact]
        public void RoomShowsItsWallsUpToTheCeiling()
        {
            List<string> walls = new List<string>();
            Result result = Modify(d =>
                {
                    DataGridView grid = d.Find<DataGridView>("dataGrid");
                    // For each wall row the handler reads the wall id, the height and the net
                    // area, the last two formatted to two decimals, and then closes the dialog
                    // without answering it.
                    walls.AddRange(grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["WallId"].Value + ":" + ((double)r.Cells["CalculatingHeigth"].Value).ToString("F2")
                        + ":" + ((double)r.Cells["AreaNettoS"].Value).ToString("F2")));
                    d.Close();
                }, new[] { 1000 },
                form =>
                {
                    // Both room-data items carry the name menuItemShowRoomDataLessWall; the second is "by ceiling height".
                    DataGridView grid = form.elementBrowser.bidBrowser.dataGridView;
                    grid.ClearSelection();
                    grid.Rows.Cast<DataGridViewRow>().First(r => ((ElementInfoCS)r.Cells["AGAElementHid"].Value).Element.Id.IntegerValue == 1000).Selected = true;
                    ContextMenuStrip menu = Ui.OpenContextMenu(grid);
                    ToolStripMenuItem data = (ToolStripMenuItem)Find(menu.Items, "menuItemShowRoomsData");
                    Assert.True(data.Available);
                    menu.Close();
                    // Find returns the first item with a given name, so the second item is taken
                    // by its index in the submenu.
                    data.DropDownItems[1].PerformClick();
                    form.buttonOK.PerformClick();
                });

            // The 8.20 height is the 2.5 m ceiling in feet: 2500 / 304.8 = 8.20, the same for
            // every wall.
            Assert.Equal(Result.Succeeded, result);
            // Ceiling 2401 hangs 2.5 m over room 1000; the net areas are less the same doors and windows as by wall height.
            Assert.Equal(new[] { "30:8.20:114.21", "34:8.20:161.46", "32:8.20:94.83", "33:8.20:142.08" }, walls);
        }

        [Fact]
        public void WindowAndCurtainWallAreReplacedFromTheMenu()
        {
            Result window = Modify(Answers("900 x 1200"), new[] { 52 },
                form =>
                {
                    Click(form, "menuItemReplaceWindow", null, 52);
                    form.buttonOK.PerformClick();
                });
            // Read before the second Modify, which saves the model again and would otherwise
            // replace what this variable holds.
            Document saved = Host.Saved();
            Result curtain = Modify(Answers("900 x 1200"), new[] { 1951 },
                form =>
                {
                    Click(form, "menuItemReplaceCurtainWallWithWindow", null, 1951);
                    form.buttonOK.PerformClick();
                });

            Assert.Equal(Result.Succeeded, window);
            // The 900 x 1200 type chosen in the dialog is type 1901 on window 52.
            Assert.Equal(1901, saved.GetElement(new ElementId(52)).GetTypeId().IntegerValue);
            Assert.Equal(Result.Succeeded, curtain);
            saved = Host.Saved();
            // Curtain wall 1951 stands in wall 1950; a window of the chosen type takes its place there.
            Assert.Null(saved.GetElement(new ElementId(1951)));
            Assert.Contains(saved.elements.Values.OfType<FamilyInstance>(), i => i.Host != null && i.Host.Id.IntegerValue == 1950 && i.Symbol.Family.Name == "Casement Window");
        }

        [Fact]
        public void GridsAndDoorMarksAreSortedFromTheMenu()
        {
            // Settings files left by earlier runs in the application data folder are deleted, so
            // Sort Mark starts from its defaults.
            foreach (string file in Directory.GetFiles(Host.AppData, "*SMConfig*", SearchOption.AllDirectories))
                File.Delete(file);
            Action<Form> sortGrids = d =>
            {
                    // Item V is chosen and numbering starts at 1; the test then expects the three
                    // grids to be named 1 to 3.
                    d.Find<ComboBox>("comboBoxSettings").SelectedItem = "V";
                d.Find<TextBox>("textBoxStartMark").Text = "1";
                d.Find<Button>("buttonOK").PerformClick();
            };
            Result grids = Modify(sortGrids, new[] { 1701, 1702, 1703 },
                form =>
                {
                    Click(form, "menuItemSortMark", null, 1701, 1702, 1703);
                    form.buttonOK.PerformClick();
                });
            Document saved = Host.Saved();
            // The settings dialog is accepted unchanged, so its defaults apply; its button here is
            // named ButtonOK, not buttonOK.
            Result marks = Modify(d => d.Find<Button>("ButtonOK").PerformClick(), new[] { 2321, 2322 },
                form =>
                {
                    Click(form, "menuItemSortMark", "Mark", 2321, 2322);
                    form.buttonOK.PerformClick();
                });

            Assert.Equal(Result.Succeeded, grids);
            // Sort Mark on grid rows sorts the grids: the vertical ones from left to right.
            Assert.Equal(new[] { "1", "2", "3" }, new[] { 1702, 1703, 1701 }.Select(id => saved.GetElement(new ElementId(id)).Name));
            Assert.Equal(Result.Succeeded, marks);
            saved = Host.Saved();
            // Sort Mark's default settings (no sort key) number the two doors of the Mark column from 1, in no set order.
            Assert.Equal(new[] { "1", "2" }, new[] { Text(saved, 2321, "Mark"), Text(saved, 2322, "Mark") }.OrderBy(m => m));
        }

        [Fact]
        public void SortMarkNumbersTheRightClickedDoorToo()
        {
            foreach (string file in Directory.GetFiles(Host.AppData, "*SMConfig*", SearchOption.AllDirectories))
                File.Delete(file);
            Result result = Modify(d => d.Find<Button>("ButtonOK").PerformClick(), new[] { 2321 },
                form =>
                {
                    DataGridView grid = form.elementBrowser.bidBrowser.dataGridView;
                    DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().First(r => ((ElementInfoCS)r.Cells["AGAElementHid"].Value).Element.Id.IntegerValue == 2321);
                    // RightClick on the Mark cell returns the menu it opens, so the command runs
                    // from the right-clicked cell without a selection made by Click.
                    Find(Ui.RightClick(row.Cells["Mark"]).Items, "menuItemSortMark").PerformClick();
                    form.buttonOK.PerformClick();
                });

            Assert.Equal(Result.Succeeded, result);
            // One row numbers the whole category, the right-clicked door (D2321 before) among them.
            int number;
            // Only a numeric Mark is required, since the numbering order across the category is
            // not fixed.
            Assert.True(int.TryParse(Text(Host.Saved(), 2321, "Mark"), out number));
        }

        [Fact]
        public void WallIsExplodedFromTheMenu()
        {
            // Any dialog throws, so the wall must be exploded without any questions.
            Result result = Modify(d => { throw new InvalidOperationException("Unexpected dialog " + d.Name); }, new[] { 1320 },
                form =>
                {
                    Click(form, "menuItemExplodeWall", null, 1320);
                    form.buttonOK.PerformClick();
                });

            Assert.Equal(Result.Succeeded, result);
            Document saved = Host.Saved();
            // Wall 1320 has three layers: brick, mineral wool and concrete.
            Assert.Null(saved.GetElement(new ElementId(1320)));
            // Only one wall is exploded here, so its three layers give three layer walls, compared
            // with six when both corner walls are exploded.
            Assert.Equal(3, saved.elements.Values.OfType<Wall>().Count(w => w.WallType.Name.EndsWith(" mm")));
        }

        [Fact]
        public void DoorTypeGetsAValueInAChosenColumn()
        {
            // The type parameter Width is made a column with the column chooser.
            Result result = Modify(ChooseColumnThen("Width", Answers("1000")), new[] { 2321 },
                form =>
                {
                    form.elementBrowser.bidBrowser.GenericButton.PerformClick();
                    // Width is a type parameter, so the value is written to the door's type rather
                    // than to the instance.
                    Click(form, "menuItemChangeTypeParameterValue", "Width", 2321);
                    form.buttonOK.PerformClick();
                });

            Assert.Equal(Result.Succeeded, result);
            // The 1000 entered in the dialog is stored in feet, 1000 / 304.8, on element 41.
            Assert.Equal(1000 / 304.8, Host.Saved().GetElement(new ElementId(41)).get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM).AsDouble(), 6);
        }
    }
}
