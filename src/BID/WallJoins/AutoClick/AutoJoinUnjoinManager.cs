/*
 * Runs interactive pick loops over walls. Each loop prompts for a wall and turns the picked point
 * into the nearer end of the wall's location curve. It then hands the wall and that end to a
 * WallJoinsManager, which shortens, lengthens or reverses the join, or changes the wall's gap
 * distance. The prompt repeats after each action and stops when it yields no reference, when the
 * pick is not a wall, or when it carries no point. Shorten, lengthen and gap change read the
 * configured gap distance once, before the first pick, so one session uses a single value.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.Creation;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Analysis;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.AutoClick
{
    public class AutoJoinUnjoinManager
    {
        
        /// <summary>
        /// Gives the loops the active document, and is handed on to WallJoinsManager and to the
        /// selection prompt.
        /// </summary>
        readonly ExternalCommandData _commandData;
        readonly List<Wall> _selectedWalls; 

        public AutoJoinUnjoinManager(ExternalCommandData commandData, List<Wall> selectedWalls)
        {
            _commandData = commandData;
            _selectedWalls = selectedWalls;
        }

        /// <summary>
        /// Each pass prompts for the next pick only after ClickOnWallShorthen has returned, so
        /// actions apply one at a time, in pick order.
        /// </summary>
        public void StartShorten()
        {
            Reference rr = null;
            rr = GetWallEndFromSelection();

            Configuration.WallJoinsConfiguration wallJoinsConfiguration = Configuration.WallJoinsConfiguration.GetConfiguration();

            Transaction wb = new Transaction(_commandData.Application.ActiveUIDocument.Document, "aa");
            WallJoinsManager wallJoinsManager = new WallJoinsManager(_commandData);

            while (rr != null)
            {                
                Wall wall = null;
                XYZ point = null;
                GetWallAndPoint(rr, out wall, out point);
                if (wall == null)
                {
                    break;
                }

                if (point == null)
                {
                    return;
                }

                
                Enums.WallEndType end = GetWallEndFromClickedPoint(wall, point);                

                // The configured gap, in feet, is passed unchanged for every pick in this session.
                wallJoinsManager.ClickOnWallShorthen(wall, end, wallJoinsConfiguration.GapDistanceInFeet);
                rr = GetWallEndFromSelection();
                
            }
        }

        /// <summary>
        /// Same loop as StartShorten, with ClickOnWallLengthen as the action.
        /// </summary>
        public void StartLengthen()
        {
            Reference rr = null;
            rr = GetWallEndFromSelection();

            Configuration.WallJoinsConfiguration wallJoinsConfiguration = Configuration.WallJoinsConfiguration.GetConfiguration();

            Transaction wb = new Transaction(_commandData.Application.ActiveUIDocument.Document, "aa");
            WallJoinsManager wallJoinsManager = new WallJoinsManager(_commandData);

            while (rr != null)
            {
                Wall wall = null;
                XYZ point = null;
                GetWallAndPoint(rr, out wall, out point);
                if (wall == null)
                {
                    break;
                }

                if (point == null)
                {
                    return;
                }


                Enums.WallEndType end = GetWallEndFromClickedPoint(wall, point);

                wallJoinsManager.ClickOnWallLengthen(wall, end, wallJoinsConfiguration.GapDistanceInFeet);
                rr = GetWallEndFromSelection();

               
            }
        }



        /// <summary>
        /// Same pick loop without reading the configuration, since ClickOnWallReverse takes only
        /// the wall and its end.
        /// </summary>
        public void StartReverse()
        {
            Reference rr = null;
            rr = GetWallEndFromSelection();

            Transaction wb = new Transaction(_commandData.Application.ActiveUIDocument.Document, "aa");
            WallJoinsManager wallJoinsManager = new WallJoinsManager(_commandData);

            while (rr != null)
            {
                Wall wall = null;
                XYZ point = null;
                GetWallAndPoint(rr, out wall, out point);
                if (wall == null)
                {
                    break;
                }

                if (point == null)
                {
                    return;
                }


                Enums.WallEndType end = GetWallEndFromClickedPoint(wall, point);

                wallJoinsManager.ClickOnWallReverse(wall, end);
                rr = GetWallEndFromSelection();
               

            }
        }



        /// <summary>
        /// Unlike the other loops, this one starts and commits the transaction around each change
        /// itself, so each pick's gap change is committed before the next prompt.
        /// </summary>
        public void StartChangeGap()
        {
            Reference rr = null;
            rr = GetWallEndFromSelection();

            Configuration.WallJoinsConfiguration wallJoinsConfiguration = Configuration.WallJoinsConfiguration.GetConfiguration();
            Transaction w = new Transaction(_commandData.Application.ActiveUIDocument.Document, "aa");
            WallJoinsManager wallJoinsManager = new WallJoinsManager(_commandData);

            while (rr != null)
            {
                Wall wall = null;
                XYZ point = null;
                GetWallAndPoint(rr, out wall, out point);
                if (wall == null)
                {
                    break;
                }

                if (point == null)
                {
                    return;
                }


                Enums.WallEndType end = GetWallEndFromClickedPoint(wall, point);
                w.Start();
                wallJoinsManager.ChangeGapDistanceFromConfigClick(wall, wallJoinsConfiguration.GapDistanceInFeet);
                w.Commit();

                rr = GetWallEndFromSelection();

            }
        }



        /// <summary>
        /// Picks the end of the location curve nearer the clicked point. Example: a curve from
        /// (0,0,0) to (10,0,0) with a click at (7,0,0) gives dist0 7 and dist1 3, so End. A click
        /// at (5,0,0) is a tie and gives Start, since only a strictly smaller dist1 chooses End.
        /// </summary>
        Enums.WallEndType GetWallEndFromClickedPoint(Wall wall, XYZ point)
        {
            Curve curve = Common.MyGeometry.GetLocationCurveCurve(wall);
            double dist0 = curve.get_EndPoint(0).DistanceTo(point);
            double dist1 = curve.get_EndPoint(1).DistanceTo(point);
            if (dist1 < dist0)
            {
                return Enums.WallEndType.End;
            }
            else
            {
                return Enums.WallEndType.Start;
            }
        }


        /// <summary>
        /// Sets wall only when the reference resolves to a Wall in the active document, but always
        /// copies GlobalPoint. Callers therefore test wall first and stop their loop on a non-wall.
        /// </summary>
        void GetWallAndPoint(Reference r, out Wall wall, out XYZ point)
        {
            wall = null;
            point = null;

            Element e = _commandData.Application.ActiveUIDocument.Document.GetElement(r);
            if (e!=null && e is Wall)
            {
                wall = e as Wall;
            }
            point = r.GlobalPoint;
        }



        /// <summary>
        /// Prompts for one element, limited by the category filter to walls; the loops treat a null
        /// result as the end of the session.
        /// </summary>
        Reference GetWallEndFromSelection()
        {
            return Utilities.SelectionUtils.PromptUserToSelectInModelReference(_commandData, Autodesk.Revit.UI.Selection.ObjectType.Element, new Common.SelectionFilter.ElementCategoryFilter(new[] { Autodesk.Revit.DB.BuiltInCategory.OST_Walls }, false), "SelectWallEnd");
        }


 
    }
}
