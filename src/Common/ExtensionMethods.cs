/*
 * Adds a DataColumnCollection lookup that can match column names by exact case.
 */
using System.Data;
using System.Diagnostics.CodeAnalysis;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    public static class ExtensionMethods
    {
        public static bool Contains(this DataColumnCollection dcc, string columnName, bool caseSensitive)
        {
            if (caseSensitive)
            {
                // Uses an ordinal == comparison, so "Name" does not match "name". The other branch
                // uses the collection's own Contains, which ignores case.
                foreach (DataColumn col in dcc)
                    if (col.ColumnName == columnName) return true;
                return false;
            }
            return dcc.Contains(columnName);
        }
    }
}
