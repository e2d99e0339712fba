using System;
using System.Globalization;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    /// <summary>
    /// Asks for one value: a label, a text box tbValue, OK and Cancel. OK accepts the text only when
    /// it converts to the value type (in the current culture), else it says so and stays open.
    /// </summary>
    public partial class FormGetValue : Form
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
        /// <param name="labelText">the prompt shown above the text box</param>
        public FormGetValue(string caption, Type valueType, string labelText)
        {
            InitializeComponent();

            if (!DesignMode)
            {
                Ac.Mui.Localization.SetControlsText(this);
            }

            _valueType = valueType;
            this.Text = caption;
            if (labelText != null)
            {
                labelValue.Text = labelText;
            }
        }

        /// <summary>
        /// ctor: the value type, the prompt (the column header) and the start text come from the cell.
        /// </summary>
        public FormGetValue(string caption, DataGridViewCell cell)
            : this(caption, cell.ValueType, cell.OwningColumn != null ? cell.OwningColumn.HeaderText : null)
        {
            tbValue.Text = cell.Value == null ? string.Empty : cell.Value.ToString();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (!IsValidValue(tbValue.Text, _valueType))
            {
                MessageBox.Show(Ac.Mui.Localization.GetString("messageValueNotValid") + ": " + tbValue.Text, this.Text);
                tbValue.Focus();
                return;
            }
            ReturnValue = tbValue.Text;
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Text is valid for string and other non-simple types; for numbers, booleans, characters and
        /// dates it must convert (current culture); for an enum it must name a value.
        /// </summary>
        internal static bool IsValidValue(string text, Type valueType)
        {
            if (valueType == null)
            {
                return true;
            }
            Type type = Nullable.GetUnderlyingType(valueType) ?? valueType;
            TypeCode typeCode = Type.GetTypeCode(type);
            if (typeCode == TypeCode.String || typeCode == TypeCode.Object || typeCode == TypeCode.DBNull || typeCode == TypeCode.Empty)
            {
                return true;
            }
            try
            {
                if (type.IsEnum)
                {
                    Enum.Parse(type, text, true);
                    return true;
                }
                Convert.ChangeType(text, type, CultureInfo.CurrentCulture);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
