/*
 * Binds a given DataTable to a read-only grid, optionally replaces column headers with display
 * captions, and exposes the cells the user selected. OK and Cancel only set the dialog result and
 * close, so the caller reads SelectedCells after ShowDialog returns OK.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    /// <summary>
    /// Shows the distinct values of the chosen columns side by side; the values the user selects
    /// are the ones to filter by.
    /// </summary>
    public partial class DistinctValuesForm : Form
    {
        public DistinctValuesForm(DataTable dataTable)
            : this(dataTable, null)
        {
        }

        public DistinctValuesForm(DataTable dataTable, Dictionary<string, string> columnCaptions)
        {
            InitializeComponent();
            if (!DesignMode)
            {
                Ac.Mui.Localization.SetControlsText(this);
            }
            // A grid with no binding context makes no columns until it sits on a shown form;
            // giving it its own context first lets the caption loop below find the bound columns
            // right away.
            dataGridView.BindingContext = new BindingContext();
            dataGridView.DataSource = dataTable;
            if (columnCaptions != null)
            {
                foreach (KeyValuePair<string, string> caption in columnCaptions)
                {
                    // Captions for columns the table lacks are skipped.
                    if (dataGridView.Columns.Contains(caption.Key))
                    {
                        dataGridView.Columns[caption.Key].HeaderText = caption.Value;
                    }
                }
            }
        }

        /// <summary>
        /// The cells the user selected.
        /// </summary>
        public DataGridViewSelectedCellCollection SelectedCells
        {
            get { return dataGridView.SelectedCells; }
        }

        private void btOK_Click(object sender, EventArgs e)
        {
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
