/*
 * Checks the add-in as a whole: each ribbon button must name a class in the commands assembly, and
 * commands are checked on hosted families, on a thrown exception and on an empty selection.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace ExtentionsSmartBrowser.Tests
{
    public class StartTests
    {
        [Fact]
        public void EveryButtonNamesACommandOfTheAddIn()
        {
            var buttons = Host.Open().Buttons.ToList();
            Assert.Contains(buttons, b => b.Name == "TotalMass");
            foreach (var b in buttons)
            {
                // Each button's class name is looked up in App's assembly, and the name is shown
                // when the lookup fails.
                Assert.True(typeof(PelreLia.Revit.BID.ExtentionsSmartBrowser.Commands.App).Assembly.GetType(b.ClassName) != null, b.ClassName);
            }
        }

        [Fact]
        public void ConvertToFaceBasedConvertsOnlyHostedFamilies()
        {
            Assert.Equal(Result.Succeeded, Host.Press("ConvertToFaceBased", 53, 54));
            Document saved = Host.Saved();
            // Of the families behind instances 53 and 54, family 44 becomes face-based while 46
            // keeps no hosting.
            Assert.Equal((int)FamilyHostingBehavior.Face, saved.GetElement(new ElementId(44)).get_Parameter(BuiltInParameter.FAMILY_HOSTING_BEHAVIOR).AsInteger());
            Assert.Equal((int)FamilyHostingBehavior.None, saved.GetElement(new ElementId(46)).get_Parameter(BuiltInParameter.FAMILY_HOSTING_BEHAVIOR).AsInteger());
        }

        [Fact]
        public void ACommandThatThrowsFailsWithTheExceptionsMessageAndLeavesNoTransactionOpen()
        {
            RevitHost.HostSession host = Host.Open();
            host.Select(new[] { 2220 });
            host.QueuePick(new XYZ(401, 12, 8.5));
            // The same point is picked twice, so the command lacks two different points and must
            // fail with its message.
            host.QueuePick(new XYZ(401, 12, 8.5));
            string message;
            Assert.Equal(Result.Failed, host.Press("CreatePlaceholder", out message));
            Assert.Equal("A pipe type, a level and two different points are needed.", message);
            // IsModifiable being false shows that no transaction was left open after the failure.
            Assert.False(host.Document.IsModifiable);
        }

        [Fact]
        public void ACommandWithNothingSelectedChangesNothing()
        {
            Assert.Equal(Result.Cancelled, Host.Press("TotalMass"));
            // With nothing selected, the command is cancelled and element 30's Total Mass stays 0.
            Assert.Equal(0, Host.Saved().Value(30, "Total Mass"));
        }
    }
}
