/*
 * Edits which fields a browser filter uses and in what order. With groups, the designer controls
 * are swapped for an ElementFilterControlModify2 initialised from the filter and the saved choice.
 * Without groups, the list view gets the saved fields first, ticked, then the rest unticked, and
 * Move Up and Move Down reorder it. OK hands the list to the filter's SerializeSelected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms
{
    /// <summary>
    /// Chooses fields and their order for a browser's grouping or sorting. A filter with groups
    /// (the element browsers' report fields) is edited in the report configuration control with
    /// its groups; a filter without groups as a plain list of fields to tick and order. OK saves
    /// the choice into the filter's file.
    /// </summary>
    public partial class FormConfgirueFilter : Form
    {
        private readonly ElementFilter _filter;
        /// <summary>
        /// Set only in the grouped mode; it stays null for the plain list.
        /// </summary>
        private ElementFilterControlModify2 _elementFilterControl;

        public FormConfgirueFilter(ElementFilter filter, ElementFilterSelected filterSelected, string caption)
        {
            InitializeComponent();
            if (!DesignMode)
            {
                Ac.Mui.Localization.SetControlsText(this);
            }
            Text = caption;
            _filter = filter;
            if (filterSelected == null)
            {
                filterSelected = new ElementFilterSelected { Fields = new List<string>(), Groups = new List<string>() };
            }
            if (filter.Groups != null && filter.Groups.Count > 0)
            {
                // The report configuration control has its own OK and Cancel buttons.
                _elementFilterControl = new ElementFilterControlModify2();
                _elementFilterControl.Dock = DockStyle.Fill;
                // Clearing removes the designer's list and buttons, so the move and OK handlers of
                // this form cannot be reached in this mode.
                Controls.Clear();
                Controls.Add(_elementFilterControl);
                _elementFilterControl.Init(filter, filterSelected);
                // The flag is set when the form loads, after Init has already run here in the
                // constructor.
                Load += (s, e) => _elementFilterControl._isLoaded = true;
                return;
            }
            List<string> chosen = filterSelected.Fields ?? new List<string>();
            foreach (string name in chosen)
            {
                // Saved names with no matching field are dropped; matches keep the saved order and
                // are ticked.
                Field field = filter.Fields.FirstOrDefault(f => f.Name == name);
                if (field != null)
                {
                    AddItem(field, true);
                }
            }
            foreach (Field field in filter.Fields)
            {
                if (!chosen.Contains(field.Name))
                {
                    AddItem(field, false);
                }
            }
        }

        private void AddItem(Field field, bool isChecked)
        {
            // Caption, else the localized text for mlCode, else the raw name; Tag keeps the name
            // whatever caption is shown.
            string caption = !string.IsNullOrEmpty(field.Caption) ? field.Caption
                : !string.IsNullOrEmpty(field.mlCode) ? Ac.Mui.Localization.GetString(field.mlCode) : field.Name;
            ListViewItem item = new ListViewItem(caption);
            item.Tag = field.Name;
            item.Checked = isChecked;
            listViewFields.Items.Add(item);
        }

        private void Move(int step)
        {
            if (listViewFields.SelectedItems.Count != 1)
            {
                return;
            }
            ListViewItem item = listViewFields.SelectedItems[0];
            // Moving the first item up or the last item down falls outside the list and is
            // ignored.
            int index = item.Index + step;
            if (index < 0 || index >= listViewFields.Items.Count)
            {
                return;
            }
            // The index is taken before removal: moving item 2 down gives 3; after removal the old
            // item 3 shifts to 2, so inserting at 3 puts the moved item just after it.
            listViewFields.Items.Remove(item);
            listViewFields.Items.Insert(index, item);
            // Re-selecting keeps the same item active for the next click.
            item.Selected = true;
        }

        private void btMoveUp_Click(object sender, EventArgs e)
        {
            Move(-1);
        }

        private void btMoveDown_Click(object sender, EventArgs e)
        {
            Move(1);
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            // The second argument is a fresh empty list view, as this mode shows no group list.
            _filter.SerializeSelected(listViewFields, new ListView());
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
