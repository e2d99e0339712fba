namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Serialization
{
    /// <summary>
    /// A point that XML serialization can write and read back; Revit's XYZ has no parameterless
    /// constructor and no settable coordinates.
    /// </summary>
    public class XYZ
    {
        public double X;
        public double Y;
        public double Z;

        public XYZ()
        {
        }

        public XYZ(Autodesk.Revit.DB.XYZ point)
        {
            X = point.X;
            Y = point.Y;
            Z = point.Z;
        }

        public Autodesk.Revit.DB.XYZ GetXYZ()
        {
            return new Autodesk.Revit.DB.XYZ(X, Y, Z);
        }
    }
}
