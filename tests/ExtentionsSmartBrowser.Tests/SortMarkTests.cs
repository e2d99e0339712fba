/*
 * Exercises Sort Mark numbering of doors in two ways: through the SortMark button and its form,
 * and directly through SMNumbering, reached by reflection with hand-built SMConfig settings. The
 * constructor deletes stored settings files so each test starts fresh. Run answers the parameter
 * picker with "Mark", hands the Sort Mark form to the caller's handler, then clicks OK. Results
 * are read back as the Mark parameter of each door listed in Doors.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Config;
using RevitHost;
using Xunit;

namespace ExtentionsSmartBrowser.Tests
{
    public class SortMarkTests
    {
        /// <summary>
        /// Number returns its marks in this order, and the expected arrays below follow it.
        /// </summary>
        private static readonly int[] Doors = { 50, 1601, 1602, 1603, 1604, 1605 };

        /// <summary>
        /// xUnit creates a new instance for each test, so this deletion runs before every test.
        /// </summary>
        public SortMarkTests()
        {
            // Each test starts from new Sort Mark settings.
            foreach (string file in Directory.GetFiles(Host.AppData, "*SMConfig*", SearchOption.AllDirectories))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Returns null when the element has no Mark parameter instead of throwing.
        /// </summary>
        private static string Mark(Document document, int id)
        {
            Parameter p = document.GetElement(new ElementId(id)).get_Parameter("Mark");
            return p == null ? null : p.AsString();
        }

        /// <summary>Answers the parameter question with "Mark" and hands FormSortMark to the handler, which ends with OK.</summary>
        private static Result Run(HostSession host, Action<Form> sortMark)
        {
            // The result stays Failed unless the press returns.
            Result result = Result.Failed;
            Ui.Answer(f =>
            {
                // FormShowData is the parameter picker; every other form is treated as the Sort
                // Mark form.
                if (f.Name == "FormShowData")
                {
                    DataGridView grid = f.Find<DataGridView>("dataGrid");
                    grid.ClearSelection();
                    grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Parameter"].Value == "Mark").Selected = true;
                    f.Find<Button>("buttonOK").PerformClick();
                }
                else
                {
                    sortMark(f);
                    // The Sort Mark form's button is named "ButtonOK", unlike the picker's
                    // "buttonOK".
                    f.Find<Button>("ButtonOK").PerformClick();
                }
            }, () => { string message; result = host.Press("SortMark", out message); });
            return result;
        }

        /// <summary>Moves the parameter whose name contains the text to the selected list of the collector, as a user does.</summary>
        private static void Choose(Form form, string tab, string collector, string parameter)
        {
            // The tab is selected first, as a user would, before the list inside it is used.
            form.Find<TabControl>("TabControl1").SelectedTab = form.Find<TabPage>(tab);
            Control c = form.Find<Control>(collector);
            ListBox available = c.Find<ListBox>("ListBoxAvailableItems");
            available.ClearSelected();
            // Contains matches part of the displayed text, so the first item whose text includes
            // the name is chosen; First throws if none does.
            available.SelectedItem = available.Items.Cast<object>().First(i => i.ToString().Contains(parameter));
            // ButtonAdd moves the selected item to the collector's chosen list.
            c.Find<Button>("ButtonAdd").PerformClick();
        }

        [Fact]
        public void SortMarkNumbersTheCategoryOfThePickedDoorPerLevelInOrderOfX()
        {
            HostSession host = Host.Open();
            // With nothing selected, the queued pick of door 1601 answers the command's request
            // for an element.
            host.Select(new int[0]);
            host.QueuePick(1601);
            Result result = Run(host, f =>
            {
                Choose(f, "TabPageGrouping", "SmParameterCollectorGroupBy", "LevelName");
                Choose(f, "TabPageSorting", "SmParameterCollectorSortBy", "PositionX");
                f.Find<TabControl>("TabControl1").SelectedTab = f.Find<TabPage>("TabPageSortMark");
                // The first mark part is selected so the prefix and digit count below apply to it.
                f.Find<ListBox>("ListBoxParts").SelectedIndex = 0;
                f.Find<TextBox>("TextBoxPrefix").Text = "D";
                // Two digits give marks such as D01 and D02, which the pattern below expects.
                f.Find<NumericUpDown>("NumericUpDownSpaces").Value = 2;
            });

            Assert.Equal(Result.Succeeded, result);
            // The example's doors of each level are numbered in order of X, with the prefix and two digits.
            Document saved = Host.Saved();
            // Doors are grouped by level id and each group is checked on its own, so marks are
            // compared only within a level.
            foreach (var level in Doors.Select(id => (FamilyInstance)saved.GetElement(new ElementId(id))).GroupBy(d => d.LevelId.IntegerValue))
            {
                var byX = level.OrderBy(d => ((LocationPoint)d.Location).Point.X).Select(d => Mark(saved, d.Id.IntegerValue)).ToList();
                Assert.All(byX, m => Assert.Matches("^D[0-9]{2}$", m));
                // String order of the marks must equal their order of X; this holds for
                // zero-padded numbers such as D01 before D10.
                Assert.Equal(byX.OrderBy(m => m).ToList(), byX);
                // No two doors on one level share a mark.
                Assert.Equal(byX.Count, byX.Distinct().Count());
            }
        }

        [Fact]
        public void ARerunInNonCompactModeKeepsTheEarlierNumbers()
        {
            HostSession host = Host.Open();
            host.Select(new int[0]);
            host.QueuePick(50);
            // A handler that changes nothing keeps the default settings, whose marks int.Parse
            // below must be able to read.
            Assert.Equal(Result.Succeeded, Run(host, f => { }));
            // The two doors with the highest numbers, whose marks are kept for comparison after
            // the rerun.
            int[] last = Doors.OrderByDescending(id => int.Parse(Mark(host.Document, id))).Take(2).ToArray();
            string[] first = last.Select(id => Mark(host.Document, id)).ToArray();

            // Numbering the two last-numbered doors again: compact numbering would give them 1 and 2.
            host.Select(last);
            // The non-compact option is what keeps the earlier numbers on a rerun.
            Assert.Equal(Result.Succeeded, Run(host, f => f.Find<CheckBox>("CheckBoxNonCompact").Checked = true));

            Document saved = Host.Saved();
            Assert.Equal(first, last.Select(id => Mark(saved, id)).ToArray());
            // If the kept marks included 1, a compact run and a non-compact run could not be told
            // apart.
            Assert.DoesNotContain("1", first);
        }

        /// <summary>Numbers the doors with SMNumbering (no form) under the given settings and returns their marks.</summary>
        private static string[] Number(Action<SMConfig> configure)
        {
            Document document = Host.Open().Document;
            SMConfig config = new SMConfig("Doors", "Mark");
            // Both lists are cleared so only what configure adds takes part.
            config.ParamsNumberBy.Clear();
            config.Mark.Clear();
            configure(config);
            // SMNumbering is reached by reflection and its static SortMarkElements is called with
            // the door elements and the config.
            Type numbering = typeof(SMConfig).Assembly.GetType("PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Controllers.SMNumbering");
            // The numbering writes parameters, so it runs inside a transaction; Commit keeps the
            // changes for the reads below.
            using (Transaction t = document.Transaction())
            {
                numbering.GetMethod("SortMarkElements").Invoke(null, new object[] { Doors.Select(id => document.GetElement(new ElementId(id))).ToList(), config });
                t.Commit();
            }
            return Doors.Select(id => Mark(document, id)).ToArray();
        }

        [Fact]
        public void PaddingAndStartNumberShiftAndFillTheNumber()
        {
            string[] marks = Number(c =>
            {
                c.ParamsSortBy.Add(c.PredefinedParameters.ParameterPositionX);
                c.ParamsNumberBy.Add(c.PredefinedParameters.ParameterPositionX);
                // Here 3 acts as the padding width and 10 as the start number: the lowest x, 5,
                // gets 10 and is written N010, and the next x, 9.84, gets N011.
                c.Mark.Add(new SMMarkPart(c.PredefinedParameters.ParameterSortMarkNumber, 3, 10, "N", "", false));
            });
            // x: 9.84, 20, 5, 5, 15, 25: the two doors at x 5 share a number.
            Assert.Equal(new[] { "N011", "N013", "N010", "N010", "N012", "N014" }, marks);
        }

        [Fact]
        public void SubNumbersRunPerNumberAndLettersStayLettersWhenPadded()
        {
            string[] marks = Number(c =>
            {
                // The option is on, yet every door gets a letter, because each main number has
                // three doors.
                c.DoNotSubNumberTheOnlyItemInGroup = true;
                // Numbering by level name gives all doors of one level the same main number.
                c.ParamsNumberBy.Add(c.PredefinedParameters.ParameterLevelName);
                // Sub-numbering by unique id puts each door in its own sub group, so sub numbers
                // run A, B, C within each number in order of X.
                c.ParamsSubNumberBy.Add(c.PredefinedParameters.ParameterElementUniqueId);
                c.ParamsSortBy.Add(c.PredefinedParameters.ParameterPositionX);
                c.Mark.Add(new SMMarkPart(c.PredefinedParameters.ParameterSortMarkNumber, 0, 1, "", "", false));
                // With padding 2 and the last flag true, the sub number still comes out as a
                // single letter, not a zero-padded one.
                c.Mark.Add(new SMMarkPart(c.PredefinedParameters.ParameterSortMarkSubNumber, 2, 1, "-", "", true));
            });
            Assert.Equal(new[] { "1-B", "1-C", "1-A", "2-A", "2-B", "2-C" }, marks);
        }
    }
}
