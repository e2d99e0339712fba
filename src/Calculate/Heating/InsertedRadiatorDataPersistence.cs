/*
 * Records which window each radiator was placed against, as rows in the project-information
 * DataTable inherited from ProjectInfoPersistence. Init loads the stored table under the
 * inserted-radiator schema and adds a LinkedElement column. AddInsertedRadiatorData writes one row
 * per radiator: the radiator UniqueId in Code, the link instance UniqueId in Value, and the window
 * UniqueId in LinkedElement. The GetData overloads read a row back and look for the window in the
 * linked document whose instance matches Value, or in the host document when no link matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Persistence;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Autodesk.Revit.DB.Mechanical;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Calculate.Heating
{
    public class InsertedRadiatorDataPersistence : ProjectInfoPersistence
    {
        /// <summary>
        /// Third column beside the base Code and Value columns. It holds the window's UniqueId,
        /// which may belong to a linked document.
        /// </summary>
        static String _linkedElement_FieldName = "LinkedElement";

        /// <summary>
        /// Set by Init. When writing, it tells which linked document holds a window; when reading,
        /// it tells which document to search for the window.
        /// </summary>
        public List<LinkedDocumentInformation> LinkedDocumentInformationData;

        /// <summary>
        /// On any exception the error is logged. If initNewOnFailure is true, a bare instance is
        /// returned without InitData having run, so its table is null and AddInsertedRadiatorData
        /// does nothing on it. Otherwise null is returned.
        /// </summary>
        static public InsertedRadiatorDataPersistence Init(Document document
                                                , List<LinkedDocumentInformation> linkedDocumentInformationData
                                                , bool initNewOnFailure)
        {
            try
            {
                InsertedRadiatorDataPersistence InsertedRadiatorDataPersistenceData = new InsertedRadiatorDataPersistence();

                InsertedRadiatorDataPersistenceData.InitData(document
                                                            , RadiatorParameters.InsertedRadiatorData1_SchemaName
                                                            , new Guid(RadiatorParameters.InsertedRadiatorData1_GUID)
                                                            , RadiatorParameters.InsertedRadiatorData1_FieldName
                                                            , RadiatorParameters.InsertedRadiatorData1_Documentation
                                                            );
                // A table deserialized from an earlier save may already have this column, and
                // adding a column with the same name again would throw a DuplicateNameException.
                if (!InsertedRadiatorDataPersistenceData._dataTable.Columns.Contains(_linkedElement_FieldName))
                {
                    InsertedRadiatorDataPersistenceData._dataTable.Columns.Add(_linkedElement_FieldName);
                }

                InsertedRadiatorDataPersistenceData.LinkedDocumentInformationData = linkedDocumentInformationData;

                return InsertedRadiatorDataPersistenceData;
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" Init(Document document, List<LinkedDocumentInformation> linkedDocumentInformationData, bool initNewOnFailure)  ", exc);
            }
            if (initNewOnFailure)
            {
                return new InsertedRadiatorDataPersistence();
            }
            return null;
        }

        /// <summary>
        /// Convenience overload for callers that do not need the created row.
        /// </summary>
        public void AddInsertedRadiatorData(Element radiator, Element window, bool serialize = false)
        {
            DataRow dataRow = null;
            AddInsertedRadiatorData(ref dataRow, radiator, window, serialize);
        }
        /// <summary>
        /// dataRow is set only when a new row is added. If a row for this radiator already exists,
        /// nothing is added and dataRow keeps its input value, though serialize still writes the
        /// table. For example, calling twice for the same radiator leaves one row.
        /// </summary>
        public void AddInsertedRadiatorData(ref DataRow dataRow, Element radiator, Element window, bool serialize = false)
        {
            if (_dataTable == null)
            {
                return;
            }

            String linkedUIDInstance = null;
            // When the window lies in a linked model, Value gets the UniqueId of that link
            // instance. For a window in the host document it stays null.
            LinkedDocumentInformation linkedDocumentInformation = DocumentManager.GetLinkedDocument(LinkedDocumentInformationData, window);
            if (linkedDocumentInformation != null)
            {
                if (linkedDocumentInformation.instance != null)
                {
                    linkedUIDInstance = linkedDocumentInformation.instance.UniqueId;
                }
            }

            DataView filtered = GetDataView(radiator.UniqueId);
            if (filtered == null)
            {
                return;
            }

            if (filtered.Count == 0)
            {
                // Values map to columns by position: Code, then Value, then LinkedElement, which
                // is the order in which a fresh table gets its columns.
                dataRow = _dataTable.Rows.Add(new object[] { radiator.UniqueId, linkedUIDInstance, window.UniqueId });
            }

            if (serialize)
            {
                Serialize();
            }
        }

        /// <summary>
        /// Reads the given row. The radiator and the instance are looked up in this document. The
        /// window is looked up in the linked document whose instance matches, or in this document
        /// when Value is empty or matches no link.
        /// </summary>
        public void GetData(DataRow dr, out Element radiator, out Instance instance, out  Element window)
        {
            radiator = ElementInfoCS.GetElement(_document, dr[ProjectInfoPersistence.Code_FieldName].ToString());
            instance = ElementInfoCS.GetElement(_document, dr[ProjectInfoPersistence.Value_FieldName].ToString()) as Instance;
            Document document = _document;
            String linkedUIDInstance = null;
            if (instance != null)
            {
                linkedUIDInstance = instance.UniqueId;
            }

            LinkedDocumentInformation linkedDocumentInformation = DocumentManager.GetLinkedDocument(LinkedDocumentInformationData, linkedUIDInstance);
            if (linkedDocumentInformation != null)
            {
                document = linkedDocumentInformation.document;
            }

            window = ElementInfoCS.GetElement(document, dr[_linkedElement_FieldName].ToString());
        }

        /// <summary>
        /// Looks up the radiator's row, and both outputs stay null unless exactly one row matches.
        /// The radiator parameter is reassigned from the row, but it is passed by value, so the
        /// caller's reference is unchanged.
        /// </summary>
        public void GetData(Element radiator, out Instance instance, out  Element window)
        {
            instance = null;
            window = null;
            DataView filtered = GetDataView(radiator.UniqueId);
            if (filtered.Count == 1)
            {
                DataRow dr = filtered[0].Row;
                radiator = ElementInfoCS.GetElement(_document, dr[ProjectInfoPersistence.Code_FieldName].ToString());
                instance = ElementInfoCS.GetElement(_document, dr[ProjectInfoPersistence.Value_FieldName].ToString()) as Instance;
                Document document = _document;
                String linkedUIDInstance = null;
                if (instance != null)
                {
                    linkedUIDInstance = instance.UniqueId;
                }

                LinkedDocumentInformation linkedDocumentInformation = DocumentManager.GetLinkedDocument(LinkedDocumentInformationData, linkedUIDInstance);
                if (linkedDocumentInformation != null)
                {
                    document = linkedDocumentInformation.document;
                }

                window = ElementInfoCS.GetElement(document, dr[_linkedElement_FieldName].ToString());
            }
        }
    }
}
