/*
 * Handles edits in the placement grid after it has been filled, using six fixed rows: insertion
 * level, upper limit, limit offset, base offset, default height and calculated height. Each
 * finished edit goes through dataGridViewParameters_CellEndEdit, which checks the typed number,
 * may pick a new upper level with SetNearestLevelByDefaultH, and refreshes row 5 with
 * RecalCulateUnboundedHeight. These methods share the form's _levels, _levelDic, InsertionLevel,
 * _defaultH and insertionAndUpperHeight fields. They only act once isLoaded is set, which happens
 * at the end of grid setup.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader
{
    using System;
    using System.Data;
    using System.Windows.Forms;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;

    public partial class ConfigurationPlaceRoomSpaceForm : Form
    {
        /// <summary>
        /// Replaces the given cell with a combo box that lists the name of each non-null level,
        /// with the first level in _levels preselected, so _levels must hold at least one entry.
        /// Name is used as both key and display text, so the stored value is the level name.
        /// </summary>
        public void SetDataSource(ref DataGridViewCell cell)
        {
            DataTable cmbUpperLim;

            cmbUpperLim = new DataTable();
            cmbUpperLim.Columns.Add("Key");
            cmbUpperLim.Columns.Add("Value");

            foreach (Level item in _levels)
            {

                if (item != null)
                {
                    cmbUpperLim.Rows.Add(item.Name, item.Name);
                }
            }

            DataGridViewComboBoxCell combo = new DataGridViewComboBoxCell();
            combo.DataSource = cmbUpperLim;
            combo.ValueMember = "Key";
            combo.DisplayMember = "Value";
            combo.Value = _levels[0].Name;

            cell = combo;
        }

        private void dataGridViewParameters_CurrentCellDirtyStateChanged_1(object sender, EventArgs e)
        {
            DataGridView dataGridView = sender as DataGridView;
            // Rows 0 and 1 hold the level combo boxes, so their edit is committed as soon as it
            // becomes dirty and a new choice is handled at once instead of when the cell is left.
            if (dataGridView != null && dataGridView.SelectedCells.Count > 0)
            {
                if (dataGridView.SelectedCells[0].RowIndex == 0 || dataGridView.SelectedCells[0].RowIndex == 1)
                {
                    dataGridViewParameters.EndEdit();
                }
            }
        }

        /// <summary>
        /// Having a handler stops the grid's default error dialog, for example when a combo value
        /// is not in its list.
        /// </summary>
        private void dataGridViewParameters_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
        }

        private void dataGridViewParameters_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Writes the height from the level in row 0 to the level in row 1 into row 5, plus the
        /// limit offset and minus the base offset.
        /// </summary>
        private void RecalCulateUnboundedHeight()
        {
            double level1Height = 0;
            double level2Height = 0;
            double limitOffsetValue = 0;
            double baseOffsetValue = 0;
            // Elevations stay in internal units here and only their difference is converted. A
            // level name that is not in the dictionary counts as elevation 0.
            if (_levelDic != null && _levelDic.Count > 0)
            {
                // Assign the insertion level
                if (_levelDic.ContainsKey(dataGridViewParameters.Rows[0].Cells["Value"].Value.ToString()))
                {
                    Level level = _levelDic[dataGridViewParameters.Rows[0].Cells["Value"].Value.ToString()];
                    level1Height = level.Elevation;
                }

                // Assign the upper level
                if (_levelDic.ContainsKey(dataGridViewParameters.Rows[1].Cells["Value"].Value.ToString()))
                {
                    Level alevel2 = _levelDic[dataGridViewParameters.Rows[1].Cells["Value"].Value.ToString()];
                    level2Height = alevel2.Elevation;
                }
            }
            try
            {
                limitOffsetValue = Convert.ToDouble(dataGridViewParameters.Rows[2].Cells["Value"].Value.ToString());
            }
            catch
            {
                limitOffsetValue = 0;
            }
            try
            {
                baseOffsetValue = Convert.ToDouble(dataGridViewParameters.Rows[3].Cells["Value"].Value.ToString());
            }
            catch
            {
                baseOffsetValue = 0;
            }
            // Example: levels whose difference converts to 3000, limit offset 200 and base offset
            // 100 give 3000 + 200 - 100 = 3100.
            double dcalHeight = Math.Round(MyUnit.CovertFromAPI(_document, UnitType.UT_Length, level2Height - level1Height) + limitOffsetValue - baseOffsetValue, 3);
            dataGridViewParameters.Rows[5].Cells["Value"].Value = dcalHeight;
            // With level selection locked, the default height follows the calculated one, so
            // insertionAndUpperHeight always ends up 0 here, and that zero greys row 5 in
            // dataGridViewParameters_CellEndEdit.
            if (_disableLevelSelection)
            {
                _defaultH = dcalHeight;
                dataGridViewParameters.Rows[4].Cells["Value"].Value = dcalHeight;
                insertionAndUpperHeight = _defaultH - dcalHeight;
            }
        }

        private void dataGridViewParameters_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Runs only after the grid is filled, so that setting values during load does not
            // start a recalculation, and only when the level fields are in use.
            if (isLoaded && !_disableNotNeededFields)
            {
                bool isBlankCalHeight = true;
                DataGridView dataGridView = sender as DataGridView;
                if (dataGridView != null && dataGridView.SelectedCells.Count > 0)
                {
                    // A bad offset is reset to 0 and no recalculation follows for this edit.
                    if (e.RowIndex == 2 || e.RowIndex == 3)
                    {
                        try
                        {
                            Convert.ToDouble(dataGridViewParameters.Rows[e.RowIndex].Cells["Value"].Value.ToString());
                        }
                        catch
                        {
                            MessageBox.Show(Ac.Mui.Localization.GetString("messageWrongDataType"),
                                            ConfigAppDomain.GetComponentName(),
                                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            dataGridViewParameters.Rows[e.RowIndex].Cells["Value"].Value = 0;
                            isBlankCalHeight = false;
                        }
                    }
                    if (e.RowIndex == 4)
                    {
                        try
                        {
                            double dValue = Convert.ToDouble(dataGridViewParameters.Rows[e.RowIndex].Cells["Value"].Value.ToString());
                            _defaultH = dValue;
                            isBlankCalHeight = false;
                            // This check is always true here because the outer condition already
                            // requires _disableNotNeededFields to be false, so a valid default
                            // height always picks a new nearest upper level.
                            if (!_disableNotNeededFields)
                            {
                                SetNearestLevelByDefaultH();
                                isBlankCalHeight = true;
                            }
                        }
                        catch
                        {
                            MessageBox.Show(Ac.Mui.Localization.GetString("messageWrongDataType"),
                                            ConfigAppDomain.GetComponentName(),
                                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            // On bad input the cell gets _defaultH back, read as millimetres and
                            // converted to the document's length unit.
                            double dValue = MyUnit.CovertToAPI(_defaultH, Autodesk.Revit.DB.DisplayUnitType.DUT_MILLIMETERS);
                            dValue = MyUnit.CovertFromAPI(_document, UnitType.UT_Length, dValue);
                            dataGridViewParameters.Rows[e.RowIndex].Cells["Value"].Value = dValue;
                            isBlankCalHeight = false;
                        }

                    }
                    if (e.RowIndex == 0)
                    {
                        // Assumes the chosen name is in _levelDic, since the combo only lists
                        // names taken from the same levels.
                        InsertionLevel = _levelDic[dataGridViewParameters.Rows[0].Cells["Value"].Value.ToString()];
                        SetNearestLevelByDefaultH();
                        isBlankCalHeight = true;
                    }
                }
                if (isBlankCalHeight)
                {
                    RecalCulateUnboundedHeight();
                }
                // Row 5 is greyed when the chosen upper level matches the default height exactly,
                // or when the default height is zero or negative.
                if (Math.Abs(insertionAndUpperHeight) < 0.0001 || _defaultH < 0.0001)
                {
                    dataGridViewParameters.Rows[5].Cells["Value"].Style.BackColor = System.Drawing.Color.LightGray;
                }
            }
        }

        /// <summary>
        /// Chooses as upper limit the level whose height above the insertion level, plus
        /// LimitOffset and minus BaseOffset, is closest to _defaultH. InsertionLevel must be set.
        /// The offsets come from the fields, not from the grid cells.
        /// </summary>
        private void SetNearestLevelByDefaultH()
        {
            if (_levels != null && _levelDic != null)
            {
                double InsertH = InsertionLevel.Elevation;
                double diffInAndUpper = double.MaxValue;
                string name = string.Empty;
                for (int i = 0; i < _levels.Count; i++)
                {
                    if (_levels[i] != null)
                    {
                        double calH = _levels[i].Elevation;
                        // Example: insertion level at 0, levels at 0, 3000 and 6000 (after
                        // conversion), offsets 0 and default 4000. Level 0 gives 0 and is skipped,
                        // level 3000 differs by 1000 and level 6000 by 2000, so the 3000 level
                        // wins and insertionAndUpperHeight becomes 1000.
                        calH = Math.Round(MyUnit.CovertFromAPI(_document, UnitType.UT_Length, _levels[i].Elevation - InsertH) + LimitOffset - BaseOffset, 3);
                        // Only levels that give a positive height can be chosen.
                        if (calH > 0)
                        {
                            double diff = Math.Abs(_defaultH - calH);
                            if (diff < diffInAndUpper)
                            {
                                diffInAndUpper = diff;
                                insertionAndUpperHeight = diffInAndUpper;
                                name = _levels[i].Name;
                            }
                        }
                    }
                }
                if (_levelDic.ContainsKey(name))
                {
                    // if specified upper limit
                    if (useUpperLimit && UpperLimit != null)
                    {
                        if (_levelDic.ContainsKey(UpperLimit.Name))
                        {
                            dataGridViewParameters.Rows[1].Cells["Value"].Value = _levelDic[UpperLimit.Name].Name;
                            RecalCulateUnboundedHeight();
                            return;
                        }
                    }

                    // select nearest upper level
                    dataGridViewParameters.Rows[1].Cells["Value"].Value = _levelDic[name].Name;
                }
            }
        }

        /// <summary>
        /// Copies the grid into the public fields and closes with Yes rather than OK, which skips
        /// the validation and saving done in OKClickMethod and lets the caller tell this button
        /// apart.
        /// </summary>
        private void buttonSelectInsertionLimitByElement_Click(object sender, EventArgs e)
        {
            AssignRoomSpaceInsertionParameters();
            this.DialogResult = DialogResult.Yes;

        }
    }
}
