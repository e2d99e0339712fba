namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.DrawDataTable
{
    partial class TableDataFormatForm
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
            this.labelHeaderType = new System.Windows.Forms.Label();
            this.comboBoxHeaderType = new System.Windows.Forms.ComboBox();
            this.labelTextType = new System.Windows.Forms.Label();
            this.comboBoxTextType = new System.Windows.Forms.ComboBox();
            this.labelFooterType = new System.Windows.Forms.Label();
            this.comboBoxFooterType = new System.Windows.Forms.ComboBox();
            this.labelAlignment = new System.Windows.Forms.Label();
            this.comboBoxAlignment = new System.Windows.Forms.ComboBox();
            this.labelTextAlignment = new System.Windows.Forms.Label();
            this.comboBoxTextAlignment = new System.Windows.Forms.ComboBox();
            this.labelDraftingView = new System.Windows.Forms.Label();
            this.comboBoxDraftingView = new System.Windows.Forms.ComboBox();
            this.labelDraftingName = new System.Windows.Forms.Label();
            this.textBoxDraftingName = new System.Windows.Forms.TextBox();
            this.labelRowHeightFactor = new System.Windows.Forms.Label();
            this.textBoxRowHeightFactor = new System.Windows.Forms.TextBox();
            this.checkBoxDivide = new System.Windows.Forms.CheckBox();
            this.numericUpDownRowsPerPart = new System.Windows.Forms.NumericUpDown();
            this.checkBoxWrap = new System.Windows.Forms.CheckBox();
            this.dataGridViewColumns = new System.Windows.Forms.DataGridView();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.ColumnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnHidden = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ColumnWrapText = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ColumnWrapHeader = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ColumnAlignment = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.ColumnTextAlignment = new System.Windows.Forms.DataGridViewComboBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRowsPerPart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewColumns)).BeginInit();
            this.SuspendLayout();
            // 
            // labelHeaderType
            // 
            this.labelHeaderType.AutoSize = true;
            this.labelHeaderType.Location = new System.Drawing.Point(12, 15);
            this.labelHeaderType.Name = "labelHeaderType";
            this.labelHeaderType.TabIndex = 0;
            this.labelHeaderType.Text = "Header text type";
            // 
            // comboBoxHeaderType
            // 
            this.comboBoxHeaderType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxHeaderType.FormattingEnabled = true;
            this.comboBoxHeaderType.Location = new System.Drawing.Point(130, 12);
            this.comboBoxHeaderType.Name = "comboBoxHeaderType";
            this.comboBoxHeaderType.Size = new System.Drawing.Size(220, 21);
            this.comboBoxHeaderType.TabIndex = 1;
            // 
            // labelTextType
            // 
            this.labelTextType.AutoSize = true;
            this.labelTextType.Location = new System.Drawing.Point(12, 42);
            this.labelTextType.Name = "labelTextType";
            this.labelTextType.TabIndex = 2;
            this.labelTextType.Text = "Body text type";
            // 
            // comboBoxTextType
            // 
            this.comboBoxTextType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTextType.FormattingEnabled = true;
            this.comboBoxTextType.Location = new System.Drawing.Point(130, 39);
            this.comboBoxTextType.Name = "comboBoxTextType";
            this.comboBoxTextType.Size = new System.Drawing.Size(220, 21);
            this.comboBoxTextType.TabIndex = 3;
            // 
            // labelFooterType
            // 
            this.labelFooterType.AutoSize = true;
            this.labelFooterType.Location = new System.Drawing.Point(12, 69);
            this.labelFooterType.Name = "labelFooterType";
            this.labelFooterType.TabIndex = 4;
            this.labelFooterType.Text = "Footer text type";
            // 
            // comboBoxFooterType
            // 
            this.comboBoxFooterType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFooterType.FormattingEnabled = true;
            this.comboBoxFooterType.Location = new System.Drawing.Point(130, 66);
            this.comboBoxFooterType.Name = "comboBoxFooterType";
            this.comboBoxFooterType.Size = new System.Drawing.Size(220, 21);
            this.comboBoxFooterType.TabIndex = 5;
            // 
            // labelAlignment
            // 
            this.labelAlignment.AutoSize = true;
            this.labelAlignment.Location = new System.Drawing.Point(12, 96);
            this.labelAlignment.Name = "labelAlignment";
            this.labelAlignment.TabIndex = 6;
            this.labelAlignment.Text = "Header alignment";
            // 
            // comboBoxAlignment
            // 
            this.comboBoxAlignment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAlignment.FormattingEnabled = true;
            this.comboBoxAlignment.Location = new System.Drawing.Point(130, 93);
            this.comboBoxAlignment.Name = "comboBoxAlignment";
            this.comboBoxAlignment.Size = new System.Drawing.Size(220, 21);
            this.comboBoxAlignment.TabIndex = 7;
            this.comboBoxAlignment.SelectedIndexChanged += new System.EventHandler(this.comboBoxAlignment_SelectedIndexChanged);
            // 
            // labelTextAlignment
            // 
            this.labelTextAlignment.AutoSize = true;
            this.labelTextAlignment.Location = new System.Drawing.Point(12, 123);
            this.labelTextAlignment.Name = "labelTextAlignment";
            this.labelTextAlignment.TabIndex = 8;
            this.labelTextAlignment.Text = "Body alignment";
            // 
            // comboBoxTextAlignment
            // 
            this.comboBoxTextAlignment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTextAlignment.FormattingEnabled = true;
            this.comboBoxTextAlignment.Location = new System.Drawing.Point(130, 120);
            this.comboBoxTextAlignment.Name = "comboBoxTextAlignment";
            this.comboBoxTextAlignment.Size = new System.Drawing.Size(220, 21);
            this.comboBoxTextAlignment.TabIndex = 9;
            this.comboBoxTextAlignment.SelectedIndexChanged += new System.EventHandler(this.comboBoxTextAlignment_SelectedIndexChanged);
            // 
            // labelDraftingView
            // 
            this.labelDraftingView.AutoSize = true;
            this.labelDraftingView.Location = new System.Drawing.Point(12, 150);
            this.labelDraftingView.Name = "labelDraftingView";
            this.labelDraftingView.TabIndex = 10;
            this.labelDraftingView.Text = "Drafting view";
            // 
            // comboBoxDraftingView
            // 
            this.comboBoxDraftingView.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDraftingView.FormattingEnabled = true;
            this.comboBoxDraftingView.Location = new System.Drawing.Point(130, 147);
            this.comboBoxDraftingView.Name = "comboBoxDraftingView";
            this.comboBoxDraftingView.Size = new System.Drawing.Size(220, 21);
            this.comboBoxDraftingView.TabIndex = 11;
            this.comboBoxDraftingView.SelectedIndexChanged += new System.EventHandler(this.comboBoxDraftingView_SelectedIndexChanged);
            // 
            // labelDraftingName
            // 
            this.labelDraftingName.AutoSize = true;
            this.labelDraftingName.Location = new System.Drawing.Point(12, 177);
            this.labelDraftingName.Name = "labelDraftingName";
            this.labelDraftingName.TabIndex = 12;
            this.labelDraftingName.Text = "Name";
            // 
            // textBoxDraftingName
            // 
            this.textBoxDraftingName.Location = new System.Drawing.Point(130, 174);
            this.textBoxDraftingName.Name = "textBoxDraftingName";
            this.textBoxDraftingName.Size = new System.Drawing.Size(220, 20);
            this.textBoxDraftingName.TabIndex = 13;
            // 
            // labelRowHeightFactor
            // 
            this.labelRowHeightFactor.AutoSize = true;
            this.labelRowHeightFactor.Location = new System.Drawing.Point(12, 204);
            this.labelRowHeightFactor.Name = "labelRowHeightFactor";
            this.labelRowHeightFactor.TabIndex = 14;
            this.labelRowHeightFactor.Text = "Row height factor";
            // 
            // textBoxRowHeightFactor
            // 
            this.textBoxRowHeightFactor.Location = new System.Drawing.Point(130, 201);
            this.textBoxRowHeightFactor.Name = "textBoxRowHeightFactor";
            this.textBoxRowHeightFactor.Size = new System.Drawing.Size(60, 20);
            this.textBoxRowHeightFactor.TabIndex = 15;
            // 
            // checkBoxDivide
            // 
            this.checkBoxDivide.AutoSize = true;
            this.checkBoxDivide.Location = new System.Drawing.Point(12, 230);
            this.checkBoxDivide.Name = "checkBoxDivide";
            this.checkBoxDivide.Size = new System.Drawing.Size(110, 17);
            this.checkBoxDivide.TabIndex = 16;
            this.checkBoxDivide.Text = "Rows per part";
            // 
            // numericUpDownRowsPerPart
            // 
            this.numericUpDownRowsPerPart.Location = new System.Drawing.Point(130, 228);
            this.numericUpDownRowsPerPart.Name = "numericUpDownRowsPerPart";
            this.numericUpDownRowsPerPart.Size = new System.Drawing.Size(60, 20);
            this.numericUpDownRowsPerPart.TabIndex = 17;
            this.numericUpDownRowsPerPart.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownRowsPerPart.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numericUpDownRowsPerPart.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            // 
            // checkBoxWrap
            // 
            this.checkBoxWrap.AutoSize = true;
            this.checkBoxWrap.Location = new System.Drawing.Point(12, 255);
            this.checkBoxWrap.Name = "checkBoxWrap";
            this.checkBoxWrap.Size = new System.Drawing.Size(110, 17);
            this.checkBoxWrap.TabIndex = 18;
            this.checkBoxWrap.Text = "Wrap text";
            // 
            // dataGridViewColumns
            // 
            this.dataGridViewColumns.AllowUserToAddRows = false;
            this.dataGridViewColumns.AllowUserToDeleteRows = false;
            this.dataGridViewColumns.RowHeadersVisible = false;
            this.dataGridViewColumns.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewColumns.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewColumns.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnName,
            this.ColumnHidden,
            this.ColumnWrapText,
            this.ColumnWrapHeader,
            this.ColumnAlignment,
            this.ColumnTextAlignment});
            this.dataGridViewColumns.Location = new System.Drawing.Point(12, 282);
            this.dataGridViewColumns.Name = "dataGridViewColumns";
            this.dataGridViewColumns.Size = new System.Drawing.Size(338, 150);
            this.dataGridViewColumns.TabIndex = 19;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Location = new System.Drawing.Point(194, 442);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 20;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Location = new System.Drawing.Point(275, 442);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 21;
            this.buttonCancel.Text = "Cancel";
            // 
            // ColumnName
            // 
            this.ColumnName.HeaderText = "Column";
            this.ColumnName.Name = "ColumnName";
            this.ColumnName.ReadOnly = true;
            // 
            // ColumnHidden
            // 
            this.ColumnHidden.HeaderText = "Hidden";
            this.ColumnHidden.Name = "ColumnHidden";
            // 
            // ColumnWrapText
            // 
            this.ColumnWrapText.HeaderText = "Wrap text";
            this.ColumnWrapText.Name = "ColumnWrapText";
            // 
            // ColumnWrapHeader
            // 
            this.ColumnWrapHeader.HeaderText = "Wrap header";
            this.ColumnWrapHeader.Name = "ColumnWrapHeader";
            // 
            // ColumnAlignment
            // 
            this.ColumnAlignment.HeaderText = "Header alignment";
            this.ColumnAlignment.Name = "ColumnAlignment";
            this.ColumnAlignment.Items.AddRange(new object[] {
            "Left",
            "Center",
            "Right"});
            // 
            // ColumnTextAlignment
            // 
            this.ColumnTextAlignment.HeaderText = "Body alignment";
            this.ColumnTextAlignment.Name = "ColumnTextAlignment";
            this.ColumnTextAlignment.Items.AddRange(new object[] {
            "Left",
            "Center",
            "Right"});
            // 
            // TableDataFormatForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(362, 477);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.dataGridViewColumns);
            this.Controls.Add(this.checkBoxWrap);
            this.Controls.Add(this.numericUpDownRowsPerPart);
            this.Controls.Add(this.checkBoxDivide);
            this.Controls.Add(this.textBoxRowHeightFactor);
            this.Controls.Add(this.labelRowHeightFactor);
            this.Controls.Add(this.textBoxDraftingName);
            this.Controls.Add(this.labelDraftingName);
            this.Controls.Add(this.comboBoxDraftingView);
            this.Controls.Add(this.labelDraftingView);
            this.Controls.Add(this.comboBoxTextAlignment);
            this.Controls.Add(this.labelTextAlignment);
            this.Controls.Add(this.comboBoxAlignment);
            this.Controls.Add(this.labelAlignment);
            this.Controls.Add(this.comboBoxFooterType);
            this.Controls.Add(this.labelFooterType);
            this.Controls.Add(this.comboBoxTextType);
            this.Controls.Add(this.labelTextType);
            this.Controls.Add(this.comboBoxHeaderType);
            this.Controls.Add(this.labelHeaderType);
            this.MinimizeBox = false;
            this.Name = "TableDataFormatForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TableDataFormatForm";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRowsPerPart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewColumns)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        internal System.Windows.Forms.Label labelHeaderType;
        internal System.Windows.Forms.ComboBox comboBoxHeaderType;
        internal System.Windows.Forms.Label labelTextType;
        internal System.Windows.Forms.ComboBox comboBoxTextType;
        internal System.Windows.Forms.Label labelFooterType;
        internal System.Windows.Forms.ComboBox comboBoxFooterType;
        internal System.Windows.Forms.Label labelAlignment;
        internal System.Windows.Forms.ComboBox comboBoxAlignment;
        internal System.Windows.Forms.Label labelTextAlignment;
        internal System.Windows.Forms.ComboBox comboBoxTextAlignment;
        internal System.Windows.Forms.Label labelDraftingView;
        internal System.Windows.Forms.ComboBox comboBoxDraftingView;
        internal System.Windows.Forms.Label labelDraftingName;
        internal System.Windows.Forms.TextBox textBoxDraftingName;
        internal System.Windows.Forms.Label labelRowHeightFactor;
        internal System.Windows.Forms.TextBox textBoxRowHeightFactor;
        internal System.Windows.Forms.CheckBox checkBoxDivide;
        internal System.Windows.Forms.NumericUpDown numericUpDownRowsPerPart;
        internal System.Windows.Forms.CheckBox checkBoxWrap;
        internal System.Windows.Forms.DataGridView dataGridViewColumns;
        internal System.Windows.Forms.Button buttonOK;
        internal System.Windows.Forms.Button buttonCancel;
        internal System.Windows.Forms.DataGridViewTextBoxColumn ColumnName;
        internal System.Windows.Forms.DataGridViewCheckBoxColumn ColumnHidden;
        internal System.Windows.Forms.DataGridViewCheckBoxColumn ColumnWrapText;
        internal System.Windows.Forms.DataGridViewCheckBoxColumn ColumnWrapHeader;
        internal System.Windows.Forms.DataGridViewComboBoxColumn ColumnAlignment;
        internal System.Windows.Forms.DataGridViewComboBoxColumn ColumnTextAlignment;
    }
}
