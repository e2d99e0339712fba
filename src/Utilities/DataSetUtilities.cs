/*
 * Static helpers for ADO.NET DataSet, DataTable and DataView. They build RowFilter and Sort
 * expressions from field/value pairs, run filtered lookups, add relations, check table structure
 * and read values in a null-tolerant way. Filter text is built by string concatenation: column
 * names are wrapped in brackets, and string values are quoted after SqlEncode doubles their single
 * quotes. Several readers catch exceptions, log them through DebugUtilities and return a default
 * such as false, 0, null or an empty string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
    public class DataSetUtilities
    {
        #region AddRelation
        public static void AddRelation(ref System.Data.DataSet dsData, string relationName, string parentTableName, string parentColumnName, string childTableName,
            string childColumnName)
        {
            DataColumn oParentDataColumn;
            DataColumn oChildDataColumn;
            // Tables and columns are looked up by name, so a missing table yields null and a
            // NullReferenceException. By default the relation is created with constraints, so
            // adding it can fail when the existing data breaks them.
            oParentDataColumn = dsData.Tables[parentTableName].Columns[parentColumnName];
            oChildDataColumn = dsData.Tables[childTableName].Columns[childColumnName];
            DataRelation parentChildRelation = new DataRelation(relationName, oParentDataColumn, oChildDataColumn);
            dsData.Relations.Add(parentChildRelation);
        }
        #endregion AddRelation

        #region GetString4RowFilter
        /// <summary>
        /// Joins one condition per tag with AND, walking the list from last to first, and
        /// Substring(5) strips the leading " AND ". Tags [(A, 1), (B, "x")] give "[B]='x' AND
        /// [A]=1". An empty list makes Substring throw, which is caught and returns "".
        /// </summary>
        public static string GetString4RowFilter(List<PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.BidBrowserTreeViewTag> list)
        {
            try
            {
                string s = "";
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    BidBrowserTreeViewTag bidBrowserTreeViewTag = list[i];
                    s += " AND " + DataSetUtilities.GetString4RowFilter(bidBrowserTreeViewTag.FieldName, bidBrowserTreeViewTag.FieldValue);
                }
                s = s.Substring(5);
                return s;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Uses the same reverse order as the filter string but returns key/value text pairs. If a
        /// tag's value is null, ToString throws and the pairs collected before it are returned.
        /// </summary>
        public static List<KeyValue> GetKeyValueList4RowFilter(List<PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.BidBrowserTreeViewTag> list)
        {
            List<KeyValue> rtnList = new List<KeyValue>();
            try
            {
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    BidBrowserTreeViewTag bidBrowserTreeViewTag = list[i];

                    rtnList.Add(new KeyValue(bidBrowserTreeViewTag.FieldName, bidBrowserTreeViewTag.FieldValue.ToString()));

                }

                return rtnList;
            }
            catch
            {
                return rtnList;
            }
        }

        /// <summary>
        /// Null and DBNull become an "is null" test, and strings become a quoted equality. For
        /// numbers, 2.5 gives [W]=2.5 whatever the user's decimal separator, and true gives
        /// [F]=True. Any other type, such as long or DateTime, gives an empty string.
        /// </summary>
        public static string GetString4RowFilter(string field, object value)
        {
            if (value is System.DBNull || value == null)
            {
                return "[" + field + "] is null";
            }

            else if (value is string)
            {
                return "[" + field + "]='" + SqlEncode(value.ToString()) + "'";
            }

            else if (value is double || value is int || value is bool)
            {
                // Numbers and bools are unquoted and formatted with the invariant culture.
                return "[" + field + "]=" + SqlEncode(System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)) + "";
            }

            return "";
        }


        /// <summary>
        /// Doubling each single quote keeps the text one literal inside a filter, so O'Neil becomes
        /// O''Neil; a null string throws.
        /// </summary>
        public static string SqlEncode(string str)
        {
            return str.Replace("'", "''");

        }
        #endregion GetString4RowFilter

        #region GetSortString4DataView
        /// <summary>
        /// Produces "[A], [B]" for ["A", "B"]. An empty list makes Substring(2) throw, which is
        /// logged and answered with an empty string.
        /// </summary>
        public static string GetSortString4DataView(List<string> list)
        {
            string oString = "";
            try
            {
                foreach (string str in list)
                    oString += ", [" + str + "]";
                oString = oString.Substring(2);
                return oString;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(@"GetSortString4DataView(List<string> list) ", ex);
            }
            return string.Empty;
        }
        #endregion GetSortString4DataView

        #region GetMissingColumns
        /// <summary>
        /// Returns, in list order and keeping duplicates, each name from list that matches no
        /// column name exactly under case-sensitive comparison.
        /// </summary>
        public static List<string> GetMissingColumns(System.Data.DataTable dataTable, List<string> list)
        {
            List<string> rtrnList = new List<string>();
            foreach (string name in list)
            {
                bool flag = false;
                foreach (DataColumn column in dataTable.Columns)
                {
                    if (name == column.ColumnName)
                    {
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                    rtrnList.Add(name);
            }

            return rtrnList;

        }
        #endregion GetMissingColumns

        #region UpdateAllDoubleRows
        /// <summary>
        /// For every source row, each target row with the same key value gets the source's read
        /// column written into its write column.
        /// </summary>
        public static void UpdateAllDoubleRows(ref System.Data.DataTable dtFrom, ref System.Data.DataTable dtTo, string sKeyColumn, string sReadColumn, string sWriteColumn, int iPrecision)
        {
            DataView oDataView = dtTo.DefaultView;
            foreach (DataRow oDataRow in dtFrom.Rows)
            {
                // The key value is appended unquoted and the column name unbracketed, so this
                // suits numeric keys and plain column names; key 7 gives the filter Id=7.
                oDataView.RowFilter = sKeyColumn + "=" + oDataRow[sKeyColumn];
                foreach (DataRowView oDataRowView in oDataView)
                {
                    // A negative precision copies the raw value. Otherwise the value's text is
                    // parsed as a double with the current culture and rounded, so 3.14159 with
                    // precision 2 becomes 3.14.
                    if (iPrecision < 0)
                        oDataRowView.Row[sWriteColumn] = oDataRow[sReadColumn];
                    else
                        oDataRowView.Row[sWriteColumn] = System.Math.Round(double.Parse(oDataRow[sReadColumn].ToString()), iPrecision);
                }
            }
            // DefaultView belongs to dtTo and is shared with anything bound to it, so the filter
            // is cleared to show all rows again.
            oDataView.RowFilter = "";
        }
        #endregion UpdateAllDoubleRows

        #region GetDataView
        public static DataView GetDataView(DataTable dataTable, string @fieldName, string fieldValue)
        {
            // The match is a string comparison on one column, and CurrentRows leaves out deleted
            // rows.
            DataView oView = new DataView(
                dataTable,
                "[" + fieldName + "]='" + SqlEncode(fieldValue) + "'",
                "",
                DataViewRowState.CurrentRows);

            return oView;
        }
        #endregion GetDataView

        #region GetValueObject
        public static object GetValueObject(DataTable dataTable, string fieldName, string fieldValue, string valueField)
        {
            DataView oView;
            object oV;
            try
            {
                oView = GetDataView(dataTable, fieldName, fieldValue);
                // Returns the value only when exactly one current row matches; no match, several
                // matches or an error such as an unknown valueField all give null.
                if (oView.Count == 1)
                {
                    oV = oView[0][valueField];
                    return oV;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(@" aaaa  ", ex);
            }
            return null;
        }
        #endregion GetValueObject

        #region GetDataView
        public static DataView GetDataView(DataTable dataTable, string[] fieldNames, string[] fieldValues)
        {
            string sFilter = "";
            // Pairs fieldNames and fieldValues by index and joins the equalities with AND. Both
            // arrays need the same length and at least one entry; with none, Substring(5) throws
            // and nothing here catches it.
            for (int i = 0; i < fieldNames.Length; i++)
            {
                string fieldName = fieldNames[i];
                string fieldValue = fieldValues[i];
                sFilter += " AND [" + fieldName + "]='" + SqlEncode(fieldValue) + "'";
            }
            sFilter = sFilter.Substring(5);
            DataView oView = new DataView(
                dataTable,
                sFilter,
                "",
                DataViewRowState.CurrentRows);

            return oView;
        }
        #endregion GetDataView

        #region GetValueBool
        public static bool GetValueBool(System.Data.DataRow dataRow, string fieldName)
        {
            try
            {
                // DBNull reads as false. A missing column or a non-bool value makes the lookup or
                // the cast throw, which is logged and also gives false.
                if (dataRow[fieldName] is System.DBNull)
                    return false;
                else
                    return (bool)dataRow[fieldName];
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(@" GetValueBool(DataRow dataRow, string fieldName)  ", ex);
            }
            return false;
        }
        #endregion GetValueBool

        #region CheckDataTableStructure
        public static bool CheckDataTableStructure(DataTable dataTable1, DataTable dataTable2)
        {
            try
            {
                // The tables match when name, column count and CaseSensitive agree and every
                // column name of the first exists in the second; column types and column order are
                // not compared.
                if (dataTable1.TableName != dataTable2.TableName)
                    return false;
                if (dataTable1.Columns.Count != dataTable2.Columns.Count)
                    return false;
                if (dataTable1.CaseSensitive != dataTable2.CaseSensitive)
                    return false;
                foreach (DataColumn dataColumn in dataTable1.Columns)
                {
                    if (!dataTable2.Columns.Contains(dataColumn.ColumnName))
                        return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(@" CheckDataTableStructure(DataTable dataTable1, DataTable dataTable2)  ", ex);
            }
            return false;
        }
        #endregion CheckDataTableStructure

        #region GetValueDouble
        public static double GetValueDouble(DataRowView drv, string fieldName)
        {
            try
            {
                // DBNull reads as 0. Strings are converted with the current culture, and a failed
                // conversion is logged and also gives 0.
                if (drv.Row[fieldName] is System.DBNull)
                    return 0;
                else
                    return System.Convert.ToDouble(drv.Row[fieldName]);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(@" aaaa  ", ex);
            }
            return 0;
        }
        #endregion GetValueDouble

        #region GetDataTable4DataSource
        public static System.Data.DataTable GetDataTable4DataSource()
        {
            // Builds a table for binding lists; Columns.Add by name alone creates string columns.
            System.Data.DataTable rtnTable = new System.Data.DataTable();
            rtnTable.Columns.Add("Value");
            rtnTable.Columns.Add("Display");
            return rtnTable;
        }
        #endregion GetDataTable4DataSource

    }
}
