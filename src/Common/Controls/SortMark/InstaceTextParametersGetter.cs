/*
 * Lets the user pick one writable text parameter from the elements of a category. The names are
 * gathered from every element returned by SortMarkCommon.GetElementsByCategory, with the parameter
 * named SMConfig.ElementDataParameterName left out. The names are shown one per row in a
 * single-selection FormShowData dialog, and the chosen name is returned.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Config;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark
{
    /// <summary>
    /// Asks the user for the instance parameter of a category that a component writes into.
    /// </summary>
    public partial class InstaceTextParametersGetter
    {
        /// <summary>
        /// Lists the writable text instance parameters of the category's elements and returns the
        /// one picked, or null when there is none or the user cancels.
        /// </summary>
        public static string GetTextParameter(Document doc, Category category, string componentName)
        {
            // A SortedSet keeps each name once across all elements and lists them in alphabetical
            // order.
            SortedSet<string> names = new SortedSet<string>();
            foreach (Element element in SortMarkCommon.GetElementsByCategory(doc, category))
            {
                foreach (Parameter parameter in element.Parameters)
                {
                    // The element-data parameter is never offered as a target.
                    if (parameter.StorageType == StorageType.String && !parameter.IsReadOnly
                        && parameter.Definition.Name != SMConfig.ElementDataParameterName)
                    {
                        names.Add(parameter.Definition.Name);
                    }
                }
            }
            // The user is told only in this case; a cancel further down returns null without a
            // message.
            if (names.Count == 0)
            {
                MessageBox.Show(Ac.Mui.Localization.GetString("messageNoTextParameters", category.Name), componentName);
                return null;
            }

            DataTable table = new DataTable();
            table.Columns.Add("Parameter", typeof(string));
            foreach (string name in names)
            {
                table.Rows.Add(name);
            }
            // The using block disposes the dialog on every return path.
            using (FormShowData form = new FormShowData(table.DefaultView, Ac.Mui.Localization.GetString("InstaceTextParametersGetter_Caption", componentName, category.Name), DataGridViewSelectionMode.FullRowSelect))
            {
                form.SetFormLocationByMouse = false;
                form.dataGrid.MultiSelect = false;
                form.EnableDoubleClick();
                // Null when the dialog is cancelled or closed with no row selected.
                if (form.ShowDialog() != DialogResult.OK || form.dataGrid.SelectedRows.Count == 0)
                {
                    return null;
                }
                // Reads the cell by the same column name the table was built with above.
                return (string)form.dataGrid.SelectedRows[0].Cells["Parameter"].Value;
            }
        }
    }
}
