using System;
using System.Windows.Forms;

using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SwingDirection.Config;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SwingDirection.Forms
{
    /// <summary>
    /// Settings of the swing direction mark: the texts written for left and right and whether the
    /// direction is inversed. OK copies them into the config the caller passed.
    /// </summary>
    public partial class FormSDConfig : Form
    {
        private readonly SDConfig _config;

        /// <param name="config">settings shown and, after OK, changed</param>
        /// <param name="allCategory">true when every element of the category is written, not only the selected ones</param>
        /// <param name="count">number of elements written</param>
        /// <param name="isWindow">windows rather than doors</param>
        public FormSDConfig(ref SDConfig config, bool allCategory, int count, bool isWindow)
        {
            InitializeComponent();
            if (!DesignMode)
            {
                Localization.SetControlsText(this);
            }

            _config = config;
            LabelMarkLeft.Text = config.MarkLeft;
            LabelMarkRight.Text = config.MarkRight;
            checkBoxInversedSwingDirection.Checked = config.InversedSwingDirection;
            labelElements.Text = Localization.GetString(isWindow ? "FormSDConfig_Windows" : "FormSDConfig_Doors", count)
                + (allCategory ? " " + Localization.GetString("FormSDConfig_AllCategory", config.CategoryName) : "")
                + " - " + config.ParameterName;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            _config.MarkLeft = LabelMarkLeft.Text;
            _config.MarkRight = LabelMarkRight.Text;
            _config.InversedSwingDirection = checkBoxInversedSwingDirection.Checked;
            DialogResult = DialogResult.OK;
        }
    }
}
