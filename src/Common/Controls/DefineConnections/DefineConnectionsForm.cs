/*
 * A small fixed-size dialog offering a single-entry "According to" choice list, a cooperation
 * checkbox and OK/Cancel buttons. The caption constructor chains to the parameterless one, so
 * controls are built and localized before the list is filled and the first entry selected. OK sets
 * DialogResult to OK before closing, so callers of ShowDialog can tell it apart from Cancel or the
 * window's close box. On load the form is placed by a helper that positions it relative to the
 * mouse.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DefineConnections
{
    public class DefineConnectionsForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;

        internal System.Windows.Forms.PictureBox PictureBoxLogo;
        internal System.Windows.Forms.CheckBox checkBoxGoodCooperation;
        internal System.Windows.Forms.ComboBox cbAccordingTo;
        internal System.Windows.Forms.Label labelAccordingTo;

        internal System.Windows.Forms.Button buttonOK;
        internal System.Windows.Forms.Button buttonCancel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.PictureBoxLogo = new System.Windows.Forms.PictureBox();
            this.checkBoxGoodCooperation = new System.Windows.Forms.CheckBox();
            cbAccordingTo = new System.Windows.Forms.ComboBox();
            labelAccordingTo = new System.Windows.Forms.Label();
            buttonOK = new System.Windows.Forms.Button();
            buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // PictureBoxLogo
            // 
            this.PictureBoxLogo.Image = global::PelreLia.Revit.BID.ExtentionsSmartBrowser.Properties.Resources.PCsEC2;
            this.PictureBoxLogo.Location = new System.Drawing.Point(12, 66);
            this.PictureBoxLogo.Name = "PictureBoxLogo";
            this.PictureBoxLogo.Size = new System.Drawing.Size(267, 210);
            this.PictureBoxLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.PictureBoxLogo.TabIndex = 31;
            this.PictureBoxLogo.TabStop = false;
            // 
            // checkBoxGoodCooperation
            // 
            this.checkBoxGoodCooperation.AutoSize = true;
            this.checkBoxGoodCooperation.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.checkBoxGoodCooperation.Location = new System.Drawing.Point(12, 39);
            this.checkBoxGoodCooperation.Name = "checkBoxGoodCooperation";
            this.checkBoxGoodCooperation.Size = new System.Drawing.Size(209, 17);
            this.checkBoxGoodCooperation.TabIndex = 32;
            this.checkBoxGoodCooperation.Text = "Beam and slabs with good cooperation";
            this.checkBoxGoodCooperation.UseVisualStyleBackColor = true;
            // 
            // cbAccordingTo
            // 
            cbAccordingTo.FormattingEnabled = true;
            cbAccordingTo.Location = new System.Drawing.Point(114, 12);
            cbAccordingTo.Name = "cbAccordingTo";
            cbAccordingTo.Size = new System.Drawing.Size(121, 21);
            cbAccordingTo.TabIndex = 33;
            // 
            // labelAccordingTo
            // 
            labelAccordingTo.AutoSize = true;
            labelAccordingTo.Location = new System.Drawing.Point(9, 15);
            labelAccordingTo.Name = "labelAccordingTo";
            labelAccordingTo.Size = new System.Drawing.Size(67, 13);
            labelAccordingTo.TabIndex = 34;
            labelAccordingTo.Text = "According to";
            // 
            // buttonOK
            // 
            buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            buttonOK.Location = new System.Drawing.Point(122, 298);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new System.Drawing.Size(75, 23);
            buttonOK.TabIndex = 35;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += new System.EventHandler(buttonOK_Click);
            // 
            // buttonCancel
            // 
            buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            buttonCancel.Location = new System.Drawing.Point(203, 298);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 23);
            buttonCancel.TabIndex = 35;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += new System.EventHandler(buttonCancel_Click);
            // 
            // DefineConnectionsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(290, 333);
            this.Controls.Add(buttonCancel);
            this.Controls.Add(buttonOK);
            this.Controls.Add(labelAccordingTo);
            this.Controls.Add(cbAccordingTo);
            this.Controls.Add(this.checkBoxGoodCooperation);
            this.Controls.Add(this.PictureBoxLogo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "DefineConnectionsForm";
            this.ShowIcon = false;
            this.Text = "Define Connections";
            this.Load += new System.EventHandler(DefineConnectionsForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxLogo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public DefineConnectionsForm()
        {
            InitializeComponent();
            // Localization runs only at runtime; in the designer DesignMode is true and control
            // texts stay as set above.
            if (!DesignMode) Ac.Mui.Localization.SetControlsText(this);
        }

        public DefineConnectionsForm(string caption) : this()
        {
            this.Text = caption;

            // The table must expose columns named Display and Value, because the DisplayMember and
            // ValueMember set below bind to them; the added row fills both with "EC".
            var d = Utilities.DataSetUtilities.GetDataTable4DataSource();
            d.Rows.Add("EC", "EC");
            cbAccordingTo.DataSource = d;
            cbAccordingTo.DisplayMember = "Display";
            cbAccordingTo.ValueMember = "Value";
            try
            {
                // Any failure while selecting the first entry is swallowed, leaving the list with
                // its default selection.
                cbAccordingTo.SelectedIndex = 0;
            }
            catch (System.Exception) { }
        }

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            // DialogResult is not set here, so ShowDialog does not return OK for this path.
            Close();
        }

        private void DefineConnectionsForm_Load(object sender, System.EventArgs e)
        {
            MyGUI.SetFormLocationByMouse(this);
        }
    }
}
