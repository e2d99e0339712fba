/*
 * Parses a tab-separated text file into a list of rows, each row a dictionary from column name to
 * a typed value. The first line holds unique column names, the second a type word for each column
 * (string, integer, double, decimal or boolean), and every later line is a data row converted
 * according to those types. A failure reading the file, a bad header or type line, or a missing
 * required header makes the whole result null. A data row that lacks a required value is dropped
 * and the other rows are kept.
 */
using Autodesk.Revit.DB;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
        public class MyCSV
        {

                /// <summary>
                /// Returns null if the file cannot be opened or read, and the exception is
                /// discarded. Every name in requiredColumns must appear in the header, and each of
                /// them needs a value in a row for that row to be kept.
                /// </summary>
                public static List<Dictionary<string, object>> ReadFile(string fileName, List<string> requiredColumns = null)
                {
                        string fileContents = null;
                        try
                        {
                                FileStream readStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                                // With detection on, a byte order mark selects the encoding;
                                // without one the reader falls back to UTF-8.
                                StreamReader @sr = new StreamReader(readStream, true); // Use preAmble
                                fileContents = @sr.ReadToEnd();
                                @sr.Close();
                                readStream.Close();
                        }
                        catch (Exception)
                        {
                                return null;
                        }
                        return ReadFileContents(fileContents, requiredColumns);
                }

                private static List<Dictionary<string, object>> ReadFileContents(string fileContents, List<string> requiredColumns = null)
                {
                        var result = new List<Dictionary<string, object>>();
                        // Lines are split only on CRLF, so a file with bare LF endings comes back
                        // as one line and fails the two-line check. A trailing CRLF leaves a last
                        // empty line, which becomes a row of nulls unless a required column
                        // rejects it.
                        var Lines = Regex.Split(fileContents, "\r\n");
                        // At least a header line and a type line are needed. A file with just
                        // those two lines yields an empty, non-null list.
                        if (Lines.Length < 2)
                        {
                                return null;
                        }
                        var headerColumns = ReadLineToHeader(Lines[0]);
                        if (headerColumns == null)
                        {
                                return null;
                        }

                        if (requiredColumns != null)
                        {
                                foreach (var rc in requiredColumns)
                                {
                                        if (!headerColumns.Contains(rc))
                                        {
                                                return null;
                                        }
                                }
                        }

                        // Example: the header Name and Count with the type line string and integer
                        // maps Name to string and Count to integer.
                        var typeDictionary = ReadLineToTypes(Lines[1], headerColumns);
                        if (typeDictionary == null)
                        {
                                return null;
                        }

                        // Data rows start at index 2 because the first two lines are the header
                        // and the types.
                        for (int i = 2; i <= Lines.Length - 1; i++)
                        {
                                string line = Lines[i];
                                var row = ReadLineToRow(line, headerColumns, typeDictionary, requiredColumns);
                                if (row != null)
                                {
                                        result.Add(row);
                                }

                        }
                        return result;
                }

                private static List<string> ReadLineToHeader(string line)
                {
                        var result = new List<string>();
                        // Names are trimmed before the duplicate check, so A and A padded with
                        // spaces clash and the header is rejected. An empty name is allowed, but
                        // only once.
                        var columns = Regex.Split(line, "\t");
                        for (int i = 0; i <= columns.Length - 1; i++)
                        {
                                string strValue = columns[i];
                                strValue = strValue.Trim();
                                if (!result.Contains(strValue))
                                {
                                        result.Add(strValue);
                                }
                                else
                                {
                                        return null;
                                }


                        }
                        return result;
                }

                private static Dictionary<string, string> ReadLineToTypes(string line, List<string> columnNames)
                {
                        var result = new Dictionary<string, string>();
                        var columns = Regex.Split(line, "\t");
                        // Runs to the longer of the type line and the header. Extra type cells are
                        // stored under generated names made of Untitled plus the index, and header
                        // columns with no type cell map to null.
                        for (int i = 0; i <= Math.Max(columns.Length - 1, columnNames.Count - 1); i++)
                        {
                                string columnName = null;
                                if (i < columnNames.Count)
                                {
                                        columnName = columnNames[i];
                                }
                                else
                                {
                                        columnName = "Untitled" + i;
                                }
                                string strValue = null;
                                if (i < columns.Length)
                                {
                                        // Lower-cased so that type words such as Integer or
                                        // INTEGER match the cases in ReadLineToRow.
                                        strValue = columns[i].Trim().ToLower();
                                }
                                if (string.IsNullOrEmpty(strValue))
                                {
                                        strValue = null;
                                }
                                result[columnName] = strValue;
                        }
                        return result;
                }

                private static Dictionary<string, object> ReadLineToRow(string line, List<string> columnNames, Dictionary<string, string> columnTypes, List<string> requiredColumns)
                {
                        var result = new Dictionary<string, object>();
                        var columns = Regex.Split(line, "\t");
                        // Runs to the longer of the row and the header. A short row gets null for
                        // its missing columns, and extra cells are stored under generated Untitled
                        // names.
                        for (int i = 0; i <= Math.Max(columns.Length - 1, columnNames.Count - 1); i++)
                        {
                                string columnName = null;
                                if (i < columnNames.Count)
                                {
                                        columnName = columnNames[i];
                                }
                                else
                                {
                                        columnName = "Untitled" + i;
                                }
                                string columnType = null;
                                // A generated name that is not in the type dictionary falls back
                                // to string. A column present with a null or unknown type matches
                                // no case below, so its value is always null.
                                if (columnTypes.ContainsKey(columnName))
                                {
                                        columnType = columnTypes[columnName];
                                }
                                else
                                {
                                        columnType = "string";
                                }
                                string strValue = null;
                                if (i < columns.Length)
                                {
                                        strValue = columns[i].Trim();
                                }
                                if (string.IsNullOrEmpty(strValue))
                                {
                                        strValue = null;
                                }

                                object value = null;
                                switch (columnType)
                                {
                                        case "string":
                                                if (strValue != null)
                                                {
                                                        // Strips only one pair of surrounding double quotes
                                                        // and keeps any inner quotes; for example, "ab" in
                                                        // quotes becomes ab.
                                                        if (strValue.Length >= 2 && strValue[0] == '"' && strValue[strValue.Length - 1] == '"')
                                                        {
                                                                strValue = strValue.Substring(1, strValue.Length - 2);
                                                        }
                                                }
                                                value = strValue;
                                                break;
                                        case "integer":
                                                {
                                                        var numberValue = PrepareNumericValue(strValue);
                                                        int intValue = 0;
                                                        // An empty cell or a value that does not parse
                                                        // leaves the value null, not zero, and the same
                                                        // holds for the double and decimal cases.
                                                        if (!int.TryParse(numberValue, out intValue))
                                                        {
                                                                break;
                                                        }

                                                        value = intValue;
                                                        break;
                                                }
                                        case "double":
                                                {
                                                        var numberValue = PrepareNumericValue(strValue);
                                                        double doubleValue = 0;
                                                        if (!double.TryParse(numberValue, out doubleValue))
                                                        {
                                                                break;
                                                        }

                                                        value = doubleValue;
                                                        break;
                                                }
                                        case "decimal":
                                                {
                                                        var numberValue = PrepareNumericValue(strValue);
                                                        decimal decimalValue = 0;
                                                        if (!decimal.TryParse(numberValue, out decimalValue))
                                                        {
                                                                break;
                                                        }

                                                        value = decimalValue;
                                                        break;
                                                }
                                        case "boolean":
                                                bool boolValue = false;
                                                // bool.TryParse accepts only true or false, in any
                                                // letter case and with surrounding whitespace. Other
                                                // values such as 1 or yes stay null.
                                                if (bool.TryParse(strValue, out boolValue))
                                                {
                                                        value = boolValue;
                                                }
                                                break;
                                }

                                bool required = false;
                                if (requiredColumns != null && requiredColumns.Contains(columnName))
                                {
                                        required = true;
                                }

                                // One missing or unparsable required value discards the whole row,
                                // and ReadFileContents then skips that row.
                                if (required && value == null)
                                {
                                        // Required value is missing.
                                        return null;
                                }

                                result[columnName] = value;
                        }
                        return result;
                }

                /// <summary>
                /// Maps both dot and comma to the current culture's decimal separator before
                /// parsing, so 1.5 and 1,5 both read as one and a half. Grouping marks are
                /// converted too: under a dot culture, 1,234.5 becomes 1.234.5, which no longer
                /// parses as a number.
                /// </summary>
                private static string PrepareNumericValue(string strValue)
                {
                        var result = strValue;
                        if (result != null)
                        {
                                // Get the current thread's decimal separator.
                                var decimalSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                                // In a comma culture, dots become commas here and the second
                                // replacement is skipped; a dot culture works the other way round.
                                if (decimalSeparator != ".")
                                        result = result.Replace(".", decimalSeparator);
                                if (decimalSeparator != ",")
                                        result = result.Replace(",", decimalSeparator);
                        }
                        return result;
                }



        }
}
