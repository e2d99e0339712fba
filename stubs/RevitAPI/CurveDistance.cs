// Stand-in for Revit's API: the distance from a point to a curve (Curve.Distance).
namespace Autodesk.Revit.DB
{
    public abstract partial class Curve
    {
        /// <summary>The distance from the point to the nearest point of the curve (of the endless line for an unbound line).</summary>
        public double Distance(XYZ point)
        {
            return Project(point).Distance;
        }
    }
}
