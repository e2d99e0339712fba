/*
 * Declares what a placed virtual grid's manager exposes; the binding controllers read its Binding,
 * VGrid and Space to move the members of the bound group onto the grid's points.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Binding;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Schemas;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid
{
    /// <summary>
    /// What the parameter dialog, the grid info and the binding controllers need from the manager of
    /// a placed virtual grid.
    /// </summary>
    public interface IVirtualGridManager
    {
        VirtualGridInfo GridInfo { get; }

        LockedGroupExtendInfo ExtendedInfo { get; set; }

        VirtualGrid VGrid { get; set; }

        string VGridID { get; set; }

        /// <summary>
        /// With PlaceHolderToObject the bound objects follow the grid, with ObjectToPalceHolder the
        /// place holders do; any other binding, or a null VGrid or Space, makes the controllers
        /// return null.
        /// </summary>
        GroupToGroupBinding Binding { get; set; }

        FamilySymbol GridFs { get; set; }

        SpatialElement Space { get; set; }

        int RealSubComponentCount { get; }

        bool IsLocked { get; set; }

        bool CheckRule(string ruleName, double value);

        List<InsertedElement> CheckBinding(GroupToGroupBinding groupToGroupBinding);

        void UpdateVirtualGridProxy(VirtualGridInfo gridInfo, string groupID = "", GroupToGroupBinding binding = null, bool overideWidthLength = true);
    }
}
