namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader
{
    partial class GeneralParameterCreatorFormWithWizzard
    {
        /// <summary>
        /// Adds the step list and the Back/Next buttons to the left of the parameter creator's table.
        /// </summary>
        private void InitializeComponent()
        {
            this.listBoxSteps = new System.Windows.Forms.ListBox();
            this.buttonBack = new System.Windows.Forms.Button();
            this.buttonNext = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listBoxSteps
            // 
            this.listBoxSteps.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.listBoxSteps.Location = new System.Drawing.Point(4, 27);
            this.listBoxSteps.Name = "listBoxSteps";
            this.listBoxSteps.Size = new System.Drawing.Size(150, 360);
            this.listBoxSteps.TabIndex = 20;
            this.listBoxSteps.SelectedIndexChanged += new System.EventHandler(this.listBoxSteps_SelectedIndexChanged);
            // 
            // buttonBack
            // 
            this.buttonBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonBack.Location = new System.Drawing.Point(4, 397);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Size = new System.Drawing.Size(72, 23);
            this.buttonBack.TabIndex = 21;
            this.buttonBack.Text = "< Back";
            this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
            // 
            // buttonNext
            // 
            this.buttonNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonNext.Location = new System.Drawing.Point(82, 397);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(72, 23);
            this.buttonNext.TabIndex = 22;
            this.buttonNext.Text = "Next >";
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // the table moves right of the step list
            // 
            this.dataReader.Left = 158;
            this.dataReader.Width = this.ClientSize.Width - 160;
            this.Controls.Add(this.listBoxSteps);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.buttonNext);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ListBox listBoxSteps;
        private System.Windows.Forms.Button buttonBack;
        private System.Windows.Forms.Button buttonNext;
    }
}
