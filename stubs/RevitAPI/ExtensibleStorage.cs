// Stand-in for Revit's API: extensible storage. Schemas are process-wide (registered in memory by
// SchemaBuilder.Finish); entities live on elements. An element writes each of its entities to the model file
// together with the schema's definition, so that opening a model registers the schemas it uses:
//   <Entity schema="guid" name="..." vendor="..." read="Public" write="Vendor" documentation="...">
//     <Field name="..." type="System.Double" unit="UT_Length" documentation="..." value="..." />
//   </Entity>
// Floating-point values (double, float, XYZ, UV) are kept in internal units; XYZ and UV values are written
// as "x;y;z" and "u;v". Access levels are kept but not enforced (the stand-in runs one add-in).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using ArgumentException = Autodesk.Revit.Exceptions.ArgumentException;
using InvalidOperationException = Autodesk.Revit.Exceptions.InvalidOperationException;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel
    {
        Public = 1,
        Vendor = 2,
        Application = 3,
    }

    public class Field
    {
        internal Field(Schema schema, string name, Type valueType)
        {
            Schema = schema;
            FieldName = name;
            ValueType = valueType;
            UnitType = UnitType.UT_Undefined;
            Documentation = "";
        }

        public Schema Schema { get; internal set; }
        public string FieldName { get; private set; }
        public Type ValueType { get; private set; }
        internal UnitType UnitType { get; set; }
        internal string Documentation { get; set; }

        /// <summary>The value types a simple field can hold; the floating-point ones take a unit.</summary>
        internal static readonly Type[] Supported =
        {
            typeof(bool), typeof(byte), typeof(short), typeof(int), typeof(float), typeof(double),
            typeof(string), typeof(Guid), typeof(ElementId), typeof(XYZ), typeof(UV),
        };

        internal bool IsFloatingPoint
        {
            get { return ValueType == typeof(double) || ValueType == typeof(float) || ValueType == typeof(XYZ) || ValueType == typeof(UV); }
        }

        internal object DefaultValue
        {
            get
            {
                if (ValueType == typeof(string)) return "";
                if (ValueType == typeof(ElementId)) return ElementId.InvalidElementId;
                if (ValueType == typeof(XYZ)) return XYZ.Zero;
                if (ValueType == typeof(UV)) return new UV(0, 0);
                return Activator.CreateInstance(ValueType);
            }
        }

        internal string Format(object v)
        {
            XYZ p = v as XYZ;
            if (p != null) return string.Join(";", new[] { p.X, p.Y, p.Z }.Select(d => d.ToString("R", CultureInfo.InvariantCulture)));
            UV uv = v as UV;
            if (uv != null) return uv.U.ToString("R", CultureInfo.InvariantCulture) + ";" + uv.V.ToString("R", CultureInfo.InvariantCulture);
            ElementId id = v as ElementId;
            if (id != null) return id.IntegerValue.ToString(CultureInfo.InvariantCulture);
            if (v is double) return ((double)v).ToString("R", CultureInfo.InvariantCulture);
            if (v is float) return ((float)v).ToString("R", CultureInfo.InvariantCulture);
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        internal object Parse(string s)
        {
            if (ValueType == typeof(string)) return s;
            if (ValueType == typeof(Guid)) return new Guid(s);
            if (ValueType == typeof(ElementId)) return new ElementId(int.Parse(s, CultureInfo.InvariantCulture));
            if (ValueType == typeof(XYZ) || ValueType == typeof(UV))
            {
                double[] d = s.Split(';').Select(t => double.Parse(t, CultureInfo.InvariantCulture)).ToArray();
                return ValueType == typeof(XYZ) ? (object)new XYZ(d[0], d[1], d[2]) : new UV(d[0], d[1]);
            }
            return Convert.ChangeType(s, ValueType, CultureInfo.InvariantCulture);
        }
    }

    public class FieldBuilder
    {
        private readonly Field field;

        internal FieldBuilder(Field field)
        {
            this.field = field;
        }

        public FieldBuilder SetDocumentation(string documentation)
        {
            field.Documentation = documentation ?? "";
            return this;
        }

        public FieldBuilder SetUnitType(UnitType unitType)
        {
            if (!field.IsFloatingPoint) throw new ArgumentException("Only floating-point fields take a unit type.");
            field.UnitType = unitType;
            return this;
        }
    }

    public class SchemaBuilder
    {
        private readonly Schema schema;
        private bool finished;

        public SchemaBuilder(Guid guid)
        {
            schema = new Schema(guid);
        }

        public SchemaBuilder SetSchemaName(string name)
        {
            schema.SchemaName = name;
            return this;
        }

        public SchemaBuilder SetDocumentation(string documentation)
        {
            schema.Documentation = documentation ?? "";
            return this;
        }

        public SchemaBuilder SetVendorId(string vendorId)
        {
            schema.VendorId = vendorId;
            return this;
        }

        public SchemaBuilder SetReadAccessLevel(AccessLevel level)
        {
            schema.ReadAccessLevel = level;
            return this;
        }

        public SchemaBuilder SetWriteAccessLevel(AccessLevel level)
        {
            schema.WriteAccessLevel = level;
            return this;
        }

        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            if (finished) throw new InvalidOperationException("The schema is already finished.");
            if (string.IsNullOrEmpty(fieldName) || schema.GetField(fieldName) != null) throw new ArgumentException("The field name is empty or already used: " + fieldName);
            // Entity is not in Field.Supported, so a sub-entity field is refused here, unlike
            // Revit, where a simple field can hold an Entity of a sub-schema.
            if (!Field.Supported.Contains(fieldType)) throw new ArgumentException("The field type is not supported: " + fieldType);
            Field f = new Field(schema, fieldName, fieldType);
            schema.fields.Add(f);
            return new FieldBuilder(f);
        }

        /// <summary>Registers the schema; a schema already registered with this GUID is returned when it has the same fields.</summary>
        public Schema Finish()
        {
            if (finished) throw new InvalidOperationException("The schema is already finished.");
            if (string.IsNullOrEmpty(schema.SchemaName)) throw new InvalidOperationException("The schema has no name.");
            if (schema.WriteAccessLevel != AccessLevel.Public || schema.ReadAccessLevel != AccessLevel.Public)
            {
                if (string.IsNullOrEmpty(schema.VendorId)) throw new InvalidOperationException("A schema with vendor or application access needs a vendor id.");
            }
            finished = true;
            return Schema.Register(schema);
        }
    }

    public class Schema
    {
        private static readonly Dictionary<Guid, Schema> registry = new Dictionary<Guid, Schema>();
        internal readonly List<Field> fields = new List<Field>();

        internal Schema(Guid guid)
        {
            GUID = guid;
            Documentation = "";
            VendorId = "";
            ReadAccessLevel = AccessLevel.Public;
            WriteAccessLevel = AccessLevel.Public;
        }

        public Guid GUID { get; private set; }
        public string SchemaName { get; internal set; }
        public string Documentation { get; internal set; }
        public string VendorId { get; internal set; }
        public AccessLevel ReadAccessLevel { get; internal set; }
        public AccessLevel WriteAccessLevel { get; internal set; }

        public static Schema Lookup(Guid guid)
        {
            Schema s;
            return registry.TryGetValue(guid, out s) ? s : null;
        }

        public static IList<Schema> ListSchemas()
        {
            return registry.Values.ToList();
        }

        public Field GetField(string fieldName)
        {
            return fields.FirstOrDefault(f => f.FieldName == fieldName);
        }

        /// <summary>Removes the schema from memory and its entities from the elements of every open document.</summary>
        public static void EraseSchemaAndAllEntities(Schema schema, bool overrideWriteAccessWithUserPermission)
        {
            if (schema == null) throw new ArgumentException("The schema is null.");
            foreach (Document doc in Element.OpenDocuments())
            {
                foreach (Element e in doc.elements.Values) e.entities.Remove(schema.GUID);
            }
            registry.Remove(schema.GUID);
        }

        internal static Schema Register(Schema schema)
        {
            Schema old = Lookup(schema.GUID);
            if (old == null)
            {
                registry[schema.GUID] = schema;
                return schema;
            }
            bool same = old.fields.Count == schema.fields.Count && old.fields.All(f => schema.GetField(f.FieldName) != null && schema.GetField(f.FieldName).ValueType == f.ValueType);
            if (!same) throw new InvalidOperationException("A different schema with this GUID already exists: " + schema.GUID);
            return old;
        }

        /// <summary>The registered schema of an entity node, registering the node's definition when the GUID is new.</summary>
        internal static Schema FromXml(XElement x)
        {
            Guid guid = new Guid((string)x.Attribute("schema"));
            Schema known = Lookup(guid);
            if (known != null) return known;
            Schema s = new Schema(guid)
            {
                SchemaName = (string)x.Attribute("name") ?? "",
                Documentation = (string)x.Attribute("documentation") ?? "",
                VendorId = (string)x.Attribute("vendor") ?? "",
                ReadAccessLevel = (AccessLevel)Enum.Parse(typeof(AccessLevel), (string)x.Attribute("read") ?? "Public"),
                WriteAccessLevel = (AccessLevel)Enum.Parse(typeof(AccessLevel), (string)x.Attribute("write") ?? "Public"),
            };
            foreach (XElement fx in x.Elements("Field"))
            {
                string typeName = (string)fx.Attribute("type");
                Type t = Field.Supported.FirstOrDefault(st => st.FullName == typeName);
                if (t == null) throw new System.IO.InvalidDataException("The model names an unknown field type: " + typeName);
                Field f = new Field(s, (string)fx.Attribute("name"), t) { Documentation = (string)fx.Attribute("documentation") ?? "" };
                string unit = (string)fx.Attribute("unit");
                if (unit != null) f.UnitType = (UnitType)Enum.Parse(typeof(UnitType), unit);
                s.fields.Add(f);
            }
            registry[guid] = s;
            return s;
        }
    }

    public class Entity
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal Entity() { }

        public Entity(Schema schema)
        {
            if (schema == null) throw new ArgumentException("The schema is null.");
            Schema = schema;
        }

        internal Entity(Entity other)
        {
            Schema = other.Schema;
            foreach (KeyValuePair<string, object> p in other.values) values[p.Key] = p.Value;
        }

        public Schema Schema { get; private set; }

        public bool IsValid()
        {
            return Schema != null;
        }

        public T Get<T>(string fieldName)
        {
            return Get<T>(FieldOf(fieldName));
        }

        public T Get<T>(Field field)
        {
            object v;
            CheckField(field, typeof(T));
            return values.TryGetValue(field.FieldName, out v) ? (T)v : (T)field.DefaultValue;
        }

        public T Get<T>(string fieldName, DisplayUnitType unit)
        {
            return Get<T>(FieldOf(fieldName), unit);
        }

        /// <summary>A floating-point value converted from internal units to the display unit.</summary>
        public T Get<T>(Field field, DisplayUnitType unit)
        {
            return (T)Convert(Get<T>(field), unit, false);
        }

        public void Set<T>(string fieldName, T value)
        {
            Set<T>(FieldOf(fieldName), value);
        }

        public void Set<T>(Field field, T value)
        {
            CheckField(field, typeof(T));
            if (value == null) throw new ArgumentException("The value is null.");
            values[field.FieldName] = value;
        }

        public void Set<T>(string fieldName, T value, DisplayUnitType unit)
        {
            Set<T>(FieldOf(fieldName), value, unit);
        }

        /// <summary>Stores a floating-point value given in the display unit, in internal units.</summary>
        public void Set<T>(Field field, T value, DisplayUnitType unit)
        {
            CheckField(field, typeof(T));
            Set<T>(field, (T)Convert(value, unit, true));
        }

        private Field FieldOf(string fieldName)
        {
            if (Schema == null) throw new InvalidOperationException("The entity is not valid.");
            Field f = Schema.GetField(fieldName);
            if (f == null) throw new ArgumentException("The schema has no field named " + fieldName);
            return f;
        }

        private void CheckField(Field field, Type type)
        {
            if (Schema == null) throw new InvalidOperationException("The entity is not valid.");
            if (field == null || field.Schema != Schema) throw new ArgumentException("The field does not belong to the entity's schema.");
            if (field.ValueType != type) throw new ArgumentException("The field " + field.FieldName + " holds " + field.ValueType.Name + ", not " + type.Name);
        }

        private static object Convert(object v, DisplayUnitType unit, bool toInternal)
        {
            Func<double, double> c = d => toInternal ? UnitUtils.ConvertToInternalUnits(d, unit) : UnitUtils.ConvertFromInternalUnits(d, unit);
            if (v is double) return c((double)v);
            if (v is float) return (float)c((float)v);
            XYZ p = v as XYZ;
            if (p != null) return new XYZ(c(p.X), c(p.Y), c(p.Z));
            UV uv = v as UV;
            if (uv != null) return new UV(c(uv.U), c(uv.V));
            throw new ArgumentException("Only floating-point fields take a display unit.");
        }

        internal XElement WriteXml()
        {
            XElement x = new XElement("Entity",
                new XAttribute("schema", Schema.GUID),
                new XAttribute("name", Schema.SchemaName ?? ""),
                new XAttribute("vendor", Schema.VendorId ?? ""),
                new XAttribute("read", Schema.ReadAccessLevel),
                new XAttribute("write", Schema.WriteAccessLevel));
            if (!string.IsNullOrEmpty(Schema.Documentation)) x.Add(new XAttribute("documentation", Schema.Documentation));
            foreach (Field f in Schema.fields)
            {
                XElement fx = new XElement("Field", new XAttribute("name", f.FieldName), new XAttribute("type", f.ValueType.FullName));
                if (f.UnitType != UnitType.UT_Undefined) fx.Add(new XAttribute("unit", f.UnitType));
                if (!string.IsNullOrEmpty(f.Documentation)) fx.Add(new XAttribute("documentation", f.Documentation));
                object v;
                if (values.TryGetValue(f.FieldName, out v)) fx.Add(new XAttribute("value", f.Format(v)));
                x.Add(fx);
            }
            return x;
        }

        internal static Entity ReadXml(XElement x)
        {
            Entity e = new Entity(Schema.FromXml(x));
            foreach (XElement fx in x.Elements("Field"))
            {
                Field f = e.Schema.GetField((string)fx.Attribute("name"));
                string v = (string)fx.Attribute("value");
                if (f != null && v != null && f.ValueType.FullName == (string)fx.Attribute("type")) e.values[f.FieldName] = f.Parse(v);
            }
            return e;
        }
    }
}

