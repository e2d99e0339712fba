namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms
{
    partial class NamingConfigurationForm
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
            this.checkBoxDefaultNaming = new System.Windows.Forms.CheckBox();
            this.labelName = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.labelSeparator = new System.Windows.Forms.Label();
            this.textBoxSeparator = new System.Windows.Forms.TextBox();
            this.labelSuffix = new System.Windows.Forms.Label();
            this.textBoxSuffix = new System.Windows.Forms.TextBox();
            this.labelPreview = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // checkBoxDefaultNaming
            //
            this.checkBoxDefaultNaming.AutoSize = true;
            this.checkBoxDefaultNaming.Location = new System.Drawing.Point(12, 12);
            this.checkBoxDefaultNaming.Name = "checkBoxDefaultNaming";
            this.checkBoxDefaultNaming.Size = new System.Drawing.Size(150, 17);
            this.checkBoxDefaultNaming.TabIndex = 0;
            this.checkBoxDefaultNaming.Text = "Name types by their size";
            this.checkBoxDefaultNaming.CheckedChanged += new System.EventHandler(this.control_Changed);
            //
            // labelName
            //
            this.labelName.AutoSize = true;
            this.labelName.Location = new System.Drawing.Point(12, 42);
            this.labelName.Name = "labelName";
            this.labelName.Text = "Name";
            //
            // textBoxName
            //
            this.textBoxName.Location = new System.Drawing.Point(100, 39);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(180, 20);
            this.textBoxName.TabIndex = 1;
            this.textBoxName.TextChanged += new System.EventHandler(this.control_Changed);
            //
            // labelSeparator
            //
            this.labelSeparator.AutoSize = true;
            this.labelSeparator.Location = new System.Drawing.Point(12, 68);
            this.labelSeparator.Name = "labelSeparator";
            this.labelSeparator.Text = "Separator";
            //
            // textBoxSeparator
            //
            this.textBoxSeparator.Location = new System.Drawing.Point(100, 65);
            this.textBoxSeparator.Name = "textBoxSeparator";
            this.textBoxSeparator.Size = new System.Drawing.Size(60, 20);
            this.textBoxSeparator.TabIndex = 2;
            this.textBoxSeparator.TextChanged += new System.EventHandler(this.control_Changed);
            //
            // labelSuffix
            //
            this.labelSuffix.AutoSize = true;
            this.labelSuffix.Location = new System.Drawing.Point(12, 94);
            this.labelSuffix.Name = "labelSuffix";
            this.labelSuffix.Text = "First suffix";
            //
            // textBoxSuffix
            //
            this.textBoxSuffix.Location = new System.Drawing.Point(100, 91);
            this.textBoxSuffix.Name = "textBoxSuffix";
            this.textBoxSuffix.Size = new System.Drawing.Size(60, 20);
            this.textBoxSuffix.TabIndex = 3;
            this.textBoxSuffix.TextChanged += new System.EventHandler(this.control_Changed);
            //
            // labelPreview
            //
            this.labelPreview.AutoSize = true;
            this.labelPreview.Location = new System.Drawing.Point(12, 122);
            this.labelPreview.Name = "labelPreview";
            this.labelPreview.Text = "";
            //
            // buttonOK
            //
            this.buttonOK.Location = new System.Drawing.Point(120, 150);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            //
            // buttonCancel
            //
            this.buttonCancel.Location = new System.Drawing.Point(205, 150);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            //
            // NamingConfigurationForm
            //
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(294, 185);
            this.Controls.Add(this.checkBoxDefaultNaming);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.labelSeparator);
            this.Controls.Add(this.textBoxSeparator);
            this.Controls.Add(this.labelSuffix);
            this.Controls.Add(this.textBoxSuffix);
            this.Controls.Add(this.labelPreview);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NamingConfigurationForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Type Name Configuration";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox checkBoxDefaultNaming;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.Label labelSeparator;
        private System.Windows.Forms.TextBox textBoxSeparator;
        private System.Windows.Forms.Label labelSuffix;
        private System.Windows.Forms.TextBox textBoxSuffix;
        private System.Windows.Forms.Label labelPreview;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
