using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertBeam
{
    public class Util
    {
        /// <summary>
        /// Width and height of an opening family instance (window, door, curtain panel), read from
        /// the instance and else from its type: the built-in window size first, then the family
        /// size, then the parameters named "Width" and "Height". A size that is not found leaves
        /// the value as it was.
        /// </summary>
        public static void GetWidthAndHeight(FamilyInstance familyInstance, ref double width, ref double height)
        {
            if (familyInstance == null)
            {
                return;
            }
            double? w = ElementInfoCS.GetParameterValueAsDoubleNullable(familyInstance, BuiltInParameter.WINDOW_WIDTH)
                ?? ElementInfoCS.GetParameterValueAsDoubleNullable(familyInstance, BuiltInParameter.FAMILY_WIDTH_PARAM)
                ?? ElementInfoCS.GetParameterValueAsDoubleNullable(ElementInfoCS.GetParameter(familyInstance, "Width"));
            double? h = ElementInfoCS.GetParameterValueAsDoubleNullable(familyInstance, BuiltInParameter.WINDOW_HEIGHT)
                ?? ElementInfoCS.GetParameterValueAsDoubleNullable(familyInstance, BuiltInParameter.FAMILY_HEIGHT_PARAM)
                ?? ElementInfoCS.GetParameterValueAsDoubleNullable(ElementInfoCS.GetParameter(familyInstance, "Height"));
            if (w.HasValue)
            {
                width = w.Value;
            }
            if (h.HasValue)
            {
                height = h.Value;
            }
        }
    }
}
