/*
 * Drives a saved-configuration picker for an element browser. Choosing an entry opens either a
 * named configuration or a default one, then updates the controls. Save As copies the current
 * selected-parameter and grouping files under a name the user enters. Saving and refreshing both
 * set the sort/filter controller's FromSelection to false before the browser reloads its selected
 * parameters.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2.Controllers;
using Ac.Mui;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
    public class Modify2MultiConfigurationControllerForInterference : MultiConfigurationController2
    {
        public Modify2MultiConfigurationControllerForInterference(string ConfigurationFolder) : base(ConfigurationFolder)
        {
        }

        public override void comboBoxSavedConfiguration_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Selection changes that fire before the controller is loaded are ignored.
                if (this.IsLoaded)
                {
                    DataRowView rowView = _comboBoxSavedConfiguration.SelectedValue as System.Data.DataRowView;

                    // When the selected value is itself a row view, the method returns at once, so
                    // SetConfigurationControls is not called for this change.
                    if (rowView != null)
                    {
                        return;
                    }                    
                    else if (!string.IsNullOrEmpty(_comboBoxSavedConfiguration.SelectedValue.ToString()))
                    {
                        OpenConfiguration1(_comboBoxSavedConfiguration.SelectedValue.ToString());
                    }
                    else
                    {
                        // With an empty selected value, a row opens only if its IsDefault column
                        // is true, and it opens by its FullPath. Any other row falls through to
                        // the control update without opening anything.
                        DataRowView selectedRowView = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                        if (selectedRowView != null)
                        {
                            if (DataSetUtilities.GetValueBool(selectedRowView.Row, "IsDefault"))
                            {
                                OpenConfigurationDefault(selectedRowView["FullPath"].ToString());
                            }
                        }
                    }

                    // Runs after either open path, and also when nothing was opened.
                    SetConfigurationControls();
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" comboBoxSavedConfiguration_SelectedIndexChanged(object sender, EventArgs e)  ", ex);
            }
        }

        public override void SaveFileAs()
        {
            string newFileName = null;

            FormGetValue formGetValue = new FormGetValue(_buttonSaveAs.Text, typeof(String), Localization.GetString("messageEnterConfigurationName"));
            if (formGetValue.ShowDialog() == DialogResult.OK)
            {
                newFileName = formGetValue.ReturnValue;
            }

            // A cancelled dialog leaves newFileName null and an empty entry leaves it empty, and
            // in both cases nothing is saved.
            if (!string.IsNullOrEmpty(newFileName))
            {
                string fileNameElementFilters = null; string fileNameSortAndFilters = null;
                GetFiles(newFileName, out fileNameElementFilters, out fileNameSortAndFilters);

                // If the element-filter file for this name already exists, the save stops with a
                // message, and no file is copied or changed.
                if (File.Exists(fileNameElementFilters))
                {
                    Utilities.ShowText(Localization.GetString("messageConfiguration001", newFileName));
                    return;
                }

                // The sources are the current selected-parameter and grouping files. The grouping
                // file's copy becomes the new configuration's sort-and-filters file.
                string fileNameSource = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                string fileNameSortAndFiltersSource = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.None);

                // The new name is written into the source sort-and-filters file before it is
                // copied, so the copy carries that name.
                ElementFilterSelected.SetConfigurationName(fileNameSortAndFiltersSource, newFileName);

                InputOutputUtilities.CopyFile(fileNameSource, fileNameElementFilters);
                InputOutputUtilities.CopyFile(fileNameSortAndFiltersSource, fileNameSortAndFilters);

                SerializeSortFilterController(newFileName);
                if (SortFilterController != null)
                {
                    SortFilterController.FromSelection = false;
                }
                CloseDataRefresh();
            }
        }

        public override void CloseDataRefresh()
        {
            if (SortFilterController != null)
            {
                SortFilterController.FromSelection = false;
            }

            // The reload runs after FromSelection has been cleared, so the browser refreshes with
            // it set to false.
            _elementBrowser.ReloadSelectedParameterAndRefreshBidBrowser();
        }
    }
}
