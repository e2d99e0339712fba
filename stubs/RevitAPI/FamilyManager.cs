// Stand-in for Revit's API: a family document's family parameters and family types (Document.FamilyManager).
// The model file keeps them in one element of class FamilyTypeTable:
//   <FamilyParameter name=".." type="Length" instance="false" group="PG_GEOMETRY" formula=".."/>
//   <FamilyType name=".."><Value name=".." value=".."/></FamilyType>
// with the current type in its attribute "current". Values are internal units. A parameter with a formula takes
// its value, per type, from the formula (+ - * / ^, parentheses, log (base 10), ln, exp, sqrt, abs, numbers and
// the family's parameter names).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        /// <summary>The family's types and parameters; null in a project document.</summary>
        public FamilyManager FamilyManager
        {
            get { return IsFamilyDocument ? new FamilyManager(this) : null; }
        }
    }

    public class FamilyParameter : APIObject
    {
        internal FamilyParameter(Definition definition, bool isInstance)
        {
            Definition = definition;
            IsInstance = isInstance;
        }

        public Definition Definition { get; private set; }
        public bool IsInstance { get; private set; }
        public string Formula { get; internal set; }
        public bool IsDeterminedByFormula { get { return !string.IsNullOrEmpty(Formula); } }
        public StorageType StorageType { get { return Element.StorageOf(Definition.ParameterType); } }
    }

    public class FamilyType : APIObject
    {
        internal readonly FamilyTypeTable table;
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal FamilyType(FamilyTypeTable table, string name)
        {
            this.table = table;
            Name = name;
        }

        public string Name { get; internal set; }

        public bool HasValue(FamilyParameter parameter)
        {
            return parameter.IsDeterminedByFormula || values.ContainsKey(parameter.Definition.Name);
        }

        public double? AsDouble(FamilyParameter parameter)
        {
            if (parameter.IsDeterminedByFormula) return new FamilyFormula(table, this, parameter.Formula).Evaluate();
            object v;
            return values.TryGetValue(parameter.Definition.Name, out v) && v is double ? (double)v : (double?)null;
        }

        public int? AsInteger(FamilyParameter parameter)
        {
            object v;
            return values.TryGetValue(parameter.Definition.Name, out v) && v is int ? (int)v : (int?)null;
        }

        public string AsString(FamilyParameter parameter)
        {
            object v;
            return values.TryGetValue(parameter.Definition.Name, out v) ? v as string : null;
        }
    }

    public class FamilyTypeSet : APIObject, IEnumerable
    {
        private readonly List<FamilyType> items;

        internal FamilyTypeSet(List<FamilyType> items)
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

    public class FamilyManager : APIObject
    {
        private readonly Document document;

        internal FamilyManager(Document document)
        {
            this.document = document;
        }

        private FamilyTypeTable Table
        {
            get { return document.elements.Values.OfType<FamilyTypeTable>().FirstOrDefault(); }
        }

        /// <summary>The table to change; a family document without one gets one.</summary>
        private FamilyTypeTable WritableTable()
        {
            document.CheckModifiable();
            return Table ?? document.AddElement(new FamilyTypeTable());
        }

        public FamilyTypeSet Types
        {
            get { return new FamilyTypeSet(Table == null ? new List<FamilyType>() : Table.types.ToList()); }
        }

        public IList<FamilyParameter> GetParameters()
        {
            return Table == null ? new List<FamilyParameter>() : Table.parameters.ToList();
        }

        public IEnumerable Parameters
        {
            get { return GetParameters(); }
        }

        /// <summary>The type whose values Set and the formulas act on; setting it needs an open transaction.</summary>
        public FamilyType CurrentType
        {
            get { return Table == null ? null : Table.types.FirstOrDefault(t => t.Name == Table.currentType) ?? Table.types.FirstOrDefault(); }
            set
            {
                FamilyTypeTable table = WritableTable();
                if (value == null || !table.types.Contains(value))
                {
                    throw new Autodesk.Revit.Exceptions.ArgumentException("The type is not a type of this family.");
                }
                table.currentType = value.Name;
            }
        }

        public FamilyParameter get_Parameter(string name)
        {
            return Table == null ? null : Table.parameters.FirstOrDefault(p => p.Definition.Name == name);
        }

        public FamilyParameter AddParameter(string parameterName, BuiltInParameterGroup parameterGroup, ParameterType parameterType, bool isInstance)
        {
            FamilyTypeTable table = WritableTable();
            if (string.IsNullOrWhiteSpace(parameterName) || get_Parameter(parameterName) != null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The family already has a parameter named " + parameterName + ".");
            }
            Definition definition = new Definition(parameterName, parameterType);
            definition.ParameterGroup = parameterGroup;
            FamilyParameter parameter = new FamilyParameter(definition, isInstance);
            table.parameters.Add(parameter);
            return parameter;
        }

        public void Set(FamilyParameter familyParameter, double value) { Store(familyParameter, StorageType.Double, value); }
        public void Set(FamilyParameter familyParameter, int value) { Store(familyParameter, StorageType.Integer, value); }
        public void Set(FamilyParameter familyParameter, string value) { Store(familyParameter, StorageType.String, value); }

        private void Store(FamilyParameter familyParameter, StorageType storage, object value)
        {
            FamilyTypeTable table = WritableTable();
            if (familyParameter == null) throw new ArgumentNullException("familyParameter");
            if (familyParameter.StorageType != storage)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The value does not fit the parameter's storage type.");
            }
            if (familyParameter.IsDeterminedByFormula)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The parameter's value is determined by its formula.");
            }
            FamilyType type = CurrentType;
            if (type == null) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The family has no current type.");
            type.values[familyParameter.Definition.Name] = value;
        }

        /// <summary>A formula that does not parse, or names an unknown parameter, is refused; null or "" removes it.</summary>
        public void SetFormula(FamilyParameter familyParameter, string formula)
        {
            FamilyTypeTable table = WritableTable();
            if (familyParameter == null) throw new ArgumentNullException("familyParameter");
            if (!string.IsNullOrEmpty(formula))
            {
                if (familyParameter.StorageType != StorageType.Double && familyParameter.StorageType != StorageType.Integer)
                {
                    throw new Autodesk.Revit.Exceptions.ArgumentException("Only a numeric parameter can have a formula.");
                }
                // Units are never compared here, and the check runs with no type, so each plain
                // parameter counts as 1. Revit refuses a formula whose units do not fit the
                // parameter, with an inconsistent units error; this stub accepts it, so a length
                // parameter set to Width * Width passes.
                new FamilyFormula(table, null, formula).Check(familyParameter.Definition.Name);
            }
            familyParameter.Formula = string.IsNullOrEmpty(formula) ? null : formula;
        }
    }

    /// <summary>The model file's node of a family document's parameters and types.</summary>
    internal class FamilyTypeTable : Element
    {
        internal List<FamilyParameter> parameters = new List<FamilyParameter>();
        internal List<FamilyType> types = new List<FamilyType>();
        internal string currentType;

        internal FamilyTypeTable() { }

        internal override void ReadXml(XElement x)
        {
            base.ReadXml(x);
            currentType = (string)x.Attribute("current");
            parameters = new List<FamilyParameter>();
            foreach (XElement px in x.Elements("FamilyParameter"))
            {
                Definition d = new Definition((string)px.Attribute("name"), (ParameterType)Enum.Parse(typeof(ParameterType), (string)px.Attribute("type") ?? "Text"));
                string group = (string)px.Attribute("group");
                if (group != null) d.ParameterGroup = (BuiltInParameterGroup)Enum.Parse(typeof(BuiltInParameterGroup), group);
                FamilyParameter p = new FamilyParameter(d, (bool?)px.Attribute("instance") ?? false);
                p.Formula = (string)px.Attribute("formula");
                parameters.Add(p);
            }
            types = new List<FamilyType>();
            foreach (XElement tx in x.Elements("FamilyType"))
            {
                FamilyType t = new FamilyType(this, (string)tx.Attribute("name"));
                foreach (XElement vx in tx.Elements("Value"))
                {
                    string name = (string)vx.Attribute("name");
                    FamilyParameter p = parameters.FirstOrDefault(q => q.Definition.Name == name);
                    string v = (string)vx.Attribute("value");
                    if (p == null || v == null) continue;
                    switch (p.StorageType)
                    {
                        case StorageType.Double: t.values[name] = double.Parse(v, CultureInfo.InvariantCulture); break;
                        case StorageType.Integer: t.values[name] = int.Parse(v, CultureInfo.InvariantCulture); break;
                        case StorageType.String: t.values[name] = v; break;
                    }
                }
                types.Add(t);
            }
        }

        internal override XElement WriteXml()
        {
            XElement x = base.WriteXml();
            if (currentType != null) x.Add(new XAttribute("current", currentType));
            foreach (FamilyParameter p in parameters)
            {
                XElement px = new XElement("FamilyParameter", new XAttribute("name", p.Definition.Name),
                    new XAttribute("type", p.Definition.ParameterType.ToString()), new XAttribute("instance", p.IsInstance));
                if (p.Definition.ParameterGroup != BuiltInParameterGroup.INVALID) px.Add(new XAttribute("group", p.Definition.ParameterGroup.ToString()));
                if (p.Formula != null) px.Add(new XAttribute("formula", p.Formula));
                x.Add(px);
            }
            foreach (FamilyType t in types)
            {
                XElement tx = new XElement("FamilyType", new XAttribute("name", t.Name));
                foreach (KeyValuePair<string, object> v in t.values)
                {
                    string text = v.Value is double ? ((double)v.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(v.Value, CultureInfo.InvariantCulture);
                    tx.Add(new XElement("Value", new XAttribute("name", v.Key), new XAttribute("value", text)));
                }
                x.Add(tx);
            }
            return x;
        }
    }

    /// <summary>Reads and evaluates a family formula for one type (recursive descent; parameter names may hold spaces).</summary>
    internal class FamilyFormula
    {
        private readonly FamilyTypeTable table;
        private readonly FamilyType type;
        private readonly string text;
        private readonly HashSet<string> visiting;
        private int pos;

        internal FamilyFormula(FamilyTypeTable table, FamilyType type, string text, HashSet<string> visiting = null)
        {
            this.table = table;
            this.type = type;
            this.text = text;
            this.visiting = visiting ?? new HashSet<string>();
        }

        /// <summary>Parses the formula without values; throws when it is malformed or refers to itself.</summary>
        internal void Check(string owner)
        {
            visiting.Add(owner);
            Evaluate();
        }

        internal double Evaluate()
        {
            pos = 0;
            double v = Sum();
            Skip();
            if (pos < text.Length) throw Error();
            return v;
        }

        private double Sum()
        {
            double v = Product();
            while (true)
            {
                Skip();
                if (Take('+')) v += Product();
                else if (Take('-')) v -= Product();
                else return v;
            }
        }

        private double Product()
        {
            double v = Power();
            while (true)
            {
                Skip();
                if (Take('*')) v *= Power();
                else if (Take('/')) v /= Power();
                else return v;
            }
        }

        private double Power()
        {
            double v = Unary();
            Skip();
            return Take('^') ? Math.Pow(v, Power()) : v;
        }

        private double Unary()
        {
            Skip();
            if (Take('-')) return -Unary();
            if (Take('+')) return Unary();
            return Primary();
        }

        private double Primary()
        {
            Skip();
            if (Take('('))
            {
                double v = Sum();
                Skip();
                if (!Take(')')) throw Error();
                return v;
            }
            if (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
            {
                int start = pos;
                while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.')) pos++;
                if (pos < text.Length && (text[pos] == 'E' || text[pos] == 'e'))
                {
                    pos++;
                    if (pos < text.Length && (text[pos] == '+' || text[pos] == '-')) pos++;
                    while (pos < text.Length && char.IsDigit(text[pos])) pos++;
                }
                double number;
                if (!double.TryParse(text.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number)) throw Error();
                return number;
            }
            FamilyParameter parameter = table.parameters.Where(p => string.CompareOrdinal(text, pos, p.Definition.Name, 0, p.Definition.Name.Length) == 0)
                .OrderByDescending(p => p.Definition.Name.Length).FirstOrDefault();
            // This stub's formulas know only these five functions besides + - * / ^ and
            // parentheses. Revit's formulas also take functions such as sin, cos, round and if,
            // and comparisons and logic. Here any of those ends in an argument exception, so a
            // formula Revit accepts, such as if(Width > 1, 2, 3), is refused by SetFormula.
            string[] functions = { "log", "ln", "exp", "sqrt", "abs" };
            string function = functions.FirstOrDefault(f => string.CompareOrdinal(text, pos, f, 0, f.Length) == 0 && text.Substring(pos + f.Length).TrimStart().StartsWith("("));
            if (function != null && (parameter == null || parameter.Definition.Name.Length <= function.Length))
            {
                pos += function.Length;
                double a = Primary();
                switch (function)
                {
                    case "log": return Math.Log10(a);
                    case "ln": return Math.Log(a);
                    case "exp": return Math.Exp(a);
                    case "sqrt": return Math.Sqrt(a);
                    default: return Math.Abs(a);
                }
            }
            if (parameter == null) throw Error();
            pos += parameter.Definition.Name.Length;
            return Value(parameter);
        }

        private double Value(FamilyParameter parameter)
        {
            string name = parameter.Definition.Name;
            if (!visiting.Add(name)) throw new Autodesk.Revit.Exceptions.ArgumentException("The formula refers to itself through " + name + ".");
            try
            {
                if (parameter.IsDeterminedByFormula) return new FamilyFormula(table, type, parameter.Formula, visiting).Evaluate();
                if (type == null) return 1;
                object v;
                if (!type.values.TryGetValue(name, out v)) return 0;
                return v is double ? (double)v : v is int ? (int)v : 0;
            }
            finally
            {
                visiting.Remove(name);
            }
        }

        private void Skip()
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++;
        }

        private bool Take(char c)
        {
            if (pos < text.Length && text[pos] == c)
            {
                pos++;
                return true;
            }
            return false;
        }

        private Exception Error()
        {
            return new Autodesk.Revit.Exceptions.ArgumentException("The formula \"" + text + "\" is not valid at position " + pos + ".");
        }
    }
}
