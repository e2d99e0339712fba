/*
 * A modal Windows Forms dialog that shows an ElementBrowserCompact grid for a given controller and
 * returns how the user closed it. The controller constructor first runs the parameterless one for
 * layout, localization, F1 help and stored form settings. It then attaches the controller,
 * initializes the browser from the controller's ParametersFileName, and replaces the browser's
 * CellFormatting handler with this form's. Adjust View and Cancel both return DialogResult.Cancel,
 * so callers tell them apart by ExitCode; settings are saved whenever the form closes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Ac.Mui;

using Autodesk.Revit.DB;
using RevitUI = Autodesk.Revit.UI;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.FormSettings;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
	public partial class FormModifyElementsGroupingByParametersCompact : System.Windows.Forms.Form, PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.F1Help
	{
		public FormModifyElementsGroupingByParametersCompact()
		{
			InitializeComponent();

			if (!DesignMode)
			{
				Ac.Mui.Localization.SetControlsText(this);
				HelpRequested += OpenHelp;
				FormSettingsManager.LoadFormData(this);
			}
			
		}

		/// <summary>
		/// The controller is assigned before Init is called with its ParametersFileName.
		/// </summary>
		public FormModifyElementsGroupingByParametersCompact(RevitUI.ExternalCommandData commandData, string caption, ElementInfoControler4SelectedParameters controller) : this()
		{
			_commandData = commandData;

			elementBrowser.controler = controller;

			elementBrowser.Init(controller.ParametersFileName);

			var dgv = elementBrowser.bidBrowser.DataGridView;

			// Detaching the browser's own handler before attaching this form's leaves one
			// formatting handler on the grid; the replacement still applies
			// ElementBrowser.FormatCell itself.
			dgv.CellFormatting -= elementBrowser.DataGridView_CellFormatting;

			elementBrowser.bidBrowser.DataGridView.CellFormatting += DataGridView_CellFormatting;

			elementBrowser.bidBrowser.GenericButton1.Visible = false;

			Text = caption;
		}

		/// <summary>
		/// The browsers' one cell rule (ElementBrowser.FormatCell), and the view-name column locked.
		/// The view-name column is found lazily from the first row whose element has VIEW_NAME and
		/// cached after that; while it is unresolved, the search repeats on every call.
		/// </summary>
		private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			DataGridView dgv = (DataGridView)sender;

			ElementBrowser.FormatCell(dgv, e);

			if (_viewName == null)
			{
				var dt = elementBrowser.GetDataTable();
				foreach (DataRow row in dt.Rows)
				{
					try
					{
						// The empty catch below skips any row whose lookup throws, so the search
						// goes on with the next row.
						Element element = row["AGAElementHid"] as Element;

						var para = ElementInfoCS.GetParameter(element, BuiltInParameter.VIEW_NAME);
						if (para != null)
						{
							_viewName = para.Definition.Name;

							break;
						}
					}
					catch { }
				}
			}


			// The match is between the grid column's Name and the VIEW_NAME parameter's definition
			// name. Matching cells are grayed and made read-only on every formatting pass.
			if (_viewName != null && dgv.Columns[e.ColumnIndex].Name == _viewName)
			{
				e.CellStyle.BackColor = System.Drawing.Color.LightGray;

				dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
			}
		}
		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components;
		private ElementBrowserCompact elementBrowser;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonAdjustView;
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonAdjustView = new System.Windows.Forms.Button();
			this.elementBrowser = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.ElementBrowserCompact();
			this.tableLayoutPanel4.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel4
			// 
			this.tableLayoutPanel4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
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
			this.elementBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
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
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormModifyElementsGroupingByParametersCompact_FormClosed);
			this.tableLayoutPanel4.ResumeLayout(false);
			this.tableLayoutPanel4.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		public bool IsLoaded;
		/// <summary>
		/// Only the Adjust View button sets this; OK and Cancel leave whatever value it already
		/// had.
		/// </summary>
		public FormExitCodes ExitCode;	
		public RevitUI.ExternalCommandData _commandData;

		private string _viewName;

		private void btOK_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		private void btCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Declared with new, so this overload runs only through a reference typed as this form;
		/// the flag is stored on the inner browser before the modal loop starts.
		/// </summary>
		public new DialogResult ShowDialog(bool RefreshDataNeeded)
		{
			elementBrowser.bidBrowser.RefreshDataNeeded = RefreshDataNeeded;
			return base.ShowDialog();
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// The dialog result stays Cancel, so a caller checks ExitCode to see that Adjust View was
		/// chosen.
		/// </summary>
		private void buttonAdjustView_Click(object sender, EventArgs e)
		{
			this.ExitCode = FormExitCodes.AdjustView;
			DialogResult = DialogResult.Cancel;
			Close();
		}

		public ElementBrowserCompact GetElementBrowser()
		{
			return elementBrowser;
		}

		/// <summary>
		/// Runs on every close, whichever button or path ended the dialog.
		/// </summary>
		private void FormModifyElementsGroupingByParametersCompact_FormClosed(object sender, FormClosedEventArgs e)
		{
			FormSettingsManager.SaveFormData(this);
		}

		public void OpenHelp(object sender, HelpEventArgs hlpevent)
		{
			ConfigAppDomain.ShowHelp();
		}
	}
}