namespace Autodesk.Revit.DB
{
    using Autodesk.Revit.DB.ExtensibleStorage;

    public partial class Element
    {
        /// <summary>The element's entities by schema GUID.</summary>
        internal Dictionary<Guid, Entity> entities = new Dictionary<Guid, Entity>();

        /// <summary>A copy of the element's entity of the schema, or an invalid entity when it has none.</summary>
        public Entity GetEntity(Schema schema)
        {
            if (schema == null) throw new Autodesk.Revit.Exceptions.ArgumentException("The schema is null.");
            Entity e;
            return entities.TryGetValue(schema.GUID, out e) ? new Entity(e) : new Entity();
        }

        /// <summary>Stores a copy of the entity, replacing the element's entity of the same schema.</summary>
        public void SetEntity(Entity entity)
        {
            if (entity == null || !entity.IsValid()) throw new Autodesk.Revit.Exceptions.ArgumentException("The entity is not valid.");
            CheckModifiable();
            entities[entity.Schema.GUID] = new Entity(entity);
            NoteHoldsEntities();
        }

        public bool DeleteEntity(Schema schema)
        {
            if (schema == null) throw new Autodesk.Revit.Exceptions.ArgumentException("The schema is null.");
            CheckModifiable();
            return entities.Remove(schema.GUID);
        }

        internal void ReadEntities(XElement x)
        {
            entities = new Dictionary<Guid, Entity>();
            foreach (XElement ex in x.Elements("Entity"))
            {
                Entity e = Entity.ReadXml(ex);
                entities[e.Schema.GUID] = e;
            }
            if (entities.Count > 0) NoteHoldsEntities();
        }

        internal void WriteEntities(XElement x)
        {
            foreach (Entity e in entities.Values) x.Add(e.WriteXml());
        }

        /// <summary>The documents that have held entities, so that erasing a schema reaches every open one.</summary>
        private static readonly List<WeakReference<Document>> entityDocuments = new List<WeakReference<Document>>();

        private void NoteHoldsEntities()
        {
            Document d;
            if (Document == null || entityDocuments.Any(w => w.TryGetTarget(out d) && d == Document)) return;
            entityDocuments.RemoveAll(w => !w.TryGetTarget(out d));
            entityDocuments.Add(new WeakReference<Document>(Document));
        }

        internal static IEnumerable<Document> OpenDocuments()
        {
            Document d;
            return entityDocuments.Select(w => w.TryGetTarget(out d) ? d : null).Where(x => x != null && x.Application.documents.Contains(x)).ToList();
        }
    }
}
