using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark
{
    /// <summary>
    /// Finds the parameters the instances of a category carry.
    /// </summary>
    public partial class InstaceTextParametersGetter
    {
        /// <summary>
        /// The parameters of the category's instances (and their types) that store values of the
        /// given kind, by name, each once in name order; the value is the parameter's definition.
        /// </summary>
        public static List<KeyValuePair<string, object>> GetAllVisibleInstanceParametersCalculateValue(Document document, Category category, StorageType storageType)
        {
            Dictionary<string, object> found = new Dictionary<string, object>();
            foreach (Element element in new FilteredElementCollector(document).OfCategoryId(category.Id).WhereElementIsNotElementType())
            {
                AddParameters(found, element, storageType, false);
                Element type = ElementInfoCS.GetObjectTypeAsElement(element);
                if (type != null)
                {
                    AddParameters(found, type, storageType, false);
                }
            }
            return found.OrderBy(p => p.Key).ToList();
        }

        /// <summary>
        /// Lets the user pick one writable instance parameter of the category of the given kind of
        /// value; the name, or null when cancelled or there is none.
        /// </summary>
        public static string GetAllVisibleNotReadOnlyParameters(Document document, Category category, string plugin, ParameterType parameterType, string caption)
        {
            Dictionary<string, object> found = new Dictionary<string, object>();
            foreach (Element element in new FilteredElementCollector(document).OfCategoryId(category.Id).WhereElementIsNotElementType())
            {
                foreach (Parameter parameter in element.Parameters)
                {
                    if (!parameter.IsReadOnly && parameter.Definition.ParameterType == parameterType && !found.ContainsKey(parameter.Definition.Name))
                    {
                        found.Add(parameter.Definition.Name, parameter.Definition);
                    }
                }
            }
            if (found.Count == 0)
            {
                return null;
            }
            DataTable table = new DataTable();
            table.Columns.Add("Parameter");
            foreach (string name in found.Keys.OrderBy(n => n))
            {
                table.Rows.Add(name);
            }
            FormShowData form = new FormShowData(table.DefaultView, caption, DataGridViewSelectionMode.FullRowSelect,
                new[] { true }, new[] { 250 }, new[] { Ac.Mui.Localization.GetString("globalCaptionParameter") });
            form.EnableDoubleClick();
            form.dataGrid.MultiSelect = false;
            if (form.ShowDialog() != DialogResult.OK || form.dataGrid.SelectedRows.Count == 0)
            {
                return null;
            }
            return form.dataGrid.SelectedRows[0].Cells["Parameter"].Value as string;
        }

        private static void AddParameters(Dictionary<string, object> found, Element element, StorageType storageType, bool writableOnly)
        {
            foreach (Parameter parameter in element.Parameters)
            {
                if (parameter.StorageType == storageType && (!writableOnly || !parameter.IsReadOnly) && !found.ContainsKey(parameter.Definition.Name))
                {
                    found.Add(parameter.Definition.Name, parameter.Definition);
                }
            }
        }
    }
}
