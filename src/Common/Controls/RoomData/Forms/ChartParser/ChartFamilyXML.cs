using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.RoomData.Forms.ChartParser
{
    /// <summary>
    /// The chart readings of a family, kept as XML text in its "Chart Information" parameter: per
    /// type its (air flow, pressure drop) points in internal units.
    /// </summary>
    public class ChartFamilyXML
    {
        public List<ChartTypeReadings> Types = new List<ChartTypeReadings>();

        public static string SerializeToString(ChartFamilyXML chartFamilyXML)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ChartFamilyXML));
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, chartFamilyXML);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Null when the text is empty or not such XML.
        /// </summary>
        public static ChartFamilyXML DeserializeFromString(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return null;
            }
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ChartFamilyXML));
                using (StringReader reader = new StringReader(xml))
                {
                    return (ChartFamilyXML)serializer.Deserialize(reader);
                }
            }
            catch (System.InvalidOperationException)
            {
                return null;
            }
        }
    }

    public class ChartTypeReadings
    {
        [XmlAttribute]
        public string TypeName = "";
        public List<MyPoint> Points = new List<MyPoint>();
    }
}
