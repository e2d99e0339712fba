using System;
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.ElementData
{
    /// <summary>
    /// One stored value of an element's last numbering, e.g. Key "Last-SortMarkGroupID".
    /// </summary>
    [Serializable]
    public class SMLastSortDataItem
    {
        [XmlAttribute]
        public string Key;

        [XmlAttribute]
        public string Value;

        public SMLastSortDataItem()
        {
        }

        public SMLastSortDataItem(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }
}
