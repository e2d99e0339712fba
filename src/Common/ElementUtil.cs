/*
 * Static Revit element helpers: one resolves an element's type through its type id, the other
 * returns a volume, preferring the computed host volume parameter and otherwise summing solids
 * from fine-detail geometry.
 */
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    public class ElementUtil
    {
        /// <summary>
        /// The as cast gives null when the element found isn't an ElementType.
        /// </summary>
        public static ElementType GetObjectType(Element element)
        {
            ElementId CatId = element.GetTypeId();

            return element.Document.GetElement(CatId) as ElementType;
        }

        public static double GetVolume(Element e)
        {
            double vol = 0;

            Parameter p = e.get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED);
            // When the element has HOST_VOLUME_COMPUTED its value is used as is, even 0, and
            // geometry is not examined.
            if (p != null)
            {
                vol = p.AsDouble();
            }
            else
            {
                Options g = e.Document.Application.Create.NewGeometryOptions();
                g.ComputeReferences = true;
                g.DetailLevel = DetailLevels.Fine;
                GeometryElement geomElement = e.get_Geometry(g);

                // Solids at the top level are summed first, then solids in each instance's symbol
                // geometry; e.g. 2.0 at the top and 1.5 inside an instance give 3.5, while
                // non-solid objects add nothing and an element without geometry gives 0.
                if (geomElement != null && geomElement.Objects != null)
                {
                    foreach (GeometryObject i in geomElement.Objects)
                    {
                        Solid solid = i as Solid;
                        if (solid != null)
                        {
                            vol += solid.Volume;
                        }
                    }

                    foreach (GeometryObject i in geomElement.Objects)
                    {
                        GeometryInstance inst = i as GeometryInstance;
                        if (inst != null && inst.SymbolGeometry != null && inst.SymbolGeometry.Objects != null)
                        {
                            foreach (GeometryObject si in inst.SymbolGeometry.Objects)
                            {
                                Solid solid = si as Solid;
                                if (solid != null)
                                {
                                    vol += solid.Volume;
                                }
                            }
                        }
                    }
                }

            }

            return vol;
        }
    }
}
