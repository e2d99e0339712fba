/*
 * Converts the given family to a face-hosted family through Revit's FamilyUtils, but only when
 * FamilyUtils reports it can be converted; otherwise nothing happens.
 */
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.WallBasedToFaceBased
{
    public class WallBasedToFaceBased
    {
        public static void ConvertToFaceBased(Document document, Family family)
        {
            ElementId familyId = family.Id;
            if (FamilyUtils.FamilyCanConvertToFaceHostBased(document, familyId))
            {
                FamilyUtils.ConvertFamilyToFaceHostBased(
                document, familyId);
            }
        }
    }
}
