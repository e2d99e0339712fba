namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    partial class SelectElementsForm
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
            this.dgAvailable = new System.Windows.Forms.DataGridView();
            this.dgSelected = new System.Windows.Forms.DataGridView();
            this.btAdd = new System.Windows.Forms.Button();
            this.btRemove = new System.Windows.Forms.Button();
            this.btMoveUp = new System.Windows.Forms.Button();
            this.btMoveDown = new System.Windows.Forms.Button();
            this.checkBoxCommonParameters = new System.Windows.Forms.CheckBox();
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgAvailable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgSelected)).BeginInit();
            this.SuspendLayout();
            // 
            // dgAvailable
            // 
            this.dgAvailable.AllowUserToAddRows = false;
            this.dgAvailable.AllowUserToDeleteRows = false;
            this.dgAvailable.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.dgAvailable.Location = new System.Drawing.Point(12, 12);
            this.dgAvailable.Name = "dgAvailable";
            this.dgAvailable.ReadOnly = true;
            this.dgAvailable.RowHeadersVisible = false;
            this.dgAvailable.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgAvailable.Size = new System.Drawing.Size(250, 330);
            this.dgAvailable.TabIndex = 0;
            // 
            // dgSelected
            // 
            this.dgSelected.AllowUserToAddRows = false;
            this.dgSelected.AllowUserToDeleteRows = false;
            this.dgSelected.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.dgSelected.Location = new System.Drawing.Point(362, 12);
            this.dgSelected.Name = "dgSelected";
            this.dgSelected.ReadOnly = true;
            this.dgSelected.RowHeadersVisible = false;
            this.dgSelected.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgSelected.Size = new System.Drawing.Size(250, 330);
            this.dgSelected.TabIndex = 5;
            this.dgSelected.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dgSelected_CellBeginEdit);
            this.dgSelected.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgSelected_CellEndEdit);
            this.dgSelected.SelectionChanged += new System.EventHandler(this.dgSelected_SelectionChanged);
            // 
            // btAdd
            // 
            this.btAdd.Location = new System.Drawing.Point(272, 40);
            this.btAdd.Name = "btAdd";
            this.btAdd.Size = new System.Drawing.Size(80, 23);
            this.btAdd.TabIndex = 1;
            this.btAdd.Text = "Add >>";
            this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
            // 
            // btRemove
            // 
            this.btRemove.Location = new System.Drawing.Point(272, 70);
            this.btRemove.Name = "btRemove";
            this.btRemove.Size = new System.Drawing.Size(80, 23);
            this.btRemove.TabIndex = 2;
            this.btRemove.Text = "<< Remove";
            this.btRemove.Click += new System.EventHandler(this.btRemove_Click);
            // 
            // btMoveUp
            // 
            this.btMoveUp.Location = new System.Drawing.Point(272, 120);
            this.btMoveUp.Name = "btMoveUp";
            this.btMoveUp.Size = new System.Drawing.Size(80, 23);
            this.btMoveUp.TabIndex = 3;
            this.btMoveUp.Text = "Move Up";
            this.btMoveUp.Click += new System.EventHandler(this.btMoveUp_Click);
            // 
            // btMoveDown
            // 
            this.btMoveDown.Location = new System.Drawing.Point(272, 150);
            this.btMoveDown.Name = "btMoveDown";
            this.btMoveDown.Size = new System.Drawing.Size(80, 23);
            this.btMoveDown.TabIndex = 4;
            this.btMoveDown.Text = "Move Down";
            this.btMoveDown.Click += new System.EventHandler(this.btMoveDown_Click);
            // 
            // checkBoxCommonParameters
            // 
            this.checkBoxCommonParameters.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.checkBoxCommonParameters.AutoSize = true;
            this.checkBoxCommonParameters.Location = new System.Drawing.Point(12, 352);
            this.checkBoxCommonParameters.Name = "checkBoxCommonParameters";
            this.checkBoxCommonParameters.TabIndex = 6;
            this.checkBoxCommonParameters.Text = "Common parameters";
            this.checkBoxCommonParameters.CheckedChanged += new System.EventHandler(this.checkBoxCommonParameters_CheckedChanged);
            // 
            // btOK
            // 
            this.btOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btOK.Location = new System.Drawing.Point(456, 350);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.TabIndex = 7;
            this.btOK.Text = "OK";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            this.btCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btCancel.Location = new System.Drawing.Point(537, 350);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 8;
            this.btCancel.Text = "Cancel";
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // SelectElementsForm
            // 
            this.AcceptButton = this.btOK;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(624, 385);
            this.Controls.Add(this.dgAvailable);
            this.Controls.Add(this.dgSelected);
            this.Controls.Add(this.btAdd);
            this.Controls.Add(this.btRemove);
            this.Controls.Add(this.btMoveUp);
            this.Controls.Add(this.btMoveDown);
            this.Controls.Add(this.checkBoxCommonParameters);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.btCancel);
            this.Name = "SelectElementsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Parameters";
            ((System.ComponentModel.ISupportInitialize)(this.dgAvailable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgSelected)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public System.Windows.Forms.DataGridView dgAvailable;
        public System.Windows.Forms.DataGridView dgSelected;
        protected System.Windows.Forms.Button btAdd;
        protected System.Windows.Forms.Button btRemove;
        protected System.Windows.Forms.Button btMoveUp;
        protected System.Windows.Forms.Button btMoveDown;
        protected System.Windows.Forms.CheckBox checkBoxCommonParameters;
        protected System.Windows.Forms.Button btOK;
        protected System.Windows.Forms.Button btCancel;
    }
}
