/*
 * Holds a single load setting: a path that stays empty unless it is passed to the second
 * constructor.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader.DataReaderForRooms
{
    public class DataLoadConfigurationFields
    {
        public string Path = string.Empty;

        public DataLoadConfigurationFields()
        { }

        public DataLoadConfigurationFields(string path)
        {
            Path = path;
        }
    }
}
