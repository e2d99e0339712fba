namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid
{
    /// <summary>
    /// A point with its distance to something, for sorting points by distance.
    /// </summary>
    public class PointDistance<TP, TD>
    {
        public TP point;
        public TD distance;

        public PointDistance(TP point, TD distance)
        {
            this.point = point;
            this.distance = distance;
        }
    }
}
