/*
 * Copies Revit extensible-storage entities between elements. GetAllEntities reads, from one
 * element, every valid entity of every schema currently loaded. The SetEntities overloads write
 * such a list onto one element or onto each element of a list, skipping two schemas identified by
 * fixed GUIDs. Writing changes the document, so SetEntities needs an open transaction.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements
{
    public static class EntityUtilities
    {
        /// <summary>
        /// Returns an empty list for a null element. A schema with no entity on the element yields
        /// an invalid entity, which is skipped.
        /// </summary>
        public static List<Autodesk.Revit.DB.ExtensibleStorage.Entity> GetAllEntities(Element element)
        {
            List<Autodesk.Revit.DB.ExtensibleStorage.Entity> entityList = new List<Entity>();
            if (element != null)
            {
                IList<Schema> schemaList = Schema.ListSchemas();

                if (schemaList != null)
                {
                    foreach (Schema schema in schemaList)
                    {
                        if (schema != null)
                        {
                            Entity entity = element.GetEntity(schema);
                            if ((entity != null) && (entity.IsValid()))
                            {
                                entityList.Add(entity);
                            }
                        }
                    }
                }
            }

            return entityList;
        }
        /// <summary>
        /// Separate list overloads exist because List&lt;FamilyInstance&gt; does not convert to
        /// List&lt;Element&gt;. Null items are ignored by the single-element overload.
        /// </summary>
        public static void SetEntities(List<Element> elements, List<Autodesk.Revit.DB.ExtensibleStorage.Entity> entities)
        {
            if ((elements != null) && (entities != null))
            {
                foreach (var el in elements)
                {
                    SetEntities(el, entities);
                }
            }
        }
        public static void SetEntities(List<FamilyInstance> elements, List<Autodesk.Revit.DB.ExtensibleStorage.Entity> entities)
        {
            if ((elements != null) && (entities != null))
            {
                foreach (var el in elements)
                {
                    SetEntities(el, entities);
                }
            }
        }
        public static void SetEntities(Element element, List<Autodesk.Revit.DB.ExtensibleStorage.Entity> entities)
        {
            if ((element != null) && (entities != null))
            {
                foreach (var entity in entities)
                {
                    if ((entity != null) && (entity.IsValid()))
                    {
                        try
                        {
                            // GUID.ToString() yields lower-case hex, so it is upper-cased to match
                            // these literals. Entities of either schema are not copied.
                            if (entity.Schema.GUID.ToString().ToUpper() != "580F22B8-8B8D-4C39-B7D4-88547D14CA57")
                            {
                                if (entity.Schema.GUID.ToString().ToUpper() != "AC2D1A6E-012E-487D-A751-B81D63F92ADC")
                                    element.SetEntity(entity);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Each failure is logged for its own entity, so the remaining entities
                            // are still written.
                            DebugUtilities.WriteLine(ex);
                        }
                    }
                }
            }
        }
    }
}
