// Stand-in for Revit's API: spatial elements (rooms and spaces) and the structural enumerations. A room's or
// space's extent is its Boundary node in the model file (a closed polygon of P nodes, x and y in feet) from its
// level's elevation up by its ROOM_HEIGHT parameter (no height: unbounded).
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public class SpatialElement : Element
    {
        internal List<XYZ> boundary = new List<XYZ>();

        protected internal SpatialElement() { }

        /// <summary>Inside the boundary polygon (even-odd rule) and between the level and the height.</summary>
        internal bool Contains(XYZ point)
        {
            if (boundary.Count < 3) return false;
            double bottom = Level == null ? double.MinValue : Level.Elevation;
            Parameter h = get_Parameter(BuiltInParameter.ROOM_HEIGHT);
            double top = h == null || !h.HasValue ? double.MaxValue : bottom + h.AsDouble();
            if (point.Z < bottom - 1e-6 || point.Z > top + 1e-6) return false;
            bool inside = false;
            for (int i = 0, j = boundary.Count - 1; i < boundary.Count; j = i++)
            {
                XYZ a = boundary[i], b = boundary[j];
                if ((a.Y > point.Y) != (b.Y > point.Y) && point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X) inside = !inside;
            }
            return inside;
        }

        internal override void ReadXml(XElement x)
        {
            base.ReadXml(x);
            XElement b = x.Element("Boundary");
            boundary = b == null ? new List<XYZ>() : b.Elements("P").Select(p => new XYZ(D(p, "x"), D(p, "y"), 0)).ToList();
        }

        internal override XElement WriteXml()
        {
            XElement x = base.WriteXml();
            if (boundary.Count > 0) x.Add(new XElement("Boundary", boundary.Select(p => new XElement("P", new XAttribute("x", p.X), new XAttribute("y", p.Y)))));
            return x;
        }

        public string Number
        {
            get { Parameter p = get_Parameter(BuiltInParameter.ROOM_NUMBER); return p == null ? null : p.AsString(); }
        }

        public double Area
        {
            get { Parameter p = get_Parameter(BuiltInParameter.ROOM_AREA); return p == null ? 0 : p.AsDouble(); }
        }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class Room : SpatialElement
    {
        protected internal Room() { }

        public bool IsPointInRoom(XYZ point)
        {
            return Contains(point);
        }

        internal override BuiltInCategory DefaultCategory { get { return BuiltInCategory.OST_Rooms; } }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public partial class Space : SpatialElement
    {
        protected internal Space() { }

        public bool IsPointInSpace(XYZ point)
        {
            return Contains(point);
        }

        internal override BuiltInCategory DefaultCategory { get { return BuiltInCategory.OST_MEPSpaces; } }
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType
    {
        NonStructural = 0,
        Beam = 1,
        Brace = 2,
        Column = 3,
        Footing = 4,
        UnknownFraming = 5,
    }
}

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        public Autodesk.Revit.DB.Architecture.Room GetRoomAtPoint(XYZ point)
        {
            return elements.Values.OfType<Autodesk.Revit.DB.Architecture.Room>().FirstOrDefault(r => r.Contains(point));
        }

        public Autodesk.Revit.DB.Mechanical.Space GetSpaceAtPoint(XYZ point)
        {
            return elements.Values.OfType<Autodesk.Revit.DB.Mechanical.Space>().FirstOrDefault(r => r.Contains(point));
        }
    }
}
