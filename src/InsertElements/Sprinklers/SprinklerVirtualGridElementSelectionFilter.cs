/*
 * Selection filter that accepts only sprinkler-category elements marked for the virtual grid. It
 * accepts a top-level family instance with no sub-components whose type's
 * VirtualGridSubComponentParameter string equals the sprinkler value, or a family type with that
 * same value. Every reference is refused.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.Sprinklers
{
    public class SprinklerVirtualGridElementSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element element)
        {
            if (element != null && element.Category!=null && element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Sprinklers)
            {
                if (element is FamilyInstance)
                {
                    FamilyInstance fi = element as FamilyInstance;
                    // Instances that contain sub-components or sit inside another family are
                    // rejected even if their type carries the marker.
                    if (fi != null && (fi.SubComponents == null || fi.SubComponents.IsEmpty) && fi.SuperComponent == null)
                    {
                        try
                        {
                            // If the type lacks the parameter, get_Parameter returns null and
                            // AsString throws; the empty catch turns that into a rejection.
                            if (fi.Symbol.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter).AsString() == GlobalParametersVG.VirtualGridSubComponentParameterValueSprinkler)
                            {
                                return true;
                            }
                        }
                        catch { }
                    }
                }
                else if (element is FamilySymbol)
                {
                    FamilySymbol fs = element as FamilySymbol;
                    try
                    {
                        if (fs.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter).AsString() == GlobalParametersVG.VirtualGridSubComponentParameterValueSprinkler)
                        {
                            return true;
                        }
                    }
                    catch { }
                }

            }
            return false;
        }

        /// <summary>
        /// Picking faces, edges or points is never allowed, so only whole elements can be selected
        /// through this filter.
        /// </summary>
        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }
}
