// Stand-in for Revit's API: MEP connectors, MEP curves (pipes, ducts, cable trays) and systems.
// - A MEP curve has one connector at each end of its location curve; the flow runs from the start (connector
//   In) to the end (connector Out), or the other way with the model file's flow="Backward", or both ways
//   (both connectors Bidirectional) with flow="Bidirectional".
// - Any other element (a family instance) has the connectors its model node lists:
//   <Connector x="" y="" z="" direction="In" pressureDrop="" />, x y z in the family's coordinates (the
//   instance's transform places them), direction a FlowDirectionType (default Bidirectional), pressureDrop
//   in internal units (default 0).
// - Rule for connections: two connectors of different elements are connected when their origins coincide
//   (within 1e-6 ft), except that a pipe placeholder connects only to the elements it was joined with
//   (MepPlaceholders.cs). AllRefs gives the connectors joined to a connector by that rule.
// - A MEP curve or family instance belongs to the MEP system its model node names with system="id".
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public enum FlowDirectionType
    {
        Bidirectional = 0,
        In = 1,
        Out = 2,
    }

    public class Connector : APIObject
    {
        internal const double Tolerance = 1e-6;

        internal Connector(Element owner, int index, XYZ origin, FlowDirectionType direction, double pressureDrop)
        {
            Owner = owner;
            Id = index;
            Origin = origin;
            Direction = direction;
            PressureDrop = pressureDrop;
        }

        public Element Owner { get; private set; }
        internal int Id { get; private set; }
        public XYZ Origin { get; private set; }
        public FlowDirectionType Direction { get; private set; }
        public double PressureDrop { get; private set; }

        public ConnectorManager ConnectorManager { get { return new ConnectorManager(Owner); } }

        /// <summary>The connectors of other elements at this connector's origin.</summary>
        public ConnectorSet AllRefs
        {
            get
            {
                ConnectorSet set = new ConnectorSet();
                if (Owner.Document == null) return set;
                foreach (Element e in Owner.Document.elements.Values)
                {
                    if (e == Owner || !MEPCurve.Joinable(Owner, e)) continue;
                    foreach (Connector c in e.GetConnectors())
                    {
                        if (c.Origin.IsAlmostEqualTo(Origin, Tolerance)) set.Insert(c);
                    }
                }
                return set;
            }
        }

        public bool IsConnected { get { return AllRefs.Size > 0; } }
    }

    public class ConnectorSet : APIObject, IEnumerable
    {
        private readonly List<Connector> items = new List<Connector>();

        public int Size { get { return items.Count; } }
        internal bool Insert(Connector connector)
        {
            items.Add(connector);
            return true;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class ConnectorManager : APIObject
    {
        internal ConnectorManager(Element owner)
        {
            Owner = owner;
        }

        internal Element Owner { get; private set; }

        public ConnectorSet Connectors
        {
            get
            {
                ConnectorSet set = new ConnectorSet();
                foreach (Connector c in Owner.GetConnectors()) set.Insert(c);
                return set;
            }
        }
    }

    public class MEPModel : APIObject
    {
        private readonly FamilyInstance owner;

        internal MEPModel(FamilyInstance owner)
        {
            this.owner = owner;
        }

        /// <summary>Null when the family instance has no connectors.</summary>
        public ConnectorManager ConnectorManager
        {
            get { return owner.connectorNodes.Count == 0 ? null : new ConnectorManager(owner); }
        }
    }

    public partial class FamilyInstance
    {
        public MEPModel MEPModel { get { return new MEPModel(this); } }
    }

    public class MEPSystem : Element
    {
        protected internal MEPSystem() { }

        /// <summary>The elements whose model node names this system.</summary>
        public ElementSet Elements
        {
            get
            {
                ElementSet set = new ElementSet();
                foreach (Element e in Document.elements.Values.Where(x => x.mepSystemId == Id)) set.Insert(e);
                return set;
            }
        }
    }

    public partial class MEPCurve : HostObject
    {
        internal FlowDirectionType startDirection = FlowDirectionType.In;

        protected internal MEPCurve() { }

        public ConnectorManager ConnectorManager { get { return new ConnectorManager(this); } }

        public MEPSystem MEPSystem { get { return Document.GetElement(mepSystemId) as MEPSystem; } }

        internal override IList<Connector> GetConnectors()
        {
            LocationCurve lc = Location as LocationCurve;
            if (lc == null) return new List<Connector>();
            FlowDirectionType endDirection = startDirection == FlowDirectionType.Bidirectional ? FlowDirectionType.Bidirectional
                : startDirection == FlowDirectionType.In ? FlowDirectionType.Out : FlowDirectionType.In;
            return new List<Connector>
            {
                new Connector(this, 0, lc.Curve.GetEndPoint(0), startDirection, 0),
                new Connector(this, 1, lc.Curve.GetEndPoint(1), endDirection, 0),
            };
        }

        internal override void ReadXml(XElement x)
        {
            base.ReadXml(x);
            string flow = (string)x.Attribute("flow") ?? "Forward";
            startDirection = flow == "Bidirectional" ? FlowDirectionType.Bidirectional : flow == "Backward" ? FlowDirectionType.Out : FlowDirectionType.In;
            ReadPlaceholder(x);
        }

        internal override XElement WriteXml()
        {
            XElement x = base.WriteXml();
            if (startDirection != FlowDirectionType.In) x.Add(new XAttribute("flow", startDirection == FlowDirectionType.Out ? "Backward" : "Bidirectional"));
            WritePlaceholder(x);
            return x;
        }
    }

    public partial class Element
    {
        internal List<XElement> connectorNodes = new List<XElement>();
        internal ElementId mepSystemId = ElementId.InvalidElementId;

        /// <summary>The connectors of the element: those its model node lists, placed by its transform.</summary>
        internal virtual IList<Connector> GetConnectors()
        {
            Instance instance = this as Instance;
            Transform t = instance == null ? Transform.Identity : instance.GetTransform();
            return connectorNodes.Select((c, i) => new Connector(this, i, t.OfPoint(ReadXyz(c, "")),
                (FlowDirectionType)System.Enum.Parse(typeof(FlowDirectionType), (string)c.Attribute("direction") ?? "Bidirectional"),
                D(c, "pressureDrop"))).ToList();
        }

        internal void ReadConnectors(XElement x)
        {
            connectorNodes = x.Elements("Connector").Select(c => new XElement(c)).ToList();
            mepSystemId = ReadId(x, "system");
        }

        internal void WriteConnectors(XElement x)
        {
            foreach (XElement c in connectorNodes) x.Add(new XElement(c));
            if (mepSystemId != ElementId.InvalidElementId) x.Add(new XAttribute("system", mepSystemId.IntegerValue.ToString(CultureInfo.InvariantCulture)));
        }
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public partial class Pipe : MEPCurve
    {
        protected internal Pipe() { }

        internal override BuiltInCategory DefaultCategory { get { return BuiltInCategory.OST_PipeCurves; } }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class Duct : MEPCurve
    {
        protected internal Duct() { }

        internal override BuiltInCategory DefaultCategory { get { return BuiltInCategory.OST_DuctCurves; } }
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public class CableTrayConduitBase : MEPCurve
    {
        protected internal CableTrayConduitBase() { }
    }

    public class CableTray : CableTrayConduitBase
    {
        protected internal CableTray() { }

        internal override BuiltInCategory DefaultCategory { get { return BuiltInCategory.OST_CableTray; } }
    }
}
