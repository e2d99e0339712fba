/*
 * Keeps add-in settings as named string values in the data slots of the current AppDomain, so any
 * code loaded in that AppDomain can read what another part wrote. SetValue and GetValue are the
 * only paths to the slots, and both swallow exceptions. GetValue falls back to the caller's
 * default when a slot is empty. InitAppDomain fills the language, help URL and product keys. The
 * other helpers read fixed keys written by it or by SetComponentName, so a reader that sees only
 * defaults usually means those were never called.
 */
using System;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    public class ConfigAppDomain
    {
        #region ---------- Methodes ----------

        #region ---------- SetValue ----------

        /// <summary> Set value </summary>
        /// <param name="code">Code</param>
        /// <param name="value">Value</param>
        public static void SetValue(string code, string value)
        {
            try
            {  
               // Overwrites any earlier value under the same code. A failure here is ignored
               // silently, so the caller cannot tell whether the value was stored.
               AppDomain.CurrentDomain.SetData(code, value);               
            }
            catch {}
        }

        #endregion SetValue ...

        #region ---------- GetValue ----------

        /// <summary> Get value </summary>
        /// <param name="code">Code</param>
        /// <param name="defaulValue">Default value</param>
        /// <returns>Result</returns>
        public static string GetValue(string code, string defaulValue)
        {
            try
            {
                // GetData returns null for a code that was never set, which selects the default; a
                // non-string object comes back as its ToString text.
                object tObject = AppDomain.CurrentDomain.GetData(code);

                if (tObject != null)
                    return tObject.ToString();
                else
                    return defaulValue;
            }
            catch {}

            return defaulValue;
        }

        #endregion GetValue ...

        #region ---------- InitAppDomain ----------

        /// <summary> Initialize the AppDomain values. </summary>
        /// <param name="LocalizationLanguage">Localization language</param>
        /// <param name="ApplicationData_Product">Application data product</param>
        /// <param name="ApplicationData_SubProduct">Application data subProduct</param>
        /// <param name="HelpURL">HelpURL</param>
        public static void InitAppDomain(
            string LocalizationLanguage,
            string ApplicationData_Product, string ApplicationData_SubProduct,
            string HelpURL)
        {
            try
            {              
                // The language and help URL keys carry a product prefix, while the two
                // ApplicationData keys below do not, so readers must use these exact strings.
                ConfigAppDomain.SetValue("PelreLiaRevitBidExtentions.LocalizationLanguage", LocalizationLanguage);
                ConfigAppDomain.SetValue("PelreLiaRevitBidExtentions.HelpURL", HelpURL);

                ConfigAppDomain.SetValue("ApplicationData_Product", ApplicationData_Product);

                ConfigAppDomain.SetValue("ApplicationData_SubProduct", ApplicationData_SubProduct);


               // Runs only after all values are stored; if any earlier step throws, the rest is
               // skipped and the error goes only to the debug log.
               Ac.Gui.Forms.Progress.HideCancelButton();
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" InitAppDomain ", ex);
            }
        }

        /// <summary> Initialize the AppDomain values. </summary>
        /// <param name="LocalizationLanguage">Localization language</param>
        /// <param name="ApplicationData_Product">Application data product</param>
        /// <param name="ApplicationData_SubProduct">Application data subProduct</param>
        /// <param name="HelpURL">HelpURL</param>
        /// <param name="ComponentDisplayName">Comonent display name</param>
        public static void InitAppDomain(
            string LocalizationLanguage,
            string ApplicationData_Product, string ApplicationData_SubProduct,
            string HelpURL, string ComponentDisplayName)
        {
            // The base overload catches and logs its own errors, so the display name is still
            // stored even if that call failed partway.
            InitAppDomain(
                LocalizationLanguage,
                ApplicationData_Product, ApplicationData_SubProduct,
                HelpURL);

            ConfigAppDomain.SetValue("PelreLiaRevitBidExtentions.ComponentDisplayName", ComponentDisplayName);
        }

        #endregion InitAppDomain ...

        #region ---------- SetComponentName ----------

        /// <summary> Set component name </summary>
        /// <param name="componentName">Component name</param>
        public static void SetComponentName(string componentName)
        {
            ConfigAppDomain.SetValue("PelreLiaRevitBidExtentions.ComponentName", componentName);
        }

        #endregion SetComponentName ...

        #region ---------- GetComponentDisplayName ----------

        /// <summary> Get component name </summary>
        public static string GetComponentDisplayName()
        {
            return ConfigAppDomain.GetValue("PelreLiaRevitBidExtentions.ComponentDisplayName", "").ToString();
        }

        #endregion GetComponentDisplayName ...

        #region ---------- GetComponentName ----------

        /// <summary> Get component name </summary>
        public static string GetComponentName()
        {
            // Returns the literal fallback when SetComponentName has not been called in this
            // AppDomain.
            return ConfigAppDomain.GetValue("PelreLiaRevitBidExtentions.ComponentName", "tools4revit").ToString();
        }

        #endregion GetComponentName ...
      
        #region ---------- ShowHelp ----------

        /// <summary>  Show help </summary>
        public static void ShowHelp()
        {
            try
            {
                // A null default, rather than an empty string, marks a help URL that was never
                // stored, so no link is opened before InitAppDomain runs.
                string tUrl = ConfigAppDomain.GetValue("PelreLiaRevitBidExtentions.HelpURL", null);

                if (tUrl != null)
                    Ac.Gui.Controls.HttpLinkLauncher.OpenLink(tUrl);
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" ShowHelp()  ", ex);
            }
        }

        #endregion ShowHelp ...

        #endregion Methodes ...
    }
}
