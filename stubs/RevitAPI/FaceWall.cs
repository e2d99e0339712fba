// Stand-in for Revit's API: walls made on faces of masses, and the volume of rooms and spaces.
namespace Autodesk.Revit.DB
{
    public class FaceWall : HostObject
    {
        protected internal FaceWall() { }

        internal override BuiltInCategory DefaultCategory { get { return BuiltInCategory.OST_Walls; } }
    }

    public partial class SpatialElement
    {
        public double Volume
        {
            get { Parameter p = get_Parameter(BuiltInParameter.ROOM_VOLUME); return p == null ? 0 : p.AsDouble(); }
        }
    }
}
