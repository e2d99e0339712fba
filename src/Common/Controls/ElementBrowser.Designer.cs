namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    partial class ElementBrowser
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
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.pnDynamicSection123 = new System.Windows.Forms.FlowLayoutPanel();
            this.pnDynamicSection = new System.Windows.Forms.Panel();
            this.labelNumberOfRows = new System.Windows.Forms.Label();
            this.labelNumberOfRowsValue = new System.Windows.Forms.Label();
            this.bidBrowser = new BidBrowser();
            this.tableLayoutPanelMain.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.pnDynamicSection123.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelMain
            // 
            this.tableLayoutPanelMain.ColumnCount = 1;
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanel1, 0, 0);
            this.tableLayoutPanelMain.Controls.Add(this.bidBrowser, 0, 1);
            this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.RowCount = 2;
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.Size = new System.Drawing.Size(898, 349);
            this.tableLayoutPanelMain.TabIndex = 0;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.pnDynamicSection123, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // pnDynamicSection123
            // 
            this.pnDynamicSection123.AutoSize = true;
            this.pnDynamicSection123.Controls.Add(this.pnDynamicSection);
            this.pnDynamicSection123.Controls.Add(this.labelNumberOfRows);
            this.pnDynamicSection123.Controls.Add(this.labelNumberOfRowsValue);
            this.pnDynamicSection123.Name = "pnDynamicSection123";
            this.pnDynamicSection123.TabIndex = 0;
            // 
            // pnDynamicSection
            // 
            this.pnDynamicSection.AutoSize = true;
            this.pnDynamicSection.Name = "pnDynamicSection";
            this.pnDynamicSection.Size = new System.Drawing.Size(200, 23);
            this.pnDynamicSection.TabIndex = 0;
            // 
            // labelNumberOfRows
            // 
            this.labelNumberOfRows.AutoSize = true;
            this.labelNumberOfRows.Name = "labelNumberOfRows";
            this.labelNumberOfRows.Text = "labelNumberOfRows";
            this.labelNumberOfRows.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelNumberOfRowsValue
            // 
            this.labelNumberOfRowsValue.AutoSize = true;
            this.labelNumberOfRowsValue.Name = "labelNumberOfRowsValue";
            this.labelNumberOfRowsValue.Text = "0";
            this.labelNumberOfRowsValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // bidBrowser
            // 
            this.bidBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bidBrowser.Margin = new System.Windows.Forms.Padding(0);
            this.bidBrowser.Name = "bidBrowser";
            this.bidBrowser.TabIndex = 1;
            // 
            // ElementBrowser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanelMain);
            this.Name = "ElementBrowser";
            this.Size = new System.Drawing.Size(898, 349);
            this.pnDynamicSection123.ResumeLayout(false);
            this.pnDynamicSection123.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelMain.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
        /// <summary>
        /// The top row; a configuration controller puts its own controls into its first cell.
        /// </summary>
        public System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        public System.Windows.Forms.FlowLayoutPanel pnDynamicSection123;
        public System.Windows.Forms.Panel pnDynamicSection;
        public System.Windows.Forms.Label labelNumberOfRows;
        public System.Windows.Forms.Label labelNumberOfRowsValue;
        /// <summary>
        /// A field, so that controllers can pass it by ref.
        /// </summary>
        public BidBrowser bidBrowser;
    }
}
