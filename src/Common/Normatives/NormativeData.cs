/*
 * Lets the user pick and apply normative data files from a library folder to the active document.
 * ManageData asks CalculationStandard for a subfolder of the library's normatives folder.
 * ProceedFiles lists that folder's files with a given prefix, optionally filtered by the category
 * encoded in each file name. The list goes to a wizard form inside a sub-transaction that is
 * committed only on OK. Two other public methods find and load a single data file by calculation
 * parameter name. Exceptions are logged through DebugUtilities and returned as Result.Failed or
 * null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.Mui;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Normatives
{
      public class NormativeData
  {
    /// <summary>
    /// The constructor joins this subfolder name to the library path to form
    /// _libraryPathNormatives.
    /// </summary>
    private string _subFolder = GlobalConstantsBid.Global_Normatives;
    private ExternalCommandData _commandData;
    private Document _document;
    private string _libraryPath;
    private string _libraryPathNormatives;
    /// <summary>
    /// Public static mutable fields, so a change affects every instance.
    /// </summary>
    public static string PV_A_FileNamePrefix = "PV_A_";
    public static string CP_FileNamePrefix = "CP_";

    /// <summary>
    /// When null, the forms are built without an element list.
    /// </summary>
    public List<Element> Elements;
    /// <summary>
    /// -1 means no category filter. Any other value keeps only files whose parsed category equals
    /// it.
    /// </summary>
    public int CategoryId = -1;

    public NormativeData(ExternalCommandData commandData, string libraryPath)
    {
      _commandData = commandData;
      // The document is fixed to the one active at construction and is used by every later call.
      _document = _commandData.Application.ActiveUIDocument.Document;
      _libraryPath = libraryPath;
      _libraryPathNormatives=Path.Combine(_libraryPath, _subFolder);
    }

    public Result ManageData(string filePrefix, string formCaption)
    {
      try
      {
        // A null directory, for example one the user did not pick, falls through to Result.Failed.
        string dirNorm = CalculationStandard.GetDirectory(_document,
          _libraryPathNormatives,
          true,
          true);
        if (dirNorm != null)
        {
          return ProceedFiles(dirNorm, filePrefix, formCaption);
        }

      }
      catch (Exception e)
      {
        DebugUtilities.WriteLine(" ManageData()  ", e);
      }

      return Result.Failed;
    }
    /// <summary>
    /// Returns null for an empty folder and on exception. If files exist but none match, it returns
    /// a table with zero rows. dirNorm is combined under _libraryPathNormatives, and Path.Combine
    /// ignores that base when dirNorm is rooted.
    /// </summary>
    public DataTable GetNormativeFilesDataTable(string dirNorm, string filePrefix)
    {
      DataTable dt = null;
      try
      {
        string libraryPathNormatives_Normatives;
        libraryPathNormatives_Normatives=Path.Combine(_libraryPathNormatives,dirNorm);
        string[] files=System.IO.Directory.GetFiles(libraryPathNormatives_Normatives);
        if (files.Length == 0)
        { 
           return null; 
        }
        dt = new DataTable();
        dt.Columns.Add("FullPath");
        dt.Columns.Add("Files");
        dt.Columns.Add("WizzardStep", typeof(string));
        foreach (string fullFile in files)
        {
            try
            {
                string file= System.IO.Path.GetFileName(fullFile);
                // The comparison is case-sensitive. Substring throws when the name is shorter than
                // the prefix; for example "a.txt" against "PV_A_" throws, and the empty catch
                // skips that file.
                if (file.Substring(0, filePrefix.Length) == filePrefix)
                {
                    if (CategoryId != -1)
                    {
                        // A file whose name cannot be parsed into a category is skipped by the
                        // same empty catch.
                        DataReaderData.FileNameInfoData fnid = DataReaderData.FileNameInfoData.Init(file);
                        if ((int)fnid.Category == CategoryId)
                        {
                            dt.Rows.Add(fullFile, file, GetWizzardStepName(file));
                        }
                    }
                    else
                    {
                        dt.Rows.Add(fullFile, file, GetWizzardStepName(file));
                    }
                }
            }
            catch { }
        }

        // Only DefaultView is sorted. Rows keep the directory listing order, so Rows[0] in
        // ProceedFiles is the first listed file, not the first by name.
        dt.DefaultView.Sort = "Files";

        System.GC.Collect();
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" GetDataTable(string dirNorm, string filePrefix)  ", ex);
      }
      return dt;
    }
    private Result ProceedFiles(string dirNorm, string filePrefix, string formCaption)
    {
      try
      {
        DataTable filenamesDataTable = this.GetNormativeFilesDataTable(dirNorm, filePrefix);

        // Both a null table and a table with no rows end here with a message and Result.Failed.
        if ((filenamesDataTable == null) || ((filenamesDataTable != null)&&(filenamesDataTable.Rows.Count==0)))
        {
          MessageBox.Show(string.Format(Localization.GetString("messageFilesForNormativeNotFound"), dirNorm),
            Localization.GetString("messageBoxCaptionMessage"),
            MessageBoxButtons.OK,
            MessageBoxIcon.Information);
          return Result.Failed;
        }

        // A SubTransaction can start only inside an open transaction on the document. If it cannot
        // start, the outer catch logs the error and Result.Failed is returned.
        SubTransaction subTransaction;
        subTransaction = new SubTransaction(_document);
        subTransaction.Start();

        try
        {
          GeneralParameterCreatorFormWithWizzard f = null;
          if (Elements == null)
          {
            f = new GeneralParameterCreatorFormWithWizzard(
              _commandData,
              Localization.GetString("globalCaptionProjectData"),
              filenamesDataTable);
          }
          else
          {
            f = new GeneralParameterCreatorFormWithWizzard(
              _commandData,
              Localization.GetString("globalCaptionProjectData"),
              Elements,
              filenamesDataTable);
          }
          f.dataReader.UseProjectInfoFilter = true;
          f.dataReader.InsertOnlyYellowFieldsToConfigure = true;
          f.dataReader.LibraryDirectory = this._libraryPath;
          if ((filenamesDataTable != null) && (filenamesDataTable.Rows.Count > 0))
          {
            f.dataReader.InitialFilePath = filenamesDataTable.Rows[0]["FullPath"].ToString();
          }

          // OK commits the form's changes; any other result, or an exception while the form runs,
          // rolls them back.
          DialogResult r = f.ShowDialog();
          if (r == DialogResult.OK)
          {
            subTransaction.Commit();
            return  Result.Succeeded;
          }
          else
          {
            subTransaction.RollBack();
            return Result.Failed;
          }
        }
        catch
        {
          subTransaction.RollBack();
          return Result.Failed;
        }


      }
      catch (Exception e)
      {
        DebugUtilities.WriteLine(" ProceedFiles(string dirNorm)  ", e);
      }
      return Result.Failed;
    }

    /// <summary>
    /// Splits the file name on dots and returns the chunk just before the first chunk starting with
    /// "sn_", ignoring case. For example, "CP_Walls.Step1.SN_2.txt" gives "Step1". If no chunk
    /// matches, or the match is the first chunk, chunk 0 is returned. An empty or null name gives
    /// "Undefined Step".
    /// </summary>
    private string GetWizzardStepName(string file)
    {
        if (!string.IsNullOrEmpty(file))
        {
            string[] chank = file.Split('.');
            int stepIndex = 0;
            for (int i = 0; i < chank.Length; i++)
            {
                if (chank[i].ToLower().StartsWith("SN_".ToLower()))
                {
                    stepIndex = i;
                    break;
                }
            }

            if (stepIndex != 0) 
            {
                stepIndex = stepIndex - 1;
            };
            
            return chank[stepIndex];
        }

        return "Undefined Step";
    } 
    /// <summary>
    /// Opens the single-file form for the double-clicked row's FullPath inside a sub-transaction.
    /// On OK it commits, regenerates the document and turns the current cell green if project
    /// parameters were created. Any exception is swallowed.
    /// </summary>
    private void ProceedFiles_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
      try
      {
        DataGridView dt = sender as DataGridView;
        if (dt != null)
        {
          SubTransaction subTransaction;
          subTransaction = new SubTransaction(_document);
          subTransaction.Start();

          try
          {
            GeneralParameterCreatorForm f = null;
            if (Elements == null)
            {
              f = new GeneralParameterCreatorForm(
                _commandData,
                Localization.GetString("globalCaptionProjectData"));
            }
            else
            {
              f = new GeneralParameterCreatorForm(
                _commandData,
                Localization.GetString("globalCaptionProjectData"),
                Elements);
            }
            f.dataReader.UseProjectInfoFilter = true;
            f.dataReader.InsertOnlyYellowFieldsToConfigure = true;
            f.dataReader.LibraryDirectory = this._libraryPath;
            f.dataReader.InitialFilePath = dt.Rows[e.RowIndex].Cells["FullPath"].Value.ToString();

            DialogResult r=f.ShowDialog();
            if (r == DialogResult.OK)
            {
              subTransaction.Commit();
              Utilities.Utilities.RegenerateDocument(_document);
              if (f.CreateProjectParametersRun)
              { 
                dt.CurrentCell.Style.BackColor = System.Drawing.Color.LightGreen; 
              }
            }
            else
            {
              subTransaction.RollBack();
            }
          }
          catch
          {
            subTransaction.RollBack();
          }
        }
      }
      catch { }

    }
    /// <summary>
    /// Returns null when no file is found, when the file's format is rejected, when it yields no
    /// rows, or on exception.
    /// </summary>
    public DataTable GetDataTableByCalculationParameterName(string fileGroupPrefix, string parameterName)
    {
      try
      {
        string file =GetFileNameByCalculationParameterName(fileGroupPrefix, parameterName);
        if (file == null) { return null; }
        DataTable dt=null;
        DataReaderData dr = new DataReaderData(this._document, file);
        if (dr.goodFormat)
        {
          // ToDataTable runs only when the reader accepted the file's format.
          dt=dr.ToDataTable(this._document);
        }
        else
        {
          return null;
        }
        if (dt.Rows.Count == 0)
        {
          return null;
        }
        return dt;
      }
      catch (Exception e)
      {
        DebugUtilities.WriteLine(" GetDataTableByCalculationParameterName(string fileGroupPrefix, string parameterName)  ", e);
      }
      return null;

    }
    /// <summary>
    /// Resolves the basis library path and a subfolder through CalculationStandard. It then
    /// searches that folder's *.txt files for one matching the group prefix and parameter name, and
    /// returns null when no folder is chosen or on exception.
    /// </summary>
    public string GetFileNameByCalculationParameterName(string fileGroupPrefix, string parameterName)
    {
      try
      {
        string BasisPath = CalculationStandard.GetNormativeLibraryPath(_libraryPath);
        string dirBasis = CalculationStandard.GetDirectory(_document,
              BasisPath,
              true,
              true,
              true);
        if (dirBasis == null)
        { 
            return null; 
        }
        string _libraryPathNormativesBasis = Path.Combine(BasisPath, dirBasis);
    
        string file = DataReaderData.FileNameInfoData.GetFileNameByCalculationParameterName(_libraryPathNormativesBasis, "*.txt", fileGroupPrefix, parameterName);
        return file;
      }
      catch (Exception e)
      {
        DebugUtilities.WriteLine(" GetFileNameByCalculationParameterName(string parameterName)  ", e);
      }
      return null;
    }

    /// <summary>
    /// Lists the subfolders of the normatives folder, leaving out names that begin with '_'. It
    /// shows them sorted in a selection dialog and returns the chosen name only when OK is pressed
    /// with exactly one row selected; otherwise it returns null.
    /// </summary>
    private string GetDirectory_00()
    {
      String[] dirs;
      try
      {
        dirs = Directory.GetDirectories(_libraryPathNormatives);

        DataTable dirsTable = new DataTable();
        dirsTable.Columns.Add("Directories");
        foreach (string dir in dirs)
        {
            string fileName = System.IO.Path.GetFileName(dir);
            if (fileName[0] != '_')
            {
                dirsTable.Rows.Add(fileName);
            }

        }
        dirsTable.DefaultView.Sort = "Directories";
        System.GC.Collect();
        FormShowData f = new FormShowData(
            dirsTable.DefaultView,
            "Project Data - Get Folder",
            DataGridViewSelectionMode.FullRowSelect,
            new bool[] { true },
            new int[] { 250 },
            new string[] { "Directories" },
            1,
            new System.Drawing.Size(350, 300),null);
        f.ShowDialog();
        if (f.DialogResult == System.Windows.Forms.DialogResult.OK)
        {
          var selRows = f.dataGrid.SelectedRows;
          if ((selRows != null) && (selRows.Count == 1))
          {
            return selRows[0].Cells["Directories"].Value.ToString();
          }
        }
      }
      catch (Exception e)
      {
        DebugUtilities.WriteLine(" GetDirectory()  ", e);
      }


      return null;
    }
  }
}
