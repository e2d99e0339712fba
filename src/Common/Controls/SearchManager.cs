/*
 * Runs one text search over a given set of element ids in the active Revit document and returns
 * the ids that match. Search resolves each id to a Family and, according to the localized
 * search-type label in the request, tests either the family name or each of its type names with
 * CompareType. Matching family ids and matching type ids collect in two separate sets. The family
 * set is returned if it is non-empty, otherwise the type set, otherwise null. The sets belong to
 * the instance and are never cleared, so a second Search call on the same instance returns results
 * accumulated across both calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.Mui;
using System.Globalization;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    public class SearchManager
    {
        /// <summary>
        /// Candidate ids, iterated directly by Search, so the set must be non-null. Ids that are
        /// null, not found or not a Family are skipped.
        /// </summary>
        private HashSet<ElementId> Families{get;set;}
  
        private SearchRequestManager SearchSettings { get; set; }

        private ExternalCommandData _commandData;

        private Document doc;

        /// <summary>
        /// Filled with family ids by family-name searches.
        /// </summary>
        private HashSet<ElementId> FoundFamilies { get; set; }

        /// <summary>
        /// Filled with FamilySymbol ids by type-name searches, so the caller receives type ids
        /// rather than family ids for that search type.
        /// </summary>
        private HashSet<ElementId> FoundTypes { get; set; }

        /// <summary>
        /// The document is taken from commandData at construction, so commandData must have an
        /// active UI document. Results refer to that document even if the active one changes later.
        /// </summary>
        public SearchManager(HashSet<ElementId> families, SearchRequestManager searchSettings, ExternalCommandData commandData)
        {
            this.FoundFamilies = new HashSet<ElementId>();
            this.FoundTypes = new HashSet<ElementId>();
            this.Families = families;
            this.SearchSettings = searchSettings;
            this._commandData = commandData;
            this.doc = _commandData.Application.ActiveUIDocument.Document;
        }

        public HashSet<ElementId> Search()
        {
            foreach (ElementId elId in this.Families)
            {
                if (elId != null)
                {
                    // The request type is compared with localized labels. A label matching neither
                    // key skips every id, and Search then returns null.
                    if (this.SearchSettings.SearchType == Localization.GetString("comboBoxItemSearchControlSearchFamilyName"))
                    {
                        Element element = this.doc.GetElement(elId);
                        if (element != null && element is Family)
                        {
                            Family family = element as Family;
                            if (this.CompareType(this.SearchSettings.SearchText, family.Name, false, this.SearchSettings.SearchCondition))
                            {
                                this.FoundFamilies.Add(elId);
                            }
                        }
                    }
                    else if (this.SearchSettings.SearchType == Localization.GetString("comboBoxItemSearchControlSearchFamilyTypeName"))
                    {
                        Element element = this.doc.GetElement(elId);
                        if (element != null && element is Family)
                        {
                            Family family = element as Family;
                            // Each type of the family is tested on its own. A family with three
                            // types whose names all contain the text adds three type ids and no
                            // family id.
                            foreach (FamilySymbol familySymbol in family.Symbols)
                            {
                                if (this.CompareType(this.SearchSettings.SearchText, familySymbol.Name, false, this.SearchSettings.SearchCondition))
                                {
                                    this.FoundTypes.Add(familySymbol.Id);
                                }
                            }
                        }
                    }
                }
            }
            // Only one set can fill during a single call, because the search type is fixed for the
            // whole loop. The null return means nothing matched.
            if (this.FoundFamilies.Count > 0)
                return this.FoundFamilies;
            if (this.FoundTypes.Count > 0)
                return this.FoundTypes;
            return null;
        }

        /// <summary>
        /// Tests fromS, the name, against searchS, the user text, under the localized condition
        /// label, and gives false for an unrecognized label. Equals and does-not-equal compare
        /// exactly, including case, while the other six conditions lower-case both sides first. For
        /// example, with text "door" and name "Single Door", equals is false but contains is true.
        /// An empty text matches every name under contains, begins-with and ends-with.
        /// </summary>
        private bool CompareType(string searchS, string fromS, bool isDouble, string condition)
        {
            bool foundMatch = false;
            double search = 0.0;
            bool setS = false;
            double from = 0.0;
            if (isDouble)
            {
                if (searchS.Contains('.'))
                {
                    searchS.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                }
                else if (searchS.Contains(','))
                {
                    searchS.Replace(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                }

                if (fromS.Contains('.'))
                {
                    fromS.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                }
                else
                {
                    fromS.Replace(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                }
            }
            if (isDouble)
            {
                // With isDouble, a string that does not parse leaves its number at 0.0 through
                // TryParse.
                if (Double.TryParse(searchS, out search))
                {
                    setS = true;
                }
                if (Double.TryParse(fromS, out from) && setS)
                {
                    setS = true;
                }
            }

            if (condition == Localization.GetString("comboBoxItemSearchEquals"))
            {
                if (!isDouble)
                {
                    if (fromS == searchS)
                    {
                        foundMatch = true;
                    }
                }
                else
                {
                    // Numeric equality allows a difference of up to 0.001, so 2.0005 equals 2.0,
                    // while the does-not-equal test below compares the two numbers exactly.
                    if (Math.Abs(from - search) <= 0.001)
                    {
                        foundMatch = true;
                    }
                }
            }
            if (condition == Localization.GetString("comboBoxItemSearchDoesNotEqual"))
            {
                if (!isDouble)
                {
                    if (fromS != searchS)
                    {
                        foundMatch = true;
                    }
                }
                else
                {
                    if (from != search)
                    {
                        foundMatch = true;
                    }
                }
            }
            // This and the remaining substring conditions act only on text; with isDouble they
            // always give false.
            if (condition == Localization.GetString("comboBoxItemSearchContains"))
            {
                if (!isDouble)
                {
                    if (fromS.ToLower().Contains(searchS.ToLower()))
                    {
                        foundMatch = true;
                    }
                }
            }
            if (condition == Localization.GetString("comboBoxItemSearchDoesNotContain"))
            {
                if (!isDouble)
                {
                    if (!fromS.ToLower().Contains(searchS.ToLower()))
                    {
                        foundMatch = true;
                    }
                }
            }
            if (condition == Localization.GetString("comboBoxItemSearchBeginsWith"))
            {
                if (!isDouble)
                {
                    if (fromS.ToLower().StartsWith(searchS.ToLower()))
                    {
                        foundMatch = true;
                    }
                }
            }
            if (condition == Localization.GetString("comboBoxItemSearchDoesNotBeginWith"))
            {
                if (!isDouble)
                {
                    if (!fromS.ToLower().StartsWith(searchS.ToLower()))
                    {
                        foundMatch = true;
                    }
                }
            }
            if (condition == Localization.GetString("comboBoxItemSearchEndsWith"))
            {
                if (!isDouble)
                {
                    if (fromS.ToLower().EndsWith(searchS.ToLower()))
                    {
                        foundMatch = true;
                    }
                }
            }
            if (condition == Localization.GetString("comboBoxItemSearchDoesNotEndWith"))
            {
                if (!isDouble)
                {
                    if (!fromS.ToLower().EndsWith(searchS.ToLower()))
                    {
                        foundMatch = true;
                    }
                }
            }
            return foundMatch;
        }
    }
}
