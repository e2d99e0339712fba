// Stand-in for Revit's API: curves, transforms, bounding boxes and geometry containers, with real maths.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public class GeometryObject : APIObject
    {
    }

    public abstract partial class Curve : GeometryObject
    {
        public abstract XYZ GetEndPoint(int index);

        public XYZ get_EndPoint(int index)
        {
            return GetEndPoint(index);
        }

        public abstract double Length { get; }

        /// <summary>
        /// Every curve in this stub reports itself bound; Revit also has unbound curves, such as
        /// those from Line.CreateUnbound, for which IsBound is false.
        /// </summary>
        public virtual bool IsBound { get { return true; } }

        public virtual bool IsCyclic { get { return false; } }

        /// <summary>The point at a parameter; normalized parameters run from 0 at the start to 1 at the end.</summary>
        public abstract XYZ Evaluate(double parameter, bool normalized);

        public abstract Curve CreateTransformed(Transform transform);

        public virtual IList<XYZ> Tessellate()
        {
            List<XYZ> points = new List<XYZ>();
            // This stub always returns 17 points at equal steps of the normalized parameter, even
            // for a line; Revit tessellates to a tolerance and gives a line just its two end
            // points.
            for (int i = 0; i <= 16; i++) points.Add(Evaluate(i / 16.0, true));
            return points;
        }

        internal abstract XElement WriteXml();

        internal static Curve ReadXml(XElement x)
        {
            if (x.Name == "Arc")
            {
                return Arc.Create(Element.ReadXyz(x, "1"), Element.ReadXyz(x, "2"), Element.ReadXyz(x, "m"));
            }
            return Line.CreateBound(Element.ReadXyz(x, "1"), Element.ReadXyz(x, "2"));
        }
    }

    public partial class Line : Curve
    {
        private readonly XYZ start;
        private readonly XYZ end;

        private Line(XYZ start, XYZ end)
        {
            this.start = start;
            this.end = end;
        }

        public static Line CreateBound(XYZ start, XYZ end)
        {
            // This stub rejects only points closer than 1e-9 feet; Revit rejects any line shorter
            // than its short-curve tolerance, which is far larger.
            if (start.DistanceTo(end) < 1e-9) throw new Autodesk.Revit.Exceptions.ArgumentException("The points are too close.");
            return new Line(start, end);
        }

        public override XYZ GetEndPoint(int index) { return index == 0 ? start : end; }
        public override double Length { get { return start.DistanceTo(end); } }
        public XYZ Direction { get { return (end - start).Normalize(); } }
        public XYZ Origin { get { return start; } }

        public override XYZ Evaluate(double parameter, bool normalized)
        {
            double t = normalized ? parameter : parameter / Length;
            return start + (end - start) * t;
        }

        public override Curve CreateTransformed(Transform transform)
        {
            return new Line(transform.OfPoint(start), transform.OfPoint(end));
        }

        internal override XElement WriteXml()
        {
            XElement x = new XElement("Line");
            Element.AddXyz(x, start, "1");
            Element.AddXyz(x, end, "2");
            return x;
        }
    }

    public partial class Arc : Curve
    {
        private readonly XYZ start;
        private readonly XYZ end;
        private readonly XYZ middle;

        private Arc(XYZ start, XYZ end, XYZ pointOnArc)
        {
            this.start = start;
            this.end = end;
            middle = pointOnArc;
            // circumcentre of the three points
            XYZ a = start - pointOnArc, b = end - pointOnArc;
            XYZ axb = a.CrossProduct(b);
            double d = 2 * axb.DotProduct(axb);
            if (d < 1e-12) throw new Autodesk.Revit.Exceptions.ArgumentException("The points are on one line.");
            XYZ c = (b * a.DotProduct(a) - a * b.DotProduct(b)).CrossProduct(axb) / d;
            Center = pointOnArc + c;
            Radius = c.GetLength();
            Normal = axb.Normalize().Negate();
        }

        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            return new Arc(end0, end1, pointOnArc);
        }

        public XYZ Center { get; private set; }
        public double Radius { get; private set; }
        public XYZ Normal { get; private set; }

        public override XYZ GetEndPoint(int index) { return index == 0 ? start : end; }

        private double Sweep
        {
            get
            {
                XYZ s = start - Center, e = end - Center;
                return s.AngleOnPlaneTo(e, Normal);
            }
        }

        public override bool IsCyclic { get { return true; } }

        public override double Length { get { return Radius * Sweep; } }

        public override XYZ Evaluate(double parameter, bool normalized)
        {
            // In Revit an arc's raw parameter is an angle in radians; this stub reads it as a
            // length along the arc from the start, so a raw value of 2 on an arc of radius 4 gives
            // half a radian past the start.
            double angle = normalized ? parameter * Sweep : parameter / Radius;
            XYZ x = (start - Center).Normalize();
            XYZ y = Normal.CrossProduct(x);
            return Center + (x * Math.Cos(angle) + y * Math.Sin(angle)) * Radius;
        }

        public override Curve CreateTransformed(Transform transform)
        {
            return new Arc(transform.OfPoint(start), transform.OfPoint(end), transform.OfPoint(middle));
        }

        internal override XElement WriteXml()
        {
            XElement x = new XElement("Arc");
            Element.AddXyz(x, start, "1");
            Element.AddXyz(x, end, "2");
            Element.AddXyz(x, middle, "m");
            return x;
        }
    }

    public class Transform : APIObject
    {
        public Transform(Transform source)
        {
            Origin = source.Origin; BasisX = source.BasisX; BasisY = source.BasisY; BasisZ = source.BasisZ;
        }

        private Transform() { }

        public static Transform Identity
        {
            get { return new Transform { Origin = XYZ.Zero, BasisX = XYZ.BasisX, BasisY = XYZ.BasisY, BasisZ = XYZ.BasisZ }; }
        }

        public static Transform CreateTranslation(XYZ vector)
        {
            Transform t = Identity;
            t.Origin = vector;
            return t;
        }

        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            XYZ u = axis.Normalize();
            Func<XYZ, XYZ> rot = v => v * Math.Cos(angle) + u.CrossProduct(v) * Math.Sin(angle) + u * (u.DotProduct(v) * (1 - Math.Cos(angle)));
            Transform t = new Transform { BasisX = rot(XYZ.BasisX), BasisY = rot(XYZ.BasisY), BasisZ = rot(XYZ.BasisZ) };
            t.Origin = origin - t.OfVector(origin);
            return t;
        }

        public XYZ Origin { get; set; }
        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }

        public XYZ OfVector(XYZ v)
        {
            return BasisX * v.X + BasisY * v.Y + BasisZ * v.Z;
        }

        public XYZ OfPoint(XYZ p)
        {
            return Origin + OfVector(p);
        }

        public Transform Inverse
        {
            get
            {
                // the basis is orthonormal: its inverse is its transpose
                Transform t = new Transform
                {
                    BasisX = new XYZ(BasisX.X, BasisY.X, BasisZ.X),
                    BasisY = new XYZ(BasisX.Y, BasisY.Y, BasisZ.Y),
                    BasisZ = new XYZ(BasisX.Z, BasisY.Z, BasisZ.Z),
                };
                // Transposing inverts only an orthonormal basis; Revit's Inverse also inverts
                // scaled transforms, such as those from Transform.ScaleBasis.
                t.Origin = t.OfVector(Origin).Negate();
                return t;
            }
        }

        public static Transform operator *(Transform a, Transform b)
        {
            return new Transform { Origin = a.OfPoint(b.Origin), BasisX = a.OfVector(b.BasisX), BasisY = a.OfVector(b.BasisY), BasisZ = a.OfVector(b.BasisZ) };
        }
    }

    public class BoundingBoxXYZ : APIObject
    {
        public BoundingBoxXYZ()
        {
            Min = XYZ.Zero;
            Max = XYZ.Zero;
            Transform = Transform.Identity;
        }

        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
        public Transform Transform { get; set; }
        public bool Enabled { get; set; }
    }

    public enum DetailLevels
    {
        Undefined = 0,
        Coarse,
        Medium,
        Fine,
    }

    public class Options : APIObject
    {
        public bool ComputeReferences { get; set; }
        public bool IncludeNonVisibleObjects { get; set; }
        public DetailLevels DetailLevel { get; set; }
        public View View { get; set; }
    }

    public class GeometryObjectArray : APIObject, IEnumerable
    {
        internal readonly List<GeometryObject> items = new List<GeometryObject>();

        public int Size { get { return items.Count; } }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        internal GeometryElement()
        {
            Objects = new GeometryObjectArray();
        }

        public GeometryObjectArray Objects { get; private set; }

        public IEnumerator<GeometryObject> GetEnumerator()
        {
            return Objects.items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>A solid with its volume; the stand-in keeps no faces.</summary>
    public partial class Solid : GeometryObject
    {
        internal Solid(double volume)
        {
            Volume = volume;
        }

        public double Volume { get; private set; }
    }

    public class GeometryInstance : GeometryObject
    {
        internal GeometryInstance(GeometryElement symbolGeometry)
        {
            SymbolGeometry = symbolGeometry;
        }

        public GeometryElement SymbolGeometry { get; private set; }

        public GeometryElement GetSymbolGeometry()
        {
            return SymbolGeometry;
        }
    }
}
