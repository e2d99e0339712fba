// Stand-in for Revit's API: ElementSet and ElementArray.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ElementSet : APIObject, IEnumerable
    {
        internal readonly List<Element> items = new List<Element>();

        public int Size { get { return items.Count; } }
        public bool IsEmpty { get { return items.Count == 0; } }

        public bool Insert(Element element)
        {
            if (Contains(element)) return false;
            items.Add(element);
            return true;
        }

        public bool Erase(Element element)
        {
            return items.RemoveAll(e => e.Id == element.Id) > 0;
        }

        public bool Contains(Element element)
        {
            return items.Exists(e => e.Id == element.Id);
        }

        public void Clear()
        {
            items.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public ElementSetIterator ForwardIterator()
        {
            return new ElementSetIterator(items);
        }
    }

    public class ElementSetIterator : IEnumerator
    {
        private readonly List<Element> items;
        private int index = -1;

        internal ElementSetIterator(List<Element> items)
        {
            this.items = items;
        }

        public object Current { get { return items[index]; } }
        public bool MoveNext() { return ++index < items.Count; }
        public void Reset() { index = -1; }
    }

    public class ElementArray : APIObject, IEnumerable
    {
        internal readonly List<Element> items = new List<Element>();

        public int Size { get { return items.Count; } }
        public bool IsEmpty { get { return items.Count == 0; } }
        public Element get_Item(int index) { return items[index]; }
        [System.Runtime.CompilerServices.IndexerName("Items")]
        public Element this[int index] { get { return items[index]; } }
        public void Append(Element element) { items.Add(element); }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
