/*
 * Lets the user pick a calculation standard, which is the name of a subfolder of the normatives
 * library, and stores the choice in a Project Information text parameter. GetDirectory reads the
 * current value from that parameter. It can return that value without a prompt. Otherwise it lists
 * the library's subfolders in a modal FormShowData dialog. The static field _defaultNormative
 * links GetDirectory to the dialog's after-shown handler, so the handler can preselect the stored
 * standard. SetDirectory always prompts and writes the chosen value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using ElementId = Autodesk.Revit.DB.ElementId;
using Line = Autodesk.Revit.DB.Line;
using Autodesk.Revit.UI.Selection;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Normatives
{
    public class CalculationStandard
    {
        /// <summary>
        /// Parameter name used both to read the standard and to create the shared parameter that
        /// receives it.
        /// </summary>
        public static string CalculationStandard_ParameterName = "Calculation Standard";
        private static string _subFolder = GlobalConstantsBid.Global_Normatives;
        /// <summary>
        /// Set on every GetDirectory call and read only by GetDirectory_FormAfterShown, so the
        /// handler depends on GetDirectory having run first.
        /// </summary>
        private static string _defaultNormative = null;

        /// <summary>
        /// Appends the normatives subfolder to the library root; if Path.Combine throws, for
        /// example on a null root, the exception is logged and null is returned.
        /// </summary>
        public static string GetNormativeLibraryPath(string libraryPath)
        {
            try
            {
                string direcory = Path.Combine(libraryPath, _subFolder);
                return direcory;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetNormativeLibraryPath(Document document, string libraryPath)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Passes returnProjectInformation false so the dialog always appears, and
        /// writeProjectInformation true so the choice is saved; true only when a standard was
        /// chosen.
        /// </summary>
        public static bool SetDirectory(Document document, string libraryPathNormatives)
        {
            try
            {
                string directory = GetDirectory(document, libraryPathNormatives, false, true);
                if (directory != null)
                    return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SetDirectory(Document document, string libraryPathNormatives)  ", ex);
            }
            return false;
        }

        public static string GetDirectory(Document document, string libraryPathNormatives, bool returnProjectInformation, bool writeProjectInformation)
        {
            return GetDirectory(document, libraryPathNormatives, returnProjectInformation, writeProjectInformation, false);
        }

        /// <summary>
        /// getOnlyExisting true makes the method a pure read: it returns the stored value when
        /// returnProjectInformation is also true, and otherwise null, with no dialog.
        /// </summary>
        public static string GetDirectory(Document document, string libraryPathNormatives, bool returnProjectInformation, bool writeProjectInformation, bool getOnlyExisting)
        {
            try
            {
                // Reset before reading, so a value left from an earlier document or call cannot be
                // preselected or returned.
                _defaultNormative = null;
                Parameter parameter = ElementInfoCS.GetParameter(document.ProjectInformation, CalculationStandard_ParameterName);
                if (parameter != null)
                    _defaultNormative = parameter.AsString();

                // For example, a stored value "EN" with returnProjectInformation true returns "EN"
                // at once, and no folder listing or dialog follows.
                if (returnProjectInformation && _defaultNormative != null)
                    return _defaultNormative;

                if (getOnlyExisting)
                    return null;

                string[] directories = Directory.GetDirectories(libraryPathNormatives);
                DataTable table = new DataTable();
                table.Columns.Add("Directories");
                foreach (string directory in directories)
                {
                    string name = Path.GetFileName(directory);
                    // Folders whose names begin with an underscore are hidden, so "_Archive" is
                    // not offered while "EN" is.
                    if (name[0] != '_')
                        table.Rows.Add(new object[] { name });
                }
                table.DefaultView.Sort = "Directories";
                GC.Collect();

                FormShowData form = new FormShowData(table.DefaultView, "Project Data - Get Folder", DataGridViewSelectionMode.FullRowSelect,
                    new bool[] { true }, new int[] { 250 }, new string[] { "Directories" }, 1, new Size(350, 300), null);
                // Subscribed before ShowDialog because ShowDialog blocks until the modal form
                // closes.
                form.ShowDataAfterShown += new EventHandler(GetDirectory_FormAfterShown);
                form.ShowDialog();

                if (form.DialogResult == DialogResult.OK)
                {
                    DataGridViewSelectedRowCollection selectedRows = form.dataGrid.SelectedRows;
                    // A result is taken only when exactly one row is selected; no selection or
                    // several rows fall through to null.
                    if (selectedRows != null && selectedRows.Count == 1)
                    {
                        string calculationStandard = selectedRows[0].Cells["Directories"].Value.ToString();
                        if (writeProjectInformation)
                        {
                            // Creates a text shared parameter bound to the Project Information
                            // category, regenerates, then sets the value. Any failure here is
                            // swallowed, and the chosen name is still returned.
                            try
                            {
                                Dictionary<string, SharedParameters.Definition> definitions = new Dictionary<string, SharedParameters.Definition>();
                                CategorySet categories = new CategorySet();
                                categories.Insert(document.Settings.Categories.get_Item(BuiltInCategory.OST_ProjectInformation));
                                SharedParameters.Definition definition = new SharedParameters.Definition(CalculationStandard_ParameterName, ParameterType.Text, categories, true);
                                definitions.Add(CalculationStandard_ParameterName, definition);
                                SharedParameters.CreateSharedParametersNew(document, "CalculationStandard.txt", "CalculationStandard", definitions, true, false);
                                // Regeneration comes between creating the parameter and setting
                                // it, so that SetParameterValue runs on a regenerated document.
                                Utilities.Utilities.RegenerateDocument(document);
                                ElementInfoCS.SetParameterValue(document.ProjectInformation, CalculationStandard_ParameterName, calculationStandard);
                                Utilities.Utilities.RegenerateDocument(document);
                            }
                            catch
                            {
                            }
                        }
                        return calculationStandard;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetDirectory()  ", ex);
            }
            return null;
        }

        private static void GetDirectory_FormAfterShown(object sender, EventArgs e)
        {
            try
            {
                // When no stored standard exists, the grid keeps its default current cell.
                if (_defaultNormative != null)
                {
                    FormShowData form = sender as FormShowData;
                    if (form != null)
                    {
                        foreach (DataGridViewRow row in form.dataGrid.Rows)
                        {
                            try
                            {
                                string value = row.Cells["Directories"].Value.ToString();
                                // Uses ordinal, case-sensitive string equality, so "en" does not
                                // match a folder named "EN"; rows whose cell value throws are
                                // skipped.
                                if (value == _defaultNormative)
                                {
                                    // Moving CurrentCell makes the stored standard the row that is
                                    // highlighted when the dialog opens, and the loop stops at the
                                    // first match.
                                    form.dataGrid.CurrentCell = row.Cells["Directories"];
                                    break;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetDirectory_FormAfterShown(object sender, EventArgs e)  ", ex);
            }
        }

        /// <summary>
        /// All members are static; the instance constructor does nothing.
        /// </summary>
        public CalculationStandard()
        {
        }
    }
}
