using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Calculate.Heating
{
    public partial class RadiatorParameters
    {
        /// <summary>
        /// Number of the space (else the room) the radiator stands in; null when it stands in
        /// none.
        /// </summary>
        private static string GetSpaceNumber(FamilyInstance radiator)
        {
            SpatialElement spatialElement = MyElement.GetSpatialElement(radiator);
            return spatialElement == null ? null : spatialElement.Number;
        }
    }
}
