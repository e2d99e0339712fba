/*
 * Holds a field name together with a value of any type; both public fields can be set directly or
 * through the two-argument constructor.
 */
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    public class BidBrowserTreeViewTag
    {
        public string FieldName;
        public object FieldValue;

        public BidBrowserTreeViewTag()
        {
        }

        public BidBrowserTreeViewTag(string fieldName, object fieldValue)
        {
            this.FieldName = fieldName;
            this.FieldValue = fieldValue;
        }
    }
}
