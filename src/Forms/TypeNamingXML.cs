namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms
{
    /// <summary>
    /// The per-user files that keep the last type naming (NewTypeNaming) of windows and doors, and the
    /// marker written into all three parts when the default size-based names are to be used.
    /// </summary>
    public class TypeNamingXML
    {
        public static string WindowsTypeNamingFile
        {
            get { return "WindowsTypeNaming.xml"; }
        }

        public static string DoorsTypeNamingFile
        {
            get { return "DoorsTypeNaming.xml"; }
        }

        public static string DefaultString
        {
            get { return "<default>"; }
        }
    }
}
