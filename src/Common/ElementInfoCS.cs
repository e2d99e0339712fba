/*
 * Wraps a Revit element together with the host, level, room and space it relates to, and gathers
 * static helpers for reading elements and their types, reading and writing parameter values, and
 * deleting elements. All constructors lead to the four-argument one. It builds the list of
 * documents to search: the given document or the element's own, then the linked ones. It passes
 * that list to InitalizeFieldsByGroups, which fills only the properties whose flag is among the
 * groups passed. Room and space lookups both take one point from GetPoint. Parameter reads fall
 * back from the instance to its type, while writes touch the instance parameter only.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    /// <summary>
    /// An element with the related data the browsers show (host, room, space, level), and the
    /// parameter helpers the add-in uses on any element.
    /// </summary>
    public class ElementInfoCS
    {
        /// <summary>
        /// Each group is its own power of two, so groups combine with | and InitalizeFieldsByGroups
        /// tests each one with &amp;.
        /// </summary>
        [Flags]
        public enum ElementFieldGroups
        {
            None = 0,
            /// <summary>
            /// Same value as None, so either name passes no group at all.
            /// </summary>
            none = None,
            Common = 1,
            Host = 2,
            Architectural = 4,
            Mechanical = 8,
            Cost = 16,
            Assembly = 32,
            /// <summary>
            /// 1 + 2 + 4 + 8 + 16 + 32 = 63, every group at once.
            /// </summary>
            All = Common | Host | Architectural | Mechanical | Cost | Assembly,
        }

        /// <summary>
        /// Leaves Element and every other property null; SetFullId and InitalizeFieldsByGroups need
        /// an element before they can run.
        /// </summary>
        public ElementInfoCS()
        {
        }

        /// <summary>
        /// Reads all groups at once, searching only the element's own document and no links.
        /// </summary>
        public ElementInfoCS(Element element)
            : this(element, true)
        {
        }

        /// <summary>
        /// With initializeFields the host, room and space data are read at once; otherwise
        /// InitalizeFieldsByGroups reads the groups a caller needs.
        /// </summary>
        public ElementInfoCS(Element element, bool initializeFields)
            : this(element, null, initializeFields, null)
        {
        }

        /// <summary>
        /// When initializeFields is false or the element is null, only Element is stored and the
        /// other properties stay null.
        /// </summary>
        public ElementInfoCS(Element element, Document document, bool initializeFields, List<LinkedDocumentInformation> linkedDocuments)
        {
            Element = element;
            if (initializeFields && element != null)
            {
                // This document goes first, and the order matters: GetRoom returns the room of the
                // first document that has one at the point.
                List<Document> documents = new List<Document> { document ?? element.Document };
                if (linkedDocuments != null)
                {
                    // Linked documents are searched after the main one, in the order given.
                    documents.AddRange(linkedDocuments.Select(l => l.document));
                }
                // Fields read here are always marked writable; a caller wanting read-only data
                // calls InitalizeFieldsByGroups itself with true.
                InitalizeFieldsByGroups(element, documents, false, ElementFieldGroups.All);
            }
        }

        public Element Element { get; private set; }
        public Element HostElement { get; private set; }
        public Space Space { get; private set; }
        public Room Room { get; private set; }
        public Level Level { get; private set; }
        /// <summary>
        /// Nothing in this class reads the flag; it is only carried for callers.
        /// </summary>
        public bool ReadOnly { get; set; }
        /// <summary>
        /// Stays null until SetFullId runs.
        /// </summary>
        public string FullId { get; private set; }

        public int HostID
        {
            // Without a host this gives the invalid element id's integer rather than 0, so callers
            // should compare against that value.
            get { return HostElement == null ? ElementId.InvalidElementId.IntegerValue : HostElement.Id.IntegerValue; }
        }

        public string SpaceNumber
        {
            // Gives an empty string, not null, when there is no space, unlike Category, which
            // gives null.
            get { return Space == null ? string.Empty : Space.Number; }
        }

        /// <summary>
        /// The name of the element's category.
        /// </summary>
        public string Category
        {
            get { return Element == null || Element.Category == null ? null : Element.Category.Name; }
        }

        /// <summary>
        /// The id that stays unique over the host and linked documents: document title and unique id.
        /// </summary>
        public void SetFullId()
        {
            // Needs Element to be set, or this throws. For a document titled Model it gives
            // "Model:" followed by the element's unique id.
            FullId = Element.Document.Title + ":" + Element.UniqueId;
        }

        public SpatialElement GetSpatialElement()
        {
            // The cast gives both operands of ?? one type; a space wins over a room, and the
            // result is null when neither is set.
            return (SpatialElement)Space ?? Room;
        }

        /// <summary>
        /// Element, ReadOnly and FullId are set whatever groups are passed; a property whose group
        /// is missing keeps its earlier value. Passing None therefore only refreshes those three.
        /// </summary>
        public void InitalizeFieldsByGroups(Element element, List<Document> documents, bool readOnly, ElementFieldGroups groups)
        {
            Element = element;
            ReadOnly = readOnly;
            // Runs before any group, so a null element throws here.
            SetFullId();
            if ((groups & ElementFieldGroups.Common) != 0)
            {
                Level = GetLevel(element);
            }
            if ((groups & ElementFieldGroups.Host) != 0)
            {
                FamilyInstance fi = element as FamilyInstance;
                // An element that is not a family instance clears HostElement to null rather than
                // leaving an older host.
                HostElement = fi == null ? null : fi.Host;
            }
            if ((groups & ElementFieldGroups.Architectural) != 0)
            {
                Room = GetRoom(element, documents);
            }
            if ((groups & ElementFieldGroups.Mechanical) != 0)
            {
                // The space is looked up in the element's own document only; the documents list is
                // used for rooms alone.
                Space = GetSpace(element, null);
            }
        }

        public static ElementInfoCS GetHostData(Element element)
        {
            // The constructor reads no group here, so only Element and HostElement are set;
            // FullId, Level, Room and Space stay null.
            return new ElementInfoCS(element, false) { HostElement = element is FamilyInstance ? ((FamilyInstance)element).Host : null };
        }

        public static Element GetElement(Document document, string uniqueId)
        {
            // A null or empty unique id gives null without querying the document.
            return string.IsNullOrEmpty(uniqueId) ? null : document.GetElement(uniqueId);
        }

        public static Element GetElement(Document document, ElementId id)
        {
            return id == null ? null : document.GetElement(id);
        }

        public static Element GetElement(Document document, int id)
        {
            // Any integer is wrapped without a check, so a missing id yields whatever the document
            // returns for it.
            return document.GetElement(new ElementId(id));
        }

        public static Element GetElementSelected(ExternalCommandData commandData)
        {
            // Gives null when nothing is selected, and the first element when several are.
            return commandData.Application.ActiveUIDocument.Selection.Elements.Cast<Element>().FirstOrDefault();
        }

        public static List<Element> GetElementsSelected(Document document)
        {
            // A new UIDocument wraps the document on every call; the list is a copy made at the
            // time of the call.
            return new UIDocument(document).Selection.Elements.Cast<Element>().ToList();
        }

        public static Element GetObjectTypeAsElement(Element element)
        {
            return element.Document.GetElement(element.GetTypeId());
        }

        public static ElementType GetObjectTypeAsElementType(Element element)
        {
            // Gives null when the type element is not an ElementType.
            return GetObjectTypeAsElement(element) as ElementType;
        }

        public static FamilyHostingBehavior GetFamilyHostingBehavior(FamilySymbol symbol)
        {
            // The hosting behaviour is read from the symbol's family, not the symbol. The boxed
            // integer is unboxed and then cast to the enum, and a missing value gives None.
            object value = GetParameterValue(symbol.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
            return value == null ? FamilyHostingBehavior.None : (FamilyHostingBehavior)(int)value;
        }

        /// <summary>
        /// Type name, family name, "family: type" and the space of the element.
        /// </summary>
        public static void GetFamilyAndTypeInfo(Element element, out string typeName, out string familyName, out string familyAndTypeName, out Space space)
        {
            Element type = GetObjectTypeAsElement(element);
            FamilySymbol symbol = type as FamilySymbol;
            // An element without a type element falls back to its own name.
            typeName = type == null ? element.Name : type.Name;
            // Without a family symbol, the category stands in as the family. For example, a wall
            // of type Generic - 200 gives familyName Walls and familyAndTypeName "Walls: Generic -
            // 200".
            familyName = symbol != null && symbol.Family != null ? symbol.Family.Name : (element.Category == null ? string.Empty : element.Category.Name);
            familyAndTypeName = familyName + ": " + typeName;
            // Searched in the element's own document only.
            space = GetSpace(element, null);
        }

        public static Level GetLevel(Element element)
        {
            // The element's own level wins. Otherwise a hosted instance takes its host's level,
            // for example a window in a wall takes the wall's level. Only one host step is taken.
            if (element.Level != null)
            {
                return element.Level;
            }
            FamilyInstance fi = element as FamilyInstance;
            if (fi != null && fi.Host != null)
            {
                return fi.Host.Level;
            }
            return null;
        }

        /// <summary>
        /// How deep the element is nested in other families (0 for a top-level element).
        /// </summary>
        public static int GetNestLevel(Element element)
        {
            int level = 0;
            FamilyInstance fi = element as FamilyInstance;
            // Each step up the SuperComponent chain adds one, and the loop stops at a top-level
            // instance or at a parent that is not a FamilyInstance. An instance nested in an
            // instance that sits in a top-level instance gives 2.
            while (fi != null && fi.SuperComponent != null)
            {
                level++;
                fi = fi.SuperComponent as FamilyInstance;
            }
            return level;
        }

        private static XYZ GetPoint(Element element)
        {
            // Point-located elements, such as most family instances, use their insertion point.
            LocationPoint lp = element.Location as LocationPoint;
            if (lp != null)
            {
                return lp.Point;
            }
            LocationCurve lc = element.Location as LocationCurve;
            if (lc != null)
            {
                // The normalized parameter 0.5 is the curve's midpoint: a wall from (0,0,0) to
                // (10,0,0) gives (5,0,0).
                return lc.Curve.Evaluate(0.5, true);
            }
            // Elements without a location (ceilings, floors) stand where the middle of their box is.
            BoundingBoxXYZ box = element.get_BoundingBox(null);
            // An element without a box gives null, which GetRoom and GetSpace both report as no
            // room or space.
            return box == null ? null : (box.Min + box.Max) / 2;
        }

        /// <summary>
        /// The room of the first document that has one at the element's location.
        /// </summary>
        public static Room GetRoom(Element element, List<Document> documents)
        {
            // A room is its own room, so no point lookup runs.
            Room room = element as Room;
            if (room != null)
            {
                return room;
            }
            XYZ point = GetPoint(element);
            if (point == null)
            {
                return null;
            }
            // The documents are queried lazily in list order, and the search stops at the first
            // room found. A null list searches just the element's document.
            return (documents ?? new List<Document> { element.Document }).Select(d => d.GetRoomAtPoint(point)).FirstOrDefault(r => r != null);
        }

        public static Space GetSpace(FamilyInstance familyInstance)
        {
            return GetSpace(familyInstance, null);
        }

        public static Space GetSpace(Element element, Definition definition)
        {
            // A space is its own space.
            Space space = element as Space;
            if (space != null)
            {
                return space;
            }
            XYZ point = GetPoint(element);
            // No point means no space, and null comes back.
            return point == null ? null : element.Document.GetSpaceAtPoint(point);
        }

        /// <summary>
        /// The instance parameter of that name, else the type's.
        /// </summary>
        public static Parameter GetParameter(Element element, string name)
        {
            // The instance parameter wins when both the instance and its type have one of that
            // name.
            Parameter p = element.get_Parameter(name);
            if (p == null)
            {
                Element type = GetObjectTypeAsElement(element);
                if (type != null)
                {
                    p = type.get_Parameter(name);
                }
            }
            return p;
        }

        public static Parameter GetParameter(Element element, BuiltInParameter builtInParameter)
        {
            // Same instance-then-type order as the name overload, by built-in id.
            Parameter p = element.get_Parameter(builtInParameter);
            if (p == null)
            {
                Element type = GetObjectTypeAsElement(element);
                if (type != null)
                {
                    p = type.get_Parameter(builtInParameter);
                }
            }
            return p;
        }

        /// <summary>
        /// The stored value by storage type (double, int, string or ElementId); null without a value.
        /// </summary>
        public static object GetParameterValue(Parameter parameter)
        {
            // A parameter without a value counts the same as a missing one.
            if (parameter == null || !parameter.HasValue)
            {
                return null;
            }
            // The result is boxed, so callers must unbox it by the same storage type, as
            // GetFamilyHostingBehavior does with int.
            switch (parameter.StorageType)
            {
                case StorageType.Double:
                    return parameter.AsDouble();
                case StorageType.Integer:
                    return parameter.AsInteger();
                case StorageType.ElementId:
                    return parameter.AsElementId();
                case StorageType.String:
                    return parameter.AsString();
                default:
                    return null;
            }
        }

        public static object GetParameterValue(Element element, BuiltInParameter builtInParameter)
        {
            return GetParameterValue(GetParameter(element, builtInParameter));
        }

        public static object GetParameterValue(Element element, string name)
        {
            return GetParameterValue(GetParameter(element, name));
        }

        public static double? GetParameterValueAsDoubleNullable(Parameter parameter)
        {
            if (parameter == null || !parameter.HasValue)
            {
                return null;
            }
            // Integers are widened, so a Yes/No of 1 gives 1.0; string and ElementId parameters
            // give null.
            if (parameter.StorageType == StorageType.Integer)
            {
                return parameter.AsInteger();
            }
            return parameter.StorageType == StorageType.Double ? parameter.AsDouble() : (double?)null;
        }

        public static double? GetParameterValueAsDoubleNullable(Element element, BuiltInParameter builtInParameter)
        {
            return GetParameterValueAsDoubleNullable(GetParameter(element, builtInParameter));
        }

        public static double GetParameterValueAsDoubleNotNullable(Element element, string name)
        {
            // A missing, empty or non-numeric parameter also gives 0.0, so a real zero cannot be
            // told apart from no value.
            return GetParameterValueAsDoubleNullable(GetParameter(element, name)) ?? 0.0;
        }

        public static double GetParameterValueAsDoubleNotNullable(Element element, BuiltInParameter builtInParameter)
        {
            return GetParameterValueAsDoubleNullable(GetParameter(element, builtInParameter)) ?? 0.0;
        }

        /// <summary>
        /// A Yes/No parameter's value; false when it is missing or empty.
        /// </summary>
        public static bool GetParameterValueAsBooleanNotNullable(Element element, string name)
        {
            Parameter p = GetParameter(element, name);
            // Any non-zero integer counts as true; a parameter with string or double storage
            // always gives false.
            return p != null && p.HasValue && p.StorageType == StorageType.Integer && p.AsInteger() != 0;
        }

        /// <summary>
        /// The value as text: strings as they are, other values as Revit shows them.
        /// </summary>
        public static string GetParameterValueString(Parameter parameter)
        {
            if (parameter == null)
            {
                return string.Empty;
            }
            // AsValueString gives the value formatted with its units, and a null from either call
            // becomes an empty string.
            return (parameter.StorageType == StorageType.String ? parameter.AsString() : parameter.AsValueString()) ?? string.Empty;
        }

        public static string GetParameterValueString(Element element, BuiltInParameter builtInParameter)
        {
            return GetParameterValueString(GetParameter(element, builtInParameter));
        }

        public static string GetParameterValueString(Element element, string name)
        {
            return GetParameterValueString(GetParameter(element, name));
        }

        /// <summary>
        /// Sets the value when the parameter exists and is writable; returns whether it was set.
        /// </summary>
        public static bool SetParameterValue(Parameter parameter, object value)
        {
            // A null value is refused rather than converted, and a read-only parameter is never
            // written.
            if (parameter == null || parameter.IsReadOnly || value == null)
            {
                return false;
            }
            switch (parameter.StorageType)
            {
                case StorageType.Double:
                    return parameter.Set(Convert.ToDouble(value));
                case StorageType.Integer:
                    // A bool becomes 1 or 0. Other values go through Convert.ToInt32, which
                    // rounds, so 2.6 is written as 3.
                    return parameter.Set(value is bool ? ((bool)value ? 1 : 0) : Convert.ToInt32(value));
                case StorageType.ElementId:
                    // Only an ElementId is accepted here; an integer id is refused with false.
                    return value is ElementId && parameter.Set((ElementId)value);
                case StorageType.String:
                    // Any value is written as its string form, for example 5 becomes "5".
                    return parameter.Set(Convert.ToString(value));
                default:
                    return false;
            }
        }

        /// <summary>
        /// Writes the element's own parameter only: an instance without it leaves its type as it was.
        /// </summary>
        public static bool SetParameterValue(Element element, BuiltInParameter builtInParameter, object value)
        {
            return SetParameterValue(element.get_Parameter(builtInParameter), value);
        }

        public static bool SetParameterValue(Element element, string name, object value)
        {
            // As with the built-in overload, there is no fallback to the type, unlike
            // GetParameter.
            return SetParameterValue(element.get_Parameter(name), value);
        }

        public static void ChangeTypeId(ref Element element, ElementId typeId)
        {
            // The element is fetched again by id after the type change, so the caller's reference
            // is the document's current object; that is why the reference is passed by ref.
            element.ChangeTypeId(typeId);
            element = element.Document.GetElement(element.Id);
        }

        public static void DeleteElement(Element element)
        {
            // Null elements and elements already gone from the document are skipped, so deleting
            // twice does nothing.
            if (element != null && element.Document.GetElement(element.Id) != null)
            {
                element.Document.Delete(element.Id);
            }
        }

        public static void DeleteElements(IEnumerable elements, Document document)
        {
            // The elements are copied into a list before any deletion. Entries that are already
            // gone when their turn comes, and null entries, are skipped by the check below.
            foreach (Element element in elements.Cast<Element>().ToList())
            {
                if (element != null && document.GetElement(element.Id) != null)
                {
                    document.Delete(element.Id);
                }
            }
        }
    }
}
