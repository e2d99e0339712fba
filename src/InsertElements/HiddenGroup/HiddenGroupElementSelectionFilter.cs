using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.Grouping;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.HiddenGroup
{
    /// <summary>
    /// Lets the user pick only family instances that belong to a hidden group: members of a virtual
    /// grid (grid schema) or of a group placed on one (grouping schema).
    /// </summary>
    public class HiddenGroupElementSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element element)
        {
            FamilyInstance fi = element as FamilyInstance;
            if (fi == null || fi.Category == null)
                return false;

            try
            {
                if (RvtGroup.GetGroupID(fi) != "--INVALID--")
                    return true;
                if (RvtGroup.GetGroup(fi) != RvtGroup.invalidGroup)
                    return true;
            }
            catch
            {
            }
            return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
