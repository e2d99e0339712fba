/*
 * Carries the data for a sort request: a main table, a temporary table, a list of field names and
 * a dictionary pairing rows with rows. The constructor stores all four references as given,
 * without copying or checking them.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Data;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;






namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.EventHandlers
{
    public class BidBrowserSortDataEventArgs : EventArgs
    {
        #region Fields (4)

        public DataTable Main;
        public List<string> Fields;
        /// <summary>
        /// Both keys and values are DataRow instances, so which rows they belong to depends on how
        /// the caller builds the dictionary.
        /// </summary>
        public System.Collections.Generic.Dictionary<DataRow, DataRow> NewOldRows;
        public DataTable Temporary;

        #endregion Fields

        #region Constructors (1)

        public BidBrowserSortDataEventArgs(DataTable main, DataTable temporary, List<string> fields,
            System.Collections.Generic.Dictionary<DataRow, DataRow> newOldRows)
        {
            this.Main = main;
            this.Temporary = temporary;
            this.Fields = fields;
            this.NewOldRows = newOldRows;
        }

        #endregion Constructors
    }
}
