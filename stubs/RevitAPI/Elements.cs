// Stand-in for Revit's API: levels, materials, views, project information and the family classes.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Level : Element
    {
        private double elevation;

        protected internal Level() { }

        public double Elevation
        {
            get { return elevation; }
            set { CheckModifiable(); elevation = value; }
        }

        /// <summary>
        /// ProjectElevation returns the same value as Elevation in this stub, unlike Revit, where
        /// it is measured from the project origin and differs from Elevation when the level's
        /// elevation base is set elsewhere.
        /// </summary>
        public double ProjectElevation { get { return elevation; } }

        internal override BuiltInCategory DefaultCategory { get { return BuiltInCategory.OST_Levels; } }

        internal override void ReadXml(XElement x)
        {
            base.ReadXml(x);
            elevation = D(x, "elevation");
        }

        internal override XElement WriteXml()
        {
            XElement x = base.WriteXml();
            x.Add(new XAttribute("elevation", elevation));
            return x;
        }
    }

    public class Material : Element
    {
        protected internal Material() { }

        internal override BuiltInCategory DefaultCategory { get { return BuiltInCategory.OST_Materials; } }
    }

    /// <summary>The older API's generic material: a material with a unit weight (its "Unit weight" parameter, internal units).</summary>
    public class MaterialGeneric : Material
    {
        protected internal MaterialGeneric() { }

        public double UnitWeight
        {
            get
            {
                Parameter p = get_Parameter("Unit weight");
                return p == null ? 0 : p.AsDouble();
            }
        }
    }

    public class ProjectInfo : Element
    {
        protected internal ProjectInfo() { }

        /// <summary>The project's name: its "Project Name" parameter.</summary>
        public override string Name
        {
            get
            {
                Parameter p = get_Parameter("Project Name");
                return p == null ? base.Name : p.AsString();
            }
        }

        internal override BuiltInCategory DefaultCategory { get { return BuiltInCategory.OST_ProjectInformation; } }
    }

    public enum ViewType
    {
        Undefined = 0,
        FloorPlan,
        CeilingPlan,
        Elevation,
        ThreeD,
        Section,
        DraftingView,
        DrawingSheet,
        Schedule,
    }

    public partial class View : Element
    {
        protected internal View() { }

        internal ViewType viewType = ViewType.FloorPlan;
        internal int scale = 100;
        internal System.Collections.Generic.HashSet<int> hidden = new System.Collections.Generic.HashSet<int>();

        /// <summary>Hides the elements in this view (the model file keeps their ids in "hidden").</summary>
        public void Hide(ElementSet elements)
        {
            CheckModifiable();
            foreach (Element e in elements) hidden.Add(e.Id.IntegerValue);
        }

        public void Unhide(ElementSet elements)
        {
            CheckModifiable();
            foreach (Element e in elements) hidden.Remove(e.Id.IntegerValue);
        }

        public ViewType ViewType { get { return viewType; } }
        public string ViewName { get { return Name; } set { Name = value; } }
        /// <summary>
        /// Scale has no setter in this stub, unlike Revit, where a view's scale can be set.
        /// </summary>
        public int Scale { get { return scale; } }
        public Level GenLevel { get { return Level; } }

        internal override BuiltInCategory DefaultCategory { get { return BuiltInCategory.OST_Views; } }

        internal override void ReadXml(XElement x)
        {
            base.ReadXml(x);
            viewType = (ViewType)System.Enum.Parse(typeof(ViewType), (string)x.Attribute("viewType") ?? "FloorPlan");
            scale = (int?)x.Attribute("scale") ?? 100;
            string h = (string)x.Attribute("hidden");
            hidden = new System.Collections.Generic.HashSet<int>(string.IsNullOrEmpty(h) ? new int[0] : h.Split(',').Select(int.Parse));
            ReadCategoryVisibility(x);
        }

        internal override XElement WriteXml()
        {
            XElement x = base.WriteXml();
            x.Add(new XAttribute("viewType", viewType.ToString()), new XAttribute("scale", scale));
            if (hidden.Count > 0) x.Add(new XAttribute("hidden", string.Join(",", hidden.OrderBy(i => i))));
            WriteCategoryVisibility(x);
            return x;
        }
    }

    public class ViewPlan : View
    {
        protected internal ViewPlan() { }
    }

    public enum FamilyHostingBehavior
    {
        None = 0,
        Wall = 1,
        Floor = 2,
        Ceiling = 3,
        Roof = 4,
        Face = 5,
    }

    /// <summary>A loaded family; its hosting is its FAMILY_HOSTING_BEHAVIOR parameter.</summary>
    public class Family : Element
    {
        protected internal Family() { }

        public bool IsInPlace { get; internal set; }

        public bool IsEditable { get { return !IsInPlace; } }

        public FamilySymbolSet Symbols
        {
            get { return new FamilySymbolSet(Document.elements.Values.OfType<FamilySymbol>().Where(s => s.familyId == Id).ToList()); }
        }

        /// <summary>A family itself has no category, as in Revit; its types and instances have the family's category.</summary>
        public override Category Category { get { return null; } }

        internal FamilyHostingBehavior Hosting
        {
            get
            {
                Parameter p = get_Parameter(BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
                return p == null ? FamilyHostingBehavior.None : (FamilyHostingBehavior)p.AsInteger();
            }
        }

        internal override void ReadXml(XElement x)
        {
            base.ReadXml(x);
            IsInPlace = (bool?)x.Attribute("inPlace") ?? false;
        }

        internal override XElement WriteXml()
        {
            XElement x = base.WriteXml();
            if (IsInPlace) x.Add(new XAttribute("inPlace", true));
            return x;
        }
    }

    public class FamilySymbolSet : APIObject, IEnumerable
    {
        private readonly List<FamilySymbol> items;

        internal FamilySymbolSet(List<FamilySymbol> items)
        {
            this.items = items;
        }

        public int Size { get { return items.Count; } }
        public bool IsEmpty { get { return items.Count == 0; } }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class InsertableObject : ElementType
    {
        protected internal InsertableObject() { }
    }

    /// <summary>A family type; the model file names its family with the attribute "family".</summary>
    public class FamilySymbol : InsertableObject
    {
        internal ElementId familyId = ElementId.InvalidElementId;

        protected internal FamilySymbol() { }

        public Family Family { get { return Document.GetElement(familyId) as Family; } }

        internal override bool DependsOn(int id)
        {
            return familyId.IntegerValue == id;
        }

        internal override void ReadXml(XElement x)
        {
            base.ReadXml(x);
            familyId = ReadId(x, "family");
        }

        internal override XElement WriteXml()
        {
            XElement x = base.WriteXml();
            x.Add(new XAttribute("family", familyId.IntegerValue));
            return x;
        }
    }

    public class Instance : Element
    {
        protected internal Instance() { }

        public virtual Transform GetTransform()
        {
            LocationPoint lp = Location as LocationPoint;
            if (lp == null) return Transform.Identity;
            return Transform.CreateTranslation(lp.Point) * Transform.CreateRotationAtPoint(XYZ.BasisZ, lp.Rotation, XYZ.Zero);
        }
    }

    /// <summary>A placed family type; the model file names its host with the attribute "host".</summary>
    public partial class FamilyInstance : Instance
    {
        internal ElementId hostId = ElementId.InvalidElementId;
        internal bool handFlipped;
        internal bool facingFlipped;

        protected internal FamilyInstance() { }

        public FamilySymbol Symbol
        {
            get { return Document.GetElement(typeId) as FamilySymbol; }
            set { ChangeTypeId(value.Id); }
        }

        public Element Host { get { return Document.GetElement(hostId); } }

        /// <summary>The family instance this one is nested in (the model file's "superComponent").</summary>
        public Element SuperComponent { get { return Document.GetElement(superComponentId); } }

        internal ElementId superComponentId = ElementId.InvalidElementId;

        public bool HandFlipped { get { return handFlipped; } }
        public bool FacingFlipped { get { return facingFlipped; } }

        public bool flipHand()
        {
            CheckModifiable();
            handFlipped = !handFlipped;
            return true;
        }

        public bool flipFacing()
        {
            CheckModifiable();
            facingFlipped = !facingFlipped;
            return true;
        }

        internal override bool DependsOn(int id)
        {
            return hostId.IntegerValue == id || superComponentId.IntegerValue == id;
        }

        internal override void ReadXml(XElement x)
        {
            base.ReadXml(x);
            hostId = ReadId(x, "host");
            superComponentId = ReadId(x, "superComponent");
            handFlipped = (bool?)x.Attribute("handFlipped") ?? false;
            facingFlipped = (bool?)x.Attribute("facingFlipped") ?? false;
            workPlaneFlipped = (bool?)x.Attribute("workPlaneFlipped") ?? false;
        }

        internal override XElement WriteXml()
        {
            XElement x = base.WriteXml();
            if (hostId != ElementId.InvalidElementId) x.Add(new XAttribute("host", hostId.IntegerValue));
            if (superComponentId != ElementId.InvalidElementId) x.Add(new XAttribute("superComponent", superComponentId.IntegerValue));
            if (handFlipped) x.Add(new XAttribute("handFlipped", true));
            if (facingFlipped) x.Add(new XAttribute("facingFlipped", true));
            if (workPlaneFlipped) x.Add(new XAttribute("workPlaneFlipped", true));
            return x;
        }
    }

    public static class FamilyUtils
    {
        /// <summary>Wall-, floor-, ceiling- and roof-hosted families that are not in-place can become face-based.</summary>
        public static bool FamilyCanConvertToFaceHostBased(Document document, ElementId familyId)
        {
            Family family = document.GetElement(familyId) as Family;
            if (family == null || family.IsInPlace) return false;
            FamilyHostingBehavior h = family.Hosting;
            return h == FamilyHostingBehavior.Wall || h == FamilyHostingBehavior.Floor || h == FamilyHostingBehavior.Ceiling || h == FamilyHostingBehavior.Roof;
        }

        public static void ConvertFamilyToFaceHostBased(Document document, ElementId familyId)
        {
            if (!FamilyCanConvertToFaceHostBased(document, familyId)) throw new Autodesk.Revit.Exceptions.ArgumentException("The family cannot be converted to face-based.");
            Family family = (Family)document.GetElement(familyId);
            document.CheckModifiable();
            family.get_Parameter(BuiltInParameter.FAMILY_HOSTING_BEHAVIOR).Load((int)FamilyHostingBehavior.Face);
        }
    }
}
