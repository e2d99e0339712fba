/*
 * Reads a comma-separated data file whose optional first line holds column tooltips, whose next
 * line holds headers of the form Name##Type##Units, and whose remaining lines are data rows. The
 * constructors may parse the file name into FileNameInfo and then call ReadFile, which fills
 * columns, parameterIndex, the per-column parameter info and rows, and reports success through
 * goodFormat. ToDataTable turns those rows into a typed DataTable and converts unit-bearing
 * numbers through the Revit API. SaveToFile writes an edited table back under the same header,
 * quoting values the way SplitLine reads them. Both depend on state left by a successful read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;


using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    // File Name Format : z_PN_3_SN_2_Строительные конструкции.txt
    public class DataReaderData
    {
        // for quick (reference) searching
        private Dictionary<string, int> parameterIndex;
        /// <summary>
        /// Keyed by the raw text of each data line, so a line identical to an earlier one cannot be
        /// added and is dropped during ReadFile.
        /// </summary>
        private Dictionary<string, FamilyDataRow> rowIndex;
        /// <summary>
        /// Data rows in file order after filtering; ToDataTable turns each one into one DataTable
        /// row.
        /// </summary>
        private List<FamilyDataRow> rows;

        // columns description
        private List<ColumnInfo> columns;

        // additional tooltips
        private List<string> columnToolTips;

        /// <summary>
        /// Maps column name to tooltip text. SetColumnsToolTipsDictionary rebuilds it, and it stays
        /// null until a file with a tooltip line is read and that method runs.
        /// </summary>
        public Dictionary<string, string> columnsToolTipsDictionary;

        // first line - columns headers
        private string firstLine;

        // second line - columns tooltips
        private string toolTipLine;

        // readed parameters, used for controling/checking/validating the data/set of data
        public List<string> ControlerFields { get { return _controlerFields; } }

        /// <summary>
        /// Holds one entry per column name, built from the header's ## tokens; the first
        /// declaration of a name wins. ToDataTable uses these entries to choose each column's .NET
        /// type and whether to convert units.
        /// </summary>
        private Dictionary<string, DataReader.DataReaderParameterInfo> _dataReaderParameterInfo = new Dictionary<string, DataReader.DataReaderParameterInfo>();
        public Dictionary<string, DataReader.DataReaderParameterInfo> DataReaderParameterInfo
        {
            get { return _dataReaderParameterInfo; }
        }

        /// <summary>
        /// Replaced on each ToDataTable call with every column name except the hidden Guid column.
        /// </summary>
        private List<string> _controlerFields = new List<string>();

        /// <summary>
        /// Set by every constructor. It is false when the file name could not be parsed or when
        /// ReadFile rejected the file.
        /// </summary>
        public bool goodFormat;

        /// <summary>
        /// Null unless a constructor parsed the file name; ReadFile filters rows by project
        /// information only when this is set.
        /// </summary>
        public FileNameInfoData FileNameInfo;

        /// <summary>
        /// Set only by the document constructor; without it ReadFile does no project-information
        /// filtering.
        /// </summary>
        private Document _document;

        /// <summary>
        /// Reads the file without parsing its name, so FileNameInfo stays null and no rows are
        /// filtered out by project information.
        /// </summary>
        public DataReaderData(string txtFileName)
        {
            goodFormat = ReadFile(txtFileName);
        }

        /// <summary>
        /// When checkFileNameInfo is true, an unparsable name stops here: goodFormat is false and
        /// the file is never opened.
        /// </summary>
        public DataReaderData(string txtFileName, bool checkFileNameInfo)
        {
            if (checkFileNameInfo)
            {
                FileNameInfo = FileNameInfoData.Init(txtFileName);
                if (FileNameInfo == null)
                {
                    goodFormat = false;
                    return;
                }
            }
            goodFormat = ReadFile(txtFileName);
        }

        /// <summary>
        /// Parses the name first, because ReadFile needs SortParameterCount from it. It then keeps
        /// the document so leading column values can be compared with project information.
        /// </summary>
        public DataReaderData(Document document, string txtFileName)
        {
            FileNameInfo = FileNameInfoData.Init(txtFileName);
            if (FileNameInfo == null)
            {
                goodFormat = false;
                return;
            }

            _document = document;

            goodFormat = ReadFile(txtFileName);
        }

        /// <summary>
        /// Returns false, usually after showing a message, for an empty file, a header without ##
        /// markers, a duplicated column name, a tooltip count that does not fit the headers, or a
        /// data line with the wrong number of values. Otherwise it returns true with rows filled.
        /// </summary>
        private bool ReadFile(string fileName)
        {
            parameterIndex = new Dictionary<string, int>();
            rowIndex = new Dictionary<string, FamilyDataRow>();
            rows = new List<FamilyDataRow>(100);

            using (StreamReader sr = new StreamReader(fileName, Encoding.Default))
            {
                // True when the first line is already the header (it contains ##) or the file is
                // empty; in that case there is no tooltip line.
                bool saveToDataNotFull = false;


                toolTipLine = sr.ReadLine();
                if (toolTipLine == null || toolTipLine.Contains("##"))
                {
                    saveToDataNotFull = true;
                }
                else
                {
                    // Tooltips are split on bare commas, without SplitLine's quoting, so a tooltip
                    // cannot contain a comma.
                    string[] tootipTokens = toolTipLine.Split(',');
                    columnToolTips = new List<string>();
                    for (int iToken = 0; iToken < tootipTokens.Length; iToken++)
                    {
                        columnToolTips.Add(tootipTokens[iToken]);
                    }
                }
                if (!saveToDataNotFull)
                {
                    firstLine = sr.ReadLine();
                }
                else
                {
                    // With no tooltip line, toolTipLine and firstLine hold the same text;
                    // SaveToFile relies on this to avoid writing the header twice.
                    firstLine = toolTipLine;
                }
                // Only an empty file reaches this point with a null header.
                if (firstLine == null)
                {
                    MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageNotSameType"), fileName),
                        Ac.Mui.Localization.GetString("messageBoxCaptionMessage")
                        , MessageBoxButtons.OK
                        , MessageBoxIcon.Asterisk);
                    return false;
                }
                // Headers are also split on bare commas. Each becomes one column, and its position
                // becomes the index that parameterIndex stores for its name.
                string[] headers = firstLine.Split(',');
                columns = new List<ColumnInfo>(headers.Length);

                bool headerHasType = true;
                for (int iHeader1 = 0; iHeader1 < headers.Length; iHeader1++)
                {
                    if (headers[iHeader1].IndexOf("##") >= 0)
                    {
                        headerHasType = true;
                    }
                    else
                    {
                        headerHasType = false;
                    }
                }

                if (headerHasType)
                {
                    for (int iHeader = 0; iHeader < headers.Length; iHeader++)
                    {
                        string[] parametrDivider = headers[iHeader].Split(new string[1] { "##" }, StringSplitOptions.None);

                        // A first header without ## becomes the reserved type-name column and is
                        // typed as text.
                        if ((iHeader == 0) && parametrDivider.Length == 1)
                        {
                            parametrDivider[0] = DataReaderGlobalParameters.columnName_Type;
                        }
                        else
                        {
                            // Other names are trimmed and inner whitespace runs are collapsed, so
                            // the header " Wall   Height ##x" gives the name "Wall Height".
                            parametrDivider[0] = RemoveDubliacateSpacesFromString(parametrDivider[0]);
                        }
                        // A name that repeats after normalising rejects the whole file, because
                        // parameterIndex can map each name to only one position.
                        if (!parameterIndex.ContainsKey(parametrDivider[0]))
                        {
                            parameterIndex.Add(parametrDivider[0], iHeader);
                        }
                        else
                        {
                            MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageDataFileContainsDublicatedNames"), parametrDivider[0]),
                            Ac.Mui.Localization.GetString("messageBoxCaptionMessage"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                            return false;
                        }


                        if (iHeader == 0 && parametrDivider.Length == 1)
                        {
                            columns.Add(new ColumnInfo(parametrDivider[0], string.Empty, string.Empty));

                            if (!_dataReaderParameterInfo.ContainsKey(parametrDivider[0]))
                            {
                                _dataReaderParameterInfo.Add(parametrDivider[0], new DataReader.DataReaderParameterInfo(ParameterType.Text, null, null));
                            }
                        }
                        if (parametrDivider.Length == 2)
                        {
                            // A type token equal to parameterTypeOther, ignoring case, is stored
                            // as text; any other token is resolved through UnitTypeEnumerator. If
                            // the name already has an entry, nothing is added.
                            if (!_dataReaderParameterInfo.ContainsKey(parametrDivider[0]) && parametrDivider[1].ToLower().Equals(GlobalParametersDataReader.parameterTypeOther.ToLower()))
                            {
                                _dataReaderParameterInfo.Add(parametrDivider[0], new DataReader.DataReaderParameterInfo(ParameterType.Text, null, null));
                            }
                            else if (!_dataReaderParameterInfo.ContainsKey(parametrDivider[0]))
                            {
                                _dataReaderParameterInfo.Add(parametrDivider[0], new DataReader.DataReaderParameterInfo(UnitTypeEnumerator.GetParameterType(parametrDivider[1]), null, null));
                            }
                            columns.Add(new ColumnInfo(parametrDivider[0], parametrDivider[1], string.Empty));
                        }
                        else if (parametrDivider.Length == 3)
                        {
                            // With a third token the entry also gets a unit type from the second
                            // token and a display unit type from the third. ToDataTable converts
                            // values only for columns whose display unit type resolved.
                            if (!_dataReaderParameterInfo.ContainsKey(parametrDivider[0]) && parametrDivider[1].ToLower().Equals(GlobalParametersDataReader.parameterTypeOther.ToLower()))
                            {
                                _dataReaderParameterInfo.Add(parametrDivider[0], new DataReader.DataReaderParameterInfo(ParameterType.Text, null, null));
                            }
                            else if (!_dataReaderParameterInfo.ContainsKey(parametrDivider[0]))
                            {

                                _dataReaderParameterInfo.Add(parametrDivider[0], new DataReader.DataReaderParameterInfo(UnitTypeEnumerator.GetParameterType(parametrDivider[1]),
                                                                                                UnitTypeEnumerator.GetUnitTypeFromFormatOptionsName(parametrDivider[1]),
                                                                                                UnitTypeEnumerator.GetDisplayUnitType(parametrDivider[2])));
                            }

                            columns.Add(new ColumnInfo(parametrDivider[0], parametrDivider[1], parametrDivider[2]));
                        }
                    }

                    // The hidden Guid column is appended last, so the checks below expect columns
                    // to be one longer than both the tooltip line and each data line.
                    columns.Add(new ColumnInfo(DataReaderGlobalParameters.columnName_Guid, "", "")); // skrytaj parametr dla unikalnoj identyfikacyi ciahliczki 
                }
                else
                {
                    MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageNotSameType"), fileName),
                        Ac.Mui.Localization.GetString("messageBoxCaptionMessage"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk);
                    return false;
                }
                // These are the project-information values of the first SortParameterCount
                // columns, and a data row is kept only if its leading values match them. For
                // example, with SortParameterCount 2 and project values A and B, the line "A,B,5"
                // is kept and "A,C,5" is skipped.
                List<string> projectInformationValues = new List<string>();
                if (this.FileNameInfo != null)
                {
                    if (_document == null)
                    {
                        projectInformationValues = new List<string>();
                    }
                    else
                    {
                        if (FileNameInfo.SortParameterCount > 0)
                        {
                            for (int iPN = 0; iPN < FileNameInfo.SortParameterCount; iPN++)
                            {
                                ColumnInfo ci = columns[iPN];

                                // A sort column with units, or a project value that is empty,
                                // empties the list, which turns filtering off for the whole file.
                                if (!string.IsNullOrEmpty(ci.Units))
                                {
                                    projectInformationValues = new List<string>();
                                    break;
                                }

                                string pv = ElementInfoCS.GetParameterValueString(_document.ProjectInformation, ci.ColumnName);

                                if (string.IsNullOrEmpty(pv))
                                {
                                    projectInformationValues = new List<string>();
                                    break;
                                }
                                else
                                {
                                    projectInformationValues.Add(pv);
                                }
                            }
                        }
                    }
                }
                // For example, three headers give four columns, so a present tooltip line must
                // hold exactly three entries.
                if ((columnToolTips != null) && (columnToolTips.Count > 0) && (columns.Count != columnToolTips.Count + 1))
                {
                    MessageBox.Show(Ac.Mui.Localization.GetString("messageBadToolTipsLine"),
                                                Ac.Mui.Localization.GetString("messageBoxCaptionMessage")
                                                , MessageBoxButtons.OK
                                                , MessageBoxIcon.Warning);
                    return false;
                }

                string textLine;
                while ((textLine = sr.ReadLine()) != null)
                {
                    if (!string.IsNullOrEmpty(textLine))
                    {
                        try
                        {
                            // Blank lines were skipped above, so every split here produces at
                            // least one value.
                            string[] parameterValues = SplitLine(textLine);

                            bool equalityExists = true;
                            // Values are compared after trimming. A line with fewer values than
                            // the filter list throws here, and the catch below drops that line.
                            for (int iPNV = 0; iPNV < projectInformationValues.Count; iPNV++)
                            {
                                if (parameterValues[iPNV].Trim() != projectInformationValues[iPNV].Trim())
                                {
                                    equalityExists = false;
                                    break;
                                }
                            }

                            // one line one data row
                            // uniq identifier for data is: 
                            // - category - specification, groups of parameters(Исходные данные, Физические параметры, Интеграция,etc.), and optional Project Information Parameter,  First value from left in sorted order.

                            if (!equalityExists)
                            {
                                continue;
                            }

                            // A line that passed the filter but has the wrong number of values
                            // rejects the whole file, even if earlier rows were already read.
                            if (parameterValues.Count() + 1 != columns.Count)
                            {
                                System.Windows.Forms.MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageWrongFileStructure"), fileName),
                                                                            Ac.Mui.Localization.GetString("messageNotSameNumber")
                                                                            , System.Windows.Forms.MessageBoxButtons.OK
                                                                            , System.Windows.Forms.MessageBoxIcon.Asterisk);
                                return false;
                            }

                            FamilyDataRow familyDataRow = new FamilyDataRow(parameterValues, parameterIndex);

                            // A duplicate line makes this Add throw. The empty catch then drops it
                            // before rows.Add, so only the first copy is kept.
                            rowIndex.Add(textLine, familyDataRow);
                            rows.Add(familyDataRow);
                        }
                        catch { }
                        
                    }
                }

                sr.Close();
            }
            
            return true;
        }
        /// <summary>
        /// Splits a data line at its commas. A field that starts with a quote runs to its closing
        /// quote, commas included, and a doubled quote inside it is one quote (see SaveToFile).
        /// </summary>
        private static string[] SplitLine(string textLine)
        {
            // For example, a,"b,c","d""e" splits into a, b,c and d"e. The quote that starts a
            // field and the quote that ends it are not kept.
            List<string> values = new List<string>();
            StringBuilder value = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < textLine.Length; i++)
            {
                char c = textLine[i];
                // A doubled quote inside a quoted field produces one quote, and the second quote
                // is skipped.
                if (c == '"' && quoted && i + 1 < textLine.Length && textLine[i + 1] == '"')
                {
                    value.Append(c);
                    i++;
                }
                else if (c == '"' && (quoted || value.Length == 0))
                {
                    quoted = !quoted;
                }
                else if (c == ',' && !quoted)
                {
                    values.Add(value.ToString());
                    value.Clear();
                }
                else
                {
                    value.Append(c);
                }
            }
            // The last field is added after the loop, so a trailing comma yields a final empty
            // value.
            values.Add(value.ToString());
            return values.ToArray();
        }

        /// <summary>
        /// Trims the phrase and replaces each run of whitespace, tabs and newlines included, with
        /// one space. A null phrase throws on Trim.
        /// </summary>
        public string RemoveDubliacateSpacesFromString(string phrase)
        {
            phrase = phrase.Trim();
            RegexOptions options = RegexOptions.None;
            Regex regex = new Regex(@"\s+", options);
            phrase = regex.Replace(phrase, @" ");
            return phrase;
        }

        /// <summary>
        /// Writes the stored tooltip line and header, then one line per DataTable row in the
        /// table's column order, leaving out the Guid column. The output lines up with the header
        /// when the table came from ToDataTable, which adds columns in header order.
        /// </summary>
        public void SaveToFile(DataTable dataTable, string fileName)
        {
            StreamWriter sw = null;

            try
            {
                using (sw = new StreamWriter(fileName, false, Encoding.UTF8))
                {
                    // Skipped when the file had no tooltip line, since toolTipLine then equals
                    // firstLine.
                    if ((!string.IsNullOrEmpty(toolTipLine)) && !toolTipLine.ToLower().Equals(firstLine.ToLower()))
                    {
                        sw.WriteLine(toolTipLine);
                    }
                    sw.WriteLine(firstLine);

                    foreach (DataRow row in dataTable.Rows)
                    {
                        string rowText = "";
                        foreach (DataColumn column in dataTable.Columns)
                        {
                            if (!column.ColumnName.ToLower().Equals(DataReaderGlobalParameters.columnName_Guid)) // not puiblished skrytaj parametr dla unikalnoj identyfikacyi ciahliczki 
                            {
                                if (rowText != "")
                                {
                                    rowText += ",";
                                }
                                // Booleans are written as 1 and 0, the two strings GetAsBool
                                // recognises.
                                if (column.DataType.Equals(typeof(Boolean)))
                                {
                                    if ((bool)row[column])
                                    {
                                        rowText += "1";
                                    }
                                    else
                                    {
                                        rowText += "0";
                                    }
                                }
                                else
                                {
                                    // Values are joined with commas. A value that holds a comma
                                    // or a quote is quoted, its quotes doubled, as SplitLine reads
                                    // it back.
                                    string value = row[column].ToString();
                                    // For example, the value 2,5 "x" is written as "2,5 ""x""".
                                    // Values without commas or quotes are written unchanged.
                                    if (value.Contains(",") || value.Contains("\""))
                                    {
                                        value = "\"" + value.Replace("\"", "\"\"") + "\"";
                                    }
                                    rowText += value;
                                }
                            }
                        }
                        sw.WriteLine(rowText);
                    }
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                // Only access denial is handled: the writer is released if it was created and the
                // error is shown. Other I/O exceptions reach the caller.
                if (sw != null)
                {
                    sw.Dispose();
                }

                System.Windows.Forms.MessageBox.Show(ex.Message, Ac.Mui.Localization.GetString("messageBoxCaptionError")
                                                                , System.Windows.Forms.MessageBoxButtons.OK
                                                                , System.Windows.Forms.MessageBoxIcon.Error);

                return;
            }
        }

        /// <summary>
        /// Keeps the dictionary entries from position count minus ParameterCount onward, in
        /// enumeration order. For example, 6 tooltips with ParameterCount 3 keep positions 3 to 5,
        /// and a ParameterCount larger than the count keeps all entries. Without tooltips or
        /// FileNameInfo, the exception is logged and an empty dictionary is returned.
        /// </summary>
        public Dictionary<string, string> GetParametersToolTipsDictionary()
        {
            Dictionary<string, string> returnValue = null;
            try
            {
                SetColumnsToolTipsDictionary();

                returnValue = new Dictionary<string, string>();

                int dictionaryCount = columnsToolTipsDictionary.Count;

                int sortParameterCount = this.FileNameInfo.ParameterCount;

                int indexTT = dictionaryCount - sortParameterCount; // De facto we must to do this, because parameters from fileName - first (first in Specification)
                                                                    // Facto we will doing this at any case.

                int indexBegin = -1;
                foreach (KeyValuePair<string, string> item in columnsToolTipsDictionary)
                {
                    indexBegin++;
                    if (indexBegin >= indexTT)
                    {
                        returnValue.Add(item.Key, item.Value);
                    }
                }

            }
            catch (Exception e)
            {
                Utilities.DebugUtilities.WriteLine(" GetParametersToolTipsDictionary()  ", e);
            }
            return returnValue;
        }
        /// <summary>
        /// Pairs tooltip i with column i, so the trailing Guid column gets no tooltip. Without a
        /// tooltip line the existing dictionary is left unchanged.
        /// </summary>
        public void SetColumnsToolTipsDictionary()
        {
            if ((columnToolTips != null) && (columnToolTips.Count > 0))
            {
                columnsToolTipsDictionary = new Dictionary<string, string>();

                for (int iCT = 0; iCT < columnToolTips.Count; iCT++)
                {
                    columnsToolTipsDictionary.Add(columns[iCT].ColumnName, columnToolTips[iCT]);
                }
            }
        }
        /// <summary>
        /// First builds one typed column per ColumnInfo, Guid column included. It then copies each
        /// row, converting values to the column type and, for unit-bearing numbers, into the
        /// document's units. At most one error message is shown per call.
        /// </summary>
        public DataTable ToDataTable(Document doc)
        {
            DataTable dataTable = new DataTable();

            _controlerFields = new List<string>();

            SetColumnsToolTipsDictionary();
            #region
            foreach (ColumnInfo ci in columns)
            {
                if (!ci.ColumnName.ToLower().Equals(DataReaderGlobalParameters.columnName_Guid.ToLower())) // not puiblished skrytaj parametr dla unikalnoj identyfikacyi ciahliczki 
                {
                    _controlerFields.Add(ci.ColumnName);
                }
                // A column is double when its units resolve to a display unit type or its
                // parameter type is Number; otherwise it is int for Integer, bool for YesNo, and
                // string for everything else, including the Guid column.
                if (!string.IsNullOrEmpty(ci.Units) && UnitTypeEnumerator.GetDisplayUnitType(ci.Units) != null || _dataReaderParameterInfo.ContainsKey(ci.ColumnName) && _dataReaderParameterInfo[ci.ColumnName].parameterType != null && (ParameterType)_dataReaderParameterInfo[ci.ColumnName].parameterType == ParameterType.Number)
                {
                    dataTable.Columns.Add(ci.ColumnName, typeof(double));
                }
                else
                {
                    if (_dataReaderParameterInfo.ContainsKey(ci.ColumnName)
                    && _dataReaderParameterInfo[ci.ColumnName].parameterType != null && (ParameterType)_dataReaderParameterInfo[ci.ColumnName].parameterType == ParameterType.Integer)
                    {
                        dataTable.Columns.Add(ci.ColumnName, typeof(int));
                    }
                    else if (_dataReaderParameterInfo.ContainsKey(ci.ColumnName)
                    && _dataReaderParameterInfo[ci.ColumnName].parameterType != null && (ParameterType)_dataReaderParameterInfo[ci.ColumnName].parameterType == ParameterType.YesNo)
                    {
                        dataTable.Columns.Add(ci.ColumnName, typeof(bool));
                    }
                    else
                    {
                        dataTable.Columns.Add(ci.ColumnName, typeof(string));
                    }
                }
            }
            #endregion

            // Convert Revit units from SI to family units // Get From Revit API
            bool goodMessageFlag = true;
            foreach (FamilyDataRow fdr in rows)
            {
                try
                {
                    DataRow row = dataTable.NewRow();
                    #region
                    object convert2UnitTypeNameObj = null;
                    foreach (ColumnInfo ci in columns)
                    {
                        convert2UnitTypeNameObj = null;
                        if (ci.ColumnName.ToLower().Equals(DataReaderGlobalParameters.columnName_Guid)) // skrytaj parametr dla unikalnoj identyfikacyi ciahliczki 
                        {
                            // Every row gets a fresh Guid, so rows with identical values can still
                            // be told apart.
                            row[ci.ColumnName] = Guid.NewGuid();
                        }
                        else
                        {
                            // Conversion applies only to double columns whose header supplied a
                            // units token that resolved.
                            if (row.Table.Columns[ci.ColumnName].DataType.Equals(typeof(double))
                                    && _dataReaderParameterInfo.ContainsKey(ci.ColumnName)
                                    && _dataReaderParameterInfo[ci.ColumnName].displayUnitType != null)
                            {
                                try
                                {
                                    double value = fdr.GetAsDouble(ci.ColumnName);


                                    object displayUnitsObj = UnitTypeEnumerator.GetDisplayUnitType(ci.Units);
                                    convert2UnitTypeNameObj = UnitTypeEnumerator.GetUnitTypeFromFormatOptionsName(ci.UnitTypeName);

                                    // If either the units or the unit type does not resolve, the
                                    // value is stored as read, without conversion.
                                    if ((displayUnitsObj != null) && (convert2UnitTypeNameObj != null))
                                    {

                                        // From display units to internal Revit API
                                        value = MyUnit.CovertToAPI(value, (DisplayUnitType)displayUnitsObj);
                                        // From internal Revit API to units from data file.
                                        double valueToAPI = value;

                                        try
                                        {
                                            value = MyUnit.CovertFromAPI(doc, (UnitType)convert2UnitTypeNameObj, value, 4);
                                        }
                                        catch
                                        {
                                            value = Math.Round(MyUnit.CovertFromAPI((DisplayUnitType)displayUnitsObj, valueToAPI), 4);
                                        }

                                    }
                                    row[ci.ColumnName] = value;
                                }
                                catch (Exception ex)
                                {
                                    // goodMessageFlag is shared by all rows and columns, so only
                                    // the first failure in a call shows a message.
                                    if (goodMessageFlag)
                                    {

                                        if (convert2UnitTypeNameObj != null)
                                        {
                                            UnitType _convert2UnitTypeName = (UnitType)convert2UnitTypeNameObj;
                                            string MessageText = "";

                                            MessageText = string.Format(Ac.Mui.Localization.GetString("messageApplicationDoesNotSupprotParameter"), _convert2UnitTypeName.ToString(), ex.Message);


                                            MessageBox.Show(MessageText,
                                                 Ac.Mui.Localization.GetString("messageBoxCaptionMessage")
                                                 , MessageBoxButtons.OK
                                                 , MessageBoxIcon.Warning);
                                            goodMessageFlag = false;
                                        }
                                        else // old version Revit
                                        {
                                            MessageBox.Show(ex.Message,
                                                 Ac.Mui.Localization.GetString("messageBoxCaptionMessage")
                                                 , MessageBoxButtons.OK
                                                 , MessageBoxIcon.Warning);
                                            goodMessageFlag = false;
                                        }

                                    }
                                    // A failed numeric conversion leaves 0 in the cell, and the
                                    // rest of the row is still filled.
                                    row[ci.ColumnName] = 0d;
                                }
                            }
                            else
                            {
                                #region
                                try
                                {
                                if (row.Table.Columns[ci.ColumnName].DataType.Equals(typeof(double))
                                    && _dataReaderParameterInfo.ContainsKey(ci.ColumnName)
                                    && _dataReaderParameterInfo[ci.ColumnName].displayUnitType != null
                                    )
                                {
                                    row[ci.ColumnName] = fdr.GetAsDouble(ci.ColumnName);
                                }
                                else if (row.Table.Columns[ci.ColumnName].DataType.Equals(typeof(bool)))
                                {
                                    row[ci.ColumnName] = fdr.GetAsBool(ci.ColumnName);
                                }
                                else if (row.Table.Columns[ci.ColumnName].DataType.Equals(typeof(int)))
                                {
                                    row[ci.ColumnName] = (int)fdr.GetAsDouble(ci.ColumnName);
                                }
                                else
                                {
                                    row[ci.ColumnName] = fdr[ci.ColumnName];
                                }
                                }
                                catch (Exception ex)
                                {
                                    if (goodMessageFlag)
                                    {
                                        MessageBox.Show(ex.Message,
                                             Ac.Mui.Localization.GetString("messageBoxCaptionMessage")
                                             , MessageBoxButtons.OK
                                             , MessageBoxIcon.Warning);
                                        goodMessageFlag = false;
                                    }
                                    System.Type columnType = row.Table.Columns[ci.ColumnName].DataType;
                                    // The fallback is an empty string for text columns and the
                                    // default value for value types, for example 0 or false.
                                    row[ci.ColumnName] = columnType.Equals(typeof(string)) ? (object)string.Empty : Activator.CreateInstance(columnType);
                                }
                                #endregion
                            }
                        }
                    }
                    #endregion

                    // A row that throws outside the inner handlers, for example on a value that
                    // cannot be stored, is dropped by the outer empty catch.
                    dataTable.Rows.Add(row);


                }
                catch { }// value don't existed
            }

            return dataTable;
        }

        /// <summary>
        /// Returns true only for "1". "0" and any other text give false, and a null value throws on
        /// ToLower.
        /// </summary>
        public bool GetAsBool(string value)
        {
            if (value.ToLower().Equals("0"))
            {
                return false;
            }
            if (value.ToLower().Equals("1"))
            {
                return true;
            }
            return false;
        }

        // z_PN_3_SN_2_Строительные конструкции
        //   ^    ^  ^   ^   ^^^^^^^^^^^^^^^
        //   1    2  3   4   545555555555555

        //   1 - z                                 = PN_FileExtention
        //   2 - PN_3                              = PN_BuiltInCategory
        //   3 - SN_2                              = PN_BuiltInParameterGroup
        //   45 - Строительные конструкции         = PN_CalculationParameterName или PN_TypeName or PN_ParameterOrSchema PN_NameOrGuid
        public class FileNameInfoData
        {
            /// <summary>
            /// Stays 0 until a file-name part resolves to a nonzero category id; while it is 0,
            /// each further part is tried as the category.
            /// </summary>
            public BuiltInCategory Category;

            public BuiltInParameterGroup ParameterGroup;

            // Data for recognizing and calculating object are saved inside, for example Bearning floor construction
            // or define another well-known object
            public string CalculationParameterName;

            public string FileExtention;

            /// <summary>
            /// A value of -1 means no PN_ part was read; the value comes from the number after the
            /// first underscore.
            /// </summary>
            public int ParameterCount = -1;

            /// <summary>
            /// A value of -1 means no SN_ part was read, and ReadFile then does no
            /// project-information filtering.
            /// </summary>
            public int SortParameterCount = -1;

            public FileNameInfoData()
            {
            }

            /// <summary>
            /// Splits the name on dots and fills fields from the last part backwards. For example,
            /// Roof.SN_2.PN_3.G.C.txt gives extension txt, category from C, group from G,
            /// ParameterCount 3, SortParameterCount 2 and name Roof. A name with fewer parts leaves
            /// the remaining fields at their defaults. Any exception is logged and returns null.
            /// </summary>
            public static FileNameInfoData Init(string fileName)
            {
                try
                {
                    FileNameInfoData returnValue = new FileNameInfoData();

                    string[] fileNameParts = fileName.Split('.');
                    for (int i = fileNameParts.Length - 1; i >= 0; i--)
                    {
                        if (returnValue.FileExtention == null)
                        {
                            returnValue.FileExtention = fileNameParts[i];
                        }
                        else if (returnValue.Category == 0)
                        {
                            returnValue.Category = (BuiltInCategory)UnitTypeEnumerator.GetCategoryId(fileNameParts[i]);
                        }
                        else if (returnValue.ParameterGroup == 0)
                        {
                            returnValue.ParameterGroup = (BuiltInParameterGroup)UnitTypeEnumerator.GetParameterGroup(fileNameParts[i]);
                        }
                        else if (returnValue.ParameterCount < 0)
                        {
                            // Substring throws on a part shorter than three characters, and the
                            // catch then returns null. A non-numeric count also throws in
                            // Convert.ToInt32.
                            if (fileNameParts[i].Substring(0, 3) == "PN_")
                            {
                                returnValue.ParameterCount = Convert.ToInt32(fileNameParts[i].Split(new char[] { '_' })[1]);
                            }
                            else
                            {// format not valid
                                // A part without the prefix ends parsing, but the partly filled
                                // object is still returned rather than null.
                                break;
                            }
                        }
                        else if (returnValue.SortParameterCount < 0)
                        {
                            if (fileNameParts[i].Substring(0, 3) == "SN_")
                            {
                                returnValue.SortParameterCount = Convert.ToInt32(fileNameParts[i].Split(new char[] { '_' })[1]);
                            }
                            else
                            {// format not valid
                                break;
                            }
                        }
                        else if (returnValue.CalculationParameterName == null)
                        {
                            // Once the name is set, any parts further left are ignored.
                            returnValue.CalculationParameterName = fileNameParts[i];
                        }
                    }
                    return returnValue;
                }
                catch (Exception ex)
                {
                    Utilities.DebugUtilities.WriteLine(" FileNameInfoData(string fileName)  ", ex);
                }

                return null;
            }

            /// <summary>
            /// Returns the full path of the first file, in the order Directory.GetFiles lists them,
            /// whose short name starts with fileGroupPrefix and whose parsed
            /// CalculationParameterName matches exactly. It returns null when no file matches or
            /// the directory cannot be listed.
            /// </summary>
            public static string GetFileNameByCalculationParameterName(string libraryLocation, string searchPattern, string fileGroupPrefix, string calculationParameterName)
            {
                try
                {
                    string returnValueFileName = null; // don't exists
                    string[] availableFiles = System.IO.Directory.GetFiles(libraryLocation, searchPattern);
                    int indexMax = fileGroupPrefix.Length;
                    foreach (string filesAP in availableFiles)
                    {
                        try
                        {
                            string fileShortName = System.IO.Path.GetFileName(filesAP);
                            // Names shorter than the prefix are skipped, so Substring cannot throw
                            // on them.
                            if (indexMax > fileShortName.Length)
                            {
                                continue;
                            }
                            if (fileShortName.Substring(0, indexMax) == fileGroupPrefix)
                            {
                                // A file whose name fails to parse is passed over, and errors from
                                // single files are swallowed so the search continues.
                                FileNameInfoData fnid_ElementCS = FileNameInfoData.Init(fileShortName);
                                if (fnid_ElementCS != null && fnid_ElementCS.CalculationParameterName == calculationParameterName)
                                {
                                    returnValueFileName = filesAP;
                                    break;
                                }
                            }
                        }
                        catch { }
                    }

                    return returnValueFileName;

                }
                catch (Exception ex)
                {
                    Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
                }
                return null;
            }
        }
    }
}
