/*
 * Shows one RuleParameterSet as a grid of captions and editable values, with an optional group
 * picture on the left and an optional preview picture on the right. Init binds the set's
 * DataTable, hides helper columns and hands the width of any hidden picture to the grid. SetData
 * must follow Init: it swaps each row's Value cell for a check box or list cell and only then sets
 * _isLoaded. Selection and value changes redraw the preview from the current row's RuleParameter,
 * and validation and preview double-clicks are passed to the public handler fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations.RuleParameters;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Properties;

using Autodesk.Revit.DB;

using DB = Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms
{
    public partial class RuleParameterSetControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Forwarded from the grid only once SetData has finished, so validation during loading is
        /// not reported.
        /// </summary>
        public DataGridViewCellValidatingEventHandler ExternalCellValidating;
        /// <summary>
        /// Invoked on a double-click of the preview picture when assigned.
        /// </summary>
        public EventHandler ExternalVisualizationDoubleClick;

        protected bool _isLoaded;
        /// <summary>
        /// Passed to the image picker dialog opened from the group picture.
        /// </summary>
        protected bool _showText;
        private RuleParameterSet _parameterSet;
        private DataTable _data;

        public RuleParameterSetControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The Name and RuleParameter columns stay bound but hidden, so each row still carries its
        /// parameter. Caption is read-only and only Value is editable.
        /// </summary>
        internal void Init(RuleParameterSet parameterSet)
        {
            _parameterSet = parameterSet;
            groupBoxData.Text = parameterSet.Caption;
            _data = _parameterSet.ToDataTable();
            this.dataGrid.DataSource = _data;
            dataGrid.Columns["Name"].Visible = false;
            dataGrid.Columns["Name"].ReadOnly = true;
            dataGrid.Columns["RuleParameter"].Visible = false;
            dataGrid.Columns["RuleParameter"].ReadOnly = true;
            dataGrid.Columns["Caption"].ReadOnly = true;
            dataGrid.Columns["Value"].ReadOnly = false;
            dataGrid.ColumnHeadersVisible = false;
            dataGrid.RowHeadersVisible = false;

            // Widths of 10 or less leave the column at its designer sizing.
            if (_parameterSet.CaptionWidth > 10)
            {
                dataGrid.Columns["Caption"].Width = _parameterSet.CaptionWidth;
            }
            if (_parameterSet.ValueWidth > 10)
            {
                dataGrid.Columns["Value"].Width = _parameterSet.ValueWidth;
            }

            // A hidden picture gives its width to the grid.
            if (_parameterSet.Resource == null)
            {
                dataGrid.Width = dataGrid.Width + pictureBoxGroupImage.Width;
                pictureBoxGroupImage.Visible = false;
            }
            else
            {
                pictureBoxGroupImage.Image = _parameterSet.Resource.GetImageDefault();
            }

            if (_parameterSet.VisualisationSize == null)
            {
                dataGrid.Width = dataGrid.Width + pictureBoxVisualization.Width;
                pictureBoxVisualization.Visible = false;
            }
            else
            {
                pictureBoxVisualization.Visible = true;

                // The grid absorbs the size difference: with the designer width of 85 and a
                // visualisation width of 120, the grid shrinks by 35.
                int oldWidth = pictureBoxVisualization.Width;

                pictureBoxVisualization.Size = new Size(_parameterSet.VisualisationSize.Width, _parameterSet.VisualisationSize.Height);
                dataGrid.Width = dataGrid.Width + (oldWidth - pictureBoxVisualization.Width);
            }
        }

        /// <summary>
        /// Only reachable when Resource is set, since the picture is hidden otherwise. On OK, the
        /// first selected item's ImageKey becomes the stored value and its image replaces the
        /// picture.
        /// </summary>
        private void PictureBoxGroupImage_DoubleClick(object sender, EventArgs e)
        {
            List<string> sort = _parameterSet.GetPictureSort();
            FormShowImages f = new FormShowImages(
                _parameterSet.Resource.Resource,  // значения для выбора
                pictureBoxGroupImage.Size,  // размер области
                _parameterSet.Resource.Value,  // текущее
                _showText,
                sort
                );
            f.Text = this.FindForm().Text;
            f.Width = 552;
            f.Height = 434;
            DialogResult dr = f.ShowDialog();
            if (dr == DialogResult.OK)
            {
                _parameterSet.Resource.Value = f.ListViewImages.SelectedItems[0].ImageKey;
                pictureBoxGroupImage.Image = f.GetImage();
            }
        }


        /// <summary>
        /// Call after Init. Grid row i is taken to belong to RuleParameters[i], so the table rows
        /// must keep the set's order.
        /// </summary>
        public void SetData()
        {
            // выбор строки 
            if (dataGrid.Rows.Count > 0)
            {
                try
                {
                    // Selects the first value cell so the preview can show at once; a failure here
                    // is ignored.
                    dataGrid.CurrentCell = dataGrid.Rows[0].Cells["Value"];
                }
                catch
                {

                }
            }

            for (int i = 0; i <= _parameterSet.RuleParameters.Count - 1; i++)
            {
                // Boolean parameters get a check box cell. Parameters with key values or a data
                // source get their cell from the parameter, and key values take precedence.
                if (_parameterSet.RuleParameters[i].DataType.Equals(typeof(Boolean)))
                {
                    dataGrid.Rows[i].Cells["Value"] = new DataGridViewCheckBoxCell();
                }
                else if (_parameterSet.RuleParameters[i].KeyValues != null && _parameterSet.RuleParameters[i].KeyValues.Count > 0)
                {
                    DataGridViewCell v = dataGrid.Rows[i].Cells["Value"];
                    _parameterSet.RuleParameters[i].SetDataSource(ref v);
                    dataGrid.Rows[i].Cells["Value"] = v;
                }
                else if (_parameterSet.RuleParameters[i].DataSource != null)
                {
                    DataGridViewCell v = dataGrid.Rows[i].Cells["Value"];
                    _parameterSet.RuleParameters[i].SetDataSource1(ref v);
                    dataGrid.Rows[i].Cells["Value"] = v;
                    // A value from GetValueByDisplayName wins. Otherwise an empty cell falls back
                    // to the first row of the source's default view, read from its ValueName
                    // column. Errors leave the cell as it is.
                    try
                    {
                        string displayMember0 = (_parameterSet.RuleParameters[i].DataSource).GetValueByDisplayName();
                        if (!string.IsNullOrEmpty(displayMember0))
                        {
                            dataGrid.Rows[i].Cells["Value"].Value = displayMember0;
                        }
                        else if (dataGrid.Rows[i].Cells["Value"].Value is System.DBNull)
                        {
                            dataGrid.Rows[i].Cells["Value"].Value = _parameterSet.RuleParameters[i].DataSource.DataTable.DefaultView[0][_parameterSet.RuleParameters[i].DataSource.ValueName];
                        }
                    }
                    catch
                    {
                    }
                }

            }
            // From here on, validation is forwarded to ExternalCellValidating.
            _isLoaded = true;
        }

        private void pictureBoxGroupImage_Click(object sender, EventArgs e)
        {

        }

        private void dataGrid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            FormsUtilities.DataGridViewComboBox_CellClick(sender, e);
        }

        private void dataGrid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (_isLoaded && (this.ExternalCellValidating != null))
            {
                this.ExternalCellValidating(sender, e);
            }
        }

        private void dataGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
        }

        private void dataGrid_SelectionChanged(object sender, EventArgs e)
        {
            RefreshVisualisation();
        }

        /// <summary>
        /// Runs only when a visualisation size is set. The current row's value string is resolved
        /// by its RuleParameter, and only an ElementType produces a preview, drawn at GetSize().
        /// Any failure, such as no current cell, is logged and the old image is kept.
        /// </summary>
        private void RefreshVisualisation()
        {
            try
            {
                if (this._parameterSet.VisualisationSize != null)
                {
                    RuleParameter currentParameter = dataGrid.CurrentCell.OwningRow.Cells["RuleParameter"].Value as RuleParameter;
                    if (currentParameter != null)
                    {
                        var currentParameterValue = currentParameter.GetValueObject(dataGrid.CurrentCell.OwningRow.Cells["Value"].Value.ToString());
                        ElementType currentParameterValueElementType = currentParameterValue as ElementType;
                        if (currentParameterValueElementType != null)
                        {
                            Size size = _parameterSet.GetSize();
                            Bitmap m = currentParameterValueElementType.GetPreviewImage(size);
                            pictureBoxVisualization.Image = m;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" RefreshVisualisation()  ", exc, this);
            }
        }

        /// <summary>
        /// Committing at once makes CellValueChanged fire on selection rather than when the cell
        /// loses focus, which in turn refreshes the preview.
        /// </summary>
        private void dataGrid_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // комбинированные списки почему-то выбирались с задержкой
            try
            {
                if (dataGrid.IsCurrentCellDirty)
                {
                    dataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            }
            catch
            {

            }
        }

        private void dataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            RefreshVisualisation();
        }

        private void pictureBoxVisualization_DoubleClick(object sender, EventArgs e)
        {
            if (this.ExternalVisualizationDoubleClick != null)
            {
                this.ExternalVisualizationDoubleClick(sender, e);
            }
        }
    }
}
