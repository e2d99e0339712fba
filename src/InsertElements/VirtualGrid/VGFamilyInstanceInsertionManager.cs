/*
 * Commands that fill a placement grid with family instances and group the result. Each method gets
 * the grid instance from the selection or a prompt, finds the spatial element it sits in, and
 * builds a VirtualGridManager around it. It then asks the user for a family type and places
 * instances on the grid points through SpecialGrid.PlaceOnCoords. The new instances are grouped
 * under a fresh GUID name with a binding back to the grid's id, the ids of the grid's own elements
 * and of the new instances are saved in project info, and the grid is bound to the new group. The
 * three entry points differ in the selection filter, the family category offered and the placement
 * manager used.
 */
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.Grouping;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.Sprinklers;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Binding;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using System;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid
{
    public class VGFamilyInstanceInsertionManager
    {
        /// <summary>
        /// Kept from construction for the family-type prompts; InsertToVirtualGridANY takes its own
        /// command data instead.
        /// </summary>
        Autodesk.Revit.UI.ExternalCommandData _commandData;
        public VGFamilyInstanceInsertionManager(Autodesk.Revit.UI.ExternalCommandData commandData)
        {

            _commandData = commandData;
        }

        /// <summary>
        /// Places sprinklers: the grid must pass the sprinkler selection filter and only sprinkler
        /// family types are offered. Nothing happens when no grid is chosen, the grid has no
        /// spatial element, its grid info is missing or the prompt returns no type.
        /// </summary>
        public void InsertToVirtualGridSprinkler(Document doc, bool groupInsertedElements, string caption)
        {
            FamilyInstance virtualGrid = VirtualGridSubcomponent.GetVirtualGridFromSelectionOrPrompt(doc, new SprinklerVirtualGridElementSelectionFilter());
            if (virtualGrid == null)
                return;

            SpatialElement spatialElement = MyElement.GetSpatialElement(virtualGrid, false);

            if (spatialElement != null)
            {

                SprinklerInsertManager sprinkManager = new SprinklerInsertManager();
                VirtualGridManager grid = new VirtualGridManager(virtualGrid, sprinkManager, spatialElement, true);

                if (grid.GridInfo != null)
                {
                    FamilySymbol fs = SelectionUtils.PromptUserToSelectFamilySymbol(_commandData, BuiltInCategory.OST_Sprinklers, caption);

                    if (fs != null)
                    {
                        try
                        {
                            // Sets the grid origin's Z to the grid instance's elevation so the
                            // coordinates come out at that height; if this throws, the origin is
                            // left as it was and placement goes on.
                            grid.GridInfo.Origin = new XYZ(grid.GridInfo.Origin.X, grid.GridInfo.Origin.Y, MyGeometry.GetLocationPointPoint(virtualGrid).Z);
                        }
                        catch (Exception)
                        {

                        }


                        XYZ[,] coords = grid.GetCoords();

                        Level level = ElementInfoCS.GetLevel(virtualGrid);


                        var insertedElements = SpecialGrid.PlaceOnCoords(sprinkManager, doc, coords, fs, spatialElement, level);


                        // The binding ties the new group to the grid with this id.
                        var bind = new GroupToGroupBinding(GroupToGroupBindingType.ObjectToPalceHolder, grid.VGridID);

                        // A fresh GUID string names the new group, so every run creates a distinct
                        // group.
                        string sprinkName = Guid.NewGuid().ToString();
                        RvtGroup.MakeGroupXY(insertedElements, spatialElement, "--INVALID--", bind, sprinkName, grid);

                        // Project info is saved twice: first the grid's own element ids under the
                        // grid's id, then, after a new Init, the placed instances' ids under the
                        // new group name. BindToGroup runs last, once both sets are stored.
                        var gp = GroupProjectInfoPersistence.Init(doc, true);
                        gp.SetGroupIds(grid.VGridID, InsertedElement.ToElementIds(grid.VgElements));
                        gp.Serialize();
                        gp = GroupProjectInfoPersistence.Init(doc, true);
                        gp.SetGroupIds(sprinkName, InsertedElement.ToElementIds(insertedElements));
                        gp.Serialize();
                        grid.BindToGroup(sprinkName);
                    }
                }

            }
        }

        /// <summary>
        /// Same flow as the sprinkler command, but with the general grid filter and a family prompt
        /// across all categories; placement still goes through SprinklerInsertManager.
        /// </summary>
        public void InsertToVirtualGridANY(Autodesk.Revit.UI.ExternalCommandData commandData, Document doc, bool groupInsertedElements, string caption)
        {
            FamilyInstance virtualGrid = VirtualGridSubcomponent.GetVirtualGridFromSelectionOrPrompt(doc, new VirtualGridElementSelectionFilter());

            if (virtualGrid == null)
                return;

            SpatialElement spatialElement = MyElement.GetSpatialElement(virtualGrid, false);
            if (spatialElement != null)
            {

                SprinklerInsertManager sprinkManager = new SprinklerInsertManager();
                VirtualGridManager grid = new VirtualGridManager(virtualGrid, sprinkManager, spatialElement, true);

                if (grid.GridInfo != null)
                {


                    FamilySymbol fs = SelectionUtils.PromptToSelectFamilySybolFromAllCategories(commandData, caption, null);


                    if (fs != null)
                    {
                        try
                        {
                            grid.GridInfo.Origin = new XYZ(grid.GridInfo.Origin.X, grid.GridInfo.Origin.Y, MyGeometry.GetLocationPointPoint(virtualGrid).Z);
                        }
                        catch (Exception)
                        {


                        }


                        XYZ[,] coords = grid.GetCoords();
                        Level level = ElementInfoCS.GetLevel(virtualGrid);

                        System.Collections.Generic.List<InsertedElement> insertedElements = SpecialGrid.PlaceOnCoords(sprinkManager, doc, coords, fs, spatialElement, level);
                        var bind = new GroupToGroupBinding(GroupToGroupBindingType.ObjectToPalceHolder, grid.VGridID);


                        string sprinkName = Guid.NewGuid().ToString();
                        RvtGroup.MakeGroupXY(insertedElements, spatialElement, "--INVALID--", bind, sprinkName, grid);

                        var gp = GroupProjectInfoPersistence.Init(doc, true);
                        gp.SetGroupIds(grid.VGridID, InsertedElement.ToElementIds(grid.VgElements));
                        gp.Serialize();
                        gp = GroupProjectInfoPersistence.Init(doc, true);
                        gp.SetGroupIds(sprinkName, InsertedElement.ToElementIds(insertedElements));
                        gp.Serialize();
                        grid.BindToGroup(sprinkName);
                    }
                } //end if result.GridInfo!=null
            } //end if(spatialElement!=null)

        }
        /// <summary>
        /// Places duct terminal families through DiffuserInsertManager, using the general grid
        /// filter.
        /// </summary>
        public void InsertToVirtualGrid(Document doc, bool groupInsertedElements, string formCaption)
        {
            FamilyInstance virtualGrid = VirtualGridSubcomponent.GetVirtualGridFromSelectionOrPrompt(doc, new VirtualGridElementSelectionFilter());

            if (virtualGrid == null)
                return;

            Autodesk.Revit.DB.SpatialElement spatialElement = Common.MyElement.GetSpatialElement(virtualGrid, false);
            if (spatialElement != null)
            {
                DiffuserInsertManager diffManager = new DiffuserInsertManager();
                VirtualGridManager grid = new VirtualGridManager(virtualGrid, diffManager, spatialElement, true);
                if (grid.GridInfo != null)
                {
                    FamilySymbol fs = Utilities.SelectionUtils.PromptUserToSelectFamilySymbol(_commandData, BuiltInCategory.OST_DuctTerminal, formCaption);
                    if (fs != null)
                    {
                        // Returns after the family prompt without placing anything when grouping
                        // is not requested.
                        if (groupInsertedElements == false)
                        {
                            return;
                        }

                        try
                        {
                            // Recomputes the grid's diffuser height from the grid instance's
                            // location; any exception is ignored and placement continues.
                            grid.RecalculateDiffuserElevation(MyGeometry.GetLocationPointPoint(virtualGrid));
                        }
                        catch (Exception)
                        {

                        }

                        XYZ[,] coords = grid.GetCoords();

                        grid.InsertManager = diffManager;

                        // No level is passed here, unlike in the other two commands.
                        System.Collections.Generic.List<InsertedElement> insertedElements = SpecialGrid.PlaceOnCoords(diffManager, doc, coords, fs, spatialElement, null);

                        var bind = new GroupToGroupBinding(GroupToGroupBindingType.ObjectToPalceHolder, grid.VGridID);


                        string sprinkName = Guid.NewGuid().ToString();
                        RvtGroup.MakeGroupXY(insertedElements, spatialElement, "--INVALID--", bind, sprinkName, grid);

                        var gp = GroupProjectInfoPersistence.Init(doc, true);
                        gp.SetGroupIds(grid.VGridID, InsertedElement.ToElementIds(grid.VgElements));
                        gp.Serialize();
                        gp = GroupProjectInfoPersistence.Init(doc, true);
                        gp.SetGroupIds(sprinkName, InsertedElement.ToElementIds(insertedElements));
                        gp.Serialize();
                        grid.BindToGroup(sprinkName);
                    }
                } //end if result.GridInfo!=null
            } //end if(spatialElement!=null)
        } //end method InsertToVirtualGrid


    }
}
