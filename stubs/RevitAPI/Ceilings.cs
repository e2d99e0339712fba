// Stand-in for Revit's API: ceilings, placing family instances on a face or a host element, a level's plane
// reference, flipping a work plane, rotating an element and the curve-driven filter.
// - A ceiling's model node holds its Boundary (a polygon of P nodes, x and y in feet, as rooms have); the ceiling
//   is the box over the boundary's bounding rectangle, its underside at its level's elevation plus the parameter
//   "Height Offset From Level", its thickness the parameter "Thickness" (on the ceiling or its type; 0.1 ft
//   without one). Its solid has the six faces of that box; a family instance placed on one of them is hosted
//   by the ceiling.
// - A family instance without a host (placed on a level or a plane) can flip its work plane; the model node
//   keeps workPlaneFlipped="true".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public class Ceiling : CeilingAndFloor
    {
        internal List<XYZ> boundary = new List<XYZ>();

        protected internal Ceiling() { }

        internal override BuiltInCategory DefaultCategory { get { return BuiltInCategory.OST_Ceilings; } }

        private double ParameterValue(string name, double fallback)
        {
            foreach (Element e in new[] { this, Document == null ? null : Document.GetElement(typeId) })
            {
                Parameter p = e == null ? null : e.get_Parameter(name);
                if (p != null && p.HasValue && p.StorageType == StorageType.Double) return p.AsDouble();
            }
            return fallback;
        }

        internal double BottomZ
        {
            get { return (Level == null ? 0 : Level.Elevation) + ParameterValue("Height Offset From Level", 0); }
        }

        internal double Thickness
        {
            get { double t = ParameterValue("Thickness", 0.1); return t > 0 ? t : 0.1; }
        }

        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            if (boundary.Count < 3) return null;
            return BoxAround(boundary.Select(p => new XYZ(p.X, p.Y, BottomZ)).Concat(boundary.Select(p => new XYZ(p.X, p.Y, BottomZ + Thickness))));
        }

        public override GeometryElement get_Geometry(Options options)
        {
            GeometryElement g = new GeometryElement();
            BoundingBoxXYZ box = get_BoundingBox(null);
            if (box == null) return g;
            double lx = box.Max.X - box.Min.X, ly = box.Max.Y - box.Min.Y, lz = box.Max.Z - box.Min.Z;
            Solid solid = new Solid(lx * ly * lz);
            solid.AddBox(box.Min, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ, lx, ly, lz);
            foreach (Face face in solid.Faces) FaceOwners.Set(face, this);
            g.Objects.items.Add(solid);
            return g;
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
    }

    /// <summary>The element whose geometry a face came from.</summary>
    internal static class FaceOwners
    {
        private static readonly ConditionalWeakTable<Face, Element> owners = new ConditionalWeakTable<Face, Element>();

        internal static void Set(Face face, Element owner)
        {
            owners.Remove(face);
            owners.Add(face, owner);
        }

        internal static Element Get(Face face)
        {
            Element owner;
            return face != null && owners.TryGetValue(face, out owner) ? owner : null;
        }
    }

    public partial class Level
    {
        /// <summary>The level's horizontal plane, to place work-plane based instances on.</summary>
        public Reference PlaneReference { get { return new Reference(this); } }
    }

    public partial class FamilyInstance
    {
        internal bool workPlaneFlipped;

        /// <summary>An instance without a host stands on a work plane, which can be flipped.</summary>
        public bool CanFlipWorkPlane { get { return hostId == ElementId.InvalidElementId; } }

        public bool IsWorkPlaneFlipped
        {
            get { return workPlaneFlipped; }
            set
            {
                CheckModifiable();
                if (!CanFlipWorkPlane) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The instance's work plane cannot be flipped.");
                workPlaneFlipped = value;
            }
        }
    }

    public static partial class ElementTransformUtils
    {
        public static void RotateElement(Document document, ElementId elementId, Line axis, double angle)
        {
            document.Rotate(document.GetElement(elementId), axis, angle);
        }
    }

    /// <summary>Passes the elements located by a curve (inverted: the others).</summary>
    public class ElementIsCurveDrivenFilter : ElementQuickFilter
    {
        private readonly bool inverted;

        public ElementIsCurveDrivenFilter() : this(false) { }

        public ElementIsCurveDrivenFilter(bool inverted)
        {
            this.inverted = inverted;
        }

        internal override bool Passes(Element e)
        {
            return (e.Location is LocationCurve) != inverted;
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Structure;

    public partial class Document
    {
        /// <summary>A face-based instance on the face, hosted by the element the face belongs to.</summary>
        public FamilyInstance NewFamilyInstance(Face face, XYZ location, XYZ referenceDirection, FamilySymbol symbol)
        {
            Element host = FaceOwners.Get(face);
            if (host == null) throw new Autodesk.Revit.Exceptions.ArgumentException("The face belongs to no element.");
            return NewFamilyInstance(new Reference(host), location, referenceDirection, symbol);
        }

        /// <summary>An instance at the point hosted by the element, on the host's level.</summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, StructuralType structuralType)
        {
            if (host == null) throw new Autodesk.Revit.Exceptions.ArgumentException("The host is null.");
            return NewFamilyInstance(location, symbol, host, host.Level, structuralType);
        }
    }
}
