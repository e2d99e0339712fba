/*
 * Keeps a table of column tool tips, keyed by parameter name and category, as XML inside an
 * extensible-storage entity on the document's ProjectInformation element. A static Init builds an
 * instance, binds it to the active document and calls SetData. SetData creates the schema and
 * entity when absent, deserializes the stored XML, and falls back to InitNew when the data cannot
 * be read or has the wrong columns. After that, UpdateParameterToolTip edits rows in memory, and
 * SetToolTips, GetToolTip and ShowToolTips read them. Only Serialize writes the whole DataSet back
 * to the entity.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using System.Linq;
using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    public class ParameterDataManager
    {
        /// <summary>
        /// Holds the deserialized data. Its "ToolTipsData" table is the one _toolTipsData refers
        /// to, and the whole set is what Serialize writes back.
        /// </summary>
        DataSet _dataSet = null;

        /// <summary>
        /// Rows have Name, ToolTip and Category columns, and lookups match on Name and Category
        /// together. Stays null if loading failed in Init.
        /// </summary>
        DataTable _toolTipsData = null;

        /// <summary>
        /// Set by SetData and reused by InitNew and Serialize to create and read the entity. Its
        /// single field is named like the schema.
        /// </summary>
        Schema _schema = null;

        /// <summary>
        /// Stays INVALID unless Init was given exactly one category. While it is INVALID,
        /// SetToolTips leaves the grid unchanged.
        /// </summary>
        public BuiltInCategory Category = BuiltInCategory.INVALID;

        ExternalCommandData _commandData = null;

        Document _document = null;

        /// <summary>
        /// Loads the data for the active document, then shows every stored tool tip in a modal
        /// grid.
        /// </summary>
        public static void ShowToolTips(ExternalCommandData commandData)
        {
            ParameterDataManager pdm = Init(commandData);

            pdm.ShowToolTips();
        }

        /// <summary>
        /// Expects Init to have loaded _toolTipsData. The dialog shows the table's default view, so
        /// it lists all rows whatever their Category.
        /// </summary>
        public void ShowToolTips()
        {
            FormShowData fsd = new FormShowData(_toolTipsData.DefaultView, "Tool Tips", DataGridViewSelectionMode.FullRowSelect, new bool[] { true, true }, new int[] { 100, 300 });

            fsd.ShowDialog();
        }
        /// <summary>
        /// Used to set the category.
        /// </summary>
        public static ParameterDataManager Init(ExternalCommandData commandData, Dictionary<int, Category> categories)
        {
            // Loads the data first, then sets the category only when exactly one is passed.
            // Example: one entry whose key is the integer id of OST_Rooms sets Category to
            // OST_Rooms, while two entries leave it INVALID. The key is cast straight to
            // BuiltInCategory, and categories must not be null.
            ParameterDataManager pdm = Init(commandData);

            if (categories.Count == 1)
            {
                pdm.Category = (BuiltInCategory)categories.FirstOrDefault().Key;
            }

            return pdm;
        }
        /// <summary>
        /// Used to initialize the tool tips data from the schema.
        /// </summary>
        public static ParameterDataManager Init(ExternalCommandData commandData)
        {
            // Errors from SetData are logged and swallowed, so the caller gets an instance even
            // when nothing was loaded; its table may then be null.
            ParameterDataManager parameterDataManager = new ParameterDataManager();

            parameterDataManager._commandData = commandData;

            parameterDataManager._document = commandData.Application.ActiveUIDocument.Document;

            try
            {
                parameterDataManager.SetData();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" Init(ExternalCommandData commandData)  ", ex);
            }

            return parameterDataManager;
        }

        private void SetData()
        {
            // All storage hangs off the ProjectInformation element, so there is one tool-tip table
            // per document.
            ProjectInfo pi = _document.ProjectInformation;

            // Gets the schema for the ProjectInformation element, requested with a string field
            // type; the XML text is held in that field.
            _schema = MySchema.GetOrCreateSchema(MySchema.ParameterDataManagerSchemaData.SchemaName, new Element[] { pi }, UnitType.UT_Number, MySchema.ParameterDataManagerSchemaData.SchemaName, "ParameterDataManager schema", typeof(string));

            Utilities.Utilities.RegenerateDocument(_document);

            string data = null;

            // If the element has no entity for this schema, the returned entity is not valid and
            // the Get below throws. That sends control to the catch, which creates and stores a
            // new entity.
            Entity retrievedEntity = pi.GetEntity(_schema);

            try
            {
                data = retrievedEntity.Get<string>(_schema.GetField(MySchema.ParameterDataManagerSchemaData.SchemaName));
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SetData()  1", ex);

                ///****  Inserts a new tooltip entity if it does not exist.
                Entity entity0 = new Entity(_schema);
                Field field0 = _schema.GetField(MySchema.ParameterDataManagerSchemaData.SchemaName);
                entity0.Set<string>(field0, "");
                pi.SetEntity(entity0);                 

                Utilities.Utilities.RegenerateDocument(_document);



                // The value is read back from the element after storing it, so data comes from the
                // saved entity.
                retrievedEntity = pi.GetEntity(_schema);

                data = retrievedEntity.Get<string>(_schema.GetField(MySchema.ParameterDataManagerSchemaData.SchemaName));
            }

            try
            {
                // Two failures both end in the catch below, which calls InitNew: a deserialization
                // error, or a result that isn't a DataSet (the as cast gives null and the next
                // line throws).
                _dataSet = Serializer.DeserializeXml(data, typeof(DataSet)) as DataSet;

                // A freshly built empty table is the reference structure. Any mismatch reported
                // here replaces the stored data with an empty table.
                bool structureIsValid = DataSetUtilities.CheckDataTableStructure(_dataSet.Tables["ToolTipsData"], InitToolTipsDataTable());

                if (!structureIsValid)
                {
                    InitNew(pi, retrievedEntity, data);
                }

                // Reads from _dataSet after the check, so when InitNew ran, this picks up the
                // table it rebuilt.
                _toolTipsData = _dataSet.Tables["ToolTipsData"];
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SetData()  2", ex);

                // Any error while reading the XML discards it: the stored value is overwritten
                // with an empty table.
                InitNew(pi, retrievedEntity, data);
            }
        }

        /// <summary>
        /// Replaces whatever is stored with an empty tool-tip table and reloads it. The entity and
        /// string passed in are overwritten by what is read back. So _dataSet ends as a copy
        /// deserialized from the written XML, not the in-memory table built first.
        /// </summary>
        private void InitNew(ProjectInfo pi, Entity retrievedEntity, string retrievedData)
        {
            InitToolTipsDataSet();

            // Serialized after InitToolTipsDataSet, so the XML holds the three-column ToolTipsData
            // table inside a DataSet named "Data".
            string XML = Serializer.SerializeXml(_dataSet);

            Entity entity = new Entity(_schema);
            Field field = _schema.GetField(MySchema.ParameterDataManagerSchemaData.SchemaName);
            entity.Set<string>(field, XML);
            pi.SetEntity(entity);

            Utilities.Utilities.RegenerateDocument(_document);



            retrievedEntity = pi.GetEntity(_schema);

            retrievedData = retrievedEntity.Get<string>(_schema.GetField(MySchema.ParameterDataManagerSchemaData.SchemaName));


            _dataSet = Serializer.DeserializeXml(retrievedData, typeof(DataSet)) as DataSet;
            _toolTipsData = _dataSet.Tables["ToolTipsData"];
        }

        private void InitToolTipsDataSet()
        {
            // A new set replaces any loaded one, and the table built below is its only table.
            _dataSet = new DataSet("Data");

            _toolTipsData = InitToolTipsDataTable();

            _dataSet.Tables.Add(_toolTipsData);
        }

        private DataTable InitToolTipsDataTable()
        {
            // Also used by SetData as the reference for the structure check. A column change here
            // makes existing stored tables fail that check and be replaced by empty ones.
            DataTable toolTipsData = new DataTable("ToolTipsData");

            toolTipsData.Columns.Add("Name");
            toolTipsData.Columns.Add("ToolTip");
            toolTipsData.Columns.Add("Category");
            toolTipsData.CaseSensitive = true;

            return toolTipsData;
        }

        /// <summary>
        /// Stores a grid column's tool tip under the column's Name and the category's enum name,
        /// e.g. OST_Rooms becomes "OST_Rooms". This is the same key form SetToolTips looks up.
        /// </summary>
        public void UpdateParameterToolTip(DataGridViewColumn column, BuiltInCategory category)
        {
            try
            {
                UpdateParameterToolTip(column.Name, column.ToolTipText, category.ToString());
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" UpdateParameterToolTip(DataGridViewColumn column, BuiltInCategory category)  ", ex);
            }
        }

        /// <summary>
        /// Works in memory only; call Serialize to persist. With no matching row, a new one is
        /// added. With one, its ToolTip and Category are overwritten when they differ. With
        /// several, every match is deleted and no row is left for this name and category. Errors
        /// are logged and swallowed.
        /// </summary>
        public void UpdateParameterToolTip(string name, string columnToolTipText, string category)
        {
            try
            {
                DataView dataView = GetDataView(name, category);

                if (dataView == null || dataView.Count == 0)
                {
                    DataRow dr = _toolTipsData.NewRow();
                    dr["Name"] = name;
                    dr["ToolTip"] = columnToolTipText;
                    dr["Category"] = category;
                    _toolTipsData.Rows.Add(dr);
                }
                else if (dataView.Count == 1)
                {
                    string toolTip = dataView[0]["ToolTip"].ToString();

                    if (toolTip != columnToolTipText)
                    {
                        dataView[0]["ToolTip"] = columnToolTipText;
                    }

                    string cat = dataView[0]["Category"].ToString();

                    if (cat != category)
                    {
                        dataView[0]["Category"] = category;
                    }
                }
                else if (dataView.Count > 1)
                {
                    // With duplicates present, the new tool tip is not written. A later call with
                    // the same key then finds no match and adds one fresh row.
                    for (int i = dataView.Count; i > 0; i--)
                    {
                        try
                        {
                            // Index 0 is deleted each time because a deleted row leaves the view
                            // and the remaining rows move up; the count is taken once, before the
                            // view shrinks.
                            dataView[0].Delete();
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" UpdateParameterToolTip(DataGridViewColumn column)  ", ex);
            }
        }

        /// <summary>
        /// Serialized the DataSet back to the schema
        /// </summary>
        public void Serialize()
        {
            // Writes the whole DataSet, not just changed rows, as a new entity on
            // ProjectInformation. Any failure is only logged.
            try
            {
                ProjectInfo pi = _document.ProjectInformation;

                string XML = Serializer.SerializeXml(_dataSet);

                Entity entity = new Entity(_schema);
                Field field = _schema.GetField(MySchema.ParameterDataManagerSchemaData.SchemaName);
                entity.Set<string>(field, XML);
                pi.SetEntity(entity);
                Utilities.Utilities.RegenerateDocument(_document);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" Serialize()  ", ex);
            }
        }

        /// <summary>
        /// Used to set tool tips for the data grid view
        /// </summary>
        public void SetToolTips(ref DataGridView dataGridView)
        {
            // Columns are looked up by their Name under Category. A column gets a tool tip only
            // when exactly one row matches, so missing or duplicated entries leave its current
            // text. Nothing happens while Category is INVALID.
            try
            {
                if (Category != BuiltInCategory.INVALID)
                {
                    foreach (DataGridViewColumn column in dataGridView.Columns)
                    {
                        DataView dataView = GetDataView(column.Name, Category.ToString());

                        if (dataView != null && dataView.Count == 1)
                        {
                            column.ToolTipText = dataView[0]["ToolTip"].ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SetToolTips(ref DataGridView dataGridView)  ", ex);
            }
        }

        /// <summary>
        /// Get tool tip string from the data set
        /// </summary>
        public string GetToolTip(string parameterName, string category)
        {
            // Returns null when no row or more than one row matches, or when the lookup throws.
            try
            {
                DataView dataView = GetDataView(parameterName, category);

                if (dataView != null && dataView.Count == 1)
                {
                    return dataView[0]["ToolTip"].ToString();
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetToolTip(string parameterName, string category)  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Get a DataView of a set of parameter, name and category using DataSetUtilities
        /// </summary>
        DataView GetDataView(string name, string category)
        {
            // Matching is on Name and Category together, so the same name under two categories
            // gives two separate entries.
            DataView dataView = DataSetUtilities.GetDataView(_toolTipsData, new string[] { "Name", "Category" }, new string[] { name, category });

            return dataView;
        }
    }
}
