// Stand-in for Revit's API: LabelUtils, the user-visible names of parameter groups and built-in parameters.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class LabelUtils
    {
        private static readonly Dictionary<BuiltInParameter, string> parameterLabels = new Dictionary<BuiltInParameter, string>
        {
            { BuiltInParameter.ALL_MODEL_MARK, "Mark" },
            { BuiltInParameter.ALL_MODEL_TYPE_NAME, "Type Name" },
            { BuiltInParameter.VIEW_NAME, "View Name" },
            { BuiltInParameter.WALL_HEIGHT_TYPE, "Top Constraint" },
            { BuiltInParameter.WALL_BASE_CONSTRAINT, "Base Constraint" },
            { BuiltInParameter.WALL_BASE_OFFSET, "Base Offset" },
            { BuiltInParameter.WALL_TOP_OFFSET, "Top Offset" },
            { BuiltInParameter.WALL_USER_HEIGHT_PARAM, "Unconnected Height" },
            { BuiltInParameter.WALL_ATTR_WIDTH_PARAM, "Width" },
            { BuiltInParameter.HOST_ID_PARAM, "Host Id" },
        };

        /// <summary>"PG_IDENTITY_DATA" reads "Identity Data".</summary>
        public static string GetLabelFor(BuiltInParameterGroup group)
        {
            return group == BuiltInParameterGroup.INVALID ? "Other" : Words(group.ToString().Substring(3));
        }

        /// <summary>The parameter's name in the English user interface; others read from their enum name.</summary>
        public static string GetLabelFor(BuiltInParameter parameter)
        {
            string label;
            return parameterLabels.TryGetValue(parameter, out label) ? label : Words(parameter.ToString());
        }

        private static string Words(string enumName)
        {
            TextInfo text = CultureInfo.InvariantCulture.TextInfo;
            // Labels built here can differ from Revit's, such as "Rbs Pipe Diameter Param" for
            // RBS_PIPE_DIAMETER_PARAM, which Revit shows as "Diameter".
            return string.Join(" ", enumName.Split('_').Where(w => w.Length > 0).Select(w => text.ToTitleCase(w.ToLowerInvariant())));
        }
    }
}
