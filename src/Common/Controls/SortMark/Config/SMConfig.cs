using System;
using System.Xml.Serialization;
using Ac.Mui;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Config
{
    /// <summary>
    /// Sort Mark settings of one category and target parameter, saved as XML: the parameters to
    /// group, number, sub-number and sort by, the mark's parts, the enum marks and the flags.
    /// </summary>
    [Serializable]
    public class SMConfig
    {
        /// <summary>
        /// The shared text parameter that keeps each element's last numbering.
        /// </summary>
        public static string ElementDataParameterName
        {
            get { return "SortMarkElementData"; }
        }

        public string CategoryName = "Unknown";
        public string ParameterName = "Undefined";

        public SMParameters ParamsGroupBy = new SMParameters();
        public SMParameters ParamsNumberBy = new SMParameters();
        public SMParameters ParamsSubNumberBy = new SMParameters();
        public SMParameters ParamsSortBy = new SMParameters();
        public SMMark Mark = new SMMark();
        public SMEnums Enums;

        public bool NonCompactSorting;
        public bool DoNotNumberTheOnlyItemInGroup;
        public bool DoNotSubNumberTheOnlyItemInGroup;
        public bool EnableSubNumbering = true;
        public bool EnableEnums = true;

        private SMPredefinedParameters _predefinedParameters;

        public SMConfig()
        {
        }

        /// <summary>
        /// New settings: each element gets its own number, and the mark is that number.
        /// </summary>
        public SMConfig(string categoryName, string parameterName)
        {
            CategoryName = categoryName;
            ParameterName = parameterName;
            Enums = new SMEnums(this);
            ParamsNumberBy.Add(PredefinedParameters.ParameterElementUniqueId);
            Mark.Add(new SMMarkPart(PredefinedParameters.ParameterSortMarkNumber, 0, 1, "", "", false));
        }

        /// <summary>
        /// The predefined parameters; ParameterSortMark is the target parameter named by
        /// ParameterName.
        /// </summary>
        [XmlIgnore]
        public SMPredefinedParameters PredefinedParameters
        {
            get
            {
                if (_predefinedParameters == null)
                {
                    _predefinedParameters = new SMPredefinedParameters(ParameterName);
                }
                return _predefinedParameters;
            }
        }

        /// <summary>
        /// The predefined parameters offered with the element's own: positions, level, unique id
        /// and the structural enums.
        /// </summary>
        public SMParameters GetBuildInParameters()
        {
            SMPredefinedParameters p = PredefinedParameters;
            return new SMParameters
            {
                p.ParameterPositionX, p.ParameterPositionY, p.ParameterPositionZ,
                p.ParameterPositionMinusX, p.ParameterPositionMinusY, p.ParameterPositionMinusZ,
                p.ParameterLevelName, p.ParameterLevelNumber, p.ParameterLevelElevation,
                p.ParameterElementUniqueId, p.ParameterStructuralMaterialType, p.ParameterStructuralUsage
            };
        }

        /// <summary>
        /// An enum parameter whose values are written as configured marks.
        /// </summary>
        public bool IsConfigurableParameter(SMParameter param)
        {
            return EnableEnums && Enums != null && Enums.ContainsKey(param.ID());
        }

        public SMParameters AvailableParametersForGroupBy(SMParameters parameters)
        {
            return WithoutResults(parameters);
        }

        public SMParameters AvailableParametersForNumberBy(SMParameters parameters)
        {
            return WithoutResults(parameters);
        }

        public SMParameters AvailableParametersForSortBy(SMParameters parameters)
        {
            return WithoutResults(parameters);
        }

        /// <summary>
        /// All: the collected parameters and the numbers; used only: the parameters chosen for
        /// grouping, numbering, sub-numbering and sorting, and the numbers.
        /// </summary>
        public SMParameters AvailableParametersForMark(SMParameters parameters, bool usedOnly)
        {
            SMParameters result = new SMParameters();
            if (usedOnly)
            {
                result.AddRangeIfNotContains(ParamsGroupBy);
                result.AddRangeIfNotContains(ParamsNumberBy);
                if (EnableSubNumbering)
                {
                    result.AddRangeIfNotContains(ParamsSubNumberBy);
                }
                result.AddRangeIfNotContains(ParamsSortBy);
            }
            else
            {
                result.AddRangeIfNotContains(WithoutResults(parameters));
            }
            result.Add(PredefinedParameters.ParameterSortMarkNumber);
            if (EnableSubNumbering)
            {
                result.Add(PredefinedParameters.ParameterSortMarkSubNumber);
            }
            return result;
        }

        /// <summary>
        /// The parameters less the target and the numbers Sort Mark writes.
        /// </summary>
        private SMParameters WithoutResults(SMParameters parameters)
        {
            SMParameters result = new SMParameters();
            foreach (SMParameter parameter in parameters)
            {
                if (!parameter.Equals(PredefinedParameters.ParameterSortMark)
                    && !parameter.Equals(PredefinedParameters.ParameterSortMarkNumber)
                    && !parameter.Equals(PredefinedParameters.ParameterSortMarkSubNumber))
                {
                    result.Add(parameter);
                }
            }
            return result;
        }

        /// <summary>
        /// Rebinds the saved choices to the collected parameters (the reader compares predefined
        /// parameters by reference) and drops those the elements do not have.
        /// </summary>
        public void FixAndRemoveNonAvailable(SMParameters parameters)
        {
            ParamsGroupBy.FixAndRemoveNonAvailable(parameters);
            ParamsNumberBy.FixAndRemoveNonAvailable(parameters);
            ParamsSubNumberBy.FixAndRemoveNonAvailable(parameters);
            ParamsSortBy.FixAndRemoveNonAvailable(parameters);
            Mark.FixAndRemoveNonAvailable(AvailableParametersForMark(parameters, false));
            if (Enums == null || Enums.Count == 0)
            {
                Enums = new SMEnums(this);
            }
        }

        private static string FileName(string categoryName, string parameterName)
        {
            return "PelreLia.Revit.BID.SortMark.Config.SMConfig-" + categoryName + "-" + parameterName + ".xml";
        }

        /// <summary>
        /// The saved settings, or new ones when there are none or they cannot be read.
        /// </summary>
        public static SMConfig Load(string categoryName, string parameterName)
        {
            SMConfig config = null;
            try
            {
                config = Utilities.ApplicationData.DeserializeXml(typeof(SMConfig), FileName(categoryName, parameterName)) as SMConfig;
            }
            catch (Exception)
            {
            }
            if (config == null)
            {
                config = new SMConfig(categoryName, parameterName);
            }
            config.CategoryName = categoryName;
            config.ParameterName = parameterName;
            return config;
        }

        public void Save()
        {
            Utilities.ApplicationData.SerializeXml(this, FileName(CategoryName, ParameterName));
        }
    }

    /// <summary>
    /// The parameters Sort Mark defines itself: calculated values, two structural enums, the target
    /// parameter and the numbers it writes.
    /// </summary>
    public class SMPredefinedParameters
    {
        public SMParameter ParameterPositionX = Calculated("PositionX", "Position X", StorageType.Double);
        public SMParameter ParameterPositionY = Calculated("PositionY", "Position Y", StorageType.Double);
        public SMParameter ParameterPositionZ = Calculated("PositionZ", "Position Z", StorageType.Double);
        public SMParameter ParameterPositionMinusX = Calculated("PositionMinusX", "Position -X", StorageType.Double);
        public SMParameter ParameterPositionMinusY = Calculated("PositionMinusY", "Position -Y", StorageType.Double);
        public SMParameter ParameterPositionMinusZ = Calculated("PositionMinusZ", "Position -Z", StorageType.Double);
        public SMParameter ParameterLevelName = Calculated("LevelName", "Level Name", StorageType.String);
        public SMParameter ParameterLevelNumber = Calculated("LevelNumber", "Level Number", StorageType.Integer);
        public SMParameter ParameterLevelElevation = Calculated("LevelElevation", "Level Elevation", StorageType.Double);
        public SMParameter ParameterElementUniqueId = Calculated("ElementUniqueId", "Element Unique Id", StorageType.String);
        public SMParameter ParameterRoomNumber = Calculated("RoomNumber", "Room Number", StorageType.String);
        public SMParameter ParameterRoomName = Calculated("RoomName", "Room Name", StorageType.String);
        public SMParameter ParameterFromRoomNumber = Calculated("FromRoomNumber", "From Room Number", StorageType.String);
        public SMParameter ParameterFromRoomName = Calculated("FromRoomName", "From Room Name", StorageType.String);
        public SMParameter ParameterToRoomNumber = Calculated("ToRoomNumber", "To Room Number", StorageType.String);
        public SMParameter ParameterToRoomName = Calculated("ToRoomName", "To Room Name", StorageType.String);
        public SMParameter ParameterSortMarkNumber = Calculated("SortMarkNumber", "Number", StorageType.Integer);
        public SMParameter ParameterSortMarkSubNumber = Calculated("SortMarkSubNumber", "Sub Number", StorageType.Integer);

        public SMParameter ParameterStructuralMaterialType = new SMParameter(SMParameter.ParameterType.RevitDefined, SMParameter.ParameterSource.Instance,
            nameof(BuiltInParameter.STRUCTURAL_MATERIAL_TYPE), Localization.GetString("SortMark_Parameter_StructuralMaterialType", "Structural Material"), StorageType.Integer, false);
        public SMParameter ParameterStructuralUsage = new SMParameter(SMParameter.ParameterType.RevitDefined, SMParameter.ParameterSource.Instance,
            nameof(BuiltInParameter.INSTANCE_STRUCT_USAGE_PARAM), Localization.GetString("SortMark_Parameter_StructuralUsage", "Structural Usage"), StorageType.Integer, false);

        /// <summary>
        /// The text parameter the mark is written to.
        /// </summary>
        public SMParameter ParameterSortMark;

        public SMPredefinedParameters(string sortMarkParameterName)
        {
            ParameterSortMark = new SMParameter(SMParameter.ParameterType.UserDefined, SMParameter.ParameterSource.Instance,
                sortMarkParameterName, sortMarkParameterName, StorageType.String, false);
        }

        private static SMParameter Calculated(string name, string displayName, StorageType storageType)
        {
            return new SMParameter(SMParameter.ParameterType.Calculated, SMParameter.ParameterSource.Instance, name,
                Localization.GetString("SortMark_Parameter_" + name, displayName), storageType, true);
        }
    }
}
