/*
 * Implements IGroupingManager for virtual grids by passing a space and group id to
 * RvtGroup.GetGroupElementsVG. It keeps no state and adds no checks of its own.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit;

using System.Drawing.Drawing2D;

using Autodesk.Revit.DB.Mechanical;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Grouping;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.Grouping;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid
{
    public class VirtualGridGroupingManager : IGroupingManager
    {
        public List<FamilyInstance> GetGroupElementsVG(Space space, string groupID)
        {
            return RvtGroup.GetGroupElementsVG(space, groupID);
        }
    }
}
