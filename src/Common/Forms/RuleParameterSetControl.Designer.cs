namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms
{
    public partial class RuleParameterSetControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.tableLayoutPanelParameterSet = new System.Windows.Forms.TableLayoutPanel();
            this.pictureBoxVisualization = new System.Windows.Forms.PictureBox();
            this.dataGrid = new System.Windows.Forms.DataGridView();
            this.pictureBoxGroupImage = new System.Windows.Forms.PictureBox();
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.groupBoxData = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanelParameterSet.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxVisualization)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxGroupImage)).BeginInit();
            this.tableLayoutPanelMain.SuspendLayout();
            this.groupBoxData.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelParameterSet
            // 
            this.tableLayoutPanelParameterSet.AutoSize = true;
            this.tableLayoutPanelParameterSet.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelParameterSet.ColumnCount = 3;
            this.tableLayoutPanelParameterSet.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelParameterSet.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelParameterSet.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelParameterSet.Controls.Add(this.pictureBoxVisualization, 2, 0);
            this.tableLayoutPanelParameterSet.Controls.Add(this.dataGrid, 1, 0);
            this.tableLayoutPanelParameterSet.Controls.Add(this.pictureBoxGroupImage, 0, 0);
            this.tableLayoutPanelParameterSet.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanelParameterSet.Name = "tableLayoutPanelParameterSet";
            this.tableLayoutPanelParameterSet.RowCount = 1;
            this.tableLayoutPanelParameterSet.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelParameterSet.Size = new System.Drawing.Size(513, 123);
            this.tableLayoutPanelParameterSet.TabIndex = 0;
            // 
            // pictureBoxVisualization
            // 
            this.pictureBoxVisualization.BackColor = System.Drawing.Color.White;
            this.pictureBoxVisualization.Image = global::PelreLia.Revit.BID.ExtentionsSmartBrowser.Properties.Resources._Blank128;
            this.pictureBoxVisualization.Location = new System.Drawing.Point(428, 0);
            this.pictureBoxVisualization.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBoxVisualization.Name = "pictureBoxVisualization";
            this.pictureBoxVisualization.Size = new System.Drawing.Size(85, 123);
            this.pictureBoxVisualization.TabIndex = 5;
            this.pictureBoxVisualization.TabStop = false;
            this.pictureBoxVisualization.Visible = false;
            this.pictureBoxVisualization.DoubleClick += new System.EventHandler(this.pictureBoxVisualization_DoubleClick);
            // 
            // dataGrid
            // 
            this.dataGrid.AllowUserToAddRows = false;
            this.dataGrid.AllowUserToDeleteRows = false;
            this.dataGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGrid.Location = new System.Drawing.Point(88, 3);
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.Size = new System.Drawing.Size(337, 117);
            this.dataGrid.TabIndex = 4;
            this.dataGrid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGrid_CellClick);
            this.dataGrid.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGrid_CellValidating);
            this.dataGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGrid_CellValueChanged);
            this.dataGrid.CurrentCellDirtyStateChanged += new System.EventHandler(this.dataGrid_CurrentCellDirtyStateChanged);
            this.dataGrid.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGrid_DataError);
            this.dataGrid.SelectionChanged += new System.EventHandler(this.dataGrid_SelectionChanged);
            // 
            // pictureBoxGroupImage
            // 
            this.pictureBoxGroupImage.BackColor = System.Drawing.Color.White;
            this.pictureBoxGroupImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBoxGroupImage.Image = global::PelreLia.Revit.BID.ExtentionsSmartBrowser.Properties.Resources._Blank128;
            this.pictureBoxGroupImage.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxGroupImage.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBoxGroupImage.Name = "pictureBoxGroupImage";
            this.pictureBoxGroupImage.Size = new System.Drawing.Size(85, 123);
            this.pictureBoxGroupImage.TabIndex = 3;
            this.pictureBoxGroupImage.TabStop = false;
            this.pictureBoxGroupImage.Click += new System.EventHandler(this.pictureBoxGroupImage_Click);
            this.pictureBoxGroupImage.DoubleClick += new System.EventHandler(this.PictureBoxGroupImage_DoubleClick);
            // 
            // tableLayoutPanelMain
            // 
            this.tableLayoutPanelMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelMain.ColumnCount = 1;
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelParameterSet, 0, 0);
            this.tableLayoutPanelMain.Location = new System.Drawing.Point(6, 15);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.RowCount = 1;
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 176F));
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 176F));
            this.tableLayoutPanelMain.Size = new System.Drawing.Size(519, 128);
            this.tableLayoutPanelMain.TabIndex = 0;
            // 
            // groupBoxData
            // 
            this.groupBoxData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxData.Controls.Add(this.tableLayoutPanelMain);
            this.groupBoxData.Location = new System.Drawing.Point(3, 3);
            this.groupBoxData.Name = "groupBoxData";
            this.groupBoxData.Size = new System.Drawing.Size(531, 149);
            this.groupBoxData.TabIndex = 1;
            this.groupBoxData.TabStop = false;
            this.groupBoxData.Text = "groupBoxData";
            // 
            // RuleParameterSetControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.groupBoxData);
            this.Name = "RuleParameterSetControl";
            this.Size = new System.Drawing.Size(537, 155);
            this.tableLayoutPanelParameterSet.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxVisualization)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxGroupImage)).EndInit();
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelMain.PerformLayout();
            this.groupBoxData.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelParameterSet;
        internal System.Windows.Forms.PictureBox pictureBoxGroupImage;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
        public System.Windows.Forms.DataGridView dataGrid;
        private System.Windows.Forms.GroupBox groupBoxData;
        internal System.Windows.Forms.PictureBox pictureBoxVisualization;
    }
}
