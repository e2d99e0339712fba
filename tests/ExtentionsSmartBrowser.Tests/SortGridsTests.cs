/*
 * Drives the Sort Grids and swing direction commands through their dialogs, then checks the names
 * and parameters left in the model. SortInDialog and WriteSwingDirection each press a button
 * inside Ui, whose handler fills in the form that appears and clicks OK. Each check then reads the
 * result back by element id from the document Host.Saved returns. The ids refer to elements of the
 * example model: 1701–1703 are the grids a "V" sort renames, 1711 and 1712 the ones an "H" sort
 * renames, and 1751–1754 doors.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortGrids;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SwingDirection.Forms;
using Xunit;

namespace ExtentionsSmartBrowser.Tests
{
    public class SortGridsTests
    {
        /// <summary>
        /// Looks the element up by integer id and returns its Name; an id missing from the document
        /// makes GetElement return null, so this line throws.
        /// </summary>
        private static string Name(Document document, int id)
        {
            return document.GetElement(new ElementId(id)).Name;
        }

        /// <summary>Presses Sort Grids and answers its dialog with a code, a start mark and the options.</summary>
        private static List<string> SortInDialog(string code, string startMark, bool changeLastSymbol = true, bool automatic = false)
        {
            // Press needs the out variable; the message it receives is not checked here.
            string message;
            // Returns the message box texts Ui collected, so an empty list means the command
            // raised no message box.
            return Ui.AnswerClosingMessages(f =>
            {
                // Only the Sort Grids form is filled in; any other form that is not a message box
                // stays open until Ui's watchdog closes it and fails the run.
                if (!(f is FormSortGrids)) return;
                // The settings code passed in, "H" or "V" here, chooses which set of grids is
                // sorted.
                f.Find<ComboBox>("comboBoxSettings").SelectedItem = code;
                f.Find<TextBox>("textBoxStartMark").Text = startMark;
                f.Find<CheckBox>("checkBoxChangeLastSymbol").Checked = changeLastSymbol;
                f.Find<CheckBox>("checkBoxAutomaticallySortGrids").Checked = automatic;
                // OK is clicked last so the command reads all four values set above.
                f.Find<Button>("buttonOK").PerformClick();
            }, () => Host.Open().Press("SortGrids", out message));
        }

        [Fact]
        public void SortGridsNumbersTheVerticalGridsFromLeftToRight()
        {
            // No message is expected: numbering the vertical grids from "1" clashes with no other
            // grid name.
            Assert.Empty(SortInDialog("V", "1"));
            Document saved = Host.Saved();
            // 1702 at x=0 held "2" and 1701 at x=20 held "1": the two passes let them swap
            Assert.Equal(new[] { "1", "2", "3" }, new[] { 1702, 1703, 1701 }.Select(id => Name(saved, id)));
            // Grids outside the vertical set keep their names after a "V" sort.
            Assert.Equal("A", Name(saved, 1711));
            Assert.Equal("R1", Name(saved, 1731));
        }

        [Fact]
        public void SortGridsGivesRepeatedLettersWhenOnlyTheLastSymbolMayNotChange()
        {
            // With changeLastSymbol false and start "AA", the next mark repeats its letter, so the
            // second grid gets "BB" rather than "AB".
            SortInDialog("H", "AA", changeLastSymbol: false);
            Document saved = Host.Saved();
            Assert.Equal("AA", Name(saved, 1712));
            Assert.Equal("BB", Name(saved, 1711));
        }

        [Fact]
        public void SortGridsWarnsAndKeepsPseudoMarksWhenOtherGridsHoldTheNames()
        {
            // "1" and "2" belong to vertical grids, which are not in the horizontal table
            List<string> messages = SortInDialog("H", "1");
            // Exactly one message box is expected: the warning that the wanted names are held by
            // other grids.
            Assert.Single(messages);
            Document saved = Host.Saved();
            // Each grid gets its intended name with an apostrophe appended, because that name is
            // already taken.
            Assert.Equal("1'", Name(saved, 1712));
            Assert.Equal("2'", Name(saved, 1711));
        }

        [Fact]
        public void AutomaticSortRenamesAGridAddedInACommittedTransaction()
        {
            // The automatic option is what makes the later edit trigger the renaming checked
            // below.
            SortInDialog("H", "A", automatic: true);
            var host = Host.Open();
            try
            {
                Grid grid;
                // The grid is added inside a committed transaction, because the automatic renaming
                // is expected to act when the change is committed.
                using (var t = host.Document.Transaction())
                {
                    grid = host.Document.AddElement(new Grid());
                    grid.categoryId = BuiltInCategory.OST_Grids;
                    // The line at y=15 sorts between the two existing horizontal grids, so the new
                    // grid takes "B" and pushes 1711 from "B" to "C".
                    grid.Location = new LocationCurve(grid, Line.CreateBound(new XYZ(-5, 15, 0), new XYZ(25, 15, 0)));
                    grid.Name = "new";
                    t.Commit();
                }
                // These reads use the open host document rather than a saved copy, because the
                // renaming has to show right after Commit.
                Assert.Equal("A", Name(host.Document, 1712));
                Assert.Equal("B", grid.Name);
                Assert.Equal("C", Name(host.Document, 1711));
            }
            finally
            {
                // Unregistering in finally stops the updater switched on above from renaming grids
                // in later tests, even when an assertion fails.
                GridUpdater.UnregisterUpdater(host.Document.Application.ActiveAddInId);
            }
        }

        [Fact]
        public void AutoSortGridsRenamesTheGridsFromTheSavedStartMarks()
        {
            // The two dialog runs store the start marks "A" and "1" that AutoSortGrids then
            // reuses.
            SortInDialog("H", "A");
            SortInDialog("V", "1");
            // AutoSortGrids is pressed with no form handler, so it has to run from the stored
            // settings alone.
            Assert.Equal(Autodesk.Revit.UI.Result.Succeeded, Host.Press("AutoSortGrids"));
            Document saved = Host.Saved();
            Assert.Equal(new[] { "A", "B" }, new[] { 1712, 1711 }.Select(id => Name(saved, id)));
            Assert.Equal(new[] { "1", "2", "3" }, new[] { 1702, 1703, 1701 }.Select(id => Name(saved, id)));
        }

        /// <summary>Presses a swing direction button on the selection, picks the parameter and sets the marks.</summary>
        private static void WriteSwingDirection(string button, params int[] selection)
        {
            // The handler answers two forms: the parameter picker, where the "Swing Direction" row
            // is chosen, and FormSDConfig, where the left and right marks are set to "L" and "R".
            Ui.Answer(f =>
            {
                if (f.Name == "FormShowData")
                {
                    DataGridView grid = f.Find<DataGridView>("dataGrid");
                    // Clearing the selection first leaves only the Swing Direction row selected
                    // when OK is clicked.
                    grid.ClearSelection();
                    grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Parameter"].Value == "Swing Direction").Selected = true;
                    f.Find<Button>("buttonOK").PerformClick();
                }
                else if (f is FormSDConfig)
                {
                    ((FormSDConfig)f).LabelMarkLeft.Text = "L";
                    ((FormSDConfig)f).LabelMarkRight.Text = "R";
                    f.AcceptButton.PerformClick();
                }
            }, () => Assert.Equal(Autodesk.Revit.UI.Result.Succeeded, Host.Press(button, selection)));
        }

        /// <summary>
        /// Reads the Swing Direction parameter as a string; the door checks treat null and empty
        /// alike.
        /// </summary>
        private static string Mark(Document document, int id)
        {
            return document.GetElement(new ElementId(id)).get_Parameter("Swing Direction").AsString();
        }

        [Fact]
        public void SwingDirectionWritesTheSideFromTheIfcOperationAndTheFlips()
        {
            WriteSwingDirection("SwingDirection", 1751, 1752, 1753, 1754);
            Document saved = Host.Saved();
            // SingleSwingLeft reads as right; one flip mirrors it, hand and facing flips cancel out
            Assert.Equal(new[] { "R", "L", "L" }, new[] { 1751, 1752, 1753 }.Select(id => Mark(saved, id)));
            // a double door has no side
            Assert.True(string.IsNullOrEmpty(Mark(saved, 1754)));
        }

        [Fact]
        public void HandFlipWritesTheSideFromTheHandFlipOnly()
        {
            // HandFlip gives L, R, R where SwingDirection gives R, L, L, because it reads the hand
            // flip alone and ignores the IFC operation and the facing flip.
            WriteSwingDirection("HandFlip", 1751, 1752, 1753);
            Document saved = Host.Saved();
            Assert.Equal(new[] { "L", "R", "R" }, new[] { 1751, 1752, 1753 }.Select(id => Mark(saved, id)));
        }
    }
}
