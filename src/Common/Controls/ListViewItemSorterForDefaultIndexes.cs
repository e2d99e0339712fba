/*
 * Orders ListViewFieldsOrderListClass entries by their defaultIndex value, so a sort using this
 * comparer puts the fields back in default-index order.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    using System;
    using System.Collections;
    using System.Windows.Forms;
    using System.Collections.Generic;

    public class ListViewItemSorterForDefaultIndexes : IComparer<ListViewFieldsOrderListClass>
    {
        public int Compare(ListViewFieldsOrderListClass index1, ListViewFieldsOrderListClass index2)
        {
            // Sorts ascending, so the entry with the smaller defaultIndex comes first; both
            // arguments must be non-null, or the defaultIndex access throws.
            return index1.defaultIndex.CompareTo(index2.defaultIndex);
        }
    }
}
