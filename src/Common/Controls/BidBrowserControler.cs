/*
 * Turns the fields of the selected-element filter into an array and into a sort string of
 * bracketed names joined by commas. GetFilter is virtual and the base version returns new filter
 * objects, so derived controllers decide which fields come out.
 */
using System.Linq;
using System.Windows.Forms;
using AdWin = System.Windows.Forms;
using CustomForms = PelreLia.Gui;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    public class BidBrowserControler
    {
        public virtual void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            filter = new ElementFilter();
            filterSelected = new ElementFilterSelected();
        }


        public string[] GetFilterSelectedFields(out string sortString)
        {
            sortString = "";
            ElementFilter filter;
            ElementFilterSelected filterSelected;
            try
            {

                filter = null;
                filterSelected = null;
                GetFilter(out filter, out filterSelected);

                foreach (var field in filterSelected.Fields)
                {
                    sortString += ", [" + field + "]";
                }
                // Drops the leading ", ", so fields A and B give "[A], [B]". With no fields the
                // string is empty and Substring(2) throws. The catch then makes the method return
                // null.
                sortString = sortString.Substring(2);

                return filterSelected.Fields.ToArray();
            }
            catch
            {
            }
            return null;
        }
    }
}
