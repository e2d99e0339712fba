/*
 * Holds one key note entry for XML serialization: key, search string and comment as elements, plus
 * a property list that starts empty rather than null.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using System.Xml;
using System.Xml.Serialization;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.KeyNotes
{
    public class KeyData
    {
        [XmlElement]
        public string Key = "";
        [XmlElement]
        public string SearcString = "";
        [XmlElement]
        public string Comment = "";

        public List<PropertyData> Properties;

        public KeyData()
        {
            Properties = new List<PropertyData>();
        }


    }
}
