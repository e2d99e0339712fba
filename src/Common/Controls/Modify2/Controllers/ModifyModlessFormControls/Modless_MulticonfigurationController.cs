/*
 * Handles save, save-as, rename and delete of named browser configurations for a modeless form, on
 * top of MultiConfigurationController2. A configuration is a pair of files whose paths GetFiles
 * derives from its name. Saving copies the current working parameter-selection and grouping files
 * from ApplicationData into that pair, and sort/filter state is stored through
 * SortFilterController. When the list of names changes, the combo box is rebuilt with
 * comboBoxSavedConfiguration_SelectedIndexChanged detached. SaveClick, RenameClick and DeleteClick
 * log and swallow exceptions, so a failure midway can leave some files copied or deleted.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using System.Xml.Serialization;
using Ac.Mui;
using Autodesk.Revit.DB;
using System.Data;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2.Controllers.ModifyModlessFormControls
{
    public class Modless_MulticonfigurationController:  MultiConfigurationController2 
    {

       

        public Modless_MulticonfigurationController(string ConfigurationFolder)
            : base(ConfigurationFolder)
        {
        }




   

        /// <summary>
        /// Clears FromSelection and reloads all browser data. It reapplies the sort filter on the
        /// form's controller only when both that controller and its SortFilterController exist, and
        /// it silently ignores any exception.
        /// </summary>
        public override void CloseDataRefresh()
        {
            if (SortFilterController != null)
            {
 SortFilterController.FromSelection =false ;
            }

            try
            {
                _elementBrowser.RefreshAllData(false);


                if (  _elementBrowser.FormMultiConfigurationController != null
                    && _elementBrowser.FormMultiConfigurationController.SortFilterController != null)
                {
                    _elementBrowser.FormMultiConfigurationController.SetSortFilter();
                }

            }
            catch
            {
            }
        }




        public override void SaveFileAs()
        {
            string text = null;
            // A cancelled dialog or an empty name leaves text null or empty, and nothing is saved.
            FormGetValue formGetValue = new FormGetValue(_buttonSaveAs.Text, typeof(string), Localization.GetString("messageEnterConfigurationName"));
            if (formGetValue.ShowDialog() == DialogResult.OK)
            {
                text = formGetValue.ReturnValue;
            }
            if (!string.IsNullOrEmpty(text))
            {
                string path = null;
                string path2 = null;
                GetFiles(text, out path, out path2);
                // An existing configuration file with this name is not overwritten here; the user
                // gets a message and the method stops.
                if (System.IO.File.Exists(path))
                {
                    Utilities.Utilities.ShowText(Localization.GetString("messageConfiguration001", text));
                    return;
                }
                string fileName = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                string fileName2 = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.None);
                // The new name is written into the working grouping file before that file is
                // copied, so the saved copy carries its own name.
                Common.Controls.DataSerializations.ElementFilterSelected.SetConfigurationName(fileName2, text);
                _elementFilterSelected.ConfigurationName = text;
                InputOutputUtilities.CopyFile(fileName, path);
                InputOutputUtilities.CopyFile(fileName2, path2);
                SerializeSortFilterController(text);
                if (SortFilterController != null)
                {
                    SortFilterController.FromSelection = false;
                }
                // Detached so that SetSavedConfiguration and SetConfigurationControls can
                // repopulate the combo box without running the selection handler; it is reattached
                // right after.
                _comboBoxSavedConfiguration.SelectedIndexChanged -= comboBoxSavedConfiguration_SelectedIndexChanged;
                SetSavedConfiguration();
                SetConfigurationControls();
                _comboBoxSavedConfiguration.SelectedIndexChanged += comboBoxSavedConfiguration_SelectedIndexChanged;
            }
        }


        public override void SaveClick()
        {
            try
            {
                // With fewer than two entries, or when the selected row's Value is DBNull, no
                // saved configuration is chosen, so saving falls through to Save As.
                if (_comboBoxSavedConfiguration.Items.Count < 2)
                {
                    SaveFileAs();
                    return;
                }
                DataRowView dataRowView = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                // A selection that is not a DataRowView saves nothing.
                if (dataRowView == null)
                {
                    return;
                }
                if (dataRowView["Value"] is DBNull)
                {
                    SaveFileAs();
                    return;
                }
                string text = dataRowView["Value"].ToString();
                string path = null;
                string path2 = null;
                GetFiles(text, out path, out path2);
                // The old pair is deleted and replaced by copies of the current working files,
                // which overwrites the chosen configuration in place.
                InputOutputUtilities.DeleteFile(path);
                InputOutputUtilities.DeleteFile(path2);
                string fileName = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                string fileName2 = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.None);
                Common.Controls.DataSerializations.ElementFilterSelected.SetConfigurationName(fileName2, text);
                InputOutputUtilities.CopyFile(fileName, path);
                InputOutputUtilities.CopyFile(fileName2, path2);
                SerializeSortFilterController(_comboBoxSavedConfiguration.SelectedValue.ToString());
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" buttonSave_Click(object sender, EventArgs e)  ", ex);
            }
        }





        /// <summary>
        /// Writes the working files under the new name and deletes the old pair. It needs at least
        /// two entries and a selected row whose Value is not DBNull.
        /// </summary>
        public override void RenameClick()
        {
            try
            {
                if (_comboBoxSavedConfiguration.Items.Count <2)
                {
                    return;
                }
                string text = null;
                DataRowView dataRowView = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (dataRowView["Value"] is DBNull)
                {
                    return;
                }
                text = dataRowView["Value"].ToString();
                string text2 = null;
                FormGetValue formGetValue = new FormGetValue(_buttonRename.Text, typeof(string), Localization.GetString("messageEnterConfigurationName"));
                if (formGetValue.ShowDialog() == DialogResult.OK)
                {
                    text2 = formGetValue.ReturnValue;
                }
                if (!string.IsNullOrEmpty(text2))
                {
                    string path = null;
                    string path2 = null;
                    GetFiles(text2, out path, out path2);
                    // The existence check is skipped when the new name matches the old one
                    // ignoring case, e.g. renaming Walls to WALLS, because the file found would be
                    // the configuration itself.
                    if (!string.Equals(text, text2, StringComparison.OrdinalIgnoreCase) && System.IO.File.Exists(path))
                    {
                        Utilities.Utilities.ShowText(Localization.GetString("messageConfiguration001", text2));
                        return;
                    }
                    // Paths are first computed for the old name to delete its pair, then
                    // recomputed for the new name before copying.
                    GetFiles(text, out path, out path2);
                    InputOutputUtilities.DeleteFile(path);
                    InputOutputUtilities.DeleteFile(path2);
                    string fileName = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                    string fileName2 = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.None);
                    Common.Controls.DataSerializations.ElementFilterSelected.SetConfigurationName(fileName2, text2);
                    GetFiles(text2, out path, out path2);
                    InputOutputUtilities.CopyFile(fileName, path);
                    InputOutputUtilities.CopyFile(fileName2, path2);
                    // Stored sort/filter state is renamed only when singleCategory is set.
                    if (SortFilterController != null && !string.IsNullOrEmpty(singleCategory))
                    {
                        SortFilterController.Rename(singleCategory, text, text2);
                    }
                    _elementFilterSelected.ConfigurationName = text2;
                    _comboBoxSavedConfiguration.SelectedIndexChanged -= comboBoxSavedConfiguration_SelectedIndexChanged;
                    SetSavedConfiguration();
                    SetConfigurationControls();
                    _comboBoxSavedConfiguration.SelectedIndexChanged += comboBoxSavedConfiguration_SelectedIndexChanged;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" buttonRename_Click(object sender, EventArgs e)  ", ex);
            }
        }

        public override void DeleteClick()
        {
            try
            {
                DataRowView dataRowView = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                // Only a DBNull Value stops the delete; a selection that is not a DataRowView
                // still proceeds, using the combo box text as the name.
                if (dataRowView != null && dataRowView["Value"] is DBNull)
                {
                    return;
                }
                string text = null;
                text = _comboBoxSavedConfiguration.Text;
                string path = null;
                string path2 = null;
                GetFiles(text, out path, out path2);
                // Selection moves to the first entry before the named files are removed, so the
                // combo box no longer points at the configuration being deleted.
                _comboBoxSavedConfiguration.SelectedIndex = 0;
                InputOutputUtilities.DeleteFile(path);
                InputOutputUtilities.DeleteFile(path2);

                if (SortFilterController != null && !string.IsNullOrEmpty(singleCategory))
                {
                    SortFilterController.Delete(singleCategory, text);
                }

                SetSavedConfiguration();
                SetConfigurationControls();
                // Rebuilds the list and controls, then reloads the browser data through
                // CloseDataRefresh.
                CloseDataRefresh();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" buttonDelete_Click(object sender, EventArgs e)  ", ex);
            }
        }

    }
}
