// Stand-in for Revit's API: the model bounding boxes (Element.get_BoundingBox) of walls, family instances,
// rooms and spaces, axis-aligned in model coordinates:
//   wall: its location curve widened by the type's width, from the curve up by its unconnected height;
//   family instance: its point with the type's (or instance's) width and height (FAMILY_WIDTH_PARAM,
//     WINDOW_WIDTH, CASEWORK_WIDTH, GENERIC_WIDTH / ..._HEIGHT), 1 ft where none is given, turned with the instance;
//   room, space: its Boundary polygon from the level up by ROOM_HEIGHT (10 ft, Revit's default limit offset, without one).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        /// <summary>The axis-aligned box around the points, or null without points.</summary>
        internal static BoundingBoxXYZ BoxAround(IEnumerable<XYZ> points)
        {
            List<XYZ> p = points.ToList();
            if (p.Count == 0) return null;
            return new BoundingBoxXYZ
            {
                Min = new XYZ(p.Min(q => q.X), p.Min(q => q.Y), p.Min(q => q.Z)),
                Max = new XYZ(p.Max(q => q.X), p.Max(q => q.Y), p.Max(q => q.Z)),
                Enabled = true,
            };
        }

        /// <summary>The first of the parameters that has a value, on the element or else on its type.</summary>
        internal double SizeParameter(double fallback, params BuiltInParameter[] names)
        {
            Element type = Document == null ? null : Document.GetElement(typeId);
            foreach (Element e in new[] { this, type })
            {
                if (e == null) continue;
                foreach (BuiltInParameter name in names)
                {
                    Parameter p = e.get_Parameter(name);
                    if (p != null && p.HasValue && p.StorageType == StorageType.Double && p.AsDouble() > 0) return p.AsDouble();
                }
            }
            return fallback;
        }
    }

    public partial class Wall
    {
        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            LocationCurve lc = Location as LocationCurve;
            if (lc == null) return null;
            IList<XYZ> points = lc.Curve.Tessellate();
            double half = Width / 2;
            List<XYZ> corners = new List<XYZ>();
            foreach (XYZ p in points)
            {
                foreach (double dx in new[] { -half, half })
                {
                    foreach (double dy in new[] { -half, half })
                    {
                        corners.Add(new XYZ(p.X + dx, p.Y + dy, p.Z));
                        corners.Add(new XYZ(p.X + dx, p.Y + dy, p.Z + Height));
                    }
                }
            }
            return BoxAround(corners);
        }
    }

    public partial class FamilyInstance
    {
        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            if (!(Location is LocationPoint)) return null;
            double width = SizeParameter(1, BuiltInParameter.FAMILY_WIDTH_PARAM, BuiltInParameter.WINDOW_WIDTH, BuiltInParameter.CASEWORK_WIDTH, BuiltInParameter.GENERIC_WIDTH);
            double height = SizeParameter(1, BuiltInParameter.FAMILY_HEIGHT_PARAM, BuiltInParameter.WINDOW_HEIGHT, BuiltInParameter.CASEWORK_HEIGHT, BuiltInParameter.GENERIC_HEIGHT);
            Wall host = Host as Wall;
            double depth = host != null && host.Width > 0 ? host.Width : 1;
            Transform t = GetTransform();
            List<XYZ> corners = new List<XYZ>();
            foreach (double x in new[] { -width / 2, width / 2 })
            {
                foreach (double y in new[] { -depth / 2, depth / 2 })
                {
                    foreach (double z in new[] { 0, height })
                    {
                        corners.Add(t.OfPoint(new XYZ(x, y, z)));
                    }
                }
            }
            return BoxAround(corners);
        }
    }

    public partial class SpatialElement
    {
        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            if (boundary.Count < 3) return null;
            double bottom = Level == null ? 0 : Level.Elevation;
            Parameter h = get_Parameter(BuiltInParameter.ROOM_HEIGHT);
            double top = bottom + (h == null || !h.HasValue ? 10 : h.AsDouble());
            return BoxAround(boundary.Select(p => new XYZ(p.X, p.Y, bottom)).Concat(boundary.Select(p => new XYZ(p.X, p.Y, top))));
        }
    }
}
