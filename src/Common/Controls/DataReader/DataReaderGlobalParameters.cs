using System;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader
{
    /// <summary>
    /// Column names every data file shares: the first (type) column, the hidden row identifier
    /// and the name column; columns whose header holds <see cref="header_ID"/> are keys.
    /// </summary>
    public static class DataReaderGlobalParameters
    {
        /// <summary>A header holding this text is a key column ("HVAC ID").</summary>
        public const string header_ID = "ID";

        /// <summary>The hidden column with a fresh identifier per row; lower case, as BidBrowser and the save code compare it.</summary>
        public const string columnName_Guid = "guid";

        public const string columnName_Name = "Name";

        /// <summary>The first column of a file whose first header has no "##" part.</summary>
        public const string columnName_Type = "Type";
    }
}
