using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.KeyNotes
{
    /// <summary>
    /// One condition of a keynote rule: the value, as text, that the element's property (a dotted
    /// path of properties and fields, or a parameter name as the last segment) must have.
    /// </summary>
    public class PropertyData
    {
        [XmlElement]
        public string PropertyName = "";
        [XmlElement]
        public string PropertyValue = "";

        public PropertyData()
        {
        }
    }
}
