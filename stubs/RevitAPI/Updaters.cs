// Stand-in for Revit's API: dynamic model updaters. A committed transaction calls each registered updater
// whose trigger matches the elements it added, changed or deleted.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Unlike Revit, this stub finds a transaction's changes by comparing each element's written
    /// XML with its state at the start of the transaction. Each registered updater with a matching
    /// trigger then runs once with the ids it matched.
    /// </summary>
    public enum ChangePriority
    {
        Annotations,
        DetailComponents,
        MEPFixtures,
        FloorsRoofsStructuralWalls,
        ViewsFamiliesSpotElevsTagsKeynotes,
        GridsLevelsReferencePlanes,
    }

    public class UpdaterId
    {
        public UpdaterId(AddInId addInId, Guid guid)
        {
            AddInId = addInId;
            Guid = guid;
        }

        public AddInId AddInId { get; private set; }
        public Guid Guid { get; private set; }

        public Guid GetGUID()
        {
            return Guid;
        }
    }

    public interface IUpdater
    {
        void Execute(UpdaterData data);
        string GetAdditionalInformation();
        ChangePriority GetChangePriority();
        UpdaterId GetUpdaterId();
        string GetUpdaterName();
    }

    public class ChangeType
    {
        internal enum Kind { Any, Addition, Deletion, Geometry, Parameter }

        internal readonly List<Kind> kinds;

        private ChangeType(IEnumerable<Kind> kinds)
        {
            this.kinds = kinds.ToList();
        }

        internal static ChangeType Of(Kind kind)
        {
            return new ChangeType(new[] { kind });
        }

        public static ChangeType ConcatenateChangeTypes(ChangeType a, ChangeType b)
        {
            return new ChangeType(a.kinds.Concat(b.kinds));
        }
    }

    public partial class Element
    {
        public static ChangeType GetChangeTypeAny() { return ChangeType.Of(ChangeType.Kind.Any); }
        public static ChangeType GetChangeTypeElementAddition() { return ChangeType.Of(ChangeType.Kind.Addition); }
        public static ChangeType GetChangeTypeElementDeletion() { return ChangeType.Of(ChangeType.Kind.Deletion); }
        public static ChangeType GetChangeTypeGeometry() { return ChangeType.Of(ChangeType.Kind.Geometry); }
        /// <summary>
        /// This stub ignores the parameter id, so the trigger fires on any change to the element's
        /// written XML. Revit fires it only when that parameter changes.
        /// </summary>
        public static ChangeType GetChangeTypeParameter(ElementId parameterId) { return ChangeType.Of(ChangeType.Kind.Parameter); }
    }

    public class UpdaterData
    {
        private readonly Document document;
        private readonly List<ElementId> added;
        private readonly List<ElementId> modified;
        private readonly List<ElementId> deleted;

        internal UpdaterData(Document document, List<ElementId> added, List<ElementId> modified, List<ElementId> deleted)
        {
            this.document = document;
            this.added = added;
            this.modified = modified;
            this.deleted = deleted;
        }

        public Document GetDocument() { return document; }
        public ICollection<ElementId> GetAddedElementIds() { return added; }
        public ICollection<ElementId> GetModifiedElementIds() { return modified; }
        public ICollection<ElementId> GetDeletedElementIds() { return deleted; }
    }

    public static partial class UpdaterRegistry
    {
        private class Trigger
        {
            public Guid Updater;
            public Document Document;
            public ElementFilter Filter;
            public ChangeType Change;
        }

        private static readonly List<IUpdater> updaters = new List<IUpdater>();
        private static readonly List<Trigger> triggers = new List<Trigger>();

        /// <summary>Revit forgets every updater when it closes; the host calls this after the add-ins' OnShutdown.</summary>
        internal static void Reset()
        {
            updaters.Clear();
            triggers.Clear();
        }

        public static void RegisterUpdater(IUpdater updater)
        {
            if (IsUpdaterRegistered(updater.GetUpdaterId())) throw new Autodesk.Revit.Exceptions.ArgumentException("The updater is already registered.");
            updaters.Add(updater);
        }

        public static void RegisterUpdater(IUpdater updater, bool isOptional)
        {
            RegisterUpdater(updater);
        }

        /// <summary>
        /// This stub ignores the document and registers the updater for every document. Revit
        /// registers it for the given document only.
        /// </summary>
        public static void RegisterUpdater(IUpdater updater, Document document)
        {
            RegisterUpdater(updater);
        }

        public static bool IsUpdaterRegistered(UpdaterId id)
        {
            return updaters.Any(u => u.GetUpdaterId().Guid == id.Guid);
        }

        public static void UnregisterUpdater(UpdaterId id)
        {
            updaters.RemoveAll(u => u.GetUpdaterId().Guid == id.Guid);
            triggers.RemoveAll(t => t.Updater == id.Guid);
        }

        public static void AddTrigger(UpdaterId id, ElementFilter filter, ChangeType change)
        {
            triggers.Add(new Trigger { Updater = id.Guid, Filter = filter, Change = change });
        }

        public static void AddTrigger(UpdaterId id, Document document, ElementFilter filter, ChangeType change)
        {
            triggers.Add(new Trigger { Updater = id.Guid, Document = document, Filter = filter, Change = change });
        }

        /// <summary>Compares the model with its state at the transaction's start and calls the matching updaters.</summary>
        internal static void Run(Document document, Dictionary<int, Tuple<Element, XElement>> before)
        {
            if (triggers.Count == 0) return;
            List<Element> added = document.elements.Values.Where(e => !before.ContainsKey(e.Id.IntegerValue)).ToList();
            List<Element> deleted = before.Values.Select(b => b.Item1).Where(e => !document.elements.ContainsKey(e.Id.IntegerValue)).ToList();
            List<Element> changed = document.elements.Values.Where(e => before.ContainsKey(e.Id.IntegerValue) && !XNode.DeepEquals(before[e.Id.IntegerValue].Item2, e.WriteXml())).ToList();
            // This stub runs updaters in the order they were registered and never reads
            // GetChangePriority. Revit orders their execution by change priority.
            foreach (IUpdater updater in updaters.ToList())
            {
                List<Trigger> mine = triggers.Where(t => t.Updater == updater.GetUpdaterId().Guid && (t.Document == null || t.Document == document)).ToList();
                Func<ChangeType.Kind, IEnumerable<Element>, List<ElementId>> match = (kind, list) => list
                    .Where(e => mine.Any(t => (t.Change.kinds.Contains(kind) || t.Change.kinds.Contains(ChangeType.Kind.Any)) && t.Filter.Passes(e)))
                    .Select(e => e.Id).ToList();
                List<ElementId> a = match(ChangeType.Kind.Addition, added);
                List<ElementId> d = match(ChangeType.Kind.Deletion, deleted);
                List<ElementId> m = match(ChangeType.Kind.Geometry, changed).Union(match(ChangeType.Kind.Parameter, changed)).ToList();
                if (a.Count + d.Count + m.Count > 0)
                {
                    updater.Execute(new UpdaterData(document, a, m, d));
                }
            }
        }
    }
}
