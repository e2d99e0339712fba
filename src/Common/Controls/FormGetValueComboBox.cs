using System;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    /// <summary>
    /// Asks for a choice and a value: a combo box comboBoxValues (the caller fills it and reads its
    /// selection) with its label, and a text box tbValue with its label. OK checks the text against
    /// the value type as FormGetValue does.
    /// </summary>
    public partial class FormGetValueComboBox : Form
    {
        private readonly Type _valueType;

        /// <summary>
        /// The text of tbValue when OK was clicked; null before.
        /// </summary>
        public string ReturnValue { get; private set; }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="caption">form text</param>
        /// <param name="valueType">type the text must convert to</param>
        public FormGetValueComboBox(string caption, Type valueType)
        {
            InitializeComponent();

            if (!DesignMode)
            {
                Ac.Mui.Localization.SetControlsText(this);
            }

            _valueType = valueType;
            this.Text = caption;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (!FormGetValue.IsValidValue(tbValue.Text, _valueType))
            {
                MessageBox.Show(Ac.Mui.Localization.GetString("messageValueNotValid") + ": " + tbValue.Text, this.Text);
                tbValue.Focus();
                return;
            }
            ReturnValue = tbValue.Text;
            this.DialogResult = DialogResult.OK;
        }
    }
}
