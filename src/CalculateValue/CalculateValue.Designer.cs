namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.CalculateValue
{
    partial class CalculateValue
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
            this.listBoxParameters = new System.Windows.Forms.ListBox();
            this.labelFormula = new System.Windows.Forms.Label();
            this.textBoxFormula = new System.Windows.Forms.TextBox();
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listBoxParameters
            // 
            this.listBoxParameters.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.listBoxParameters.Location = new System.Drawing.Point(12, 12);
            this.listBoxParameters.Name = "listBoxParameters";
            this.listBoxParameters.Size = new System.Drawing.Size(300, 200);
            this.listBoxParameters.TabIndex = 0;
            this.listBoxParameters.DoubleClick += new System.EventHandler(this.listBoxParameters_DoubleClick);
            // 
            // labelFormula
            // 
            this.labelFormula.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.labelFormula.AutoSize = true;
            this.labelFormula.Location = new System.Drawing.Point(12, 222);
            this.labelFormula.Name = "labelFormula";
            this.labelFormula.Text = "Formula";
            // 
            // textBoxFormula
            // 
            this.textBoxFormula.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.textBoxFormula.Location = new System.Drawing.Point(12, 240);
            this.textBoxFormula.Name = "textBoxFormula";
            this.textBoxFormula.Size = new System.Drawing.Size(300, 20);
            this.textBoxFormula.TabIndex = 1;
            // 
            // btOK
            // 
            this.btOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btOK.Location = new System.Drawing.Point(156, 270);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.TabIndex = 2;
            this.btOK.Text = "OK";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            this.btCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btCancel.Location = new System.Drawing.Point(237, 270);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 3;
            this.btCancel.Text = "Cancel";
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // CalculateValue
            // 
            this.ClientSize = new System.Drawing.Size(324, 305);
            this.Controls.Add(this.listBoxParameters);
            this.Controls.Add(this.labelFormula);
            this.Controls.Add(this.textBoxFormula);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.btCancel);
            this.Name = "CalculateValue";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Calculate Value";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public System.Windows.Forms.ListBox listBoxParameters;
        private System.Windows.Forms.Label labelFormula;
        public System.Windows.Forms.TextBox textBoxFormula;
        public System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button btCancel;
    }
}
