#region Namespaces
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.FormSettings;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
#endregion // Namespaces

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.KeyNotes
{
    #region KeyDataFile
    /// <summary>
    /// Serializable container class for 
    /// a list of <see cref="KeyData"/> items.
    /// </summary>
    public class KeyDataFile
    {
        #region Fields
        /// <summary>
        /// Each entry is written as a repeated element directly under the root, with no wrapping
        /// list element.
        /// </summary>
        [XmlElement]
        public List<KeyData> Elements;
        #endregion // Fields

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public KeyDataFile()
        {
            // Starts empty so a new file serializes as an empty list rather than a null field.
            Elements = new List<KeyData>();
        }
        #endregion // Constructor
    }
    #endregion // KeyDataFile
}
