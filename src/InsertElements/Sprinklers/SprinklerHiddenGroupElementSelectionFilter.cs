/*
 * A Revit pick filter that accepts only sprinkler family instances for which RvtGroup returns a
 * group ID or group value. Elements that are null, have no category, lie outside the Sprinklers
 * category or are not a FamilyInstance are rejected. AllowReference rejects every reference, so
 * only whole elements can be picked.
 */
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.Grouping;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.Sprinklers
{
    public class SprinklerHiddenGroupElementSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element element)
        {
            if (element == null)
            {
                return false;
            }
            else
            {
                if (element.Category == null)
                {
                    return false;
                }

                else
                {
                    // The category is checked by comparing its integer id with the built-in
                    // Sprinklers value.
                    if (element.Category.Id.IntegerValue != (int)BuiltInCategory.OST_Sprinklers)
                    {
                        return false;
                    }

                    if (element is FamilyInstance)
                    {
                        FamilyInstance inst = element as FamilyInstance;
                        if (inst != null)
                        {
                            // If either lookup returns anything other than "--INVALID--", the
                            // element is accepted; an exception from either call is swallowed and
                            // the element is rejected.
                            try
                            {
                                if (RvtGroup.GetGroupID(inst) != "--INVALID--")
                                {
                                    return true;
                                }
                                if (RvtGroup.GetGroup(inst) != "--INVALID--")
                                { 
                                    return true;
                                }
                            }
                            catch
                            {
                            }

                            return false;
                        }
                    }
                    return false;
                }
            }
        }

        public bool AllowReference(Reference refer, Autodesk.Revit.DB.XYZ point)
        {
            return false;
        }
    }
}
