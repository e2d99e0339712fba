/*
 * Computes two sums of Csph × density × thickness for a host type with a compound structure, each
 * over a limited depth from one end of the layer list. It appends the arithmetic as text to the
 * type's Type Comments parameter. CalculateType picks the depth from the total width, then calls
 * GetInternalKValue and GetExternalKValue. These walk the layers from opposite ends under the same
 * rules: stop at an insulation layer, cut the last counted layer at the depth, and return false
 * when a material or parameter is missing. Writing the parameter changes the document, so an open
 * transaction is needed.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using System.Windows.Forms;
using Autodesk.Revit.DB.Architecture;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Calculate.KValue
{
    public class Calculator
    {
        /// <summary>
        /// Returns false only when the type is not a HostObjAttributes or has no compound
        /// structure; otherwise it returns true, even if a layer walk exits early. Both out values
        /// start at 0.
        /// </summary>
        public static bool CalculateType(ElementType elementType, out double Cexternal, out double Cinternal, Document document)
        {
            Cinternal = 0.0;
            Cexternal = 0.0;

            String debugText = "";
            if ((elementType is HostObjAttributes))
            {
                HostObjAttributes hostObjAttributes = elementType as HostObjAttributes;
                if (hostObjAttributes == null)
                {
                    return false;
                }
                CompoundStructure structure = hostObjAttributes.GetCompoundStructure();
                if (structure == null)
                {
                    return false;
                }
                double width = structure.GetWidth();
                // Width comes back in internal units and is converted to meters, the unit the
                // depth thresholds below use.
                width = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, width);
                double searchDepth = 0.1;
                // Walls thicker than 0.2 m are summed to 0.1 m from each side, thinner walls to
                // half their width, so the two depths never overlap. Example: a width of 0.15 m
                // gives a depth of 0.075 m per side.
                if (width > 0.2)
                {
                    // The bool result is not checked; after an early exit Cinternal holds the sum
                    // of the layers counted so far, and the trace shows the reason.
                    GetInternalKValue(structure, searchDepth, document, ref debugText, out Cinternal);

                    debugText += " = " + Cinternal.ToString();

                    GetExternalKValue(structure, searchDepth, document, ref debugText, out Cexternal);

                    debugText += " = " + Cexternal.ToString();
                }
                else
                {
                    double searchDepth1 = (width / 2);
                    GetInternalKValue(structure, searchDepth1, document, ref debugText, out Cinternal);

                    debugText += " = " + Cinternal.ToString();

                    GetExternalKValue(structure, searchDepth1, document, ref debugText, out Cexternal);

                    debugText += " = " + Cexternal.ToString();
                }

                // Looks the parameter up by its display name; if it is absent the trace is simply
                // not stored.
                Parameter cParameter = elementType.get_Parameter("Type Comments");
                if (cParameter != null)
                {
                    try
                    {
                        string valStrOld = cParameter.AsString();
                        // The trace is appended to the existing text, so each run adds more; a
                        // failing Set is swallowed and the method still returns true.
                        cParameter.Set(valStrOld + debugText);
                    }
                    catch (Exception exx)
                    {

                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Calculate the Internal K Value
        /// </summary>
        /// <param name="oStructure">Compound Structure of the wall type</param>
        /// <param name="searchDepth">Calculate for this width of wall</param>
        /// <returns>False if required data is missing</returns>
        private static bool GetInternalKValue(CompoundStructure oStructure, double searchDepth, Document document, ref string debug, out double C)
        {
            // The trace opens with the depth and "ki = (", and each counted layer adds one "(csph
            // * density*width)" term.
            debug += "\n Search Depth = " + debugDouble(searchDepth) + " ki = ( ";

            double currentDepth = 0;
            C = 0.0;

            if (oStructure == null)
            {
                debug += " [no compound structure - exit]; ";
                return false;
            }

            IList<CompoundStructureLayer> Layers = oStructure.GetLayers();
            // Walks from the last layer backwards; GetExternalKValue walks the same list forwards,
            // so the two sums start from opposite faces.
            for (int i = Layers.Count - 1; i >= 0; i--)
            {
                CompoundStructureLayer layer = Layers[i];

                if (layer.MaterialId == null)
                {
                    debug += " [no material - exit]; ";
                    return false;
                }

                // if the material function is not insulation
                if (layer.Function != MaterialFunctionAssignment.Insulation)
                {
                   
                    // Layer width in meters, to match searchDepth.
                    double layerWidth = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, layer.Width);
                    double csph = 0.0;
                    double density = 0.0;
                    Autodesk.Revit.DB.Material currentMaterial = document.get_Element(layer.MaterialId) as Autodesk.Revit.DB.Material;

                    // Each missing piece (material element, Csph parameter, density parameter)
                    // ends the walk with false, leaving C at the partial sum.
                    if (currentMaterial == null){
                        debug += " [no such material - exit]; ";
                        return false;
                    }
                    Parameter materialCsphParam = currentMaterial.get_Parameter("Csph");
                    if (materialCsphParam == null)        
                    {
                        debug += " [no Csph - exit]; ";
                        return false;
                    }
                    Parameter materialDensityParam = currentMaterial.get_Parameter(BuiltInParameter.STRUCTURAL_MATERIAL_PARAM_TYPE_DENSITY);
                    if (materialDensityParam == null)
                    {
                        debug += " [no density - exit]; ";
                        return false;
                    }


                    // A parameter that exists but is not a double or has no value leaves its
                    // factor at 0, so the layer adds nothing to C yet still uses up depth.
                    if (materialDensityParam != null
                                && materialDensityParam.StorageType == StorageType.Double
                                            && materialDensityParam.HasValue)
                    {
                        // if has value
                        density = materialDensityParam.AsDouble();                       
                        // Density is converted out of internal units into kg / mˆ3.
                        density = MyUnit.CovertFromAPI(DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER, density);                                                                                                     
                    }
                    if (materialCsphParam != null
                                    && materialCsphParam.StorageType == StorageType.Double
                                    && materialCsphParam.HasValue)
                    {
                        // Csph is used as stored, with no unit conversion.
                        csph = materialCsphParam.AsDouble();
                    }                    

                    // A layer that ends exactly at the depth counts in full; the next layer then
                    // goes to the else branch with a used width of 0.
                    if (layerWidth + currentDepth <= searchDepth)
                    {
                        currentDepth = currentDepth + layerWidth;
                        C = C + ((csph * density) * layerWidth);
                        
                        debug += "(" + debugDouble(csph) + " * " + debugDouble(density) + "*" + debugDouble(layerWidth) + ") + ";
                    }
                    else
                    {
                        // Only the part of the layer up to the depth counts. Example: with a depth
                        // of 0.1 m, a 0.02 m layer counts in full, then a 0.2 m layer adds 0.08 m,
                        // giving C = csph1·ρ1·0.02 + csph2·ρ2·0.08.
                        double usedLayerWidth = searchDepth - currentDepth;
                        C = C + ((csph * density) * usedLayerWidth);
                       
                        debug += "(" + debugDouble(csph) + " * " + debugDouble(density) + "*" + debugDouble(usedLayerWidth) + ") )";

                        return true;
                    }
                    
                }
                else
                {   // this is an insulation layer
                    // An insulation layer ends the sum without adding anything, even if depth
                    // remains.
                    debug += " )";
                    return true;
                }
            }
            // Reached when all layers fit within the depth, so C covers the whole structure.
            return true;
        }

        /// <summary>
        /// Calculate the External K Value
        /// </summary>
        /// <param name="oStructure">Compound Structure of the wall type</param>
        /// <param name="searchDepth">Calculate for this width of wall</param>
        /// <returns>False if required data is missing</returns>
        private static bool GetExternalKValue(CompoundStructure oStructure, double searchDepth, Document document, ref string debug, out double C)
        {
            // Matches GetInternalKValue step for step, except for the "ke" label and the walk
            // direction.
            debug += "\n Search Depth = " + debugDouble(searchDepth) + " ke = ( ";

            double currentDepth = 0;
            C = 0.0;

            if (oStructure == null)
            {
                debug+= " [no compound structure - exit]; ";
                return false;
            }

            IList<CompoundStructureLayer> Layers = oStructure.GetLayers();
            // Walks from index 0 forwards, the opposite end of the list from GetInternalKValue.
            for (int i = 0; i < Layers.Count; i++)
            {
                CompoundStructureLayer layer = Layers[i];

                if (layer.MaterialId == null)
                {
                    debug += " [no material - exit]; ";
                    return false;
                }

                // if the material function is not insulation
                if (layer.Function != MaterialFunctionAssignment.Insulation)
                {

                    double layerWidth = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, layer.Width);
                    double csph = 0.0;
                    double density = 0.0;
                    Autodesk.Revit.DB.Material currentMaterial = document.get_Element(layer.MaterialId) as Autodesk.Revit.DB.Material;

                    if (currentMaterial == null)
                    {
                        debug+= " [no such material - exit]; ";
                        return false;
                    }
                    Parameter materialCsphParam = currentMaterial.get_Parameter("Csph");
                    if (materialCsphParam == null)
                    {
                        debug += " [no Csph - exit]; ";
                        return false;
                    }
                    Parameter materialDensityParam = currentMaterial.get_Parameter(BuiltInParameter.STRUCTURAL_MATERIAL_PARAM_TYPE_DENSITY);
                    if (materialDensityParam == null)
                    {
                        debug += " [no density - exit]; ";
                        return false;
                    }


                    if (materialDensityParam != null
                                && materialDensityParam.StorageType == StorageType.Double
                                            && materialDensityParam.HasValue)
                    {
                        // if has value
                        density = materialDensityParam.AsDouble();                       
                        density = MyUnit.CovertFromAPI(DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER, density); // kg / mˆ3
                    }
                    if (materialCsphParam != null
                                    && materialCsphParam.StorageType == StorageType.Double
                                    && materialCsphParam.HasValue)
                    {
                        csph = materialCsphParam.AsDouble();
                    }

                    if (layerWidth + currentDepth <= searchDepth)
                    {
                        currentDepth = currentDepth + layerWidth;
                        C = C + ((csph * density) * layerWidth);

                        debug += "(" + debugDouble(csph) + " * " + debugDouble(density) + "*" + debugDouble(layerWidth) + ") + ";
                    }
                    else
                    {
                        double usedLayerWidth = searchDepth - currentDepth;
                        C = C + ((csph * density) * usedLayerWidth);

                        debug += "(" + debugDouble(csph) + " * " + debugDouble(density) + "*" + debugDouble(usedLayerWidth) + ") )";

                        return true;
                    }

                }
                else
                {   // this is an insulation layer
                    debug += " )";
                    return true;
                }

            }
            return true;
        }

        public static string debugDouble(double dbl)
        {
            // Rounds to 10 decimal places and goes through decimal so ToString prints plain digits
            // rather than exponent notation; NaN, infinity or values outside decimal's range make
            // the cast throw OverflowException.
            decimal d = (decimal)System.Math.Round(dbl, 10);
            return d.ToString();
        }
    }
}
