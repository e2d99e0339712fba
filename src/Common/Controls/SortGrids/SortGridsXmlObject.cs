/*
 * Keeps sort-grid settings keyed by a settings code, together with the code chosen last and a flag
 * for sorting grids automatically. The settings sit in a SerializableDictionary, so the whole
 * object can be held as one unit.
 */
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortGrids
{
        public class SortGridsXmlObject
        {
                public string previouslySelectedSettings;
                public bool automaticallySortGrids;
                public SerializableDictionary<string, SortGridsSettings> settings = new SerializableDictionary<string, SortGridsSettings>();

                public SortGridsXmlObject()
                {

                }

                /// <summary>
                /// Inserts a new code or overwrites an existing one. Saving the same code twice
                /// keeps only the latest settings and never adds a second entry.
                /// </summary>
                public void Add(string settingsCode, SortGridsSettings sortGridsettings)
                {
                        if (!settings.ContainsKey(settingsCode))
                        {
                                settings.Add(settingsCode, sortGridsettings);
                        }
                        else
                        {
                                settings[settingsCode] = sortGridsettings;
                        }
                }
        }
}
