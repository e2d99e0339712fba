/*
 * Shows a modal dialog for editing one sort-and-mark configuration, where every change is written
 * straight into the config object handed to the constructor. The constructor drops the Marks and
 * SubNumbering tabs when the config disables them, and Load then localizes the texts and fills the
 * four parameter collectors, the marks configurator and the Sort Mark configurator from the
 * config. Whenever a collector raises ParametersChanged, the set of parameters the Sort Mark
 * configurator treats as used is rebuilt from the config. The non-compact checkbox turns every
 * input except the Sort Mark configurator on or off, and the window's saved form data is loaded at
 * the end of Load and saved on close.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Ac.Mui;
using Microsoft.VisualBasic.CompilerServices;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Config;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.FormSettings;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Forms
{
	[DesignerGenerated()]
	internal partial class FormSortMark : Form, F1Help
	{
		private SMParameters _params;
		private SMConfig config;
		private int elementCount;
		/// <summary>
		/// Starts as true but is always overwritten by the constructor argument.
		/// </summary>
		private bool globalMode = true;

		public FormSortMark(SMParameters @params, ref SMConfig config, bool globalMode, int elementCount)
		{
			this.InitializeComponent();
			this._params = @params;
			this.config = config;
			this.globalMode = globalMode;
			this.elementCount = elementCount;
			// Removing a page only takes it off the tab strip; SetMultiLanguage still sets its
			// text later without error.
			if (!this.config.EnableEnums)
			{
				TabControl1.TabPages.Remove(TabPageMarks);
			}
			if (!this.config.EnableSubNumbering)
			{
				TabControl1.TabPages.Remove(TabPageSubNumbering);
			}
		}

		private void FormSortAndMark_Load(object sender, EventArgs e)
		{
			SetMultiLanguage();
			
			LabelSortMarkCategory.Text = config.CategoryName;
			LabelSortMarkParameter.Text = config.PredefinedParameters.ParameterSortMark.InternalName;
			// In global mode the localized "all" text is shown; otherwise the count passed in is
			// shown, so 12 elements appear as "12".
			LabelSortMarkElements.Text = (globalMode ? Localization.GetString("FormSortMark_LabelSortMarkElements_All") : elementCount.ToString());

			SmParameterCollectorGroupBy.AllParameters = config.AvailableParametersForGroupBy(_params);
			SmParameterCollectorGroupBy.SelectedParameters = config.ParamsGroupBy;

			SmParameterCollectorNumberBy.AllParameters = config.AvailableParametersForNumberBy(_params);
			SmParameterCollectorNumberBy.SelectedParameters = config.ParamsNumberBy;

			// SubNumbering offers the same candidate list as Numbering, built by the same config
			// call.
			SmParameterCollectorSubNumberBy.AllParameters = config.AvailableParametersForNumberBy(_params);
			SmParameterCollectorSubNumberBy.SelectedParameters = config.ParamsSubNumberBy;

			SmParameterCollectorSortBy.AllParameters = config.AvailableParametersForSortBy(_params);
			SmParameterCollectorSortBy.SelectedParameters = config.ParamsSortBy;

			SmEnumsConfiguratorMarks.Params = config.GetBuildInParameters();
			SmEnumsConfiguratorMarks.Enums = config.Enums;

			SmMarkConfiguratorSortMark.Mark = config.Mark;
			SmMarkConfiguratorSortMark.Parameter = config.PredefinedParameters.ParameterSortMark;
			SmMarkConfiguratorSortMark.AllParameters = config.AvailableParametersForMark(_params, false);

			// Setting Checked raises CheckedChanged when the value changes, which only writes the
			// same value back into config.
			CheckBoxDoNotNumberTheOnlyItemInGroup.Checked = config.DoNotNumberTheOnlyItemInGroup;
			CheckBoxDoNotSubNumberTheOnlyItemInGroup.Checked = config.DoNotSubNumberTheOnlyItemInGroup;
			
			// Runs after every collector and the Sort Mark configurator are filled, so the
			// used-parameter list starts out consistent with the loaded selections.
			RefreshSMParameters();

			// If the config value is false, the checkbox is already unchecked, so no
			// CheckedChanged fires; the explicit RefreshNonCompact below sets the enabled states
			// either way.
			CheckBoxNonCompact.Checked = config.NonCompactSorting;
			RefreshNonCompact();

			// Runs last, after the content is filled; SaveFormData on close is its counterpart.
			FormSettingsManagerSortMarkBID.LoadFormData(this);

		}

		private void FormSortAndMark_FormClosed(object sender, FormClosedEventArgs e)
		{
			FormSettingsManagerSortMarkBID.SaveFormData(this);
		}

		private void RefreshSMParameters()
		{
			// The true argument separates this list from the false call in Load, which supplies
			// AllParameters; it must be rerun after any selection change for the two lists to stay
			// in step.
			SmMarkConfiguratorSortMark.UsedParameters = config.AvailableParametersForMark(_params, true);
		}

		private void RefreshNonCompact()
		{
			// With non-compact numbering on, grouping, numbering, subnumbering, sorting, marks and
			// both single-item checkboxes are disabled, while the Sort Mark configurator stays
			// editable.
			SmParameterCollectorGroupBy.Enabled = !config.NonCompactSorting;
			SmParameterCollectorNumberBy.Enabled = !config.NonCompactSorting;
			SmParameterCollectorSubNumberBy.Enabled = !config.NonCompactSorting;
			SmParameterCollectorSortBy.Enabled = !config.NonCompactSorting;
			SmEnumsConfiguratorMarks.Enabled = !config.NonCompactSorting;
			CheckBoxDoNotNumberTheOnlyItemInGroup.Enabled = !config.NonCompactSorting;
			CheckBoxDoNotSubNumberTheOnlyItemInGroup.Enabled = !config.NonCompactSorting;
		}

		private void OK_Button_Click(object sender, EventArgs e)
		{
			// Both buttons set DialogResult before closing, so callers of ShowDialog read OK or
			// Cancel from it.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void Cancel_Button_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();

		}

		/// <summary>
		/// All four collector handlers do the same refresh, so a change on any tab updates the Sort
		/// Mark tab.
		/// </summary>
		private void SMParameterCollectorNumberBy_ParametersChanged()
		{
			RefreshSMParameters();
		}
		private void SmParameterCollectorGroupBy_ParametersChanged()
		{
			RefreshSMParameters();
		}

		private void SmParameterCollectorSubNumberBy_ParametersChanged()
		{
			RefreshSMParameters();
		}

		private void SmParameterCollectorSortBy_ParametersChanged()
		{
			RefreshSMParameters();
		}

		private void SetMultiLanguage()
		{
			this.Text = Localization.GetString("FormSortMark");
			LabelCategory.Text = Localization.GetString("FormSortMark_LabelCategory");
			LabelParameter.Text = Localization.GetString("FormSortMark_LabelParameter");
			LabelElements.Text = Localization.GetString("FormSortMark_LabelElements");
			TabPageGrouping.Text = Localization.GetString("FormSortMark_TabPageGrouping");
			TabPageNumbering.Text = Localization.GetString("FormSortMark_TabPageNumbering");
			TabPageSubNumbering.Text = Localization.GetString("FormSortMark_TabPageSubNumbering");
			TabPageSorting.Text = Localization.GetString("FormSortMark_TabPageSorting");
			TabPageMarks.Text = Localization.GetString("FormSortMark_TabPageMarks");
			TabPageSortMark.Text = Localization.GetString("FormSortMark_TabPageSortMark");
			GroupBoxGrouping.Text = Localization.GetString("FormSortMark_GroupBoxGrouping");
			GroupBoxNumbering.Text = Localization.GetString("FormSortMark_GroupBoxNumbering");
			GroupBoxSubNumbering.Text = Localization.GetString("FormSortMark_GroupBoxSubNumbering");
			GroupBoxSorting.Text = Localization.GetString("FormSortMark_GroupBoxSorting");
			GroupBoxMarks.Text = Localization.GetString("FormSortMark_GroupBoxMarks");
			GroupBoxSortMark.Text = Localization.GetString("FormSortMark_GroupBoxSortMark");
			LabelDescGrouping.Text = Localization.GetString("FormSortMark_LabelDescGrouping");
			LabelDescNumbering.Text = Localization.GetString("FormSortMark_LabelDescNumbering");
			LabelDescSubNumbering.Text = Localization.GetString("FormSortMark_LabelDescSubNumbering");
			LabelDescSorting.Text = Localization.GetString("FormSortMark_LabelDescSorting");
			LabelDescMarks.Text = Localization.GetString("FormSortMark_LabelDescMarks");
			LabelDescSortMark.Text = Localization.GetString("FormSortMark_LabelDescSortMark");
			ButtonOK.Text = Localization.GetString("buttonOK");
			ButtonCancel.Text = Localization.GetString("buttonCancel");
			CheckBoxNonCompact.Text = Localization.GetString("FormSortMark_checkBoxNonCompact");
		}

		private void CheckBoxDoNotNumberTheOnlyItemInGroup_CheckedChanged(object sender, EventArgs e)
		{
			config.DoNotNumberTheOnlyItemInGroup = CheckBoxDoNotNumberTheOnlyItemInGroup.Checked;
		}

		private void CheckBoxDoNotSubNumberTheOnlyItemInGroup_CheckedChanged(object sender, EventArgs e)
		{
			config.DoNotSubNumberTheOnlyItemInGroup = CheckBoxDoNotSubNumberTheOnlyItemInGroup.Checked;
		}

		private void CheckBoxNonCompact_CheckedChanged(object sender, EventArgs e)
		{
			// The config is updated first, because RefreshNonCompact reads the flag from config
			// rather than from the checkbox.
			config.NonCompactSorting = CheckBoxNonCompact.Checked;
			RefreshNonCompact();
		}

		/// <summary>
		/// Wired to HelpRequested in InitializeComponent, so pressing F1 anywhere in the dialog
		/// opens the help.
		/// </summary>
		public void OpenHelp(object sender, HelpEventArgs hlpevent)
		{
			ConfigAppDomain.ShowHelp();
		}
	}
}
