/*
 * Remembers window settings between sessions for one group of forms. A lazily created singleton
 * loads a dictionary of FormData from FormSettingsManagerSetSwingDirection.xml through
 * ApplicationData, keyed by each form's type full name. LoadFormData applies a stored entry to a
 * form, and SaveFormData replaces the entry and writes the whole dictionary back at once.
 */
using System;
using System.Windows.Forms;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.FormSettings
{
    class FormSettingsManagerSetSwingDirection : IDisposable
    {
        /// <summary>
        /// Created on first use of Instance and kept for the life of the process; Dispose writes
        /// the file but never clears this field.
        /// </summary>
        private static FormSettingsManagerSetSwingDirection _instance;
        private static FormSettingsManagerSetSwingDirection Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FormSettingsManagerSetSwingDirection();
                }

                return _instance;
            }
        }

        public SerializableDictionary<string, FormData> Items = new SerializableDictionary<string, FormData>();

        private FormSettingsManagerSetSwingDirection()
        {

            try
            {
                // A read error is swallowed, and a result of another type becomes null through as;
                // both cases end in the empty dictionary below.
                Items = ApplicationData.DeserializeXml(Items.GetType(), "FormSettingsManagerSetSwingDirection.xml") as SerializableDictionary<string, FormData>;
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
        /// This is the only place the settings are persisted; SaveFormData calls it after each change.
        /// </summary>
        public void Dispose()
        {
            try
            {
                ApplicationData.SerializeXml(Items, "FormSettingsManagerSetSwingDirection.xml");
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
                // Keyed by the form's class, so all instances of one form class share a single
                // entry and the latest save wins.
                Instance.Items[form.GetType().FullName] = new FormData(form);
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
                // A form that was never saved keeps its current values.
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
        /// Explicit interface form, used by a using block or a cast; it only adds logging for
        /// anything the public Dispose lets escape.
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
