/*
 * Extends ProjectInfoPersistence storage with a list of element ids for each group. Init loads the
 * stored table under a fixed schema name, GUID and field, then adds a GroupIds column holding
 * List<int> when the loaded table lacks it. SetGroupIds writes a list for one group id, and
 * GetGroupIds reads it back by matching the Code_FieldName column.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Data;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Persistence;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.Grouping
{
    public class GroupProjectInfoPersistence : ProjectInfoPersistence
    {

        public static string GroupProjectInfoPersistence_SchemaName = "GroupProjectInfoDataSchema";
        public static string GroupProjectInfoPersistence_FieldName = "GroupIDsDataField";
        public static string GroupProjectInfoPersistence_Documentation = "Schema for Hidden Group Support";
        public static string GroupProjectInfoPersistence_GUID = "AF034C16-D0FF-469A-9837-2F8B89F47C1C";

		/// <summary>
		/// Column name in the in-memory table, separate from the storage field name above.
		/// </summary>
		private static string _groupIds_FieldName = "GroupIds";

        /// <summary>
        /// Any exception is logged. With initNewOnFailure true (the default), the caller gets a new
        /// instance on which InitData has not run; otherwise the result is null.
        /// </summary>
        public static GroupProjectInfoPersistence Init(Document document, bool initNewOnFailure = true)
        {
            try
            {

                var gipp = new GroupProjectInfoPersistence();


                gipp.InitData(document, GroupProjectInfoPersistence_SchemaName, new Guid(GroupProjectInfoPersistence_GUID), GroupProjectInfoPersistence_FieldName, GroupProjectInfoPersistence_Documentation);


				// +new fields

				if (!gipp._dataTable.Columns.Contains(_groupIds_FieldName))
				{
                    // Added only when missing, so loaded tables without it gain the column and
                    // repeated Init calls don't hit a duplicate column name.
                    gipp._dataTable.Columns.Add(_groupIds_FieldName, typeof(List<int>));
				}



                return gipp;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            if (initNewOnFailure)
            {
                return new GroupProjectInfoPersistence();
            }

            return null;
        }


        // +new fields

        public void SetGroupIds(string groupID, List<int> groupElementIds)
        {
            // Does nothing when no table is loaded or the lookup returns null. With no row for
            // groupID, one is added; with one, its GroupIds cell is replaced; with several,
            // nothing is written.
            if (_dataTable == null) return;


            System.Data.DataView dataView = GetDataView(groupID);

            if (dataView == null) return;

            if (dataView.Count == 0)
            {
                // Values map to columns by position: the group id, one empty string, then the id
                // list.
                _dataTable.Rows.Add(groupID

					, ""  // all other fields

					, groupElementIds // new fields
					);
            }
            else if (dataView.Count == 1)
            {
                dataView[0][_groupIds_FieldName] = groupElementIds;
            }

        }

        /// <summary>
        /// Scans rows in order and returns the list from the first row whose Code_FieldName value
        /// equals groupID as text. The as cast gives null for an empty (DBNull) cell, and null is
        /// also returned when no row matches.
        /// </summary>
        public List<Int32> GetGroupIds(string groupID)
        {


            DataTable dtbl = GetDataTableMain();

            foreach (DataRow dr in dtbl.Rows)
            {
                if (dr[Code_FieldName].ToString() == groupID)
                {

                    return dr[_groupIds_FieldName] as System.Collections.Generic.List<Int32>;
                }
            }


            return null;
        }
    }
}
