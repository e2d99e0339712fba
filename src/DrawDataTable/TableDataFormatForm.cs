/*
 * Turns a data grid into a table in a drafting view. The constructor fills the choice lists from
 * the active document and adds one settings row per visible grid column. RestoreSelection then
 * brings back the last successful choices. On OK, the settings rows and the grid rows become a
 * list of string rows: the header first, then the body, with the last row as the footer. These
 * rows are wrap-processed, measured with the grid's Graphics and drawn inside a Transaction, or a
 * SubTransaction when the document already has one open. The static _lastSelection is written only
 * after a successful draw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using View = Autodesk.Revit.DB.View;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.DrawDataTable
{
    /// <summary>
    /// Options of a table drawn from a grid into a drafting view: the text note types of the header,
    /// body and footer rows, the alignment, wrapping and hiding of each column, the row height factor,
    /// the rows per part and the target drafting view (a new one, or an existing one whose table is
    /// then replaced in place). OK measures the table (FindColumnsWidths) and draws it
    /// (InitializeTable) in one transaction. The grid's first row drawn is its header, its last row
    /// is drawn as the footer.
    /// </summary>
    public partial class TableDataFormatForm : Form
    {
        /// <summary>
        /// These strings are both the combo items and the values written into the alignment cells,
        /// so a combo index and a cell value name the same alignment.
        /// </summary>
        private static readonly string[] Alignments = { "Left", "Center", "Right" };

        /// <summary>
        /// The choices of the last table drawn, offered again the next time.
        /// </summary>
        private static SelectedFieldIndexes _lastSelection;

        private readonly DataGridView _dataGridView;
        private readonly ExternalCommandData _commandData;
        private readonly Document _document;
        /// <summary>
        /// Sorted by name and loaded into all three type combos in this same order, so each combo's
        /// SelectedIndex indexes this list directly.
        /// </summary>
        private readonly List<TextNoteType> _textNoteTypes;
        /// <summary>
        /// Item 0 of comboBoxDraftingView is the new-view entry, so combo index k maps to
        /// _draftingViews[k - 1].
        /// </summary>
        private readonly List<View> _draftingViews;
        /// <summary>
        /// Row k of dataGridViewColumns is made from _columns[k], and the body rows are read
        /// through this list in the same order, so the header and body columns line up.
        /// </summary>
        private readonly List<DataGridViewColumn> _columns;

        /// <summary>
        /// A null caption leaves the designer's title in place.
        /// </summary>
        public TableDataFormatForm(DataGridView dataGridView, ExternalCommandData commandData)
            : this(dataGridView, commandData, null)
        {
        }

        public TableDataFormatForm(DataGridView dataGridView, ExternalCommandData commandData, string caption)
        {
            InitializeComponent();

            if (!DesignMode)
            {
                Ac.Mui.Localization.SetControlsText(this);
            }
            if (!string.IsNullOrEmpty(caption))
            {
                this.Text = caption;
            }

            _dataGridView = dataGridView;
            _commandData = commandData;
            // Every lookup and every element drawn uses the document of the active UI document.
            _document = commandData.Application.ActiveUIDocument.Document;

            _textNoteTypes = new FilteredElementCollector(_document).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().OrderBy(t => t.Name).ToList();
            foreach (ComboBox combo in new[] { comboBoxHeaderType, comboBoxTextType, comboBoxFooterType })
            {
                combo.Items.AddRange(_textNoteTypes.Select(t => (object)t.Name).ToArray());
                if (combo.Items.Count > 0)
                {
                    combo.SelectedIndex = 0;
                }
            }

            comboBoxAlignment.Items.AddRange(Alignments);
            comboBoxTextAlignment.Items.AddRange(Alignments);

            _draftingViews = new FilteredElementCollector(_document).OfClass(typeof(ViewDrafting)).Cast<View>().OrderBy(v => v.Name).ToList();
            comboBoxDraftingView.Items.Add(Ac.Mui.Localization.GetString("newDraftingView"));
            comboBoxDraftingView.Items.AddRange(_draftingViews.Select(v => (object)v.Name).ToArray());

            _columns = dataGridView.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).ToList();
            foreach (DataGridViewColumn column in _columns)
            {
                // One settings row per column: its header text, three unchecked flags, then the
                // two default alignment strings, given in the settings grid's column order.
                dataGridViewColumns.Rows.Add(column.HeaderText, false, false, false, "Center", "Left");
            }

            // Written with the current culture, the same culture double.TryParse uses in
            // buttonOK_Click, so the default value always parses.
            textBoxRowHeightFactor.Text = 2.0.ToString();
            checkBoxWrap.Checked = true;
            checkBoxDivide.Checked = false;
            comboBoxDraftingView.SelectedIndex = 0;
            // Runs after the defaults and after the lists are filled, so saved choices override
            // the defaults and can be checked against the current item counts.
            RestoreSelection();
        }

        private void RestoreSelection()
        {
            // Static, so one saved selection is shared by every form opened in the process.
            SelectedFieldIndexes s = _lastSelection;
            if (s == null)
            {
                return;
            }
            // Indexes are checked only against the item count, so the same index can name a
            // different type if the document's list has changed.
            SelectIfValid(comboBoxHeaderType, s.selectedIndexHeader);
            SelectIfValid(comboBoxTextType, s.selectedIndexText);
            SelectIfValid(comboBoxFooterType, s.selectedIndexFooter);
            SelectIfValid(comboBoxAlignment, s.selectedAlignmentIndex);
            SelectIfValid(comboBoxTextAlignment, s.selectedTextAlignmentIndex);
            // selectedIndex holds the rows per part (see where _lastSelection is written). The
            // range check keeps the NumericUpDown.Value setter from throwing.
            if (s.selectedIndex >= numericUpDownRowsPerPart.Minimum && s.selectedIndex <= numericUpDownRowsPerPart.Maximum)
            {
                numericUpDownRowsPerPart.Value = s.selectedIndex;
            }
        }

        private static void SelectIfValid(ComboBox combo, int index)
        {
            // Setting SelectedIndex outside -1 to Count - 1 throws, so a stale index is ignored.
            if (index >= 0 && index < combo.Items.Count)
            {
                combo.SelectedIndex = index;
            }
        }

        private void comboBoxAlignment_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Overwrites the header alignment of every column. This also happens when
            // RestoreSelection sets the combo.
            SetAllAlignments(ColumnAlignment.Index, comboBoxAlignment.SelectedItem);
        }

        private void comboBoxTextAlignment_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetAllAlignments(ColumnTextAlignment.Index, comboBoxTextAlignment.SelectedItem);
        }

        private void SetAllAlignments(int columnIndex, object alignment)
        {
            // SelectedItem is null when the selection is cleared, and then the cells are left
            // unchanged.
            if (alignment == null)
            {
                return;
            }
            foreach (DataGridViewRow row in dataGridViewColumns.Rows)
            {
                row.Cells[columnIndex].Value = alignment;
            }
        }

        /// <summary>
        /// An existing view keeps its name; a new one gets a name no view has yet.
        /// </summary>
        private void comboBoxDraftingView_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = comboBoxDraftingView.SelectedIndex;
            if (index > 0)
            {
                textBoxDraftingName.Text = _draftingViews[index - 1].Name;
                textBoxDraftingName.Enabled = false;
            }
            else
            {
                // Name is the form's control name. An empty title, or one still equal to that
                // name, falls back to "Table".
                string name = string.IsNullOrEmpty(this.Text) || this.Text == Name ? "Table" : this.Text;
                // The check covers every view in the document, not only drafting views.
                HashSet<string> names = new HashSet<string>(new FilteredElementCollector(_document).OfClass(typeof(View)).Select(v => v.Name));
                string unique = name;
                // For example, title "Rooms" with views "Rooms" and "Rooms 2" already present
                // gives "Rooms 3".
                for (int n = 2; names.Contains(unique); n++)
                {
                    unique = name + " " + n;
                }
                textBoxDraftingName.Text = unique;
                textBoxDraftingName.Enabled = true;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // The three type indexes are used to index _textNoteTypes, so a missing type selection
            // stops here.
            if (_textNoteTypes.Count == 0 || comboBoxHeaderType.SelectedIndex < 0 || comboBoxTextType.SelectedIndex < 0 || comboBoxFooterType.SelectedIndex < 0)
            {
                MessageBox.Show(Ac.Mui.Localization.GetString("messageNoTextNoteType"), this.Text);
                return;
            }
            double rowHeightFactor;
            if (!double.TryParse(textBoxRowHeightFactor.Text, out rowHeightFactor) || rowHeightFactor <= 0)
            {
                MessageBox.Show(Ac.Mui.Localization.GetString("messageValueNotValid") + ": " + textBoxRowHeightFactor.Text, this.Text);
                textBoxRowHeightFactor.Focus();
                return;
            }

            List<DataFormattingSettings> formatingContent = new List<DataFormattingSettings>();
            // Hidden columns stay in this list, so its positions still match _columns;
            // visibleContent filters them out afterwards.
            foreach (DataGridViewRow row in dataGridViewColumns.Rows)
            {
                formatingContent.Add(new DataFormattingSettings(
                    Convert.ToString(row.Cells[ColumnName.Index].Value),
                    Convert.ToBoolean(row.Cells[ColumnHidden.Index].Value),
                    Convert.ToBoolean(row.Cells[ColumnWrapText.Index].Value),
                    Convert.ToBoolean(row.Cells[ColumnWrapHeader.Index].Value),
                    Convert.ToString(row.Cells[ColumnAlignment.Index].Value),
                    Convert.ToString(row.Cells[ColumnTextAlignment.Index].Value)));
            }
            List<DataFormattingSettings> visibleContent = formatingContent.Where(f => !f.hidden).ToList();
            // Drops the grid's blank new-row placeholder.
            List<DataGridViewRow> gridRows = _dataGridView.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).ToList();
            if (visibleContent.Count == 0 || gridRows.Count == 0)
            {
                MessageBox.Show(Ac.Mui.Localization.GetString("messageNoDataToDraw"), this.Text);
                return;
            }

            // Row 0 is the header; the grid's rows follow, the last of them being the footer.
            List<List<string>> rowData = new List<List<string>>();
            rowData.Add(formatingContent.Select(f => f.columnHeaderName).ToList());
            foreach (DataGridViewRow row in gridRows)
            {
                // FormattedValue gives the text as shown in the grid, and null becomes "". Cells
                // are read by each column's own Index, not by its display position.
                rowData.Add(_columns.Select(c => Convert.ToString(row.Cells[c.Index].FormattedValue) ?? "").ToList());
            }
            List<List<string>> data = new List<List<string>>();
            data.Add(TextAndHeaderDataWrapProcessing.PopulateHeaderData(formatingContent));
            // Starts at 1 because rowData[0] is the raw header, which PopulateHeaderData already
            // replaced in data.
            for (int i = 1; i < rowData.Count; i++)
            {
                data.Add(TextAndHeaderDataWrapProcessing.PopulateTextData(rowData, i, formatingContent));
            }

            int rowsPerPart = (int)numericUpDownRowsPerPart.Value;
            // Split only when a part is shorter than the body; data.Count - 1 leaves out the
            // header. For example, 25 grid rows with 10 per part gives data.Count 26, and 10 < 25
            // splits; with 30 per part, one table of 25 rows is drawn.
            bool divide = checkBoxDivide.Checked && rowsPerPart < data.Count - 1;
            int numberOfRowsPerTable = divide ? rowsPerPart : data.Count - 1;
            // The constructor takes the body type first, then header, then footer.
            TableTextTypes tableTextTypes = new TableTextTypes(_textNoteTypes[comboBoxTextType.SelectedIndex],
                _textNoteTypes[comboBoxHeaderType.SelectedIndex], _textNoteTypes[comboBoxFooterType.SelectedIndex]);

            // Opened from a form whose command keeps a transaction open (the Modify browser, the system
            // form), the table is drawn in a sub-transaction of it.
            SubTransaction subTransaction = _document.IsModifiable ? new SubTransaction(_document) : null;
            // using accepts null and skips Dispose, which is why only one of the two objects
            // exists.
            using (Transaction transaction = subTransaction != null ? null : new Transaction(_document, this.Text))
            {
                if (subTransaction != null) subTransaction.Start(); else transaction.Start();
                try
                {
                    View view;
                    bool update;
                    if (comboBoxDraftingView.SelectedIndex > 0)
                    {
                        view = _draftingViews[comboBoxDraftingView.SelectedIndex - 1];
                        // An existing view counts as holding a table to replace when it owns a
                        // group named like the view.
                        update = new FilteredElementCollector(_document).OfClass(typeof(Group)).OwnedByView(view.Id).ToElements().Any(g => g.Name == view.Name);
                    }
                    else
                    {
                        view = _document.Create.NewViewDrafting();
                        update = false;
                    }

                    TableDimensions tableDimensions;
                    // Text is measured on the grid's Graphics, which is disposed as soon as the
                    // sizes are known.
                    using (Graphics graphics = _dataGridView.CreateGraphics())
                    {
                        tableDimensions = FindColumnsWidths.calculateTableDimmensions(_document, graphics, data, tableTextTypes,
                            textBoxRowHeightFactor.Text, rowsPerPart, divide, visibleContent);
                    }
                    List<int> alignmentSet = PopulateAlignmentSettings.PopulateAlignmentSettingsForHeaders(formatingContent);
                    List<int> alignmentTextSet = PopulateAlignmentSettings.PopulateAlignmentSettingsForText(formatingContent);

                    // The wrapped texts returned by the measuring step are drawn, not data.
                    InitializeTable.DrawDataTable(_commandData, update, view, textBoxDraftingName.Text.Trim(), tableDimensions.data, alignmentSet, alignmentTextSet,
                        tableTextTypes, checkBoxWrap.Checked, rowHeightFactor, numberOfRowsPerTable, tableDimensions, visibleContent);
                    if (subTransaction != null) subTransaction.Commit(); else transaction.Commit();
                }
                catch (Exception ex)
                {
                    // FormProgressThread is finished before the rollback and the error message.
                    FormProgressThread.Finish();
                    if (subTransaction != null)
                    {
                        subTransaction.RollBack();
                    }
                    else if (transaction.HasStarted())
                    {
                        transaction.RollBack();
                    }
                    MessageBox.Show(ex.Message, this.Text);
                    return;
                }
            }

            // Saved only after a commit, so a failed or cancelled draw keeps the previous choices.
            _lastSelection = new SelectedFieldIndexes(comboBoxHeaderType.SelectedIndex, comboBoxTextType.SelectedIndex, comboBoxFooterType.SelectedIndex,
                rowsPerPart, comboBoxAlignment.SelectedIndex, comboBoxTextAlignment.SelectedIndex, comboBoxDraftingView.SelectedIndex);
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
