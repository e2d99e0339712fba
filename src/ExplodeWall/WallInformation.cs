/*
 * Gathers the data describing one wall: a copy of its location curve, its level, height and unit
 * normal, the doors, windows and curtain wall mullions it hosts, and one wall type per
 * non-membrane layer of its compound structure. All the work happens in the constructor. It stores
 * the command runner and wall first because CollectFamilyInstances reads both. Wall types come
 * from CommandRunner.GetNewWallType under a name built from each layer's material and width. When
 * a layer's material or wall type cannot be found, the user sees a message, NewWallTypeFound
 * becomes false and layer processing stops.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Ac.Mui;
using System.Collections.Generic;
using Ac.Gui;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.ExplodeWall
{
    public class WallInformation
    {
        /// <summary>
        /// Integer form of the wall's ElementId, compared against each candidate's HOST_ID_PARAM to
        /// pick out hosted elements.
        /// </summary>
        int                                                 wallId;
        Autodesk.Revit.DB.Wall                              wall;

        Autodesk.Revit.DB.Curve                             curve;
        Autodesk.Revit.DB.Level                             level;
        double                                              height;
        XYZ                                                 orientation;
        double                                              totalThickness;

        List<Autodesk.Revit.DB.WallType>                    newWallTypeList;
        bool                                                isArc;
        bool                                                isLine;
        bool                                                newWallTypeFound;
        CommandRunner                                       commandRunner;
        /// <summary>
        /// Filled by CollectFamilyInstances with one FamilyInstanceInformation per door, window or
        /// mullion whose host is this wall.
        /// </summary>
        List<FamilyInstanceInformation>                     familyInstances;

        public int                                          WallId                  { get { return this.wallId; } }
        public Autodesk.Revit.DB.Wall                       Wall                    { get { return this.wall; } }

        public Autodesk.Revit.DB.Curve                      Curve                   { get { return this.curve; } }
        public Autodesk.Revit.DB.Level                      Level                   { get { return this.level; } }
        public double                                       Height                  { get { return this.height; } }
        public XYZ                                          Orientation             { get { return this.orientation; } }
        public double                                       TotalThickness          { get { return this.totalThickness; } }

        public List<Autodesk.Revit.DB.WallType>             NewWallTypeList         { get { return this.newWallTypeList; } }
        public bool                                         IsArc                   { get { return this.isArc; } }
        public bool                                         IsLine                  { get { return this.isLine; } }
        public bool                                         NewWallTypeFound        { get { return this.newWallTypeFound; } }
        public List<FamilyInstanceInformation>              FamilyInstances         { get { return this.familyInstances; } }

        public WallInformation(CommandRunner commandRunner, Autodesk.Revit.DB.Wall wall)
        {
            this.commandRunner = commandRunner;
            this.wall = wall;
            this.wallId = wall.Id.IntegerValue;
                  
            // Needs commandRunner, wall and wallId already set, so those three assignments must
            // stay above this call.
            CollectFamilyInstances();
                      
            // The cast requires the wall to be located by a curve; any other Location type throws
            // InvalidCastException here.
            Autodesk.Revit.DB.LocationCurve locationCurve = (LocationCurve)(wall.Location);
           
            Autodesk.Revit.DB.Curve curve = locationCurve.Curve;

            // An arc is rebuilt as a new arc through its two end points and the point at
            // normalized parameter 0.5, halfway along the curve. This gives a separate curve
            // object rather than the wall's own.
            if (curve is Arc)
            {
                this.isArc = true;
                XYZ middlePoint = curve.Evaluate(0.5, true); 
                this.curve = this.commandRunner.CommandData.Application.Application.Create.NewArc(curve.get_EndPoint(0), curve.get_EndPoint(1), middlePoint);
            }
            
            // A line becomes a new bound line between the same end points. Any other curve type
            // leaves Curve null, with IsArc and IsLine both false.
            if (curve is Line)
            {
                this.isLine = true;
                this.curve = this.commandRunner.CommandData.Application.Application.Create.NewLineBound(curve.get_EndPoint(0), curve.get_EndPoint(1));
            }                               

            this.level = wall.Level;

            // Read as a raw double from the user height parameter, so the value is in the API's
            // internal units.
            this.height = wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble();

            // Normalized to unit length, so multiplying it by a distance gives an offset of
            // exactly that distance.
            this.orientation = wall.Orientation.Normalize();

            this.newWallTypeList = new List<WallType>();
            // Starts true and is cleared by the first layer whose material or matching wall type
            // is missing.
            this.newWallTypeFound = true;

            Autodesk.Revit.DB.Parameter parameter = wall.WallType.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM);
            string val = parameter.AsValueString();               
            
            Autodesk.Revit.DB.CompoundStructure compoundStructure = wall.WallType.GetCompoundStructure();

            if (compoundStructure != null)
            {
                IList<CompoundStructureLayer> LayersList = compoundStructure.GetLayers();

                if (LayersList != null)
                {
                    foreach (CompoundStructureLayer layer in LayersList)
                    {
                        // Membrane layers are skipped entirely: they add nothing to TotalThickness
                        // and get no wall type. NewWallTypeList therefore holds one type per
                        // non-membrane layer in layer order, unless processing stopped early.
                        if (layer.Function != MaterialFunctionAssignment.Membrane)
                        {
                            // Thickness is added before the material check. If processing stops at
                            // a failing layer, TotalThickness already includes that layer but none
                            // of the layers after it.
                            this.totalThickness += layer.Width;

                            // A MaterialId that resolves to no element, or to something other than
                            // a Material, gives null and takes the else branch below.
                            Material material = (wall.Document).get_Element(layer.MaterialId) as Material;
                            
                            if (material != null)
                            {                               
                                FormatOptions fo = commandRunner.Document.ProjectUnit.get_FormatOptions(UnitType.UT_Length);

                                // The type name is the material name, a space, the layer width as
                                // returned by MyUnit.CovertFromAPI for length units, and the
                                // suffix mm. GetNewWallType receives this name together with the
                                // layer itself.
                                string newWallTypeName = material.Name + " " + MyUnit.CovertFromAPI(commandRunner.Document, UnitType.UT_Length, layer.Width) + " mm" ;

                                WallType newWallType = commandRunner.GetNewWallType(layer,newWallTypeName);

                                // Both outcomes of the OK-only dialog break out of the layer loop,
                                // so a null type is never added to the list.
                                if (newWallType == null)
                                {
                                    newWallTypeFound = false;
                                    
                                    string message = Localization.GetString("messageExplodeWallMaterialNotFound");

                                    string caption = Localization.GetString("messageBoxCaptionExplodeWallMaterialNotFound");
                                    caption = String.Format(caption, wall.WallType.Name);
                                    DialogResult dialogResult = MessageBox.Show
                                        (
                                        message,
                                        caption,
                                        MessageBoxButtons.OK
                                        );
                                    if (dialogResult == DialogResult.OK)
                                    {
                                        break;
                                    }
                                    else
                                        break;   
                                }
                                
                                newWallTypeList.Add(newWallType);
                            }

                            else
                            {                               
                                // Handled the same way as a missing wall type: the flag is
                                // cleared, the caption is filled with the wall type name, and the
                                // loop ends after the message.
                                newWallTypeFound = false;

                                string message = Localization.GetString("messageExplodeWallMaterialNotFound");

                                string caption = Localization.GetString("messageBoxCaptionExplodeWallMaterialNotFound");
                                caption = String.Format(caption, wall.WallType.Name);
                                DialogResult dialogResult = MessageBox.Show
                                    (
                                    message,
                                    caption,
                                    MessageBoxButtons.OK
                                    );
                                if (dialogResult == DialogResult.OK)
                                {
                                    break;
                                }
                                else
                                    break; 
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the doors, windows and curtain wall mullions hosted by this wall. A coarse pass
        /// keeps elements whose bounding boxes meet the wall's bounding box, and the HOST_ID_PARAM
        /// comparison then keeps only those hosted by this wall.
        /// </summary>
        void CollectFamilyInstances()
        {
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(commandRunner.Document);
            
            // The wall's bounding box as seen in the active view sets the spatial limit of the
            // search.
            BoundingBoxXYZ box = wall.get_BoundingBox(commandRunner.Document.ActiveView);
                       
            Outline outline = new Outline(box.Min, box.Max);
           
            BoundingBoxIntersectsFilter boundingBoxIntersectsFilter = new BoundingBoxIntersectsFilter(outline);
 
            ElementCategoryFilter elementDoorCategoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_Doors);

            ElementCategoryFilter elementWindowCategoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_Windows);

            ElementCategoryFilter elementCurtaWallMullionCategoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_CurtainWallMullions);

            // OR-combined, so an element passes if it belongs to any one of the three categories.
            // The two WherePasses calls below narrow the same collector, which yields the
            // intersection of the spatial and category filters.
            LogicalOrFilter combinationLogicalFilter = new LogicalOrFilter(new ElementFilter[] { elementDoorCategoryFilter, elementWindowCategoryFilter, elementCurtaWallMullionCategoryFilter });

            filteredElementCollector.WherePasses(boundingBoxIntersectsFilter);

            filteredElementCollector.WherePasses(combinationLogicalFilter);

            familyInstances = new List<FamilyInstanceInformation>();

            // The foreach casts each collected element to FamilyInstance. Elements that lack the
            // host id parameter are skipped.
            foreach (FamilyInstance familyInstance in filteredElementCollector)
            {
                Autodesk.Revit.DB.Parameter parameter = familyInstance.get_Parameter(BuiltInParameter.HOST_ID_PARAM);

                if (parameter != null && parameter.AsElementId().IntegerValue == this.wallId)
                {
                    FamilyInstanceInformation fi = new FamilyInstanceInformation(familyInstance);
                    this.familyInstances.Add(fi);
                }
            }
        }
    }
}
