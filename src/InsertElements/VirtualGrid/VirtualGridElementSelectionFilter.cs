/*
 * Lets a selection accept only standalone Generic Model family instances, those with no
 * sub-components and no super-component, whose type carries the virtual grid sub-component
 * parameter with either of two configured values. Everything else, including elements without a
 * category, is rejected, and AllowReference rejects every reference, so only whole elements can be
 * picked.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid
{
    public class VirtualGridElementSelectionFilter : Autodesk.Revit.UI.Selection.ISelectionFilter
    {
        public bool AllowElement(Autodesk.Revit.DB.Element element)
        {
            if (element != null)
            {
                if (element.Category == null)
                {
                    return false;
                }
                if (element.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel)
                {
                    if (element is Autodesk.Revit.DB.FamilyInstance)
                    {
                        var fi = element as Autodesk.Revit.DB.FamilyInstance;
                        if (fi != null)
                        {
                            // Nested instances and hosts of nested instances are excluded, so only
                            // top-level single families qualify.
                            if ((fi.SubComponents == null || fi.SubComponents.IsEmpty) && fi.SuperComponent == null)
                            {
                                // When the type lacks the parameter, get_Parameter yields null and
                                // AsString throws; the catch turns that into rejection.
                                try
                                {
                                    if (fi.Symbol.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter).AsString() == GlobalParametersVG.VirtualGridSubComponentParameterValue)
                                    {
                                        return true;
                                    }

                                    if (fi.Symbol.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter).AsString() == GlobalParametersVG.VirtualGridSubComponentParameterValueSprinkler)
                                    {
                                        return true;
                                    }
                                }
                                catch { }

                                return false;
                            }
                        }
                    }

                    return false;
                }
            }

            return false;
        }

        public bool AllowReference(Autodesk.Revit.DB.Reference refer, Autodesk.Revit.DB.XYZ point)
        {
            return false;
        }
    }
}
