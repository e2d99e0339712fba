using System.Collections.Generic;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.Grouping;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Binding;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.PlacementGrid
{
    /// <summary>
    /// For a grid of place holders bound to a group of placed objects (PlaceHolderToObject): the
    /// objects follow the grid.
    /// </summary>
    public class DefaultBindingController : IVirtualGridBindingController
    {
        /// <summary>
        /// Moves each object of the bound group in plan onto the point of its grid cell (its height
        /// stays) and deletes the objects whose cell has no point any more. Returns the objects kept,
        /// or null when the grid is bound to no group.
        /// </summary>
        public List<InsertedElement> CheckBinding(IVirtualGridManager vgManger)
        {
            GroupToGroupBinding binding = vgManger.Binding;
            if (binding == null || binding.BindingType != GroupToGroupBindingType.PlaceHolderToObject || vgManger.VGrid == null || vgManger.Space == null)
                return null;

            List<InsertedElement> objects = RvtGroup.GetGroupElementsXY(RvtGroup.GetGroupElements(vgManger.Space, binding.BindsToGroup));
            return FollowGrid(objects, vgManger.VGrid.CalculateCoordinates());
        }

        /// <summary>
        /// Puts each member in plan on the point of its 1-based cell, keeping its height; members
        /// whose cell is outside the grid or has no point are deleted and left out of the result.
        /// </summary>
        internal static List<InsertedElement> FollowGrid(List<InsertedElement> members, XYZ[,] coords)
        {
            List<InsertedElement> kept = new List<InsertedElement>();
            foreach (InsertedElement member in members)
            {
                if (member == null || member.Fi == null)
                    continue;
                int x = member.XIndex - 1;
                int y = member.YIndex - 1;
                XYZ point = x >= 0 && y >= 0 && x < coords.GetLength(0) && y < coords.GetLength(1) ? coords[x, y] : null;
                if (point == null)
                {
                    member.Fi.Document.Delete(member.Fi);
                    continue;
                }
                LocationPoint location = member.Fi.Location as LocationPoint;
                if (location != null)
                    location.Point = new XYZ(point.X, point.Y, location.Point.Z);
                kept.Add(member);
            }
            return kept;
        }
    }
}
