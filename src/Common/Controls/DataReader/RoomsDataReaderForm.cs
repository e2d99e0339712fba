/*
 * Shows a data reader grid for room data inside a Revit command and highlights how its columns
 * relate to room parameters in the active document. When the grid's data source changes, SetColors
 * marks ID columns pink and read-only. It then creates a temporary room to learn which column
 * names already exist as room parameters. Headers of columns that the shared-parameter check
 * reports as not created are grayed, and their definitions are kept in forCreationParamDefs for
 * the Create Project Parameters button. Window position and size are kept in static fields, so
 * they carry over to the next instance in the same application domain.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader
{

  public class RoomsDataReaderForm : System.Windows.Forms.Form, F1Help
  {

    #region components and functions

    private System.ComponentModel.IContainer components;
    DataReaderControl dataReader;
    private System.Windows.Forms.Button buttonOk;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    private System.Windows.Forms.Button buttonCreateProjectParameters;


    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.dataReader = new DataReaderControl();
      this.buttonOk = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
      this.buttonCreateProjectParameters = new System.Windows.Forms.Button();
      this.tableLayoutPanel2.SuspendLayout();
      this.SuspendLayout();
      // 
      // dataReader
      // 
      this.dataReader.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.dataReader.Location = new System.Drawing.Point(0, -1);
      this.dataReader.Name = "dataReader";
      this.dataReader.Size = new System.Drawing.Size(780, 433);
      this.dataReader.TabIndex = 0;
      // 
      // buttonOk
      // 
      this.buttonOk.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.buttonOk.AutoSize = true;
      this.buttonOk.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.buttonOk.Location = new System.Drawing.Point(149, 3);
      this.buttonOk.MinimumSize = new System.Drawing.Size(80, 23);
      this.buttonOk.Name = "buttonOk";
      this.buttonOk.Size = new System.Drawing.Size(80, 23);
      this.buttonOk.TabIndex = 0;
      this.buttonOk.Text = "OK";
      this.buttonOk.UseVisualStyleBackColor = true;
      this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
      // 
      // buttonCancel
      // 
      this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.buttonCancel.AutoSize = true;
      this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.buttonCancel.Location = new System.Drawing.Point(235, 3);
      this.buttonCancel.MinimumSize = new System.Drawing.Size(80, 23);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(80, 23);
      this.buttonCancel.TabIndex = 1;
      this.buttonCancel.Text = "Cancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
      // 
      // tableLayoutPanel2
      // 
      this.tableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.tableLayoutPanel2.AutoSize = true;
      this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.tableLayoutPanel2.ColumnCount = 3;
      this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel2.Controls.Add(this.buttonCancel, 2, 0);
      this.tableLayoutPanel2.Controls.Add(this.buttonOk, 1, 0);
      this.tableLayoutPanel2.Controls.Add(this.buttonCreateProjectParameters, 0, 0);
      this.tableLayoutPanel2.Location = new System.Drawing.Point(454, 397);
      this.tableLayoutPanel2.Name = "tableLayoutPanel2";
      this.tableLayoutPanel2.RowCount = 1;
      this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel2.Size = new System.Drawing.Size(318, 29);
      this.tableLayoutPanel2.TabIndex = 10;
      // 
      // buttonCreateProjectParameters
      // 
      this.buttonCreateProjectParameters.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.buttonCreateProjectParameters.AutoSize = true;
      this.buttonCreateProjectParameters.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.buttonCreateProjectParameters.Location = new System.Drawing.Point(3, 3);
      this.buttonCreateProjectParameters.MinimumSize = new System.Drawing.Size(80, 23);
      this.buttonCreateProjectParameters.Name = "buttonCreateProjectParameters";
      this.buttonCreateProjectParameters.Size = new System.Drawing.Size(140, 23);
      this.buttonCreateProjectParameters.TabIndex = 2;
      this.buttonCreateProjectParameters.Text = "Create Project Parameters";
      this.buttonCreateProjectParameters.UseVisualStyleBackColor = true;
      this.buttonCreateProjectParameters.Click += new System.EventHandler(this.buttonCreateProjectParameters_Click);
      // 
      // RoomsDataReaderForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(777, 427);
      this.Controls.Add(this.tableLayoutPanel2);
      this.Controls.Add(this.dataReader);
      this.Name = "RoomsDataReaderForm";
      this.ShowIcon = false;
      this.Text = "RoomsDataReaderForm";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DataReaderForm_FormClosing);
      this.Load += new System.EventHandler(this.DataReaderForm_Load);
      this.tableLayoutPanel2.ResumeLayout(false);
      this.tableLayoutPanel2.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion


    /// <summary>
    /// Set only by the constructors that take ExternalCommandData; the parameterless constructor
    /// leaves these null, and SetColors and CreateEmptyRooms dereference them.
    /// </summary>
    ExternalCommandData _commandData = null;
    Document _document = null;
    PhaseArray _phaseArray = null;

    /// <summary>
    /// Column name to parameter info, copied from the data reader when the grid gets columns;
    /// SetColors reads parameterType from it and SetParameterFromDataGridView reads
    /// displayUnitType.
    /// </summary>
    Dictionary<string, DataReaderParameterInfo> _dataReaderParameterInfo = null;
    /// <summary>
    /// Definitions for columns that have a known parameter type but no matching room parameter;
    /// rebuilt on every SetColors run.
    /// </summary>
    Dictionary<string, SharedParameters.Definition> paramDefs = null;
    /// <summary>
    /// Subset of paramDefs that the shared-parameter check reported as not created and that are
    /// visible, non-group grid columns; this is what the Create Project Parameters button sends.
    /// </summary>
    Dictionary<string, SharedParameters.Definition> forCreationParamDefs = null;
    public RoomsDataReaderForm()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Wires the data reader to the command and caches the document and its phases; _phaseArray[0]
    /// is the phase later used for the temporary room.
    /// </summary>
    public RoomsDataReaderForm(ExternalCommandData commandData) : this()
    {
      _commandData = commandData;
      _document = commandData.Application.ActiveUIDocument.Document;
      dataReader.CommandData = commandData;

      _phaseArray = commandData.Application.ActiveUIDocument.Document.Phases;

      Ac.Mui.Localization.SetControlsText(this);
    }

    string _formName;
    /// <summary>
    /// Only this constructor subscribes to the grid's DataSourceChanged, so forms built with the
    /// other constructors never run SetColors or fill forCreationParamDefs.
    /// </summary>
    public RoomsDataReaderForm(ExternalCommandData commandData, string FormName) : this(commandData)
    {
      _formName = FormName;
      Text = FormName;
      dataReader.bidBrowser.DataGridView.DataSourceChanged += new EventHandler(bidBrowser_DataSourceChanged);
    }

    /// <summary>
    /// Skips the refresh when the new source has no columns, leaving the previous parameter info
    /// and colors in place.
    /// </summary>
    void bidBrowser_DataSourceChanged(object sender, EventArgs e)
    {
      if (dataReader.bidBrowser.dataGridView.Columns.Count > 0)
      {
        _dataReaderParameterInfo = dataReader.DataReaderParameterInfo;
        SetColors();
      }
    }

    private void SetColors()
    {

      //Раскрашиваем колонки с Ид
      foreach (DataGridViewColumn dataGridViewColumn in dataReader.bidBrowser.DataGridView.Columns)
      {
        // A column counts as an ID column when its name contains header_ID anywhere in it, unless
        // it is one of the browser's grouping fields.
        if (dataGridViewColumn.Name.Contains(DataReaderGlobalParameters.header_ID) &&
            !dataReader.bidBrowser.GroupFields.Contains(dataGridViewColumn.Name))
        {
          dataReader.bidBrowser.DataGridView.Columns[dataGridViewColumn.Name].DefaultCellStyle.BackColor = Color.LightPink;
          dataReader.bidBrowser.DataGridView.Columns[dataGridViewColumn.Name].ReadOnly = true;
        }
      }

      //Изменяем цвет параметров, которых еще нет у проекта

      //Создаем список имен параметров из DataTable
      if (_dataReaderParameterInfo != null && _dataReaderParameterInfo.Count > 0)
      {
        // Names are taken from the underlying DataTable rather than from the grid columns.
        List<string> dataTableParams = new List<string>();
        foreach (DataColumn item in dataReader.bidBrowser.DataTable.Columns)
          dataTableParams.Add(item.ColumnName);

        List<string> projectParams = new List<string>();

        //Пытаемся создать в проекте комнату
        SubTransaction subTransaction = new SubTransaction(_commandData.Application.ActiveUIDocument.Document);

        // A Revit SubTransaction can only start inside an already open Transaction, so this probe
        // depends on the calling command having one open.
        subTransaction.Start();
        try
        {
          Phase phase = _phaseArray[0];

          // A throwaway room is created to read the full parameter set a room has in this
          // document; the GUID gives it a name that is unique per call.
          Room room = _commandData.Application.ActiveUIDocument.Document.Create.NewRoom(phase);
          room.Name = Guid.NewGuid().ToString();

          ParameterSet roomParametrsSet = room.Parameters;
          foreach (Parameter parameter in roomParametrsSet)
          {
            if (dataTableParams.Contains(parameter.Definition.Name))
              projectParams.Add(parameter.Definition.Name);
          }

          // Rolling back removes the room again, so the probe leaves no change in the model;
          // projectParams keeps the names that matched.
          subTransaction.RollBack();
        }
        catch
        {
          // On any failure the probe is abandoned, and projectParams stays partly or wholly empty,
          // so more columns are then treated as missing from the project.
          if (subTransaction.GetStatus() == TransactionStatus.Started)
            subTransaction.RollBack();
        }


        Categories categories = _document.Settings.Categories;
        paramDefs = new Dictionary<string, Utilities.SharedParameters.Definition>();
        CategorySet categorySet = new CategorySet();
        categorySet.Insert(categories.get_Item(BuiltInCategory.OST_Rooms));
        foreach (string param in dataTableParams)
        {
          // Example: for columns Name and Finish, where Name matched a room parameter and Finish
          // has a parameterType in the info, only Finish gets a definition, bound to the Rooms
          // category under PG_GENERAL; columns with a null parameterType are skipped.
          if (_dataReaderParameterInfo.ContainsKey(param) && !projectParams.Contains(param))
          {
            if (_dataReaderParameterInfo[param].parameterType != null)
              paramDefs[param] = new Utilities.SharedParameters.Definition(param,(ParameterType)_dataReaderParameterInfo[param].parameterType, categorySet, BuiltInParameterGroup.PG_GENERAL, true, false);
          }
        }

        
        // The check uses the room shared-parameter file and group, and its results are read back
        // through the static ExistingParametersList and NotCreatedParameters properties, so they
        // must be read right after this call.
        PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.SharedParameters.CheckSharedParameters(_document, RoomSpaceGlobalParameters.RoomSharedParametersFile, RoomSpaceGlobalParameters.RoomSharedParametersGroupName, paramDefs, false, false);

        List<string> projectParamsTemp = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.SharedParameters.ExistingParametersList;
        List<string> notCreatedParams = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.SharedParameters.NotCreatedParameters;

        forCreationParamDefs = new Dictionary<string, Utilities.SharedParameters.Definition>();

        // Group fields and names that are not grid columns are left out, so the button only
        // creates parameters whose headers the user sees grayed.
        foreach(string col in notCreatedParams)
          if (dataReader.bidBrowser.dataGridView.Columns.Contains(col) && !dataReader.bidBrowser.GroupFields.Contains(col))
          {
            dataReader.bidBrowser.dataGridView.Columns[col].HeaderCell.Style.BackColor = Color.DarkGray;
            forCreationParamDefs.Add(col, paramDefs[col]);
          }

      }

    }




    /// <summary>
    /// Setting DialogResult on a form shown modally closes it and returns that value to the caller.
    /// </summary>
    private void buttonOk_Click(object sender, EventArgs e)
    {
      DialogResult = System.Windows.Forms.DialogResult.OK;
    }

    private void buttonCancel_Click(object sender, EventArgs e)
    {
      DialogResult = System.Windows.Forms.DialogResult.Cancel;
    }


    /// <summary>
    /// Relies on forCreationParamDefs from the last SetColors run; before any data has been loaded
    /// it is null and the user gets the no-parameters message.
    /// </summary>
    private void buttonCreateProjectParameters_Click(object sender, EventArgs e)
    {
      try
      {
        if (forCreationParamDefs != null && forCreationParamDefs.Count != 0)
        {
          Categories categories = _document.Settings.Categories;
          CategorySet categorySet = new CategorySet();
          categorySet.Insert(categories.get_Item(BuiltInCategory.OST_Rooms));
          
          
          // Creates the listed definitions from the room shared-parameter file and group; any
          // exception from it is shown in full, with stack trace, in an error box.
          PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.SharedParameters.CreateSharedParametersNew(_document, 
                                                                                                       RoomSpaceGlobalParameters.RoomSharedParametersFile, 
                                                                                                       RoomSpaceGlobalParameters.RoomSharedParametersGroupName, 
                                                                                                       forCreationParamDefs, 
                                                                                                       true, 
                                                                                                       false);
          
          string createdParameters = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.SharedParameters.CreatedParameters;
          string existedParameters = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.SharedParameters.ExistingParameters;
        }
        else
        {
          MessageBox.Show(Ac.Mui.Localization.GetString("messageNoParametersForCreation"),
          Ac.Mui.Localization.GetString("messageBoxCaptionMessage"),
          MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
      }
      catch(Exception ex)
      {
        MessageBox.Show(ex.ToString(),
        Ac.Mui.Localization.GetString("messageBoxCaptionMessage"),
        MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// Creates one room per data-table row in the first phase and copies into it every grid column
    /// whose name matches a room parameter. The table must have a columnName_Name column; otherwise
    /// the user is told so and the dialog result becomes Cancel.
    /// </summary>
    private void CreateEmptyRooms()
    {
      DataTable dataTable = dataReader.bidBrowser.DataTable;
      if (dataTable.Columns.Contains(DataReaderGlobalParameters.columnName_Name))
      {
        // With no phases, or a null first phase, the method returns without creating anything or
        // showing a message.
        PhaseArray phaseArray = _commandData.Application.ActiveUIDocument.Document.Phases;
        if (phaseArray != null)
          if (phaseArray.Size > 0 && phaseArray[0] != null)
          {
            try
            {
              foreach (DataRow dataRow in dataTable.Rows)
              {
                Phase phase = phaseArray[0];
                Room room = null;
                {
                  // Each room is committed in its own subtransaction, so a failure for one row
                  // leaves rooms from earlier rows in place and that row gets no parameters.
                  SubTransaction subTransaction = new SubTransaction(_commandData.Application.ActiveUIDocument.Document);

                  subTransaction.Start();
                  try
                  {
                    room = _commandData.Application.ActiveUIDocument.Document.Create.NewRoom(phase);
                    subTransaction.Commit();
                  }
                  catch
                  {
                    if (subTransaction.GetStatus() == TransactionStatus.Started)
                      subTransaction.RollBack();
                  }

                }


                if (room != null)
                {
                  foreach (DataGridViewColumn dataGridViewColumn in dataReader.bidBrowser.dataGridView.Columns)
                  {
                    Parameter param = room.get_Parameter(dataGridViewColumn.Name);
                    if (param != null)
                    {
                      try
                      {
                        // A failing column is reported with its name and the loop continues with
                        // the next column; any other exception ends the loop over the remaining
                        // rows.
                        SetParameterFromDataGridView(param, dataGridViewColumn.Name, dataRow[dataGridViewColumn.Name]);
                      }
                      catch (Exception ex)
                      {
                        MessageBox.Show(ex.Message + "\n" + dataGridViewColumn.Name,
                          Ac.Mui.Localization.GetString("messageBoxCaptionMessage"),
                          MessageBoxButtons.OK, MessageBoxIcon.Error);
                      }

                    }
                  }
                }
              }
            }
            catch (Exception ex)
            {
              MessageBox.Show(ex.Message,
                Ac.Mui.Localization.GetString("messageBoxCaptionError"),
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
          }
        return;
      }
      MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageYourFileMustContainColumn"), DataReaderGlobalParameters.columnName_Name),
                          Ac.Mui.Localization.GetString("messageBoxCaptionMessage"),
                          MessageBoxButtons.OK, MessageBoxIcon.Information);
      DialogResult = System.Windows.Forms.DialogResult.Cancel;
    }


    /// <summary>
    /// Writes a cell value only when the parameter is writable and the DataTable column type
    /// matches the storage type: double to Double, string to String, int to Integer. Any other
    /// combination is skipped without notice.
    /// </summary>
    void SetParameterFromDataGridView(Parameter param, string dataGridHeaderName, object value)
    {
      if (!param.IsReadOnly)
        if (param.StorageType == StorageType.Double)
        {
          if (dataReader.bidBrowser.DataTable.Columns[dataGridHeaderName].DataType.Equals(typeof(double)))
          {
            if (_dataReaderParameterInfo.ContainsKey(dataGridHeaderName))
            {
              if (_dataReaderParameterInfo.ContainsKey(dataGridHeaderName))
                if (_dataReaderParameterInfo[dataGridHeaderName].displayUnitType != null)
                {
                  try
                  {
                    // The cell value is converted using the column's display unit type; if
                    // conversion throws, the unconverted number is written instead.
                    double newValue = MyUnit.CovertToAPI((double)value, (DisplayUnitType)(_dataReaderParameterInfo[dataGridHeaderName].displayUnitType));
                    value = newValue;
                  }
                  catch
                  {}
                }
            }
            // Doubles without parameter info, or without a display unit type, are written as they
            // are.
            param.Set((double)value);
          }
            
        }
        else if (param.StorageType == StorageType.String)
        {
          if (dataReader.bidBrowser.DataTable.Columns[dataGridHeaderName].DataType.Equals(typeof(string)))
            param.Set((string)value);
        }
        else if (param.StorageType == StorageType.Integer)
        {
          if (dataReader.bidBrowser.DataTable.Columns[dataGridHeaderName].DataType.Equals(typeof(int)))
            param.Set((int)value);
        }
    }

    #region Сохранение и восстановление размеров
    private void DataReaderForm_Load(object sender, EventArgs e)
    {
      SetPosition();
    }

    /// <summary>
    /// Stores the final bounds in the static fields so the next instance reopens at the same place
    /// and size.
    /// </summary>
    private void DataReaderForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      locationX = Location.X; locationY = Location.Y;
      height = this.Height; width = this.Width;
    }

    /// <summary>
    /// Shared by all instances of the form; zero means nothing has been saved yet.
    /// </summary>
    static int locationX = 0;
    static int locationY = 0;
    static int height = 0;
    static int width = 0;


    void SetPosition()
    {
      // locationX serves as the saved flag: a form closed at X = 0 counts as never saved and
      // reopens at (100, 100) with its designer size.
      if (locationX != 0)
      {
        Location = new System.Drawing.Point(locationX, locationY);
        Size = new Size(width, height);
      }
      else
      {
        Location = new System.Drawing.Point(100, 100);
      }
    }
    #endregion
    
    #region Help

    /// <summary>
    /// Ignores the sender and event data and opens the general help through ConfigAppDomain.
    /// </summary>
    public void OpenHelp(object sender, HelpEventArgs hlpevent)
    {
      ConfigAppDomain.ShowHelp();
    }

    #endregion

  }
}
