/*
 * Holds the keys and numbers that one element received in the previous numbering run, for one
 * category and one sort-mark parameter, and converts them to and from XML text. GetName builds the
 * entry name that keeps each category/parameter pair separate within an element's stored data.
 */
using System;
using System.IO;

using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.ElementData
{
    [Serializable()]
    public class SMLastSortData
    {
        /// <summary>
        /// Both identifying fields are written as attributes of the root element, and DataItems is
        /// written as a child element.
        /// </summary>
        [XmlAttribute()]
        public string CategoryName;

        [XmlAttribute()]
        public string SortMarkParameterInternalName;

        public SMLastSortDataItems DataItems = new SMLastSortDataItems();

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances while
        /// deserializing.
        /// </summary>
        public SMLastSortData()
        {

        }

        public SMLastSortData(string categoryName, string parameterName)
            : this()
        {
            this.SortMarkParameterInternalName = parameterName;
            this.CategoryName = categoryName;
        }

        public string GetName()
        {
            return GetName(this.CategoryName, this.SortMarkParameterInternalName);
        }

        /// <summary>
        /// The name is a fixed prefix, then "-" with the category, "-" with the parameter, and
        /// ".xml". The same pair always gives the same name, which lets a saved entry be found
        /// again.
        /// </summary>
        public static string GetName(string categoryName, string parameterName)
        {
            return "PelreLia.Revit.BID.SortMark.ElementData.SMLastSortData" +
                    "-" + categoryName +
                    "-" + parameterName +
                    ".xml";
        }

        public static SMLastSortData DeSerialize(string content)
        {
            SMLastSortData sortMarkLastData = null;

            XmlSerializer xml = new XmlSerializer(typeof(SMLastSortData));
            StringReader txt = new StringReader(content);

            sortMarkLastData = (SMLastSortData)xml.Deserialize(txt);

            return sortMarkLastData;
        }

        public string Serialize()
        {
            string result = null;

            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            // Registering an empty prefix and namespace stops the serializer from adding its
            // default namespace declarations to the root element.
            namespaces.Add("", "");

            XmlSerializer xml = new XmlSerializer(typeof(SMLastSortData));
            StringWriter txt = new StringWriter();

            xml.Serialize(txt, this, namespaces);

            result = txt.ToString();

            return result;
        }
    }
}
