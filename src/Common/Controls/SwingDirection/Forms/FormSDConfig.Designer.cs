namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SwingDirection.Forms
{
    partial class FormSDConfig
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
            this.labelElements = new System.Windows.Forms.Label();
            this.labelLeft = new System.Windows.Forms.Label();
            this.LabelMarkLeft = new System.Windows.Forms.TextBox();
            this.labelRight = new System.Windows.Forms.Label();
            this.LabelMarkRight = new System.Windows.Forms.TextBox();
            this.checkBoxInversedSwingDirection = new System.Windows.Forms.CheckBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelElements
            // 
            this.labelElements.Location = new System.Drawing.Point(12, 9);
            this.labelElements.Name = "labelElements";
            this.labelElements.Size = new System.Drawing.Size(300, 30);
            this.labelElements.TabIndex = 0;
            // 
            // labelLeft
            // 
            this.labelLeft.AutoSize = true;
            this.labelLeft.Location = new System.Drawing.Point(12, 48);
            this.labelLeft.Name = "labelLeft";
            this.labelLeft.Size = new System.Drawing.Size(25, 13);
            this.labelLeft.TabIndex = 1;
            this.labelLeft.Text = "Left";
            // 
            // LabelMarkLeft
            // 
            this.LabelMarkLeft.Location = new System.Drawing.Point(120, 45);
            this.LabelMarkLeft.Name = "LabelMarkLeft";
            this.LabelMarkLeft.Size = new System.Drawing.Size(192, 20);
            this.LabelMarkLeft.TabIndex = 2;
            // 
            // labelRight
            // 
            this.labelRight.AutoSize = true;
            this.labelRight.Location = new System.Drawing.Point(12, 74);
            this.labelRight.Name = "labelRight";
            this.labelRight.Size = new System.Drawing.Size(32, 13);
            this.labelRight.TabIndex = 3;
            this.labelRight.Text = "Right";
            // 
            // LabelMarkRight
            // 
            this.LabelMarkRight.Location = new System.Drawing.Point(120, 71);
            this.LabelMarkRight.Name = "LabelMarkRight";
            this.LabelMarkRight.Size = new System.Drawing.Size(192, 20);
            this.LabelMarkRight.TabIndex = 4;
            // 
            // checkBoxInversedSwingDirection
            // 
            this.checkBoxInversedSwingDirection.Location = new System.Drawing.Point(12, 99);
            this.checkBoxInversedSwingDirection.Name = "checkBoxInversedSwingDirection";
            this.checkBoxInversedSwingDirection.Size = new System.Drawing.Size(300, 20);
            this.checkBoxInversedSwingDirection.TabIndex = 5;
            this.checkBoxInversedSwingDirection.Text = "Inversed swing direction";
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(156, 130);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 6;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(237, 130);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 7;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // FormSDConfig
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(324, 165);
            this.Controls.Add(this.labelElements);
            this.Controls.Add(this.labelLeft);
            this.Controls.Add(this.LabelMarkLeft);
            this.Controls.Add(this.labelRight);
            this.Controls.Add(this.LabelMarkRight);
            this.Controls.Add(this.checkBoxInversedSwingDirection);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSDConfig";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Swing Direction";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelElements;
        private System.Windows.Forms.Label labelLeft;
        public System.Windows.Forms.TextBox LabelMarkLeft;
        private System.Windows.Forms.Label labelRight;
        public System.Windows.Forms.TextBox LabelMarkRight;
        private System.Windows.Forms.CheckBox checkBoxInversedSwingDirection;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
