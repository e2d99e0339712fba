/*
 * Two static classes each hold a settings XML file name with a default value. Because the fields
 * are static, the setter changes the name for every later reader in the process.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    public static class XMLFamilySearchContolFileName
    {
        private static string _xmlFileName = "FamilySearchContolSettings.xml";
        public static string XmlFileName
        {
            get { return _xmlFileName; }
            set { _xmlFileName = value; }
        }
    }

    public static class XMLFamilyAssemblySearchContolFileName
    {
        private static string _xmlFileName = "FamilySearchAssemblyContolSettings.xml";
        public static string XmlFileName
        {
            get { return _xmlFileName; }
            set { _xmlFileName = value; }
        }
    }
}
