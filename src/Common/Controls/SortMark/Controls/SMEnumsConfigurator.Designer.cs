namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Controls
{
    partial class SMEnumsConfigurator
    {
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
            this.DataGridViewMarks = new System.Windows.Forms.DataGridView();
            this.ColumnParameter = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnMark = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewMarks)).BeginInit();
            this.SuspendLayout();
            //
            // DataGridViewMarks
            //
            this.DataGridViewMarks.AllowUserToAddRows = false;
            this.DataGridViewMarks.AllowUserToDeleteRows = false;
            this.DataGridViewMarks.RowHeadersVisible = false;
            this.DataGridViewMarks.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.ColumnParameter, this.ColumnName, this.ColumnMark });
            this.DataGridViewMarks.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DataGridViewMarks.Name = "DataGridViewMarks";
            this.DataGridViewMarks.TabIndex = 0;
            this.DataGridViewMarks.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridViewMarks_CellValueChanged);
            //
            // ColumnParameter
            //
            this.ColumnParameter.HeaderText = "Parameter";
            this.ColumnParameter.Name = "ColumnParameter";
            this.ColumnParameter.ReadOnly = true;
            this.ColumnParameter.Width = 200;
            //
            // ColumnName
            //
            this.ColumnName.HeaderText = "Value";
            this.ColumnName.Name = "ColumnName";
            this.ColumnName.ReadOnly = true;
            this.ColumnName.Width = 150;
            //
            // ColumnMark
            //
            this.ColumnMark.HeaderText = "Mark";
            this.ColumnMark.Name = "ColumnMark";
            //
            // SMEnumsConfigurator
            //
            this.Controls.Add(this.DataGridViewMarks);
            this.Name = "SMEnumsConfigurator";
            this.Size = new System.Drawing.Size(450, 200);
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewMarks)).EndInit();
            this.ResumeLayout(false);
        }

        internal System.Windows.Forms.DataGridView DataGridViewMarks;
        internal System.Windows.Forms.DataGridViewTextBoxColumn ColumnParameter;
        internal System.Windows.Forms.DataGridViewTextBoxColumn ColumnName;
        internal System.Windows.Forms.DataGridViewTextBoxColumn ColumnMark;
    }
}
