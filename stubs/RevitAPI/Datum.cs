// Stand-in for Revit's API: grids (a datum with a line or arc in the model file).
namespace Autodesk.Revit.DB
{
    public class DatumPlane : Element
    {
        protected internal DatumPlane() { }
    }

    public partial class Grid : DatumPlane
    {
        protected internal Grid() { }

        public Curve Curve
        {
            get { LocationCurve lc = Location as LocationCurve; return lc == null ? null : lc.Curve; }
        }

        internal override BuiltInCategory DefaultCategory { get { return BuiltInCategory.OST_Grids; } }
    }
}
