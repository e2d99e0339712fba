using System;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.HellperClasses;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Config
{
    /// <summary>
    /// A value Sort Mark can read from an element: a parameter of the element, of its type, family,
    /// host, host type or space, or a value calculated from the element. Two parameters are equal
    /// when their IDs are.
    /// </summary>
    [Serializable]
    public class SMParameter
    {
        /// <summary>
        /// How the value is read. Parameter and BuiltIn are the collector's names for UserDefined
        /// (read by name) and RevitDefined (InternalName is a BuiltInParameter name).
        /// </summary>
        public enum ParameterType
        {
            UserDefined,
            RevitDefined,
            Calculated,
            [XmlIgnore] Parameter = UserDefined,
            [XmlIgnore] BuiltIn = RevitDefined
        }

        public enum ParameterSource
        {
            Instance,
            Type,
            Family,
            Host,
            HostType,
            Space
        }

        /// <summary>
        /// Numbered as Revit's StorageType, so a StorageType casts to it.
        /// </summary>
        public enum ParameterStorageType
        {
            None,
            Integer,
            Double,
            String,
            ElementId
        }

        public ParameterType Type;
        public ParameterSource Source;
        public string InternalName;
        public string DisplayName;
        public StorageType StorageType;
        public ParameterStorageType DisplayType;

        /// <summary>
        /// Set while parameters are collected: false drops the parameter from the offered ones.
        /// </summary>
        [XmlIgnore]
        public bool Exists;

        public SMParameter()
        {
        }

        public SMParameter(ParameterType type, ParameterSource source, string internalName, string displayName, StorageType storageType, bool exists)
        {
            Type = type;
            Source = source;
            InternalName = internalName;
            DisplayName = displayName;
            StorageType = storageType;
            DisplayType = (ParameterStorageType)storageType;
            Exists = exists;
        }

        /// <summary>
        /// Source, way of reading and name, e.g. "Type-UserDefined-Width"; also the column name of
        /// the parameter in the numbering table.
        /// </summary>
        public SMParameterId ID()
        {
            return new SMParameterId(Source + "-" + Type + "-" + InternalName);
        }

        /// <summary>
        /// The column type of the displayed value.
        /// </summary>
        public System.Type DisplaySystemType()
        {
            switch (DisplayType)
            {
                case ParameterStorageType.Integer:
                    return typeof(int);
                case ParameterStorageType.Double:
                    return typeof(double);
                default:
                    return typeof(string);
            }
        }

        public MyListBoxItem ToListBoxItem()
        {
            return new MyListBoxItem(this, DisplayName);
        }

        public override bool Equals(object obj)
        {
            SMParameter other = obj as SMParameter;
            return other != null && other.ID().Equals(ID());
        }

        public override int GetHashCode()
        {
            return ID().GetHashCode();
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
