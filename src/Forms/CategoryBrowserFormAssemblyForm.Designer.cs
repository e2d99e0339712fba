namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms
{
    partial class CategoryBrowserFormAssemblyForm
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
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.catBrowser = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.CategoryBrowserControl1();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonTypeNameConfiguration = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonEditFamily = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.checkBoxKeepOldDimensions = new System.Windows.Forms.CheckBox();
            this.familySearchControl = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.FamilySearchControl1();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Controls.Add(this.catBrowser, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel4, 0, 1);
            this.tableLayoutPanel3.Location = new System.Drawing.Point(10, 33);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 2;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(674, 436);
            this.tableLayoutPanel3.TabIndex = 1;
            // 
            // catBrowser
            // 
            this.catBrowser.DataTable = null;
            this.catBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.catBrowser.Location = new System.Drawing.Point(3, 3);
            this.catBrowser.Name = "catBrowser";
            this.catBrowser.ShowAllFamilySymbols = false;
            this.catBrowser.Size = new System.Drawing.Size(668, 391);
            this.catBrowser.TabIndex = 0;
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel4.ColumnCount = 4;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tableLayoutPanel4.Controls.Add(this.buttonTypeNameConfiguration, 3, 0);
            this.tableLayoutPanel4.Controls.Add(this.buttonEditFamily, 2, 0);
            this.tableLayoutPanel4.Controls.Add(this.buttonOK, 1, 0);
            this.tableLayoutPanel4.Controls.Add(this.buttonCancel, 0, 0);
            this.tableLayoutPanel4.Location = new System.Drawing.Point(265, 400);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.tableLayoutPanel4.RowCount = 2;
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel4.Size = new System.Drawing.Size(406, 33);
            this.tableLayoutPanel4.TabIndex = 1;
            // 
            // buttonTypeNameConfiguration
            // 
            this.buttonTypeNameConfiguration.AutoSize = true;
            this.buttonTypeNameConfiguration.Enabled = false;
            this.buttonTypeNameConfiguration.Location = new System.Drawing.Point(23, 3);
            this.buttonTypeNameConfiguration.Name = "buttonTypeNameConfiguration";
            this.buttonTypeNameConfiguration.Size = new System.Drawing.Size(137, 23);
            this.buttonTypeNameConfiguration.TabIndex = 42;
            this.buttonTypeNameConfiguration.Text = "Type Name Configuration";
            this.buttonTypeNameConfiguration.UseVisualStyleBackColor = true;
            this.buttonTypeNameConfiguration.Click += new System.EventHandler(this.buttonTypeNameConfiguration_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(247, 3);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "Ok";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.okButton_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(328, 3);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // buttonEditFamily
            // 
            this.buttonEditFamily.Enabled = false;
            this.buttonEditFamily.Location = new System.Drawing.Point(166, 3);
            this.buttonEditFamily.Name = "buttonEditFamily";
            this.buttonEditFamily.Size = new System.Drawing.Size(75, 23);
            this.buttonEditFamily.TabIndex = 1;
            this.buttonEditFamily.Text = "Edit Family";
            this.buttonEditFamily.UseVisualStyleBackColor = true;
            this.buttonEditFamily.Visible = false;
            this.buttonEditFamily.Click += new System.EventHandler(this.buttonEditFamily_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.checkBoxKeepOldDimensions);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(690, 29);
            this.panel2.TabIndex = 41;
            // 
            // checkBoxKeepOldDimensions
            // 
            this.checkBoxKeepOldDimensions.AutoSize = true;
            this.checkBoxKeepOldDimensions.Checked = true;
            this.checkBoxKeepOldDimensions.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeepOldDimensions.Location = new System.Drawing.Point(13, 6);
            this.checkBoxKeepOldDimensions.Name = "checkBoxKeepOldDimensions";
            this.checkBoxKeepOldDimensions.Size = new System.Drawing.Size(123, 17);
            this.checkBoxKeepOldDimensions.TabIndex = 0;
            this.checkBoxKeepOldDimensions.Text = "Keep old dimensions";
            this.checkBoxKeepOldDimensions.UseVisualStyleBackColor = true;
            this.checkBoxKeepOldDimensions.CheckedChanged += new System.EventHandler(this.cbKeepOldDimensions_CheckedChanged);
            // 
            // familySearchControl
            // 
            this.familySearchControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.familySearchControl.FilterAssemblys = false;
            this.familySearchControl.Location = new System.Drawing.Point(217, 462);
            this.familySearchControl.Name = "familySearchControl";
            this.familySearchControl.SearchCondition = null;
            this.familySearchControl.SearchTypes = null;
            this.familySearchControl.Size = new System.Drawing.Size(271, 140);
            this.familySearchControl.TabIndex = 42;
            // 
            // CategoryBrowserFormAssemblyForm
            // 
            this.ClientSize = new System.Drawing.Size(690, 608);
            this.Controls.Add(this.familySearchControl);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.tableLayoutPanel3);
            this.Name = "CategoryBrowserFormAssemblyForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Modify Window";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form2_FormClosing);
            this.Load += new System.EventHandler(this.CategoryBrowserFormAssembly_Load);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button button1;
        internal System.Windows.Forms.Panel topPanel;
        private Common.Controls.CategoryBrowserControl1 catBrowser;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        internal System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.CheckBox checkBoxKeepOldDimensions;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonEditFamily;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonTypeNameConfiguration;
        private Common.Controls.FamilySearchControl1 familySearchControl;

    }
}
