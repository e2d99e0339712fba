/*
 * Revit dynamic updater that, when grids are added or changed, classifies the affected grids by
 * direction and passes the groups found to AutoSortGrids.AutomaticSort. RegisterUpdater registers
 * it once with triggers on the Grids category, and UnregisterUpdater removes it. Both methods
 * build a new instance only to obtain the UpdaterId, which matches across instances because it is
 * derived from the add-in id and a fixed GUID.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.Attributes;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortGrids
{
    public class GridUpdater : IUpdater
    {
        static public bool m_updateActive = false;

        private AddInId addinID = null;
        private UpdaterId updaterID = null;
        UIDocument _uidoc = null;

        public GridUpdater(AddInId id)
        {
            addinID = id;
            // The fixed GUID gives every instance for the same add-in the same UpdaterId, which
            // the registry lookups depend on.
            updaterID = new UpdaterId(addinID, new Guid("8E7A54C0-2DB6-4E47-886F-96DB23972362"));
        }

        public void Execute(UpdaterData data)
        {
            var added = data.GetAddedElementIds();
            var modif = data.GetModifiedElementIds();            
            if (added.Count != 0 || modif.Count != 0)
                GridsAddedEvent(data);
        }

        void GridsAddedEvent(UpdaterData data)
        {

            // Added and modified ids are merged, so a grid reported in both is examined twice; the
            // boolean flags make that harmless.
            List<ElementId> idsAdded = data.GetAddedElementIds() as List<ElementId>;
            idsAdded.AddRange(data.GetModifiedElementIds());

            Document doc = data.GetDocument();
            XYZ HXYZ = new XYZ(1, 0, 0);
            XYZ VXYZ = new XYZ(0, 1, 0);

            bool isH = false;
            bool isV = false;
            bool isDiagonal = false;
            bool isCurved = false;
            foreach (ElementId id in idsAdded)
            {
                Element elem = doc.GetElement(id);

                Line line = null;

                if (elem is Grid)
                {
                    Grid grid = elem as Grid;
                        if (grid.IsCurved == false)
                        {
                            line = grid.Curve as Line;
                            // Each direction is compared with an axis and its negation, so a grid
                            // drawn either way still counts; for example, direction (0,-1,0) sets
                            // isV.
                            if (line.Direction.IsAlmostEqualTo(HXYZ) || line.Direction.IsAlmostEqualTo(HXYZ.Negate()))//Horisontal
                                isH = true;
                            else if (line.Direction.IsAlmostEqualTo(VXYZ) || line.Direction.IsAlmostEqualTo(VXYZ.Negate()))//Vertical
                                isV = true;
                            else
                                isDiagonal = true;
                        }
                        else
                            isCurved = true;
                }
            }

            // Each code appears at most once, in the order H, V, D, C, however many grids share
            // it; two horizontal grids and one arc give ["H","C"]. The list is passed on even when
            // empty, as when no changed element is a grid.
            List<string> namesSorted = new List<string>();
            if (isH == true)
                namesSorted.Add("H");
            if (isV == true)
                namesSorted.Add("V");
            if (isDiagonal == true)
                namesSorted.Add("D");            
            if (isCurved == true)
                namesSorted.Add("C");

            AutoSortGrids.AutomaticSort(data.GetDocument(), namesSorted);
        }
        
        public String GetAdditionalInformation()
        {
            return "Automatically call Grid Sorting";
        }

   
        public ChangePriority GetChangePriority()
        {
            return ChangePriority.Annotations;
        }


        public UpdaterId GetUpdaterId()
        {
            return updaterID;
        }
        public String GetUpdaterName()
        {
            return "Grid sorting updater";
        }
        public static void RegisterUpdater(AddInId addInId)
        {
            IUpdater updater = new GridUpdater(addInId);
            if (!UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                // The second argument marks the updater as optional. The triggers cover addition,
                // geometry change and any change for elements in the Grids category.
                UpdaterRegistry.RegisterUpdater(updater, true);

                ElementFilter filter = new ElementCategoryFilter(BuiltInCategory.OST_Grids);
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, Element.GetChangeTypeElementAddition());
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, Element.GetChangeTypeGeometry());
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, Element.GetChangeTypeAny());
            }
        }
        public static void UnregisterUpdater(AddInId addInId)
        {
            IUpdater updater = new GridUpdater(addInId);
            if (UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
                UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
        }
    }
}
