namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms
{
    partial class FormConfgirueFilter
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
            this.listViewFields = new System.Windows.Forms.ListView();
            this.columnHeaderField = new System.Windows.Forms.ColumnHeader();
            this.btMoveUp = new System.Windows.Forms.Button();
            this.btMoveDown = new System.Windows.Forms.Button();
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listViewFields
            // 
            this.listViewFields.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.listViewFields.CheckBoxes = true;
            this.listViewFields.Columns.Add(this.columnHeaderField);
            this.listViewFields.FullRowSelect = true;
            this.listViewFields.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listViewFields.HideSelection = false;
            this.listViewFields.Location = new System.Drawing.Point(12, 12);
            this.listViewFields.MultiSelect = false;
            this.listViewFields.Name = "listViewFields";
            this.listViewFields.Size = new System.Drawing.Size(200, 300);
            this.listViewFields.TabIndex = 0;
            this.listViewFields.View = System.Windows.Forms.View.Details;
            this.columnHeaderField.Width = 180;
            // 
            // btMoveUp
            // 
            this.btMoveUp.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btMoveUp.Location = new System.Drawing.Point(218, 12);
            this.btMoveUp.Name = "btMoveUp";
            this.btMoveUp.Size = new System.Drawing.Size(75, 23);
            this.btMoveUp.TabIndex = 1;
            this.btMoveUp.Text = "Move Up";
            this.btMoveUp.Click += new System.EventHandler(this.btMoveUp_Click);
            // 
            // btMoveDown
            // 
            this.btMoveDown.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btMoveDown.Location = new System.Drawing.Point(218, 41);
            this.btMoveDown.Name = "btMoveDown";
            this.btMoveDown.Size = new System.Drawing.Size(75, 23);
            this.btMoveDown.TabIndex = 2;
            this.btMoveDown.Text = "Move Down";
            this.btMoveDown.Click += new System.EventHandler(this.btMoveDown_Click);
            // 
            // btOK
            // 
            this.btOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btOK.Location = new System.Drawing.Point(137, 320);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.TabIndex = 3;
            this.btOK.Text = "OK";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            this.btCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btCancel.Location = new System.Drawing.Point(218, 320);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 4;
            this.btCancel.Text = "Cancel";
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // FormConfgirueFilter
            // 
            this.ClientSize = new System.Drawing.Size(305, 355);
            this.Controls.Add(this.listViewFields);
            this.Controls.Add(this.btMoveUp);
            this.Controls.Add(this.btMoveDown);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.btCancel);
            this.Name = "FormConfgirueFilter";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FormConfgirueFilter";
            this.ResumeLayout(false);
        }

        public System.Windows.Forms.ListView listViewFields;
        private System.Windows.Forms.ColumnHeader columnHeaderField;
        private System.Windows.Forms.Button btMoveUp;
        private System.Windows.Forms.Button btMoveDown;
        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button btCancel;
    }
}
