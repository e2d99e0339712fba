/*
 * A dialog built around a DataReaderControl for Revit MEP spaces that marks up the grid's columns
 * and can create the shared parameters those columns lack. Each time the grid gets a data source
 * with columns, SetColors runs. It makes ID columns pink and read-only. It then finds columns that
 * a new space does not already have and that the shared-parameter check reports as not created,
 * gives them gray headers and queues their definitions in forCreationParamDefs. The Create Project
 * Parameters button sends that queue to SharedParameters.CreateSharedParametersNew. Static fields
 * keep the window's position and size from one instance to the next.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.ApplicationServices;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Autodesk.Revit.DB.Mechanical;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader
{
  public class SpaceDataReaderForm : System.Windows.Forms.Form, F1Help
  {
    private System.ComponentModel.IContainer components;
    private DataReaderControl dataReader;
    private System.Windows.Forms.Button buttonOk;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    private System.Windows.Forms.Button buttonCreateProjectParameters;

    /// <summary>
    /// Set only by the command-data constructors; the parameterless constructor leaves these null,
    /// so SetColors and the button handlers need one of the other constructors.
    /// </summary>
    private ExternalCommandData _commandData;
    private Autodesk.Revit.DB.Document _document;
    private PhaseArray _phaseArray;
    private Dictionary<string, DataReaderParameterInfo> _dataReaderParameterInfo;
    /// <summary>
    /// Rebuilt on every SetColors run: a shared-parameter definition for each column that has a
    /// parameter type in _dataReaderParameterInfo and is not already a space parameter.
    /// </summary>
    private Dictionary<string, SharedParameters.Definition> paramDefs;
    /// <summary>
    /// The subset of paramDefs shown with gray headers; this is what the create button works on,
    /// and it stays null until SetColors first gets past its early return.
    /// </summary>
    private Dictionary<string, SharedParameters.Definition> forCreationParamDefs;

    private Room r;
    private string _formName;
    /// <summary>
    /// Static, so every instance shares them. FormClosing writes them and SetPosition reads them on
    /// Load.
    /// </summary>
    private static int locationX;
    private static int locationY;
    private static int height;
    private static int width;

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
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

    public SpaceDataReaderForm()
    {
      InitializeComponent();
    }

    public SpaceDataReaderForm(ExternalCommandData commandData)
      : this()
    {
      _commandData = commandData;
      _document = commandData.Application.ActiveUIDocument.Document;
      dataReader.CommandData = commandData;
      _phaseArray = commandData.Application.ActiveUIDocument.Document.Phases;
      Localization.SetControlsText(this);
    }

    /// <summary>
    /// Only this constructor subscribes to DataSourceChanged, so columns are colored only on forms
    /// built through it.
    /// </summary>
    public SpaceDataReaderForm(ExternalCommandData commandData, string FormName)
      : this(commandData)
    {
      Text = FormName;
      _formName = FormName;

      dataReader.bidBrowser.DataGridView.DataSourceChanged += bidBrowser_DataSourceChanged;

    }

    private void bidBrowser_DataSourceChanged(object sender, EventArgs e)
    {
      // A data source with no columns is ignored, which leaves the earlier parameter info and
      // queue as they were.
      if (dataReader.bidBrowser.dataGridView.Columns.Count > 0)
      {
        _dataReaderParameterInfo = dataReader.DataReaderParameterInfo;
        SetColors();
      }
    }

    private void SetColors()
    {
      //open parameters - pink

      foreach (DataGridViewColumn column in dataReader.bidBrowser.DataGridView.Columns)
      {
        // Columns whose name contains the ID header are read-only unless they are grouping fields.
        if (column.Name.Contains(DataReaderGlobalParameters.header_ID) && !dataReader.bidBrowser.GroupFields.Contains(column.Name))
        {
          dataReader.bidBrowser.DataGridView.Columns[column.Name].DefaultCellStyle.BackColor = System.Drawing.Color.LightPink;
          dataReader.bidBrowser.DataGridView.Columns[column.Name].ReadOnly = true;
        }
      }

      //parameters from shared file with not set definition - gray

      if (_dataReaderParameterInfo == null || _dataReaderParameterInfo.Count == 0)
        return;


      List<string> allColumns = new List<string>();
      List<string> createdParameters = new List<string>();
      foreach (DataColumn dc in dataReader.bidBrowser.DataTable.Columns)
      {
        allColumns.Add(dc.ColumnName);

      }
      // SubTransaction.Start needs an open transaction on the document. The space below is only a
      // probe to see which column names already exist as space parameters, and it is rolled back.
      SubTransaction st = new SubTransaction(_commandData.Application.ActiveUIDocument.Document);
      st.Start();

      try
      {
        // If the document has no phases this throws inside the try. The catch then leaves
        // createdParameters empty, so every column with a type is sent to the shared-parameter
        // check.
        Phase ph = _phaseArray[0];

        Space sp = _commandData.Application.ActiveUIDocument.Document.Create.NewSpace(ph);
        // A GUID name keeps the probe space from taking a name already in use.
        sp.Name = System.Guid.NewGuid().ToString();

        ParameterSet ps = sp.Parameters;

        foreach (Parameter p in ps)
        {
          if (allColumns.Contains(p.Definition.Name))
            createdParameters.Add(p.Definition.Name);
        }
        st.RollBack();
      }
      catch
      {
        // Rolls back only when the failure left the subtransaction open.
        if (st.GetStatus() == TransactionStatus.Started)
          st.RollBack();
      }
      Categories categories = _document.Settings.Categories;

      paramDefs = new Dictionary<string, SharedParameters.Definition>();
      CategorySet allCategorySet = new CategorySet();
      // Every definition is tied to the MEP Spaces category alone.
      allCategorySet.Insert(categories.get_Item(BuiltInCategory.OST_MEPSpaces));

      foreach (string columnName in allColumns)
      {
        // For example, if the table has a column "Area" and the probe space has an "Area"
        // parameter, that column is skipped even when its info gives a type.
        if (_dataReaderParameterInfo.ContainsKey(columnName) && !createdParameters.Contains(columnName))
          if (_dataReaderParameterInfo[columnName].parameterType != null)
            paramDefs[columnName] = new SharedParameters.Definition(columnName, (ParameterType)_dataReaderParameterInfo[columnName].parameterType,
            allCategorySet, BuiltInParameterGroup.PG_DATA, true, false);
      }

      // The results are read from static properties on SharedParameters. They reflect this call,
      // so they must be read right after it and before any other SharedParameters call.
      SharedParameters.CheckSharedParameters(_document, RoomSpaceGlobalParameters.RoomSharedParametersFile, RoomSpaceGlobalParameters.RoomSharedParametersGroupName, paramDefs, false, false);
      List<string> existingSharedParameters = SharedParameters.ExistingParametersList;
      List<string> notCreatedParameters = SharedParameters.NotCreatedParameters;

      forCreationParamDefs = new Dictionary<string, SharedParameters.Definition>();

      foreach (string s in notCreatedParameters)
      {
        // Grouping fields and names the grid does not show are left uncolored and are not queued.
        if (dataReader.bidBrowser.dataGridView.Columns.Contains(s) && !dataReader.bidBrowser.GroupFields.Contains(s))
        {
          dataReader.bidBrowser.dataGridView.Columns[s].HeaderCell.Style.BackColor = System.Drawing.Color.DarkGray;
          forCreationParamDefs.Add(s, paramDefs[s]);
        }
      }
    }


    private void buttonOk_Click(object sender, EventArgs e)
    {
      // Setting DialogResult closes the form when it is shown modally.
      DialogResult = DialogResult.OK;

    }

    private void buttonCancel_Click(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
    }



    private void buttonCreateProjectParameters_Click(object sender, EventArgs e)
    {
      try
      {
        // The queue is whatever the last SetColors run left. If it is empty or was never built,
        // the user only sees a message.
        if (forCreationParamDefs != null && forCreationParamDefs.Count > 0)
        {
          Categories categories = _document.Settings.Categories;
          CategorySet allCategorySet = new CategorySet();
          allCategorySet.Insert(categories.get_Item(BuiltInCategory.OST_MEPSpaces));

          SharedParameters.CreateSharedParametersNew(_document, RoomSpaceGlobalParameters.RoomSharedParametersFile, RoomSpaceGlobalParameters.RoomSharedParametersGroupName, forCreationParamDefs, true, false);

        }
        else
        {
          MessageBox.Show(Localization.GetString("messageNoParametersForCreation"), Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
      }
      catch (Exception ex)
      {
        // The full exception text, stack trace included, is shown to the user.
        MessageBox.Show(ex.ToString(), Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }
    /// <summary>
    /// Needs a Name column. For each table row it creates a room in the document's first phase,
    /// commits that in its own subtransaction, then copies each grid column's value into the room
    /// parameter with the same name.
    /// </summary>
    private void CreateEmptyRooms()
    {
      DataTable dt = dataReader.bidBrowser.DataTable;
      if (dt.Columns.Contains(DataReaderGlobalParameters.columnName_Name))
      {
        PhaseArray phaseArray = _commandData.Application.ActiveUIDocument.Document.Phases;
        // With no phases, nothing is created and no message is shown.
        if (phaseArray.Size > 0 && phaseArray[0] != null)
        {
          try
          {
            foreach (DataRow row in dt.Rows)
            {
              Phase ph = phaseArray[0];
              Autodesk.Revit.DB.Architecture.Room r = null;

              SubTransaction st = new SubTransaction(_commandData.Application.ActiveUIDocument.Document);
              st.Start();
              try
              {
                r = _commandData.Application.ActiveUIDocument.Document.Create.NewRoom(ph);
                st.Commit();
              }
              catch
              {
                if (st.GetStatus() == TransactionStatus.Started)
                  st.RollBack();
              }
              // A row whose room could not be created is skipped without a message.
              if (r != null)
              {
                foreach (DataGridViewColumn col in dataReader.bidBrowser.dataGridView.Columns)
                {
                  Parameter param = r.get_Parameter(col.Name);
                  if (param != null)
                  {
                    try
                    {
                      SetParameterFromDataGridView(param, col.Name, row[col.Name]);
                    }
                    catch (Exception ex)
                    {
                      // A failure on one column is reported, and the other columns and rows still
                      // go ahead.
                      MessageBox.Show(ex.Message + "\n" + col.Name, Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                  }
                }
              }
            }
          }
          catch (Exception ex)
          {
            MessageBox.Show(ex.Message, Localization.GetString("messageBoxCaptionError"), MessageBoxButtons.OK, MessageBoxIcon.Error);

          }

        }
      }
      else
      {
        MessageBox.Show(string.Format(Localization.GetString("messageYourFileMustContainColumn"), DataReaderGlobalParameters.columnName_Name), Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        // Closes a modal form as cancelled when the Name column is missing.
        DialogResult = DialogResult.Cancel;
      }
    }
    /// <summary>
    /// Writes the value only when the parameter is writable and the column's .NET type matches its
    /// storage type: double to Double, string to String, int to Integer. Any other pairing is
    /// skipped without a message.
    /// </summary>
    private void SetParameterFromDataGridView(Parameter param, string p, object value)
    {
      if (!param.IsReadOnly && param.StorageType == StorageType.Double)
      {
        if (this.dataReader.bidBrowser.DataTable.Columns[p].DataType.Equals(typeof(Double)))
        {
          if (this._dataReaderParameterInfo.ContainsKey(p) && this._dataReaderParameterInfo.ContainsKey(p) && this._dataReaderParameterInfo[p].displayUnitType != null)
          {
            // Converts from the column's display unit to Revit internal units. If the conversion
            // throws, the value is written unconverted.
            try
            {
              double i = MyUnit.CovertToAPI((double)value, (DisplayUnitType)_dataReaderParameterInfo[p].displayUnitType);
              value = i;
            }
            catch { }
          }
          param.Set((double)value);
        }
      }
      else
        if (!param.IsReadOnly && param.StorageType == StorageType.String)
        {
          if (dataReader.bidBrowser.DataTable.Columns[p].DataType.Equals(typeof(String)))
            param.Set((string)value);
        }
        else
          if (!param.IsReadOnly && param.StorageType == StorageType.Integer)
          {
            if (dataReader.bidBrowser.DataTable.Columns[p].DataType.Equals(typeof(int)))
              param.Set((int)value);
          }
    }

    private void DataReaderForm_Load(object sender, EventArgs e)
    {
      SetPosition();
    }

    private void DataReaderForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      // Saved on every close, OK or Cancel, so the next instance opens where this one was.
      locationX = this.Location.X;
      locationY = this.Location.Y;
      height = this.Height;
      width = this.Width;
    }

    private void SetPosition()
    {
      // An X of 0 counts as nothing saved, so a form closed at the left edge opens next time at
      // 100,100 with the designer size.
      if (locationX != 0)
      {
        Location = new System.Drawing.Point(locationX, locationY);
        Size = new System.Drawing.Size(width, height);
      }
      else
      {
        Location = new System.Drawing.Point(100, 100);
      }
    }
    public void OpenHelp(object sender, HelpEventArgs hlpevent)
    {


      // Help is opened the same way whatever the arguments are.
      ConfigAppDomain.ShowHelp();
    }

  }
}
