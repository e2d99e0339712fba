/*
 * Runs the type-replacement, window-assembly and family-browser commands against the example model
 * and checks the model that Host.Saved returns. Each test selects elements, presses a command and
 * answers the dialog it opens through Ui.Answer. Ui.Answer hands the form to the handler on the
 * form's own message loop while the command is still running, so every click and check on the
 * dialog happens inside the handler. The helpers share one pattern: ChooseType picks a list row by
 * its text, and Open and ReplaceWindow52 prepare a session and then run the replace dialog on
 * window 52.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms;
using Xunit;

namespace ExtentionsSmartBrowser.Tests
{
    public class ReplaceTypeTests
    {
        /// <summary>Chooses the type of that name in the browser's list of the dialog.</summary>
        private static void ChooseType(Form form, string typeName)
        {
            // Find searches the whole control tree, so the list may sit inside a nested browser
            // control; it throws when no control has that name.
            ListView list = form.Find<ListView>("familyTypesListView");
            // Clearing first leaves exactly one selected row, so code that reads SelectedItems[0]
            // gets this row and not one that was selected earlier.
            list.SelectedItems.Clear();
            // First throws when no row has exactly this text, so a missing type fails the test
            // instead of selecting a wrong one; the comparison is on the row text only and is
            // case-sensitive.
            list.Items.Cast<ListViewItem>().First(i => i.Text == typeName).Selected = true;
        }

        private static int TypeOf(Document document, int id)
        {
            // Gives the integer id of the element's type; if the id was deleted, GetElement yields
            // null and this line throws.
            return document.GetElement(new ElementId(id)).GetTypeId().IntegerValue;
        }

        /// <summary>The example model with the parameter of the element holding the value (null: no value).</summary>
        private static RevitHost.HostSession Open(int id, string parameter, object value)
        {
            RevitHost.HostSession host = Host.Open();
            // LookupParameter yields null when the element has no parameter of that name, so a
            // wrong name fails here, before the command runs.
            host.Document.GetElement(new ElementId(id)).LookupParameter(parameter).Load(value);
            return host;
        }

        /// <summary>Replaces window 52 (1200 x 1500) by the type of that name, keeping its size; the model is saved and read back.</summary>
        private static Document ReplaceWindow52(RevitHost.HostSession host, string typeName)
        {
            host.Select(new[] { 52 });
            string message;
            // The command's result and message are discarded, so only the saved-model assertions
            // in the callers decide the test.
            Ui.Answer(f =>
            {
                ChooseType(f, typeName);
                f.Find<Button>("buttonOK").PerformClick();
            }, () => host.Press("ReplaceType", out message));
            return Host.Saved();
        }

        [Fact]
        public void ReplaceTypeGivesTheSelectedDeskTheChosenType()
        {
            Ui.Answer(f =>
            {
                ChooseType(f, "1200 x 600");
                f.Find<Button>("buttonOK").PerformClick();
            }, () => Host.Press("ReplaceType", 54));
            // The desk must end up with type 1910, the type expected for the row chosen above.
            Assert.Equal(1910, TypeOf(Host.Saved(), 54));
        }

        [Fact]
        public void ReplaceWindowKeepingItsSizeMakesASizedTypeOfTheNewFamily()
        {
            Ui.Answer(f =>
            {
                ChooseType(f, "900 x 1200");
                f.Find<Button>("buttonOK").PerformClick();
            }, () => Host.Press("ReplaceType", 1920));
            Document saved = Host.Saved();
            // The new type's id is not known in advance, so it is reached through the instance's
            // type id; the cast fails if that element is not a FamilySymbol.
            FamilySymbol type = (FamilySymbol)saved.GetElement(new ElementId(TypeOf(saved, 1920)));
            Assert.Equal("Casement Window", type.Family.Name);
            // The values are in feet, checked to three decimals: 1200 mm / 304.8 = 3.937 and 1500
            // mm / 304.8 = 4.921. The new type therefore keeps the replaced window's size rather
            // than taking the chosen 900 x 1200.
            Assert.Equal(3.937, type.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsDouble(), 3);
            Assert.Equal(4.921, type.get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsDouble(), 3);
        }

        [Fact]
        public void ReplaceWindowTakingTheNewSizeUsesTheChosenType()
        {
            Ui.Answer(f =>
            {
                // The box must be cleared before OK is clicked, or the command would run with the
                // old dimensions kept.
                f.Find<CheckBox>("checkBoxKeepOldDimensions").Checked = false;
                ChooseType(f, "900 x 1200");
                f.Find<Button>("buttonOK").PerformClick();
            }, () => Host.Press("ReplaceType", 52));
            // With the sizes not kept, the window takes the chosen type 1901 itself, and no new
            // sized type is made.
            Assert.Equal(1901, TypeOf(Host.Saved(), 52));
        }

        [Fact]
        public void ReplaceWindowTakingTheNewSizeByALevelBasedFamilyLeavesOneWindow()
        {
            // A Host value of 0 on element 1900 makes this the level-based case; the
            // no-temporary-line test below uses 4 instead.
            RevitHost.HostSession host = Open(1900, "Host", 0);
            host.Select(new[] { 52 });
            string message;
            Ui.Answer(f =>
            {
                f.Find<CheckBox>("checkBoxKeepOldDimensions").Checked = false;
                ChooseType(f, "900 x 1200");
                f.Find<Button>("buttonOK").PerformClick();
            }, () => host.Press("ReplaceType", out message));
            Document saved = Host.Saved();
            // Window 52 is gone and exactly one instance of type 1901 matches, so the old element
            // was replaced rather than kept beside a new one.
            Assert.Null(saved.GetElement(new ElementId(52)));
            Assert.Single(saved.elements.Values.OfType<FamilyInstance>(), i => i.GetTypeId().IntegerValue == 1901);
        }

        [Fact]
        public void ChosenTypeWithoutAssemblyReusesTheSizedTypeWithItsAssemblyResized()
        {
            // Clearing type 1962's assembly leaves the chosen type without one, and type 1961,
            // already of the old size, is expected to be reused; the check confirms it still
            // points to assembly 1956.
            Document saved = ReplaceWindow52(Open(1962, "Window Assembly", null), "A 900 x 1200");
            Assert.Equal(1961, TypeOf(saved, 52));
            Assert.Equal(1956, saved.GetElement(new ElementId(1961)).LookupParameter("Window Assembly").AsElementId().IntegerValue);
        }

        [Fact]
        public void ChosenTypeWithAssemblySkipsASizedTypeWithout()
        {
            // This is the reverse setup: sized type 1961 loses its assembly, so a different
            // Assembly Window type must be used, and that type refers to 1956.
            Document saved = ReplaceWindow52(Open(1961, "Window Assembly", null), "A 900 x 1200");
            FamilySymbol type = (FamilySymbol)saved.GetElement(new ElementId(TypeOf(saved, 52)));
            Assert.Equal("Assembly Window", type.Family.Name);
            Assert.NotEqual(1961, type.Id.IntegerValue);
            Assert.Equal(1956, type.LookupParameter("Window Assembly").AsElementId().IntegerValue);
        }

        [Fact]
        public void ReplaceByAFamilyOfOtherHostingLeavesNoTemporaryLine()
        {
            // Casement Window hosted by roofs, the old window by walls: the window stays as it is.
            Document saved = ReplaceWindow52(Open(1900, "Host", 4), "900 x 1200");
            // An unchanged type 43 shows no replacement happened, and the absence of any ModelLine
            // shows that no helper line was left behind.
            Assert.Equal(43, TypeOf(saved, 52));
            Assert.Empty(saved.elements.Values.OfType<ModelLine>());
        }

        [Fact]
        public void FixResizesEachWindowToItsLockedAssemblyOnce()
        {
            // The sill's width is locked: window 1965 and a second one of its type take the sill's size, 900 x 1200, instead.
            RevitHost.HostSession host = Host.Open();
            host.Document.GetElement(new ElementId(1957)).get_Parameter(BuiltInParameter.WINDOW_WIDTH).IsReadOnly = true;
            FamilyInstance second;
            using (Transaction t = host.Document.Transaction())
            {
                // The second window is committed in its own transaction before the selection is
                // made, so the command finds it in the model.
                second = host.Document.Create.NewFamilyInstance(new XYZ(10, -100, 3), (FamilySymbol)Host.E(host.Document, 1961), Host.E(host.Document, 1950), (Level)Host.E(host.Document, 2), Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                t.Commit();
            }
            host.Select(new[] { 1965, second.Id.IntegerValue });
            string message;
            Assert.Equal(Autodesk.Revit.UI.Result.Succeeded, host.Press("FixWindowAssemblies", out message));
            // The filter keeps only Assembly Window instances, so the two selected windows are the
            // only ones counted.
            List<FamilyInstance> windows = Host.Saved().elements.Values.OfType<FamilyInstance>().Where(i => i.Symbol.Family.Name == "Assembly Window").ToList();
            Assert.Equal(2, windows.Count);
            // Both windows share type 1962, which fits the sill's locked size, rather than each
            // getting a new type.
            Assert.All(windows, w => Assert.Equal(1962, w.GetTypeId().IntegerValue));
        }

        [Fact]
        public void WindowReplaceListsNoSkylights()
        {
            Ui.Answer(f =>
            {
                ListView list = f.Find<ListView>("familyTypesListView");
                // An assertion failing here is caught by Ui.Answer, which closes the form and
                // rethrows once the job ends.
                Assert.DoesNotContain(list.Items.Cast<ListViewItem>(), i => i.Text.StartsWith("Skylight"));
                // Nothing else answers this dialog, so without Close the job would wait until the
                // 60 s watchdog in Ui.Answer fires.
                f.Close();
            }, () => Host.Press("ReplaceType", 51));
        }

        [Fact]
        public void FamilyBrowserPlacesTheDraggedTypeAtThePickedPoint()
        {
            var host = Host.Open();
            host.Select(new[] { 54 });
            // The queued point is what the placement pick receives, which is why the placed X is
            // expected to be 20.
            host.QueuePick(new XYZ(20, 10, 0));
            // Every element created by the run gets an id above this maximum.
            int before = host.Document.elements.Keys.Max();
            string message;
            Ui.Answer(f =>
            {
                ChooseType(f, "1200 x 600");
                // The dialog comes back after the placement: close it then.
                f.VisibleChanged += (s, e) => { if (f.Visible) f.BeginInvoke(new Action(f.Close)); };
                CategoryBrowserControl1 browser = f.Find<CategoryBrowserControl1>("catBrowser");
                ListView list = browser.familyTypesListView;
                // OnItemDrag is not public, so reflection raises the drag of the row selected
                // above as a user's drag would.
                typeof(ListView).GetMethod("OnItemDrag", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(list, new object[] { new ItemDragEventArgs(MouseButtons.Left, list.SelectedItems[0]) });
            }, () => host.Press("FamilyBrowser", out message));
            // Single fails if the placement made no new instance, or more than one.
            FamilyInstance placed = Host.Saved().elements.Values.OfType<FamilyInstance>().Single(i => i.Id.IntegerValue > before);
            Assert.Equal(1910, placed.GetTypeId().IntegerValue);
            Assert.Equal(20, ((LocationPoint)placed.Location).Point.X, 6);
        }

        [Fact]
        public void FamilyBrowserListsOnlyTheBrowsableCategoriesOfTheSelection()
        {
            var host = Host.Open();
            // A wall (no family category of the browser) and the desk: only the desk's category is listed.
            host.Select(new[] { 30, 54 });
            string message;
            List<string> types = null;
            Ui.Answer(f =>
            {
                // The row texts are copied inside the handler because the form is closed before
                // the assertions run.
                types = f.Find<ListView>("familyTypesListView").Items.Cast<ListViewItem>().Select(i => i.Text).ToList();
                f.Close();
            }, () => host.Press("FamilyBrowser", out message));
            Assert.Contains("1200 x 600", types);
            Assert.DoesNotContain("900 x 2100", types);
        }

        [Fact]
        public void FamilyBrowserEditSavesTheFamilyForEditing()
        {
            RevitHost.HostSession host = Host.Open();
            // Deleting first means the File.Exists check at the end proves this run wrote the
            // file; File.Delete does nothing when the file is missing.
            string file = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.ApplicationData.GetFilePath("Desk.rfa");
            File.Delete(file);
            string message;
            // Message boxes are closed and their text recorded, so an error box cannot block the
            // run, and an empty list proves none appeared.
            List<string> messages = Ui.AnswerClosingMessages(f =>
            {
                ChooseType(f, "1200 x 600");
                f.Find<Button>("buttonEditFamily").PerformClick();
            }, () => host.Press("FamilyBrowser", out message));
            Assert.Empty(messages);
            Assert.True(File.Exists(file));
        }
    }
}
