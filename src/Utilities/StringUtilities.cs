/*
 * Extracts the suffix that follows a separator in each type name of a Revit family, then ranks,
 * compares and advances those suffixes. findFamilyTypesHavingSeparator and getEarliestSymbol both
 * extract suffixes through getSymbolsAfterSeparator. isValidSymbol checks a candidate against that
 * set, and getNextSymbolFromSymbol produces the next suffix. A suffix is read as an integer first
 * and otherwise as a letter sequence, ranked in base 26 with A as 1 and AA as 27.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms;
using Autodesk.Revit.DB;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
    public static class StringUtilities
    {

          /// <summary>
          /// An integer string is incremented, so "7" gives "8". A letter string goes through the
          /// naming form's converters, is increased by one and is converted back. An empty input,
          /// or one that fits neither branch, yields an empty string.
          /// </summary>
          public static string getNextSymbolFromSymbol(string symbol)
        {
            string result = "";
            if (symbol != "")
            {
                bool okey = false;
                int intNumber = 0;
                try
                {
                    // A non-numeric suffix throws FormatException, which is logged and leaves okey
                    // false so the letter path runs.
                    intNumber = Convert.ToInt32(symbol);
                    okey = true;
                }
                catch (System.FormatException ex)
                {
                    DebugUtilities.WriteLine(ex);
                }
                if (okey)
                {
                    intNumber += 1;
                    result = intNumber.ToString();
                    return result;
                }
                else
                {
                    if (NamingConfigurationForm.IsLower(symbol))
                    {
                        int symbolAsNumber = NamingConfigurationForm.LetterToNumberLower(symbol);
                        symbolAsNumber++;

                        result = NamingConfigurationForm.NumberToLetterLower(symbolAsNumber);
                    }
                    else if (NamingConfigurationForm.IsUpper(symbol))
                    {
                        int symbolAsNumber = NamingConfigurationForm.LetterToNumber(symbol);
                        symbolAsNumber++;

                        result = NamingConfigurationForm.NumberToLetter(symbolAsNumber);
                    }
                }
            }
            return result;
        }



        //for speeding the system it is better to send families as a parameter than read from revit all the time
        public static bool isValidSymbol(string separator,string symbolToCheck, Family fam)
     {
            // Rejects the candidate if its all-lower or all-upper form already appears as a
            // suffix, so "b" clashes with an existing "B". Existing suffixes are compared exactly
            // as extracted.
            List<string> lSymbols = findFamilyTypesHavingSeparator(separator, fam);
            bool isValid = true;
            if(lSymbols.Contains(symbolToCheck.ToLower()))
            isValid=false;
            
            if(lSymbols.Contains((symbolToCheck.ToUpper())))
            isValid=false;
        
            return isValid;
            
 }





           /// <summary>
           /// Returns suffixes in family order and keeps duplicates. Types whose names lack the
           /// separator or end with it yield an empty suffix and are skipped.
           /// </summary>
           public static List<string> findFamilyTypesHavingSeparator(string separator, Family _family)
        {
            List<string> lSymbols = new List<string>();
            String stSymbol = String.Empty;

            foreach (FamilySymbol fs in _family.Symbols)
            {
                stSymbol = getSymbolsAfterSeparator(fs.Name, separator);

                if (stSymbol != String.Empty)
                {
                    lSymbols.Add(stSymbol);
                }

                stSymbol = String.Empty;
            }                                
            return lSymbols;
        }












        /// <summary>
        /// Returns the suffix with the lowest rank. Integers rank by value, all-lower strings by
        /// LetterToNumberLower and all-upper strings by LetterToNumber. Among "3", "b" and "A" the
        /// ranks are 3, 2 and 1, so "A" is returned. An empty separator or a family with no
        /// suffixes gives an empty string.
        /// </summary>
        public static string getEarliestSymbol(string separator, Family _family)
        {
            List<string> lSymbols = new List<string>();
            int smallestIndex = 0;
            if (separator != "")
            {
                String stSymbol = "";

                foreach (FamilySymbol fs in _family.Symbols)
                {
                    stSymbol = getSymbolsAfterSeparator(fs.Name, separator);

                    if (stSymbol != "")
                    {
                        lSymbols.Add(stSymbol);
                    }

                    stSymbol = "";
                }
                // Because mcSymbol starts at 1000, only a rank below 1000 can move smallestIndex;
                // if none does, the first collected suffix is returned. The strict comparison
                // keeps the earliest of equal ranks.
                int mcSymbol = 1000; int msSymbol = 0;
                foreach (string ssymbol in lSymbols)
                {
                    bool okey = false;
                    int intNumber = 0;
                    try
                    {
                        intNumber = Convert.ToInt32(ssymbol);
                        okey = true;



                    }
                    catch (System.FormatException ex)
                    {
                        DebugUtilities.WriteLine(ex);
                    }

                    if (okey)
                    {
                        msSymbol = intNumber;
                        if (msSymbol < mcSymbol)
                        {
                            smallestIndex = lSymbols.IndexOf(ssymbol);
                            mcSymbol = msSymbol;
                        }

                    }
                    else
                    {
                        // A non-numeric suffix with no upper-case letters, such as "1a", also
                        // lands here. The converter returns 0 for it, which ranks it ahead of
                        // every positive number or letter sequence.
                        if (IsLower(ssymbol))
                        {
                            msSymbol = LetterToNumberLower(ssymbol);
                            if (msSymbol < mcSymbol)
                            {
                                smallestIndex = lSymbols.IndexOf(ssymbol);
                                mcSymbol = msSymbol;
                            }
                        }
                        else if (IsUpper(ssymbol))
                        {
                            msSymbol = LetterToNumber(ssymbol);
                            if (msSymbol < mcSymbol)
                            {
                                smallestIndex = lSymbols.IndexOf(ssymbol);
                                mcSymbol = msSymbol;
                            }
                        }

                    }


                }
                if (lSymbols.Count == 0)
                    return "";


                return lSymbols[smallestIndex];


            }
            else
                return "";











        }

        /// <summary>
        /// Returns true when no character is upper-case, so digits, punctuation and the empty
        /// string all count as lower.
        /// </summary>
        public static bool IsLower(string value)
        {
            for (int i = 0; i < value.Length; i++)
            {
                if (char.IsUpper(value[i])) return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true when no character is lower-case, so a string without cased letters passes
        /// both this and IsLower.
        /// </summary>
        public static bool IsUpper(string value)
        {
            for (int i = 0; i < value.Length; i++)
            {
                if (char.IsLower(value[i])) return false;
            }
            return true;
        }


        /// <summary>
        /// Reads an A–Z string as bijective base 26, like spreadsheet columns. The last letter adds
        /// its position, and each earlier letter adds its position times a rising power of 26, so
        /// "AB" is 26 + 2 = 28. Any character outside A–Z, or an empty string, gives 0.
        /// </summary>
        public static int LetterToNumber(string letters)
        {
            int sum, i, j;
            int len = letters.Length - 1;
            int carpan = (int)(((byte)'A'));

            sum = 0;
            j = 0;
            for (i = len; i >= 0; i--)
            {
                if (letters[i] < 'A' || letters[i] > 'Z') return 0;
                if (i == len)
                    sum += letters[i] - carpan + 1;
                else
                {
                    j += 1;
                    sum += Convert.ToInt32(Math.Pow(26, j)) * (letters[i] - carpan + 1);
                }
            }

            return sum;
        }

        /// <summary>
        /// Uses the same computation for a–z, so "z" is 26 and "aa" is 27.
        /// </summary>
        public static int LetterToNumberLower(string letters)
        {
            int sum, i, j;
            int len = letters.Length - 1;
            int carpan = (int)(((byte)'a'));

            sum = 0;
            j = 0;
            for (i = len; i >= 0; i--)
            {
                if (letters[i] < 'a' || letters[i] > 'z') return 0;
                if (i == len)
                    sum += letters[i] - carpan + 1;
                else
                {
                    j += 1;
                    sum += Convert.ToInt32(Math.Pow(26, j)) * (letters[i] - carpan + 1);
                }
            }

            return sum;
        }




         /// <summary>
         /// Builds the pattern .*separator(?&lt;afterSeparator&gt;.*). Because the leading .* is
         /// greedy, the group captures the text after the last separator, so "Door-A-B" with "-"
         /// gives "B". Names without the separator give an empty string.
         /// </summary>
         public static string getSymbolsAfterSeparator(string name, string separator)
        {
            // Only these single regex metacharacters are escaped; any other separator goes into
            // the pattern as written.
            if (separator == "*") separator = "\\*";
            if (separator == ".") separator = "\\.";
            if (separator == "+") separator = "\\+";
            if (separator == "?") separator = "\\?";
            if (separator == "(") separator = "\\(";
            if (separator == ")") separator = "\\)";
            if (separator == "[") separator = "\\[";
            if (separator == "]") separator = "\\]";
            string dummy = ".*" + separator + "(?<afterSeparator>.*)";

            dummy = dummy.ToString();
            Regex regex = new Regex(dummy);

            MatchCollection mc = regex.Matches(name);
            string afterSeparator = "";

            foreach (Match m in mc)
            {

                afterSeparator = m.Groups["afterSeparator"].Value;



            }
            return afterSeparator;
        }
    }
    }
