/*
 * Plain holder for a grid's state: selected elements, view state, row filters and sort list, with
 * no behaviour of its own.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    public class Modify2State
    {
        public HashSet<ElementInfoCS> selectedElementsFromCurrentGridView = null;
        public DataGridViewState dgState;
        public List<KeyValue> RowFilter;
        public List<string> Sort;
        public List<KeyValue> RowFilterGrid;
    }
}
