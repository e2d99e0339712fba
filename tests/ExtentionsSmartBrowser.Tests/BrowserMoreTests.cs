/*
 * Drives the ModifyElements browser, modal and modeless, through the test host and checks that
 * edits in its grid reach the saved model. The edits covered are change, copy, paste, calculated
 * values, distinct-value filtering and sorting, selection sync with Revit, section views, grouping
 * and saved configurations. Modify deletes saved configuration and grouping files, presses the
 * command with the given selection and hands the browser form to one handler and other forms to
 * another. Rows are matched to elements through the ElementInfoCS held in the hidden AGAElementHid
 * cell. Modeless tests open the form through OpenModeless and call Application.DoEvents after
 * steps the form handles later.
 */
using System;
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
    public class BrowserMoreTests
    {
        /// <summary>Presses ModifyElements; the browser goes to the handler, other forms to answer.</summary>
        private static Result Modify(Action<MODIFY2_TEST> browser, Action<Form> answer, params int[] selection)
        {
            // Files starting with sp_ or grouping_ are removed so that every run starts without
            // saved configurations or groupings.
            foreach (string file in Directory.GetFiles(Host.AppData, "*.xml", SearchOption.AllDirectories)
                .Where(f => Path.GetFileName(f).StartsWith("sp_") || Path.GetFileName(f).StartsWith("grouping_")))
            {
                File.Delete(file);
            }
            // Stays Failed if the press never runs.
            Result result = Result.Failed;
            Ui.Answer(f =>
            {
                if (f is MODIFY2_TEST)
                {
                    browser((MODIFY2_TEST)f);
                }
                else if (answer != null && !f.GetType().FullName.StartsWith("Ac."))
                {
                    answer(f);
                }
            }, () => result = Host.Press("ModifyElements", selection));
            return result;
        }

        private static DataGridViewRow Row(DataGridView grid, int id)
        {
            // Throws when no row holds that element.
            return grid.Rows.Cast<DataGridViewRow>().First(r => Id(r) == id);
        }

        private static int Id(DataGridViewRow row)
        {
            // The hidden column's cell holds the row's ElementInfoCS, whose element id identifies
            // the row.
            return ((ElementInfoCS)row.Cells["AGAElementHid"].Value).Element.Id.IntegerValue;
        }

        private static void Click(DataGridView grid, string item)
        {
            Ui.OpenContextMenu(grid).Items[item].PerformClick();
        }

        private static void Select(DataGridView grid, params DataGridViewCell[] cells)
        {
            // Clearing first means only the given cells are selected when the menu item runs.
            grid.ClearSelection();
            foreach (DataGridViewCell cell in cells)
            {
                cell.Selected = true;
            }
        }

        [Fact]
        public void ChangeCopyPasteDistinctAndSortEditTheGrid()
        {
            string[] distinct = null, sorted = null;
            Result result = Modify(form =>
            {
                DataGridView grid = form.elementBrowser.bidBrowser.dataGridView;
                // Walls 31 and 32 get M1 together through one value change.
                Select(grid, Row(grid, 31).Cells["Mark"], Row(grid, 32).Cells["Mark"]);
                Click(grid, "menuItemChangeValue");
                // Copying 31's Mark and pasting it on 33 gives 33 M1 too.
                Select(grid, Row(grid, 31).Cells["Mark"]);
                Click(grid, "miCopy");
                Select(grid, Row(grid, 33).Cells["Mark"]);
                Click(grid, "miPaste");

                Select(grid, Row(grid, 30).Cells["Mark"]);
                // The distinct values are taken from the Mark column via row 30's cell; the answer
                // handler picks M1.
                Click(grid, "menuItemDistinctValues");
                // The grid is fetched again after the click rather than reused.
                grid = form.elementBrowser.bidBrowser.dataGridView;
                distinct = grid.Rows.Cast<DataGridViewRow>().Where(r => r.Visible).Select(r => r.Cells["Mark"].Value.ToString()).ToArray();
                // Removing the filter shows every row again before the sort.
                Click(grid, "menuItemRemoveFilter");

                Select(grid, Row(grid, 30).Cells["Mark"]);
                Click(grid, "menuItemSort");
                // Fetched again after sorting, as after the distinct-value filter.
                grid = form.elementBrowser.bidBrowser.dataGridView;
                sorted = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Mark"].Value.ToString()).ToArray();
                form.buttonOK.PerformClick();
            }, f =>
            {
                if (f is FormGetValue)
                {
                    f.Find<TextBox>("tbValue").Text = "M1";
                    f.Find<Button>("buttonOK").PerformClick();
                }
                else if (f is DistinctValuesForm)
                {
                    DataGridView values = f.Find<DataGridView>("dataGridView");
                    // Selects the M1 entry among the distinct values, so only rows with that mark
                    // stay shown.
                    Select(values, values.Rows.Cast<DataGridViewRow>().First(r => "M1".Equals(r.Cells[0].Value)).Cells[0]);
                    f.Find<Button>("btOK").PerformClick();
                }
                else if (f is PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms.FormConfgirueFilter)
                {
                    ListView fields = f.Find<ListView>("listViewFields");
                    // When the configure-filter form appears, the Mark field is ticked.
                    fields.Items.Cast<ListViewItem>().First(i => i.Text.EndsWith("Mark")).Checked = true;
                    f.Find<Button>("btOK").PerformClick();
                }
            }, 30);

            Assert.Equal(Result.Succeeded, result);
            // After the edits, rows 31, 32 and 33 are the only rows with M1.
            Assert.Equal(new[] { "M1", "M1", "M1" }, distinct);
            // The marks must already be in ordinal order.
            Assert.Equal(sorted.OrderBy(x => x, StringComparer.Ordinal), sorted);
            Document saved = Host.Saved();
            // Walls 30 and 34 keep their own marks; the rest show the changes made above.
            Assert.Equal(new[] { "W30", "M1", "M1", "M1", "W34" }, new[] { 30, 31, 32, 33, 34 }.Select(id => saved.GetElement(new ElementId(id)).get_Parameter("Mark").AsString()));
        }

        [Fact]
        public void GridRowsAreSelectedInTheModelAndTheModelSelectionShownInTheGrid()
        {
            int[] selected = null, shown = null;
            Modify(form =>
            {
                ElementBrowserModify2 browser = form.elementBrowser;
                DataGridView grid = browser.bidBrowser.dataGridView;
                // Filtering by 31's Mark leaves only wall 31 shown, so Select in Revit selects
                // that wall alone.
                Select(grid, Row(grid, 31).Cells["Mark"]);
                Click(grid, "menuItemFilterBySelectedData");
                Click(grid, "miSelectInRevit");
                Autodesk.Revit.UI.Selection.Selection selection = browser.commandData.Application.ActiveUIDocument.Selection;
                selected = selection.GetElementIds().Select(id => id.IntegerValue).ToArray();
                Click(grid, "menuItemRemoveFilter");
                // The Revit selection is set directly, and Show Revit Selection must then show
                // just those rows.
                selection.SetElementIds(new[] { new ElementId(32), new ElementId(34) });
                Click(grid, "miShowRevitSelection");
                shown = grid.Rows.Cast<DataGridViewRow>().Where(r => r.Visible).Select(Id).OrderBy(x => x).ToArray();
                form.buttonCancel.PerformClick();
            }, null, 30);

            Assert.Equal(new[] { 31 }, selected);
            Assert.Equal(new[] { 32, 34 }, shown);
        }

        [Fact]
        public void CalculatedValueIsWrittenToTheSelectedElements()
        {
            string[] parameters = null;
            Result result = Modify(form =>
            {
                DataGridView grid = form.elementBrowser.bidBrowser.dataGridView;
                Select(grid, Row(grid, 31).Cells["Mark"], Row(grid, 32).Cells["Mark"]);
                // The calculation applies to walls 31 and 32; the answer handler enters the
                // formula.
                Click(grid, "miCalculateValue");
                form.buttonOK.PerformClick();
            }, f =>
            {
                if (f is PelreLia.Revit.BID.ExtentionsSmartBrowser.CalculateValue.CalculateValue)
                {
                    ListBox list = f.Find<ListBox>("listBoxParameters");
                    parameters = list.Items.Cast<string>().ToArray();
                    // "[Mark]-c" appends -c to each mark: W31 becomes W31-c.
                    f.Find<TextBox>("textBoxFormula").Text = "[Mark]-c";
                    f.Find<Button>("btOK").PerformClick();
                }
            }, 30);

            Assert.Equal(Result.Succeeded, result);
            Assert.Contains("Mark", parameters);
            Document saved = Host.Saved();
            // Wall 30 was not selected, so its mark is unchanged.
            Assert.Equal(new[] { "W30", "W31-c", "W32-c" }, new[] { 30, 31, 32 }.Select(id => saved.GetElement(new ElementId(id)).get_Parameter("Mark").AsString()));
        }

        /// <summary>
        /// Right-clicks the wall's Mark cell and clicks the menu item, after copying the Mark cell of
        /// the wall copied (when given) the same way; returns the wall's saved Mark.
        /// </summary>
        private static string RightClickMark(int id, string item, Action<Form> answer, int copied = 0)
        {
            Result result = Modify(form =>
            {
                DataGridView grid = form.elementBrowser.bidBrowser.dataGridView;
                // With copied left at 0, nothing is copied first.
                if (copied != 0)
                {
                    Ui.RightClick(Row(grid, copied).Cells["Mark"]).Items["miCopy"].PerformClick();
                }
                Ui.RightClick(Row(grid, id).Cells["Mark"]).Items[item].PerformClick();
                // OK takes the focus from the grid, as a click on it does.
                form.buttonOK.Focus();
                form.buttonOK.PerformClick();
            }, answer, 30);
            Assert.Equal(Result.Succeeded, result);
            // The wall's mark is read from the model as saved after OK.
            return Host.Saved().GetElement(new ElementId(id)).get_Parameter("Mark").AsString();
        }

        [Fact]
        public void ChangedValueOfTheRightClickedCellIsSaved()
        {
            // The value entered in the form is what gets saved for wall 32.
            Assert.Equal("M32", RightClickMark(32, "menuItemChangeValue", f =>
            {
                f.Find<TextBox>("tbValue").Text = "M32";
                f.Find<Button>("buttonOK").PerformClick();
            }));
        }

        [Fact]
        public void CopiedCellIsPastedOnTheRightClickedCell()
        {
            // Wall 31's mark W31 is copied and pasted on wall 34.
            Assert.Equal("W31", RightClickMark(34, "miPaste", null, 31));
        }

        [Fact]
        public void BlueprintSectionViewsAreCreatedForTheSelectedElement()
        {
            Result result = Modify(form =>
            {
                DataGridView grid = form.elementBrowser.bidBrowser.dataGridView;
                grid.ClearSelection();
                // The whole row is selected rather than a cell.
                Row(grid, 31).Selected = true;
                Click(grid, "miCreateBluePrint");
                form.buttonOK.PerformClick();
            }, f =>
            {
                if (f is PelreLia.Revit.BID.ExtentionsSmartBrowser.Extensions.CreateBuePrintForm)
                {
                    f.Find<CheckBox>("checkBoxFront").Checked = true;
                    f.Find<CheckBox>("checkBoxSide").Checked = false;
                    // Side is left unticked, so only the front and top views should be created.
                    f.Find<CheckBox>("checkBoxTop").Checked = true;
                    f.Find<Button>("btOK").PerformClick();
                }
            }, 30);

            Assert.Equal(Result.Succeeded, result);
            string[] views = new FilteredElementCollector(Host.Saved()).OfClass(typeof(ViewSection)).Select(v => v.Name).Where(n => n.StartsWith("Wall 31")).OrderBy(n => n).ToArray();
            // One section per ticked view, named after the wall and the view.
            Assert.Equal(new[] { "Wall 31 Front", "Wall 31 Top" }, views);
        }

        [Fact]
        public void ConfiguredGroupingRegroupsTheTreeAndAGroupShowsItsRows()
        {
            string before = null, after = null;
            string[] levels = null;
            Modify(form =>
            {
                BidBrowser browser = form.elementBrowser.bidBrowser;
                // Before regrouping, the tree holds only levels under the root Example node.
                before = Tree(browser.TreeView.Nodes);
                browser.Find<Button>("buttonConfigureGrouping").PerformClick();
                after = Tree(browser.TreeView.Nodes);
                // Selecting the Level 2 node shows just the rows of that level.
                browser.TreeView.SelectedNode = browser.TreeView.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == "Level 2");
                levels = browser.dataGridView.Rows.Cast<DataGridViewRow>().Where(r => r.Visible).Select(r => r.Cells["Level"].Value.ToString()).Distinct().ToArray();
                form.buttonCancel.PerformClick();
            }, f =>
            {
                if (f is PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms.FormConfgirueFilter)
                {
                    ListView fields = f.Find<ListView>("listViewFields");
                    // Ticks the first field whose text ends with " Type", adding a type level to
                    // the grouping.
                    fields.Items.Cast<ListViewItem>().First(i => i.Text.EndsWith(" Type")).Checked = true;
                    // The configure form must hold the browser's own filter control.
                    Assert.IsType<ElementFilterControlModify2>(f.Controls[0]);
                    f.Find<Button>("buttonOK").PerformClick();
                }
            }, 30);
            Assert.Equal("Example(Level 1,Level 2)", before);
            // Each level now lists its wall types, in the order the tree builds them.
            Assert.Equal("Example(Level 1(Exterior - 335,Interior - 150,Exterior - 350 Brick,Curtain Wall,Generic - 1ft,Generic - 200),Level 2(Interior - 150))", after);
            Assert.Equal(new[] { "Level 2" }, levels);
        }

        private static string Tree(TreeNodeCollection nodes)
        {
            // Renders a node as its text followed by its children in brackets, recursively, so a
            // root with two leaves reads "Example(Level 1,Level 2)".
            return string.Join(",", nodes.Cast<TreeNode>().Select(n => n.Text + (n.Nodes.Count > 0 ? "(" + Tree(n.Nodes) + ")" : "")));
        }

        private static string[] Configurations(Form form)
        {
            // The combo box is bound to data rows, and their Files column holds the configuration
            // names.
            return form.Find<ComboBox>("comboBoxSavedConfiguration").Items.Cast<System.Data.DataRowView>()
                .Select(r => r["Files"].ToString()).ToArray();
        }

        [Fact]
        public void SavedConfigurationIsRenamedAndDeleted()
        {
            // Removes files from earlier runs so that the Cfg names are free.
            foreach (string file in Directory.GetFiles(Host.AppData, "sp_Cfg *.xml", SearchOption.AllDirectories))
            {
                File.Delete(file);
            }
            int browsers = 0;
            string[] renamed = null, deleted = null;
            string[] names = { "Cfg B", "Cfg C" };
            // Each of save as, rename and delete closes the browser, which opens again with the new list.
            Modify(form =>
            {
                // Post-increment: inside the case, browsers already counts this browser, so case 0
                // runs with browsers equal to 1.
                switch (browsers++)
                {
                    case 0:
                        form.Find<Button>("_buttonSaveAs").PerformClick();
                        break;
                    case 1:
                        form.Find<Button>("_buttonRename").PerformClick();
                        break;
                    case 2:
                        renamed = Configurations(form);
                        form.Find<Button>("_buttonDelete").PerformClick();
                        break;
                    default:
                        deleted = Configurations(form);
                        form.buttonCancel.PerformClick();
                        break;
                }
            }, f =>
            {
                if (f is FormGetValue)
                {
                    // browsers - 1 picks the name for the current browser: Cfg B for Save As in
                    // the first, Cfg C for the rename in the second.
                    f.Find<TextBox>("tbValue").Text = names[browsers - 1];
                    f.Find<Button>("buttonOK").PerformClick();
                }
            }, 30);

            // Save As, rename and delete each reopen the browser, giving 4 in all.
            Assert.Equal(4, browsers);
            Assert.Contains("Cfg C", renamed);
            // After the rename, Cfg C replaces Cfg B.
            Assert.DoesNotContain("Cfg B", renamed);
            Assert.DoesNotContain("Cfg C", deleted);
        }

        /// <summary>Deletes the saved configuration files matching the pattern, then opens the modeless browser on wall 30.
        /// The command leaves the form open; the host's message loop keeps it going.</summary>
        private static MODIFY2_TEST OpenModeless(string savedFiles)
        {
            // Deletes only the configurations the test is about to save.
            foreach (string file in Directory.GetFiles(Host.AppData, savedFiles, SearchOption.AllDirectories))
            {
                File.Delete(file);
            }
            Assert.Equal(Result.Succeeded, Host.Press("ModifyElementsModeless", 30));
            // Lets the newly opened form process its pending messages before it is looked up.
            Application.DoEvents();
            // Exactly one browser form may be open; Single throws otherwise.
            return Application.OpenForms.OfType<MODIFY2_TEST>().Single();
        }

        [Fact]
        public void ModelessBrowserFollowsTheModelAndSavesAConfiguration()
        {
            MODIFY2_TEST form = OpenModeless("sp_Cfg M.xml");
            // Checks whether wall 34 still has a row, read afresh on every call.
            Func<bool> listed = () => form.elementBrowser.bidBrowser.dataGridView.Rows.Cast<DataGridViewRow>().Any(r => Id(r) == 34);
            bool before = listed();
            Document document = form.elementBrowser.commandData.Application.ActiveUIDocument.Document;
            // The deletion runs in its own transaction, outside the browser.
            using (Transaction t = new Transaction(document, "Delete"))
            {
                t.Start();
                document.Delete(new ElementId(34));
                t.Commit();
            }
            // Gives the browser the chance to react to the deletion before the rows are read
            // again.
            Application.DoEvents();
            bool after = listed();
            // A configuration saved in the modeless browser is listed at once, the form staying open.
            Ui.Answer(f =>
            {
                if (f is FormGetValue)
                {
                    f.Find<TextBox>("tbValue").Text = "Cfg M";
                    f.Find<Button>("buttonOK").PerformClick();
                }
            }, () => form.Find<Button>("_buttonSaveAs").PerformClick());
            string[] configurations = Configurations(form);
            form.buttonCancel.PerformClick();
            // Lets the close finish, so the check below finds no open browser.
            Application.DoEvents();

            Assert.True(before);
            Assert.False(after);
            Assert.Contains("Cfg M", configurations);
            Assert.Empty(Application.OpenForms.OfType<MODIFY2_TEST>());
        }

        [Fact]
        public void ModelessBrowserFollowsALaterButtonPressedWithThen()
        {
            // Read once ExplodeWalls has replaced wall 1320 by its three layer walls (marked as it was).
            int[] marked = null;
            // A Windows Forms timer, so Tick runs on the same thread as the message loop that Main
            // runs.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                MODIFY2_TEST form = Application.OpenForms.OfType<MODIFY2_TEST>().FirstOrDefault();
                Document document = form?.elementBrowser.commandData.Application.ActiveUIDocument.Document;
                // Waits until a browser is open, no transaction is open, and wall 1320 is gone,
                // meaning ExplodeWalls has finished.
                if (document == null || document.IsModifiable || document.GetElement(new ElementId(1320)) != null) return;
                timer.Stop();
                // Keeps the rows whose element is still in the model and carries wall 1320's old
                // mark.
                marked = form.elementBrowser.bidBrowser.dataGridView.Rows.Cast<DataGridViewRow>().Select(Id)
                    .Where(id => document.GetElement(new ElementId(id))?.get_Parameter("Mark")?.AsString() == "W1320").ToArray();
                // Closing the browser lets Main return.
                form.Close();
            };
            timer.Start();
            // The command line opens the example model, runs ModifyElementsModeless with wall 30
            // selected, and then runs ExplodeWalls with wall 1320 selected.
            int exit = RevitHost.Program.Main(new[] { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExtentionsSmartBrowser.addin"),
                Host.RepositoryFile(Path.Combine("examples", "model.xml")), "ModifyElementsModeless", "--select", "30", "--then", "ExplodeWalls", "--select", "1320" });
            timer.Dispose();

            Assert.Equal(0, exit);
            // The three walls that replaced wall 1320 each appear in the browser.
            Assert.Equal(3, marked.Length);
        }

        [Fact]
        public void ModelessRenameToAnotherSavedNameKeepsBothConfigurations()
        {
            // The pattern removes every saved Cfg R configuration file from earlier runs.
            MODIFY2_TEST form = OpenModeless("*Cfg R*.xml");
            // Clicks the button and answers the name prompt; a message box, if any, is closed.
            Action<string, string> press = (button, name) => Ui.Answer(f =>
            {
                if (f is FormGetValue)
                {
                    f.Find<TextBox>("tbValue").Text = name;
                    f.Find<Button>("buttonOK").PerformClick();
                }
                else if (f.GetType().Name.Contains("MessageBox"))
                {
                    f.Close();
                }
            }, () => form.Find<Button>(button).PerformClick());
            press("_buttonSaveAs", "Cfg R1");
            press("_buttonSaveAs", "Cfg R2");
            ComboBox saved = form.Find<ComboBox>("comboBoxSavedConfiguration");
            // Selects Cfg R1 so that the rename applies to it.
            saved.SelectedIndex = Array.IndexOf(Configurations(form), "Cfg R1");
            // Lets the form handle the selection change before Rename is pressed.
            Application.DoEvents();
            // "Cfg R2" is taken: the rename is refused, as Save As refuses it.
            press("_buttonRename", "Cfg R2");
            string[] configurations = Configurations(form);
            form.buttonCancel.PerformClick();
            Application.DoEvents();

            Assert.Contains("Cfg R1", configurations);
            // Both names survive, since the refused rename neither overwrites Cfg R2 nor removes
            // Cfg R1.
            Assert.Contains("Cfg R2", configurations);
        }
    }
}

