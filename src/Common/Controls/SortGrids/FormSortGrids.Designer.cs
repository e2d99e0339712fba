namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortGrids
{
    partial class FormSortGrids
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
            this.labelSettings = new System.Windows.Forms.Label();
            this.comboBoxSettings = new System.Windows.Forms.ComboBox();
            this.labelStartMark = new System.Windows.Forms.Label();
            this.textBoxStartMark = new System.Windows.Forms.TextBox();
            this.checkBoxShowDiagonal = new System.Windows.Forms.CheckBox();
            this.checkBoxShowArc = new System.Windows.Forms.CheckBox();
            this.checkBoxChangeLastSymbol = new System.Windows.Forms.CheckBox();
            this.buttonSort = new System.Windows.Forms.Button();
            this.dataGridViewGrids = new System.Windows.Forms.DataGridView();
            this.checkBoxAutomaticallySortGrids = new System.Windows.Forms.CheckBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewGrids)).BeginInit();
            this.SuspendLayout();
            // 
            // labelSettings
            // 
            this.labelSettings.AutoSize = true;
            this.labelSettings.Location = new System.Drawing.Point(12, 15);
            this.labelSettings.Name = "labelSettings";
            this.labelSettings.Size = new System.Drawing.Size(45, 13);
            this.labelSettings.TabIndex = 0;
            this.labelSettings.Text = "Grids";
            // 
            // comboBoxSettings
            // 
            this.comboBoxSettings.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSettings.Location = new System.Drawing.Point(120, 12);
            this.comboBoxSettings.Name = "comboBoxSettings";
            this.comboBoxSettings.Size = new System.Drawing.Size(80, 21);
            this.comboBoxSettings.TabIndex = 1;
            this.comboBoxSettings.SelectedIndexChanged += new System.EventHandler(this.comboBoxSettings_SelectedIndexChanged);
            // 
            // labelStartMark
            // 
            this.labelStartMark.AutoSize = true;
            this.labelStartMark.Location = new System.Drawing.Point(12, 42);
            this.labelStartMark.Name = "labelStartMark";
            this.labelStartMark.Size = new System.Drawing.Size(56, 13);
            this.labelStartMark.TabIndex = 2;
            this.labelStartMark.Text = "Start mark";
            // 
            // textBoxStartMark
            // 
            this.textBoxStartMark.Location = new System.Drawing.Point(120, 39);
            this.textBoxStartMark.Name = "textBoxStartMark";
            this.textBoxStartMark.Size = new System.Drawing.Size(80, 20);
            this.textBoxStartMark.TabIndex = 3;
            // 
            // checkBoxShowDiagonal
            // 
            this.checkBoxShowDiagonal.Location = new System.Drawing.Point(220, 12);
            this.checkBoxShowDiagonal.Name = "checkBoxShowDiagonal";
            this.checkBoxShowDiagonal.Size = new System.Drawing.Size(250, 20);
            this.checkBoxShowDiagonal.TabIndex = 4;
            this.checkBoxShowDiagonal.Text = "With diagonal grids";
            // 
            // checkBoxShowArc
            // 
            this.checkBoxShowArc.Location = new System.Drawing.Point(220, 36);
            this.checkBoxShowArc.Name = "checkBoxShowArc";
            this.checkBoxShowArc.Size = new System.Drawing.Size(250, 20);
            this.checkBoxShowArc.TabIndex = 5;
            this.checkBoxShowArc.Text = "With arc grids";
            // 
            // checkBoxChangeLastSymbol
            // 
            this.checkBoxChangeLastSymbol.Location = new System.Drawing.Point(220, 60);
            this.checkBoxChangeLastSymbol.Name = "checkBoxChangeLastSymbol";
            this.checkBoxChangeLastSymbol.Size = new System.Drawing.Size(250, 20);
            this.checkBoxChangeLastSymbol.TabIndex = 6;
            this.checkBoxChangeLastSymbol.Text = "Change the last symbol only";
            // 
            // buttonSort
            // 
            this.buttonSort.Location = new System.Drawing.Point(120, 65);
            this.buttonSort.Name = "buttonSort";
            this.buttonSort.Size = new System.Drawing.Size(80, 23);
            this.buttonSort.TabIndex = 7;
            this.buttonSort.Text = "Sort";
            this.buttonSort.UseVisualStyleBackColor = true;
            this.buttonSort.Click += new System.EventHandler(this.buttonSort_Click);
            // 
            // dataGridViewGrids
            // 
            this.dataGridViewGrids.AllowUserToAddRows = false;
            this.dataGridViewGrids.AllowUserToDeleteRows = false;
            this.dataGridViewGrids.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewGrids.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewGrids.Location = new System.Drawing.Point(12, 96);
            this.dataGridViewGrids.Name = "dataGridViewGrids";
            this.dataGridViewGrids.ReadOnly = true;
            this.dataGridViewGrids.RowHeadersVisible = false;
            this.dataGridViewGrids.Size = new System.Drawing.Size(460, 230);
            this.dataGridViewGrids.TabIndex = 8;
            // 
            // checkBoxAutomaticallySortGrids
            // 
            this.checkBoxAutomaticallySortGrids.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBoxAutomaticallySortGrids.Location = new System.Drawing.Point(12, 336);
            this.checkBoxAutomaticallySortGrids.Name = "checkBoxAutomaticallySortGrids";
            this.checkBoxAutomaticallySortGrids.Size = new System.Drawing.Size(250, 20);
            this.checkBoxAutomaticallySortGrids.TabIndex = 9;
            this.checkBoxAutomaticallySortGrids.Text = "Sort grids automatically";
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(316, 334);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 10;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(397, 334);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 11;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // FormSortGrids
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(484, 369);
            this.Controls.Add(this.labelSettings);
            this.Controls.Add(this.comboBoxSettings);
            this.Controls.Add(this.labelStartMark);
            this.Controls.Add(this.textBoxStartMark);
            this.Controls.Add(this.checkBoxShowDiagonal);
            this.Controls.Add(this.checkBoxShowArc);
            this.Controls.Add(this.checkBoxChangeLastSymbol);
            this.Controls.Add(this.buttonSort);
            this.Controls.Add(this.dataGridViewGrids);
            this.Controls.Add(this.checkBoxAutomaticallySortGrids);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.MinimizeBox = false;
            this.Name = "FormSortGrids";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Sort Grids";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewGrids)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelSettings;
        private System.Windows.Forms.ComboBox comboBoxSettings;
        private System.Windows.Forms.Label labelStartMark;
        private System.Windows.Forms.TextBox textBoxStartMark;
        private System.Windows.Forms.CheckBox checkBoxShowDiagonal;
        private System.Windows.Forms.CheckBox checkBoxShowArc;
        private System.Windows.Forms.CheckBox checkBoxChangeLastSymbol;
        private System.Windows.Forms.Button buttonSort;
        private System.Windows.Forms.DataGridView dataGridViewGrids;
        private System.Windows.Forms.CheckBox checkBoxAutomaticallySortGrids;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
