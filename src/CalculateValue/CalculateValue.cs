using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.CalculateValue
{
    /// <summary>
    /// Composes a value from other parameters: the formula names parameters in square brackets,
    /// e.g. "[Width] * 2" for numbers or "[Mark]-[Level]" for text. It is worked out once per
    /// element, in the order of the values given (one list per parameter, one entry per element).
    /// </summary>
    public partial class CalculateValue : Form
    {
        private readonly List<KeyValuePair<string, object>> _parameters;
        private readonly List<List<object>> _values;
        private readonly StorageType _storageType;

        public CalculateValue(List<KeyValuePair<string, object>> parameters, List<List<object>> values, StorageType storageType)
        {
            InitializeComponent();
            if (!DesignMode)
            {
                Ac.Mui.Localization.SetControlsText(this);
            }
            _parameters = parameters;
            _values = values;
            _storageType = storageType;
            foreach (KeyValuePair<string, object> parameter in parameters)
            {
                listBoxParameters.Items.Add(parameter.Key);
            }
        }

        /// <summary>
        /// One result per element, after OK.
        /// </summary>
        public List<object> SelectedCalculatedValues { get; private set; }

        /// <summary>
        /// The formula's value for the element at that position: text for text parameters, else
        /// the arithmetic result.
        /// </summary>
        public object Calculate(string formula, int elementIndex)
        {
            string text = formula;
            for (int i = 0; i < _parameters.Count; i++)
            {
                object value = elementIndex < _values[i].Count ? _values[i][elementIndex] : null;
                string valueText = value == null || value is DBNull ? (_storageType == StorageType.String ? "" : "0")
                    : Convert.ToString(value, CultureInfo.InvariantCulture);
                text = text.Replace("[" + _parameters[i].Key + "]", valueText);
            }
            if (_storageType == StorageType.String)
            {
                return text;
            }
            object result = new DataTable().Compute(text, null);
            return Convert.ToDouble(result, CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentCulture);
        }

        private void listBoxParameters_DoubleClick(object sender, EventArgs e)
        {
            if (listBoxParameters.SelectedItem != null)
            {
                int start = textBoxFormula.SelectionStart;
                string insert = "[" + listBoxParameters.SelectedItem + "]";
                textBoxFormula.Text = textBoxFormula.Text.Insert(start, insert);
                textBoxFormula.SelectionStart = start + insert.Length;
            }
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            int count = _values.Count == 0 ? 0 : _values.Max(v => v.Count);
            List<object> results = new List<object>();
            try
            {
                for (int i = 0; i < count; i++)
                {
                    results.Add(Calculate(textBoxFormula.Text, i));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            SelectedCalculatedValues = results;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
