/*
 * Plain data holder for a child element's id, mark, type, family and category, all left at default
 * values.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ElementInfo
{
    public class Child
    {
        public int ChildID;
        public string ChildMark;
        public string ChildType;
        public string ChildFamily;
        public string ChildCategory;

        public Child()
        { 
        
        }
    }
}
