// Stand-in for Revit's API: creating walls (on a curve, or from a vertical profile) and family instances (at a
// point, on a level, optionally in a host, which they move onto), moving and rotating elements, the host id
// and bounding box of family instances, parameter labels, and the parts, sweeps and mirroring the add-in names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public class WallTypeSet : APIObject, IEnumerable
    {
        private readonly List<WallType> items;

        internal WallTypeSet(List<WallType> items)
        {
            this.items = items;
        }

        public int Size { get { return items.Count; } }
        public bool IsEmpty { get { return items.Count == 0; } }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public partial class Document
    {
        public WallTypeSet WallTypes
        {
            get { return new WallTypeSet(elements.Values.OfType<WallType>().ToList()); }
        }

        /// <summary>Turns the element's location about the axis (right-handed about the axis' direction).</summary>
        public bool Rotate(Element element, Line axis, double angle)
        {
            CheckModifiable();
            return element.Location != null && element.Location.Rotate(axis, angle);
        }
    }

    public partial class Location
    {
        public virtual bool Rotate(Line axis, double angle)
        {
            return false;
        }
    }

    public partial class LocationPoint
    {
        /// <summary>Turns the point about the axis; a vertical axis adds the angle to the rotation.</summary>
        public override bool Rotate(Line axis, double angle)
        {
            Transform t = Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin);
            Point = t.OfPoint(point);
            rotation += angle * Math.Sign(axis.Direction.Z);
            return true;
        }
    }

    public partial class LocationCurve
    {
        public override bool Rotate(Line axis, double angle)
        {
            Curve = curve.CreateTransformed(Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin));
            return true;
        }
    }

    public static partial class ElementTransformUtils
    {
        public static void MoveElement(Document document, ElementId elementId, XYZ translation)
        {
            document.Move(document.GetElement(elementId), translation);
        }

        /// <summary>Moves the element to its mirror image in the plane (its location's points are reflected).</summary>
        public static void MirrorElement(Document document, ElementId elementId, Plane plane)
        {
            document.CheckModifiable();
            Element e = document.GetElement(elementId);
            Func<XYZ, XYZ> reflect = p => p - plane.Normal * (2 * (p - plane.Origin).DotProduct(plane.Normal));
            LocationPoint lp = e.Location as LocationPoint;
            if (lp != null) lp.Point = reflect(lp.Point);
            LocationCurve lc = e.Location as LocationCurve;
            if (lc == null) return;
            Curve c = lc.Curve;
            lc.Curve = c is Arc ? (Curve)Arc.Create(reflect(c.GetEndPoint(1)), reflect(c.GetEndPoint(0)), reflect(c.Evaluate(0.5, true)))
                : Line.CreateBound(reflect(c.GetEndPoint(1)), reflect(c.GetEndPoint(0)));
        }
    }

    public partial class FamilyInstance
    {
        private double Size(BuiltInParameter parameter, BuiltInParameter familyParameter, string name)
        {
            foreach (Element e in new Element[] { this, Symbol })
            {
                if (e == null) continue;
                Parameter p = e.get_Parameter(parameter) ?? e.get_Parameter(familyParameter) ?? e.get_Parameter(name);
                if (p != null && p.StorageType == StorageType.Double) return p.AsDouble();
            }
            return 1;
        }

        internal override void RefreshComputed()
        {
            SetComputed(LabelUtils.GetLabelFor(BuiltInParameter.HOST_ID_PARAM), BuiltInParameter.HOST_ID_PARAM, ParameterType.Invalid, hostId, StorageType.ElementId);
        }
    }

    public partial class CompoundStructure
    {
        /// <summary>The stand-in's compound structures hold no sweeps or reveals: there is nothing to clear.</summary>
        public void ClearWallSweeps(WallSweepType wallSweepType) { }

        public IList<WallSweepInfo> GetWallSweepsInfo(WallSweepType wallSweepType)
        {
            return new List<WallSweepInfo>();
        }

        /// <summary>Each layer is one region.</summary>
        public IList<int> GetRegionIds()
        {
            return Enumerable.Range(0, layers.Count).ToList();
        }
    }

    public enum WallSweepType
    {
        Sweep = 0,
        Reveal = 1,
    }

    public class WallSweepInfo
    {
        internal WallSweepInfo() { }
    }

    public partial class WallType
    {
        /// <summary>Wall types of the stand-in have no divided surfaces.</summary>
        public object GetDividedSurfaceData()
        {
            return null;
        }
    }

    public partial class View
    {
        public XYZ Origin { get { return XYZ.Zero; } }

        /// <summary>Towards the viewer: up for plans.</summary>
        public XYZ ViewDirection { get { return XYZ.BasisZ; } }
    }

    public class PartMaker : Element
    {
        protected internal PartMaker() { }

        public ICollection<ElementId> GetDividedElementIds()
        {
            return new List<ElementId>();
        }
    }

    /// <summary>The stand-in makes no parts.</summary>
    public static class PartUtils
    {
        public static void CreateParts(Document document, ICollection<ElementId> hostIds)
        {
            throw new Autodesk.Revit.Exceptions.InvalidOperationException("The stand-in makes no parts.");
        }

        public static PartMaker GetAssociatedPartMaker(Document document, ElementId elementId)
        {
            return null;
        }

        public static ICollection<ElementId> GetAssociatedParts(Document document, ElementId elementId, bool includePartsWithAssociatedParts, bool includeAllChildren)
        {
            return new List<ElementId>();
        }

        public static PartMaker DivideParts(Document document, ICollection<ElementId> elementIdsToDivide, ICollection<ElementId> intersectingReferenceIds, IList<Curve> curveArray, ElementId sketchPlaneId)
        {
            throw new Autodesk.Revit.Exceptions.InvalidOperationException("The stand-in makes no parts.");
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Document
    {
        /// <summary>The instance parameters every new wall and family instance has: "Mark" and "Comments".</summary>
        private static void AddInstanceParameters(Element element)
        {
            element.AddParameter("Mark", BuiltInParameter.ALL_MODEL_MARK, ParameterType.Text, StorageType.String, false).Load("");
            element.AddParameter("Comments", BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, ParameterType.Text, StorageType.String, false).Load("");
        }

        private Wall AddWall(Curve location, WallType wallType, Level level, double height, double baseOffset)
        {
            Wall wall = new Wall { categoryId = BuiltInCategory.OST_Walls, typeId = wallType.Id, levelId = level.Id };
            wall.Location = new LocationCurve(wall, location);
            document.AddElement(wall);
            wall.AddParameter(LabelUtils.GetLabelFor(BuiltInParameter.WALL_BASE_CONSTRAINT), BuiltInParameter.WALL_BASE_CONSTRAINT, ParameterType.Invalid, StorageType.ElementId, false).Load(level.Id);
            wall.AddParameter(LabelUtils.GetLabelFor(BuiltInParameter.WALL_BASE_OFFSET), BuiltInParameter.WALL_BASE_OFFSET, ParameterType.Length, StorageType.Double, false).Load(baseOffset);
            wall.AddParameter(LabelUtils.GetLabelFor(BuiltInParameter.WALL_HEIGHT_TYPE), BuiltInParameter.WALL_HEIGHT_TYPE, ParameterType.Invalid, StorageType.ElementId, false).Load(ElementId.InvalidElementId);
            wall.AddParameter(LabelUtils.GetLabelFor(BuiltInParameter.WALL_TOP_OFFSET), BuiltInParameter.WALL_TOP_OFFSET, ParameterType.Length, StorageType.Double, false).Load(0.0);
            wall.AddParameter(LabelUtils.GetLabelFor(BuiltInParameter.WALL_USER_HEIGHT_PARAM), BuiltInParameter.WALL_USER_HEIGHT_PARAM, ParameterType.Length, StorageType.Double, false).Load(height);
            AddInstanceParameters(wall);
            return wall;
        }

        /// <summary>A wall on the curve (put at the level's height), of the height, raised by the offset.</summary>
        public Wall NewWall(Curve curve, WallType wallType, Level level, double height, double offset, bool flip, bool structural)
        {
            document.CheckModifiable();
            XYZ s = curve.GetEndPoint(0), e = curve.GetEndPoint(1);
            Func<XYZ, XYZ> atLevel = p => new XYZ(p.X, p.Y, level.ProjectElevation);
            Curve location = curve is Arc ? (Curve)Arc.Create(atLevel(s), atLevel(e), atLevel(curve.Evaluate(0.5, true))) : Line.CreateBound(atLevel(s), atLevel(e));
            Wall wall = AddWall(location, wallType, level, height, offset);
            wall.flipped = flip;
            return wall;
        }

        /// <summary>
        /// A wall from a vertical profile: its location is the profile's lowest horizontal edge at the level's
        /// height, its base offset and height span the profile, and its exterior faces the normal.
        /// </summary>
        public Wall NewWall(CurveArray profile, WallType wallType, Level level, bool structural, XYZ normal)
        {
            document.CheckModifiable();
            List<Curve> curves = profile.Cast<Curve>().ToList();
            List<double> zs = curves.SelectMany(c => c.Tessellate()).Select(p => p.Z).ToList();
            if (curves.Count == 0) throw new Autodesk.Revit.Exceptions.ArgumentException("The profile is empty.");
            Curve bottom = curves.Where(c => Math.Abs(c.GetEndPoint(0).Z - c.GetEndPoint(1).Z) < 1e-9).OrderBy(c => c.GetEndPoint(0).Z).FirstOrDefault();
            if (bottom == null) throw new Autodesk.Revit.Exceptions.ArgumentException("The profile has no horizontal edge.");
            Wall wall = NewWall(bottom, wallType, level, zs.Max() - zs.Min(), zs.Min() - level.ProjectElevation, false, structural);
            if (wall.Orientation.DotProduct(normal) < 0) wall.flipped = true;
            return wall;
        }

        /// <summary>A family instance at the point on the level; StructuralType is not kept.</summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType)
        {
            return NewFamilyInstance(location, symbol, null, level, structuralType);
        }

        /// <summary>
        /// A family instance of the symbol on the level, hosted by the host when one is given: it is then put onto
        /// the host's location line (keeping its height) and turned to face the host's exterior.
        /// </summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, Level level, StructuralType structuralType)
        {
            document.CheckModifiable();
            if (symbol == null) throw new Autodesk.Revit.Exceptions.ArgumentException("The symbol is null.");
            FamilyInstance instance = new FamilyInstance { categoryId = symbol.categoryId, typeId = symbol.Id, levelId = level == null ? ElementId.InvalidElementId : level.Id };
            XYZ point = location;
            double rotation = 0;
            if (host != null)
            {
                instance.hostId = host.Id;
                LocationCurve lc = host.Location as LocationCurve;
                Wall wall = host as Wall;
                if (lc != null && lc.Curve is Line)
                {
                    Line line = (Line)lc.Curve;
                    XYZ onLine = line.Origin + line.Direction * (location - line.Origin).DotProduct(line.Direction);
                    point = new XYZ(onLine.X, onLine.Y, location.Z);
                }
                if (wall != null) rotation = XYZ.BasisY.AngleOnPlaneTo(wall.Orientation, XYZ.BasisZ);
            }
            instance.Location = new LocationPoint(instance, point, rotation);
            document.AddElement(instance);
            AddInstanceParameters(instance);
            return instance;
        }
    }
}
