using System.Collections.Generic;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// The sort columns, the tree path and the grid value filter of a browser, saved with a
    /// configuration.
    /// </summary>
    public class SortFilterSerialization2
    {
        public List<string> Sort = new List<string>();
        public List<KeyValue> RowFilter = new List<KeyValue>();
        public List<KeyValue> RowFilterGrid = new List<KeyValue>();
    }
}
