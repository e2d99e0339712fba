/*
 * Holds a parameter's name, instance flag, group label, storage type and parameter type, filled
 * either from a Revit Parameter or from plain values the caller supplies. The Parameter-based
 * constructors read these from the parameter's Definition. The string-based ones set only the
 * fields they receive and leave the rest at their defaults. GetFromList finds an entry by name in
 * a list of these objects.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    public class ParameterInfo
    {
        /// <summary>
        /// Set only by the three-argument Parameter constructor when initDisplayUnitType is true;
        /// otherwise it keeps the enum's default value.
        /// </summary>
        private DisplayUnitType _displayUnitType;
        private Boolean _instance;
        private string _name;
        private string _group;
        private StorageType _storageType;
        private ParameterType _parameterType;

        List<KeyValue> _keyValueList;
        string _mlCode;

        public DisplayUnitType DisplayUnitType      { get { return this._displayUnitType; } }
        public Boolean Instance                     { get { return this._instance; } set { _instance = value; } }
        public string Name                          { get { return this._name; } set { _name = value; } }
        public string Group                         { get { return this._group; } set { _group = value; } }
        public StorageType StorageType              { get { return this._storageType; } }
        public ParameterType ParameterType          { get { return _parameterType; } }
        public List<KeyValue> KeyValueList          { get { return _keyValueList; } set { _keyValueList = value; } }
        public string mlCode                        { get { return _mlCode; } set { _mlCode = value; } }

        #region Ctor
        /// <summary>
        /// Copies the name, storage type and parameter type from the parameter. The ParameterGroup
        /// becomes the display label LabelUtils returns, so Group holds text rather than the enum
        /// value.
        /// </summary>
        public ParameterInfo(Parameter parameter, Boolean instance)
        {
            // Obtain the Name
            this._name = parameter.Definition.Name;

            // Obtain the Instance
            this._instance = instance;

            // Obtain the Group
            this._group = LabelUtils.GetLabelFor(parameter.Definition.ParameterGroup);

            // Obtain the Storage Type
            this._storageType = parameter.StorageType;

            // Obtain the ParameterType
            this._parameterType = parameter.Definition.ParameterType;
        }

        public ParameterInfo(Parameter parameter, Boolean instance, Boolean initDisplayUnitType)
            : this(parameter, instance)
        {
            // Any exception raised while reading DisplayUnitType is swallowed, so construction
            // still succeeds and the field keeps its default value.
            try
            {
                if (initDisplayUnitType)
                    _displayUnitType = parameter.DisplayUnitType;
            }
            catch { }
        }

        /// <summary>
        /// see methode ControlManager.GetControl
        /// storage type only for user controls
        /// </summary>
        /// <param name="name"></param>
        /// <param name="storageType"></param>
        public ParameterInfo(string name, StorageType storageType)
        {
            this._name = name;
            // Entries built this way are always instance entries in the fixed group below, and
            // ParameterType and DisplayUnitType stay at their defaults.
            this._instance = true;
            this._group = "BID Grouping";
            this._storageType = storageType;
        }

        /// <summary>
        /// see methode ControlManager.GetControl
        /// storage type and mlCode only for user controls
        /// </summary>
        /// <param name="name"></param>
        /// <param name="storageType"></param>
        public ParameterInfo(string name, StorageType storageType, string mlCode)
            : this(name, storageType)
        {
            this._mlCode = mlCode;
        }

        /// <summary>
        /// Sets only the name, instance flag and group; StorageType, ParameterType and
        /// DisplayUnitType keep their default values.
        /// </summary>
        public ParameterInfo(string name, Boolean instance, string group)
        {
            // Obtain the Name
            this._name = name;

            // Obtain the Instance
            this._instance = instance;

            // Obtain the Group
            this._group = group;
        }

        public ParameterInfo(string name, Boolean instance, string group, string mlCode)
        {
            // Obtain the Name
            this._name = name;

            // Obtain the Instance
            this._instance = instance;

            // Obtain the Group
            this._group = group;

            this._mlCode = mlCode;
        }

        public ParameterInfo()
        {
        }
        #endregion Ctor

        /// <summary>
        /// Scans the list in order and returns the first entry whose Name equals name exactly and
        /// case-sensitively. With duplicate names the earliest one wins, and no match gives null.
        /// </summary>
        public static ParameterInfo GetFromList(List<ParameterInfo> list, string name)
        {
            // A null list makes the foreach throw; the empty catch swallows that and the method
            // returns null, the same as for a missing name.
            try
            {
                foreach (ParameterInfo paramInfo in list)
                    if (paramInfo.Name == name)
                        return paramInfo;
            }
            catch
            {
            }

            return null;
        }
    }
}
