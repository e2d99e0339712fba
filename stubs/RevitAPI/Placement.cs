// Stand-in for Revit's API: family instances' hand orientation and type checks, read-only locations, roofs,
// the family-instance filter, editing a family as a family document and interactive placement at the host's
// queued pick points.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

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
    }

    public partial class Location
    {
        public bool IsReadOnly { get { return false; } }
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
