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
        /// The level at that elevation; when none is there, the nearest level below (or, with
        /// searchBelow false, above); with exact only a level at that elevation counts.
        /// </summary>
        public static Level GetLevelByElevation(double elevation, bool searchBelow, Document document, bool exact)
        {
            var levels = new FilteredElementCollector(document).OfClass(typeof(Level)).Cast<Level>().ToList();
            Level atElevation = levels.FirstOrDefault(l => Math.Abs(l.Elevation - elevation) < 1e-6);
            if (atElevation != null || exact)
            {
                return atElevation;
            }
            return searchBelow
                ? levels.Where(l => l.Elevation < elevation).OrderByDescending(l => l.Elevation).FirstOrDefault()
                : levels.Where(l => l.Elevation > elevation).OrderBy(l => l.Elevation).FirstOrDefault();
        }
    }
}
