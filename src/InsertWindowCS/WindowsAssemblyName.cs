namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertWindowCS
{
    /// <summary>
    /// The ElementId parameter of window types and instances that links a window to its assembly
    /// type (a sill or frame family of the windows category).
    /// </summary>
    public class WindowsAssemblyName
    {
        public static string AssemblyParameterName
        {
            get { return "Window Assembly"; }
        }
    }
}
