// Stand-in for Revit's API: parameters that store their value by storage type, definitions and parameter sets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    public enum StorageType
    {
        None = 0,
        Integer,
        Double,
        String,
        ElementId,
    }

    public enum BuiltInParameterGroup
    {
        INVALID = -1,
        PG_DATA = -5000100,
        PG_GENERAL,
        PG_IDENTITY_DATA,
        PG_MECHANICAL_AIRFLOW,
        PG_TEXT,
        PG_CONSTRUCTION,
        PG_GEOMETRY,
        PG_MATERIALS,
        PG_ENERGY_ANALYSIS,
    }

    public class Definition : APIObject
    {
        public Definition(string name, ParameterType type)
        {
            Name = name;
            ParameterType = type;
            ParameterGroup = BuiltInParameterGroup.INVALID;
        }

        public string Name { get; internal set; }
        public ParameterType ParameterType { get; internal set; }
        public BuiltInParameterGroup ParameterGroup { get; internal set; }
    }

    public class InternalDefinition : Definition
    {
        public InternalDefinition(string name, ParameterType type, BuiltInParameter builtIn) : base(name, type)
        {
            BuiltInParameter = builtIn;
        }

        public BuiltInParameter BuiltInParameter { get; private set; }
    }

    public class Parameter : APIObject
    {
        private object value;
        /// <summary>A value the stand-in works out from the element: worked out again when read, not written to the model file.</summary>
        internal bool computed;

        internal Parameter(Element element, Definition definition, StorageType storageType, bool isReadOnly)
        {
            Element = element;
            Definition = definition;
            StorageType = storageType;
            IsReadOnly = isReadOnly;
        }

        public Element Element { get; private set; }
        public Definition Definition { get; private set; }
        public StorageType StorageType { get; private set; }
        public bool IsReadOnly { get; internal set; }
        public bool IsShared { get; internal set; }
        public bool HasValue { get { return value != null; } }

        public ElementId Id
        {
            get
            {
                InternalDefinition d = Definition as InternalDefinition;
                // A parameter without a built-in definition gets the absolute hash of its name as
                // its id in this stub, whereas Revit gives a shared or project parameter the id of
                // its ParameterElement.
                return new ElementId(d != null ? (int)d.BuiltInParameter : Math.Abs(Definition.Name.GetHashCode()));
            }
        }

        /// <summary>The display unit, from the parameter's kind of value (the stand-in's project is metric).</summary>
        public DisplayUnitType DisplayUnitType
        {
            get
            {
                // The unit here is fixed by parameter type and always metric, whereas Revit takes
                // it from the document's unit settings.
                switch (Definition.ParameterType)
                {
                    case ParameterType.Length: return DisplayUnitType.DUT_MILLIMETERS;
                    case ParameterType.Area: return DisplayUnitType.DUT_SQUARE_METERS;
                    case ParameterType.Volume: return DisplayUnitType.DUT_CUBIC_METERS;
                    case ParameterType.Angle: return DisplayUnitType.DUT_DECIMAL_DEGREES;
                    case ParameterType.HVACAirflow: return DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR;
                    case ParameterType.HVACHeatingLoad: return DisplayUnitType.DUT_WATTS;
                    case ParameterType.HVACPressure: return DisplayUnitType.DUT_PASCALS;
                    case ParameterType.HVACTemperature: return DisplayUnitType.DUT_CELSIUS;
                    case ParameterType.HVACVelocity: return DisplayUnitType.DUT_METERS_PER_SECOND;
                    case ParameterType.Number:
                    case ParameterType.Integer:
                    case ParameterType.YesNo:
                        return DisplayUnitType.DUT_GENERAL;
                    default: return DisplayUnitType.DUT_UNDEFINED;
                }
            }
        }

        public double AsDouble() { return value is double ? (double)value : 0.0; }
        public int AsInteger() { return value is int ? (int)value : 0; }
        public string AsString() { return StorageType == StorageType.String ? value as string : null; }
        public ElementId AsElementId() { return value as ElementId ?? ElementId.InvalidElementId; }

        /// <summary>The value as the user sees it, in the display unit.</summary>
        public string AsValueString()
        {
            switch (StorageType)
            {
                case StorageType.Double:
                    if (!HasValue) return null;
                    DisplayUnitType unit = DisplayUnitType;
                    double shown = unit == DisplayUnitType.DUT_UNDEFINED ? AsDouble() : UnitUtils.ConvertFromInternalUnits(AsDouble(), unit);
                    // The shown value is always rounded to two decimals in invariant format,
                    // whereas Revit formats it by the document's unit settings.
                    return Math.Round(shown, 2).ToString(CultureInfo.InvariantCulture);
                case StorageType.Integer:
                    return HasValue ? AsInteger().ToString(CultureInfo.InvariantCulture) : null;
                case StorageType.ElementId:
                    Element e = Element != null && Element.Document != null ? Element.Document.GetElement(AsElementId()) : null;
                    return e != null ? e.Name : null;
                default:
                    return AsString();
            }
        }

        public bool Set(double v) { return Store(StorageType.Double, v); }
        public bool Set(int v) { return Store(StorageType.Integer, v); }
        public bool Set(string v) { return Store(StorageType.String, v); }
        public bool Set(ElementId v) { return Store(StorageType.ElementId, v); }

        private bool Store(StorageType type, object v)
        {
            if (IsReadOnly)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The parameter is read-only.");
            }
            if (type != StorageType)
            {
                return false;
            }
            if (Element != null && Element.Document != null)
            {
                Element.Document.CheckModifiable();
            }
            value = v;
            return true;
        }

        /// <summary>Stores a value as the model file or the stand-in itself gives it, without the checks.</summary>
        internal void Load(object v)
        {
            value = v;
        }

        internal object RawValue { get { return value; } }
    }

    public class ParameterSet : APIObject, IEnumerable
    {
        private readonly List<Parameter> items;

        internal ParameterSet(List<Parameter> items)
        {
            this.items = items;
        }

        public int Size { get { return items.Count; } }
        public bool IsEmpty { get { return items.Count == 0; } }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public ParameterSetIterator ForwardIterator()
        {
            return new ParameterSetIterator(items);
        }
    }

    public class ParameterSetIterator : IEnumerator
    {
        private readonly List<Parameter> items;
        private int index = -1;

        internal ParameterSetIterator(List<Parameter> items)
        {
            this.items = items;
        }

        public object Current { get { return items[index]; } }
        public bool MoveNext() { return ++index < items.Count; }
        public void Reset() { index = -1; }
    }
}
