namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    partial class CategoryBrowserControl1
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
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.familyTreeView = new System.Windows.Forms.TreeView();
            this.familyTypesListView = new System.Windows.Forms.ListView();
            this.columnHeaderType = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderFamily = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderAssembly = new System.Windows.Forms.ColumnHeader();
            this.assemblyListView = new System.Windows.Forms.ListView();
            this.columnHeaderAssemblyType = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderAssemblyFamily = new System.Windows.Forms.ColumnHeader();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            //
            // splitContainer
            //
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Panel1.Controls.Add(this.familyTreeView);
            this.splitContainer.Panel2.Controls.Add(this.familyTypesListView);
            this.splitContainer.Panel2.Controls.Add(this.assemblyListView);
            this.splitContainer.Size = new System.Drawing.Size(600, 400);
            this.splitContainer.SplitterDistance = 250;
            this.splitContainer.TabIndex = 0;
            //
            // familyTreeView
            //
            this.familyTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.familyTreeView.HideSelection = false;
            this.familyTreeView.Location = new System.Drawing.Point(0, 0);
            this.familyTreeView.Name = "familyTreeView";
            this.familyTreeView.Size = new System.Drawing.Size(250, 400);
            this.familyTreeView.TabIndex = 0;
            this.familyTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.familyTreeView_AfterSelect);
            //
            // familyTypesListView
            //
            this.familyTypesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderType,
            this.columnHeaderFamily,
            this.columnHeaderAssembly});
            this.familyTypesListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.familyTypesListView.FullRowSelect = true;
            this.familyTypesListView.HideSelection = false;
            this.familyTypesListView.MultiSelect = false;
            this.familyTypesListView.Location = new System.Drawing.Point(0, 0);
            this.familyTypesListView.Name = "familyTypesListView";
            this.familyTypesListView.Size = new System.Drawing.Size(346, 250);
            this.familyTypesListView.TabIndex = 0;
            this.familyTypesListView.View = System.Windows.Forms.View.Details;
            this.familyTypesListView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.familyTypesListView_ItemDrag);
            //
            // columnHeaderType
            //
            this.columnHeaderType.Name = "columnHeaderType";
            this.columnHeaderType.Text = "Type";
            this.columnHeaderType.Width = 150;
            //
            // columnHeaderFamily
            //
            this.columnHeaderFamily.Name = "columnHeaderFamily";
            this.columnHeaderFamily.Text = "Family";
            this.columnHeaderFamily.Width = 120;
            //
            // columnHeaderAssembly
            //
            this.columnHeaderAssembly.Name = "columnHeaderAssembly";
            this.columnHeaderAssembly.Text = "Assembly";
            this.columnHeaderAssembly.Width = 0;
            //
            // assemblyListView
            //
            this.assemblyListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderAssemblyType,
            this.columnHeaderAssemblyFamily});
            this.assemblyListView.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.assemblyListView.FullRowSelect = true;
            this.assemblyListView.HideSelection = false;
            this.assemblyListView.MultiSelect = false;
            this.assemblyListView.Location = new System.Drawing.Point(0, 250);
            this.assemblyListView.Name = "assemblyListView";
            this.assemblyListView.Size = new System.Drawing.Size(346, 150);
            this.assemblyListView.TabIndex = 1;
            this.assemblyListView.View = System.Windows.Forms.View.Details;
            this.assemblyListView.Visible = false;
            //
            // columnHeaderAssemblyType
            //
            this.columnHeaderAssemblyType.Name = "columnHeaderAssemblyType";
            this.columnHeaderAssemblyType.Text = "Assembly";
            this.columnHeaderAssemblyType.Width = 150;
            //
            // columnHeaderAssemblyFamily
            //
            this.columnHeaderAssemblyFamily.Name = "columnHeaderAssemblyFamily";
            this.columnHeaderAssemblyFamily.Text = "Family";
            this.columnHeaderAssemblyFamily.Width = 120;
            //
            // CategoryBrowserControl1
            //
            this.Controls.Add(this.splitContainer);
            this.Name = "CategoryBrowserControl1";
            this.Size = new System.Drawing.Size(600, 400);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.SplitContainer splitContainer;
        public System.Windows.Forms.TreeView familyTreeView;
        public System.Windows.Forms.ListView familyTypesListView;
        private System.Windows.Forms.ColumnHeader columnHeaderType;
        private System.Windows.Forms.ColumnHeader columnHeaderFamily;
        private System.Windows.Forms.ColumnHeader columnHeaderAssembly;
        public System.Windows.Forms.ListView assemblyListView;
        private System.Windows.Forms.ColumnHeader columnHeaderAssemblyType;
        private System.Windows.Forms.ColumnHeader columnHeaderAssemblyFamily;
    }
}
