// Stand-in for Revit's API: XYZ and UV with real vector maths.
using System;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Immutable 3D and 2D vectors: every operation returns a new object and the operators forward
    /// to the named methods. Near-zero lengths use fixed tolerances, 1e-9 for zero length and
    /// default equality and 1e-12 in Normalize and AngleTo. ToString prints in invariant culture
    /// with up to nine decimals.
    /// </summary>
    public class XYZ
    {
        public static readonly XYZ Zero = new XYZ(0, 0, 0);
        public static readonly XYZ BasisX = new XYZ(1, 0, 0);
        public static readonly XYZ BasisY = new XYZ(0, 1, 0);
        public static readonly XYZ BasisZ = new XYZ(0, 0, 1);

        public XYZ() { }

        public XYZ(double x, double y, double z)
        {
            X = x; Y = y; Z = z;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }

        public double this[int index]
        {
            get { return index == 0 ? X : index == 1 ? Y : Z; }
        }

        public XYZ Add(XYZ o) { return new XYZ(X + o.X, Y + o.Y, Z + o.Z); }
        public XYZ Subtract(XYZ o) { return new XYZ(X - o.X, Y - o.Y, Z - o.Z); }
        public XYZ Multiply(double f) { return new XYZ(X * f, Y * f, Z * f); }
        public XYZ Divide(double f) { return new XYZ(X / f, Y / f, Z / f); }
        public XYZ Negate() { return new XYZ(-X, -Y, -Z); }
        public double DotProduct(XYZ o) { return X * o.X + Y * o.Y + Z * o.Z; }
        public XYZ CrossProduct(XYZ o) { return new XYZ(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X); }
        public double GetLength() { return Math.Sqrt(X * X + Y * Y + Z * Z); }
        public double DistanceTo(XYZ o) { return Subtract(o).GetLength(); }
        public bool IsZeroLength() { return GetLength() < 1e-9; }

        public XYZ Normalize()
        {
            double l = GetLength();
            return l < 1e-12 ? new XYZ(0, 0, 0) : Divide(l);
        }

        public bool IsAlmostEqualTo(XYZ o)
        {
            return IsAlmostEqualTo(o, 1e-9);
        }

        public bool IsAlmostEqualTo(XYZ o, double tolerance)
        {
            return DistanceTo(o) <= tolerance;
        }

        /// <summary>Angle between the vectors, from 0 to pi.</summary>
        public double AngleTo(XYZ o)
        {
            double d = GetLength() * o.GetLength();
            if (d < 1e-12) return 0;
            double c = Math.Max(-1, Math.Min(1, DotProduct(o) / d));
            return Math.Acos(c);
        }

        /// <summary>Counter-clockwise angle from this vector to the other, about the normal, from 0 to 2 pi.</summary>
        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            XYZ n = normal.Normalize();
            XYZ a = Subtract(n.Multiply(DotProduct(n)));
            XYZ b = right.Subtract(n.Multiply(right.DotProduct(n)));
            double angle = Math.Atan2(n.DotProduct(a.CrossProduct(b)), a.DotProduct(b));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        public static XYZ operator +(XYZ a, XYZ b) { return a.Add(b); }
        public static XYZ operator -(XYZ a, XYZ b) { return a.Subtract(b); }
        public static XYZ operator -(XYZ a) { return a.Negate(); }
        public static XYZ operator *(XYZ a, double f) { return a.Multiply(f); }
        public static XYZ operator *(double f, XYZ a) { return a.Multiply(f); }
        public static XYZ operator /(XYZ a, double f) { return a.Divide(f); }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.#########}, {1:0.#########}, {2:0.#########})", X, Y, Z);
        }
    }

    public class UV
    {
        public UV() { }

        public UV(double u, double v)
        {
            U = u; V = v;
        }

        public double U { get; private set; }
        public double V { get; private set; }

        public static UV operator +(UV a, UV b) { return new UV(a.U + b.U, a.V + b.V); }
        public static UV operator -(UV a, UV b) { return new UV(a.U - b.U, a.V - b.V); }
        public static UV operator *(UV a, double f) { return new UV(a.U * f, a.V * f); }
    }
}
