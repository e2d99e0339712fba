/*
 * Computes per-element quantities from the layers of a host object's compound structure and writes
 * each result into a named parameter on that element. GetMass walks the layers once and sums
 * material volume times unit weight twice: once for all materials and once for structural ones
 * only. It then converts both sums to mass. GetTotalMass and GetStructureMass each call it and
 * keep one of the two results. GetStructureVolume repeats the layer walk for structural layers
 * only and converts the sum to cubic meters. A parameter is written only when it exists, stores a
 * double and is writable, and Parameter.Set needs an open Revit transaction.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Calculate
{
    public class Calculate
    {
        /// <summary>
        /// GetMass computes both sums on every call, and only the total is stored here. An element
        /// whose type is not HostObjAttributes, or has no compound structure, still gets 0 written
        /// when its parameter is writable.
        /// </summary>
        public void GetTotalMass(List<Element> elements, String parameterName)
        {
            foreach (var e in elements)
            {
                // Both accumulators must start at zero, because GetMass adds onto them and then
                // converts the whole value.
                double totalMass = 0;
                double structureMass = 0;
                GetMass(e, ref totalMass, ref structureMass);
                Parameter p = e.get_Parameter(parameterName);
                if (p != null && p.StorageType == StorageType.Double && !p.IsReadOnly)
                {
                    p.Set(totalMass);
                }

            }
        }

        /// <summary>
        /// Works like GetTotalMass but stores the structural sum. A material used by several
        /// structural layers counts only once.
        /// </summary>
        public void GetStructureMass(List<Element> elements, String parameterName)
        {
            foreach (var e in elements)
            {
                double totalMass = 0;
                double structureMass = 0;
                GetMass(e, ref totalMass, ref structureMass);
                Parameter p = e.get_Parameter(parameterName);
                if (p != null && p.StorageType == StorageType.Double && !p.IsReadOnly)
                {
                    p.Set(structureMass);
                }

            }

        }

        public void GetStructureVolume(List<Element> elements, String parameterName)
        {

            foreach (var e in elements)
            {
                double volume = 0;
                HostObjAttributes hot = ElementUtil.GetObjectType(e) as HostObjAttributes;
                if (hot != null)
                {
                    CompoundStructure cs = hot.GetCompoundStructure();
                    if (cs != null)
                    {
                        IList<CompoundStructureLayer> layers = cs.GetLayers();
                        if (layers != null)
                        {
                            // GetMaterialVolume is the whole volume of a material in the element,
                            // so each material is counted once.
                            HashSet<ElementId> counted = new HashSet<ElementId>();
                            foreach (var layer in layers)
                            {
                                MaterialGeneric mat = e.Document.get_Element(layer.MaterialId) as MaterialGeneric;
                                if (mat != null)
                                {
                                    if (layer.Function == MaterialFunctionAssignment.Structure && counted.Add(mat.Id))
                                    {
                                        volume = volume + e.GetMaterialVolume(mat);

                                    }

                                }
                            }
                        }
                    }
                }
                // The sum comes back from the API in internal volume units and is converted before
                // storing. An element with no structural layers gets 0.
                volume = MyUnit.CovertFromAPI(DisplayUnitType.DUT_CUBIC_METERS, volume);
                Parameter p = e.get_Parameter(parameterName);
                if (p != null && p.StorageType == StorageType.Double && !p.IsReadOnly)
                {
                    p.Set(volume);
                }

            }

        }

        /// <summary>
        /// Adds to both ref values rather than resetting them, so callers must pass zeros. Example:
        /// layers Concrete (Structure), Insulation, Concrete (Structure) give a structural sum of
        /// Concrete once and a total of Concrete plus Insulation. This is because each HashSet
        /// admits a material id only once per sum.
        /// </summary>
        public void GetMass(Element e, ref double totalMass, ref double structureMass)
        {
            
                HostObjAttributes hot = ElementUtil.GetObjectType(e) as HostObjAttributes;
                if (hot != null)
                {
                    CompoundStructure cs = hot.GetCompoundStructure();
                    if (cs != null)
                    {
                        IList<CompoundStructureLayer> layers = cs.GetLayers();
                        if (layers != null)
                        {
                            // GetMaterialVolume is the whole volume of a material in the element,
                            // so each material is counted once in each sum.
                            HashSet<ElementId> counted = new HashSet<ElementId>();
                            HashSet<ElementId> countedStructure = new HashSet<ElementId>();
                            foreach (var layer in layers)
                            {
                                MaterialGeneric mat = e.Document.get_Element(layer.MaterialId) as MaterialGeneric;
                                if (mat != null)
                                {
                                    double MatCreationMass = e.GetMaterialVolume(mat) * mat.UnitWeight;

                                    if (layer.Function == MaterialFunctionAssignment.Structure && countedStructure.Add(mat.Id))
                                    {
                                        structureMass = structureMass + MatCreationMass;
                                       

                                    }

                                    // Every resolved material counts toward the total, including
                                    // structural ones.
                                    if (counted.Add(mat.Id))
                                        totalMass = totalMass + MatCreationMass;

                                }
                            }
                        }
                    }
                }

                // Volume times unit weight is a weight. After conversion to newtons, dividing by
                // standard gravity (9.80665) turns it into mass in kilograms.
                totalMass = MyUnit.CovertFromAPI(DisplayUnitType.DUT_NEWTONS, totalMass) / 9.80665;
                structureMass = MyUnit.CovertFromAPI(DisplayUnitType.DUT_NEWTONS, structureMass) / 9.80665;
            
        }
    }
}
