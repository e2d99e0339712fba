namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.MEP.SystemElementsWalker
{
	partial class SystemElementsForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.treeViewIn = new System.Windows.Forms.TreeView();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonSelectParameters = new System.Windows.Forms.Button();
            this.buttonExcel = new System.Windows.Forms.Button();
            this.buttonDrawTable = new System.Windows.Forms.Button();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.cmGrid = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemChangeValue = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDeleteRows = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemSelectColumn = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemfilterBySelectedData = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemdistinctValuesInColumn = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemRemoveAllFilters = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemCopyToClipboard = new System.Windows.Forms.ToolStripMenuItem();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.cmGrid.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeViewIn
            // 
            this.treeViewIn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewIn.HideSelection = false;
            this.treeViewIn.Location = new System.Drawing.Point(3, 3);
            this.treeViewIn.Name = "treeViewIn";
            this.treeViewIn.Size = new System.Drawing.Size(155, 369);
            this.treeViewIn.TabIndex = 1;
            this.treeViewIn.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewIn_AfterSelect);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.dataGridView, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(700, 375);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.AutoSize = true;
            this.tableLayoutPanel3.ColumnCount = 3;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.Controls.Add(this.buttonSelectParameters, 2, 0);
            this.tableLayoutPanel3.Controls.Add(this.buttonExcel, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.buttonDrawTable, 1, 0);
            this.tableLayoutPanel3.Location = new System.Drawing.Point(3, 343);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.Size = new System.Drawing.Size(289, 29);
            this.tableLayoutPanel3.TabIndex = 4;
            // 
            // buttonSelectParameters
            // 
            this.buttonSelectParameters.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonSelectParameters.AutoSize = true;
            this.buttonSelectParameters.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonSelectParameters.Location = new System.Drawing.Point(183, 3);
            this.buttonSelectParameters.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonSelectParameters.Name = "buttonSelectParameters";
            this.buttonSelectParameters.Size = new System.Drawing.Size(103, 23);
            this.buttonSelectParameters.TabIndex = 1;
            this.buttonSelectParameters.Text = "Select Parameters";
            this.buttonSelectParameters.UseVisualStyleBackColor = true;
            this.buttonSelectParameters.Click += new System.EventHandler(this.btSelectParameters_Click);
            // 
            // buttonExcel
            // 
            this.buttonExcel.AutoSize = true;
            this.buttonExcel.Location = new System.Drawing.Point(3, 3);
            this.buttonExcel.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonExcel.Name = "buttonExcel";
            this.buttonExcel.Size = new System.Drawing.Size(88, 23);
            this.buttonExcel.TabIndex = 2;
            this.buttonExcel.Text = "Export to Excel";
            this.buttonExcel.UseVisualStyleBackColor = true;
            this.buttonExcel.Click += new System.EventHandler(this.btExcel_Click);
            // 
            // buttonDrawTable
            // 
            this.buttonDrawTable.AutoSize = true;
            this.buttonDrawTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonDrawTable.Location = new System.Drawing.Point(97, 3);
            this.buttonDrawTable.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonDrawTable.Name = "buttonDrawTable";
            this.buttonDrawTable.Size = new System.Drawing.Size(80, 23);
            this.buttonDrawTable.TabIndex = 3;
            this.buttonDrawTable.Text = "Draw Table";
            this.buttonDrawTable.UseVisualStyleBackColor = true;
            this.buttonDrawTable.Click += new System.EventHandler(this.btDrawTable_Click);
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.tableLayoutPanel1.SetColumnSpan(this.dataGridView, 2);
            this.dataGridView.ContextMenuStrip = this.cmGrid;
            this.dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView.Location = new System.Drawing.Point(3, 3);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.Size = new System.Drawing.Size(694, 334);
            this.dataGridView.TabIndex = 5;
            this.dataGridView.DataSourceChanged += new System.EventHandler(this.dataGridView_DataSourceChanged);
            // 
            // cmGrid
            // 
            this.cmGrid.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemChangeValue,
            this.menuItemDeleteRows,
            this.toolStripSeparator3,
            this.menuItemSelectColumn,
            this.menuItemfilterBySelectedData,
            this.menuItemdistinctValuesInColumn,
            this.menuItemRemoveAllFilters,
            this.toolStripSeparator2,
            this.menuItemCopyToClipboard});
            this.cmGrid.Name = "cmGrid";
            this.cmGrid.Size = new System.Drawing.Size(204, 192);
            this.cmGrid.Opening += new System.ComponentModel.CancelEventHandler(this.cmGrid_Opening);
            // 
            // menuItemChangeValue
            // 
            this.menuItemChangeValue.Name = "menuItemChangeValue";
            this.menuItemChangeValue.Size = new System.Drawing.Size(203, 22);
            this.menuItemChangeValue.Text = "Change Value";
            this.menuItemChangeValue.Click += new System.EventHandler(this.changeValueToolStripMenuItem_Click);
            // 
            // menuItemDeleteRows
            // 
            this.menuItemDeleteRows.Enabled = false;
            this.menuItemDeleteRows.Name = "menuItemDeleteRows";
            this.menuItemDeleteRows.Size = new System.Drawing.Size(203, 22);
            this.menuItemDeleteRows.Text = "Delete Rows";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(200, 6);
            // 
            // menuItemSelectColumn
            // 
            this.menuItemSelectColumn.Name = "menuItemSelectColumn";
            this.menuItemSelectColumn.Size = new System.Drawing.Size(203, 22);
            this.menuItemSelectColumn.Text = "Select Column";
            this.menuItemSelectColumn.Click += new System.EventHandler(this.selectColumnToolStripMenuItem_Click);
            // 
            // menuItemfilterBySelectedData
            // 
            this.menuItemfilterBySelectedData.Name = "menuItemfilterBySelectedData";
            this.menuItemfilterBySelectedData.Size = new System.Drawing.Size(203, 22);
            this.menuItemfilterBySelectedData.Text = "Filter by Selected Data";
            this.menuItemfilterBySelectedData.Click += new System.EventHandler(this.filterBySelectedDataToolStripMenuItem_Click);
            // 
            // menuItemdistinctValuesInColumn
            // 
            this.menuItemdistinctValuesInColumn.Name = "menuItemdistinctValuesInColumn";
            this.menuItemdistinctValuesInColumn.Size = new System.Drawing.Size(203, 22);
            this.menuItemdistinctValuesInColumn.Text = "Distinct Values in Column";
            this.menuItemdistinctValuesInColumn.Click += new System.EventHandler(this.distinctValuesInColumnToolStripMenuItem_Click);
            // 
            // menuItemRemoveAllFilters
            // 
            this.menuItemRemoveAllFilters.Name = "menuItemRemoveAllFilters";
            this.menuItemRemoveAllFilters.Size = new System.Drawing.Size(203, 22);
            this.menuItemRemoveAllFilters.Text = "Remove All Filters";
            this.menuItemRemoveAllFilters.Click += new System.EventHandler(this.removeAllFiltersToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(200, 6);
            // 
            // menuItemCopyToClipboard
            // 
            this.menuItemCopyToClipboard.Name = "menuItemCopyToClipboard";
            this.menuItemCopyToClipboard.Size = new System.Drawing.Size(203, 22);
            this.menuItemCopyToClipboard.Text = "Copy to Clipboard";
            this.menuItemCopyToClipboard.Click += new System.EventHandler(this.copyToClipboardToolStripMenuItem_Click);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.buttonOK, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonCancel, 1, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(699, 355);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(172, 29);
            this.tableLayoutPanel2.TabIndex = 3;
            // 
            // buttonOK
            // 
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonOK.Location = new System.Drawing.Point(3, 3);
            this.buttonOK.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(80, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.btOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Location = new System.Drawing.Point(89, 3);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(80, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(6, 12);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel5);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel1);
            this.splitContainer1.Size = new System.Drawing.Size(865, 375);
            this.splitContainer1.SplitterDistance = 161;
            this.splitContainer1.TabIndex = 3;
            // 
            // tableLayoutPanel5
            // 
            this.tableLayoutPanel5.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel5.ColumnCount = 1;
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel5.Controls.Add(this.treeViewIn, 0, 0);
            this.tableLayoutPanel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel5.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            this.tableLayoutPanel5.RowCount = 1;
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel5.Size = new System.Drawing.Size(161, 375);
            this.tableLayoutPanel5.TabIndex = 2;
            // 
            // SystemElementsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(883, 401);
            this.Controls.Add(this.tableLayoutPanel2);
            this.Controls.Add(this.splitContainer1);
            this.MinimumSize = new System.Drawing.Size(215, 125);
            this.Name = "SystemElementsForm";
            this.ShowIcon = false;
            this.Text = "Balance ";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BalancingForm_FormClosing);
            this.Load += new System.EventHandler(this.BalancingFormForm_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OpenHelp);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.cmGrid.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanel5.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.TreeView treeViewIn;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Button buttonSelectParameters;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
		private System.Windows.Forms.DataGridView dataGridView;
		private System.Windows.Forms.Button buttonExcel;
		private System.Windows.Forms.Button buttonDrawTable;
		private System.Windows.Forms.ContextMenuStrip cmGrid;
		private System.Windows.Forms.ToolStripMenuItem menuItemChangeValue;
		private System.Windows.Forms.ToolStripMenuItem menuItemDeleteRows;
		private System.Windows.Forms.ToolStripMenuItem menuItemSelectColumn;
		private System.Windows.Forms.ToolStripMenuItem menuItemfilterBySelectedData;
		private System.Windows.Forms.ToolStripMenuItem menuItemdistinctValuesInColumn;
		private System.Windows.Forms.ToolStripMenuItem menuItemRemoveAllFilters;
		private System.Windows.Forms.ToolStripMenuItem menuItemCopyToClipboard;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
	}
}
