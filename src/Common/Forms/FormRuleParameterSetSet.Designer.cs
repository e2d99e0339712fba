namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms
{
    partial class FormRuleParameterSetSet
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
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.TableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.tableLayoutPanelParameterSets = new System.Windows.Forms.TableLayoutPanel();
            this.ruleParameterSetControl2 = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms.RuleParameterSetControl();
            this.ruleParameterSetControl1 = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms.RuleParameterSetControl();
            this.ruleParameterSetControl0 = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms.RuleParameterSetControl();
            this.controlMulticonfiguration = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.ControlMulticonfiguration();
            this.tableLayoutPanelMain.SuspendLayout();
            this.TableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanelParameterSets.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelMain
            // 
            this.tableLayoutPanelMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelMain.AutoSize = true;
            this.tableLayoutPanelMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelMain.ColumnCount = 1;
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.Controls.Add(this.TableLayoutPanel1, 0, 2);
            this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelParameterSets, 0, 1);
            this.tableLayoutPanelMain.Controls.Add(this.controlMulticonfiguration, 0, 0);
            this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.RowCount = 3;
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.Size = new System.Drawing.Size(549, 545);
            this.tableLayoutPanelMain.TabIndex = 0;
            // 
            // TableLayoutPanel1
            // 
            this.TableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.TableLayoutPanel1.AutoSize = true;
            this.TableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.TableLayoutPanel1.ColumnCount = 2;
            this.TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TableLayoutPanel1.Controls.Add(this.buttonCancel, 1, 0);
            this.TableLayoutPanel1.Controls.Add(this.buttonOK, 0, 0);
            this.TableLayoutPanel1.Location = new System.Drawing.Point(414, 513);
            this.TableLayoutPanel1.Name = "TableLayoutPanel1";
            this.TableLayoutPanel1.RowCount = 1;
            this.TableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanel1.Size = new System.Drawing.Size(132, 29);
            this.TableLayoutPanel1.TabIndex = 5;
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Location = new System.Drawing.Point(69, 3);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(60, 23);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(60, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonOK.Location = new System.Drawing.Point(3, 3);
            this.buttonOK.MinimumSize = new System.Drawing.Size(60, 23);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(60, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // tableLayoutPanelParameterSets
            // 
            this.tableLayoutPanelParameterSets.AutoSize = true;
            this.tableLayoutPanelParameterSets.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelParameterSets.ColumnCount = 1;
            this.tableLayoutPanelParameterSets.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelParameterSets.Controls.Add(this.ruleParameterSetControl2, 0, 2);
            this.tableLayoutPanelParameterSets.Controls.Add(this.ruleParameterSetControl1, 0, 1);
            this.tableLayoutPanelParameterSets.Controls.Add(this.ruleParameterSetControl0, 0, 0);
            this.tableLayoutPanelParameterSets.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelParameterSets.Location = new System.Drawing.Point(3, 39);
            this.tableLayoutPanelParameterSets.Name = "tableLayoutPanelParameterSets";
            this.tableLayoutPanelParameterSets.RowCount = 3;
            this.tableLayoutPanelParameterSets.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelParameterSets.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelParameterSets.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelParameterSets.Size = new System.Drawing.Size(543, 468);
            this.tableLayoutPanelParameterSets.TabIndex = 6;
            // 
            // ruleParameterSetControl2
            // 
            this.ruleParameterSetControl2.AutoSize = true;
            this.ruleParameterSetControl2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ruleParameterSetControl2.Location = new System.Drawing.Point(3, 315);
            this.ruleParameterSetControl2.Name = "ruleParameterSetControl2";
            this.ruleParameterSetControl2.Size = new System.Drawing.Size(534, 150);
            this.ruleParameterSetControl2.TabIndex = 2;
            this.ruleParameterSetControl2.Visible = false;
            // 
            // ruleParameterSetControl1
            // 
            this.ruleParameterSetControl1.AutoSize = true;
            this.ruleParameterSetControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ruleParameterSetControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ruleParameterSetControl1.Location = new System.Drawing.Point(3, 159);
            this.ruleParameterSetControl1.Name = "ruleParameterSetControl1";
            this.ruleParameterSetControl1.Size = new System.Drawing.Size(537, 150);
            this.ruleParameterSetControl1.TabIndex = 1;
            this.ruleParameterSetControl1.Visible = false;
            // 
            // ruleParameterSetControl0
            // 
            this.ruleParameterSetControl0.AutoSize = true;
            this.ruleParameterSetControl0.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ruleParameterSetControl0.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ruleParameterSetControl0.Location = new System.Drawing.Point(3, 3);
            this.ruleParameterSetControl0.Name = "ruleParameterSetControl0";
            this.ruleParameterSetControl0.Size = new System.Drawing.Size(537, 150);
            this.ruleParameterSetControl0.TabIndex = 0;
            this.ruleParameterSetControl0.Visible = false;
            // 
            // controlMulticonfiguration
            // 
            this.controlMulticonfiguration.Location = new System.Drawing.Point(3, 3);
            this.controlMulticonfiguration.Name = "controlMulticonfiguration";
            this.controlMulticonfiguration.Size = new System.Drawing.Size(540, 30);
            this.controlMulticonfiguration.TabIndex = 7;
            // 
            // FormRuleParameterSetSet
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(557, 548);
            this.Controls.Add(this.tableLayoutPanelMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "FormRuleParameterSetSet";
            this.ShowIcon = false;
            this.Text = "FormRuleParameterSetSet";
            this.Load += new System.EventHandler(this.FormRuleParameterSetSet_Load);
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelMain.PerformLayout();
            this.TableLayoutPanel1.ResumeLayout(false);
            this.TableLayoutPanel1.PerformLayout();
            this.tableLayoutPanelParameterSets.ResumeLayout(false);
            this.tableLayoutPanelParameterSets.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
        internal System.Windows.Forms.TableLayoutPanel TableLayoutPanel1;
        internal System.Windows.Forms.Button buttonCancel;
        internal System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelParameterSets;
        public RuleParameterSetControl ruleParameterSetControl0;
        public RuleParameterSetControl ruleParameterSetControl1;
        public RuleParameterSetControl ruleParameterSetControl2;
        public Controls.ControlMulticonfiguration controlMulticonfiguration;
    }
}
