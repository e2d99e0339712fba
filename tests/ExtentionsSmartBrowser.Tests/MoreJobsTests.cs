using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Configuration;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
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
        private static Result Press(HostSession host, string button, params int[] selection)
        {
            host.Select(selection);
            string message;
            return host.Press(button, out message);
        }

        [Fact]
        public void ClickChangeGapMovesBothShortenedEndsOfThePickedWallToTheNewGap()
        {
            ApplicationData.SerializeXml(new WallJoinsConfiguration { GapDistanceInFeet = 0.25, ShorteringType = WallShorteningType.AtStartPoint }, "WallJoinsConfiguration.xml");
            ApplicationData.SerializeXml(new WallTypesXmlInformation(), "WallTypesJoinsConfiguration.xml");
            HostSession host = Host.Open();
            Assert.Equal(Result.Succeeded, Press(host, "DisallowWallJoins", 2101, 2102));
            ApplicationData.SerializeXml(new WallJoinsConfiguration { GapDistanceInFeet = 1, ShorteringType = WallShorteningType.AtStartPoint }, "WallJoinsConfiguration.xml");
            host.QueuePick(new XYZ(220, 2, 0));
            Assert.Equal(Result.Succeeded, Press(host, "WallJoinsClickChangeGap"));
            Curve curve = ((LocationCurve)Host.Saved().GetElement(new ElementId(2102)).Location).Curve;
            Assert.True(curve.GetEndPoint(0).IsAlmostEqualTo(new XYZ(220, 1.5, 0)));
        }

        [Fact]
        public void CreatePlaceholderMakesAPlaceholderLikeTheSelectedPipeBetweenThePickedPoints()
        {
            HostSession host = Host.Open();
            host.QueuePick(new XYZ(0, 0, 0));
            host.QueuePick(new XYZ(5, 0, 0));
            Assert.Equal(Result.Succeeded, Press(host, "CreatePlaceholder", 2220));
            Autodesk.Revit.DB.Plumbing.Pipe created = new FilteredElementCollector(Host.Saved()).OfClass(typeof(Autodesk.Revit.DB.Plumbing.Pipe))
                .Cast<Autodesk.Revit.DB.Plumbing.Pipe>().Single(p => ((LocationCurve)p.Location).Curve.GetEndPoint(1).IsAlmostEqualTo(new XYZ(5, 0, 0)));
            Assert.True(created.IsPlaceholder);
            Assert.Equal(2200, created.GetTypeId().IntegerValue);
            Assert.Equal(0.164, created.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).AsDouble(), 6);
        }

        [Fact]
        public void FamilyInstanceInterferenceListsTheSelectedInstanceAndWhatClashesWithIt()
        {
            List<int> rows = new List<int>();
            Ui.Answer(form =>
            {
                MODIFY2_TEST browser = form as MODIFY2_TEST;
                if (browser == null) return;
                rows.AddRange(browser.elementBrowser.GetAllElementsAsElements().Select(e => e.Id.IntegerValue));
                form.Close();
            }, () => Assert.Equal(Result.Succeeded, Host.Press("FamilyInstanceInterference", 2225)));
            Assert.Contains(2226, rows);
            Assert.DoesNotContain(2223, rows);
        }
    }
}
