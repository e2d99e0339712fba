// Stand-in for Revit's API: floors and floor types, areas, phases, groups, outlines and the bounding-box filter, type
// duplication and a family instance's facing.
// - An element's creation phase is its "Phase Created" parameter (storage ElementId, a Phase element's id).
//   Document.Phases lists the Phase elements in id order; a room exists in its creation phase and after.
// - A group's model node lists its members (members="id id ..."); an element's Group is the group listing it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public class CeilingAndFloor : HostObject
    {
        protected internal CeilingAndFloor() { }
    }

    public class Floor : CeilingAndFloor
    {
        protected internal Floor() { }

        internal override BuiltInCategory DefaultCategory { get { return BuiltInCategory.OST_Floors; } }
    }

    public class FloorType : HostObjAttributes
    {
        protected internal FloorType() { }

        internal override void RefreshComputed()
        {
            // The system family the type belongs to, as Revit names it.
            SetComputed("Family Name", BuiltInParameter.ALL_MODEL_FAMILY_NAME, ParameterType.Text, "Floor", StorageType.String);
        }
    }

    public class Area : SpatialElement
    {
        protected internal Area() { }
    }

    public class Phase : Element
    {
        protected internal Phase() { }
    }

    public class PhaseArray : APIObject, IEnumerable
    {
        private readonly List<Phase> items;

        internal PhaseArray(List<Phase> items)
        {
            this.items = items;
        }

        public int Size { get { return items.Count; } }
        public bool IsEmpty { get { return items.Count == 0; } }
        public Phase get_Item(int index) { return items[index]; }

        [System.Runtime.CompilerServices.IndexerName("Items")]
        public Phase this[int index] { get { return items[index]; } }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class GroupType : ElementType
    {
        protected internal GroupType() { }
    }

    public partial class Group : Element
    {
        internal List<ElementId> members = new List<ElementId>();

        protected internal Group() { }

        public GroupType GroupType { get { return ObjectType as GroupType; } }

        public ElementArray Members
        {
            get
            {
                ElementArray a = new ElementArray();
                foreach (ElementId id in members)
                {
                    Element e = Document.GetElement(id);
                    if (e != null) a.Append(e);
                }
                return a;
            }
        }

        internal override void ReadXml(XElement x)
        {
            base.ReadXml(x);
            members = ReadIds(x, "members");
        }

        internal override XElement WriteXml()
        {
            XElement x = base.WriteXml();
            WriteIds(x, "members", members);
            return x;
        }
    }

    public class Outline : APIObject
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint)
        {
            MinimumPoint = new XYZ(Math.Min(minimumPoint.X, maximumPoint.X), Math.Min(minimumPoint.Y, maximumPoint.Y), Math.Min(minimumPoint.Z, maximumPoint.Z));
            MaximumPoint = new XYZ(Math.Max(minimumPoint.X, maximumPoint.X), Math.Max(minimumPoint.Y, maximumPoint.Y), Math.Max(minimumPoint.Z, maximumPoint.Z));
        }

        public XYZ MinimumPoint { get; private set; }
        public XYZ MaximumPoint { get; private set; }

        internal bool Intersects(XYZ min, XYZ max, double tolerance)
        {
            return min.X <= MaximumPoint.X + tolerance && max.X >= MinimumPoint.X - tolerance
                && min.Y <= MaximumPoint.Y + tolerance && max.Y >= MinimumPoint.Y - tolerance
                && min.Z <= MaximumPoint.Z + tolerance && max.Z >= MinimumPoint.Z - tolerance;
        }
    }

    /// <summary>Passes the elements whose bounding box (in model coordinates) meets the outline; elements without one fail.</summary>
    public class BoundingBoxIntersectsFilter : ElementQuickFilter
    {
        private readonly Outline outline;
        private readonly bool inverted;

        public BoundingBoxIntersectsFilter(Outline outline) : this(outline, false) { }

        public BoundingBoxIntersectsFilter(Outline outline, bool inverted)
        {
            this.outline = outline;
            this.inverted = inverted;
        }

        public double Tolerance { get; set; }

        internal override bool Passes(Element e)
        {
            BoundingBoxXYZ b = e.get_BoundingBox(null);
            if (b == null) return inverted;
            XYZ[] corners = new[] { b.Min.X, b.Max.X }.SelectMany(x => new[] { b.Min.Y, b.Max.Y }.SelectMany(y => new[] { b.Min.Z, b.Max.Z }.Select(z => b.Transform.OfPoint(new XYZ(x, y, z))))).ToArray();
            XYZ min = new XYZ(corners.Min(p => p.X), corners.Min(p => p.Y), corners.Min(p => p.Z));
            XYZ max = new XYZ(corners.Max(p => p.X), corners.Max(p => p.Y), corners.Max(p => p.Z));
            return outline.Intersects(min, max, Tolerance) != inverted;
        }
    }

    public partial class ElementType
    {
        /// <summary>A copy of the type, with a new id and the given name.</summary>
        public ElementType Duplicate(string name)
        {
            FamilySymbol symbol = this as FamilySymbol;
            if (string.IsNullOrEmpty(name) || Document.elements.Values.Any(e => e.GetType() == GetType() && e.Name == name
                && (symbol == null ? e.categoryId == categoryId : ((FamilySymbol)e).familyId == symbol.familyId)))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The name is empty or another type already has it: " + name);
            }
            XElement x = WriteXml();
            x.SetAttributeValue("name", name);
            x.SetAttributeValue("uniqueId", Guid.NewGuid().ToString());
            ElementType copy = (ElementType)Autodesk.Revit.DB.Document.CreateElement(GetType().Name);
            Document.AddElement(copy);
            x.SetAttributeValue("id", copy.Id.IntegerValue);
            copy.ReadXml(x);
            return copy;
        }

        /// <summary>The name of the type's family: a family symbol's family, else the system family's "Family Name".</summary>
        public string FamilyName
        {
            get
            {
                FamilySymbol symbol = this as FamilySymbol;
                if (symbol != null) return symbol.Family == null ? "" : symbol.Family.Name;
                Parameter p = get_Parameter(BuiltInParameter.ALL_MODEL_FAMILY_NAME);
                return p == null ? "" : p.AsString();
            }
        }

        /// <summary>The stand-in keeps no preview images: null, as Revit gives for a type without one.</summary>
        public System.Drawing.Bitmap GetPreviewImage(System.Drawing.Size size)
        {
            return null;
        }
    }

    public partial class FamilyInstance
    {
        /// <summary>The family's +Y direction placed by the instance's transform, reversed when the facing is flipped.</summary>
        public XYZ FacingOrientation
        {
            get { XYZ y = GetTransform().BasisY; return facingFlipped ? y.Negate() : y; }
        }
    }

    public partial class Element
    {
        /// <summary>The Phase element named by the "Phase Created" parameter.</summary>
        public Phase PhaseCreated
        {
            get
            {
                Parameter p = get_Parameter("Phase Created");
                return p == null || p.StorageType != StorageType.ElementId || Document == null ? null : Document.GetElement(p.AsElementId()) as Phase;
            }
        }

        /// <summary>The group that lists this element as a member.</summary>
        public Group Group
        {
            get { return Document == null ? null : Document.elements.Values.OfType<Group>().FirstOrDefault(g => g.members.Contains(Id)); }
        }

        internal static List<ElementId> ReadIds(XElement x, string attribute)
        {
            return ((string)x.Attribute(attribute) ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => new ElementId(int.Parse(s, CultureInfo.InvariantCulture))).ToList();
        }

        internal static void WriteIds(XElement x, string attribute, List<ElementId> ids)
        {
            if (ids.Count > 0) x.Add(new XAttribute(attribute, string.Join(" ", ids.Select(i => i.IntegerValue.ToString(CultureInfo.InvariantCulture)))));
        }

        /// <summary>The parts of an element's model node that the partial classes of the stand-in add.</summary>
        internal void ReadExtras(XElement x)
        {
            ReadEntities(x);
            ReadConnectors(x);
        }

        internal void WriteExtras(XElement x)
        {
            WriteEntities(x);
            WriteConnectors(x);
        }
    }

    public partial class Document
    {
        public PhaseArray Phases
        {
            get { return new PhaseArray(elements.Values.OfType<Phase>().ToList()); }
        }

        public Element GetElement(Reference reference)
        {
            return reference == null ? null : GetElement(reference.ElementId);
        }

        /// <summary>The room at the point that exists in the phase: created in it or in an earlier one.</summary>
        public Autodesk.Revit.DB.Architecture.Room GetRoomAtPoint(XYZ point, Phase phase)
        {
            List<Phase> order = Phases.Cast<Phase>().ToList();
            return elements.Values.OfType<Autodesk.Revit.DB.Architecture.Room>().FirstOrDefault(r =>
                r.Contains(point) && (phase == null || r.PhaseCreated == null || order.IndexOf(r.PhaseCreated) <= order.IndexOf(phase)));
        }
    }
}
