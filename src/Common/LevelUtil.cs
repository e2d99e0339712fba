using System;
using System.Linq;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    public class LevelUtil
    {
        /// <summary>
        /// The level the element stands on, or its host's; an empty string when it has none.
        /// </summary>
        public static string GetLevelName(Element element)
        {
            Level level = ElementInfoCS.GetLevel(element);
            return level == null ? string.Empty : level.Name;
        }

        /// <summary>
        /// The level at that elevation; when none is there and lookForNearest is set, the nearest level
        /// (with onlyBelow, the nearest one below). Without lookForNearest only a level at that
        /// elevation counts.
        /// </summary>
        public static Level GetLevelByElevation(double elevation, bool lookForNearest, Document document, bool onlyBelow)
        {
            var levels = new FilteredElementCollector(document).OfClass(typeof(Level)).Cast<Level>().ToList();
            Level atElevation = levels.FirstOrDefault(l => Math.Abs(l.Elevation - elevation) < 1e-6);
            if (atElevation != null || !lookForNearest)
            {
                return atElevation;
            }
            return levels.Where(l => !onlyBelow || l.Elevation < elevation).OrderBy(l => Math.Abs(l.Elevation - elevation)).FirstOrDefault();
        }
    }
}
