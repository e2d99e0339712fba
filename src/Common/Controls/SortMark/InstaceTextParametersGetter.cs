using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark
{
    /// <summary>
    /// Asks the user for the instance text parameter a job writes its marks into.
    /// </summary>
    public class InstaceTextParametersGetter
    {
        /// <summary>
        /// Lets the user pick one of the writable text parameters that the category's instances
        /// carry; the parameter named plugin is offered first when it exists. Returns null when
        /// there is none or the user cancels.
        /// </summary>
        public static string GetTextParameter(Document doc, Category category, string plugin)
        {
            List<string> names = new FilteredElementCollector(doc).OfCategoryId(category.Id).WhereElementIsNotElementType().ToElements()
                .SelectMany(e => e.Parameters.Cast<Parameter>())
                .Where(p => p.StorageType == StorageType.String && !p.IsReadOnly)
                .Select(p => p.Definition.Name).Distinct().OrderBy(n => n).ToList();
            if (names.Count == 0)
            {
                return null;
            }

            using (Form form = new Form())
            {
                form.Name = "FormTextParameter";
                form.Text = Ac.Mui.Localization.GetString("FormTextParameter", category.Name);
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.ClientSize = new System.Drawing.Size(300, 70);
                ComboBox comboBox = new ComboBox { Name = "comboBoxParameter", DropDownStyle = ComboBoxStyle.DropDownList, Location = new System.Drawing.Point(12, 12), Width = 276 };
                comboBox.Items.AddRange(names.ToArray());
                comboBox.SelectedItem = names.Contains(plugin) ? plugin : names[0];
                Button ok = new Button { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(132, 40) };
                Button cancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(213, 40) };
                form.Controls.AddRange(new Control[] { comboBox, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                return form.ShowDialog() == DialogResult.OK ? (string)comboBox.SelectedItem : null;
            }
        }
    }
}
