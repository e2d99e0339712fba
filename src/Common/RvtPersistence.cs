/*
 * Keeps a small key/value store as a DataSet serialized to XML in one string field of an
 * extensible-storage entity, on project information or on the project unit element. Init loads or
 * creates the schema, reads and deserializes the XML, and falls back to a fresh DataSet with an
 * empty KeyValue table. Lookups filter by key in the table named after the PersistenceTypes value.
 * Each successful SetValue writes the whole DataSet back to the element.
 */
using System;
using System.Windows.Forms;
using System.Data;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Analysis;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
	/// <summary>
	/// Class provides a consistent programming style with ExtensibleStorage
	/// Used as a container for saving lightweight amounts of data for quick access 
	/// Recommended to use for small amounts of information
	/// Example key/value
	/// </summary>
	public class RvtPersistence
	{
		/// <summary>
		/// Member names double as table names: GetDataView finds the table through ToString, so
		/// KeyValue maps to the table made in InitNewKeyValue.
		/// </summary>
		public enum PersistenceTypes
		{
			Undefined = 0,
			KeyValue = 1
		}

		private DataSet _dataSet;

		private bool useProjectUnit = false;

		private ExternalCommandData _commandData;

		private Document _document;
		private Schema _schema;

		/// <summary>
		/// Load failures are only logged, so the returned instance may have no DataSet, and later
		/// lookups then return null or false.
		/// </summary>
		public static RvtPersistence Init(ExternalCommandData commandData)
		{
			RvtPersistence persistence = new RvtPersistence();

			persistence._commandData = commandData;
			persistence._document = commandData.Application.ActiveUIDocument.Document;

			try
			{
				persistence.SetData();
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" Init(ExternalCommandData commandData)  ", ex);
			}

			return persistence;
		}

		public void Init(Document doc, bool useProjectUnit = false)
		{
			_document = doc;
			this.useProjectUnit = useProjectUnit;

			try
			{
				SetData();
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" Init(Document doc)  ", ex);
			}
		}

		private void SetData()
		{
			Element element = _document.ProjectInformation;

			_schema = MySchema.GetOrCreateSchema(MySchema.RvtPersistenceSchemaData.SchemaName, new Element[]
				{ element }, UnitType.UT_Number, MySchema.RvtPersistenceSchemaData.SchemaName,
				 "RvtPersistenceSchemaData schema", typeof(string));

			Utilities.Utilities.RegenerateDocument(_document);

			// The schema call is given project information, but the entity is read from the
			// project unit element when the flag is set.
			if (useProjectUnit) element = _document.ProjectUnit;

			string dataSetXmlString = null;
			Entity entity = element.GetEntity(_schema);
			try
			{
				dataSetXmlString = entity.Get<string>(_schema.GetField(MySchema.RvtPersistenceSchemaData.SchemaName));
			}
			catch (Exception ex)
			{
				// When reading the field throws, an entity holding an empty string is written, the
				// document regenerated, and the value read again.
				DebugUtilities.WriteLine(" SetData()  1", ex);

				Entity entityToSet = new Entity(_schema);
				Field field = _schema.GetField(MySchema.RvtPersistenceSchemaData.SchemaName);

				entityToSet.Set(field, "");
				element.SetEntity(entityToSet);

				Utilities.Utilities.RegenerateDocument(_document);

				entity = element.GetEntity(_schema);
				dataSetXmlString = entity.Get<string>(_schema.GetField(MySchema.RvtPersistenceSchemaData.SchemaName));
			}

			try
			{
				// If deserialization throws, a fresh DataSet is built and saved in its place.
				_dataSet = Serializer.DeserializeXml(dataSetXmlString, typeof(DataSet)) as DataSet;
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" SetData()  2", ex);
				InitNewDataSet();
			}
		}

		private void InitNewDataSet()
		{
			_dataSet = new DataSet("Data");
			_dataSet.Tables.Add(InitNewKeyValue());
			Serialize();
		}

		private DataTable InitNewKeyValue()
		{
			DataTable keyValue = new DataTable("KeyValue");
			keyValue.Columns.Add("Key");
			keyValue.Columns.Add("Value", typeof(object));
			// Strings are compared case sensitively, so "Area" and "area" would be separate rows.
			keyValue.CaseSensitive = true;

			return keyValue;
		}

		private void Serialize()
		{
			try
			{
				Element element = _document.ProjectInformation;
				if (useProjectUnit) element = _document.ProjectUnit;

				string xml = Serializer.SerializeXml(_dataSet);

				Entity entityToSet = new Entity(_schema);
				Field field = _schema.GetField(MySchema.RvtPersistenceSchemaData.SchemaName);
				entityToSet.Set(field, xml);
				element.SetEntity(entityToSet);

				Utilities.Utilities.RegenerateDocument(_document);
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" Serialize()  ", ex);
				// The rethrow makes SetValue return false instead of true when writing fails.
				throw;
			}
		}

		public DateTime GetValueDateTime(string key, PersistenceTypes persistenceTypes)
		{
			try
			{
				object obj = GetValue(key, persistenceTypes);
				if (obj != null)
				{
					// A stored value that is not a DateTime makes the cast throw, which is logged
					// and gives DateTime.MinValue, the same result as a missing key.
					DateTime res = (DateTime)obj;
					return res;
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" GetValueDateTime(string key, PersistenceTypes persistenceTypes)  ", ex);
			}
			return DateTime.MinValue;
		}

		public object GetValue(string key, PersistenceTypes persistenceTypes)
		{
			try
			{
				DataView dv = GetDataView(key, persistenceTypes);
				
				// Only a single match counts; a missing key or duplicate keys give null.
				if (dv.Count == 1)
				{
					object obj = dv[0]["Value"];
					
					return obj;
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" GetValue(string key, PersistenceTypes persistenceTypes)  ", ex);
			}
			return null;
		}

		private DataView GetDataView(string key, PersistenceTypes persistenceTypes)
		{
			string dataTableName = persistenceTypes.ToString();
			DataView dataViewTables = DataSetUtilities.GetDataView(_dataSet.Tables[dataTableName], "Key", key);
			return dataViewTables;
		}

		public bool SetValue(string key, PersistenceTypes persistenceTypes, object value)
		{
			try
			{
				DataView dv = GetDataView(key, persistenceTypes);
				
				// Zero rows adds a row and one row updates it; with two or more rows nothing
				// changes, yet the DataSet is still serialized and true returned.
				if (dv.Count == 1)
				{
					dv[0]["Value"] = value;
				}
				else if (dv.Count == 0)
				{
					DataRow dataRow = dv.Table.NewRow();
					dataRow["Key"] = key;
					dataRow["Value"] = value;
					dv.Table.Rows.Add(dataRow);
				}

				Serialize();
				return true;
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" SetValue(string key, PersistenceTypes persistenceTypes, object value)  ", ex);
			}

			return false;
		}
	}
}
