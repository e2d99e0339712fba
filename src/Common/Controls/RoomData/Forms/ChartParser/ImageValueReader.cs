/*
 * Each family type gets one ChartFamilyType, and the grid always shows only the active type's
 * readings. Its rows are in m³/h and Pa, while each type keeps its Points in internal units, so
 * values are converted whenever they enter or leave the grid. ReadGrid copies the grid back into
 * the active type before the selection changes and before Calculate, so edits made to any type
 * survive switching. Calculate runs the ChartFamily steps in a fixed order and then stores every
 * type's readings under its type name. The constructor reads them back by that name on the next
 * opening.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.RoomData.Forms.ChartParser
{
    /// <summary>
    /// Takes the chart readings of a duct terminal family, type by type (air flow in m³/h, pressure
    /// drop in Pa), and on Calculate derives A from the active type, B per type and the B and
    /// pressure-drop formulas, and writes them with the readings into the family. Readings saved
    /// before come back from the family's chart information. Runs in a family document, inside the
    /// caller's transaction; DialogResult is OK once something was written.
    /// </summary>
    public partial class ImageValueReader : Form
    {
        /// <summary>
        /// The coordinate the cell being edited gives: X the air flow, Y the pressure drop.
        /// </summary>
        public enum Coordinates
        {
            None,
            X,
            Y,
        }

        private readonly Document _document;
        private readonly ChartFamily _chartFamily = new ChartFamily();
        /// <summary>
        /// Set only after a Calculate that got past both checks; Close uses it to pick the dialog
        /// result.
        /// </summary>
        private bool _written;

        public ImageValueReader(Document document)
        {
            InitializeComponent();

            // Localized texts are applied only at run time, not while the form is hosted in the
            // designer.
            if (!DesignMode)
            {
                Ac.Mui.Localization.SetControlsText(this);
            }

            _document = document;
            FamilyManager familyMng = document.FamilyManager;
            FamilyParameter chartParameter = familyMng.get_Parameter(GlobalParameters.chartInformationFamilyDocParametrName);
            // Only the current type's parameter value is read, and it is expected to hold the
            // readings of all types. With no parameter, no current type, or text that fails to
            // deserialize, saved is null and every type starts with no readings.
            ChartFamilyXML saved = chartParameter == null || familyMng.CurrentType == null ? null
                : ChartFamilyXML.DeserializeFromString(familyMng.CurrentType.AsString(chartParameter));

            foreach (FamilyType familyType in familyMng.Types)
            {
                ChartFamilyType type = new ChartFamilyType(document, familyType);
                // Readings are matched by exact type name, so a renamed type starts empty; with
                // duplicate names the first entry wins.
                ChartTypeReadings readings = saved == null ? null : saved.Types.FirstOrDefault(t => t.TypeName == familyType.Name);
                if (readings != null)
                {
                    // The saved points are added to the type's own list rather than taking over
                    // the deserialized list.
                    type.Points.AddRange(readings.Points);
                }
                _chartFamily.chartFamilyTypes.Add(type);
                comboBoxFamilyType.Items.Add(familyType.Name);
            }

            if (comboBoxFamilyType.Items.Count > 0)
            {
                // Setting the index raises SelectedIndexChanged, which fills the grid with the
                // first type's readings; with no types nothing is selected and no handler runs.
                comboBoxFamilyType.SelectedIndex = 0;
            }
        }

        public ChartFamily ChartFamily
        {
            get { return _chartFamily; }
        }

        private void comboBoxFamilyType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Saves the grid into the type that is still active before the switch; while no type
            // is active, ReadGrid changes nothing.
            ReadGrid();
            // The combo items and chartFamilyTypes were filled in the same loop, so equal indexes
            // name the same type.
            _chartFamily.activeFamilyType = _chartFamily.chartFamilyTypes[comboBoxFamilyType.SelectedIndex];
            dataGridViewPoints.Rows.Clear();
            foreach (MyPoint point in _chartFamily.activeFamilyType.Points)
            {
                // The values shown are rounded to 6 decimals, so reading them back can store a
                // point that differs slightly from the saved one.
                dataGridViewPoints.Rows.Add(Math.Round(MyUnit.CovertFromAPI(DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR, point.X), 6),
                    Math.Round(MyUnit.CovertFromAPI(DisplayUnitType.DUT_PASCALS, point.Y), 6));
            }
        }

        private void dataGridViewPoints_CurrentCellChanged(object sender, EventArgs e)
        {
            DataGridViewCell cell = dataGridViewPoints.CurrentCell;
            // Column 0 gives X (air flow) and any other column gives Y (pressure drop); with no
            // current cell the option is None.
            _chartFamily.activePickOption = cell == null ? Coordinates.None : cell.ColumnIndex == 0 ? Coordinates.X : Coordinates.Y;
        }

        /// <summary>
        /// Takes the grid's complete rows, in internal units, as the active type's readings.
        /// </summary>
        private void ReadGrid()
        {
            if (_chartFamily.activeFamilyType == null)
            {
                return;
            }
            List<MyPoint> points = new List<MyPoint>();
            foreach (DataGridViewRow row in dataGridViewPoints.Rows)
            {
                double flow, pressure;
                // Rows with a missing or unparsable value, and the grid's new-row placeholder, are
                // skipped, so an empty grid gives the type an empty list.
                if (!row.IsNewRow && TryGetNumber(row.Cells[0].Value, out flow) && TryGetNumber(row.Cells[1].Value, out pressure))
                {
                    points.Add(new MyPoint(MyUnit.CovertToAPI(flow, DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR),
                        MyUnit.CovertToAPI(pressure, DisplayUnitType.DUT_PASCALS)));
                }
            }
            // Replaces the list instead of merging, so rows deleted in the grid disappear from the
            // type.
            _chartFamily.activeFamilyType.Points = points;
        }

        private static bool TryGetNumber(object value, out double number)
        {
            number = 0;
            if (value == null)
            {
                return false;
            }
            // Cells typed double are taken as they are; any other value is parsed as text.
            if (value is double)
            {
                number = (double)value;
                return true;
            }
            // Parsing uses the current culture, so "1,5" reads as 1.5 where the comma is the
            // decimal separator.
            return double.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.CurrentCulture, out number);
        }

        private void buttonCalculate_Click(object sender, EventArgs e)
        {
            ReadGrid();
            ChartFamilyType active = _chartFamily.activeFamilyType;
            // The log-log fit skips readings that are not positive, and a line needs at least two
            // points, so fewer than two usable readings stops here before anything is written.
            if (active == null || active.Points.Count(p => p.X > 0 && p.Y > 0) < 2)
            {
                Utilities.Utilities.ShowTextError(Ac.Mui.Localization.GetString("messageChartTwoReadings"));
                return;
            }
            // TypePointForB falls back to the first reading, so it is null only for a type with no
            // readings at all; every type needs at least one.
            ChartFamilyType withoutReading = _chartFamily.chartFamilyTypes.FirstOrDefault(t => t.TypePointForB == null);
            if (withoutReading != null)
            {
                Utilities.Utilities.ShowTextError(Ac.Mui.Localization.GetString("messageChartReadingMissing", withoutReading.familyType.Name));
                return;
            }

            _chartFamily.CalculateABParameters();
            _chartFamily.WriteAParameterToAllTypes(_document);
            _chartFamily.CalculateBParameterFormulaForAllTypes(_document);

            // The readings of all types are rebuilt from their current Points, which are handed
            // over by reference, not copied, so the saved XML matches what the constructor
            // restores.
            _chartFamily.chartInformation.Types = _chartFamily.chartFamilyTypes
                .Select(t => new ChartTypeReadings { TypeName = t.familyType.Name, Points = t.Points }).ToList();
            _chartFamily.SaveChartParameters(_document);
            _written = true;

            // A is rounded to 4 decimals and formatted in the current culture; the two formulas
            // are shown as ChartFamily holds them.
            textBoxResult.Text = "A = " + Math.Round(_chartFamily.A, 4).ToString(CultureInfo.CurrentCulture) + Environment.NewLine
                + GlobalParameters.BFormulaParameterName + " = " + _chartFamily.BFormula + Environment.NewLine
                + GlobalParameters.AirPreassureDrop + " = " + _chartFamily.PFormula;
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            // OK only after at least one successful Calculate; otherwise Cancel, even though the
            // grid may have been edited.
            this.DialogResult = _written ? DialogResult.OK : DialogResult.Cancel;
        }
    }
}
