/*
 * Stores per-software settings under the current user's registry hive, in a Config subkey for
 * typed settings and a LastValues subkey for remembered text. Loading is driven by a dictionary of
 * defaults: only its keys are read, and any value not yet stored falls back to its default.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
    public class RegistryConfig
    {
        public static Dictionary<string, object> LoadConfig(string softwareName, Dictionary<string, object> defaultConfig)
        {
            // Creating the key first lets Registry.GetValue return the default for a missing name
            // rather than null for a missing key.
            if (Registry.CurrentUser.OpenSubKey("Software\\PELRELIA\\" + softwareName + "\\Config") == null)
                Registry.CurrentUser.CreateSubKey("Software\\PELRELIA\\" + softwareName + "\\Config");
            Dictionary<string, object> rtn = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> d in defaultConfig)
            {
                rtn[d.Key] = Registry.GetValue(@"HKEY_CURRENT_USER\Software\PELRELIA\" + softwareName + "\\Config", d.Key, d.Value);
                // Booleans are saved as DWORD and come back as int, which Convert.ToBoolean maps
                // so that 1 becomes true and 0 becomes false. Ints come back as int, but any other
                // type, such as a double, comes back as the string it was saved as.
                if (d.Value is Boolean)
                    rtn[d.Key] = Convert.ToBoolean(rtn[d.Key]);

            }
            return rtn;
        }
        public static void SaveConfig(string softwareName, Dictionary<string, object> config)
        {
            foreach (KeyValuePair<string, object> d in config)
            {
                // Bool and int values are written as DWORD, with true stored as 1; everything else
                // is stored as its string form.
                if (d.Value is Boolean || d.Value is int)
                    Registry.SetValue(@"HKEY_CURRENT_USER\Software\PELRELIA\" + softwareName + "\\Config", d.Key, d.Value, RegistryValueKind.DWord);
                else
                    Registry.SetValue(@"HKEY_CURRENT_USER\Software\PELRELIA\" + softwareName + "\\Config", d.Key, d.Value, RegistryValueKind.String);

            }
        }
        public static string LoadLastValue(string softwareName, string name, string defaultValue)
        {
            if (Registry.CurrentUser.OpenSubKey("Software\\PELRELIA\\" +
                                                softwareName + "\\LastValues") == null)
                Registry.CurrentUser.CreateSubKey("Software\\PELRELIA\\" +
                                                  softwareName + "\\LastValues");
            // A name that has not been stored yet returns defaultValue, and the result is returned
            // as text.
            return Registry.GetValue(@"HKEY_CURRENT_USER\Software\PELRELIA\" + 
                                                                             softwareName + 
                                                                             "\\LastValues", 
                                                                             name, 
                                                                             defaultValue).ToString();
        }
        public static void SaveLastValue(string softwareName, string name, string value)
        {
            // Registry.SetValue creates the LastValues key if it does not exist and stores the
            // text as a string value.
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\PELRELIA\" + 
                                                         softwareName + "\\LastValues", 
                                                         name, 
                                                         value);

        }
    }
}
