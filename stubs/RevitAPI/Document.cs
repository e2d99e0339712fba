// Stand-in for Revit's API: a document that holds its elements by id in memory, read from and saved to
// the stand-in's XML model file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;

[assembly: InternalsVisibleTo("RevitHost")]
[assembly: InternalsVisibleTo("ExtentionsSmartBrowser.Tests")]

namespace Autodesk.Revit.DB
{
    public partial class Document : APIObject
    {
        /// <summary>
        /// Elements are kept in a map keyed by their integer id, and nextId stays one past the
        /// largest id loaded or added. Load creates every element before reading any, so references
        /// between elements resolve in any file order. TakeSnapshot and Restore put the same
        /// element objects back from their saved XML to roll back. Opening a transaction is what
        /// makes the document modifiable.
        /// </summary>
        internal readonly SelElementSet selection = new SelElementSet();
        internal readonly Queue<object> picks = new Queue<object>();
        internal readonly SortedDictionary<int, Element> elements = new SortedDictionary<int, Element>();
        internal int nextId = 1;
        internal readonly Stack<TransactionBase> openTransactions = new Stack<TransactionBase>();

        internal Document(Application application)
        {
            Application = application;
            Settings = new Settings();
            Create = new Autodesk.Revit.Creation.Document(this);
            Title = "Project";
            PathName = "";
            DisplayUnitSystem = DisplayUnit.METRIC;
        }

        public Application Application { get; private set; }
        public Settings Settings { get; private set; }
        public Autodesk.Revit.Creation.Document Create { get; private set; }
        public string Title { get; private set; }
        public string PathName { get; private set; }
        public bool IsFamilyDocument { get; internal set; }
        public bool IsModifiable { get { return openTransactions.Count > 0; } }

        public ProjectInfo ProjectInformation
        {
            get { return elements.Values.OfType<ProjectInfo>().FirstOrDefault(); }
        }

        public View ActiveView
        {
            // The view with the lowest id, not the one open in the user interface as in Revit.
            get { return elements.Values.OfType<View>().FirstOrDefault(); }
        }

        public Element GetElement(ElementId id)
        {
            Element e;
            return id != null && elements.TryGetValue(id.IntegerValue, out e) ? e : null;
        }

        public Element GetElement(string uniqueId)
        {
            return elements.Values.FirstOrDefault(e => e.UniqueId == uniqueId);
        }

        public Element get_Element(ElementId id)
        {
            return GetElement(id);
        }

        public Element get_Element(string uniqueId)
        {
            return GetElement(uniqueId);
        }

        /// <summary>Deletes the element and what depends on it (its instances, its hosted elements).</summary>
        public ICollection<ElementId> Delete(ElementId id)
        {
            CheckModifiable();
            List<ElementId> deleted = new List<ElementId>();
            Queue<int> queue = new Queue<int>();
            if (elements.ContainsKey(id.IntegerValue)) queue.Enqueue(id.IntegerValue);
            while (queue.Count > 0)
            {
                int next = queue.Dequeue();
                Element e;
                if (!elements.TryGetValue(next, out e)) continue;
                elements.Remove(next);
                deleted.Add(e.Id);
                foreach (Element d in elements.Values.Where(x => x.typeId.IntegerValue == next || x.DependsOn(next)).ToList())
                {
                    queue.Enqueue(d.Id.IntegerValue);
                }
            }
            return deleted;
        }

        public ICollection<ElementId> Delete(Element element)
        {
            return Delete(element.Id);
        }

        public ICollection<ElementId> Delete(ICollection<ElementId> ids)
        {
            List<ElementId> deleted = new List<ElementId>();
            foreach (ElementId id in ids.ToList()) deleted.AddRange(Delete(id));
            return deleted;
        }

        /// <summary>
        /// Does nothing in this stub; Revit regenerates the model here.
        /// </summary>
        public void Regenerate()
        {
        }

        internal void CheckModifiable()
        {
            if (!IsModifiable) throw new Autodesk.Revit.Exceptions.ModificationOutsideTransactionException();
        }

        /// <summary>Adds a new element to the model, giving it the next free id.</summary>
        internal T AddElement<T>(T element) where T : Element
        {
            CheckModifiable();
            element.Document = this;
            element.Id = new ElementId(nextId++);
            if (element.UniqueId == null) element.UniqueId = Guid.NewGuid().ToString();
            elements[element.Id.IntegerValue] = element;
            ParameterBindings.ApplyTo(element);
            return element;
        }

        internal static Document Load(Application application, string path)
        {
            XElement root = XElement.Load(path);
            Document doc = new Document(application);
            doc.PathName = Path.GetFullPath(path);
            doc.Title = (string)root.Attribute("title") ?? Path.GetFileNameWithoutExtension(path);
            doc.IsFamilyDocument = (bool?)root.Attribute("family") ?? false;
            doc.DisplayUnitSystem = (string)root.Attribute("units") == "Imperial" ? DisplayUnit.IMPERIAL : DisplayUnit.METRIC;
            foreach (XElement x in root.Elements("Element"))
            {
                Element e = CreateElement((string)x.Attribute("class"));
                e.Document = doc;
                e.Id = Element.ReadId(x, "id");
                doc.elements[e.Id.IntegerValue] = e;
                doc.nextId = Math.Max(doc.nextId, e.Id.IntegerValue + 1);
            }
            foreach (XElement x in root.Elements("Element"))
            {
                doc.elements[Element.ReadId(x, "id").IntegerValue].ReadXml(x);
            }
            doc.ReadBindings(root);
            return doc;
        }

        internal static Element CreateElement(string className)
        {
            Type type = typeof(Element).Assembly.GetTypes().FirstOrDefault(t => t.Name == className && typeof(Element).IsAssignableFrom(t));
            if (type == null) throw new InvalidDataException("The model names an unknown element class: " + className);
            return (Element)Activator.CreateInstance(type, true);
        }

        internal XElement WriteXml()
        {
            XElement root = new XElement("Model", new XAttribute("title", Title));
            if (IsFamilyDocument) root.Add(new XAttribute("family", true));
            if (DisplayUnitSystem == DisplayUnit.IMPERIAL) root.Add(new XAttribute("units", "Imperial"));
            foreach (Element e in elements.Values) root.Add(e.WriteXml());
            WriteBindings(root);
            return root;
        }

        public void SaveAs(string path)
        {
            WriteXml().Save(path);
        }

        /// <summary>
        /// Ignores saveModified, closes nothing and returns true, unlike Revit, which closes the
        /// document.
        /// </summary>
        public bool Close(bool saveModified)
        {
            return true;
        }

        /// <summary>Each element's state as the model file has it, for rolling back and for updaters.</summary>
        internal Dictionary<int, Tuple<Element, XElement>> TakeSnapshot()
        {
            Dictionary<int, Tuple<Element, XElement>> snapshot = elements.ToDictionary(p => p.Key, p => Tuple.Create(p.Value, p.Value.WriteXml()));
            SnapshotBindings(snapshot);
            return snapshot;
        }

        internal void Restore(Dictionary<int, Tuple<Element, XElement>> snapshot, int savedNextId)
        {
            elements.Clear();
            foreach (KeyValuePair<int, Tuple<Element, XElement>> p in snapshot)
            {
                elements[p.Key] = p.Value.Item1;
            }
            foreach (KeyValuePair<int, Tuple<Element, XElement>> p in snapshot)
            {
                p.Value.Item1.ReadXml(p.Value.Item2);
            }
            nextId = savedNextId;
            RestoreBindings(snapshot);
        }
    }
}
