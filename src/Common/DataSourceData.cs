/*
 * Describes a DataTable used as a lookup source: which columns hold the shown text, the value, the
 * sort key and an object value, plus the text the user picked, which GetValueByDisplayName maps
 * back to its value.
 */
using System;

using System.Data;
using System.Xml.Serialization;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    public class DataSourceData
    {
        /// <summary>
        /// Not written by XmlSerializer, so only DataTableName survives a round trip and DataTable
        /// stays null until set again.
        /// </summary>
        [XmlIgnore]
        public DataTable DataTable;
        public string DataTableName;
        public string DisplayName;
        public string ValueName;
        public string SortName;
        public string ObjectValueName;
        public string SelectedDisplayName;

        public DataSourceData()
        {
        }

        public DataSourceData(DataTable DataTable, string DisplayName, string ValueName, string SortName, string ObjectValueName)
        {
            this.DataTable = DataTable;
            this.DataTableName = DataTable.TableName;
            this.DisplayName = DisplayName;
            this.ValueName = ValueName;
            this.SortName = SortName;
            this.ObjectValueName = ObjectValueName;
        }


        /// <summary>
        /// Returns the ValueName column of the view built from DisplayName and SelectedDisplayName
        /// only when it holds exactly one row; no row, several rows or a logged exception all give
        /// null.
        /// </summary>
        public string GetValueByDisplayName()
        {
            try
            {
                DataView dv = DataSetUtilities.GetDataView(DataTable, DisplayName, SelectedDisplayName);

                if ((dv != null) && (dv.Count == 1))
                {
                    return dv[0][ValueName].ToString();
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetValueByDisplayName()  ", e, this);
            }


            return null;
        }         

    }
}
