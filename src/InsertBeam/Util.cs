using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertBeam
{
    class Util
    {
        /// <summary>
        /// Width and height of a door or window (or any family instance): the instance's own
        /// width and height parameters, else its type's. A value that neither has keeps what the
        /// caller passed in.
        /// </summary>
        public static void GetWidthAndHeight(FamilyInstance element, ref double width, ref double height)
        {
            width = GetSize(element, BuiltInParameter.WINDOW_WIDTH, BuiltInParameter.FAMILY_WIDTH_PARAM, width);
            height = GetSize(element, BuiltInParameter.WINDOW_HEIGHT, BuiltInParameter.FAMILY_HEIGHT_PARAM, height);
        }

        private static double GetSize(FamilyInstance element, BuiltInParameter parameter, BuiltInParameter familyParameter, double value)
        {
            foreach (Element e in new Element[] { element, element.Symbol })
            {
                if (e == null)
                    continue;
                Parameter p = e.get_Parameter(parameter) ?? e.get_Parameter(familyParameter);
                if (p != null && p.StorageType == StorageType.Double)
                    return p.AsDouble();
            }
            return value;
        }
    }
}
