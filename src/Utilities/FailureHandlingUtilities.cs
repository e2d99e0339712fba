/*
 * Attaches a failures preprocessor to a Revit transaction and asks that failures be cleared after
 * rollback, by reading the transaction's failure handling options, changing them and setting them
 * back on it.
 */
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
    public class FailureHandlingUtilities
    {
        /// <summary> Set failure handling </summary>
        /// <param name="_transaction"></param>
        /// <param name="preprocessor"></param>
        public static void SetFailureHandling(ref Transaction _transaction, IFailuresPreprocessor preprocessor)
        {
            FailureHandlingOptions failOpt = _transaction.GetFailureHandlingOptions();
            failOpt.SetFailuresPreprocessor(preprocessor);
            failOpt.SetClearAfterRollback(true);

            _transaction.SetFailureHandlingOptions(failOpt);
        }
    }
}
