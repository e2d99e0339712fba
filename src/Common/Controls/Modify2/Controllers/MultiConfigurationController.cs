/*
 * Saves and restores named snapshots of two settings files: the element browser's
 * selected-parameters file and its grouping file. The snapshots are kept in a separate folder for
 * each category, under "MC", and each path is resolved through ApplicationData.GetFileName.
 * InitController must run first. It copies the two file names from the browser's existing
 * ElementInfoControlerModify2 controller and adds the Save and Open items to the grid context
 * menu. Without it, the click handlers work on null fields. Save copies the two current files to
 * sp_<name>.xml and sg_<name>.xml. Open lists the sp_ files, copies the chosen pair back over the
 * current files, and asks the host form to refresh.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Ac.Mui;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.IO;
using System.Windows.Forms;
using RevitCommandData = Autodesk.Revit.UI.ExternalCommandData;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Interfaces;
using Microsoft.VisualBasic;
using System.Drawing;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2.Controllers
{
  /*Variant Manager*/
  public class MultiConfigurationController : ElementInfoControlerModify2, IFormModifyElementsGroupingByParametersController
  {
    /// <summary>
    /// Relative folder name. It is combined with a category name and then passed to
    /// ApplicationData.GetFileName to get a real path.
    /// </summary>
    private string _multiConfigurationFolder = "MC";

    private string selectedParametersFileName;
    private string groupingFileName;
    private ElementBrowser _elementBrowser;
    private RevitCommandData _commandData;
    private Autodesk.Revit.DB.Document _document;

    private ToolStripSeparator miSeparatorMultiConfiguration;
    private ToolStripMenuItem miOpen;
    private ToolStripMenuItem miSave;

    public void InitController(ref ElementBrowser elementBrowser)
    {
      _elementBrowser = elementBrowser;
      // If the browser's controller is any other type, no menu items are added and every field
      // stays null.
      ElementInfoControlerModify2 controller = _elementBrowser.controler as ElementInfoControlerModify2;
      if (controller != null)
      {
        groupingFileName = controller.groupingFileName;
        selectedParametersFileName = controller.selectedParametersFileName;
        _commandData = _elementBrowser.commandData;
        _document = _elementBrowser.commandData.Application.ActiveUIDocument.Document;
        ContextMenuStrip contextMenu = elementBrowser.bidBrowser.GridContextMenu;
        // The leading toolStripSeparator4 item is removed before the insert index is computed, so
        // it is not counted as the first separator.
        if (contextMenu.Items[0].Name == "toolStripSeparator4")
        {
          contextMenu.Items.RemoveAt(0);
        }
        int index = contextMenu.Items.GetFirstMenuSeparatorIndex() + 1;

        miSeparatorMultiConfiguration = new ToolStripSeparator();
        miSeparatorMultiConfiguration.Name = "miSeparatorMultiConfiguration";

        // All three items are inserted at the same index, so each later insert pushes the earlier
        // ones down. With index 3, the final order is miSave at 3, miOpen at 4 and the separator
        // at 5.
        contextMenu.Items.Insert(index, miSeparatorMultiConfiguration);

        miOpen = new ToolStripMenuItem();
        miOpen.Name = "miOpen";
        miOpen.Text = "miOpen";
        miOpen.Click += miOpen_Click;

        contextMenu.Items.Insert(index, miOpen);

        miSave = new ToolStripMenuItem();
        miSave.Name = "miSave";
        miSave.Text = "miSave";
        miSave.Click += miSave_Click;
        contextMenu.Items.Insert(index, miSave);
      }
    }

    void miOpen_Click(object sender, EventArgs e)
    {
      OpenConfiguration("sp_", "vz");
    }
    void miSave_Click(object sender, EventArgs e)
    {
      SaveFile();
    }

    private void SaveFile()
    {
      // A cancelled or empty InputBox returns an empty string, and then nothing is saved.
      string input1 = Interaction.InputBox("vz", "Starting vz", "", -1, -1);

      if (!string.IsNullOrEmpty(input1))
      {
        List<string> categoryNames = _elementBrowser.GetSelectedCategoriesNames();
        // Snapshots belong to one category folder, so saving happens only when exactly one
        // category is selected.
        if (categoryNames.Count != 1)
        {
          return;
        }

        string categoryDir = Path.Combine(_multiConfigurationFolder, categoryNames[0]);
        string fileNameSaveParams = Path.Combine(categoryDir, "sp_" + input1 + ".xml");
        string fileNameSaveGroups = Path.Combine(categoryDir, "sg_" + input1 + ".xml");

        // The targets use FileExistsAction.Delete and the sources below use None. File.Copy
        // without an overwrite flag throws if the destination exists, so saving under an existing
        // name replaces that snapshot.
        string filenameParam = ApplicationData.GetFileName( fileNameSaveParams, ApplicationData.FileExistsAction.Delete);
        string filenameGroups = ApplicationData.GetFileName(fileNameSaveGroups, ApplicationData.FileExistsAction.Delete);

        string selectedParametersFileNameExist = ApplicationData.GetFileName(selectedParametersFileName, ApplicationData.FileExistsAction.None);
        string filenameGroupsExist = ApplicationData.GetFileName(groupingFileName, ApplicationData.FileExistsAction.None);

        // No exception handling here, so a failed copy propagates out of the click handler. The
        // parameters copy runs before the groups copy.
        System.IO.File.Copy(selectedParametersFileNameExist, filenameParam);
        System.IO.File.Copy(filenameGroupsExist, filenameGroups);
      }
    }

    private void OpenConfiguration(string filePrefix, string formCaption)
    {
      try
      {
        List<string> categoryParamNames = _elementBrowser.GetSelectedCategoriesNames();
        if (categoryParamNames.Count != 1)
        {
          return;
        }
        // This relative path is reused below to build the sp_ and sg_ names of the chosen
        // configuration.
        string fullPathName = Path.Combine(_multiConfigurationFolder, categoryParamNames[0]);
        string dirMultiConfigurations = ApplicationData.GetFileName(fullPathName, ApplicationData.FileExistsAction.None);
        // Directory.GetFiles throws if the category folder does not exist yet. The outer catch
        // logs this and no dialog opens.
        var dirFiles = Directory.GetFiles(dirMultiConfigurations);

        //create table
        DataTable packagesDataTable;
        {
          packagesDataTable = new DataTable();
          packagesDataTable.Columns.Add("FullPath");
          packagesDataTable.Columns.Add("Files");

          foreach (string f in dirFiles)
          {
            try
            {
              string nameFile = Path.GetFileName(f);
              // Substring throws for file names shorter than the prefix, and the inner catch skips
              // those files. Example: with prefix "sp_", the file "sp_Doors.xml" becomes the row
              // (full path, "Doors").
              if (nameFile.Substring(0, filePrefix.Length) == filePrefix)
              {
                packagesDataTable.Rows.Add(f, Path.GetFileNameWithoutExtension(nameFile).Substring(filePrefix.Length));
              }
            }
            catch
            {
              ;
            }
          }
          // The dialog receives DefaultView, so this sort by display name is what the user sees.
          packagesDataTable.DefaultView.Sort = "Files";
          GC.Collect();

          string captionFiles = Localization.GetString("globalCaptionFiles");
          FormShowData form = new FormShowData(packagesDataTable.DefaultView, formCaption, DataGridViewSelectionMode.FullRowSelect,
            new bool[] { false, true }, new int[] { 10, 250 }, new string[] { "FullPath", captionFiles }, 1, new Size(550,300), null);
          ToolStripMenuItem tempMI1 = new ToolStripMenuItem();
          tempMI1.Name = "vzTestToolStripMenuItem";
          tempMI1.Size = new System.Drawing.Size(118, 22);
          tempMI1.Text = "vz 444444";
          tempMI1.Click += new System.EventHandler(this.vzTestToolStripMenuItem_Click);
          form.ShowDialog();
          // only one row is selected
          if (form.DialogResult == System.Windows.Forms.DialogResult.OK && form.dataGrid.SelectedRows.Count == 1)
          {
            // Only the display name is read from the row. Both snapshot files are rebuilt from it,
            // so the sg_ file must exist beside the sp_ file. If it is missing, the second copy
            // throws after the parameters file has already been replaced, and the outer catch logs
            // it.
            DataGridViewRow row = form.dataGrid.SelectedRows[0];
            string configurationName = row.Cells["Files"].Value.ToString();
            string fileNameOpenParams = Path.Combine(fullPathName, "sp_" + configurationName + ".xml");
            string fileNameOpenGroups = Path.Combine(fullPathName, "sg_" + configurationName + ".xml");

            string filenameParamOpen = ApplicationData.GetFileName(fileNameOpenParams, ApplicationData.FileExistsAction.None);
            string filenameGroupsOpen = ApplicationData.GetFileName(fileNameOpenGroups, ApplicationData.FileExistsAction.None);
            // The current files are resolved with Delete so that the copies can overwrite them.
            string selectedParametersFileNameDelete = ApplicationData.GetFileName(selectedParametersFileName, ApplicationData.FileExistsAction.Delete);
            string filenameGroupsDelete = ApplicationData.GetFileName(groupingFileName, ApplicationData.FileExistsAction.Delete);

            File.Copy(filenameParamOpen, selectedParametersFileNameDelete);
            File.Copy(filenameGroupsOpen, filenameGroupsDelete);

            // A refresh is requested only when the hosting form implements IExitCodes.
            IExitCodes formParent = _elementBrowser.FindForm() as IExitCodes;
            if (formParent != null)
            {
              formParent.CloseDataRefresh();
            }
          }
        }
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" ProceedFiles(string dirNorm)  ", ex);
      }

    }

    private void vzTestToolStripMenuItem_Click(object sender, EventArgs e)
    {

    }
  }
}
