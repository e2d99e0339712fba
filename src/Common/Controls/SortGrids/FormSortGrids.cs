using System;
using System.Data;
using System.Windows.Forms;

using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortGrids
{
    /// <summary>
    /// The sort dialog: the user picks which grids to number (all, horizontal, vertical, diagonal
    /// or arc ones), the start mark and options, sees the new names, and switches the automatic
    /// sort on or off. After OK, MarkNeed is true and dtGridData holds the new names in NewName
    /// (DBNull for the grids not renamed); the choices are saved for the automatic sort.
    /// </summary>
    public partial class FormSortGrids : Form
    {
        /// <summary>
        /// The settings file shared with AutoSortGrids (a SortGridsXmlObject).
        /// </summary>
        public static string XmlFileName = "FormSortGrids.xml";

        public bool MarkNeed = false;
        public bool triggerEnabled = false;
        public DataTable dtGridData;

        private readonly SortGridsXmlObject _xmlSettings;
        private SortGridsSettings _current;

        /// <param name="dsData">a DataSet with the table "dtGridData" that SortGrids.Sort builds</param>
        public FormSortGrids(DataSet dsData)
        {
            InitializeComponent();
            if (!DesignMode)
            {
                Localization.SetControlsText(this);
            }

            dtGridData = dsData.Tables["dtGridData"];
            _xmlSettings = AutoSortGrids.LoadSettings();
            checkBoxAutomaticallySortGrids.Checked = _xmlSettings.automaticallySortGrids;

            comboBoxSettings.Items.AddRange(new object[] { "A", "H", "V", "D", "C" });
            string code = _xmlSettings.previouslySelectedSettings;
            comboBoxSettings.SelectedItem = comboBoxSettings.Items.Contains(code ?? "") ? code : "A";
        }

        private void comboBoxSettings_SelectedIndexChanged(object sender, EventArgs e)
        {
            ReadControls();
            string code = (string)comboBoxSettings.SelectedItem;
            if (!_xmlSettings.settings.TryGetValue(code, out _current) || _current == null)
            {
                _current = new SortGridsSettings(code, code == "H" ? "A" : "1", false, false, true);
            }
            textBoxStartMark.Text = _current.startMarkValue;
            checkBoxShowDiagonal.Checked = _current.showDiagonal;
            checkBoxShowArc.Checked = _current.showArc;
            checkBoxChangeLastSymbol.Checked = _current.changeLastSymbol;
            Mark();
        }

        private void buttonSort_Click(object sender, EventArgs e)
        {
            ReadControls();
            Mark();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            ReadControls();
            if (!Mark())
            {
                MessageBox.Show(Localization.GetString("messageWrongStartMark"), Localization.GetString("messageBoxCaptionMessage"),
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            triggerEnabled = checkBoxAutomaticallySortGrids.Checked;
            _xmlSettings.Add(_current.configurationCode, _current);
            _xmlSettings.previouslySelectedSettings = _current.configurationCode;
            _xmlSettings.automaticallySortGrids = triggerEnabled;
            AutoSortGrids.SaveSettings(_xmlSettings);
            MarkNeed = true;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Keeps the controls' values in the settings of the code shown.
        /// </summary>
        private void ReadControls()
        {
            if (_current == null)
            {
                return;
            }
            _current.startMarkValue = textBoxStartMark.Text.Trim();
            _current.showDiagonal = checkBoxShowDiagonal.Checked;
            _current.showArc = checkBoxShowArc.Checked;
            _current.changeLastSymbol = checkBoxChangeLastSymbol.Checked;
            _xmlSettings.Add(_current.configurationCode, _current);
        }

        /// <summary>
        /// Names the grids of the code shown in their sort order and shows them; the other grids
        /// keep their names. Returns false when the start mark cannot be counted on.
        /// </summary>
        private bool Mark()
        {
            foreach (DataRow row in dtGridData.Rows)
            {
                row["NewName"] = DBNull.Value;
            }
            DataTable sorted = AutoSortGrids.FilterGrids(dtGridData, _current);
            bool marked = !string.IsNullOrEmpty(_current.startMarkValue) && AutoSortGrids.MarkGrids(sorted, _current);
            if (marked && sorted != dtGridData)
            {
                foreach (DataRow row in sorted.Rows)
                {
                    dtGridData.Select("Id = " + row["Id"])[0]["NewName"] = row["NewName"];
                }
            }
            dataGridViewGrids.DataSource = sorted;
            return marked;
        }
    }
}
