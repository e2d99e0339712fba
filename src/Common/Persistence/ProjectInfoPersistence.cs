/*
 * Keeps a DataSet as an XML string in one extensible-storage field on the document's
 * ProjectInformation element. InitData loads the stored data or creates it, giving subclasses a
 * Main table with Code and Value columns. GetDataView finds rows by Code, and Serialize writes the
 * whole DataSet back and regenerates the document. DeleteElement and RefreshSerialization work as
 * a pair: the first deletes elements and collects their UniqueIds, and the second removes the
 * matching rows and saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using PelreLia.Revit.BID.ExtentionsSmartBrowser;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Persistence
{
    public class ProjectInfoPersistence
    {
        public static String Code_FieldName = "Code";
        public static String Value_FieldName = "Value";

        public static String Main_TableName = "Main";
        public static String DataSet_Name = "Data";

        /// <summary>
        /// Set by InitData. Serialize does nothing while the schema, the DataSet or the table is
        /// null.
        /// </summary>
        protected Document _document;
        protected Element _schemaElement;
        protected Schema _schema;
        protected DataSet _dataSet;
        protected DataTable _dataTable;

        protected String _schemaName;
        protected Guid _schemaGuid;
        protected String _schemaFieldName;
        protected String _schemaDocumentation;



        /// <summary>
        /// An empty stored string starts a fresh DataSet. A stored DataSet without a Main table
        /// leaves _dataTable null. Exceptions are logged, and fields are then set only as far as
        /// the point of failure.
        /// </summary>
        public void InitData( Document document, String schemaName, Guid schemaGuid
            , String schemaFieldName,   String schemaDocumentation)
        {
            try
            {
                _schemaName = schemaName;
                _schemaGuid = schemaGuid;
                _schemaFieldName = schemaFieldName;
                _schemaDocumentation = schemaDocumentation;

                _document = document;
                _schemaElement = document.ProjectInformation;

                _schema = MySchema.GetOrCreateSchema(schemaName, schemaGuid, schemaFieldName, schemaDocumentation);

                String uidLevelDataInfo = MySchema.GetEntityValueString(_schema, _schemaElement, schemaFieldName);
                if (String.IsNullOrEmpty(uidLevelDataInfo))
                {
                    _dataSet = new DataSet(DataSet_Name);
                    _dataTable = new DataTable(Main_TableName);
                    _dataTable.Columns.Add(Code_FieldName);
                    _dataTable.Columns.Add(Value_FieldName);
                    _dataSet.Tables.Add(_dataTable);
                }
                else
                {
                    _dataSet =  Serializer.DeserializeXml(uidLevelDataInfo, typeof(DataSet)) as DataSet;
                    if (_dataSet.Tables.Contains(Main_TableName))
                    {
                        _dataTable = _dataSet.Tables[Main_TableName];
                    }
                }
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine("   Init(Document document, string schemaName, Guid schemaGuid, string schemaFieldName, string schemaDocumentation)  ", exc);
            }
        }

        /// <summary>
        /// CurrentRows excludes rows marked as deleted, so a row deleted in RefreshSerialization no
        /// longer matches. Returns null if the view cannot be built.
        /// </summary>
        protected DataView GetDataView(String CodeId)
        {
            try
            {
                DataView filtered = new DataView(_dataTable, DataSetUtilities.GetString4RowFilter(Code_FieldName, CodeId)
                                                , "", DataViewRowState.CurrentRows);
                return filtered;
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" GetDataView(string CodeId)  ", exc);
            }
            return null;
        }

        public void Serialize()
        {
            try
            {
                if (_schema != null && _dataSet != null && _dataTable != null)
                {
                    // The whole DataSet is written each time, replacing the previous value of the
                    // field.
                    String value = Serializer.SerializeXml(_dataSet);
                    MySchema.SetSchemaEntity(_schema, _schemaElement, _schemaFieldName, value);
                    DocumentManager.RegenerateDocument(_document);
                }
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" Serialize()  ", exc);
            }
        }

        public DataTable GetDataTableMain()
        {
            try
            {
                return _dataTable;
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" GetDataTableMain()  ", exc);
            }
            return null;
        }

        public void DeleteElement(Element radiator, ref List<String> deletedUids)
        {
            try
            {
                // The UniqueId is read before the deletion call. It is added to deletedUids only
                // if the deletion does not throw.
                String uid = radiator.UniqueId;
                ElementInfoCS.DeleteElement(radiator);
                deletedUids.Add(uid);
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" aaaa  ", exc);
            }
        }

        /// <summary>
        /// A uid with no matching row, or with more than one, is skipped.
        /// </summary>
        public void RefreshSerialization(List<String> deletedUids)
        {
            try
            {
                foreach (String uid in deletedUids)
                {
                    DataView filtered = GetDataView(uid);
                    if (filtered.Count == 1)
                    {
                        filtered[0].Delete();
                    }
                }

                // Commits the deletions, so the removed rows are gone from the table before it is
                // serialized.
                _dataTable.AcceptChanges();

                Serialize();
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" aaaa  ", exc);
            }
        }
    }
}
