/*
 * Resolves a dotted path such as "Location.Point.X" against an element by reflection, one segment
 * at a time. Each segment is tried first as a public property and then as a public field, and a
 * null value along the way ends the walk with null. A segment matching neither is looked up as a
 * parameter by name, but only if the current object is an Element with a Parameters property. The
 * walk stops after that lookup even if more segments follow.
 */
using System;
using Autodesk.Revit.DB;
using System.Reflection;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.KeyNotes
{
    public class Analizer
    {
        public static object GetPropertyValue(Element e, string property)
        {
            object p = null;

            object o = e;
            String[] properties = property.Split('.');
            foreach (String prop in properties)
            {
                System.Type type = o.GetType();
                p = null;
                PropertyInfo pi = type.GetProperty(prop);
                if (pi != null)
                {
                    p = pi.GetValue(o, null);
                    if (p != null)
                    { o = p; continue; }
                    else { o = null; break; }
                }
                FieldInfo fi = type.GetField(prop);
                if (fi != null)
                {
                    p = fi.GetValue(o);
                    if (p != null)
                    { o = p; continue; }
                    else { o = null; break; }
                }
                else
                {
                    pi = type.GetProperty("Parameters");
                    if (pi != null)
                    {
                        if (o is Element)
                        {
                            Parameter par = ((Element)o).get_Parameter(prop);
                            if (par != null)
                            {
                                // Integer and double parameters come back as int and double, and
                                // every other storage type, ElementId included, goes through
                                // AsString.
                                if (par.StorageType == StorageType.Integer)
                                    p = par.AsInteger();
                                else if (par.StorageType == StorageType.Double)
                                    p = par.AsDouble();
                                else
                                    p = par.AsString();
                            }
                        }
                    }
                    break;
                }
            }
            return p;
        }
    }

}
