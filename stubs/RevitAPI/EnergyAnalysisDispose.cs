// Stand-in for Revit's API: releasing a transient energy analysis model (its openings go with it).
namespace Autodesk.Revit.DB.Analysis
{
    public partial class EnergyAnalysisDetailModel : System.IDisposable
    {
        public void Dispose()
        {
            openings.Clear();
        }
    }
}
