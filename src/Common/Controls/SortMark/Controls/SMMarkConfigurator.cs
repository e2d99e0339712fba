/*
 * Edits an SMMark as an ordered list of parts, with a panel that edits the selected part. The list
 * index is the index into the mark, because RefreshParts adds one item per part in order and
 * PartChanged replaces an item's text at the same index. RefreshParameters fills the parameter
 * choices and RefreshParts fills the list; both end with RefreshEditors, which copies the selected
 * part into the fields. When any field changes, PartChanged copies every field back into that
 * part. The _loading flag makes the change handlers ignore events raised while the code itself
 * fills the controls, so a reload never writes half-filled fields into a part.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Config;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Controls
{
    /// <summary>
    /// Edits the parts of the mark: the list holds the parts in order; the fields below it edit the
    /// selected part (parameter, prefix, suffix, letters, zero padding, start number).
    /// </summary>
    public partial class SMMarkConfigurator : UserControl
    {
        /// <summary>
        /// Starts as an empty mark so SelectedPart and the buttons work before Mark is set.
        /// </summary>
        private SMMark _mark = new SMMark();
        private SMParameter _parameter;
        private SMParameters _allParameters = new SMParameters();
        private SMParameters _usedParameters = new SMParameters();
        /// <summary>
        /// True while the code itself sets the controls; PartChanged and the list's selection
        /// handler do nothing then.
        /// </summary>
        private bool _loading;

        public SMMarkConfigurator()
        {
            InitializeComponent();
            Ac.Mui.Localization.SetControlsText(this);
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SMMark Mark
        {
            get { return _mark; }
            // Selects the first part again; for an empty mark the clamp in RefreshParts gives -1,
            // so nothing is selected.
            set { _mark = value ?? new SMMark(); RefreshParts(0); }
        }

        /// <summary>
        /// The parameter the mark is written to.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SMParameter Parameter
        {
            get { return _parameter; }
            set { _parameter = value; LabelParameterName.Text = value == null ? "" : value.DisplayName; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SMParameters AllParameters
        {
            get { return _allParameters; }
            set { _allParameters = value ?? new SMParameters(); RefreshParameters(); }
        }

        /// <summary>
        /// The parameters chosen on the other tabs; they head the parameter list.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SMParameters UsedParameters
        {
            get { return _usedParameters; }
            set { _usedParameters = value ?? new SMParameters(); RefreshParameters(); }
        }

        private SMMarkPart SelectedPart
        {
            // Null when nothing is selected; the panel and the Remove button follow this.
            get { return ListBoxParts.SelectedIndex < 0 ? null : _mark[ListBoxParts.SelectedIndex]; }
        }

        private void RefreshParameters()
        {
            _loading = true;
            ComboBoxParameter.Items.Clear();
            // Used parameters that also appear in AllParameters go first, in their own order,
            // followed by AllParameters through AddRangeIfNotContains. A used parameter that is
            // missing from AllParameters is left out: with Used {C, X} and All {A, B, C}, C goes
            // in first and X is dropped.
            SMParameters ordered = new SMParameters();
            foreach (SMParameter parameter in _usedParameters)
            {
                if (_allParameters.Contains(parameter))
                {
                    ordered.AddIfNotContains(parameter);
                }
            }
            ordered.AddRangeIfNotContains(_allParameters);
            foreach (SMParameter parameter in ordered)
            {
                ComboBoxParameter.Items.Add(parameter);
            }
            _loading = false;
            // Re-selects the current part's parameter in the rebuilt combo box.
            RefreshEditors();
        }

        private void RefreshParts(int selectedIndex)
        {
            _loading = true;
            ListBoxParts.Items.Clear();
            foreach (SMMarkPart part in _mark)
            {
                ListBoxParts.Items.Add(PartText(part));
            }
            // Clamps the wanted index to the list. After removing the third of three parts, index
            // 2 becomes Min(2, 1) = 1, and an empty list gives -1. The selection event this raises
            // is ignored, so RefreshEditors is called explicitly below.
            ListBoxParts.SelectedIndex = Math.Min(selectedIndex, ListBoxParts.Items.Count - 1);
            _loading = false;
            RefreshEditors();
        }

        private static string PartText(SMMarkPart part)
        {
            // For example, prefix "A-", a parameter shown as "Level" and an empty suffix give
            // "A-[Level]"; with no parameter this gives "A-[]".
            return part.Prefix + "[" + (part.Parameter == null ? "" : part.Parameter.DisplayName) + "]" + part.Suffix;
        }

        private void RefreshEditors()
        {
            SMMarkPart part = SelectedPart;
            _loading = true;
            // With no part selected the fields are disabled but keep their last values.
            PanelPart.Enabled = part != null;
            ButtonRemove.Enabled = part != null;
            if (part != null)
            {
                ComboBoxParameter.SelectedItem = part.Parameter;
                TextBoxPrefix.Text = part.Prefix;
                TextBoxSuffix.Text = part.Suffix;
                CheckBoxLetters.Checked = part.Letters;
                // Negative Spaces show as 0, because the spin box's minimum is left at its default
                // of 0 and a value below that range would throw.
                NumericUpDownSpaces.Value = Math.Max(0, part.Spaces);
                NumericUpDownStartNr.Value = part.StartNr;
            }
            _loading = false;
        }

        private void PartChanged(object sender, EventArgs e)
        {
            SMMarkPart part = SelectedPart;
            if (_loading || part == null)
            {
                return;
            }
            // An empty combo selection leaves the part's parameter unchanged rather than clearing
            // it.
            if (ComboBoxParameter.SelectedItem != null)
            {
                part.Parameter = (SMParameter)ComboBoxParameter.SelectedItem;
            }
            part.Prefix = TextBoxPrefix.Text;
            part.Suffix = TextBoxSuffix.Text;
            part.Letters = CheckBoxLetters.Checked;
            part.Spaces = (int)NumericUpDownSpaces.Value;
            part.StartNr = (int)NumericUpDownStartNr.Value;
            // Guarded so that any selection event raised while the item text is replaced does not
            // reload the fields.
            _loading = true;
            ListBoxParts.Items[ListBoxParts.SelectedIndex] = PartText(part);
            _loading = false;
        }

        private void ListBoxParts_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_loading)
            {
                RefreshEditors();
            }
        }

        private void ButtonAdd_Click(object sender, EventArgs e)
        {
            // A new part takes the first choice in the combo box, which is the first used
            // parameter when there is one; it is null when the combo is empty.
            SMParameter parameter = ComboBoxParameter.Items.Count > 0 ? (SMParameter)ComboBoxParameter.Items[0] : null;
            _mark.Add(new SMMarkPart(parameter, 0, 1, "", "", false));
            // Selects the new part, which is always the last one.
            RefreshParts(_mark.Count - 1);
        }

        private void ButtonRemove_Click(object sender, EventArgs e)
        {
            int index = ListBoxParts.SelectedIndex;
            if (index >= 0)
            {
                _mark.RemoveAt(index);
                // Keeps the same index, so the part below the removed one is selected, or the new
                // last part when the last one was removed.
                RefreshParts(index);
            }
        }
    }
}
