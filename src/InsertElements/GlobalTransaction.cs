/*
 * Holds one shared Revit Transaction, assigned through the static property, so callers anywhere
 * can start, commit or roll it back. Each call does nothing when no transaction is set, and any
 * exception it throws is swallowed.
 */
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements
{
    public static class GlobalTransaction
    {
        private static Transaction _transaction;

        public static Transaction Transaction { get { return _transaction; } set { _transaction = value; } }

        public static void StartTransaction()
        {
            if (_transaction != null)
            {

                try
                {
                    _transaction.Start();
                }
                catch
                {
                    return;
                }
            }

        }

        public static void CommitTransaction()
        {
            if (_transaction != null)
            {

                try
                {
                    _transaction.Commit();
                    // Restarting right after the commit keeps a transaction open for the next
                    // batch of changes.
                    _transaction.Start();
                }
                catch
                {
                    return;
                }
            }
        }
            

        public static void RollBackTransaction()
        {
            if (_transaction != null)
                try
                {
                    // No restart follows here, so StartTransaction must run again before further
                    // changes.
                    _transaction.RollBack();

                }
                catch { return; }
            
        }
    }
}
