using System;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    /// <summary>
    /// The same dialog as FormGetValueComboBox, under the name the wall joins settings use.
    /// </summary>
    public class FormGetValueComboBoxEPP : FormGetValueComboBox
    {
        /// <summary>
        /// ctor
        /// </summary>
        public FormGetValueComboBoxEPP(string caption, Type valueType)
            : base(caption, valueType)
        {
        }
    }
}
