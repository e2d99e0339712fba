/*
 * Pairs a resource key with a ResourceManager, so the key and the manager's base name can be
 * stored through XML serialization while the manager itself stays in memory only. GetImageDefault
 * looks the key up among the current culture's resources and returns the matching image, or null.
 */
using System;
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations.RuleParameters
{
    public class RuleParameterSetResourceManager
    {  
        /// <summary>
        /// This field is left out of XML, so a deserialized instance has only Value and BaseName,
        /// and Resource must be assigned again before GetImageDefault is used.
        /// </summary>
        [XmlIgnore]
        public System.Resources.ResourceManager Resource;
        public string Value;
        public string BaseName;

        public RuleParameterSetResourceManager()
        {
        }

        /// <summary>
        /// Resource must not be null, because its BaseName is read before it is stored.
        /// </summary>
        public RuleParameterSetResourceManager(string Value, System.Resources.ResourceManager Resource)
        {
            this.Value = Value;
            BaseName = Resource.BaseName;
            this.Resource = Resource;
        }   


        public System.Drawing.Image GetImageDefault()
        {            
            try
            {
                // This loads the set for the current culture if needed and falls back to parent
                // cultures. The loop then returns the first entry whose key equals Value exactly
                // and whose value is an Image; a matching key that holds anything else is passed
                // over.
                System.Resources.ResourceSet resourceSet = Resource.GetResourceSet(System.Globalization.CultureInfo.CurrentCulture, true, true);
                foreach (System.Collections.DictionaryEntry ip in resourceSet)
                {
                    if (ip.Key.ToString() == Value)
                    {
                        System.Drawing.Image image = ip.Value as System.Drawing.Image;
                        if (image != null)
                        {
                            return image;
                        }
                    }
                }

            }
            catch(Exception ex)
            {
                // Any failure is written to debug output, and control falls through to return
                // null.
                PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.DebugUtilities.WriteLine(" aaaa  ", ex );
            }            
            return null;
        }



   
    }
}
