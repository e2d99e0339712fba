/*
 * Shows a modal Revit dialog built around an ElementBrowserGroupingByParameters grid. The
 * command-data constructor wires the browser to a controller, loads its parameters file and swaps
 * in this form's cell formatter, which grays out and locks the view-name column. A ShowDialog
 * overload that takes lists fills the browser, either through the controller or through the
 * browser's own Init, hides some context-menu items, lets the controller finish its setup and then
 * opens the dialog. OK and Cancel close the dialog with the matching DialogResult. Adjust View and
 * CloseDataRefresh also record an ExitCode, so the caller can tell them apart from a plain close.
 * Form settings are restored on Load and saved on FormClosed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms.VisualStyles;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.FormSettings;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Interfaces;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using TaskDialog = Autodesk.Revit.UI.TaskDialog;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls {
public class FormModifyElementsGroupingByParameters : System.Windows.Forms.Form, F1Help, IExitCodes
{
    public ElementBrowserGroupingByParameters 		elementBrowser;
    /// <summary>
    /// Set to true only just before the dialog opens in the three-list ShowDialog, and never reset
    /// here.
    /// </summary>
    public bool                                     IsLoaded;
    /// <summary>
    /// Keeps its default unless Adjust View or CloseDataRefresh sets it, which lets the outcome
    /// carry more than DialogResult.
    /// </summary>
    public FormExitCodes                            ExitCode;
    private Autodesk.Revit.UI.ExternalCommandData   _commandData;
    /// <summary>
    /// Display name of the view-name parameter, null until DataGridView_CellFormatting finds a row
    /// whose element has that parameter.
    /// </summary>
    private string                                  _viewName = null;

    /// <summary>
    /// Освобождает все используемые ресурсы.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
        
    #region Windows Form Designer generated code

    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonAdjustView;

    private void InitializeComponent()
    {
        this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
        this.buttonCancel = new System.Windows.Forms.Button();
        this.buttonOK = new System.Windows.Forms.Button();
        this.buttonAdjustView = new System.Windows.Forms.Button();
        this.elementBrowser = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.ElementBrowserGroupingByParameters();
        this.tableLayoutPanel4.SuspendLayout();
        this.SuspendLayout();
            // 
            // tableLayoutPanel4
            // 
        this.tableLayoutPanel4.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
        this.tableLayoutPanel4.AutoSize = true;
        this.tableLayoutPanel4.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.tableLayoutPanel4.ColumnCount = 3;
        this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanel4.Controls.Add(this.buttonCancel, 2, 0);
        this.tableLayoutPanel4.Controls.Add(this.buttonOK, 1, 0);
        this.tableLayoutPanel4.Controls.Add(this.buttonAdjustView, 0, 0);
        this.tableLayoutPanel4.Location = new System.Drawing.Point(547, 320);
        this.tableLayoutPanel4.Name = "tableLayoutPanel4";
        this.tableLayoutPanel4.RowCount = 1;
        this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanel4.Size = new System.Drawing.Size(258, 29);
        this.tableLayoutPanel4.TabIndex = 6;
            // 
            // buttonCancel
            // 
        this.buttonCancel.AutoSize = true;
        this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.buttonCancel.Location = new System.Drawing.Point(175, 3);
        this.buttonCancel.MinimumSize = new System.Drawing.Size(80, 0);
        this.buttonCancel.Name = "buttonCancel";
        this.buttonCancel.Size = new System.Drawing.Size(80, 23);
        this.buttonCancel.TabIndex = 0;
        this.buttonCancel.Text = "Cancel";
        this.buttonCancel.UseVisualStyleBackColor = true;
        this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
        this.buttonOK.AutoSize = true;
        this.buttonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.buttonOK.Location = new System.Drawing.Point(89, 3);
        this.buttonOK.MinimumSize = new System.Drawing.Size(80, 0);
        this.buttonOK.Name = "buttonOK";
        this.buttonOK.Size = new System.Drawing.Size(80, 23);
        this.buttonOK.TabIndex = 0;
        this.buttonOK.Text = "OK";
        this.buttonOK.UseVisualStyleBackColor = true;
        this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonAdjustView
            // 
        this.buttonAdjustView.AutoSize = true;
        this.buttonAdjustView.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.buttonAdjustView.Location = new System.Drawing.Point(3, 3);
        this.buttonAdjustView.MinimumSize = new System.Drawing.Size(80, 0);
        this.buttonAdjustView.Name = "buttonAdjustView";
        this.buttonAdjustView.Size = new System.Drawing.Size(80, 23);
        this.buttonAdjustView.TabIndex = 0;
        this.buttonAdjustView.Text = "Adjust View";
        this.buttonAdjustView.UseVisualStyleBackColor = true;
        this.buttonAdjustView.Click += new System.EventHandler(this.buttonAdjustView_Click);
            // 
            // elementBrowser
            // 
        this.elementBrowser.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
|AnchorStyles.Left)
|AnchorStyles.Right)));
        this.elementBrowser.Location = new System.Drawing.Point(9, 9);
        this.elementBrowser.Margin = new System.Windows.Forms.Padding(0);
        this.elementBrowser.Name = "elementBrowser";
        this.elementBrowser.Size = new System.Drawing.Size(799, 343);
        this.elementBrowser.TabIndex = 0;
            // 
            // FormModifyElementsGroupingByParameters
            // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(817, 361);
        this.Controls.Add(this.tableLayoutPanel4);
        this.Controls.Add(this.elementBrowser);
        this.Name = "FormModifyElementsGroupingByParameters";
        this.ShowIcon = false;
        this.Text = "Modify Elements";
        this.Load += new System.EventHandler(this.FormModifyElementsGroupingByParameters_Load);
        this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormModifyElementsGroupingByParameters_FormClosed);
        this.tableLayoutPanel4.ResumeLayout(false);
        this.tableLayoutPanel4.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    #endregion

    public FormModifyElementsGroupingByParameters()
    {
        InitializeComponent();

        // Localized texts and the F1 help handler are applied only outside the designer.
        if (!DesignMode)
        {
            Ac.Mui.Localization.SetControlsText(this);
            HelpRequested += new HelpEventHandler(OpenHelp);
        }
    }

    public FormModifyElementsGroupingByParameters(ExternalCommandData commandData, string caption, ElementInfoControler4SelectedParameters controller) 
        : this()
    {            
        _commandData = commandData;
        elementBrowser.controler = controller;
        // The controller is assigned first, then Init loads settings from that controller's
        // parameters file name.
        elementBrowser.Init(controller.ParametersFileName);    
        var dataGridView = elementBrowser.bidBrowser.DataGridView;
        // Removing a delegate that is not attached does nothing for a standard event, so this line
        // is harmless if the browser never hooked its handler.
        dataGridView.CellFormatting -= elementBrowser.DataGridView_CellFormatting;
        elementBrowser.bidBrowser.DataGridView.CellFormatting += DataGridView_CellFormatting;
        elementBrowser.bidBrowser.GenericButton1.Visible = false;

        Text = caption;
    }

    /// <summary>
    /// Replaces the browser's own cell formatter, unhooked in the constructor: the browsers' one
    /// cell rule (ElementBrowser.FormatCell), and the view-name column locked. The view-name
    /// parameter's display name is resolved once, lazily, from the first row whose element has a
    /// VIEW_NAME parameter. Rows whose element lookup throws are skipped.
    /// </summary>
    private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
    {
        var dgw = (DataGridView)sender;
        ElementBrowser.FormatCell(dgw, e);
        if (_viewName == null)
        {
            var dataTable = elementBrowser.GetDataTable();
            foreach (System.Data.DataRow row in dataTable.Rows)
            {
                try
                {
                    var eii = row["AGAElementHid"] as ElementInfoCS;
                    var p = ElementInfoCS.GetParameter(eii.Element,BuiltInParameter.VIEW_NAME);
                    if (p != null)
                    {
                        _viewName = p.Definition.Name;
                        break;
                    }
                }
                catch
                {
                    
                }
            }            
        }
        // The lookup is tried again on every formatting call until a name is found.
        if (_viewName != null && dgw.Columns[e.ColumnIndex].Name == _viewName)
        {
            e.CellStyle.BackColor = System.Drawing.Color.LightGray;
            // ReadOnly is set cell by cell, each time a cell is formatted, and not once for the
            // whole column.
            dgw.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
        }
    }

    private void btOK_Click(object sender, EventArgs e)
    {
        DialogResult = System.Windows.Forms.DialogResult.OK;
        Close();
    }

    private void btCancel_Click(object sender, EventArgs e)
    {
        DialogResult = System.Windows.Forms.DialogResult.Cancel;
        Close();
    }

    public DialogResult ShowDialog(bool RefreshDataNeeded)
    {
        // Calls Form.ShowDialog directly, so unlike the list overloads it does no data setup, menu
        // hiding or IsLoaded update.
        elementBrowser.bidBrowser.RefreshDataNeeded = RefreshDataNeeded;            
        return ShowDialog();
    }

    public DialogResult ShowDialog(List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, bool sortTreeView)
    {
        // Sets tree sorting first, then runs the full setup in the three-list overload.
        elementBrowser.bidBrowser.SortTreeView = sortTreeView;
        return ShowDialog(allDocuments, elements, selectedElements);
    }

    public DialogResult ShowDialog(List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements)
    {
        // A controller that implements IElementBrowserDataProceeder loads the data itself;
        // otherwise the browser's own Init does it. If either returns false, the method returns
        // Cancel without showing the form.
        var elementBrowserDataProceeder = elementBrowser.controler as IElementBrowserDataProceeder;
        if (elementBrowserDataProceeder == null)
        {
            if (!elementBrowser.Init(this, _commandData, allDocuments, elements, selectedElements)) 
                return DialogResult.Cancel;
        }
        else
        {
            // A local of the base type is needed because a ref argument must match the parameter
            // type exactly; if the callee reassigns browser, elementBrowser does not change.
            ElementBrowser browser = elementBrowser;
            if (!elementBrowserDataProceeder.InitElementBrowserData(this, _commandData, allDocuments, elements, selectedElements, ref browser))
                return DialogResult.Cancel;
        }
        // These keys must exist in the grid's context menu, since the string indexer gives null
        // for an unknown key and setting Visible on null would throw.
        elementBrowser.bidBrowser.GridContextMenu.Items["menuItemUnhideHiddenElements"].Visible = false;
        elementBrowser.bidBrowser.GridContextMenu.Items["menuItemIsolateSelectedElementsInActiveView"].Visible = false;
        elementBrowser.bidBrowser.GridContextMenu.Items["menuItemShowElementById"].Visible = false;
        elementBrowser.bidBrowser.GridContextMenu.Items["menuItemSeparator"].Visible = false;
        elementBrowser.pnDynamicSection.Visible = false;        
        // Runs after the data setup and menu changes, just before the dialog opens, and uses the
        // same by-ref local pattern as above.
        if (elementBrowser.controler is IFormModifyElementsGroupingByParametersController)
        {
            IFormModifyElementsGroupingByParametersController controller = elementBrowser.controler as IFormModifyElementsGroupingByParametersController;
            ElementBrowser browser = elementBrowser;
            controller.InitController(ref browser);            
        }
        IsLoaded = true;
        // Stays modal until a button or CloseDataRefresh closes it.
        return base.ShowDialog();
    }    

    private void buttonCancel_Click(object sender, EventArgs e)
    {
        DialogResult = System.Windows.Forms.DialogResult.Cancel;
        Close();
    }

    private void buttonOK_Click(object sender, EventArgs e)
    {
        DialogResult = System.Windows.Forms.DialogResult.OK;
        Close();
    }

    private void buttonAdjustView_Click(object sender, EventArgs e)
    {
        ExitCode = FormExitCodes.AdjustView;
        // Adjust View returns Cancel as its DialogResult, so only ExitCode tells it apart from the
        // Cancel button.
        DialogResult = System.Windows.Forms.DialogResult.Cancel;
        Close();
    }

    /// <summary>
    /// Closes the form so that its command opens it again with the data read anew.
    /// </summary>
    public void CloseDataRefresh()
    {
        ExitCode = FormExitCodes.RefreshData;
        // DialogResult is not set here; on a modal form, Close turns a None result into Cancel.
        Close();
    }

    public ElementBrowserGroupingByParameters GetElementBrowser()
    {            
        return elementBrowser;
    }

    public void OpenHelp(object sender, HelpEventArgs hlpevent)
    {
        ConfigAppDomain.ShowHelp();
    }

    private void FormModifyElementsGroupingByParameters_Load(object sender, EventArgs e)
    {            
        // Restores saved form data; SaveFormData in FormClosed writes it back.
        FormSettingsManager.LoadFormData(this);
    }

    private void FormModifyElementsGroupingByParameters_FormClosed(object sender, FormClosedEventArgs e)
    {            
        FormSettingsManager.SaveFormData(this);
    }
}
}
