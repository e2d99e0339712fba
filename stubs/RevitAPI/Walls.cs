// Stand-in for Revit's API: host objects, wall types with compound structures, and walls. A wall's volume
// per material is its layers' widths times its length and its height ("Unconnected Height").
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Wall types keep a list of layers that the model file stores as Layer nodes; a wall reaches
    /// its type through its type id and derives its width, length, area, volume and per-material
    /// volume from those layers, its location curve and its WALL_USER_HEIGHT_PARAM value. A
    /// CompoundStructure copies the layers both when built and in GetLayers, so editing one changes
    /// a type only when passed to SetCompoundStructure.
    /// </summary>
    public enum MaterialFunctionAssignment
    {
        None = 0,
        Structure = 1,
        Substrate = 2,
        Insulation = 3,
        Finish1 = 4,
        Finish2 = 5,
        Membrane = 100,
        StructuralDeck = 200,
    }

    public class CompoundStructureLayer
    {
        public CompoundStructureLayer()
        {
            MaterialId = ElementId.InvalidElementId;
        }

        public CompoundStructureLayer(double width, MaterialFunctionAssignment function, ElementId materialId)
        {
            Width = width;
            Function = function;
            MaterialId = materialId;
        }

        public double Width { get; set; }
        public MaterialFunctionAssignment Function { get; set; }
        public ElementId MaterialId { get; set; }
    }

    public partial class CompoundStructure
    {
        private readonly List<CompoundStructureLayer> layers;

        internal CompoundStructure(IEnumerable<CompoundStructureLayer> layers)
        {
            this.layers = layers.Select(l => new CompoundStructureLayer(l.Width, l.Function, l.MaterialId)).ToList();
        }

        /// <summary>A copy of the layers, exterior first.</summary>
        public IList<CompoundStructureLayer> GetLayers()
        {
            return layers.Select(l => new CompoundStructureLayer(l.Width, l.Function, l.MaterialId)).ToList();
        }

        public int LayerCount { get { return layers.Count; } }

        public double GetWidth()
        {
            return layers.Sum(l => l.Width);
        }

        public void SetLayerWidth(int index, double width) { layers[index].Width = width; }
        public void SetLayerFunction(int index, MaterialFunctionAssignment function) { layers[index].Function = function; }
        public ElementId GetMaterialId(int index) { return layers[index].MaterialId; }
        public void SetMaterialId(int index, ElementId materialId) { layers[index].MaterialId = materialId; }
    }

    /// <summary>A type with layers; the model file lists them as Layer nodes (function, material id, width in feet).</summary>
    public class HostObjAttributes : ElementType
    {
        internal List<CompoundStructureLayer> layers = new List<CompoundStructureLayer>();

        protected internal HostObjAttributes() { }

        public CompoundStructure GetCompoundStructure()
        {
            return layers.Count == 0 ? null : new CompoundStructure(layers);
        }

        public void SetCompoundStructure(CompoundStructure structure)
        {
            CheckModifiable();
            layers = structure.GetLayers().ToList();
        }

        internal override void ReadXml(XElement x)
        {
            base.ReadXml(x);
            layers = x.Elements("Layer").Select(l => new CompoundStructureLayer(
                D(l, "width"),
                (MaterialFunctionAssignment)System.Enum.Parse(typeof(MaterialFunctionAssignment), (string)l.Attribute("function") ?? "Structure"),
                ReadId(l, "material"))).ToList();
        }

        internal override XElement WriteXml()
        {
            XElement x = base.WriteXml();
            foreach (CompoundStructureLayer l in layers)
            {
                x.Add(new XElement("Layer", new XAttribute("function", l.Function.ToString()), new XAttribute("material", l.MaterialId.IntegerValue), new XAttribute("width", l.Width)));
            }
            return x;
        }
    }

    public enum WallKind
    {
        Unknown = -1,
        Basic = 0,
        Curtain = 1,
        Stacked = 2,
    }

    public partial class WallType : HostObjAttributes
    {
        internal WallKind kind = WallKind.Basic;

        protected internal WallType() { }

        public WallKind Kind { get { return kind; } }

        public double Width { get { return layers.Sum(l => l.Width); } }

        internal override BuiltInCategory DefaultCategory { get { return BuiltInCategory.OST_Walls; } }

        internal override void ReadXml(XElement x)
        {
            base.ReadXml(x);
            kind = (WallKind)System.Enum.Parse(typeof(WallKind), (string)x.Attribute("kind") ?? "Basic");
        }

        internal override XElement WriteXml()
        {
            XElement x = base.WriteXml();
            if (kind != WallKind.Basic) x.Add(new XAttribute("kind", kind.ToString()));
            return x;
        }
    }

    public class HostObject : Element
    {
        protected internal HostObject() { }

        /// <summary>The family instances hosted by this element.</summary>
        public IList<ElementId> FindInserts(bool addRectOpenings, bool includeShadows, bool includeEmbeddedWalls, bool includeSharedEmbeddedInserts)
        {
            // All four flags are ignored in this stub, which returns only family instances whose
            // host is this element, unlike Revit, where the flags decide whether openings, shadows
            // and embedded walls are included.
            return Document.elements.Values.OfType<FamilyInstance>().Where(f => f.hostId == Id).Select(f => f.Id).ToList();
        }
    }

    public partial class Wall : HostObject
    {
        internal bool flipped;

        protected internal Wall() { }

        public WallType WallType
        {
            get { return Document.GetElement(typeId) as WallType; }
            set { ChangeTypeId(value.Id); }
        }

        public double Width { get { WallType t = WallType; return t == null ? 0 : t.Width; } }

        public bool Flipped { get { return flipped; } }

        public void flip()
        {
            CheckModifiable();
            flipped = !flipped;
        }

        /// <summary>The exterior side's direction: the location line's direction turned clockwise.</summary>
        public XYZ Orientation
        {
            get
            {
                LocationCurve lc = Location as LocationCurve;
                if (lc == null) return XYZ.BasisY;
                XYZ d = (lc.Curve.GetEndPoint(1) - lc.Curve.GetEndPoint(0)).Normalize();
                XYZ o = new XYZ(d.Y, -d.X, 0);
                return flipped ? o.Negate() : o;
            }
        }

        internal double CurveLength
        {
            get { LocationCurve lc = Location as LocationCurve; return lc == null ? 0 : lc.Curve.Length; }
        }

        internal double Height
        {
            get { Parameter p = parameterList.FirstOrDefault(q => q.Definition is InternalDefinition && ((InternalDefinition)q.Definition).BuiltInParameter == BuiltInParameter.WALL_USER_HEIGHT_PARAM); return p == null ? 0 : p.AsDouble(); }
        }

        public override double GetMaterialVolume(ElementId materialId)
        {
            WallType t = WallType;
            if (t == null) return 0;
            return t.layers.Where(l => l.MaterialId == materialId).Sum(l => l.Width) * CurveLength * Height;
        }

        public override GeometryElement get_Geometry(Options options)
        {
            GeometryElement g = new GeometryElement();
            // Options is ignored in this stub, unlike Revit, where it sets the detail level and
            // references; the result is always a single object built from width times length times
            // height.
            g.Objects.items.Add(Solid.OfWall(this, Width * CurveLength * Height));
            return g;
        }

        internal override void RefreshComputed()
        {
            SetComputed("Length", BuiltInParameter.CURVE_ELEM_LENGTH, ParameterType.Length, CurveLength);
            SetComputed("Area", BuiltInParameter.HOST_AREA_COMPUTED, ParameterType.Area, CurveLength * Height);
            SetComputed("Volume", BuiltInParameter.HOST_VOLUME_COMPUTED, ParameterType.Volume, Width * CurveLength * Height);
        }

        internal override BuiltInCategory DefaultCategory { get { return BuiltInCategory.OST_Walls; } }

        internal override void ReadXml(XElement x)
        {
            base.ReadXml(x);
            flipped = (bool?)x.Attribute("flipped") ?? false;
            joinDisallowed = ((string)x.Attribute("joinDisallowed") ?? "").Split(' ').Where(s => s.Length > 0).Select(int.Parse).ToList();
        }

        internal override XElement WriteXml()
        {
            XElement x = base.WriteXml();
            if (flipped) x.Add(new XAttribute("flipped", true));
            if (joinDisallowed.Count > 0) x.Add(new XAttribute("joinDisallowed", string.Join(" ", joinDisallowed)));
            return x;
        }
    }
}
