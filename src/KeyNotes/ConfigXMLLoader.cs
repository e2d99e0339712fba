/*
 * Reads a KeyDataFile from an XML file using XmlSerializer.
 */
using System.IO;
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.KeyNotes
{
    public class ConfigXMLLoader
    {
        public KeyDataFile LoadXML(string fileName)
        {
            KeyDataFile DataFile;
            XmlSerializer ser = new XmlSerializer(typeof(KeyDataFile));
            // FileShare.None stops other handles from opening the file while it is being read.
            Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
            DataFile = (KeyDataFile)ser.Deserialize(stream);
            stream.Close();
            return DataFile;
        }
    }
}
