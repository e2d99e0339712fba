/*
 * Selection filter that accepts only Generic Model elements carrying the virtual-grid marker value
 * in the VirtualGridSubComponentParameter. A family instance must also be neither nested nor hold
 * subcomponents, and it is checked through its type; a family symbol is checked directly.
 * References are always refused.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Exceptions;

using System.Windows.Forms;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.Diffusers
{
    public class DiffuserVirtualGridElementSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element element)
        {

            if (element == null)
                return false;
            if (element.Category == null)
                return false;

            if (element.Category.Id.IntegerValue != (int)BuiltInCategory.OST_GenericModel)
                return false;

            if(element is FamilyInstance)
            {
                FamilyInstance e = element as FamilyInstance;

                if (e != null)
                {
                    // Instances that hold nested subcomponents, or are themselves nested, are
                    // refused, so only standalone top-level instances can pass.
                    if (e.SubComponents != null && !e.SubComponents.IsEmpty)
                        return false;
                    if (e.SuperComponent != null)
                        return false;
                    // Any exception is swallowed and the element is refused, for example when
                    // get_Parameter returns null because the type lacks the parameter and AsString
                    // then fails.
                    try
                    {
                        if (e.Symbol.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter).AsString() == GlobalParametersVG.VirtualGridSubComponentParameterValue)
                            return true;
                    }
                    catch
                    {

                    }
                    return false;
                }
            }
            else if(element is FamilySymbol)
            {
                FamilySymbol e = element as FamilySymbol;
                try
                {
                    if (e.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter).AsString() == GlobalParametersVG.VirtualGridSubComponentParameterValue)
                        return true;
                }
                catch
                {

                }
            }

            return false;
        }

        public bool AllowReference(Reference refer, XYZ point)
        {
            // Picking by reference, such as faces or edges, is always refused.
            return false;
        }
    }
}
