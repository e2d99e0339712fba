// Stand-in for Revit's API: planes, sketch planes and model curves (model lines). A sketch plane's model
// node holds its plane (<Plane ox oy oz nx ny nz />); a model curve's node holds its curve (Line or Arc) and
// its sketch plane's id (sketchPlane="id").
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public class Plane : APIObject
    {
        public Plane(XYZ normal, XYZ origin)
        {
            if (normal.IsZeroLength()) throw new Autodesk.Revit.Exceptions.ArgumentException("The normal is zero.");
            Normal = normal.Normalize();
            Origin = origin;
            XYZ helper = System.Math.Abs(Normal.Z) < 0.9 ? XYZ.BasisZ : XYZ.BasisX;
            XVec = helper.CrossProduct(Normal).Normalize();
            YVec = Normal.CrossProduct(XVec);
        }

        public XYZ Normal { get; private set; }
        public XYZ Origin { get; private set; }
        public XYZ XVec { get; private set; }
        public XYZ YVec { get; private set; }
    }

    public class SketchPlane : Element
    {
        protected internal SketchPlane() { }

        public Plane GetPlane()
        {
            return Plane;
        }

        public Plane Plane { get; internal set; }

        internal override void ReadXml(XElement x)
        {
            base.ReadXml(x);
            XElement p = x.Element("Plane");
            Plane = p == null ? new Plane(XYZ.BasisZ, XYZ.Zero) : new Plane(ReadXyz(p, "n"), new XYZ(D(p, "ox"), D(p, "oy"), D(p, "oz")));
        }

        internal override XElement WriteXml()
        {
            XElement x = base.WriteXml();
            XElement p = new XElement("Plane", new XAttribute("ox", Plane.Origin.X), new XAttribute("oy", Plane.Origin.Y), new XAttribute("oz", Plane.Origin.Z));
            AddXyz(p, Plane.Normal, "n");
            x.Add(p);
            return x;
        }
    }

    public class CurveElement : Element
    {
        protected internal CurveElement() { }

        public Curve GeometryCurve
        {
            get { LocationCurve lc = Location as LocationCurve; return lc == null ? null : lc.Curve; }
        }
    }

    public class ModelCurve : CurveElement
    {
        internal ElementId sketchPlaneId = ElementId.InvalidElementId;

        protected internal ModelCurve() { }

        public SketchPlane SketchPlane { get { return Document.GetElement(sketchPlaneId) as SketchPlane; } }

        internal override BuiltInCategory DefaultCategory { get { return BuiltInCategory.OST_Lines; } }

        internal override void ReadXml(XElement x)
        {
            base.ReadXml(x);
            sketchPlaneId = ReadId(x, "sketchPlane");
        }

        internal override XElement WriteXml()
        {
            XElement x = base.WriteXml();
            if (sketchPlaneId != ElementId.InvalidElementId) x.Add(new XAttribute("sketchPlane", sketchPlaneId.IntegerValue));
            return x;
        }
    }

    public class ModelLine : ModelCurve
    {
        protected internal ModelLine() { }
    }

    public class ModelArc : ModelCurve
    {
        protected internal ModelArc() { }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Application
    {
        public Plane NewPlane(XYZ normal, XYZ origin)
        {
            return new Plane(normal, origin);
        }
    }

    public partial class Document
    {
        public SketchPlane NewSketchPlane(Plane plane)
        {
            SketchPlane s = new SketchPlane { Plane = plane };
            return document.AddElement(s);
        }

        /// <summary>A model line or arc on the sketch plane; the curve must lie in the plane.</summary>
        public ModelCurve NewModelCurve(Curve curve, SketchPlane sketchPlane)
        {
            Plane p = sketchPlane.GetPlane();
            foreach (XYZ point in curve.Tessellate())
            {
                if (System.Math.Abs((point - p.Origin).DotProduct(p.Normal)) > 1e-6) throw new Autodesk.Revit.Exceptions.ArgumentException("The curve is not in the sketch plane.");
            }
            // Every curve other than a Line becomes a ModelArc in this stub, unlike Revit, which
            // returns a ModelEllipse, ModelNurbSpline or ModelHermiteSpline for those kinds of
            // curve.
            ModelCurve m = curve is Line ? (ModelCurve)new ModelLine() : new ModelArc();
            m.categoryId = BuiltInCategory.OST_Lines;
            m.sketchPlaneId = sketchPlane.Id;
            m.Location = new LocationCurve(m, curve);
            return document.AddElement(m);
        }
    }
}
