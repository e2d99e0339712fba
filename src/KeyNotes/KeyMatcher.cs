/*
 * Returns the first KeyData in the file whose properties all equal the element's values in string
 * form, or null if none matches.
 */
using Autodesk.Revit.DB;
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.KeyNotes
{
    public class KeyMatcher
    {
        public static KeyData Match(Element e, KeyDataFile kdf)
        {
            foreach (KeyData kd in kdf.Elements)
            {
                // A KeyData with no properties matches any element, since the flag starts true.
                bool matches = true;
                foreach (PropertyData pd in kd.Properties)
                {
                    string val = null;
                    object val_obj = Analizer.GetPropertyValue(e, pd.PropertyName);
                    if (val_obj != null) val = val_obj.ToString(); else { matches = false; break; }
                    // Values compare as strings: a value of 3 gives "3", which matches "3" but not
                    // "3.0".
                    if (!pd.PropertyValue.Equals(val)) { matches = false; break; }
                }
                // The order of kdf.Elements decides which entry wins when several match.
                if (matches) return kd;
            }
            return null;
        }
    }
}
