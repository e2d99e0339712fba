/*
 * Holds the identifiers of the extensible storage schema used for wall join data: its GUID, field
 * name and schema name; SchemaGuid is a writable static field, unlike the two constants.
 */
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands
{
    public class WallJoinsGlobalParameters
    {
        public static string SchemaGuid = "2842CC65-885D-454D-91F5-79B5AACCC518";
        public const string SchemaField = "WallJoinsInformation";
        public const string SchemaName = "WallJoinsSchema";
    }
}
