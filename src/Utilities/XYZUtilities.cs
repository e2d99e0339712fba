/*
 * Removes from a point list every point that is almost equal to any point in a second list.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
    public static class XYZUtilities
    {
        /// <summary>
        /// Each point to remove deletes every near-equal match, duplicates included, using the
        /// default tolerance of IsAlmostEqualTo.
        /// </summary>
        public static void RemoveFromList(ref List<XYZ> points, List<XYZ> pointsToRemove)
        {
            foreach (XYZ pToRemove in pointsToRemove)
            {
                points.RemoveAll(x => x.IsAlmostEqualTo(pToRemove));
            }
        }
    }
}
