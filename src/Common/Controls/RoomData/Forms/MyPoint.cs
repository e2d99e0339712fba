/*
 * Holds a mutable pair of double coordinates; the parameterless constructor leaves both at zero.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.RoomData.Forms
{
    public class MyPoint
    {
        public double X;
        public double Y;
        public MyPoint(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }
        public MyPoint()
        {
        }
    }
}
