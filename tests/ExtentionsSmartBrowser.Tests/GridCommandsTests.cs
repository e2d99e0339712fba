/*
 * Drives the Modify browser's context-menu commands on elements of the test project and checks the
 * saved result. Modify runs one ModifyElements command and routes each opened form by kind:
 * browser forms go to the next browser handler, message boxes are closed, and all other forms go
 * to the dialog handler. Click selects grid rows by element id and clicks a menu item, searched at
 * any depth through Find. Answers builds a dialog handler that picks list rows in a fixed order.
 * Each test ends by reading parameters, types or wall joins from Host.Saved.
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
    /// The Modify browser's grid commands, reached as a user does: the ModifyElements button with a
    /// selection, rows selected in the grid and an item of the grid's context menu.
    /// </summary>
    public class GridCommandsTests
    {
        /// <summary>
        /// Presses ModifyElements with the selection. Each browser form that opens goes to the next
        /// of the browser handlers (a refresh opens a new one); other forms go to the dialog handler.
        /// </summary>
        internal static Result Modify(Action<Form> dialogs, int[] selection, params Action<MODIFY2_TEST>[] browsers)
        {
            // sp_ and grouping_ XML files under Host.AppData are deleted first, so no file of
            // those names left by an earlier run is read by this one.
            foreach (string file in Directory.GetFiles(Host.AppData, "*.xml", SearchOption.AllDirectories)
                .Where(f => Path.GetFileName(f).StartsWith("sp_") || Path.GetFileName(f).StartsWith("grouping_")))
            {
                File.Delete(file);
            }
            Result result = Result.Failed;
            // next is shared by every form this command opens; a browser form beyond the last
            // handler makes the index go out of range and throws.
            int next = 0;
            Ui.Answer(f =>
            {
                MODIFY2_TEST form = f as MODIFY2_TEST;
                if (form != null)
                    browsers[next++](form);
                else if (f.GetType().Name.Contains("MessageBox"))
                    f.Close();
                else
                    dialogs(f);
            }, () => result = Host.Press("ModifyElements", selection));
            return result;
        }

        /// <summary>Selects the rows of the active document's elements (all rows without ids) and clicks the menu item (found at any depth).</summary>
        private static void Click(MODIFY2_TEST form, string item, params int[] ids)
        {
            DataGridView grid = form.elementBrowser.bidBrowser.dataGridView;
            grid.ClearSelection();
            Document active = form.elementBrowser.commandData.Application.ActiveUIDocument.Document;
            foreach (DataGridViewRow row in grid.Rows)
            {
                // Each row carries its ElementInfoCS in the AGAElementHid cell, which gives the
                // element and its document.
                Element element = ((ElementInfoCS)row.Cells["AGAElementHid"].Value).Element;
                // With no ids every row is selected, including rows from other documents; with
                // ids, a row is selected only when its element is in the active document and its
                // id is listed. An id such as -1 therefore selects nothing.
                if (ids.Length == 0 || (element.Document == active && ids.Contains(element.Id.IntegerValue)))
                    row.Selected = true;
            }
            ContextMenuStrip menu = Ui.OpenContextMenu(grid);
            // A missing item throws with its name rather than doing nothing quietly; the menu is
            // closed before the found item is clicked.
            ToolStripItem found = Find(menu.Items, item) ?? throw new InvalidOperationException("No menu item " + item);
            menu.Close();
            found.PerformClick();
        }

        /// <summary>
        /// Searches depth-first, checking each item and then the drop-down of any menu item; it
        /// returns the first item with the name, or null if there is none.
        /// </summary>
        internal static ToolStripItem Find(ToolStripItemCollection items, string name)
        {
            foreach (ToolStripItem i in items)
            {
                if (i.Name == name) return i;
                ToolStripMenuItem parent = i as ToolStripMenuItem;
                ToolStripItem child = parent == null ? null : Find(parent.DropDownItems, name);
                if (child != null) return child;
            }
            return null;
        }

        /// <summary>Picks the row of the list dialog whose cells hold the text, then OK.</summary>
        private static void Pick(Form dialog, string text)
        {
            DataGridView grid = dialog.Find<DataGridView>("dataGrid");
            grid.ClearSelection();
            // The first row with a string cell equal to the text is selected. Cells that hold
            // non-strings become null through the as cast and never match, and First throws when
            // no row matches.
            grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells.Cast<DataGridViewCell>().Any(c => text.Equals(c.Value as string))).Selected = true;
            dialog.Find<Button>("buttonOK").PerformClick();
        }

        private static string Text(Document document, int id, string parameter)
        {
            return document.GetElement(new ElementId(id)).LookupParameter(parameter).AsString();
        }

        /// <summary>Answers the list dialogs with the picks in order; a connections dialog is answered with good cooperation, the swing settings with OK.</summary>
        private static Action<Form> Answers(params string[] picks)
        {
            // The picks are taken in the order the list dialogs appear; the connections and swing
            // dialogs do not use up a pick.
            Queue<string> queue = new Queue<string>(picks);
            return d =>
            {
                if (d.Name == "DefineConnectionsForm")
                {
                    d.Find<CheckBox>("checkBoxGoodCooperation").Checked = true;
                    d.Find<Button>("buttonOK").PerformClick();
                }
                else if (d.Name == "FormSDConfig")
                {
                    d.Find<Button>("buttonOK").PerformClick();
                }
                else
                {
                    // A list dialog that arrives after all picks are used throws, and the message
                    // lists the names and texts of its controls so the failing dialog can be
                    // identified.
                    if (queue.Count == 0) throw new InvalidOperationException("Unexpected dialog " + d.Name + ": " + d.Text + " " + string.Join(",", d.Controls.Cast<Control>().Select(c => c.Name + "=" + c.Text)));
                    Pick(d, queue.Dequeue());
                }
            };
        }

        [Fact]
        public void FramingGetsGridMarksCoordinatesElevationsAndConnections()
        {
            // The four picks answer the parameter lists of the first four commands in that order;
            // the connections dialog is answered by Answers itself.
            Result result = Modify(Answers("Start Location Mark", "End Location Mark", "Coordinates", "Top Elevation"), new[] { 2302, 2303 },
                form =>
                {
                    // The first browser handler runs all five commands; the refresh they cause
                    // opens a second browser, and that one only clicks OK.
                    Click(form, "menuItemSetFramingLocationMarkStart");
                    Click(form, "menuItemSetFramingLocationMarkEnd");
                    Click(form, "menuItemProjectByStartPoint");
                    Click(form, "menuItemCalculateElevationsProjectTop");
                    Click(form, "menuItemDefineConnections");
                },
                form => form.buttonOK.PerformClick());

            Assert.Equal(Result.Succeeded, result);
            Document saved = Host.Saved();
            // Beam 2302 runs from grid 5 to grid 1 over column 2306 and carries beam 2303, whose end is free.
            Assert.Equal("5", Text(saved, 2302, "Start Location Mark"));
            Assert.Equal("1", Text(saved, 2302, "End Location Mark"));
            Assert.Equal(" ", Text(saved, 2303, "End Location Mark"));
            // The text holds three coordinates in the form "x; y; z" with three decimals each.
            Assert.Equal("3048.000; 7620.000; 3000.000", Text(saved, 2302, "Coordinates"));
            // 9.84252 is 3 m in feet (3000 / 304.8), compared to 4 decimal places.
            Assert.Equal(9.84252, saved.Value(2303, "Top Elevation"), 4);
            Func<int, string, int> connection = (id, p) => saved.GetElement(new ElementId(id)).LookupParameter(p).AsInteger();
            // The four values are read in this order: 2302 start, 2302 end, 2303 start, 2303 end.
            Assert.Equal(new[] { 1, 1, 1, 2 }, new[] { connection(2302, "Moment Connection Start"), connection(2302, "Moment Connection End"),
                connection(2303, "Moment Connection Start"), connection(2303, "Moment Connection End") });
        }

        [Fact]
        public void HostedDoorsGetHostMarkOrientationAndArea()
        {
            Result result = Modify(Answers("Host Mark", "Orientation", "Opening Area"), new[] { 2321, 2322 },
                form =>
                {
                    Click(form, "menuItemCopyHostElementMark");
                    Click(form, "menuItemCalculateOrientation");
                    Click(form, "menuItemCalculateAreas");
                    form.buttonOK.PerformClick();
                });

            Assert.Equal(Result.Succeeded, result);
            Document saved = Host.Saved();
            // Both doors stand in wall W2320, drawn along +X (its exterior faces south); a door is 0.9 m x 2.1 m.
            foreach (int id in new[] { 2321, 2322 })
            {
                Assert.Equal("W2320", Text(saved, id, "Host Mark"));
                Assert.Equal("S", Text(saved, id, "Orientation"));
                // The expected area is 0.9 m x 2.1 m = 1.89 m², converted to square feet by
                // dividing by 0.3048², which gives about 20.344.
                Assert.Equal(0.9 * 2.1 / (0.3048 * 0.3048), saved.Value(id, "Opening Area"), 3);
            }
        }

        [Fact]
        public void RoomShowsItsWallsAndSpacesJoinAZone()
        {
            List<string> walls = new List<string>();
            Result rooms = Modify(d =>
                {
                    DataGridView grid = d.Find<DataGridView>("dataGrid");
                    // Each wall row is written as WallId:Length:AreaNettoS with two decimals;
                    // lengths are in feet, so 5 m gives 16.40 and 6 m gives 19.69.
                    walls.AddRange(grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["WallId"].Value + ":" + ((double)r.Cells["Length"].Value).ToString("F2")
                        + ":" + ((double)r.Cells["AreaNettoS"].Value).ToString("F2")));
                    // The wall dialog is only read and then closed, which leaves the browser
                    // handler free to click OK.
                    d.Close();
                }, new[] { 1000 },
                form =>
                {
                    Click(form, "menuItemShowRoomDataLessWall", 1000);
                    form.buttonOK.PerformClick();
                });
            // A second command run selects space 1001 and picks Zone 1 from the zone list.
            Result spaces = Modify(Answers("Zone 1"), new[] { 1001 },
                form =>
                {
                    Click(form, "menuItemSetZone", 1001);
                    form.buttonOK.PerformClick();
                });

            Assert.Equal(Result.Succeeded, rooms);
            // Room 1000 (5 m x 6 m, 3 m high) has walls 30, 34, 32 and 33; net areas less door 50, door 1602 and window 52, window 1920.
            Assert.Equal(new[] { "30:16.40:141.11", "34:19.69:193.75", "32:16.40:121.74", "33:19.69:174.38" }, walls);
            Assert.Equal(Result.Succeeded, spaces);
            Autodesk.Revit.DB.Mechanical.Space space = (Autodesk.Revit.DB.Mechanical.Space)Host.Saved().GetElement(new ElementId(1001));
            // After the zone is set, space 1001 belongs to zone element 2330.
            Assert.Equal(2330, space.Zone.Id.IntegerValue);
        }

        [Fact]
        public void DoorChangesFamilyTypeAndWritesItsSwing()
        {
            // The picks are the new family type and then the parameter that receives the swing.
            Result result = Modify(Answers("900 x 2100 Left", "Swing"), new[] { 2321 },
                form =>
                {
                    Click(form, "menuItemChangeType", 2321);
                    Click(form, "menuItemSetSwingDirection", 2321);
                    form.buttonOK.PerformClick();
                });

            Assert.Equal(Result.Succeeded, result);
            Document saved = Host.Saved();
            FamilyInstance door = (FamilyInstance)saved.GetElement(new ElementId(2321));
            // The door now uses type 1741; before the change it used type 41, as the no-selection
            // test shows.
            Assert.Equal(1741, door.Symbol.Id.IntegerValue);
            // The swing comes from SwingDirection.Write for the new type's IFC operation (the labels are the localization keys).
            Assert.Equal("SwingDirection_MarkRight", Text(saved, 2321, "Swing"));
        }

        [Fact]
        public void WallJoinsAreDisallowedAndAllowedAtBothEnds()
        {
            Result result = Modify(Answers(), new[] { 30, 2320 },
                form =>
                {
                    // Both walls lose their joins at both ends, and wall 30 alone then gets them
                    // back.
                    Click(form, "menuItemDisallowWallJoinsAtEnd", 30, 2320);
                    Click(form, "menuItemAllowWallJoinsAtEnd", 30);
                    form.buttonOK.PerformClick();
                });

            Assert.Equal(Result.Succeeded, result);
            Document saved = Host.Saved();
            Func<int, int, bool> allowed = (id, end) => WallUtils.IsWallJoinAllowedAtEnd((Wall)saved.GetElement(new ElementId(id)), end);
            // The values are read at ends 0 and 1 for wall 30 and then for wall 2320.
            Assert.Equal(new[] { true, true, false, false }, new[] { allowed(30, 0), allowed(30, 1), allowed(2320, 0), allowed(2320, 1) });
        }

        [Fact]
        public void WallJoinsAreAllowedOnlyAtIntersections()
        {
            ToolStripItem disallow = null;
            Result result = Modify(Answers(), new[] { 2320 },
                form =>
                {
                    Click(form, "menuItemDisallowWallJoinsAtEnd", 2320);
                    // After joins are disallowed, the command that allows joins only at
                    // intersections leaves both ends of the wall allowed.
                    Click(form, "menuItemAllowWallJoinsAtEndOnlyIntersections", 2320);
                    // A fresh context menu is opened after the commands so that the test can look
                    // for the Disallow item.
                    ContextMenuStrip menu = Ui.OpenContextMenu(form.elementBrowser.bidBrowser.dataGridView);
                    disallow = Find(menu.Items, "menuItemDisallowWallJoinsAtEndOnlyIntersections");
                    menu.Close();
                    form.buttonOK.PerformClick();
                });

            Assert.Equal(Result.Succeeded, result);
            Wall wall = (Wall)Host.Saved().GetElement(new ElementId(2320));
            Assert.True(WallUtils.IsWallJoinAllowedAtEnd(wall, 0) && WallUtils.IsWallJoinAllowedAtEnd(wall, 1));
            // Nothing says what the Disallow item would do: it is not offered.
            Assert.Null(disallow);
        }

        [Fact]
        public void ChangeTypeWithNoRowSelectedChangesNothing()
        {
            // No row is selected (no row has id -1): no type list is shown and the door keeps its type.
            Result result = Modify(Answers(), new[] { 2321 },
                form =>
                {
                    Click(form, "menuItemChangeType", -1);
                    form.buttonOK.PerformClick();
                });

            Assert.Equal(Result.Succeeded, result);
            // Type 41 is the door's type before the command, so the door's type is unchanged.
            Assert.Equal(41, ((FamilyInstance)Host.Saved().GetElement(new ElementId(2321))).Symbol.Id.IntegerValue);
        }
    }
}
