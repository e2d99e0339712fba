using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Config;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Controllers;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark
{
    /// <summary>
    /// Sort Mark: groups, numbers, sub-numbers and sorts elements of one category as the user sets
    /// it up in FormSortMark, and writes the composed mark into a text parameter. Changes the model:
    /// the caller holds the transaction.
    /// </summary>
    public class SortMark
    {
        /// <summary>
        /// Sorts and marks the elements, or every element of the category when the list is null or
        /// empty (the list is then set to them). Returns false when there is nothing to mark, the
        /// parameter is not a text parameter of the elements, or the user cancels.
        /// </summary>
        public static bool Sort(ExternalCommandData commandData, Category category, string parameterName, ref List<Element> elements)
        {
            Document document = commandData.Application.ActiveUIDocument.Document;

            bool globalMode = false;
            if (elements == null || elements.Count == 0)
            {
                elements = SortMarkCommon.GetElementsByCategory(document, category);
                globalMode = true;
            }
            if (elements.Count == 0)
            {
                MessageBox.Show(Ac.Mui.Localization.GetString("messageElementsNotFound"), Ac.Mui.Localization.GetString("FormSortMark"));
                return false;
            }

            // Settings are kept per category and parameter; the saved choices are bound to the
            // parameters the elements have.
            SMConfig config = SMConfig.Load(category.Name, parameterName);
            SMParameters parameters = SMParameterAnalizer.CollectParameters(config, elements);
            if (!config.PredefinedParameters.ParameterSortMark.Exists)
            {
                MessageBox.Show(Ac.Mui.Localization.GetString("messageSortMarkParameterNotText", parameterName), Ac.Mui.Localization.GetString("FormSortMark"));
                return false;
            }
            config.FixAndRemoveNonAvailable(parameters);

            using (FormSortMark form = new FormSortMark(parameters, ref config, globalMode, elements.Count))
            {
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
            }
            config.Save();

            // The elements keep their last numbers in the shared parameter, for non-compact reruns.
            SortMarkCommon.CreateSharedParameters(config, commandData.Application);
            SMNumbering.SortMarkElements(elements, config);
            return true;
        }
    }
}
