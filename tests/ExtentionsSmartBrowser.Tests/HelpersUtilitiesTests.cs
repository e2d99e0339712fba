/*
 * Checks utility helpers on the example model: copying a view's assembly link, transaction failure
 * options, the library path chosen by unit system, and polyloop splitting, perimeter and drawing
 * on window 51's analytical opening. It also checks prompted selection with a parameter check and
 * filtering a selection by category. Most tests open a fresh model through Host.Open, and
 * committed results are read back from Host.Saved.
 */
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using RevitHost;
using Xunit;
using static ExtentionsSmartBrowser.Tests.Host;

namespace ExtentionsSmartBrowser.Tests
{
    /// <summary>The helpers of Utilities that no job calls: assemblies, failure handling, library paths, polyloops, selection.</summary>
    public class HelpersUtilitiesTests
    {
        [Fact]
        public void CopyAssemblyInstanceIdJoinsTheSourceViewsAssembly()
        {
            Document doc = Host.Open().Document;
            View destination = (View)E(doc, 4);
            using (Transaction t = doc.Transaction())
            {
                // View 4 takes view 9501's assembly instance. The following call with a null
                // source leaves it unchanged, so 9500 is saved.
                AssemblyInstanceUtilities.CopyAssemblyInstanceId((View)E(doc, 9501), ref destination);
                AssemblyInstanceUtilities.CopyAssemblyInstanceId(null, ref destination);
                t.Commit();
            }
            Assert.Equal(9500, ((View)E(Host.Saved(), 4)).AssociatedAssemblyInstanceId.IntegerValue);
        }

        [Fact]
        public void SetFailureHandlingSetsThePreprocessorAndClearsAfterRollback()
        {
            Transaction t = new Transaction(Host.Open().Document, "test");
            CantReplaceWarningSwallower swallower = new CantReplaceWarningSwallower();
            // The transaction is passed by ref and gets the swallower as its failures
            // preprocessor, with ClearAfterRollback turned on.
            FailureHandlingUtilities.SetFailureHandling(ref t, swallower);
            Assert.Same(swallower, t.GetFailureHandlingOptions().FailuresPreprocessor);
            Assert.True(t.GetFailureHandlingOptions().ClearAfterRollback);
        }

        [Fact]
        public void GetLibraryPathAddsTheUnitSystemsFolder()
        {
            HostSession host = Host.Open();
            // A metric model gets the "Metric Library" folder under the given root, with a
            // trailing backslash.
            Assert.Equal(Path.Combine("lib", "Metric Library") + "\\", LibraryUtilities.GetLibraryPath(host.Document, "lib"));
            string imperial = Path.GetTempFileName();
            // The copy adds units="Imperial" to the model element, so the same root gets "Imperial
            // Library".
            File.WriteAllText(imperial, File.ReadAllText(host.Document.PathName).Replace("<Model title=\"Example\"", "<Model title=\"Example\" units=\"Imperial\""));
            Assert.Equal(Path.Combine("lib", "Imperial Library") + "\\", LibraryUtilities.GetLibraryPath(host.Open(imperial), "lib"));
            File.Delete(imperial);
        }

        private static Polyloop WindowLoop(Document doc)
        {
            // An energy analysis model is built, and the opening hosted by element 51 is taken.
            // Single throws if there is not exactly one.
            return EnergyAnalysisDetailModel.Create(doc, new EnergyAnalysisDetailModelOptions()).GetAnalyticalOpenings()
                .Single(o => o.OriginatingElementId.HostElementId.IntegerValue == 51).GetPolyloop();
        }

        [Fact]
        public void PolyloopHelpersSplitTheTopEdgeMeasureAndDrawTheClosedLoop()
        {
            Document doc = Host.Open().Document;
            using (Transaction t = doc.Transaction())
            {
                // Window 51's opening: bottom, right, top, left edges, each longer than 1 ft.
                Polyloop loop = WindowLoop(doc);
                PolyloopUtilities.PolyloopData data = PolyloopUtilities.GetPolyloopData(doc.Application, loop);
                // Edge 2, the top edge, is the only upper curve, and the other three edges stay
                // separate.
                Assert.Equal(new[] { 2 }, data.UpperCurves.Select(c => c.Index));
                Assert.Equal(new[] { 0, 1, 3 }, data.OtherCurves.Select(c => c.Index));
                // The perimeter is twice the sum of the two side lengths, about 17.7165 ft.
                Assert.Equal(2 * (3.9370078740157477 + 4.921259842519685), PolyloopUtilities.GetPerimeter(loop), 9);

                var lines = PolyloopUtilities.DrawPolyline(doc, loop);
                Assert.Equal(4, lines.Count);
                // The fourth line ends at the loop's first point, so the drawn loop is closed and
                // its lengths add up to the perimeter.
                Assert.True(lines[3].GeometryCurve.get_EndPoint(1).IsAlmostEqualTo(loop.GetPoints()[0]));
                Assert.Equal(PolyloopUtilities.GetPerimeter(loop), lines.Sum(l => l.GeometryCurve.Length), 9);

                // Short edges are merged into one group, so a small opening's top is its whole loop.
                E(doc, 51).get_Parameter(BuiltInParameter.WINDOW_WIDTH).Set(0.6);
                E(doc, 51).get_Parameter(BuiltInParameter.WINDOW_HEIGHT).Set(0.9);
                data = PolyloopUtilities.GetPolyloopData(doc.Application, WindowLoop(doc));
                // After the resize all four edges count as upper curves.
                Assert.Equal(new[] { 0, 1, 2, 3 }, data.UpperCurves.Select(c => c.Index));
                Assert.Empty(data.OtherCurves);
            }
        }

        [Fact]
        public void PromptWithParameterCheckRepeatsUntilTheElementOrItsTypeMatches()
        {
            HostSession host = Host.Open();
            // Pick 50 fails the type-comments check, so the prompt repeats, and 9503 is returned.
            host.QueuePick(50);
            host.QueuePick(9503);
            Assert.Equal(9503, SelectionUtils.PromptUserToSelectInModelWithParameterCheck(host.CommandData, ObjectType.Element, null, "", BuiltInParameter.ALL_MODEL_TYPE_COMMENTS, "LINTEL").Id.IntegerValue);
            host.QueuePick(50);
            // Pick 50 fails the mark check, and 51 with mark "w1" is returned.
            host.QueuePick(51);
            Assert.Equal(51, SelectionUtils.PromptUserToSelectInModelWithParameterCheck(host.CommandData, ObjectType.Element, null, "", BuiltInParameter.ALL_MODEL_MARK, "w1").Id.IntegerValue);
            // With no pick left in the queue, the prompt ends with null.
            Assert.Null(SelectionUtils.PromptUserToSelectInModelWithParameterCheck(host.CommandData, ObjectType.Element, null, "", BuiltInParameter.ALL_MODEL_MARK, "w1"));
        }

        [Fact]
        public void FilterOutElementsFromSelectionKeepsTheListedCategories()
        {
            HostSession host = Host.Open();
            host.Select(new[] { 51, 30, 50, 52 });
            int[] categories = { (int)BuiltInCategory.OST_Windows, (int)BuiltInCategory.OST_Walls };
            // Element 50 is neither a window nor a wall and is dropped. The others keep their
            // selection order.
            Assert.Equal(new[] { 51, 30, 52 }, SelectionUtils.FilterOutElementsFromSelection(host.CommandData, categories).Select(e => e.Id.IntegerValue));
        }
    }
}
