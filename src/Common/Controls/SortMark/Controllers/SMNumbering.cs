/*
 * Assigns sort marks to a list of Revit elements. It loads the configured parameter values into a
 * DataTable with one row per element, adds expression columns that join the group, number and
 * sub-number parameter values into text keys, and reads back the keys and numbers each element
 * stored on the previous run. The table is sorted, NumberTableRows numbers distinct keys per group
 * (once for main numbers and again for sub-numbers when enabled), and BuildMark composes each mark
 * from the configured parts. The mark and a fresh key/number snapshot are then written to every
 * element, which lets a later non-compact run keep earlier numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;

using Autodesk.Revit;
using Autodesk.Revit.DB;

using cntrls = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Config;
using cntrEl = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.ElementData;

using Microsoft.VisualBasic;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Controllers
{
    class SMNumbering
    {
        /// <summary>
        /// Works in fixed stages: collect parameters, define columns, fill rows, sort, number,
        /// build marks, write back. Later stages look columns up by parameter ID, so every
        /// parameter a later stage uses must be added to the parameter list first.
        /// </summary>
        public static void SortMarkElements(
            List<Element> elements, 
            cntrls.SMConfig config)
        {
            //
            // Get parameter list
            //

            cntrls.SMParameters parameters = new cntrls.SMParameters();
            // Parameters are deduplicated so each becomes exactly one column; the order of these
            // adds also sets the tie-breaking order of the sort further down.
            parameters.AddRangeIfNotContains(config.ParamsGroupBy);
            parameters.AddRangeIfNotContains(config.ParamsNumberBy);
            if (config.EnableSubNumbering) 
            {
                parameters.AddRangeIfNotContains(config.ParamsSubNumberBy);
            }
            parameters.AddRangeIfNotContains(config.ParamsSortBy);

            foreach (cntrls.SMMarkPart markPart in config.Mark)
            {
                parameters.AddIfNotContains(markPart.Parameter);
            }

            // The output parameters are columns too, so the numbering and mark results have a cell
            // to go into, and their current element values take part in the sort.
            parameters.AddIfNotContains(config.PredefinedParameters.ParameterSortMarkNumber);

            if (config.EnableSubNumbering)
            {   
                parameters.AddIfNotContains(config.PredefinedParameters.ParameterSortMarkSubNumber);
            }

            parameters.AddIfNotContains(config.PredefinedParameters.ParameterSortMark);
            
            //
            // Define Table
            //

            DataTable table = new DataTable();
            // Keeps the element reference in the row so it can still be written to after sorting
            // copies the rows into a new table.
            table.Columns.Add("Element", typeof(Element));
            foreach (cntrls.SMParameter parameter in parameters)
            {
                table.Columns.Add(parameter.ID().Value, parameter.DisplaySystemType());
            }

            //
            // Add Calculated Columns
            //

            // Sort Mark Group ID
            string calcColumnSMGroupID = "";
            foreach (cntrls.SMParameter parameter in config.ParamsGroupBy)
            {
                if (!string.IsNullOrEmpty(calcColumnSMGroupID))
                {
                    calcColumnSMGroupID += " + '---' + ";
                }
                // ISNULL puts the text 'NULL' in place of a missing value so that value still adds
                // text to the key; for example, group values "L1" and missing give "L1---NULL".
                // With no group-by parameters the expression stays empty, the column is an
                // ordinary one left DBNull, and NumberTableRows then treats every row as group "".
                calcColumnSMGroupID += "ISNULL([" + parameter.ID().Value + "],'NULL')";
            }
            table.Columns.Add("SortMarkGroupID", typeof(string), calcColumnSMGroupID);

            // Sort Mark Number ID
            string calcColumnSMNumberID = "";
            foreach (cntrls.SMParameter parameter in config.ParamsNumberBy)
            {
                if (!string.IsNullOrEmpty(calcColumnSMNumberID))
                {
                    calcColumnSMNumberID += " + '---' + ";
                }
                calcColumnSMNumberID += "ISNULL([" + parameter.ID().Value + "],'NULL')";
            }
            // Rows with the same number key inside one group receive the same number.
            table.Columns.Add("SortMarkNumberID", typeof(string), calcColumnSMNumberID);

            if (config.EnableSubNumbering)
            {
                // Sort Mark Sub Group ID
                string calcColumnSMSubGroupID = "ISNULL([SortMarkGroupID],'NULL') + '---' + ISNULL([SortMarkNumberID],'NULL')";
                // The sub-group key joins the group key and the number key, so sub-numbering
                // restarts for every distinct main number within each group.
                table.Columns.Add("SortMarkSubGroupID", typeof(string), calcColumnSMSubGroupID);

                // Sort Mark Sub Number ID
                string calcColumnSMSubNumberID = "";
                foreach (cntrls.SMParameter parameter in config.ParamsSubNumberBy)
                {
                    if (!string.IsNullOrEmpty(calcColumnSMSubNumberID))
                    {
                        calcColumnSMSubNumberID += " + '---' + ";
                    }

                    calcColumnSMSubNumberID += "ISNULL([" + parameter.ID().Value + "],'NULL')";
                }
                table.Columns.Add("SortMarkSubNumberID", typeof(string), calcColumnSMSubNumberID);
            }            

            //
            // Add last numbering columns
            //

            Dictionary<string, string> columnLastSortNumbering = new Dictionary<string, string>();

            // Maps each current key or number column to the column that holds its value from the
            // previous run. The values are also the item names under which the snapshot is stored
            // and read back.
            columnLastSortNumbering["SortMarkGroupID"] = "Last-SortMarkGroupID";
            columnLastSortNumbering["SortMarkNumberID"] = "Last-SortMarkNumberID";
            columnLastSortNumbering[config.PredefinedParameters.ParameterSortMarkNumber.ID().Value] = 
                "Last-" + config.PredefinedParameters.ParameterSortMarkNumber.ID().Value;
            
            if (config.EnableSubNumbering)
            {
                columnLastSortNumbering["SortMarkSubGroupID"] = "Last-SortMarkSubGroupID";
                columnLastSortNumbering["SortMarkSubNumberID"] = "Last-SortMarkSubNumberID";
                columnLastSortNumbering[config.PredefinedParameters.ParameterSortMarkSubNumber.ID().Value] =
                    "Last-" + config.PredefinedParameters.ParameterSortMarkSubNumber.ID().Value;            
            }
            
            foreach (string lastSortNumberingColumn in columnLastSortNumbering.Values)
            {
                table.Columns.Add(lastSortNumberingColumn, typeof(string));
            }

            //
            // Fill with rows
            //

            List<Document> linkedDocuments = new List<Document>();

            if (elements.Count > 0)
            {
                // Linked documents are looked up once, from the first element's document, and
                // passed to every parameter read below.
                linkedDocuments = DocumentManager.GetLinkedDocuments(elements[0].Document);
            }

            foreach (Element element in elements)
            {
                DataRow row = table.NewRow();
                row["Element"] = element;

                foreach (cntrls.SMParameter parameter in parameters)
                {
                    object value = SMParameterReader.GetParameterValueAsDBValue(element, parameter, config, linkedDocuments);
                    row[parameter.ID().Value] = value;
                }

                //                
                // Read sort number information from instance
                //

                cntrEl.SMElementData elementSortMarkData = cntrEl.SMElementData.Load(
                    element, cntrls.SMConfig.ElementDataParameterName);

                // Elements that carry no stored data, or no entry for this category and sort-mark
                // parameter, keep their "Last-" cells DBNull. NumberTableRows reads these as empty
                // keys.
                if (elementSortMarkData != null) 
                {
                    string configName = cntrEl.SMLastSortData.GetName(
                        config.CategoryName,
                        config.PredefinedParameters.ParameterSortMark.InternalName);

                    if (elementSortMarkData.ContainsKey(configName))
                    {
                        cntrEl.SMLastSortData lastSortNumbering = cntrEl.SMLastSortData.DeSerialize(elementSortMarkData[configName]);

                        if (lastSortNumbering != null)
                        {
                            foreach (string lastSortNumberingColumn in columnLastSortNumbering.Values)
                            {
                                if (lastSortNumbering.DataItems.ContainsKey(lastSortNumberingColumn))
                                {
                                    // Only items present in the snapshot are copied, so a snapshot
                                    // saved without sub-numbering leaves the sub-number "Last-"
                                    // cells empty.
                                    row[lastSortNumberingColumn] = lastSortNumbering.DataItems.GetValue(lastSortNumberingColumn);
                                }
                            }
                        }
                    }
                }
                
                table.Rows.Add(row);
            }

            //
            // Sort Table
            //

            string sortExpression = "";
            // The configured sort parameters come first, then every other parameter in ascending
            // order as tie breakers. For example, sort-by [A] with parameters [G, A, N] gives "A
            // ASC, G ASC, N ASC".
            foreach (cntrls.SMParameter parameter in config.ParamsSortBy)
            {
                if (!string.IsNullOrEmpty(sortExpression))
                {
                    sortExpression += ", ";
                }

                sortExpression += parameter.ID().Value + " ASC";
            }

            foreach (cntrls.SMParameter parameter in parameters)
            {
                if (!config.ParamsSortBy.Contains(parameter))
                {
                    if (!string.IsNullOrEmpty(sortExpression))
                    {
                        sortExpression += ", ";
                    }

                    sortExpression += parameter.ID().Value + " ASC";
                }
            }

            DataView view = table.DefaultView;
            view.Sort = sortExpression;            
            // ToTable copies the rows in view order. The numbering below walks rows in this order,
            // so the first distinct key met in a group gets the lowest new number.
            table = view.ToTable();

            //
            // Number Table Rows
            //

            NumberTableRows(
                table,
                "SortMarkGroupID", "SortMarkNumberID",
                config.PredefinedParameters.ParameterSortMarkNumber.ID().Value,
                config.DoNotNumberTheOnlyItemInGroup,
                config.NonCompactSorting,
                columnLastSortNumbering["SortMarkGroupID"],
                columnLastSortNumbering["SortMarkNumberID"],
                columnLastSortNumbering[config.PredefinedParameters.ParameterSortMarkNumber.ID().Value]);
            
            if (config.EnableSubNumbering)
            {
                // Runs after the main numbering on the same sorted table, using the sub-group and
                // sub-number keys and their own "Last-" columns.
                NumberTableRows(
                    table,
                    "SortMarkSubGroupID", "SortMarkSubNumberID",
                    config.PredefinedParameters.ParameterSortMarkSubNumber.ID().Value,
                    config.DoNotSubNumberTheOnlyItemInGroup,
                    config.NonCompactSorting,
                    columnLastSortNumbering["SortMarkSubGroupID"],
                    columnLastSortNumbering["SortMarkSubNumberID"],
                    columnLastSortNumbering[config.PredefinedParameters.ParameterSortMarkSubNumber.ID().Value]);
            }
            
            //
            // Fill SortMark
            //

            foreach (DataRow row in table.Rows)
            {
                // Built after both numbering passes, because mark parts can refer to the number
                // and sub-number columns filled there.
                string calcSortMark = BuildMark(config.Mark, row);

                row[config.PredefinedParameters.ParameterSortMark.ID().Value] = calcSortMark;
            }

            //
            // Write SortMark Table to Elements
            //

            foreach (DataRow row in table.Rows)
            {
                // The Element was carried through the sort in its own column, so each row writes
                // back to the element it came from.
                Element element = (Element)row["Element"];
                SMParameterWriter.SetParameterValueFromDBValue(
                    element, 
                    config.PredefinedParameters.ParameterSortMark, 
                    row[config.PredefinedParameters.ParameterSortMark.ID().Value]);

                //
                // Write sort number information into instance
                //

                cntrEl.SMLastSortData sortMarkLastData = new cntrEl.SMLastSortData(
                    config.CategoryName,
                    config.PredefinedParameters.ParameterSortMark.InternalName);

                // Stores the current keys and numbers under the "Last-" names, which the next run
                // reads back into the "Last-" columns. DBValueToString turns DBNull cells into
                // null items.
                foreach (KeyValuePair<string, string> lastSortColumnData in columnLastSortNumbering)
                {
                    sortMarkLastData.DataItems.Add(new cntrEl.SMLastSortDataItem(
                        lastSortColumnData.Value, DBValueToString(row[lastSortColumnData.Key])));
                }

                // The existing data is loaded again so that entries for other categories or
                // sort-mark parameters on the same element are kept; only this configuration's
                // entry is replaced before saving.
                cntrEl.SMElementData elementSortMarkData = cntrEl.SMElementData.Load(
                    element, cntrls.SMConfig.ElementDataParameterName);

                if (elementSortMarkData == null)
                {
                    elementSortMarkData = new cntrEl.SMElementData();
                }

                elementSortMarkData[sortMarkLastData.GetName()] = sortMarkLastData.Serialize();

                elementSortMarkData.Save(element, cntrls.SMConfig.ElementDataParameterName);
            }
        }

        /// <summary>
        /// Appends prefix, value and suffix for each mark part in order. A part whose cell is
        /// DBNull is skipped together with its prefix and suffix, so a number suppressed by the
        /// only-item option drops out of the mark.
        /// </summary>
        private static string BuildMark(cntrls.SMMark mark, DataRow row)
        {
            string result = "";

            foreach (cntrls.SMMarkPart part in mark)
            {
                string dbValue = DBValueToString(row[part.Parameter.ID().Value]);
                if (dbValue != null)
                {
                    if (part.Parameter.DisplayType == cntrls.SMParameter.ParameterStorageType.Integer &
                        part.Letters)
                    {
                        // The letter form ignores StartNr: number 1 gives "A" whatever the start
                        // number.
                        dbValue = NumberToLetter(Convert.ToInt32(dbValue));
                    }
                    
                    if (part.Parameter.DisplayType == cntrls.SMParameter.ParameterStorageType.Integer &
                        !part.Letters & part.Spaces > 0)
                    {
                        int value = DBValueToInteger(row[part.Parameter.ID().Value]);
                        // Numbers are stored from 1, so StartNr shifts them: stored 1 with StartNr
                        // 0 gives 0, and stored 3 with StartNr 1 stays 3.
                        value = value - 1 + part.StartNr;
                        dbValue = Convert.ToString(value);
                        // Zero-pads to Spaces characters: 3 with Spaces 3 gives "003". Longer
                        // values are left unchanged by PadLeft.
                        dbValue = dbValue.PadLeft(part.Spaces, '0');
                    }
                    else if (part.Parameter.DisplayType == cntrls.SMParameter.ParameterStorageType.Integer &
                        !part.Letters)
                    {
                        int value = DBValueToInteger(row[part.Parameter.ID().Value]);
                        value = value - 1 + part.StartNr;
                        dbValue = Convert.ToString(value);
                    }

                    result = result + part.Prefix + dbValue + part.Suffix;
                }
            }

            return result;
        }

        /// <summary>
        /// Converts a number to letters in bijective base 26: 1 gives "A" and 26 gives "Z". For 27,
        /// (27-1)/26 = 1 gives the prefix "A" and (27-1)%26 = 0 gives "A", so the result is "AA".
        /// Zero gives "".
        /// </summary>
        private static string NumberToLetter(int number)
        {
            if (number == 0)
            {
                return "";
            }
            return NumberToLetter((number - 1) / 26) + Strings.Chr(65 + (number - 1) % 26);
        }

        /// <summary>
        /// Works in three passes. The first (non-compact only) reuses previous numbers for rows
        /// whose keys are unchanged. The second gives the next free number in each group to every
        /// key not yet numbered. The third writes the numbers into resultColumn. For example,
        /// stored X→1 and Z→3 with a new key Y give X 1, Z 3, Y 4; compact numbering in sorted
        /// order gives 1, 2, 3 instead.
        /// </summary>
        private static void NumberTableRows(
            DataTable table,
            string groupByColumn,
            string numberByColumn,
            string resultColumn,
            bool doNotNumberTheOnlyItemInGroup,
            bool nonCompactSorting,
            string lastGroupByColumn,
            string lastNumberByColumn,
            string lastResultColumn)
        {
            // sort maps a group key to its number keys and their assigned numbers; last holds the
            // highest number used so far in each group.
            Dictionary<string, Dictionary<string, int>> sort = new Dictionary<string, Dictionary<string, int>>();
            Dictionary<string, int> last = new Dictionary<string, int>();

            // Read Last Sorting
            if (nonCompactSorting)
            {
                foreach (DataRow row in table.Rows)
                {
                    string groupByValue = DBValueToString(row[groupByColumn]);
                    if (groupByValue == null)
                    {
                        groupByValue = "";
                    }

                    string lastGroupByValue = DBValueToString(row[lastGroupByColumn]);
                    if (lastGroupByValue == null)
                    {
                        lastGroupByValue = "";
                    }

                    string numberByValue = DBValueToString(row[numberByColumn]);
                    if (numberByValue == null)
                    {
                        numberByValue = "";
                    }

                    string lastNumberByValue = DBValueToString(row[lastNumberByColumn]);
                    if (lastNumberByValue == null)
                    {
                        lastNumberByValue = "";
                    }

                    // A previous number is reused only when both the group key and the number key
                    // equal those stored on the element. A row that moved to another group is
                    // numbered afresh.
                    if ((groupByValue == lastGroupByValue) &
                        (numberByValue == lastNumberByValue))
                    {
                        if (!sort.ContainsKey(groupByValue))
                        {
                            sort[groupByValue] = new Dictionary<string, int>();
                        }

                        if (!Information.IsDBNull(row[lastResultColumn]))
                        {
                            // The stored number was saved as text in the snapshot, so it is parsed
                            // back into an integer here.
                            int result = int.Parse(row[lastResultColumn].ToString());

                            sort[groupByValue][numberByValue] = result;

                            if (last.ContainsKey(groupByValue))
                            {
                                // Tracks the highest reused number, so new keys continue after it
                                // and never collide with a kept number.
                                if (last[groupByValue] < result)
                                {
                                    last[groupByValue] = result;
                                }
                            }
                            else
                            {
                                last[groupByValue] = result;
                            }
                        }
                    }
                }
            }

            // Get Numbers For GroupBy 
            foreach (DataRow row in table.Rows)
            {
                string groupByValue = DBValueToString(row[groupByColumn]);
                if (groupByValue == null)
                {
                    groupByValue = "";
                }

                string numberByValue = DBValueToString(row[numberByColumn]);
                if (numberByValue == null)
                {
                    numberByValue = "";
                }

                if (!last.ContainsKey(groupByValue))
                {
                    last[groupByValue] = 0;
                }

                if (!sort.ContainsKey(groupByValue))
                {
                    sort[groupByValue] = new Dictionary<string, int>();
                }

                if (!sort[groupByValue].ContainsKey(numberByValue))
                {
                    // A key seen again later in the group keeps its first number; only unseen keys
                    // advance the counter.
                    last[groupByValue]++;
                    sort[groupByValue][numberByValue] = last[groupByValue];
                }
            }

            // Fill Numbers in Table
            foreach (DataRow row in table.Rows)
            {
                string groupByValue = DBValueToString(row[groupByColumn]);
                if (groupByValue == null)
                {
                    groupByValue = "";
                }

                string numberByValue = DBValueToString(row[numberByColumn]);
                if (numberByValue == null)
                {
                    numberByValue = "";
                }

                // Count is the number of distinct number keys in the group, not the number of
                // rows. Three identical elements share one key, so all three get DBNull when this
                // flag is set.
                if (doNotNumberTheOnlyItemInGroup & sort[groupByValue].Count == 1)
                {
                    row[resultColumn] = DBNull.Value;
                }
                else
                {
                    int number = sort[groupByValue][numberByValue];
                    row[resultColumn] = number;
                }
            }
        }
    
        /// <summary>
        /// Returns null for DBNull so callers can tell a missing value from an empty string.
        /// </summary>
        private static string DBValueToString(object value)
        {
            if (Information.IsDBNull(value))
            {
                return null;
            }

            return Convert.ToString(value);
        }

        /// <summary>
        /// DBNull counts as 0, so BuildMark turns a missing number into StartNr - 1.
        /// </summary>
        private static int DBValueToInteger(object value)
        { 
            if (Information.IsDBNull(value))            
            {
                return 0;
            }
            
            return Convert.ToInt32(value);
        }
    }
}
