namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Controls
{
    partial class SMMarkConfigurator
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
            this.LabelParameter = new System.Windows.Forms.Label();
            this.LabelParameterName = new System.Windows.Forms.Label();
            this.ListBoxParts = new System.Windows.Forms.ListBox();
            this.ButtonAdd = new System.Windows.Forms.Button();
            this.ButtonRemove = new System.Windows.Forms.Button();
            this.PanelPart = new System.Windows.Forms.Panel();
            this.ComboBoxParameter = new System.Windows.Forms.ComboBox();
            this.LabelPrefix = new System.Windows.Forms.Label();
            this.TextBoxPrefix = new System.Windows.Forms.TextBox();
            this.LabelSuffix = new System.Windows.Forms.Label();
            this.TextBoxSuffix = new System.Windows.Forms.TextBox();
            this.CheckBoxLetters = new System.Windows.Forms.CheckBox();
            this.LabelSpaces = new System.Windows.Forms.Label();
            this.NumericUpDownSpaces = new System.Windows.Forms.NumericUpDown();
            this.LabelStartNr = new System.Windows.Forms.Label();
            this.NumericUpDownStartNr = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.NumericUpDownSpaces)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.NumericUpDownStartNr)).BeginInit();
            this.PanelPart.SuspendLayout();
            this.SuspendLayout();
            //
            // LabelParameter, LabelParameterName
            //
            this.LabelParameter.AutoSize = true;
            this.LabelParameter.Location = new System.Drawing.Point(3, 3);
            this.LabelParameter.Name = "LabelParameter";
            this.LabelParameter.Text = "Mark parameter:";
            this.LabelParameterName.AutoSize = true;
            this.LabelParameterName.Location = new System.Drawing.Point(110, 3);
            this.LabelParameterName.Name = "LabelParameterName";
            //
            // ListBoxParts
            //
            this.ListBoxParts.Location = new System.Drawing.Point(3, 22);
            this.ListBoxParts.Name = "ListBoxParts";
            this.ListBoxParts.Size = new System.Drawing.Size(250, 134);
            this.ListBoxParts.TabIndex = 0;
            this.ListBoxParts.SelectedIndexChanged += new System.EventHandler(this.ListBoxParts_SelectedIndexChanged);
            //
            // ButtonAdd, ButtonRemove
            //
            this.ButtonAdd.Location = new System.Drawing.Point(3, 162);
            this.ButtonAdd.Name = "ButtonAdd";
            this.ButtonAdd.Size = new System.Drawing.Size(75, 23);
            this.ButtonAdd.TabIndex = 1;
            this.ButtonAdd.Text = "Add";
            this.ButtonAdd.Click += new System.EventHandler(this.ButtonAdd_Click);
            this.ButtonRemove.Location = new System.Drawing.Point(84, 162);
            this.ButtonRemove.Name = "ButtonRemove";
            this.ButtonRemove.Size = new System.Drawing.Size(75, 23);
            this.ButtonRemove.TabIndex = 2;
            this.ButtonRemove.Text = "Remove";
            this.ButtonRemove.Click += new System.EventHandler(this.ButtonRemove_Click);
            //
            // PanelPart: the selected part's fields
            //
            this.PanelPart.Controls.Add(this.ComboBoxParameter);
            this.PanelPart.Controls.Add(this.LabelPrefix);
            this.PanelPart.Controls.Add(this.TextBoxPrefix);
            this.PanelPart.Controls.Add(this.LabelSuffix);
            this.PanelPart.Controls.Add(this.TextBoxSuffix);
            this.PanelPart.Controls.Add(this.CheckBoxLetters);
            this.PanelPart.Controls.Add(this.LabelSpaces);
            this.PanelPart.Controls.Add(this.NumericUpDownSpaces);
            this.PanelPart.Controls.Add(this.LabelStartNr);
            this.PanelPart.Controls.Add(this.NumericUpDownStartNr);
            this.PanelPart.Location = new System.Drawing.Point(260, 22);
            this.PanelPart.Name = "PanelPart";
            this.PanelPart.Size = new System.Drawing.Size(300, 165);
            this.PanelPart.TabIndex = 3;
            this.ComboBoxParameter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxParameter.Location = new System.Drawing.Point(0, 0);
            this.ComboBoxParameter.Name = "ComboBoxParameter";
            this.ComboBoxParameter.Size = new System.Drawing.Size(290, 21);
            this.ComboBoxParameter.SelectedIndexChanged += new System.EventHandler(this.PartChanged);
            this.LabelPrefix.Location = new System.Drawing.Point(0, 30);
            this.LabelPrefix.Name = "LabelPrefix";
            this.LabelPrefix.Size = new System.Drawing.Size(80, 20);
            this.LabelPrefix.Text = "Prefix";
            this.TextBoxPrefix.Location = new System.Drawing.Point(90, 27);
            this.TextBoxPrefix.Name = "TextBoxPrefix";
            this.TextBoxPrefix.Size = new System.Drawing.Size(100, 20);
            this.TextBoxPrefix.TextChanged += new System.EventHandler(this.PartChanged);
            this.LabelSuffix.Location = new System.Drawing.Point(0, 56);
            this.LabelSuffix.Name = "LabelSuffix";
            this.LabelSuffix.Size = new System.Drawing.Size(80, 20);
            this.LabelSuffix.Text = "Suffix";
            this.TextBoxSuffix.Location = new System.Drawing.Point(90, 53);
            this.TextBoxSuffix.Name = "TextBoxSuffix";
            this.TextBoxSuffix.Size = new System.Drawing.Size(100, 20);
            this.TextBoxSuffix.TextChanged += new System.EventHandler(this.PartChanged);
            this.CheckBoxLetters.Location = new System.Drawing.Point(0, 79);
            this.CheckBoxLetters.Name = "CheckBoxLetters";
            this.CheckBoxLetters.Size = new System.Drawing.Size(190, 20);
            this.CheckBoxLetters.Text = "Letters";
            this.CheckBoxLetters.CheckedChanged += new System.EventHandler(this.PartChanged);
            this.LabelSpaces.Location = new System.Drawing.Point(0, 108);
            this.LabelSpaces.Name = "LabelSpaces";
            this.LabelSpaces.Size = new System.Drawing.Size(80, 20);
            this.LabelSpaces.Text = "Digits";
            this.NumericUpDownSpaces.Location = new System.Drawing.Point(90, 105);
            this.NumericUpDownSpaces.Name = "NumericUpDownSpaces";
            this.NumericUpDownSpaces.Size = new System.Drawing.Size(60, 20);
            this.NumericUpDownSpaces.ValueChanged += new System.EventHandler(this.PartChanged);
            this.LabelStartNr.Location = new System.Drawing.Point(0, 134);
            this.LabelStartNr.Name = "LabelStartNr";
            this.LabelStartNr.Size = new System.Drawing.Size(80, 20);
            this.LabelStartNr.Text = "Start number";
            this.NumericUpDownStartNr.Location = new System.Drawing.Point(90, 131);
            this.NumericUpDownStartNr.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.NumericUpDownStartNr.Minimum = new decimal(new int[] { 1000000, 0, 0, -2147483648 });
            this.NumericUpDownStartNr.Name = "NumericUpDownStartNr";
            this.NumericUpDownStartNr.Size = new System.Drawing.Size(80, 20);
            this.NumericUpDownStartNr.ValueChanged += new System.EventHandler(this.PartChanged);
            //
            // SMMarkConfigurator
            //
            this.Controls.Add(this.LabelParameter);
            this.Controls.Add(this.LabelParameterName);
            this.Controls.Add(this.ListBoxParts);
            this.Controls.Add(this.ButtonAdd);
            this.Controls.Add(this.ButtonRemove);
            this.Controls.Add(this.PanelPart);
            this.Name = "SMMarkConfigurator";
            this.Size = new System.Drawing.Size(570, 195);
            ((System.ComponentModel.ISupportInitialize)(this.NumericUpDownSpaces)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.NumericUpDownStartNr)).EndInit();
            this.PanelPart.ResumeLayout(false);
            this.PanelPart.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        internal System.Windows.Forms.Label LabelParameter;
        internal System.Windows.Forms.Label LabelParameterName;
        internal System.Windows.Forms.ListBox ListBoxParts;
        internal System.Windows.Forms.Button ButtonAdd;
        internal System.Windows.Forms.Button ButtonRemove;
        internal System.Windows.Forms.Panel PanelPart;
        internal System.Windows.Forms.ComboBox ComboBoxParameter;
        internal System.Windows.Forms.Label LabelPrefix;
        internal System.Windows.Forms.TextBox TextBoxPrefix;
        internal System.Windows.Forms.Label LabelSuffix;
        internal System.Windows.Forms.TextBox TextBoxSuffix;
        internal System.Windows.Forms.CheckBox CheckBoxLetters;
        internal System.Windows.Forms.Label LabelSpaces;
        internal System.Windows.Forms.NumericUpDown NumericUpDownSpaces;
        internal System.Windows.Forms.Label LabelStartNr;
        internal System.Windows.Forms.NumericUpDown NumericUpDownStartNr;
    }
}
