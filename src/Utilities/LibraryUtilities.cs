/*
 * Picks a library subfolder from the document's display unit system and joins it to a base
 * location.
 */
using System.IO;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
    public static class LibraryUtilities
    {  
        public static string GetLibraryPath(Document doc, string libraryLocaton)
        {
            string libraryPath = string.Empty;
            string defFolder = GetLibraryFolderName(doc);
            // Example: "Lib" with a metric document gives "Lib\Metric Library\". For other unit
            // systems the folder name is empty, and the result is the base path plus a trailing
            // backslash.
            libraryPath = Path.Combine(libraryLocaton, defFolder) + "\\";
            return libraryPath;
        }

        public static string GetLibraryFolderName(Document doc)
        {
            string defFolder = string.Empty;
            DisplayUnit unit = doc.DisplayUnitSystem;
            switch (unit)
            {
                case DisplayUnit.METRIC:
                    defFolder = "Metric Library";
                    break;
                case DisplayUnit.IMPERIAL:
                    defFolder = "Imperial Library";
                    break;
                // Any other unit system leaves the name empty.
                default:
                    break;
            }
            return defFolder;
        }
    }
}
