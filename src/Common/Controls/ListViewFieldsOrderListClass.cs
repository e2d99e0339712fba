/*
 * Pairs a list view item with an index for its current position, one for its default position and
 * a check flag; the constructor stores all four as given, keeping a reference to the item.
 */
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    public class ListViewFieldsOrderListClass
    {
        public System.Windows.Forms.ListViewItem clone;
        public int currentIndex;
        public int defaultIndex;
        public bool check;
        public ListViewFieldsOrderListClass(System.Windows.Forms.ListViewItem clone, int currentIndex, int defaultIndex, bool check)
        {
            this.clone = clone;
            this.currentIndex = currentIndex;
            this.defaultIndex = defaultIndex;
            this.check = check;
        }
    }
}
