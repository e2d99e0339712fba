/*
 * Both handlers take the grid's current selection through GetSelectedColumns and
 * GetSelectedElements, ask the user to make a choice in a dialog, change the model and then
 * refresh the grid. The copy command picks a target parameter, copies each element's value into
 * it, registers the target as a shown column and refreshes only that column. The zone command
 * lists the zones in a table, adds the selected spaces to the zone picked and calls
 * RefreshDataHEAVY.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    /// <summary>
    /// Grid commands of the browser itself that the Modify controllers place in the menu: copy a
    /// column's values into another parameter, and assign the selected spaces to a zone.
    /// </summary>
    public partial class ElementBrowserModify2
    {
        public ToolStripMenuItem menuItemCopyValue;

        /// <summary>
        /// Copies the selected column's value of each selected row into a writable parameter of the
        /// same kind that the user picks; rows without either parameter are skipped.
        /// </summary>
        public void menuItemCopyValue_Click(object sender, EventArgs e)
        {
            List<DataGridViewColumn> columns = GetSelectedColumns();
            List<Element> elements = GetSelectedElements();
            // The name of the single selected column is the source parameter, and the first
            // element's category limits which targets are offered.
            if (columns.Count != 1 || elements.Count == 0 || elements[0].Category == null)
                return;
            string source = columns[0].Name;
            // The first element that has the source parameter sets the parameter type offered for
            // the target, so elements without it do not end the command.
            Parameter first = elements.Select(el => el.LookupParameter(source)).FirstOrDefault(p => p != null);
            if (first == null)
                return;
            string target = InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(elements[0].Document, elements[0].Category, "BID",
                first.Definition.ParameterType, Ac.Mui.Localization.GetString("menuItemCopyValue"));
            // A cancelled pick, or picking the source itself, ends the command with nothing
            // changed.
            if (string.IsNullOrEmpty(target) || target == source)
                return;
            foreach (Element element in elements)
            {
                Parameter from = element.LookupParameter(source);
                Parameter to = element.LookupParameter(target);
                // Requiring equal storage types lets the switch below copy raw values with no
                // conversion, so a Double is copied in internal units.
                if (from == null || to == null || to.IsReadOnly || from.StorageType != to.StorageType)
                    continue;
                switch (from.StorageType)
                {
                    // A null string is written as empty.
                    case StorageType.String: to.Set(from.AsString() ?? string.Empty); break;
                    case StorageType.Double: to.Set(from.AsDouble()); break;
                    case StorageType.Integer: to.Set(from.AsInteger()); break;
                    case StorageType.ElementId: to.Set(from.AsElementId()); break;
                }
            }
            // The target is added and selected as a column before RefreshDataLIGHT, so the refresh
            // can show it.
            AddToAllParametersIfNeeded(target, elements);
            AddToSelectedParameters(target);
            RefreshDataLIGHT(target);
        }

        /// <summary>
        /// Lists the model's HVAC zones and adds the selected spaces to the one picked.
        /// </summary>
        public void menuItemSetZone_Click(object sender, EventArgs e)
        {
            List<Space> spaces = GetSelectedElements().OfType<Space>().ToList();
            if (spaces.Count == 0)
                return;
            Document document = spaces[0].Document;
            List<Zone> zones = new FilteredElementCollector(document).OfClass(typeof(Zone)).Cast<Zone>().ToList();
            DataTable table = new DataTable();
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Zone", typeof(string));
            foreach (Zone zone in zones)
                table.Rows.Add(zone.Id.IntegerValue, zone.Name);
            using (FormShowData form = new FormShowData(table.DefaultView, Ac.Mui.Localization.GetString("menuItemSetZone"), DataGridViewSelectionMode.FullRowSelect))
            {
                // With MultiSelect off, SelectedRows[0] is the single zone the user picked.
                form.dataGrid.MultiSelect = false;
                form.EnableDoubleClick();
                if (form.ShowDialog() != DialogResult.OK || form.dataGrid.SelectedRows.Count == 0)
                    return;
                // The Id column holds the zone's integer id, which is turned back into an
                // ElementId to get the zone.
                Zone chosen = document.GetElement(new ElementId((int)form.dataGrid.SelectedRows[0].Cells["Id"].Value)) as Zone;
                SpaceSet set = new SpaceSet();
                foreach (Space space in spaces)
                    set.Insert(space);
                chosen.AddSpaces(set);
            }
            RefreshDataHEAVY(false);
        }
    }
}
