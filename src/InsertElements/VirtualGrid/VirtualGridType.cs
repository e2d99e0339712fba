using System;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid
{
    /// <summary>
    /// The kind of elements a virtual grid places; it decides which parameters the grid dialog
    /// shows and how the spacing is found.
    /// </summary>
    public enum VirtualGridType
    {
        Return,
        Supply,
        SingleDiffuser,
        Sprinkler
    }

    public static class VirtualGridTypeUtilities
    {
        /// <summary>
        /// A type marked as sprinkler place holder is a Sprinkler grid. Otherwise the type's system
        /// classification parameter names the grid type ("Supply", "Return", "SingleDiffuser"); a
        /// missing or unknown value gives Return.
        /// </summary>
        public static VirtualGridType GetGridType(FamilySymbol fs)
        {
            if (fs == null)
                return VirtualGridType.Return;

            Parameter category = fs.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter);
            if (category != null && category.AsString() == GlobalParametersVG.VirtualGridSubComponentParameterValueSprinkler)
                return VirtualGridType.Sprinkler;

            Parameter classification = fs.get_Parameter(GlobalParametersVG.VirtualGridClassificationTypeParameter);
            VirtualGridType gridType;
            if (classification != null && Enum.TryParse(classification.AsString(), true, out gridType))
                return gridType;

            return VirtualGridType.Return;
        }
    }
}
