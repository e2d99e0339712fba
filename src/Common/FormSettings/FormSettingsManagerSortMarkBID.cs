/*
 * Persists window settings for another group of forms in FormSettingsManagerSortMark.xml, a file
 * name without the class's BID suffix. One lazily built instance loads a dictionary of FormData
 * keyed by form type full name. LoadFormData applies a stored entry, and SaveFormData replaces the
 * entry and rewrites the file at once.
 */
using System;
using System.Windows.Forms;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.FormSettings
{
    class FormSettingsManagerSortMarkBID : IDisposable
    {
        /// <summary>
        /// Built on first access and never reset, so the file is read once per process and later
        /// changes to it on disk are not seen.
        /// </summary>
        private static FormSettingsManagerSortMarkBID _instance;
        private static FormSettingsManagerSortMarkBID Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FormSettingsManagerSortMarkBID();
                }

                return _instance;
            }
        }

        public SerializableDictionary<string, FormData> Items = new SerializableDictionary<string, FormData>();

        private FormSettingsManagerSortMarkBID()
        {

            try
            {
                // A failed read is ignored, and a wrong type yields null through as; the check
                // below then starts an empty dictionary.
                Items = ApplicationData.DeserializeXml(Items.GetType(), "FormSettingsManagerSortMark.xml") as SerializableDictionary<string, FormData>;
            }
            catch
            {
            }

            if (Items == null)
            {
                Items = new SerializableDictionary<string, FormData>();
            }
        }

        /// <summary>
        /// Settings are written to disk only here; SaveFormData calls it after each change.
        /// </summary>
        public void Dispose()
        {
            try
            {
                ApplicationData.SerializeXml(Items, "FormSettingsManagerSortMark.xml");
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" Dispose()  ", ex);
            };
        }

        public static void SaveFormData(Form form)
        {
            try
            {
                // Overwrites any earlier entry for the same form class.
                Instance.Items[form.GetType().FullName] = new FormData(form);
                // This only writes the file; the instance stays live for later calls.
                Instance.Dispose();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SaveFormData(System.Windows.Forms.Form form)  ", ex);
            };
        }

        public static void LoadFormData(Form form)
        {
            try
            {
                // A form with no stored entry is left as it is.
                if (Instance.Items.ContainsKey(form.GetType().FullName))
                {
                    FormData formData = Instance.Items[form.GetType().FullName];

                    if (formData != null)
                    {
                        formData.SetData(form);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" LoadFormData(System.Windows.Forms.Form form)  ", ex);
            };
        }
        /// <summary>
        /// Forwards to the public Dispose with one more layer of logging.
        /// </summary>
        void IDisposable.Dispose()
        {
            try
            {
                Dispose();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" IDisposable.Dispose()  ", ex);
            };
        }
    }
}
