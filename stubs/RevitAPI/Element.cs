// Stand-in for Revit's API: Element, ElementType and locations. Every element reads itself from and writes
// itself to one XML node of the model file; transactions use the same form to roll back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Element : APIObject
    {
        internal List<Parameter> parameterList = new List<Parameter>();
        internal BuiltInCategory categoryId = BuiltInCategory.INVALID;
        internal ElementId typeId = ElementId.InvalidElementId;
        internal ElementId levelId = ElementId.InvalidElementId;
        private string name = "";

        protected internal Element() { }

        public Document Document { get; internal set; }
        public ElementId Id { get; internal set; }
        public string UniqueId { get; internal set; }

        public virtual string Name
        {
            get { return name; }
            set { CheckModifiable(); name = value; }
        }

        public virtual Category Category
        {
            get { return categoryId == BuiltInCategory.INVALID || Document == null ? null : Document.Settings.Categories.get_Item(categoryId); }
        }

        public ElementId LevelId { get { return levelId; } }

        public virtual Level Level
        {
            get { return Document == null ? null : Document.GetElement(levelId) as Level; }
        }

        public Location Location { get; internal set; }

        public ElementType ObjectType
        {
            get { return Document.GetElement(typeId) as ElementType; }
        }

        public ElementId GetTypeId()
        {
            return typeId;
        }

        public virtual void ChangeTypeId(ElementId newTypeId)
        {
            CheckModifiable();
            typeId = newTypeId;
        }

        public ParameterSet Parameters
        {
            get { RefreshComputed(); return new ParameterSet(parameterList); }
        }

        public Parameter get_Parameter(string parameterName)
        {
            RefreshComputed();
            return parameterList.FirstOrDefault(p => p.Definition.Name == parameterName);
        }

        public Parameter LookupParameter(string parameterName)
        {
            return get_Parameter(parameterName);
        }

        /// <summary>A window's one Width and one Height answer to both built-in ids that Revit gives them.</summary>
        private static readonly Dictionary<BuiltInParameter, BuiltInParameter> windowSizes = new Dictionary<BuiltInParameter, BuiltInParameter>
        {
            { BuiltInParameter.FAMILY_WIDTH_PARAM, BuiltInParameter.WINDOW_WIDTH }, { BuiltInParameter.WINDOW_WIDTH, BuiltInParameter.FAMILY_WIDTH_PARAM },
            { BuiltInParameter.FAMILY_HEIGHT_PARAM, BuiltInParameter.WINDOW_HEIGHT }, { BuiltInParameter.WINDOW_HEIGHT, BuiltInParameter.FAMILY_HEIGHT_PARAM },
        };

        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            RefreshComputed();
            BuiltInParameter other;
            if (categoryId != BuiltInCategory.OST_Windows || !windowSizes.TryGetValue(parameterId, out other)) other = parameterId;
            return parameterList.FirstOrDefault(p => p.Definition is InternalDefinition
                && (((InternalDefinition)p.Definition).BuiltInParameter == parameterId || ((InternalDefinition)p.Definition).BuiltInParameter == other));
        }

        public Parameter get_Parameter(Definition definition)
        {
            return definition == null ? null : get_Parameter(definition.Name);
        }

        public virtual double GetMaterialVolume(Material material)
        {
            return material == null ? 0 : GetMaterialVolume(material.Id);
        }

        /// <summary>Elements without layers have no material volume in the stand-in.</summary>
        public virtual double GetMaterialVolume(ElementId materialId)
        {
            return 0;
        }

        public virtual BoundingBoxXYZ get_BoundingBox(View view)
        {
            return null;
        }

        public virtual GeometryElement get_Geometry(Options options)
        {
            return null;
        }

        /// <summary>True when deleting the element with this id deletes this element too.</summary>
        internal virtual bool DependsOn(int id)
        {
            return false;
        }

        /// <summary>Subclasses recompute the read-only values that follow from their geometry.</summary>
        internal virtual void RefreshComputed() { }

        internal void CheckModifiable()
        {
            if (Document != null) Document.CheckModifiable();
        }

        /// <summary>Adds a parameter or returns the one of that name.</summary>
        internal Parameter AddParameter(string parameterName, BuiltInParameter builtIn, ParameterType type, StorageType storage, bool readOnly)
        {
            Parameter p = parameterList.FirstOrDefault(x => x.Definition.Name == parameterName);
            if (p != null) return p;
            Definition d = builtIn == BuiltInParameter.INVALID ? new Definition(parameterName, type) : new InternalDefinition(parameterName, type, builtIn);
            p = new Parameter(this, d, storage, readOnly);
            parameterList.Add(p);
            return p;
        }

        /// <summary>Sets a read-only value that the stand-in computes, adding the parameter when it is missing.</summary>
        internal void SetComputed(string parameterName, BuiltInParameter builtIn, ParameterType type, double value)
        {
            AddParameter(parameterName, builtIn, type, StorageType.Double, true).Load(value);
        }

        internal static StorageType StorageOf(ParameterType type)
        {
            switch (type)
            {
                case ParameterType.Text:
                case ParameterType.URL:
                    return StorageType.String;
                case ParameterType.Integer:
                case ParameterType.YesNo:
                    return StorageType.Integer;
                case ParameterType.Material:
                case ParameterType.FamilyType:
                    return StorageType.ElementId;
                default:
                    return StorageType.Double;
            }
        }

        internal virtual void ReadXml(XElement x)
        {
            name = (string)x.Attribute("name") ?? "";
            UniqueId = (string)x.Attribute("uniqueId") ?? Guid.NewGuid().ToString();
            string cat = (string)x.Attribute("category");
            categoryId = cat == null ? DefaultCategory : (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), cat);
            typeId = ReadId(x, "type");
            levelId = ReadId(x, "level");
            Location = null;
            XElement point = x.Element("Point");
            if (point != null)
            {
                Location = new LocationPoint(this, ReadXyz(point, ""), D(point, "rotation"));
            }
            XElement curve = x.Element("Line") ?? x.Element("Arc");
            if (curve != null)
            {
                Location = new LocationCurve(this, Curve.ReadXml(curve));
            }
            parameterList = new List<Parameter>();
            foreach (XElement px in x.Elements("Param"))
            {
                ParameterType type = (ParameterType)Enum.Parse(typeof(ParameterType), (string)px.Attribute("type") ?? "Text");
                string storageText = (string)px.Attribute("storage");
                StorageType storage = storageText == null ? StorageOf(type) : (StorageType)Enum.Parse(typeof(StorageType), storageText);
                string bip = (string)px.Attribute("bip");
                BuiltInParameter builtIn = bip == null ? BuiltInParameter.INVALID : (BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), bip);
                Parameter p = AddParameter((string)px.Attribute("name"), builtIn, type, storage, (bool?)px.Attribute("readonly") ?? false);
                p.IsShared = (bool?)px.Attribute("shared") ?? false;
                string group = (string)px.Attribute("group");
                if (group != null) p.Definition.ParameterGroup = (BuiltInParameterGroup)Enum.Parse(typeof(BuiltInParameterGroup), group);
                string v = (string)px.Attribute("value");
                if (v != null)
                {
                    switch (storage)
                    {
                        case StorageType.Double: p.Load(double.Parse(v, CultureInfo.InvariantCulture)); break;
                        case StorageType.Integer: p.Load(int.Parse(v, CultureInfo.InvariantCulture)); break;
                        case StorageType.ElementId: p.Load(new ElementId(int.Parse(v, CultureInfo.InvariantCulture))); break;
                        default: p.Load(v); break;
                    }
                }
            }
            ReadExtras(x);
        }

        internal virtual XElement WriteXml()
        {
            XElement x = new XElement("Element",
                new XAttribute("id", Id.IntegerValue),
                new XAttribute("class", GetType().Name),
                new XAttribute("name", name ?? ""),
                new XAttribute("uniqueId", UniqueId ?? ""));
            if (categoryId != BuiltInCategory.INVALID) x.Add(new XAttribute("category", categoryId.ToString()));
            if (typeId != ElementId.InvalidElementId) x.Add(new XAttribute("type", typeId.IntegerValue));
            if (levelId != ElementId.InvalidElementId) x.Add(new XAttribute("level", levelId.IntegerValue));
            LocationPoint lp = Location as LocationPoint;
            if (lp != null)
            {
                XElement px = WriteXyz("Point", lp.Point, "");
                if (lp.Rotation != 0) px.Add(new XAttribute("rotation", lp.Rotation));
                x.Add(px);
            }
            LocationCurve lc = Location as LocationCurve;
            if (lc != null) x.Add(lc.Curve.WriteXml());
            foreach (Parameter p in parameterList)
            {
                XElement px = new XElement("Param", new XAttribute("name", p.Definition.Name));
                InternalDefinition d = p.Definition as InternalDefinition;
                if (d != null) px.Add(new XAttribute("bip", d.BuiltInParameter.ToString()));
                px.Add(new XAttribute("type", p.Definition.ParameterType.ToString()));
                if (p.StorageType != StorageOf(p.Definition.ParameterType)) px.Add(new XAttribute("storage", p.StorageType.ToString()));
                if (p.Definition.ParameterGroup != BuiltInParameterGroup.INVALID) px.Add(new XAttribute("group", p.Definition.ParameterGroup.ToString()));
                if (p.IsReadOnly) px.Add(new XAttribute("readonly", true));
                if (p.IsShared) px.Add(new XAttribute("shared", true));
                object v = p.RawValue;
                if (v != null)
                {
                    px.Add(new XAttribute("value", v is double ? ((double)v).ToString("R", CultureInfo.InvariantCulture) : v.ToString()));
                }
                x.Add(px);
            }
            WriteExtras(x);
            return x;
        }

        /// <summary>The category an element of this class has when the model file names none.</summary>
        internal virtual BuiltInCategory DefaultCategory { get { return BuiltInCategory.INVALID; } }

        internal static ElementId ReadId(XElement x, string attribute)
        {
            XAttribute a = x.Attribute(attribute);
            return a == null ? ElementId.InvalidElementId : new ElementId(int.Parse(a.Value, CultureInfo.InvariantCulture));
        }

        internal static double D(XElement x, string attribute)
        {
            XAttribute a = x.Attribute(attribute);
            return a == null ? 0 : double.Parse(a.Value, CultureInfo.InvariantCulture);
        }

        internal static XYZ ReadXyz(XElement x, string suffix)
        {
            return new XYZ(D(x, "x" + suffix), D(x, "y" + suffix), D(x, "z" + suffix));
        }

        internal static XElement WriteXyz(string nodeName, XYZ p, string suffix)
        {
            XElement x = new XElement(nodeName);
            AddXyz(x, p, suffix);
            return x;
        }

        internal static void AddXyz(XElement x, XYZ p, string suffix)
        {
            x.Add(new XAttribute("x" + suffix, p.X), new XAttribute("y" + suffix, p.Y), new XAttribute("z" + suffix, p.Z));
        }
    }

    public partial class ElementType : Element
    {
        protected internal ElementType() { }
    }

    public partial class Location : APIObject
    {
        internal Element owner;

        public virtual bool Move(XYZ translation)
        {
            return false;
        }
    }

    public partial class LocationPoint : Location
    {
        private XYZ point;
        private double rotation;

        internal LocationPoint(Element owner, XYZ point, double rotation)
        {
            this.owner = owner;
            this.point = point;
            this.rotation = rotation;
        }

        public XYZ Point
        {
            get { return point; }
            set { owner.CheckModifiable(); point = value; }
        }

        public double Rotation { get { return rotation; } }

        public override bool Move(XYZ translation)
        {
            Point = point + translation;
            return true;
        }
    }

    public partial class LocationCurve : Location
    {
        private Curve curve;

        internal LocationCurve(Element owner, Curve curve)
        {
            this.owner = owner;
            this.curve = curve;
        }

        public Curve Curve
        {
            get { return curve; }
            set { owner.CheckModifiable(); curve = value; }
        }

        public override bool Move(XYZ translation)
        {
            System.Action followJoined = JoinedEndsFollowing(translation);
            Curve = curve.CreateTransformed(Transform.CreateTranslation(translation));
            followJoined();
            return true;
        }
    }
}
