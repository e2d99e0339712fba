/*
 * Copies values between a string-keyed settings dictionary and WinForms controls that are paired
 * with the same keys. SetControlValues pushes each stored value into its control, and
 * GetControlValues reads each control back into the dictionary. Only TextBox, CheckBox,
 * RadioButton and ComboBox are handled; any other control type throws NotSupportedException.
 */
using System;
using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
    public class FormConfiguration
    {
        /// <summary>
        /// Every key in ConfigCorrelation must exist in config, or the indexer throws
        /// KeyNotFoundException; config keys with no control are ignored.
        /// </summary>
        public static void SetControlValues(Dictionary<string, object> config, Dictionary<string, System.Windows.Forms.Control> ConfigCorrelation)
        {
            foreach (KeyValuePair<string, System.Windows.Forms.Control> pair in ConfigCorrelation)
            {
                SetControlValue(pair.Value, config[pair.Key]);
            }
        }
        public static void GetControlValues(ref Dictionary<string, Object> config, Dictionary<string, System.Windows.Forms.Control> ConfigCorrelation)
        {
            foreach (KeyValuePair<string, System.Windows.Forms.Control> pair in ConfigCorrelation)
            {
                // The indexer adds missing keys and overwrites existing ones.
                config[pair.Key] = GetControlValue(pair.Value);
            }
        }
        public static void SetControlValue(System.Windows.Forms.Control ctrl, object value)
        {
            if (ctrl is System.Windows.Forms.TextBox)
            {
                var ctrlCasted = ctrl as System.Windows.Forms.TextBox;
                // Convert.ToString turns a null value into an empty string.
                ctrlCasted.Text = Convert.ToString(value);
            }
            else if (ctrl is System.Windows.Forms.CheckBox)
            {
                var ctrlCasted = ctrl as System.Windows.Forms.CheckBox;
                // Convert.ToBoolean gives false for null, accepts bools and "True"/"False" text,
                // and throws FormatException for other strings.
                ctrlCasted.Checked = Convert.ToBoolean(value);
            }
            else if (ctrl is System.Windows.Forms.RadioButton)
            {
                var ctrlCasted = ctrl as System.Windows.Forms.RadioButton;
                ctrlCasted.Checked = Convert.ToBoolean(value);
            }
            else if (ctrl is System.Windows.Forms.ComboBox)
            {
                var ctrlCasted = ctrl as System.Windows.Forms.ComboBox;
                // Stores the object itself, which matches GetControlValue returning SelectedItem
                // rather than its text.
                ctrlCasted.SelectedItem = value;
            }
            else
            {
                throw new NotSupportedException("Type " + ctrl.GetType().ToString() + " not supported");
            }
        }
        /// <summary>
        /// Returns a string for TextBox, a bool for CheckBox and RadioButton, and the selected item
        /// object, possibly null, for ComboBox.
        /// </summary>
        public static object GetControlValue(System.Windows.Forms.Control ctrl)
        {
            if (ctrl is System.Windows.Forms.TextBox)
            {
                var ctrlCasted = ctrl as System.Windows.Forms.TextBox;
                return ctrlCasted.Text;
            }
            else if (ctrl is System.Windows.Forms.CheckBox)
            {
                var ctrlCasted = ctrl as System.Windows.Forms.CheckBox;
                return ctrlCasted.Checked;
            }
            else if (ctrl is System.Windows.Forms.RadioButton)
            {
                var ctrlCasted = ctrl as System.Windows.Forms.RadioButton;
                return ctrlCasted.Checked;
            }
            else if (ctrl is System.Windows.Forms.ComboBox)
            {
                var ctrlCasted = ctrl as System.Windows.Forms.ComboBox;
                return ctrlCasted.SelectedItem;
            }
            else
            {
                throw new NotSupportedException("Type " + ctrl.GetType().ToString() + " not supported");
            }
        }
    }

}
