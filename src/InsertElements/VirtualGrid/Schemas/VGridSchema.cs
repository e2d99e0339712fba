using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.Grouping;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Binding;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Schemas
{
    /// <summary>
    /// Extensible storage of a virtual grid member: its grid id, the grid settings (XML of
    /// VirtualGridInfo), its cell and binding (XML of MepSchemaSubclass), the lock info (XML of
    /// LockedGroupExtendInfo) and the UniqueId of its space.
    /// </summary>
    public static class VGridSchema
    {
        public const string groupID = "GroupID";
        public const string gridInfo = "GridInfo";
        public const string elementInfo = "ElementInfo";
        public const string extendInfo = "ExtendInfo";
        public const string spaceInfo = "SpaceInfo";

        /// <summary>
        /// The registered schema, registered first when it is not there yet.
        /// </summary>
        public static Schema GetSchema()
        {
            Guid guid = new Guid(GlobalParametersVG.VirtualGridSchemaGuid);
            Schema schema = Schema.Lookup(guid);
            if (schema != null)
                return schema;

            SchemaBuilder builder = new SchemaBuilder(guid);
            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Public);
            builder.AddSimpleField(groupID, typeof(string));
            builder.AddSimpleField(gridInfo, typeof(string));
            builder.AddSimpleField(elementInfo, typeof(string));
            builder.AddSimpleField(extendInfo, typeof(string));
            builder.AddSimpleField(spaceInfo, typeof(string));
            builder.SetSchemaName(GlobalParametersVG.VirtualGridSchemaName);
            return builder.Finish();
        }

        /// <summary>
        /// Writes the member's entity anew: the grid id, the settings, its 1-based cell with the
        /// binding, the lock info (empty without one) and its space (empty without one).
        /// </summary>
        public static void SetSchemaFieldsSubComponents(FamilyInstance fi, string group, int x, int y, string gridInfoXml, SpatialElement spatialElement, GroupToGroupBinding binding, LockedGroupExtendInfo extendedInfo)
        {
            if (fi == null)
                return;

            Schema schema = GetSchema();
            MepSchemaSubclass cell = new MepSchemaSubclass(x, y);
            cell.binding = binding;

            Entity entity = new Entity(schema);
            entity.Set(groupID, group ?? "");
            entity.Set(gridInfo, gridInfoXml ?? "");
            entity.Set(elementInfo, Serializer.SerializeXml(cell));
            entity.Set(extendInfo, extendedInfo == null ? "" : Serializer.SerializeXml(extendedInfo));
            entity.Set(spaceInfo, spatialElement == null ? "" : spatialElement.UniqueId);
            fi.SetEntity(entity);
        }
    }
}
