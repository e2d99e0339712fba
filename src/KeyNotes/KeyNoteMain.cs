/*
 * Suggests keynotes for a set of elements and writes the one the user picks into a text parameter.
 * Elements are matched against an XML configuration loaded from the given folder. The keys and
 * search strings of all matches are merged without duplicates and passed to the frmMain dialog. If
 * the dialog closes with OK and a selection, its key is written to each element's writable string
 * parameter of the given name.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.IO;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.KeyNotes
{
    public class KeyNoteMain
    {

        /// <summary>
        /// The keynote text file has a fixed name inside the given folder.
        /// </summary>
        public static string GetKeyNotesPath(string path)
        {
            string res = Path.Combine(path, "Lt_RevitKeynotes_Metric.txt");
            return res;
        }

        public string GetKeyNotesConfigPath(string path)
        {
            string res = Path.Combine(path, "KeyNotesConfig.xml");
            return res;
        }

        public void ApplyKeyNote(List<Element> elements, string parameterName, string path)
        {
            ConfigXMLLoader cxmll = new ConfigXMLLoader();
            KeyDataFile keyDataFile = cxmll.LoadXML(GetKeyNotesConfigPath(path));

            // Sets merge matches across elements, so "A;B" from one element and "B;C" from another
            // give A, B and C once each; HashSet enumeration order is not guaranteed.
            HashSet<string> keys = new HashSet<string>();
            HashSet<string> searchKeys = new HashSet<string>();

            foreach (Element e in elements)
            {
                KeyData match = KeyMatcher.Match(e, keyDataFile);
                if (match != null)
                {
                    // Split keeps empty entries, so "A;;B" also adds an empty key.
                    string[] keyList = match.Key.Split(';');
                    foreach (string key in keyList)
                    {
                        keys.Add(key);
                    }

                    // A match's search string is optional, and when it is null or empty, nothing
                    // is added to searchKeys.
                    if(!string.IsNullOrEmpty(match.SearcString))
                    {
                        string[] searchKeyList = match.SearcString.Split(';');
                        foreach (string key in searchKeyList)
                        {
                            searchKeys.Add(key);
                        }                    
                    }
                }
            }

            // Both sets are joined back with ';', and the length check keeps a separator from
            // appearing before the first item.
            string keyString = "";
            string searchKeyString="";
            foreach (string key in keys)
            {
                if (keyString.Length > 0)
                    keyString += ";";

                keyString+=key;
            }

            foreach (string key in searchKeys)
            {
                if (searchKeyString.Length > 0)
                    searchKeyString += ";";

                searchKeyString += key;
            }

            frmMain dialog = new frmMain(keyString, searchKeyString, path);

            dialog.ShowDialog();
            // The selection is read after the dialog closes, and it is used only when the dialog
            // result is OK.
            KeyNote selectedKey=dialog.GetSelectedKeyNote();

            if (selectedKey != null && dialog.DialogResult==System.Windows.Forms.DialogResult.OK)
            {
                foreach (Element e in elements)
                {                    
                    Parameter p = e.get_Parameter(parameterName);
                    // Elements that lack the parameter, or whose parameter is not a writable
                    // string, are skipped without notice.
                    if(p!=null && p.StorageType==Autodesk.Revit.DB.StorageType.String && !p.IsReadOnly)
                        p.Set(selectedKey.Key);                        
                }
            }

        }
    }
}
