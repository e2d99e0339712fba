/*
 * Loads Revit's keyboard shortcut settings for the running version and answers which key sequences
 * are assigned to a command. Init reads KeyboardShortcuts.xml from the per-user application data
 * folder, under Autodesk\Revit and the version name, and deserializes it into this class.
 * GetShortcuts then searches the resulting Shortcuts list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using _io = System.IO;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities; 
 


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations.KeyboardShortcuts
{ 
    public class RevitShortcuts
    {
        /// <summary>
        /// Filled by deserialization in Init; an instance made with the constructor leaves it null.
        /// </summary>
        public List<ShortcutItem> Shortcuts;

        public RevitShortcuts()
        {
           
        }
        public static RevitShortcuts Init(Application app)
        {
            RevitShortcuts rev = null;

            try
            {
                string revVersion = app.Product;

                string _appDataPath =
                  System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                string _revitPath = _io.Path.Combine(_appDataPath, @"Autodesk\Revit");
                string _currVers = _io.Path.Combine(_revitPath, app.VersionName);
                string _keyboradSetttingFile = _io.Path.Combine(_currVers, "KeyboardShortcuts.xml");

                // A missing file, or any read or deserialization error, leaves the result null, so
                // callers must check it before calling GetShortcuts.
                if (_io.File.Exists(_keyboradSetttingFile))
                {
                    string strShortcuts = "";

                    using (_io.StreamReader sr = _io.File.OpenText(_keyboradSetttingFile))
                    {
                        strShortcuts = sr.ReadToEnd();
                    }
                    // The file's XML declaration is dropped and its content wrapped in a
                    // RevitShortcuts element so it deserializes as this class with its Shortcuts list.
                    strShortcuts = System.Text.RegularExpressions.Regex.Replace(strShortcuts, @"^\s*<\?xml[^>]*\?>", "");
                    strShortcuts = "<RevitShortcuts>" + strShortcuts + "</RevitShortcuts>";

                      rev = Serializer.DeserializeXml(strShortcuts, typeof(RevitShortcuts)) as RevitShortcuts ;
                      strShortcuts = null;
                      GC.Collect();
                }

            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" Init() ", ex);
            }
            return rev;
        }        
        /// <summary>
        /// Returns an empty list, never null, when the command is unknown or the lookup fails.
        /// </summary>
        public List<string> GetShortcuts(string commandId)
        {
            List<string> result = new List<string>();

            try
            {
                // Only the first item with a matching CommandId is used; a null Shortcuts list
                // throws inside the try and yields an empty result.
                foreach (ShortcutItem shItem in Shortcuts)
                              if (shItem.CommandId == commandId)
                                 {
                                    if (shItem.Shortcuts == null)
                                       {
                                          return result;
                                       }
                                      // Multiple sequences are stored separated by '#', so "X#Y"
                                      // yields ["X", "Y"]; an item with no shortcut string
                                      // returned an empty list above.
                                      string[] arrStr = shItem.Shortcuts.Split(new char[] { '#' });

                                     result = arrStr.ToList();
                                     break;
                                 }
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" GetShortcuts(string commandId)  ", ex);
            }      

            return result;
        } 

        }
}
