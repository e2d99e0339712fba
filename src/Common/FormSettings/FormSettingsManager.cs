/*
 * Keeps per-form window data in an XML file through a single, lazily created instance that the
 * static methods share. The private constructor tries to read "FormSettingsManager.xml" and falls
 * back to an empty dictionary when that throws or yields null. SaveFormData stores a FormData
 * under the form's full type name and then writes the whole dictionary back by calling Dispose.
 * LoadFormData looks up the same key and applies what it finds. Errors in saving and loading are
 * logged and never rethrown.
 */
using System;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using System.Windows.Forms;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.FormSettings
{
    public class FormSettingsManager:IDisposable
    {
        public SerializableDictionary<string, FormData> Items = new SerializableDictionary<string, FormData>();

        private static FormSettingsManager _instance;

        /// <summary>
        /// Created on first access and never reset, so every later call works on the same in-memory
        /// dictionary.
        /// </summary>
        private static FormSettingsManager Instance
        {
            get
            {
                if (_instance == null) _instance = new FormSettingsManager();
                return _instance;
            }
        }


        #region Constructors (4)

        private FormSettingsManager()
        {
            try
            {
                // The `as` cast gives null for an object of another type. If DeserializeXml
                // throws, the empty catch leaves the field initializer's dictionary in place, so
                // the null check below only covers a null result.
                this.Items = ApplicationData.DeserializeXml(Items.GetType(), "FormSettingsManager.xml") as SerializableDictionary<string, FormData>;
            }
            catch { }
            if (this.Items == null)
            {
                this.Items = new SerializableDictionary<string, FormData>();
            }
        }

        /// <summary>
        /// Only writes Items to the file; the instance stays usable afterwards, which is why
        /// SaveFormData can call it after every save.
        /// </summary>
        public void Dispose()
        {
            try
            {
                ApplicationData.SerializeXml(this.Items, "FormSettingsManager.xml");
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" Dispose()  ", e);
            }
        }

        /// <summary>
        /// Сохранение locationg and size формы
        /// </summary>
        /// <param name="form"></param>
        public static void SaveFormData(Form form)
        {
            try
            {
                // Every instance of the same form class shares this one key, so a later save
                // overwrites an earlier one.
                Instance.Items[form.GetType().FullName] = new FormData(form);
                Instance.Dispose();
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" SaveFormData(System.Windows.Forms.Form form)  ", e);
            }
        }



        /// <summary>
        /// Установка locationg and size формы
        /// </summary>
        /// <param name="form"></param>
        public static void LoadFormData(Form form)
        {
            try
            {
                if (Instance.Items.ContainsKey(form.GetType().FullName))
                {
                    FormData formFormData = Instance.Items[form.GetType().FullName];
                    if (formFormData != null)
                    {
                        formFormData.SetData(form);
                    }
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" LoadFormData(System.Windows.Forms.Form form)  ", e);
            }
        }

        /// <summary>
        /// Routes the interface call to the public Dispose, so disposing through IDisposable also
        /// saves the file.
        /// </summary>
        void IDisposable.Dispose()
        {
            try
            {
                this.Dispose();
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" IDisposable.Dispose()  ", e);
            }
        }
        #endregion Constructors

    }
}
