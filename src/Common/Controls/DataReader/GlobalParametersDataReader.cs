using System;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader
{
    /// <summary>
    /// Settings files of the data reader (in ApplicationData) and the header type word of a text column.
    /// </summary>
    public static class GlobalParametersDataReader
    {
        public const string XML_DataReaderSelectedParameters_DataFile = "DataReaderSelectedParameters.xml";
        public const string XML_ReadDataConfigureFilter_DataFile = "DataReaderConfigureFilter.xml";

        /// <summary>"Name##OTHER" is a text column.</summary>
        public const string parameterTypeOther = "OTHER";
    }
}
