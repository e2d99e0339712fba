using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.ExtensibleStorage;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Enums;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.FormSettings;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands
{
    /// <summary>
    /// Stores one entity per wall under the wall-joins schema: a version number, the wall id and
    /// the wall-end dictionary serialized as an XML string.
    /// </summary>
    public class WallJoinsPersistance
    {
        /// <summary>
        /// Store wall end information
        /// </summary>
        public static void SetWallJoinInformation(Wall wall, PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.WallEnds information)
        {
            // Writes through SetSchemaEntity, which creates the schema on first use, so this needs
            // an open transaction like any other model change.
            SetSchemaEntity(wall, information);
        }

        /// <summary>
        /// Retrieve stored wall end information
        /// </summary>
        public static WallEnds GetWallJoinInformation(Wall wall)
        {
            // Returns null when the wall has no matching schema or no valid entity, so callers get
            // either a filled object or null, never an empty one.
            WallEnds ret = new WallEnds();
            string schemaName = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands.WallJoinsGlobalParameters.SchemaName;
            Schema schema;
            List<Element> eList = new List<Element>();
            eList.Add(wall);
            // The schema is found by name and by the given walls holding a valid entity, not by
            // GUID as it is when writing.
            schema = MySchema.GetSchemaByNameAndValidEntityByElements(schemaName, eList);
            if (schema != null)
            {
                Entity entity = wall.GetEntity(schema);
                if (entity.IsValid())
                {
                    // The version field was built with the general unit type, so it has to be read
                    // with the general display unit too.
                    ret.Ver = entity.Get<double>("SchemaVersion", DisplayUnitType.DUT_GENERAL);
                    ret.Id = entity.Get<ElementId>("WallId");
                    // The as-cast gives null if the XML does not deserialize to this dictionary
                    // type, so wallEnds can be null even on a returned object.
                    ret.wallEnds = Serializer.DeserializeXml(entity.Get<string>("WallEnds"), typeof(SerializableDictionary<WallEndType, WallEndInformation>)) as SerializableDictionary<WallEndType, WallEndInformation>;

                    return ret;
                }
            }
            return null;
        }

        public static void DeleteWallJoinsInformation(Wall wall)
        {
            // Every failure, including having no open transaction, is swallowed, so the caller
            // cannot tell whether the entity was removed.
            try
            {
                string schemaName = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands.WallJoinsGlobalParameters.SchemaName;
                Schema schema;
                List<Element> eList = new List<Element>();
                eList.Add(wall);
                schema = MySchema.GetSchemaByNameAndValidEntityByElements(schemaName, eList);
                if (schema != null)
                {
                    wall.DeleteEntity(schema);
                }
            }
            catch { }
        }

        /// <summary>
        /// Obtain schema entity instance, set values and store it on the wall
        /// </summary>
        public static void SetSchemaEntity(Wall wall, PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.WallEnds information)
        {
            // The schema is looked up by GUID and built from the name only when missing, so a
            // change to the field list only affects documents where it does not exist yet.
            Schema schema = CreateAccesSchema(PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands.WallJoinsGlobalParameters.SchemaName,
                                           new Guid(WallJoinsGlobalParameters.SchemaGuid), information);
            if (schema != null)
            {
                // A new entity replaces any earlier one of this schema on the wall, so all three
                // fields are written every time.
                Entity entity = new Entity(schema);
                entity.Set<double>("SchemaVersion", information.Ver, DisplayUnitType.DUT_GENERAL);
                entity.Set<ElementId>("WallId", information.Id);
                // The dictionary goes in as XML text because the schema has a single string field
                // for it, and GetWallJoinInformation reads it back with the same type.
                entity.Set<string>("WallEnds", Serializer.SerializeXml(information.wallEnds));
                wall.SetEntity(entity);
            }
        }

        /// <summary>
        /// Look up the schema by its GUID and create it if it does not exist yet
        /// </summary>
        /// <param name="schemaName">Name of schema to look for</param>
        /// <param name="guid">GUID assigned to it</param>
        /// <returns></returns>
        public static Schema CreateAccesSchema(String schemaName, System.Guid guid, PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.WallEnds information)
        {
            // Schema.Lookup searches the schemas loaded in the session, so the schema is built
            // only once per GUID.
            Schema schema = Schema.Lookup(guid);
            if(schema == null)
            {
                schema = CreateSchema(schemaName, guid, information);
            }
            return schema;
        }

        /// <summary>
        /// Create a reading schema
        /// </summary>
        /// <param name="SchemaName"></param>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static Schema CreateSchema(String SchemaName, System.Guid guid, PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.WallEnds information)
        {
            // A schema is fixed once Finish is called; new or renamed fields need a new GUID.
            SchemaBuilder schemaBuilder = new SchemaBuilder(guid);

            //Allow users to read the field. This is also the default value.
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);

            //Restrict writing to this schema to only within this vendor. Attempts to write
            //the field from a different vendor will throw an exception
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Vendor);

            // Vendor write access checks writes against this id, so it has to match the vendor id
            // of the add-in that writes the entity.
            schemaBuilder.SetVendorId("VENDORID");

            //You must explicitly specify the type of data stored in your field using AddSimpleField or AddArrayField
            //You must also specify a unique name for each field.Field names do not need to be globally unique, but
            //   must be unique within a schema. You can retrieve the data stored in a field by referencing its name.
            FieldBuilder xyzArrayField = schemaBuilder.AddSimpleField("SchemaVersion", typeof(double));
            // A double field needs a unit type; that is why reads and writes pass
            // DisplayUnitType.DUT_GENERAL.
            xyzArrayField.SetUnitType(UnitType.UT_General);
            schemaBuilder.AddSimpleField("WallId", typeof(ElementId));
            schemaBuilder.AddSimpleField("WallEnds", typeof(string));

            schemaBuilder.SetSchemaName(SchemaName);

            Schema schema = schemaBuilder.Finish();
            return schema;
        }
    }
}
