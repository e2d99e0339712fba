/*
 * Reads and writes the extensible storage data that ties a placed instance to its group and
 * placement grid. CreateAccesSchema returns the registered schema for a GUID or builds it.
 * SetSchemaEntity writes one field at a time into the element's entity for that schema, reusing
 * any entity already on the element so earlier fields survive. SetSchemaFieldsXY uses it to store
 * the group name, space id, type id and an XML blob holding the grid indices, grid details and
 * group binding. Writing requires an open transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.Grouping;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Binding;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using System;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Schemas
{
    public class GroupingSchema
    {

        /// <summary>
        /// Field names in the grouping schema, used both when building it and when setting values.
        /// </summary>
        public const string groupName = "GroupName";
        public const string spaceID = "SpaceID";
        public const string typeID = "TypeID";
        public const string typeName = "TypeName";
        public const string FlowValue = "FlowValue";
        public const string xIndex = "XIndex";
        public const string yIndex = "YIndex";

        /// <summary>
        /// Builds and registers a schema with four simple fields plus FlowValue. Read access is
        /// public and write access is vendor-only, so only an add-in whose vendor id matches the
        /// one set here can write entities of this schema.
        /// </summary>
        public static Schema CreateSchema(string SchemaName, Guid guid)
        {
            SchemaBuilder builder = new SchemaBuilder(guid);

            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Vendor);
            builder.SetVendorId("YOUR_VENDOR_ID");

            builder.AddSimpleField(groupName, typeof(string));
            builder.AddSimpleField(spaceID, typeof(ElementId));
            builder.AddSimpleField(typeID, typeof(ElementId));
            builder.AddSimpleField(typeName, typeof(string));

            // FlowValue is a double, so it is given a length unit type; SetSchemaEntity writes
            // doubles in meters to match.
            FieldBuilder fieldBuilder = builder.AddSimpleField(FlowValue, typeof(double));
            fieldBuilder.SetUnitType(UnitType.UT_Length);

            builder.SetSchemaName(SchemaName);

            // register the schema with Revit
            Schema schema = builder.Finish();

            return schema;
        }

        /// <summary>
        /// Looks up the GUID first so a schema already registered in the session is reused instead
        /// of being built a second time; the name is only used when a new schema is built.
        /// </summary>
        public static Schema CreateAccesSchema(string SchemaName, Guid guid)
        {
            Schema schema = Schema.Lookup(guid);
            if (schema == null)
            {
                schema = CreateSchema(SchemaName, guid);
            }

            return schema;
        }

        public static void SetSchemaEntity(Element element, string schemaField, object fieldData, string schemaName = GlobalParametersVG.schemaGroupingName, string schemaGuid = GlobalParametersVG.schemaGroupingGUID)
        {

            Schema schema = CreateAccesSchema(schemaName, new Guid(schemaGuid));

            // Starts from a fresh entity but switches to the element's existing one when valid, so
            // writing one field keeps the others; a blank entity would wipe them.
            Entity entity1 = new Entity(schema);

            if (schema != null)
            {
                var et = element.GetEntity(schema);
                if (et.IsValid())
                {
                    entity1 = et;
                }
            }

            Field field = schema.GetField(schemaField);

            // Dispatches on the runtime type, since Entity.Set is generic over the field's value
            // type. A value of any other type, including null, matches no branch and the entity is
            // written back unchanged.
            if (fieldData is int)
            {

                entity1.Set(schemaField, (int)fieldData);

            }
            else
                if (fieldData is short)
            {
                entity1.Set(schemaField, (short)fieldData);

            }
            else
                                    if (fieldData is byte)
            {
                entity1.Set(schemaField, (byte)fieldData);

            }
            else if (fieldData is double)
            {
                // Doubles are set with a display unit, which fields carrying a unit type such as
                // FlowValue need.
                entity1.Set(schemaField, (double)fieldData, DisplayUnitType.DUT_METERS);

            }
            else if (fieldData is float)
            {
                entity1.Set(schemaField, (float)fieldData);

            }
            else if (fieldData is bool)
            {
                entity1.Set(schemaField, (bool)fieldData);

            }
            else if (fieldData is string)
            {
                entity1.Set(schemaField, (string)fieldData);

            }
            else if (fieldData is Guid)
            {
                entity1.Set(schemaField, (Guid)fieldData);

            }
            else if (fieldData is ElementId)
            {
                entity1.Set(schemaField, (ElementId)fieldData);

            }
            else if (fieldData is XYZ)
            {
                entity1.Set(schemaField, (XYZ)fieldData);

            }
            else if (fieldData is UV)
            {
                entity1.Set(schemaField, (UV)fieldData);

            }

            // Attaching the entity replaces whatever entity of this schema the element had.
            element.SetEntity(entity1);
        }

        /// <summary>
        /// Writes the instance's grouping record. The space id is stored only when a spatial
        /// element is given. Grid info and extended group info come from the manager when one is
        /// passed, else both are null; these, x, y and the binding are serialized to XML and stored
        /// in the TypeName field.
        /// </summary>
        public static void SetSchemaFieldsXY(Autodesk.Revit.DB.FamilyInstance newFi, string xParameterName, int x, int y, GroupToGroupBinding binding, SpatialElement spatialElement, string groupName = "", IVirtualGridManager vgManager = null)
        {

            SetSchemaEntity(newFi, GroupingSchema.groupName, groupName);
            if (spatialElement != null)
            {

                SetSchemaEntity(newFi, spaceID, spatialElement.Id);
            }
            SetSchemaEntity(newFi, typeID, newFi.GetTypeId());


            VirtualGridInfo gridInfo = null;
            LockedGroupExtendInfo lockedGroup = null;
            if (vgManager != null)
            {
                gridInfo = vgManager.GridInfo;
                lockedGroup = vgManager.ExtendedInfo;
            }
            MepSchemaSubclass mepSchema = new MepSchemaSubclass(x, y, false, gridInfo, lockedGroup);
            mepSchema.binding = binding;

            string xml = Serializer.SerializeXml(mepSchema);
            SetSchemaEntity(newFi, typeName, xml);


        }

        /// <summary>
        /// Fetches the grouping schema by its GUID through MySchema; unlike CreateAccesSchema it
        /// does not build the schema here.
        /// </summary>
        public static Schema GetSchema()
        {

            Schema sc = MySchema.GetSchema(new Guid(GlobalParametersVG.schemaGroupingGUID));
            return sc;
        }


    }
}
