namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Extensions
{
    partial class CreateBuePrintForm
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
            this.checkBoxFront = new System.Windows.Forms.CheckBox();
            this.checkBoxSide = new System.Windows.Forms.CheckBox();
            this.checkBoxTop = new System.Windows.Forms.CheckBox();
            this.labelMargin = new System.Windows.Forms.Label();
            this.textBoxMargin = new System.Windows.Forms.TextBox();
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // checkBoxFront
            // 
            this.checkBoxFront.AutoSize = true;
            this.checkBoxFront.Checked = true;
            this.checkBoxFront.Location = new System.Drawing.Point(12, 12);
            this.checkBoxFront.Name = "checkBoxFront";
            this.checkBoxFront.TabIndex = 0;
            this.checkBoxFront.Text = "Front";
            // 
            // checkBoxSide
            // 
            this.checkBoxSide.AutoSize = true;
            this.checkBoxSide.Checked = true;
            this.checkBoxSide.Location = new System.Drawing.Point(12, 36);
            this.checkBoxSide.Name = "checkBoxSide";
            this.checkBoxSide.TabIndex = 1;
            this.checkBoxSide.Text = "Side";
            // 
            // checkBoxTop
            // 
            this.checkBoxTop.AutoSize = true;
            this.checkBoxTop.Checked = true;
            this.checkBoxTop.Location = new System.Drawing.Point(12, 60);
            this.checkBoxTop.Name = "checkBoxTop";
            this.checkBoxTop.TabIndex = 2;
            this.checkBoxTop.Text = "Top";
            // 
            // labelMargin
            // 
            this.labelMargin.AutoSize = true;
            this.labelMargin.Location = new System.Drawing.Point(12, 90);
            this.labelMargin.Name = "labelMargin";
            this.labelMargin.Text = "Margin (mm)";
            // 
            // textBoxMargin
            // 
            this.textBoxMargin.Location = new System.Drawing.Point(100, 87);
            this.textBoxMargin.Name = "textBoxMargin";
            this.textBoxMargin.Size = new System.Drawing.Size(80, 20);
            this.textBoxMargin.TabIndex = 3;
            this.textBoxMargin.Text = "300";
            // 
            // btOK
            // 
            this.btOK.Location = new System.Drawing.Point(24, 120);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.TabIndex = 4;
            this.btOK.Text = "OK";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            this.btCancel.Location = new System.Drawing.Point(105, 120);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 5;
            this.btCancel.Text = "Cancel";
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // CreateBuePrintForm
            // 
            this.ClientSize = new System.Drawing.Size(194, 155);
            this.Controls.Add(this.checkBoxFront);
            this.Controls.Add(this.checkBoxSide);
            this.Controls.Add(this.checkBoxTop);
            this.Controls.Add(this.labelMargin);
            this.Controls.Add(this.textBoxMargin);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.btCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "CreateBuePrintForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Create Blueprint";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public System.Windows.Forms.CheckBox checkBoxFront;
        public System.Windows.Forms.CheckBox checkBoxSide;
        public System.Windows.Forms.CheckBox checkBoxTop;
        private System.Windows.Forms.Label labelMargin;
        public System.Windows.Forms.TextBox textBoxMargin;
        public System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button btCancel;
    }
}
