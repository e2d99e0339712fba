/*
 * Helpers over Revit Extensible Storage that find or build schemas, write a value into an
 * element's entity, read string values back and erase schemas. A schema is found in one of two
 * ways: by GUID through Schema.Lookup, or by name. A name matches only when some element already
 * carries a valid entity of that schema; the elements come either from a list or from the
 * instances of given categories in a document. Every builder sets public read access, vendor write
 * access and the same vendor id, and a schema is created only when the lookup returns null. Most
 * methods log exceptions with DebugUtilities.WriteLine and return null. Writing entities to
 * elements changes the document, so Revit requires an open transaction for it.
 */
#region References

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Linq;
using RvtSA = Autodesk.Revit.DB.Structure;
using RvtE = Autodesk.Revit.DB.Electrical;
using RvtM = Autodesk.Revit.DB.Mechanical;
using RvtP = Autodesk.Revit.DB.Plumbing;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms;

#endregion

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
  public class MySchema
  {
    public class ParameterDataManagerSchemaData
    {
      public static string SchemaName = "ParameterDataManager";
    }

    public class RvtPersistenceSchemaData
    {
      public static string SchemaName = "RvtPersistence";
    }

    /// <summary>
    /// The GUID lookup comes first, so repeated calls with the same GUID return the already
    /// registered schema. On any exception the method logs and returns null.
    /// </summary>
    public static Schema GetOrCreateSchema(string schemaName, Guid guid, UnitType unitType, string fieldName, string documentation, Type type)
    {
      try
      {
        Schema _schema = Schema.Lookup(guid);
        if (_schema == null)
        {
          _schema = CreateSchema(schemaName, guid, unitType, fieldName, documentation, type);
        }
        return _schema;
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(
          " GetOrCreateSchema(string schemaName, Guid guid)  " ,
          ex);
      }
      return null;
    }

    /// <summary>
    /// Defaults to a string field. The UT_Length unit passed here has no effect, because
    /// CreateSchema applies units only to double, float, XYZ and UV fields.
    /// </summary>
    public static Schema GetOrCreateSchema(string schemaName, Guid guid, string fieldName, string documentation)
    {
      return GetOrCreateSchema(schemaName, guid, UnitType.UT_Length, fieldName, documentation, typeof(string));
    }

    /// <summary>
    /// The schema built here has no fields, because fieldName and type are both null.
    /// </summary>
    public static Schema _NotUsed_GetOrCreateSchema(string schemaName, Guid guid)
    {
      try
      {
        Schema _schema = Schema.Lookup(guid);
        if (_schema == null)
        {
          _schema = CreateSchema(schemaName, guid, UnitType.UT_Number, null, null, null);
        }
        return _schema;
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(
          " GetOrCreateSchema(string schemaName, Guid guid)  " ,
          ex);
      }
      return null;
    }

    /// <summary>
    /// Matches by name against every schema in memory and returns the first match. When none
    /// matches, a schema is created under a fresh GUID.
    /// </summary>
    public static Schema _NotUsed_GetOrCreateSchema(string schemaName)
    {
      try
      {
        IList<Schema> _schemas = Schema.ListSchemas();
        foreach (Schema item in _schemas)
        {
          if (item.SchemaName == schemaName)
          {
            return item;
          }
        }
        Schema _schema = CreateSchema(schemaName, Guid.NewGuid(), UnitType.UT_Number, null, null, null);
        return _schema;
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(
          " GetOrCreateSchema(string schemaName)  " ,
          ex);
      }
      return null;
    }

    /// <summary>
    /// Looks up by name within the given categories of the document. When none is found, it creates
    /// a schema with a fresh GUID.
    /// </summary>
    public static Schema _NotUsed_GetOrCreateSchema(string schemaName, Document document, BuiltInCategory[] builtInCategories, UnitType unitType = UnitType.UT_Number,
      string fieldName = null, string documentation = null, Type type = null)
    {
      try
      {
        Schema _schema = null;
        _schema = GetSchemaByNameAndValidEntityByElements(schemaName, document, builtInCategories);
        if (_schema == null)
        {
          _schema = CreateSchema(schemaName, Guid.NewGuid(), unitType, fieldName, documentation, type);
        }
        return _schema;
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(
          " GetOrCreateSchema(string schemaName, Element[] elements)  " ,
          ex);
      }
      return null;
    }

    /// <summary>
    /// Every field is a string. Each call takes a new GUID, so two calls with the same name
    /// register two distinct schemas.
    /// </summary>
    public static Schema CreateSchema(string schemaName, string[] fieldNames, string documentation)
    {
      Guid _guid = Guid.NewGuid();
      SchemaBuilder _shemaBuilder = new SchemaBuilder(_guid);
      _shemaBuilder.SetReadAccessLevel(AccessLevel.Public);
      _shemaBuilder.SetWriteAccessLevel(AccessLevel.Vendor);
      _shemaBuilder.SetVendorId("VNDR");
      _shemaBuilder.SetSchemaName(schemaName);
      if (documentation != null)
      {
        _shemaBuilder.SetDocumentation(documentation);
      }
      foreach (var v in fieldNames)
      {
        _shemaBuilder.AddSimpleField(v, typeof(string));
      }

      Schema _schema = _shemaBuilder.Finish();
      return _schema;
    }

    /// <summary>
    /// With createIfNotExist false this is a pure lookup that returns null when no element in the
    /// categories carries the schema.
    /// </summary>
    public static Schema GetOrCreateSchema(string schemaName, Document document, BuiltInCategory[] builtInCategories, string[] fieldNames,
      string documentation, bool createIfNotExist = true)
    {
      try
      {
        Schema _schema = null;
        _schema = GetSchemaByNameAndValidEntityByElements(schemaName, document, builtInCategories);
        if (_schema == null && createIfNotExist)
        {
          _schema = CreateSchema(schemaName, fieldNames, documentation);
        }
        return _schema;
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" GetOrCreateSchema(string schemaName, Element[] elements)  ", ex);
      }
      return null;
    }

    /// <summary>
    /// For each schema in memory and each category, this collects the category's instances, not
    /// types. It returns the schema as soon as one element has a valid entity for it and the
    /// schema's name equals schemaName, compared case-sensitively. An empty category array
    /// therefore yields null. The loops run a collector for every schema and category pair, so the
    /// cost grows with both counts. Exceptions from GetEntity are swallowed for each element.
    /// </summary>
    public static Schema GetSchemaByNameAndValidEntityByElements(string schemaName, Document document ,
      BuiltInCategory[] builtInCategories)
    {
      try
      {
        List<Schema> schemaList = Schema.ListSchemas().ToList();
        if (schemaList != null && schemaList.Count > 0)
        {
            foreach (Schema schema in schemaList)
            {
                foreach (BuiltInCategory builtInCategory in builtInCategories)
                {
                    var filteredElementCollector = new FilteredElementCollector(document);
                    filteredElementCollector.OfCategory(builtInCategory).WhereElementIsNotElementType();
                    foreach (Element element in filteredElementCollector)
                    {
                        if (element != null)
                        {
                            try
                            {
                                Entity entity = element.GetEntity(schema);
                                if (entity.IsValid() && schemaName.Equals(schema.SchemaName))
                                {
                                    return schema;
                                }
                            }
                            catch
                            {
                                ;
                            }
                        }
                    }
                }
            }
        }
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" aaaa  ", ex);
      }
      return null;
    }

    /// <summary>
    /// A null array makes the foreach throw. The catch logs this and the method returns null.
    /// </summary>
    public static Schema GetOrCreateSchema(string schemaName, Element[] elements, UnitType unitType =
      UnitType.UT_Number, string fieldName = null, string documentation = null, Type type = null)
    {
      try
      {
        Schema _schema = null;
        List<Element> _elements = new List<Element>();
        foreach (Element element in elements)
        {
          _elements.Add(element);
        }
        _schema = GetSchemaByNameAndValidEntityByElements(schemaName, _elements);
        if (_schema == null)
        {
          _schema = CreateSchema(schemaName, Guid.NewGuid(), unitType, fieldName, documentation, type);
        }
        return _schema;
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" GetOrCreateSchema(string schemaName, Element[] elements)  ", ex);
      }
      return null;
    }

    /// <summary>
    /// A field is added only when both fieldName and type are given; otherwise the schema has no
    /// fields. The schema's documentation text is also set on the field.
    /// </summary>
    public static Schema CreateSchema(string schemaName, Guid schemaGuid, UnitType unitType = UnitType.UT_Number,
      string fieldName = null, string documentation = null, Type type = null)
    {
      SchemaBuilder schemaBuilder = new SchemaBuilder(schemaGuid);
      schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
      schemaBuilder.SetWriteAccessLevel(AccessLevel.Vendor);
      schemaBuilder.SetVendorId("VNDR");
      schemaBuilder.SetSchemaName(schemaName);
      if (documentation != null)
      {
        schemaBuilder.SetDocumentation(documentation);
      }
      if (fieldName != null && type != null)
      {
        FieldBuilder fieldBuilder = schemaBuilder.AddSimpleField(fieldName, type);
        if (documentation != null)
        {
          fieldBuilder.SetDocumentation(documentation);
        }
        // Units are set only for floating-point and vector fields, since other fields take no unit type.
        if (type == typeof(double) || type == typeof(float) || type == typeof(XYZ) || type == typeof(UV))
        {
          fieldBuilder.SetUnitType(unitType);
        }
      }
      Schema schema = schemaBuilder.Finish();
      return schema;
    }

    /// <summary>
    /// Returns null when no schema with this GUID is loaded.
    /// </summary>
    public static Schema GetSchema(Guid guid)
    {
      Schema schema = Schema.Lookup(guid);
      return schema;
    }

    /// <summary>
    /// Returns null for an empty name or an empty or null list. The match rule is the same as the
    /// category-based overload, but it scans the given elements in list order.
    /// </summary>
    public static Schema GetSchemaByNameAndValidEntityByElements(string schemaName, List<Element> elements)
    {
      if (!string.IsNullOrEmpty(schemaName) && elements!=null && elements.Count>0)
      {
        try
        {
          List<Schema> schemaList = Schema.ListSchemas().ToList();
          if (schemaList != null && schemaList.Count > 0)
          {
            foreach (Schema schema in schemaList)
            {
              for (int indexElement = 0; indexElement < elements.Count; indexElement++)
              {
                if (elements[indexElement] != null)
                {
                  try
                  {
                    Entity entity = elements[indexElement].GetEntity(schema);
                    if (entity.IsValid() && schemaName.Equals(schema.SchemaName))
                    {
                      return schema;
                    }
                  }
                  catch
                  {
                    ;
                  }
                }
              }
            }
          }
        }
        catch
        {
          return null;
        }
      }
      return null;
    }

    /// <summary>
    /// schemaField is used only when the schema is created. If a schema with this GUID already
    /// exists, it is returned as it is, even if it has no field of that name.
    /// </summary>
    public static Schema CreateAccesSchema(string schemaName, Guid guid, String schemaField)
    {
      Schema schema = Schema.Lookup(guid);
      if (schema == null)
      {
        schema = MySchema.CreateSchema(schemaName, guid, schemaField);
      }
      return schema;
    }

    public static Schema CreateSchema(string SchemaName, Guid guid, string schemaField)
    {
      SchemaBuilder schemaBuilder = new SchemaBuilder(guid);
      schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
      schemaBuilder.SetWriteAccessLevel(AccessLevel.Vendor);
      schemaBuilder.SetVendorId("VNDR");
      schemaBuilder.AddSimpleField(schemaField, typeof(string));
      schemaBuilder.SetSchemaName(SchemaName);
      Schema schema = schemaBuilder.Finish();
      return schema;
    }

    /// <summary>
    /// new Guid throws FormatException for malformed text, and nothing catches it here. The new
    /// entity replaces any entity of this schema already on the element, so only this field's new
    /// value remains.
    /// </summary>
    public static void SetStringSchemaEntity(Element element, String Data, string schemaName, string schemaGuid, string schemaField)
    {
      Schema schema = CreateAccesSchema(schemaName, new Guid(schemaGuid), schemaField);
      if (schema != null)
      {
        Entity entity = new Entity(schema);
        Field field = schema.GetField(schemaField);
        entity.Set<string>(schemaField, Data);
        element.SetEntity(entity);
      }
    }

    public static void SetSchemaEntity(Element element, string schemaField, object fieldData, string schemaName, string schemaGuid)
    {
      Schema schema = CreateAccesSchema(schemaName, new Guid(schemaGuid), schemaField);
      SetSchemaEntity(schema, element, schemaField, fieldData);
    }

    /// <summary>
    /// Chooses Set&lt;T&gt; by the runtime type of fieldData; T must match the field's declared
    /// type or Revit throws. Example: a boxed 5 is an int, so Set&lt;int&gt; is called. A value of
    /// any unlisted type, such as a long, sets nothing, but the entity is still written with
    /// default values.
    /// </summary>
    public static void SetSchemaEntity(Schema schema, Element element, string schemaField, object fieldData)
    {
      if (schema != null)
      {
        Entity entity = new Entity(schema);
        Field field = schema.GetField(schemaField);
        if (fieldData is int)
        {
          entity.Set<int>(schemaField, (int)fieldData);
        }
        else if (fieldData is short)
        {
          entity.Set<short>(schemaField, (short)fieldData);
        }
        else if (fieldData is byte)
        {
          entity.Set<byte>(schemaField, (byte)fieldData);
        }
        else if (fieldData is double)
        {
          entity.Set<double>(schemaField, (double)fieldData);
        }
        else if (fieldData is float)
        {
          entity.Set<float>(schemaField, (float)fieldData);
        }
        else if (fieldData is bool)
        {
          entity.Set<bool>(schemaField, (bool)fieldData);
        }
        else if (fieldData is string)
        {
          entity.Set<string>(schemaField, (string)fieldData);
        }
        else if (fieldData is Guid)
        {
          entity.Set<Guid>(schemaField, (Guid)fieldData);
        }
        else if (fieldData is ElementId)
        {
          entity.Set<ElementId>(schemaField, (ElementId)fieldData);
        }
        else if (fieldData is XYZ)
        {
          entity.Set<XYZ>(schemaField, (XYZ)fieldData);
        }
        else if (fieldData is UV)
        {
          entity.Set<UV>(schemaField, (UV)fieldData);
        }
        element.SetEntity(entity);
      }
    }

    /// <summary>
    /// If either of the two fixed GUIDs is registered, erasing is attempted for both. Each attempt
    /// has its own try, so a failure on one, such as a null schema, does not stop the other. The
    /// document is then regenerated.
    /// </summary>
    public static void ProceedOldSchemas(Document document)
    {
      Schema schema1 = GetSchema(new Guid("d8606e35-d975-41b4-b394-5f9717b4980d"));
      Schema schema2 = GetSchema(new Guid("97ec7e5e-dd9d-4a64-b0d0-dfedd85e4b63"));
      if (schema1 != null || schema2 != null)
      {
        try
        {
          Schema.EraseSchemaAndAllEntities(schema1, false);
        }
        catch
        {
          ;
        }
        try
        {
          Schema.EraseSchemaAndAllEntities(schema2, false);
        }
        catch
        {
          ;
        }
        Utilities.Utilities.RegenerateDocument(document);
      }
    }

    /// <summary>
    /// The true argument lets the erase override write access with user permission, unlike the
    /// false used above. A malformed GUID or a missing schema ends in the logged catch.
    /// </summary>
    public static void EraseSchemaAndAllEntities(string guidString)
    {
      try
      {
        Guid guid = new Guid(guidString);
        Schema schema = GetSchema(guid);
        Schema.EraseSchemaAndAllEntities(schema, true);
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" EraseSchemaAndAllEntities(string guidString)  ", ex);
      }
    }

    /// <summary>
    /// If the element holds no entity of this schema, the read fails inside the try, so null means
    /// either that no value is stored or that an error occurred.
    /// </summary>
    public static string GetEntityValueString(Schema schema, Element element, string fieldName)
    {
      try
      {
        Entity entity = element.GetEntity(schema);
        if (entity != null)
        {
          return entity.Get<string>(fieldName);
        }
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" aaaa  ", ex);
      }
      return null;
    }
  }
}
