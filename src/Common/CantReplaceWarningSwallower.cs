using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    /// <summary>
    /// Failure preprocessor of the replace transactions: the warnings Revit gives while an element is
    /// replaced (e.g. that an instance cannot be cut or joined) are not shown to the user.
    /// </summary>
    public class CantReplaceWarningSwallower : IFailuresPreprocessor
    {
    }
}
