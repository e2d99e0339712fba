/*
 * Shifts a beam sideways through the thickness of the wall that hosts a given family instance, so
 * that it lines up with the middle of the wall's first Structure layer, plus an extra offset.
 * Nothing moves unless the host is a wall whose type has a compound structure with at least one
 * Structure layer.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertBeam
{
    internal class MoveBeam
    {
        public static void _MoveBeam(ExternalCommandData commandData, FamilyInstance element, FamilyInstance beam, double offdist)
        {
            Wall wall = element.Host as Autodesk.Revit.DB.Wall;

            bool isCoreExisted = false;

            if (wall != null)
            {
                CompoundStructure compoundStructure = wall.WallType.GetCompoundStructure();

                if (compoundStructure != null)
                {
                    IList<CompoundStructureLayer> compoundStructureLayers = compoundStructure.GetLayers();

                    if (compoundStructureLayers != null)
                    {
                        foreach (CompoundStructureLayer compoundStructureLayer in compoundStructureLayers)
                        {
                            if (compoundStructureLayer.Function == MaterialFunctionAssignment.Structure)
                            {
                                isCoreExisted = true;
                            }
                        }

                        if (isCoreExisted)
                        {
                            // initialWidth sums every layer, and initialDistance runs from the
                            // start of the layer list to the middle of the first Structure layer.
                            // Example: layers 0.1, 0.6 (Structure) and 0.05 give a width of 0.75
                            // and a distance of 0.1 + 0.3 = 0.4. So finalDist is 0.375 - 0.4 =
                            // -0.025.
                            double initialWidth = 0;
                            double initialDistance = 0;

                            bool reachStructure = false;
                            //Calculate initial values
                            foreach (CompoundStructureLayer compoundStructureLayer in compoundStructureLayers)
                            {
                                initialWidth += compoundStructureLayer.Width;
                                if (!reachStructure)
                                {
                                    if (compoundStructureLayer.Function == MaterialFunctionAssignment.Structure)
                                    {
                                        initialDistance += compoundStructureLayer.Width / 2;
                                        reachStructure = true;
                                    }
                                    else
                                    {
                                        initialDistance += compoundStructureLayer.Width;
                                    }
                                }
                            }
                            var finalDist = initialWidth / 2 - initialDistance;
                            // Moves the beam along the unit wall orientation by finalDist plus
                            // offdist, in the active document of commandData. Like any model
                            // change, this needs an open transaction.
                            commandData.Application.ActiveUIDocument.Document.Move(beam, wall.Orientation.Normalize() * (finalDist + offdist));
                        }
                    }
                }
            }
        }
    }
}
