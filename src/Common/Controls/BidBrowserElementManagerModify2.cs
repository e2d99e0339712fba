using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    /// <summary>
    /// Keeps the model's selection in step with the browser: with "Select in model" ticked, the
    /// elements of the selected grid rows are selected in the model whenever the grid selection
    /// changes.
    /// </summary>
    public class BidBrowserElementManagerModify2
    {
        private readonly BidBrowserModify2 _bidBrowser;
        private readonly string _elementColumnName;
        private readonly ExternalCommandData _commandData;
        private readonly Control _panel;
        private CheckBox _checkBoxSelectInModel;

        /// <summary>
        /// False while the browser deletes rows, so that the selection is left alone meanwhile.
        /// </summary>
        public bool _deleteCompleted = true;

        public BidBrowserElementManagerModify2(BidBrowserModify2 bidBrowser, string elementColumnName, ExternalCommandData commandData, Control panel)
        {
            _bidBrowser = bidBrowser;
            _elementColumnName = elementColumnName;
            _commandData = commandData;
            _panel = panel;
        }

        /// <summary>
        /// Adds the "Select in model" check to the panel and follows the grid's selection.
        /// </summary>
        public void GenerateElementSelectionFunction()
        {
            _checkBoxSelectInModel = new CheckBox();
            _checkBoxSelectInModel.Name = "checkBoxDynamicSectionBox";
            _checkBoxSelectInModel.Text = Ac.Mui.Localization.GetString("checkBoxSelectInModel");
            _checkBoxSelectInModel.AutoSize = true;
            if (_panel != null)
            {
                _panel.Controls.Add(_checkBoxSelectInModel);
            }
            _bidBrowser.DataGridView.SelectionChanged += DataGridView_SelectionChanged;
        }

        /// <summary>
        /// Adds "Select in model" to the grid's menu: the elements of the selected rows become the
        /// model's selection and the view is redrawn.
        /// </summary>
        public void GenerateMenuDl()
        {
            ToolStripMenuItem menuItem = new ToolStripMenuItem();
            menuItem.Name = "menuItemSelectInModel";
            menuItem.Text = Ac.Mui.Localization.GetString("menuItemSelectInModel");
            menuItem.Click += (sender, e) => SelectElementsInProject(true);
            _bidBrowser.GridContextMenu.Items.Add(menuItem);
        }

        public bool SelectInModel
        {
            get { return _checkBoxSelectInModel != null && _checkBoxSelectInModel.Checked; }
            set { if (_checkBoxSelectInModel != null) _checkBoxSelectInModel.Checked = value; }
        }

        private void DataGridView_SelectionChanged(object sender, EventArgs e)
        {
            if (SelectInModel && _deleteCompleted)
            {
                SelectElementsInProject(false);
            }
        }

        /// <summary>
        /// Selects the elements of the selected grid rows (of the active document) in the model;
        /// with refreshView the active view is redrawn.
        /// </summary>
        public void SelectElementsInProject(bool refreshView)
        {
            UIDocument uiDocument = _commandData.Application.ActiveUIDocument;
            List<Element> elements = new List<Element>();
            DataGridView dataGridView = _bidBrowser.DataGridView;
            if (!dataGridView.Columns.Contains(_elementColumnName))
            {
                return;
            }
            HashSet<DataGridViewRow> rows = new HashSet<DataGridViewRow>();
            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                rows.Add(cell.OwningRow);
            }
            foreach (DataGridViewRow row in rows)
            {
                object value = row.Cells[_elementColumnName].Value;
                Element element = value is ElementInfoCS ? ((ElementInfoCS)value).Element : value as Element;
                if (element != null && element.Document == uiDocument.Document)
                {
                    elements.Add(element);
                }
            }
            Utilities.Utilities.SelectElements(uiDocument, elements);
            if (refreshView)
            {
                uiDocument.RefreshActiveView();
            }
        }
    }
}
