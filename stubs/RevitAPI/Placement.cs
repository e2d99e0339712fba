// Stand-in for Revit's API: placing, moving and rotating family instances, their hand orientation and type
// checks, joins at wall ends, roofs, the family-instance filter, editing a family as a family document and
// interactive placement at the host's queued pick points.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public partial class FamilyInstance
    {
        /// <summary>The family's +X direction placed by the instance's transform, reversed when the hand is flipped.</summary>
        public XYZ HandOrientation
        {
            get { XYZ x = GetTransform().BasisX; return handFlipped ? x.Negate() : x; }
        }

        public bool CanFlipHand { get { return true; } }

        public bool CanFlipFacing { get { return true; } }

        /// <summary>True when the instance may take another type (a nested, shared component may not).</summary>
        public bool CanHaveTypeAssigned()
        {
            return superComponentId == ElementId.InvalidElementId;
        }

        /// <summary>A type is valid when it is a type of the same category.</summary>
        public bool IsValidType(ElementId typeId)
        {
            FamilySymbol fs = Document.GetElement(typeId) as FamilySymbol;
            return fs != null && fs.Category != null && Category != null && fs.Category.Id == Category.Id;
        }

        internal void Place(FamilySymbol symbol, XYZ point, Element host, Level level)
        {
            typeId = symbol.Id;
            categoryId = symbol.categoryId;
            hostId = host == null ? ElementId.InvalidElementId : host.Id;
            levelId = level == null ? ElementId.InvalidElementId : level.Id;
            double rotation = 0;
            Wall wall = host as Wall;
            LocationCurve lc = wall == null ? null : wall.Location as LocationCurve;
            if (lc != null && lc.Curve is Line)
            {
                XYZ d = ((Line)lc.Curve).Direction;
                rotation = Math.Atan2(d.Y, d.X);
            }
            Location = new LocationPoint(this, point, rotation);
            // the parameters bound to the category, which AddElement could not know before the type was set
            Document.ParameterBindings.ApplyTo(this);
        }
    }

    public partial class Location
    {
        public bool IsReadOnly { get { return false; } }

        public virtual bool Rotate(Line axis, double angle)
        {
            return false;
        }
    }

    public partial class LocationPoint
    {
        /// <summary>Turns the point about the axis and adds the angle to the rotation (vertical axes turn the element).</summary>
        public override bool Rotate(Line axis, double angle)
        {
            owner.CheckModifiable();
            XYZ direction = axis.Direction;
            point = Transform.CreateRotationAtPoint(direction, angle, axis.Origin).OfPoint(point);
            rotation += direction.Z < 0 ? -angle : angle;
            return true;
        }
    }

    public partial class LocationCurve
    {
        /// <summary>The walls whose location curves end at this curve's end (0 start, 1 end).</summary>
        public ElementArray get_ElementsAtJoin(int end)
        {
            ElementArray array = new ElementArray();
            XYZ p = Curve.GetEndPoint(end);
            foreach (Wall w in owner.Document.elements.Values.OfType<Wall>())
            {
                LocationCurve other = w.Location as LocationCurve;
                if (w == owner || other == null) continue;
                if (other.Curve.GetEndPoint(0).DistanceTo(p) < 1e-6 || other.Curve.GetEndPoint(1).DistanceTo(p) < 1e-6) array.Append(w);
            }
            return array;
        }
    }

    public class RoofBase : HostObject
    {
        protected internal RoofBase() { }

        internal override BuiltInCategory DefaultCategory { get { return BuiltInCategory.OST_Roofs; } }
    }

    public class FootPrintRoof : RoofBase
    {
        protected internal FootPrintRoof() { }
    }

    /// <summary>Passes the family instances of one type.</summary>
    public class FamilyInstanceFilter : ElementQuickFilter
    {
        private readonly ElementId symbolId;

        public FamilyInstanceFilter(Document document, ElementId familySymbolId)
        {
            symbolId = familySymbolId;
        }

        internal override bool Passes(Element e)
        {
            return e is FamilyInstance && e.GetTypeId() == symbolId;
        }
    }

    public partial class Document
    {
        public void Move(Element element, XYZ translation)
        {
            CheckModifiable();
            if (element.Location != null) element.Location.Move(translation);
        }

        public void Rotate(Element element, Line axis, double angle)
        {
            CheckModifiable();
            if (element.Location != null) element.Location.Rotate(axis, angle);
        }

        /// <summary>The family as a family document of its own, holding the family and its types.</summary>
        public Document EditFamily(Family family)
        {
            if (IsFamilyDocument || family == null || family.IsInPlace) throw new Autodesk.Revit.Exceptions.ArgumentException("The family is not editable.");
            if (IsModifiable) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is in a transaction.");
            XElement root = new XElement("Model", new XAttribute("title", family.Name), new XAttribute("family", true));
            root.Add(family.WriteXml());
            foreach (FamilySymbol fs in family.Symbols) root.Add(fs.WriteXml());
            string path = Path.GetTempFileName();
            try
            {
                root.Save(path);
                Document familyDocument = Load(Application, path);
                familyDocument.PathName = "";
                return familyDocument;
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>The level at or below the height, else the lowest.</summary>
        internal Level LevelAt(double z)
        {
            var levels = elements.Values.OfType<Level>().OrderBy(l => l.Elevation).ToList();
            return levels.LastOrDefault(l => l.Elevation <= z + 1e-6) ?? levels.FirstOrDefault();
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Application
    {
        public Line NewLineUnbound(XYZ origin, XYZ direction)
        {
            return Line.CreateUnbound(origin, direction);
        }
    }

    public partial class Document
    {
        /// <summary>A level-based instance at the point.</summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType)
        {
            return NewFamilyInstance(location, symbol, null, level, structuralType);
        }

        /// <summary>An instance in the host (a wall for doors and windows) at the point.</summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, Level level, StructuralType structuralType)
        {
            if (symbol == null) throw new Autodesk.Revit.Exceptions.ArgumentException("The symbol is null.");
            FamilyInstance fi = new FamilyInstance();
            document.AddElement(fi);
            fi.Place(symbol, location, host, level);
            return fi;
        }
    }
}

namespace Autodesk.Revit.UI
{
    using Autodesk.Revit.DB;

    public partial class UIDocument
    {
        /// <summary>
        /// Places instances of the type at the host's queued pick points, each in a transaction of its own, as
        /// the user clicks in the view; wall-hosted types go into the wall the point lies in. None queued: the
        /// user cancelled.
        /// </summary>
        public void PromptForFamilyInstancePlacement(FamilySymbol familySymbol)
        {
            if (Document.IsModifiable) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is in a transaction.");
            if (!(Document.picks.Count > 0 && Document.picks.Peek() is XYZ)) throw new Autodesk.Revit.Exceptions.OperationCanceledException();
            while (Document.picks.Count > 0 && Document.picks.Peek() is XYZ)
            {
                XYZ point = (XYZ)Document.picks.Dequeue();
                Element host = null;
                if (familySymbol.Family != null && familySymbol.Family.Hosting == FamilyHostingBehavior.Wall)
                {
                    host = Document.elements.Values.OfType<Wall>().FirstOrDefault(w => w.Location is LocationCurve
                        && ((LocationCurve)w.Location).Curve.Project(new XYZ(point.X, point.Y, ((LocationCurve)w.Location).Curve.GetEndPoint(0).Z)).Distance <= w.Width / 2 + 1e-6);
                    if (host == null) continue;
                }
                Transaction t = new Transaction(Document, "Place " + familySymbol.Name);
                t.Start();
                Document.Create.NewFamilyInstance(point, familySymbol, host, host != null ? host.Level : Document.LevelAt(point.Z), Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                t.Commit();
            }
        }
    }
}
