namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.RoomData.Forms.ChartParser
{
    partial class ImageValueReader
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
            this.labelFamilyType = new System.Windows.Forms.Label();
            this.comboBoxFamilyType = new System.Windows.Forms.ComboBox();
            this.dataGridViewPoints = new System.Windows.Forms.DataGridView();
            this.columnFlow = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnPressure = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.textBoxResult = new System.Windows.Forms.TextBox();
            this.buttonCalculate = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPoints)).BeginInit();
            this.SuspendLayout();
            // 
            // labelFamilyType
            // 
            this.labelFamilyType.AutoSize = true;
            this.labelFamilyType.Location = new System.Drawing.Point(12, 15);
            this.labelFamilyType.Name = "labelFamilyType";
            this.labelFamilyType.Size = new System.Drawing.Size(64, 13);
            this.labelFamilyType.TabIndex = 0;
            this.labelFamilyType.Text = "Family type";
            // 
            // comboBoxFamilyType
            // 
            this.comboBoxFamilyType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFamilyType.Location = new System.Drawing.Point(100, 12);
            this.comboBoxFamilyType.Name = "comboBoxFamilyType";
            this.comboBoxFamilyType.Size = new System.Drawing.Size(272, 21);
            this.comboBoxFamilyType.TabIndex = 1;
            this.comboBoxFamilyType.SelectedIndexChanged += new System.EventHandler(this.comboBoxFamilyType_SelectedIndexChanged);
            // 
            // dataGridViewPoints
            // 
            this.dataGridViewPoints.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnFlow,
            this.columnPressure});
            this.dataGridViewPoints.Location = new System.Drawing.Point(12, 42);
            this.dataGridViewPoints.Name = "dataGridViewPoints";
            this.dataGridViewPoints.Size = new System.Drawing.Size(360, 200);
            this.dataGridViewPoints.TabIndex = 2;
            this.dataGridViewPoints.CurrentCellChanged += new System.EventHandler(this.dataGridViewPoints_CurrentCellChanged);
            // 
            // columnFlow
            // 
            this.columnFlow.HeaderText = "Air flow [m³/h]";
            this.columnFlow.Name = "columnFlow";
            this.columnFlow.ValueType = typeof(double);
            this.columnFlow.Width = 150;
            // 
            // columnPressure
            // 
            this.columnPressure.HeaderText = "Pressure drop [Pa]";
            this.columnPressure.Name = "columnPressure";
            this.columnPressure.ValueType = typeof(double);
            this.columnPressure.Width = 150;
            // 
            // textBoxResult
            // 
            this.textBoxResult.Location = new System.Drawing.Point(12, 250);
            this.textBoxResult.Multiline = true;
            this.textBoxResult.Name = "textBoxResult";
            this.textBoxResult.ReadOnly = true;
            this.textBoxResult.Size = new System.Drawing.Size(360, 60);
            this.textBoxResult.TabIndex = 3;
            // 
            // buttonCalculate
            // 
            this.buttonCalculate.Location = new System.Drawing.Point(216, 320);
            this.buttonCalculate.Name = "buttonCalculate";
            this.buttonCalculate.Size = new System.Drawing.Size(75, 23);
            this.buttonCalculate.TabIndex = 4;
            this.buttonCalculate.Text = "Calculate";
            this.buttonCalculate.Click += new System.EventHandler(this.buttonCalculate_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Location = new System.Drawing.Point(297, 320);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 5;
            this.buttonClose.Text = "Close";
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // ImageValueReader
            // 
            this.AcceptButton = this.buttonCalculate;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(384, 355);
            this.Controls.Add(this.labelFamilyType);
            this.Controls.Add(this.comboBoxFamilyType);
            this.Controls.Add(this.dataGridViewPoints);
            this.Controls.Add(this.textBoxResult);
            this.Controls.Add(this.buttonCalculate);
            this.Controls.Add(this.buttonClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImageValueReader";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Chart readings";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPoints)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelFamilyType;
        private System.Windows.Forms.ComboBox comboBoxFamilyType;
        private System.Windows.Forms.DataGridView dataGridViewPoints;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnFlow;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnPressure;
        private System.Windows.Forms.TextBox textBoxResult;
        private System.Windows.Forms.Button buttonCalculate;
        private System.Windows.Forms.Button buttonClose;
    }
}
