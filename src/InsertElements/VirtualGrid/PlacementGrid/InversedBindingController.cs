using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.Grouping;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Binding;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Schemas;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.PlacementGrid
{
    /// <summary>
    /// For placed objects edited directly whose group follows a grid of place holders
    /// (ObjectToPalceHolder): the place holders follow the objects' new grid.
    /// </summary>
    public class InversedBindingController : IVirtualGridBindingController
    {
        /// <summary>
        /// Moves each place holder of the bound grid in plan onto the point of its cell and deletes
        /// those whose cell has no point any more. Returns the place holders kept, or null when the
        /// objects follow no grid.
        /// </summary>
        public List<InsertedElement> CheckBinding(IVirtualGridManager vgManger)
        {
            GroupToGroupBinding binding = vgManger.Binding;
            if (binding == null || binding.BindingType != GroupToGroupBindingType.ObjectToPalceHolder || vgManger.VGrid == null || vgManger.Space == null)
                return null;

            List<InsertedElement> placeHolders = new List<InsertedElement>();
            Schema schema = VGridSchema.GetSchema();
            foreach (FamilyInstance fi in RvtGroup.GetGroupElementsVG(vgManger.Space, binding.BindsToGroup))
            {
                if (fi == null)
                    continue;
                Entity entity = fi.GetEntity(schema);
                MepSchemaSubclass cell = entity.IsValid() ? Serializer.DeserializeXml(entity.Get<string>(VGridSchema.elementInfo), typeof(MepSchemaSubclass)) as MepSchemaSubclass : null;
                if (cell != null)
                    placeHolders.Add(new InsertedElement(fi, null, cell.XIndex, cell.YIndex));
            }
            return DefaultBindingController.FollowGrid(placeHolders, vgManger.VGrid.CalculateCoordinates());
        }
    }
}
