// Stand-in for Revit's API: drafting views, detail curves, text notes and their types, detail groups,
// arrays of copies and moving elements.
// - View-specific elements (detail curves, text notes) name their view in view="id"; deleting the view deletes them.
// - A text note keeps its text, its position (a <Point>), its width and its up direction; its type is a TextNoteType
//   (TEXT_SIZE in feet, TEXT_FONT); its horizontal alignment is its TEXT_ALIGN_HORZ parameter.
// - A group made by NewGroup gets a new GroupType and a LocationPoint at the middle of its members' extent; its
//   members name it in group="id" (deleting the group deletes them, as in Revit); a group's name is its type's.
//   A group whose members all belong to one view is owned by that view.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public enum TextAlignFlags
    {
        TEF_ALIGN_TOP = 0,
        TEF_ALIGN_LEFT = 64,
        TEF_ALIGN_CENTER = 128,
        TEF_ALIGN_RIGHT = 256,
        TEF_ALIGN_MIDDLE = 512,
        TEF_ALIGN_BOTTOM = 1024,
    }

    public class ViewDrafting : View
    {
        protected internal ViewDrafting()
        {
            viewType = ViewType.DraftingView;
        }
    }

    public class TextNoteType : ElementType
    {
        protected internal TextNoteType() { }

        internal override BuiltInCategory DefaultCategory { get { return BuiltInCategory.OST_TextNotes; } }
    }

    /// <summary>Shared by the view-specific elements of this file: the owner view and the group they belong to.</summary>
    internal static class ViewSpecific
    {
        internal static void Read(XElement x, out ElementId viewId, out ElementId groupId)
        {
            viewId = Element.ReadId(x, "view");
            groupId = Element.ReadId(x, "group");
        }

        internal static void Write(XElement x, ElementId viewId, ElementId groupId)
        {
            if (viewId != ElementId.InvalidElementId) x.Add(new XAttribute("view", viewId.IntegerValue));
            if (groupId != ElementId.InvalidElementId) x.Add(new XAttribute("group", groupId.IntegerValue));
        }
    }

    public class DetailCurve : CurveElement
    {
        internal ElementId viewId = ElementId.InvalidElementId;
        internal ElementId groupId = ElementId.InvalidElementId;

        protected internal DetailCurve() { }

        internal override BuiltInCategory DefaultCategory { get { return BuiltInCategory.OST_Lines; } }

        internal override ElementId OwnerView { get { return viewId; } }

        internal override void JoinGroup(ElementId id) { groupId = id; }

        internal override bool DependsOn(int id)
        {
            return viewId.IntegerValue == id || groupId.IntegerValue == id;
        }

        internal override void ReadXml(XElement x)
        {
            base.ReadXml(x);
            ViewSpecific.Read(x, out viewId, out groupId);
        }

        internal override XElement WriteXml()
        {
            XElement x = base.WriteXml();
            ViewSpecific.Write(x, viewId, groupId);
            return x;
        }
    }

    public class DetailLine : DetailCurve
    {
        protected internal DetailLine() { }
    }

    public class DetailArc : DetailCurve
    {
        protected internal DetailArc() { }
    }

    public class TextElement : Element
    {
        internal ElementId viewId = ElementId.InvalidElementId;
        internal ElementId groupId = ElementId.InvalidElementId;
        internal string text = "";
        internal double width;
        internal XYZ upDirection = XYZ.BasisY;

        protected internal TextElement() { }

        public string Text
        {
            get { return text; }
            set { CheckModifiable(); text = value ?? ""; }
        }

        public XYZ Coord
        {
            get { LocationPoint p = Location as LocationPoint; return p == null ? XYZ.Zero : p.Point; }
        }

        public double Width
        {
            get { return width; }
            set { CheckModifiable(); width = value; }
        }

        public XYZ UpDirection { get { return upDirection; } }

        internal override ElementId OwnerView { get { return viewId; } }

        internal override void JoinGroup(ElementId id) { groupId = id; }

        internal override bool DependsOn(int id)
        {
            return viewId.IntegerValue == id || groupId.IntegerValue == id;
        }

        internal override void ReadXml(XElement x)
        {
            base.ReadXml(x);
            ViewSpecific.Read(x, out viewId, out groupId);
            text = (string)x.Attribute("text") ?? "";
            width = D(x, "width");
            XElement up = x.Element("Up");
            upDirection = up == null ? XYZ.BasisY : ReadXyz(up, "");
        }

        internal override XElement WriteXml()
        {
            XElement x = base.WriteXml();
            ViewSpecific.Write(x, viewId, groupId);
            x.Add(new XAttribute("text", text), new XAttribute("width", width));
            x.Add(WriteXyz("Up", upDirection, ""));
            return x;
        }
    }

    public class TextNote : TextElement
    {
        protected internal TextNote() { }

        internal override BuiltInCategory DefaultCategory { get { return BuiltInCategory.OST_TextNotes; } }

        public TextNoteType TextNoteType
        {
            get { return ObjectType as TextNoteType; }
            set { ChangeTypeId(value.Id); }
        }
    }

    public partial class Element
    {
        /// <summary>The view a view-specific element is drawn in; invalid for model elements.</summary>
        public ElementId OwnerViewId
        {
            get { return OwnerView; }
        }

        internal virtual ElementId OwnerView
        {
            get
            {
                Group g = this as Group;
                if (g == null || g.members.Count == 0) return ElementId.InvalidElementId;
                List<ElementId> views = g.members.Select(m => Document.GetElement(m)).Where(m => m != null).Select(m => m.OwnerView).Distinct().ToList();
                return views.Count == 1 ? views[0] : ElementId.InvalidElementId;
            }
        }

        /// <summary>View-specific elements remember the group they were put in.</summary>
        internal virtual void JoinGroup(ElementId groupId) { }

        /// <summary>Points that span the element, for a group's extent.</summary>
        internal IEnumerable<XYZ> ExtentPoints()
        {
            LocationPoint p = Location as LocationPoint;
            if (p != null) yield return p.Point;
            LocationCurve c = Location as LocationCurve;
            if (c != null)
            {
                yield return c.Curve.GetEndPoint(0);
                yield return c.Curve.GetEndPoint(1);
            }
        }
    }

    public partial class Group
    {
        /// <summary>A group's name is its group type's.</summary>
        public override string Name
        {
            get { GroupType t = GroupType; return t == null ? base.Name : t.Name; }
            set { GroupType t = GroupType; if (t == null) base.Name = value; else t.Name = value; }
        }
    }

    public partial class FilteredElementCollector
    {
        public FilteredElementCollector OwnedByView(ElementId viewId)
        {
            return WherePasses(new OwnerViewFilter(viewId));
        }

        private class OwnerViewFilter : ElementQuickFilter
        {
            private readonly int viewId;

            internal OwnerViewFilter(ElementId viewId)
            {
                this.viewId = viewId.IntegerValue;
            }

            internal override bool Passes(Element e)
            {
                return e.OwnerView.IntegerValue == viewId;
            }
        }
    }

    public partial class Document
    {
        /// <summary>
        /// Copies the element count - 1 times, each copy one more translation further; returns the
        /// element itself and its copies, in that order.
        /// </summary>
        public ElementSet ArrayWithoutAssociate(Element element, int count, bool moveToEnd, XYZ translation)
        {
            CheckModifiable();
            ElementSet set = new ElementSet();
            set.Insert(element);
            for (int i = 1; i < count; i++)
            {
                Element copy = CopyElement(element);
                if (copy.Location != null) copy.Location.Move(translation * i);
                set.Insert(copy);
            }
            return set;
        }

        /// <summary>Moves the element; a group moves with its members.</summary>
        public bool Move(Element element, XYZ translation)
        {
            CheckModifiable();
            Group g = element as Group;
            if (g != null)
            {
                foreach (ElementId id in g.members)
                {
                    Element m = GetElement(id);
                    if (m != null && m.Location != null) m.Location.Move(translation);
                }
            }
            return element.Location != null && element.Location.Move(translation);
        }

        internal Element CopyElement(Element element)
        {
            XElement x = element.WriteXml();
            Element copy = CreateElement(element.GetType().Name);
            AddElement(copy);
            x.SetAttributeValue("id", copy.Id.IntegerValue);
            x.SetAttributeValue("uniqueId", Guid.NewGuid().ToString());
            x.SetAttributeValue("group", null);
            copy.ReadXml(x);
            return copy;
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Document
    {
        /// <summary>A new drafting view at 1:1 (Revit's default for drafting views), named "Drafting 1", "Drafting 2", ...</summary>
        public ViewDrafting NewViewDrafting()
        {
            ViewDrafting v = new ViewDrafting();
            v.scale = 1;
            document.AddElement(v);
            HashSet<string> names = new HashSet<string>(document.elements.Values.OfType<View>().Select(x => x.Name));
            int n = 1;
            while (names.Contains("Drafting " + n)) n++;
            v.Name = "Drafting " + n;
            return v;
        }

        /// <summary>A detail line or arc in the view; the view must be a 2D view (the curve is taken as it is).</summary>
        public DetailCurve NewDetailCurve(View view, Curve curve)
        {
            if (view == null || view.ViewType == ViewType.ThreeD) throw new Autodesk.Revit.Exceptions.ArgumentException("Detail curves need a 2D view.");
            DetailCurve d = curve is Line ? (DetailCurve)new DetailLine() : new DetailArc();
            d.categoryId = BuiltInCategory.OST_Lines;
            d.viewId = view.Id;
            d.Location = new LocationCurve(d, curve);
            return document.AddElement(d);
        }

        /// <summary>A text note of the first text note type (by id) in the view, with the horizontal alignment given.</summary>
        public TextNote NewTextNote(View view, XYZ origin, XYZ baseVec, XYZ upVec, double lineWidth, TextAlignFlags textAlign, string strText)
        {
            if (view == null) throw new Autodesk.Revit.Exceptions.ArgumentException("A text note needs a view.");
            TextNoteType type = document.elements.Values.OfType<TextNoteType>().FirstOrDefault();
            TextNote t = new TextNote();
            t.categoryId = BuiltInCategory.OST_TextNotes;
            t.viewId = view.Id;
            t.text = strText ?? "";
            t.width = lineWidth;
            t.upDirection = upVec;
            t.Location = new LocationPoint(t, origin, 0);
            if (type != null) t.typeId = type.Id;
            document.AddElement(t);
            int horizontal = (int)textAlign & ((int)TextAlignFlags.TEF_ALIGN_LEFT | (int)TextAlignFlags.TEF_ALIGN_CENTER | (int)TextAlignFlags.TEF_ALIGN_RIGHT);
            t.AddParameter("Horizontal Align", BuiltInParameter.TEXT_ALIGN_HORZ, ParameterType.Integer, StorageType.Integer, false).Load(horizontal == 0 ? (int)TextAlignFlags.TEF_ALIGN_LEFT : horizontal);
            return t;
        }

        /// <summary>Groups the elements under a new group type; the group stands at the middle of their extent.</summary>
        public Group NewGroup(ElementSet elements)
        {
            List<Element> members = elements.Cast<Element>().Distinct().ToList();
            if (members.Count == 0) throw new Autodesk.Revit.Exceptions.ArgumentException("A group needs members.");
            GroupType type = new GroupType();
            document.AddElement(type);
            HashSet<string> names = new HashSet<string>(document.elements.Values.OfType<GroupType>().Where(x => x != type).Select(x => x.Name));
            int n = 1;
            while (names.Contains("Group " + n)) n++;
            type.Name = "Group " + n;
            Group g = new Group();
            g.typeId = type.Id;
            document.AddElement(g);
            g.members = members.Select(m => m.Id).ToList();
            List<XYZ> points = members.SelectMany(m => m.ExtentPoints()).ToList();
            XYZ middle = points.Count == 0 ? XYZ.Zero : new XYZ((points.Min(p => p.X) + points.Max(p => p.X)) / 2, (points.Min(p => p.Y) + points.Max(p => p.Y)) / 2, 0);
            g.Location = new LocationPoint(g, middle, 0);
            foreach (Element m in members) m.JoinGroup(g.Id);
            return g;
        }
    }
}

namespace Autodesk.Revit.UI
{
    using Autodesk.Revit.DB;

    public partial class UIDocument
    {
        /// <summary>The application of the document, with this document active.</summary>
        public UIApplication Application
        {
            get { return new UIApplication(Document.Application) { ActiveUIDocument = this }; }
        }
    }
}
