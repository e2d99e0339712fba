/*
 * Limits interactive picking to family instances of one fixed category that carry a group tag,
 * checked by group id and then by group name through RvtGroup; AllowReference rejects every
 * reference, so only whole elements pass.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.Diffusers
{
    using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.Grouping;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI.Selection;

    public class DiffuserHiddenGroupElementSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element element)
        {
            if (element == null)
            {
                return false;
            }
            if (element.Category == null)
            {
                return false;
            }
            // Compares the raw integer category id, so only elements of this one built-in category
            // go on.
            if (element.Category.Id.IntegerValue != -2008013)
            {
                return false;
            }
            if (element is FamilyInstance)
            {
                var clipper = element as FamilyInstance;
                if (clipper != null)
                {
                    // An exception from either group lookup is swallowed, and the element falls
                    // through to rejection.
                    try
                    {
                        string nameToCheck = RvtGroup.GetGroupID(clipper);
                        if (nameToCheck != "--INVALID--")
                        {
                            return true;
                        }
                        // Runs only when the id lookup returned the "--INVALID--" marker; a valid
                        // name alone is enough to allow the element.
                        nameToCheck = RvtGroup.GetGroup(clipper);
                        if (nameToCheck != "--INVALID--")
                        {
                            return true;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            return false;
        }
        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }
}
