/*
 * Renames the Revit grids of a document in sequence from configured start marks. All grids are
 * read once into a DataTable with sorted end coordinates, curve type and orientation. For each
 * chosen configuration code, the rows are filtered and ordered by position, given consecutive
 * marks, and written back to the grids. Settings come from an XML file found through a chain of
 * AppDomain config keys; defaults are built and saved when reading yields nothing. Names are
 * written in two passes, first with trailing apostrophes and then plain, so swapping names between
 * grids does not clash, and a separate entry point reads the same settings to register or
 * unregister the grid updater.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;

using System.Windows.Forms;

using System.Xml.Serialization;

using System.Data;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Properties;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

using Ac.Mui;



namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortGrids
{
    public partial class AutoSortGrids
    {

        /// <summary>
        /// Entry point for a sort run. The grid table is built once and shared, and each code in
        /// the adjusted list takes its own filtered copy. A grid matched by two codes can therefore
        /// be renamed by each in turn. PreCheckList changes settingsList in place before the loop.
        /// </summary>
        public static void AutomaticSort(Document doc, List<string> settingsList)
        {
            Dictionary<string, string> tempAutomaticSortGridsSettings = new Dictionary<string, string>();
            tempAutomaticSortGridsSettings["A"] = "1";
            tempAutomaticSortGridsSettings["H"] = "A";
            tempAutomaticSortGridsSettings["V"] = "1";
            
            DataTable dtGridData = BuildDataTable(doc);

            // Initialize and show progress form
            FormProgressThread.ProgressStatus(Localization.GetString("messageSortingGrids"));

            // Deserialize xml
            SortGridsXmlObject xmlSettings = DeserializeSettings();

            // Change project settings list for correct sort 
            PreCheckList(settingsList, xmlSettings);

            // Loop through setting list and sort grids
            foreach (string configurationCode in settingsList)
            {

                // The copy is separate from dtGridData, so names written for one code never show
                // up in the rows another code sees.
                DataTable dtSortGridData = ApplyFilterToDataTable(dtGridData, xmlSettings.settings[configurationCode]);

                // A start mark whose symbol type changes more than once ends the run here, so
                // codes later in the list are not processed.
                if (!MarkGrids(dtSortGridData, xmlSettings.settings[configurationCode]))
                {
                    return;
                }
                
                // Updates grids names
                if (!IsNewNamesEqualToOldNames(dtSortGridData))
                {
                    // Skipped when every row already carries its new name, so an order that is
                    // already right makes no change to the document.
                    UpdateDocument(doc, dtSortGridData);
                }
                
            }
			
            FormProgressThread.Finish();
        }

        /// <summary>
        /// Writes NewName into the rows in their order from the start mark. Returns false, leaving
        /// the rows unnamed, for a mark whose symbol type changes more than once.
        /// </summary>
        internal static bool MarkGrids(DataTable dtSortGridData, SortGridsSettings gridSortSettings)
        {
            string startMarkValue = gridSortSettings.startMarkValue;

            bool checkMarks = true;
            // Only when changeLastSymbol is off. With it on, or when the doubled-letter path
            // declines, the general path below names the rows.
            if ((startMarkValue.Length >= 2) & !gridSortSettings.changeLastSymbol)
            {
                if (CheckAndMarkAASituations(dtSortGridData, startMarkValue))
                {
                    checkMarks = false;
                }
            }
            
            // The time course in the case of all the symbols are the same and Stellox small letters
            if (checkMarks)
            {
                // Starting value for the algorithm options
                int markAlgorithmIndex = GetMarkAlgorithm(startMarkValue);

                // Are all equal symbols
                if (markAlgorithmIndex == -2) 
                {
                    // No names are written, and the caller stops the run.
                    return false;
                }
                                    
                // Prefix name
                string addendum = "";
                // It must start giving values ​​from the index
                string MarkValue = startMarkValue;

                // Splits at the one type change: "A1" gives prefix "A" and counter "1", and "12A"
                // gives prefix "12" and counter "A". With index -1 the whole start is the counter.
                if (markAlgorithmIndex > 0)
                {
                    addendum = startMarkValue.Substring(0, markAlgorithmIndex);
                    MarkValue = startMarkValue.Substring(markAlgorithmIndex);
                }

                // Which case the symbols?
                bool uppercase = (MarkValue != MarkValue.ToLower());

                // Command string range containing uppercase and lowercase letters. It can not be allowed frankly!
                if (uppercase)
                {
                    // Digits have no case, so a numeric counter takes the lowercase branch, which
                    // leaves it unchanged.
                    MarkValue = MarkValue.ToUpper();
                }
                else
                {
                    MarkValue = MarkValue.ToLower();
                }

                // Starting values ​​for the algorithm
                string sTempString = MarkValue;
                int iTempValue = 0;
                
                // At the outset of the figures could have been so I numeric solution
                bool numeric = false;
                
                try
                {
                    // Only a FormatException is caught. The counter "1" gives 1 and sets numeric,
                    // while "B" fails here and goes on to the letter conversion below.
                    iTempValue = Convert.ToInt32(sTempString);
                    // Now we're dealing with the numbers
                    numeric = true;
                }
                catch(FormatException)
                {
                    // Convert it back to the figure MarkValue
                }
                
                try
                {
                    if (!numeric) 
                    {
                        if (uppercase)
                        {
                            // MyFunc turns the letter counter into a number. Any exception from
                            // either conversion makes the counter start at 0.
                            iTempValue = MyFunc.LetterToNumber(sTempString);
                        }
                        else
                        {
                            iTempValue = MyFunc.LetterToNumberLower(sTempString);
                        }
                    }
                    
                }
                catch (Exception)
                {
                    iTempValue = 0;
                }
                
                // Construction of tags on the same rule for each symbol
                int markValue = iTempValue;
                // For example, prefix "A" with numeric counter 1 over three rows gives A1, A2, A3.
                markValue = BuildMark(dtSortGridData, addendum, uppercase, numeric, markValue);
            }
            return true;
        }

        /// <summary>
        /// Handles starts made of one repeated letter, such as "AA". Every row gets a string of the
        /// same length built from one letter that steps per row, AA, BB, CC. Each position keeps
        /// the case of the start's character at that position, so "Aa" gives Aa, Bb. Returns true
        /// only when it named the rows.
        /// </summary>
        private static bool CheckAndMarkAASituations(DataTable dtGridData, string startMarkValue)
        {
            // You need to check how many are marked on each group of directions A, 
            // and how to be evaluated as such as my decision to us 3 A and 5A 23 and item 3 "starting symbol character?
            // Use the option Standart
            
            if (IsAllSymbolsEqualAndLetters(startMarkValue))
            {
                char symbol = startMarkValue[0];
                
                // localB is taken from the uppercase form of the letter and is used only for the
                // size check. localC is taken in the letter's own case and steps per row.
                int localB = MyFunc.LetterToNumber((char.ToUpper(symbol)).ToString());
                int localC = 0;
                try
                {
                    if (char.IsUpper(symbol))
                    {
                        localC = MyFunc.LetterToNumber(symbol.ToString());
                    }
                    else
                    {
                        localC = MyFunc.LetterToNumberLower(symbol.ToString());
                    }
                }
                catch (Exception)
                {
                    // Declining here hands the start mark to the general path in MarkGrids.
                    return false;
                }
                
                
                // Names the rows only when their count is at most 27 minus the number MyFunc gives
                // the uppercase start letter. Otherwise it returns false and the general path
                // names them instead.
                if ((dtGridData.Rows.Count <= (27) - localB))
                {
                    for (int i = 0; i <= dtGridData.Rows.Count - 1; i++)
                    {
                        string localLetter = "";
                        for (int j = 0; j <= startMarkValue.Length - 1; j++)
                        {
                            if (char.IsUpper(startMarkValue[j]))
                            {
                                localLetter += MyFunc.NumberToLetter(localC);
                            }
                            else
                            {
                                localLetter += MyFunc.NumberToLetterLower(localC);
                            }

                        }
                        dtGridData.Rows[i]["NewName"] = localLetter;
                        localC += 1;
                    }
                    return true;
                }
            }
            
            return false;

        }

        /// <summary>
        /// Compares case-insensitively, so "Aa" passes while "A1" and "AB" fail. A string of zero
        /// or one character returns true without any check.
        /// </summary>
        private static bool IsAllSymbolsEqualAndLetters(string text)
        {
            if (text.Length > 1)
            {
                text = text.ToUpper();
                char firstSymbol = text[0];
                for (int i = 0; i <= text.Length - 1; i++)
                {
                    if (Char.IsLetter(text[i]))
                    {
                        if (firstSymbol == text[i])
                        {
                            continue;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// True when each row's NewName string equals its Name. A null NewName reads as empty, so
        /// it differs from any non-empty name. An empty table returns true.
        /// </summary>
        private static bool IsNewNamesEqualToOldNames(DataTable dtGridData)
        {
            for (int i = 0; i <= dtGridData.Rows.Count - 1; i++)
            {
                if (dtGridData.Rows[i]["NewName"].ToString() != dtGridData.Rows[i]["Name"].ToString())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Changes the caller's list in place. When D is chosen and the V settings include
        /// diagonals, D is dropped and V is moved to the end, or added there if absent, so
        /// diagonals are named in the vertical pass. Otherwise the H settings are tried the same
        /// way. If neither includes them, D stays and gets its own pass. C is handled alike through
        /// showArc.
        /// </summary>
        private static void PreCheckList(List<string> settingsList, SortGridsXmlObject xmlSettings)
        {

            // Diagonal
            // Take into account that the diagonal "believe" if "V" or "H" are selected
            if (settingsList.Contains("D"))
            {

                if (xmlSettings.settings["V"].showDiagonal)
                {
                    settingsList.Remove("D");
                    settingsList.Remove("V");
                    settingsList.Add("V");
                }
                else if (xmlSettings.settings["H"].showDiagonal)
                {
                    settingsList.Remove("D");
                    settingsList.Remove("H");
                    settingsList.Add("H");
                }

            }

            // Arc
            // Take into account that the arc "believe" if "V" or "H" are selected
            if (settingsList.Contains("C"))
            {
                if (xmlSettings.settings["V"].showArc)
                {
                    settingsList.Remove("C");
                    settingsList.Remove("V");
                    settingsList.Add("V");
                }
                else if (xmlSettings.settings["H"].showArc)
                {
                    settingsList.Remove("C");
                    settingsList.Remove("H");
                    settingsList.Add("H");
                }
            }

        }

        /// <summary>
        /// Each location value is looked up first under its AutoSortGrids key, then under the
        /// shared ApplicationData key, then from the resource default. When DeserializeXml yields
        /// nothing of the expected type, defaults are built and saved.
        /// </summary>
        private static SortGridsXmlObject DeserializeSettings()
        {
            string strDefaultAppDataProduct = Resources.ApplicationData_Product;
            string strDefaultAppDataSubProduct = Resources.ApplicationData_SubProduct;

            string appDataProduct = ConfigAppDomain.GetValue("ApplicationData_Product",
                                                           strDefaultAppDataProduct);
            string appDataSubProduct = ConfigAppDomain.GetValue("ApplicationData_SubProduct",
                                                               strDefaultAppDataSubProduct);

            string AppDataProduct = ConfigAppDomain.GetValue("AutoSortGrids_ApplicationData_Product",
                                                           appDataProduct);
            string AppDataSubProduct = ConfigAppDomain.GetValue("AutoSortGrids_ApplicationData_SubProduct",
                                                               appDataSubProduct);


            SortGridsXmlObject xmlSettings = (ApplicationData.DeserializeXml(typeof(SortGridsXmlObject), FormSortGrids.XmlFileName,
                                                                             AppDataProduct, AppDataSubProduct)) as SortGridsXmlObject;
            
            if (xmlSettings == null)
            {
                InitalizeDefaultSettings(ref xmlSettings);
            }

            return xmlSettings;

        }

        /// <summary>
        /// Replaces the caller's reference with five entries, one for each of the codes A, H, V, D
        /// and C. H starts from "A" and the others from "1".
        /// </summary>
        private static void InitalizeDefaultSettings(ref SortGridsXmlObject xmlSettings)
        {
            // Initalize default settings
            xmlSettings = new SortGridsXmlObject();
            xmlSettings.Add("A", new SortGridsSettings("A", "1", false, false, true));
            xmlSettings.Add("H", new SortGridsSettings("H", "A", false, false, true));
            xmlSettings.Add("V", new SortGridsSettings("V", "1", false, false, true));
            xmlSettings.Add("D", new SortGridsSettings("D", "1", false, false, true));
            xmlSettings.Add("C", new SortGridsSettings("C", "1", false, false, true));
            xmlSettings.previouslySelectedSettings = "A";

             // Serialize default settings to xml files
            string strDefaultAppDataProduct = Resources.ApplicationData_Product;
            string strDefaultAppDataSubProduct = Resources.ApplicationData_SubProduct;

            string appDataProduct = ConfigAppDomain.GetValue("ApplicationData_Product",
                                                           strDefaultAppDataProduct);
            string appDataSubProduct = ConfigAppDomain.GetValue("ApplicationData_SubProduct",
                                                               strDefaultAppDataSubProduct);

            string AppDataProduct = ConfigAppDomain.GetValue("AutoSortGrids_ApplicationData_Product",
                                                           appDataProduct);
            string AppDataSubProduct = ConfigAppDomain.GetValue("AutoSortGrids_ApplicationData_SubProduct",
                                                               appDataSubProduct);

            // Saved under the same file name and location that DeserializeSettings reads, so the
            // next run finds these settings.
            ApplicationData.SerializeXml(xmlSettings, FormSortGrids.XmlFileName, AppDataProduct, AppDataSubProduct);

                        
        }

        /// <summary>
        /// Renames in two passes. The first gives every named grid its new name plus trailing
        /// apostrophes, and the second strips them. Without the first pass, swapping the names of
        /// two grids, say 1 and 2, would fail because each target name is still held by the other
        /// grid.
        /// </summary>
        private static void UpdateDocument(Document doc, DataTable dtGridData)
        {
            
            dtGridData.AcceptChanges();
            // The table may hold only some of the grids; the others can hold names too.
            int gridCount = new FilteredElementCollector(doc).OfClass(typeof(Grid)).GetElementCount();
            
            foreach (DataRow dr in dtGridData.Rows)
            {
                if (!ReferenceEquals(dr["NewName"], DBNull.Value))
                {
                    // The lookup of "id" finds the "Id" column, since DataRow column names also
                    // match case-insensitively when unique.
                    ElementId gridId = new ElementId(Convert.ToInt32(dr["id"]));
                    Grid grid = doc.GetElement(gridId) as Grid;

                    // For two parallel dimensions to the same grid version
                    // When changing dimensions displayed the combination of X and Y
                    bool redoFlags = true;
                    string prefixSymbols = "'";
                    // Each failed rename adds one more apostrophe and tries again, until a suffixed
                    // name is accepted or more apostrophes than there are grids have all failed,
                    // since a clash alone cannot take that many names.
                    while (redoFlags)
                    {
                        try
                        {
                            // It is important grid.Name change as it affects the dimension!
                            if (grid.Name != dr["NewName"].ToString())
                            {
                                // A grid that already holds its target name is left alone in both
                                // passes.
                                grid.Name = dr["NewName"].ToString() + prefixSymbols;
                            }
                            redoFlags = false;
                        }
                        catch (Exception)
                        {
                            prefixSymbols += "'";
                            // With 3 grids, suffixes of one to four apostrophes are tried before
                            // giving up.
                            if (prefixSymbols.Length > gridCount + 1)
                            {
                                redoFlags = false;
                            }
                        }
                    }
                }
            }

            // Using the new Name the shaping of the Name "./'.

            bool showGridNamesExistedMessage = false;

            foreach (DataRow dr in dtGridData.Rows)
            {
                if (!ReferenceEquals(dr["NewName"], DBNull.Value))
                {
                    ElementId gridId = new ElementId(Convert.ToInt32(dr["id"]));
                    Grid grid = doc.GetElement(gridId) as Grid;
                    try
                    {
                        // It is important grid.Name change as it affects the dimension!
                        if (grid.Name != dr["NewName"].ToString())
                        {
                            // The other grids of the table now hold suffixed names, so a clash
                            // here can come only from a grid outside the table. A grid that fails
                            // keeps its suffixed name.
                            grid.Name = dr["NewName"].ToString();
                        }
                    }
                    catch (Exception)
                    {
                        // Failed to change the grid.Name values ​​to take into account the mistakes $ Added dimension

                        if (!showGridNamesExistedMessage)
                        {
                            string message1 = Localization.GetString("messageUnableChangeGridNames");
                            string message2 = Localization.GetString("messageNamesUseOtherGrids");
                            string message3 = Localization.GetString("messagePseudoMarks");
                            string caption = Localization.GetString("messageBoxCaptionMessage");
                            
                            showGridNamesExistedMessage = true;
                        }                        
                    }
                }
            }
        }
        
        /// <summary>
        /// Writes consecutive names down the rows in their current order and returns the value
        /// after the last one. With prefix "A", numeric and number 1, three rows get A1, A2, A3 and
        /// 4 is returned. Letter names come from MyFunc in the counter's case.
        /// </summary>
        private static int BuildMark(DataTable dtGridData, string prefix, bool uppercase, bool numeric, int number)
        {
            for (int i = 0; i <= dtGridData.Rows.Count - 1; i++)
            {
                if (numeric)
                {
                    dtGridData.Rows[i]["NewName"] = prefix + number.ToString();
                }
                else if (uppercase)
                {
                    dtGridData.Rows[i]["NewName"] = prefix + MyFunc.NumberToLetter(number);
                }
                else
                {
                    dtGridData.Rows[i]["NewName"] = prefix + MyFunc.NumberToLetterLower(number);
                }
                number = number + 1;
            }

            return number;
        }
        

        /// <summary>
        /// Scans neighbouring characters for changes of symbol type. No change gives -1, one change
        /// gives the index where it happens, and a second change gives -2 at once. For example,
        /// "12" gives -1, "AB12" gives 2 and "A1B" gives -2.
        /// </summary>
        private static int GetMarkAlgorithm(string markStartvalue)
        {
            int markAlgorithmIndex = -1;

            // The value of the index of the change "algorithm.
            // If -1 = change, but today and tomorrow have not changed the algorithm
            // If -2 = all of the same symbol

            // Getting started
            char symbol1 = markStartvalue[0];
            FormSortGridsOld.SymbolType lastSymbolType = GetSymbolType(symbol1);

            for (int i = 1; i <= markStartvalue.Length - 1; i++)
            {
                char symbol2 = markStartvalue[i];
                FormSortGridsOld.SymbolType symbolType = GetSymbolType(symbol2);
                if (symbolType != lastSymbolType)
                {
                    if (markAlgorithmIndex >= 0)
                    {
                        // Soon after the change
                        // Exit with the indication that the algorithm did not change
                        markAlgorithmIndex = -2;
                        return markAlgorithmIndex;
                    }
                    else
                    {
                        // Observed at least one change
                        // Come back with a variable from that, IPV index characters
                        markAlgorithmIndex = i;
                    }
                }
                lastSymbolType = symbolType;
            }
            return markAlgorithmIndex;
        }

        /// <summary>
        /// Characters for which char.IsNumber holds are Numeric. Otherwise a character that changes
        /// under ToLower is Upper, and every other one, punctuation included, is Lower, so "A-1"
        /// has two type changes. Undefined is returned only if an exception is thrown.
        /// </summary>
        private static FormSortGridsOld.SymbolType GetSymbolType(char character)
        {
            var result = FormSortGridsOld.SymbolType.Undefined;
            try
            {
                if ((char.IsNumber(character)))
                {
                    return FormSortGridsOld.SymbolType.Numeric;
                }
                bool isUpper = (!(character == Char.ToLower(character)));
                if (isUpper)
                {
                    return FormSortGridsOld.SymbolType.Upper;
                }
                else
                {
                    return FormSortGridsOld.SymbolType.Lower;
                }
            }
            catch (Exception)
            { }
            return result;
        }

        /// <summary>
        /// Sets the filter and sort on the shared table's default view and returns a copy. Names
        /// written into the result never touch the source rows, and the next call replaces both
        /// view settings. Horizontal grids are ordered by their lower Y and everything else by the
        /// lower X, ascending, so the lowest or leftmost grid gets the start mark. An unknown code
        /// returns the source table itself, its view's filter and sort cleared.
        /// </summary>
        private static DataTable ApplyFilterToDataTable(DataTable dtGridData, SortGridsSettings gridSortSettings)
        {

            if (gridSortSettings.configurationCode == "H")
            {

                // With both flags on, the filter reads Orientation='Horizontal' OR
                // Orientation='Diagonal' OR CurveType='Arc'.
                string rowFilter = "Orientation='Horizontal'";

                if (gridSortSettings.showDiagonal)
                {
                    rowFilter += " OR Orientation='Diagonal'";
                }

                if (gridSortSettings.showArc)
                {
                    rowFilter += " OR CurveType='Arc'";
                }

                dtGridData.DefaultView.RowFilter = rowFilter;
                dtGridData.DefaultView.Sort = "Y0";

                // ToTable copies the visible rows in sort order.
                return dtGridData.DefaultView.ToTable();
            }
            else if (gridSortSettings.configurationCode == "V")
            {
                string rowFilter = "Orientation='Vertical'";

                if (gridSortSettings.showDiagonal)
                {
                    rowFilter += " OR Orientation='Diagonal'";
                }

                if (gridSortSettings.showArc)
                {
                    rowFilter += " OR CurveType='Arc'";
                }

                dtGridData.DefaultView.RowFilter = rowFilter;
                dtGridData.DefaultView.Sort = "X0";

                return dtGridData.DefaultView.ToTable();
            }
            else if ((gridSortSettings.configurationCode == "D"))
            {
                // Arcs carry Orientation 'Arc', so they are reached through CurveType and never
                // through Orientation.
                string rowFilter = "Orientation='Diagonal'";

                if (gridSortSettings.showArc)
                {
                    rowFilter += " OR CurveType='Arc'";
                }

                dtGridData.DefaultView.RowFilter = rowFilter;
                dtGridData.DefaultView.Sort = "X0";

                return dtGridData.DefaultView.ToTable();
            }
            else if ((gridSortSettings.configurationCode == "C"))
            {
                string rowFilter = "CurveType='Arc'";

                if (gridSortSettings.showDiagonal)
                {
                    rowFilter += " OR Orientation='Diagonal'";
                }

                dtGridData.DefaultView.RowFilter = rowFilter;
                dtGridData.DefaultView.Sort = "X0";

                return dtGridData.DefaultView.ToTable();
            }

            dtGridData.DefaultView.RowFilter = "";
            dtGridData.DefaultView.Sort = "";
            return dtGridData;
        }

        /// <summary>
        /// Returns null when the document has no grids. Orientation is filled in a second loop,
        /// once every row has its sorted coordinates.
        /// </summary>
        private static DataTable BuildDataTable(Document doc)
        {

            DataTable dtGridData = new DataTable("dtGridData");
            DataSet dsData = new DataSet("dsData");
            
            dtGridData.Columns.Add("Id", typeof(int));
            dtGridData.Columns.Add("NewName", typeof(string));
            dtGridData.Columns.Add("Name", typeof(string));
            dtGridData.Columns.Add("X0", typeof(double));
            dtGridData.Columns.Add("Y0", typeof(double));
            dtGridData.Columns.Add("X1", typeof(double));
            dtGridData.Columns.Add("Y1", typeof(double));
            dtGridData.Columns.Add("CurveType", typeof(string));
            dtGridData.Columns.Add("Orientation", typeof(string));

            dsData.Tables.Add(dtGridData);

            var col = new FilteredElementCollector(doc);
            col = col.OfClass(typeof(Grid));
            List<Element> lst = col.ToElements() as List<Element>;

            foreach (Grid grd in lst)
            {
                Curve curve = grd.Curve;

                DataRow drNew = dtGridData.NewRow();
                // A curve that is neither a Line nor an Arc leaves CurveType and Orientation null,
                // so no filter selects it.
                if (curve is Line)
                {
                    drNew["CurveType"] = "Line";
                }
                else if (curve is Arc)
                {
                    drNew["CurveType"] = "Arc";
                }


                drNew["Id"] = grd.Id.IntegerValue;
                drNew["Name"] = grd.Name;

                // Stores lower and upper X and Y whatever the direction of the curve. A line from
                // (10, 5) to (10, -3) gets X0 = X1 = 10, Y0 = -3 and Y1 = 5. For an arc only its
                // two end points count.
                double xMin = curve.get_EndPoint(0).X;
                double xMax = curve.get_EndPoint(1).X;
                if (xMin < xMax)
                {
                    drNew["X0"] = xMin;
                    drNew["X1"] = xMax;
                }
                else
                {
                    drNew["X0"] = xMax;
                    drNew["X1"] = xMin;
                }

                double yMin = curve.get_EndPoint(0).Y;
                double yMax = curve.get_EndPoint(1).Y;
                if (yMin < yMax)
                {
                    drNew["Y0"] = yMin;
                    drNew["Y1"] = yMax;
                }
                else
                {
                    drNew["Y0"] = yMax;
                    drNew["Y1"] = yMin;
                }

                dtGridData.Rows.Add(drNew);
            }

            if (dtGridData.Rows.Count == 0)
            {
                return null;
            }

            foreach (DataRow dr in dtGridData.Rows)
            {
                if (dr["CurveType"].ToString() == "Line")
                {
                    // Vertical is tested first, with a tolerance of 0.001 in the document's
                    // internal units, so the line above is Vertical. A line whose X and Y
                    // differences are both within tolerance also lands there.
                    if (Math.Abs((double)dr["X0"] - (double)dr["X1"]) < .001)
                    {
                        dr["Orientation"] = "Vertical";
                    }
                    else if (Math.Abs((double)dr["Y0"] - (double)dr["Y1"]) < .001)
                    {
                        dr["Orientation"] = "Horizontal";
                    }
                    else
                    {
                        dr["Orientation"] = "Diagonal";
                    }
                }
                else if (dr["CurveType"].ToString() == "Arc")
                {
                    dr["Orientation"] = "Arc";
                }
            }

            return dtGridData;
        }

        /// <summary>
        /// Enables or disables auto sort grids trigger, depending on user setting.
        /// </summary>
        public static void EnableDisableAutoSortGridsTrigger(AddInId activeAddInId)
        {
            // The location is found through the same key chain that DeserializeSettings uses, so
            // both read the same file.
            string strDefaultAppDataProduct = Resources.ApplicationData_Product;
            string strDefaultAppDataSubProduct = Resources.ApplicationData_SubProduct;

            string appDataProduct = ConfigAppDomain.GetValue("ApplicationData_Product",
                                                           strDefaultAppDataProduct);
            string appDataSubProduct = ConfigAppDomain.GetValue("ApplicationData_SubProduct",
                                                               strDefaultAppDataSubProduct);

            string AppDataProduct = ConfigAppDomain.GetValue("AutoSortGrids_ApplicationData_Product",
                                                           appDataProduct);
            string AppDataSubProduct = ConfigAppDomain.GetValue("AutoSortGrids_ApplicationData_SubProduct",
                                                               appDataSubProduct);


            SortGridsXmlObject xmlSettings = (ApplicationData.DeserializeXml(typeof(SortGridsXmlObject), FormSortGrids.XmlFileName,
                                                                             AppDataProduct, AppDataSubProduct)) as SortGridsXmlObject;

            // When the settings cannot be read, the updater's registration is left as it was.
            if (xmlSettings != null)
            {
                if (xmlSettings.automaticallySortGrids)
                {
                    GridUpdater.RegisterUpdater(activeAddInId);
                }
                else
                {
                    GridUpdater.UnregisterUpdater(activeAddInId);
                }
            }
        }
    }

}
