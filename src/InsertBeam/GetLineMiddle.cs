/*
 * Computes a line's midpoint as the average of its two end points, e.g. ends (0,0,0) and (4,2,0)
 * give (2,1,0); a null line gives the origin.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertBeam
{
    class GetLineMiddle
    {
        static public XYZ _GetLineMiddle(Line line)
        { 
            XYZ mid = new XYZ(0,0,0);
            if (line != null)
            {
                mid = (line.get_EndPoint(0) + line.get_EndPoint(1)) / 2;
            }
            return mid;
        }
    }
}
