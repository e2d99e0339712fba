/*
 * Dialog that hosts an ElementFilterControlModify2 filling the form. The constructors hand the
 * filter and the selected filter to the control's Init and optionally set the caption. On load the
 * form is placed through MyGUI, and it takes the size saved in static fields when a previous
 * instance closed. This keeps the size across dialogs in one process. After that, the control's
 * _isLoaded is set.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms
{
  /// <summary>
  /// Форма окна редактирования и добавления фильтра
  /// </summary>
  public class FormConfgirueFilterModify2 : Form
  {
    private ElementFilterControlModify2 elementFilter;

    /// <summary>
    /// Новый экземпляр класса FormConfgirueFilter
    /// </summary>
    public FormConfgirueFilterModify2()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Новый экземпляр класса FormConfgirueFilter
    /// </summary>
    public FormConfgirueFilterModify2(ElementFilter filter, ElementFilterSelected filterSelected)
      : this()
    {
      // Runs after InitializeComponent through this(), so the control exists before it is
      // initialized.
      elementFilter.Init(filter, filterSelected);
    }

    /// <summary>
    /// Новый экземпляр класса FormConfgirueFilter
    /// </summary>
    public FormConfgirueFilterModify2(ElementFilter filter, ElementFilterSelected filterSelected, string caption)
      : this(filter, filterSelected)
    {
      this.Text = caption;
    }
    #region Events
    private void FormConfgirueFilter_Load(object sender, EventArgs e)
    {
      MyGUI.SetFormLocationByMouse(this);

      SetSize();
      // Set last, after placing and sizing the form.
      elementFilter._isLoaded = true;
    }

    private void SetSize()
    {
      // A width of 0 means no instance has closed yet, so the designer size stays.
      if (formWidth != 0)
      {
        this.Size = new System.Drawing.Size(formWidth,formHeight);
      }
    }

    /// <summary>
    /// Static fields, shared by all instances of the form.
    /// </summary>
    private static int formHeight;
    private static int formWidth;
    private void FormConfgirueFilter_FormClosing(object sender, FormClosingEventArgs e)
    {
      formHeight = this.Height;
      formWidth = this.Width;
    }


    #endregion
    private System.ComponentModel.IContainer components = null;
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
        this.components = new System.ComponentModel.Container();
        this.elementFilter = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.ElementFilterControlModify2();
        this.SuspendLayout();
        // elementFilter
        this.elementFilter.AutoSize = true;
        this.elementFilter.Dock = System.Windows.Forms.DockStyle.Fill;
        this.elementFilter.Location = new System.Drawing.Point(0, 0);
        this.elementFilter.Margin = new System.Windows.Forms.Padding(3, 3, 0, 0);
        this.elementFilter.Name = "elementFilter";
        this.elementFilter.Size = new System.Drawing.Size(211, 431);
        this.elementFilter.TabIndex = 0;
        this.elementFilter.Resize += new System.EventHandler(this.elementFilter_Resize);
        // FormConfgirueFilterModify2
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.ClientSize = new System.Drawing.Size(211, 431);
        this.Controls.Add(this.elementFilter);
        this.MaximizeBox = false;
        this.MinimumSize = new System.Drawing.Size(170, 290);
        this.Name = "FormConfgirueFilterModify2";
        this.ShowIcon = false;
        this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
        this.Text = "FormConfgirueFilterModify2";
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormConfgirueFilter_FormClosing);
        this.Load += new System.EventHandler(this.FormConfgirueFilter_Load);
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    void elementFilter_Resize(object sender, EventArgs e)
    {
    }


  }
}
