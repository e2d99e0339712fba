// Stand-in for Revit's API: parameter bindings (Document.ParameterBindings). Binding a definition to
// categories adds the parameter, without a value, to every element of those categories (instance binding) or
// to their element types (type binding); elements added later get it too. The document keeps its bindings and
// writes them into the model file under the model's root:
//   <Binding name="..." type="Length" kind="Instance" categories="OST_Walls OST_Doors" guid="..." group="PG_DATA" />
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public class Binding : APIObject
    {
        internal Binding() { }
    }

    public class ElementBinding : Binding
    {
        internal ElementBinding(CategorySet categories)
        {
            Categories = categories ?? new CategorySet();
        }

        public CategorySet Categories { get; set; }

        internal virtual bool Covers(Element e)
        {
            return !(e is ElementType) && Categories.Cast<Category>().Any(c => (int)c.BuiltInCategory == (int)e.categoryId);
        }
    }

    public class InstanceBinding : ElementBinding
    {
        public InstanceBinding() : base(null) { }

        public InstanceBinding(CategorySet categories) : base(categories) { }
    }

    public class TypeBinding : ElementBinding
    {
        public TypeBinding() : base(null) { }

        public TypeBinding(CategorySet categories) : base(categories) { }

        internal override bool Covers(Element e)
        {
            return e is ElementType && Categories.Cast<Category>().Any(c => (int)c.BuiltInCategory == (int)e.categoryId);
        }
    }

    public class DefinitionBindingMap : APIObject, IEnumerable
    {
        internal readonly Document document;
        internal readonly List<KeyValuePair<Definition, ElementBinding>> items = new List<KeyValuePair<Definition, ElementBinding>>();

        internal DefinitionBindingMap(Document document)
        {
            this.document = document;
        }

        public int Size { get { return items.Count; } }
        public bool IsEmpty { get { return items.Count == 0; } }

        private int IndexOf(Definition key)
        {
            ExternalDefinition ek = key as ExternalDefinition;
            return items.FindIndex(p => ek != null && p.Key is ExternalDefinition ? ((ExternalDefinition)p.Key).GUID == ek.GUID : p.Key.Name == key.Name);
        }

        public bool Contains(Definition key)
        {
            return key != null && IndexOf(key) >= 0;
        }

        public Binding get_Item(Definition key)
        {
            int i = key == null ? -1 : IndexOf(key);
            return i < 0 ? null : items[i].Value;
        }

        [IndexerName("Items")]
        public Binding this[Definition key] { get { return get_Item(key); } }

        /// <summary>Binds a definition that is not bound yet; false when it is.</summary>
        public bool Insert(Definition key, Binding item)
        {
            return Insert(key, item, key == null ? BuiltInParameterGroup.INVALID : key.ParameterGroup);
        }

        public bool Insert(Definition key, Binding item, BuiltInParameterGroup parameterGroup)
        {
            Check(key, item);
            if (IndexOf(key) >= 0) return false;
            document.CheckModifiable();
            if (parameterGroup != BuiltInParameterGroup.INVALID) key.ParameterGroup = parameterGroup;
            items.Add(new KeyValuePair<Definition, ElementBinding>(key, (ElementBinding)item));
            Apply(key, (ElementBinding)item);
            return true;
        }

        /// <summary>Binds a definition, replacing its binding; elements no longer covered lose the parameter.</summary>
        public bool ReInsert(Definition key, Binding item)
        {
            return ReInsert(key, item, key == null ? BuiltInParameterGroup.INVALID : key.ParameterGroup);
        }

        public bool ReInsert(Definition key, Binding item, BuiltInParameterGroup parameterGroup)
        {
            Check(key, item);
            document.CheckModifiable();
            int i = IndexOf(key);
            if (i >= 0) items.RemoveAt(i);
            if (parameterGroup != BuiltInParameterGroup.INVALID) key.ParameterGroup = parameterGroup;
            items.Add(new KeyValuePair<Definition, ElementBinding>(key, (ElementBinding)item));
            Apply(key, (ElementBinding)item);
            return true;
        }

        public bool Remove(Definition key)
        {
            int i = key == null ? -1 : IndexOf(key);
            if (i < 0) return false;
            document.CheckModifiable();
            Definition old = items[i].Key;
            items.RemoveAt(i);
            foreach (Element e in document.elements.Values) RemoveParameter(e, old.Name);
            return true;
        }

        public DefinitionBindingMapIterator ForwardIterator()
        {
            return new DefinitionBindingMapIterator(items);
        }

        public IEnumerator GetEnumerator()
        {
            return items.Select(p => p.Value).ToList().GetEnumerator();
        }

        private static void Check(Definition key, Binding item)
        {
            if (key == null || !(item is ElementBinding)) throw new Autodesk.Revit.Exceptions.ArgumentException("The definition or the binding is missing.");
        }

        private void Apply(Definition key, ElementBinding binding)
        {
            foreach (Element e in document.elements.Values)
            {
                if (binding.Covers(e)) AddParameter(e, key);
                else RemoveParameter(e, key.Name);
            }
        }

        /// <summary>Gives a newly added element the parameters bound to its category.</summary>
        internal void ApplyTo(Element e)
        {
            foreach (KeyValuePair<Definition, ElementBinding> p in items)
            {
                if (p.Value.Covers(e)) AddParameter(e, p.Key);
            }
        }

        private static void AddParameter(Element e, Definition key)
        {
            if (e.parameterList.Any(p => p.Definition.Name == key.Name)) return;
            Parameter added = new Parameter(e, key, Element.StorageOf(key.ParameterType), false);
            added.IsShared = key is ExternalDefinition;
            e.parameterList.Add(added);
        }

        private static void RemoveParameter(Element e, string name)
        {
            e.parameterList.RemoveAll(p => p.Definition.Name == name && !(p.Definition is InternalDefinition));
        }

        internal void WriteXml(XElement root)
        {
            foreach (KeyValuePair<Definition, ElementBinding> p in items)
            {
                XElement x = new XElement("Binding",
                    new XAttribute("name", p.Key.Name),
                    new XAttribute("type", p.Key.ParameterType),
                    new XAttribute("kind", p.Value is TypeBinding ? "Type" : "Instance"),
                    new XAttribute("categories", string.Join(" ", p.Value.Categories.Cast<Category>().Select(c => c.BuiltInCategory.ToString()))));
                ExternalDefinition ed = p.Key as ExternalDefinition;
                if (ed != null) x.Add(new XAttribute("guid", ed.GUID));
                if (p.Key.ParameterGroup != BuiltInParameterGroup.INVALID) x.Add(new XAttribute("group", p.Key.ParameterGroup));
                root.Add(x);
            }
        }

        internal void ReadXml(XElement root)
        {
            items.Clear();
            foreach (XElement x in root.Elements("Binding"))
            {
                string name = (string)x.Attribute("name");
                ParameterType type = (ParameterType)Enum.Parse(typeof(ParameterType), (string)x.Attribute("type") ?? "Text");
                string guid = (string)x.Attribute("guid");
                Definition d = guid == null ? new Definition(name, type) : new ExternalDefinition(name, type, new Guid(guid), null, true);
                string group = (string)x.Attribute("group");
                if (group != null) d.ParameterGroup = (BuiltInParameterGroup)Enum.Parse(typeof(BuiltInParameterGroup), group);
                CategorySet cats = new CategorySet();
                foreach (string c in ((string)x.Attribute("categories") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    cats.Insert(document.Settings.Categories.get_Item((BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), c)));
                }
                ElementBinding b = (string)x.Attribute("kind") == "Type" ? (ElementBinding)new TypeBinding(cats) : new InstanceBinding(cats);
                items.Add(new KeyValuePair<Definition, ElementBinding>(d, b));
            }
        }
    }

    public class BindingMap : DefinitionBindingMap
    {
        internal BindingMap(Document document) : base(document) { }
    }

    public class DefinitionBindingMapIterator : IEnumerator
    {
        private readonly List<KeyValuePair<Definition, ElementBinding>> items;
        private int index = -1;

        internal DefinitionBindingMapIterator(List<KeyValuePair<Definition, ElementBinding>> items)
        {
            this.items = items.ToList();
        }

        public Definition Key { get { return items[index].Key; } }
        public object Current { get { return items[index].Value; } }
        public bool MoveNext() { return ++index < items.Count; }
        public void Reset() { index = -1; }
    }

    public partial class Document
    {
        private BindingMap parameterBindings;
        private readonly ConditionalWeakTable<object, XElement> bindingSnapshots = new ConditionalWeakTable<object, XElement>();

        public BindingMap ParameterBindings
        {
            get { return parameterBindings ?? (parameterBindings = new BindingMap(this)); }
        }

        /// <summary>Reads the model file's bindings and gives the elements they cover the parameters they miss.</summary>
        internal void ReadBindings(XElement root)
        {
            ParameterBindings.ReadXml(root);
            foreach (Element e in elements.Values) ParameterBindings.ApplyTo(e);
        }

        internal void WriteBindings(XElement root)
        {
            ParameterBindings.WriteXml(root);
        }

        /// <summary>Keeps the bindings as they are with a transaction's snapshot, so that rolling back restores them.</summary>
        internal void SnapshotBindings(object snapshot)
        {
            XElement x = new XElement("Model");
            WriteBindings(x);
            bindingSnapshots.Add(snapshot, x);
        }

        internal void RestoreBindings(object snapshot)
        {
            XElement x;
            if (bindingSnapshots.TryGetValue(snapshot, out x)) ParameterBindings.ReadXml(x);
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Application
    {
        public InstanceBinding NewInstanceBinding(CategorySet categorySet)
        {
            return new InstanceBinding(categorySet);
        }

        public TypeBinding NewTypeBinding(CategorySet categorySet)
        {
            return new TypeBinding(categorySet);
        }
    }
}
