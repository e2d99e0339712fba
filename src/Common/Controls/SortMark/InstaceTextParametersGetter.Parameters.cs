using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark
{
    /// <summary>
    /// Asks for a writable parameter of any kind of value, and names the shared parameter file the
    /// components create their parameters from.
    /// </summary>
    public partial class InstaceTextParametersGetter
    {
        public static string tools4RevitSharedFile = SharedParameters.tools4RevitSharedFile;

        /// <summary>
        /// Lets the user pick a writable instance parameter of the category whose values are of the
        /// given type; an empty caption gives the usual one naming the component and category. Null
        /// when the user cancels or the category has no such parameter (the user is told).
        /// </summary>
        public static string GetParameter(Document doc, Category category, string componentName, ParameterType parameterType, string caption)
        {
            if (string.IsNullOrEmpty(caption))
                caption = Ac.Mui.Localization.GetString("InstaceTextParametersGetter_Caption", componentName, category.Name);
            string name = GetAllVisibleNotReadOnlyParameters(doc, category, componentName, parameterType, caption);
            if (name == null && !HasWritableParameter(doc, category, parameterType))
                System.Windows.Forms.MessageBox.Show(Ac.Mui.Localization.GetString("messageNoParameters", category.Name, parameterType.ToString()), componentName);
            return name;
        }

        private static bool HasWritableParameter(Document doc, Category category, ParameterType parameterType)
        {
            foreach (Element element in new FilteredElementCollector(doc).OfCategoryId(category.Id).WhereElementIsNotElementType())
            {
                foreach (Parameter parameter in element.Parameters)
                {
                    if (!parameter.IsReadOnly && parameter.Definition.ParameterType == parameterType)
                        return true;
                }
            }
            return false;
        }
    }
}
