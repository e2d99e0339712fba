/*
 * Holds the name of a wall-joining shared parameter and a helper that creates a text shared
 * parameter bound to a single category. CheckIfWallJoinParameterIsAssignedToWalls reads the
 * component name and returns false in every case.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands
{
    public class WallJoinParameter
    {
        private const string WallJoinSharedParameter = "T4R_WallJoining_Data";
        #region  METHODS

        public bool CheckIfWallJoinParameterIsAssignedToWalls()
        {
            string componentName = ConfigAppDomain.GetComponentName();

            return false;
        }

        /// <summary>
        /// Builds a one-category CategorySet and a single Definition keyed by the parameter name.
        /// It then hands them to SharedParameters.CreateSharedParametersNew with the shared
        /// parameter file and the given group, which defaults to "SortMark".
        /// </summary>
        private static void CreateNewSharedParamter(Document doc, string parameterName, BuiltInParameterGroup parameterGroup, string sharedParameterGroup = "SortMark", ParameterType parameterType = ParameterType.Text, Category defaultCategory = null)
        {
            CategorySet cs = new CategorySet();
            cs.Insert(defaultCategory);

            Dictionary<string, PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.SharedParameters.Definition> definitions = new Dictionary<string, Utilities.SharedParameters.Definition>();

            definitions[parameterName] = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.SharedParameters.Definition(parameterName, parameterType, cs, parameterGroup, false, false);
            SharedParameters.CreateSharedParametersNew(
                doc,
                SharedParameters.tools4RevitSharedFile,
                sharedParameterGroup,
                definitions,
                false,
                true);

        }
        #endregion
    }
}
