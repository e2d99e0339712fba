using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.InterferenceCheckInterferenceRun;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    /// <summary>
    /// The element browser of the Modify dialogs: the elements of the chosen categories in a
    /// grouped tree and an editable grid of their parameters. Edits in the grid are written to the
    /// elements' parameters, so the caller must hold an open transaction.
    /// </summary>
    public partial class ElementBrowserModify2 : UserControl
    {
        #region Fields

        /// <summary>
        /// Raised with the chosen category's name as sender ("" for several categories) after the
        /// categories were picked again.
        /// </summary>
        public event EventHandler SelectedCategoriesChanged;

        public ExternalCommandData commandData;
        public HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();
        public ElementInfoControler controler;
        public string _specifiedParametersFileName;
        protected List<ParameterInfo> _selectedParametersInfoList;
        public List<string> selectedParameters = new List<string>();
        public Dictionary<string, ParameterInfo> allParameters = new Dictionary<string, ParameterInfo>();
        public Dictionary<string, ParameterInfo> commonParameters = new Dictionary<string, ParameterInfo>();
        public Dictionary<string, ParameterInfo> groupingParameters = new Dictionary<string, ParameterInfo>();
        public HashSet<string> hiddenColumns = new HashSet<string>();
        public HashSet<string> HiddenParameters;
        public bool AddBidGoupingParameters = true;
        public HashSet<string> CategoryNames = new HashSet<string>();
        public string CategoryName = "";
        protected List<ElementInfoCS> _allElements = new List<ElementInfoCS>();
        public List<Document> _allDocuments;
        public DataTable _dataTable;
        protected List<Category> _selectedCategories = new List<Category>();
        protected Dictionary<string, Category> selectedCategories = new Dictionary<string, Category>();
        protected bool _isMultipleCategories;
        protected string selectedParametersFilePreffix = "sp_";
        protected string groupingFilePreffix = "grouping_";
        public BidBrowserElementManagerModify2 _bem;
        protected HashSet<ElementInfoCS> selectedElementsFromCurrentGridView;
        public MultiConfigurationController2 FormMultiConfigurationController;

        /// <summary>
        /// The category ids the browser may show; null allows every category.
        /// </summary>
        public HashSet<int> assCategories;

        /// <summary>
        /// The browser's grid, for the forms that add commands to its menu.
        /// </summary>
        public BidBrowserModify2 BidBrowser
        {
            get { return bidBrowser; }
        }
        protected bool _isModeless;

        public Dictionary<Element, List<Element>> InterferenceElements;
        public Dictionary<int, int> ElementSpaceDictionary;
        public I_InterferenceRun InterferenceRunManager;

        /// <summary>
        /// The block of cells copied for miPaste_Click and its top-left corner.
        /// </summary>
        private List<DataGridViewCell> cells;
        private int minRowIndex;
        private int minColumnIndex;

        public ToolStripMenuItem miDefineConnections;
        public ToolStripMenuItem miCalculateValue;
        public ToolStripMenuItem miCreateBluePrint;
        public ToolStripMenuItem miCopy;
        public ToolStripMenuItem miPaste;
        public ToolStripMenuItem miSelectInRevit;
        public ToolStripMenuItem miSelectAllInRevit;
        public ToolStripMenuItem miShowRevitSelection;
        public ToolStripMenuItem menuItemShowGeneralParameterCreationForm;

        /// <summary>
        /// The grid state kept when the dialog closes, so that a dialog opened again with
        /// RestoreState shows the same rows.
        /// </summary>
        private static Modify2State _savedState;

        #endregion

        public ElementBrowserModify2()
        {
            InitializeComponent();
            if (!DesignMode)
            {
                Ac.Mui.Localization.SetControlsText(this);
                HandleDestroyed += ElementBrowserModify2_HandleDestroyed;
            }
        }

        #region Init

        /// <summary>
        /// Shows the given elements, or, when there are none, the elements of the categories the
        /// user picks. The column list comes from the file given to Init(string).
        /// </summary>
        public virtual bool Init(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements, HashSet<int> categoryIds, bool addBidGroupingParameters,
            ref string selectedCategoriesName, bool modeless)
        {
            this.commandData = commandData;
            this.selectedElements = selectedElements ?? new HashSet<ElementInfoCS>();
            _allDocuments = allDocuments;
            assCategories = categoryIds;
            AddBidGoupingParameters = addBidGroupingParameters;
            _isModeless = modeless;

            if (elements == null || elements.Count == 0)
            {
                elements = new List<ElementInfoCS>();
                if (!InitFromEmptySelection(allDocuments, ref elements))
                {
                    return false;
                }
                _allElements = elements;
            }
            else
            {
                _allElements = elements;
                RefreshSelectedParameters(_specifiedParametersFileName);
            }
            return RefreshAllData(false);
        }

        /// <summary>
        /// The interference results' elements: the run and its element pairs are kept for the
        /// caller's commands.
        /// </summary>
        public virtual bool Init(ExternalCommandData commandData, Dictionary<Element, List<Element>> elementsDictionary,
            List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements,
            HashSet<int> categoryIds, bool addBidGroupingParameters, ref string selectedCategoriesName,
            Dictionary<int, int> elementSpaceDictionary, I_InterferenceRun interferenceRunManager)
        {
            InterferenceElements = elementsDictionary;
            ElementSpaceDictionary = elementSpaceDictionary;
            InterferenceRunManager = interferenceRunManager;
            return Init(commandData, allDocuments, elements, selectedElements, categoryIds, addBidGroupingParameters, ref selectedCategoriesName, false);
        }

        /// <summary>
        /// Shows the element types of the given categories.
        /// </summary>
        public virtual bool InitTypes(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements,
            HashSet<int> categoryIds)
        {
            this.commandData = commandData;
            _allDocuments = allDocuments;
            assCategories = categoryIds;
            Document active = commandData.Application.ActiveUIDocument.Document;
            foreach (Document document in allDocuments)
            {
                foreach (int categoryId in categoryIds)
                {
                    foreach (Element type in new FilteredElementCollector(document).OfCategoryId(new ElementId(categoryId)).WhereElementIsElementType())
                    {
                        ElementInfoCS info = new ElementInfoCS(type, false);
                        info.InitalizeFieldsByGroups(type, allDocuments, document.PathName != active.PathName, ElementInfoCS.ElementFieldGroups.Common);
                        elements.Add(info);
                    }
                }
            }
            _allElements = elements;
            string fileName = selectedParametersFilePreffix + "Types.xml";
            if (controler == null)
            {
                controler = new ElementInfoControlerModify2(groupingFilePreffix + fileName, fileName);
            }
            _specifiedParametersFileName = fileName;
            RefreshSelectedParameters(fileName);
            return RefreshAllData(false);
        }

        protected void OnSelectedCategoriesChanged(string categoryName, EventArgs e)
        {
            CategoryNames.Clear();
            if (SelectedCategoriesChanged != null)
            {
                SelectedCategoriesChanged(categoryName, e);
            }
        }

        /// <summary>
        /// Adds the browser's own commands to the grid's context menu, once.
        /// </summary>
        protected virtual void InitalizeMenuItems()
        {
            ContextMenuStrip menu = bidBrowser.GridContextMenu;
            if (menu.Items.ContainsKey("miCalculateValue"))
            {
                return;
            }
            menu.Items.Add(new ToolStripSeparator());
            miCopy = AddMenuItem(menu, "miCopy", miCopy_Click);
            miPaste = AddMenuItem(menu, "miPaste", miPaste_Click);
            menuItemCopyValue = AddMenuItem(menu, "menuItemCopyValue", menuItemCopyValue_Click);
            miCalculateValue = AddMenuItem(menu, "miCalculateValue", miCalculateValue_Click_NEW);
            miCreateBluePrint = AddMenuItem(menu, "miCreateBluePrint", miCreateBluePrint_Click);
            menuItemShowGeneralParameterCreationForm = AddMenuItem(menu, "menuItemShowGeneralParameterCreationForm", menuItemShowGeneralParameterCreationForm_Click);
            menu.Items.Add(new ToolStripSeparator());
            miSelectInRevit = AddMenuItem(menu, "miSelectInRevit", miSelectInRevit_Click);
            miSelectAllInRevit = AddMenuItem(menu, "miSelectAllInRevit", miSelectAllInRevit_Click);
            miShowRevitSelection = AddMenuItem(menu, "miShowRevitSelection", miShowRevitSelection_Click);
        }

        private static ToolStripMenuItem AddMenuItem(ContextMenuStrip menu, string name, EventHandler click)
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Name = name;
            item.Text = Ac.Mui.Localization.GetString(name);
            item.Click += click;
            menu.Items.Add(item);
            return item;
        }

        #endregion

        #region Grid events

        /// <summary>
        /// Hides the bookkeeping columns, locks the grouping fields that are no parameters and
        /// shows the row count.
        /// </summary>
        protected virtual void DataGridView_DataSourceChanged(object sender, EventArgs e)
        {
            DataGridView dataGridView = bidBrowser.DataGridView;
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                if (hiddenColumns != null && hiddenColumns.Contains(column.Name))
                {
                    column.Visible = false;
                }
                else if (allParameters == null || !allParameters.ContainsKey(column.Name))
                {
                    column.ReadOnly = true;
                }
            }
            SetGridMultiLanguage();
            SetRowsCountCallBack(dataGridView.RowCount, null);
        }

        protected virtual void bidBrowser_TreeAfterSelect(object sender, EventArgs e)
        {
            SetRowsCountCallBack(bidBrowser.DataGridView.RowCount, null);
        }

        /// <summary>
        /// Having a subscriber makes the browser delete the elements of deleted rows.
        /// </summary>
        protected virtual void bidBrowser_RowDeleted(object sender, DataRowChangeEventArgs e)
        {
        }

        /// <summary>
        /// Greys and locks the cells of parameters the row's element has not got as its own
        /// writable parameter, and every cell of a read-only element.
        /// </summary>
        public virtual void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            ElementBrowser.FormatCell(bidBrowser.DataGridView, e);
        }

        protected virtual void DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            DataGridView dataGridView = bidBrowser.DataGridView;
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && !ElementBrowser.IsEditable(dataGridView.Rows[e.RowIndex], dataGridView.Columns[e.ColumnIndex].Name))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Writes a changed cell into the parameter of that name of the row's element.
        /// </summary>
        public virtual void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            WriteCell(e, false);
        }

        /// <summary>
        /// Writes a changed cell into the parameter of that name of the row's element type.
        /// </summary>
        public virtual void DataGridView_CellValueChangedTypeParam(object sender, DataGridViewCellEventArgs e)
        {
            WriteCell(e, true);
        }

        private void WriteCell(DataGridViewCellEventArgs e, bool typeParameter)
        {
            DataGridView dataGridView = bidBrowser.DataGridView;
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || !dataGridView.Columns.Contains("AGAElementHid"))
            {
                return;
            }
            ElementInfoCS info = dataGridView.Rows[e.RowIndex].Cells["AGAElementHid"].Value as ElementInfoCS;
            if (info == null || info.Element == null || info.ReadOnly)
            {
                return;
            }
            string name = dataGridView.Columns[e.ColumnIndex].Name;
            Element target = typeParameter ? ElementInfoCS.GetObjectTypeAsElement(info.Element) : info.Element;
            Parameter parameter = target == null ? null : target.get_Parameter(name);
            object value = dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
            // Mono commits an untouched edit too: a cell still showing the parameter's (rounded)
            // value leaves the parameter as it is.
            if (parameter == null || parameter.IsReadOnly || Equals(value, ElementsToDataTable.GetCellValue(parameter)))
            {
                return;
            }
            try
            {
                ElementsToDataTable.SetParameterFromCell(parameter, value);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        protected virtual void DataGridView_DataEror(object sender, DataGridViewDataErrorEventArgs e)
        {
            e.ThrowException = false;
        }

        #endregion

        #region Buttons and menu items

        /// <summary>
        /// Choose the grid's columns; the choice is saved in the browser's column file.
        /// </summary>
        protected virtual void GenericButton_Click(object sender, EventArgs e)
        {
            SelectElementsForm form = new SelectElementsForm(allParameters, commonParameters,
                _selectedParametersInfoList ?? new List<ParameterInfo>());
            if (form.ShowDialog() == DialogResult.OK)
            {
                _selectedParametersInfoList = form.SelectedParameters;
                SaveSelectedParameters(_selectedParametersInfoList);
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(x => x.Name));
                AddSpecialColumns();
                RefreshAllData(false);
            }
        }

        /// <summary>
        /// Pick the categories again and show their elements.
        /// </summary>
        protected virtual void GenericButton1_Click(object sender, EventArgs e)
        {
            List<ElementInfoCS> elements = new List<ElementInfoCS>();
            if (InitFromEmptySelection(_allDocuments, ref elements))
            {
                _allElements = elements;
                RefreshAllData(false);
            }
        }

        private void miCopy_Click(object sender, EventArgs e)
        {
            DataGridView dataGridView = bidBrowser.DataGridView;
            if (dataGridView.SelectedCells.Count == 0)
            {
                return;
            }
            cells = dataGridView.SelectedCells.Cast<DataGridViewCell>().ToList();
            minRowIndex = cells.Min(c => c.RowIndex);
            minColumnIndex = cells.Min(c => c.ColumnIndex);
        }

        private void miSelectInRevit_Click(object sender, EventArgs e)
        {
            SelectGridViewElementsInRevit();
        }

        private void miSelectAllInRevit_Click(object sender, EventArgs e)
        {
            SelectAllElementsInRevit();
        }

        /// <summary>
        /// Shows only the rows of the elements selected in the model.
        /// </summary>
        private void miShowRevitSelection_Click(object sender, EventArgs e)
        {
            HashSet<int> ids = new HashSet<int>();
            foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                ids.Add(element.Id.IntegerValue);
            }
            if (bidBrowser.treeView.Nodes.Count > 0 && bidBrowser.treeView.SelectedNode != bidBrowser.treeView.Nodes[0])
            {
                bidBrowser.treeView.SelectedNode = bidBrowser.treeView.Nodes[0];
            }
            bidBrowser.FilterRows(row =>
            {
                ElementInfoCS info = ((DataRow)row)["AGAElementHid"] as ElementInfoCS;
                return info != null && info.Element != null && ids.Contains(info.Element.Id.IntegerValue);
            });
        }

        public void ButtonCancelClicked()
        {
            _savedState = null;
        }

        /// <summary>
        /// Shows the rows, sort and filters the browser had when its dialog last closed.
        /// </summary>
        public void RestoreFormState()
        {
            if (_savedState == null)
            {
                return;
            }
            bidBrowser.RowFilter = _savedState.RowFilter ?? bidBrowser.RowFilter;
            bidBrowser.Sort = _savedState.Sort ?? bidBrowser.Sort;
            bidBrowser.RowFilterGrid = _savedState.RowFilterGrid ?? bidBrowser.RowFilterGrid;
            bidBrowser.CollectUiData();
            bidBrowser.SetUiData();
        }

        private void ElementBrowserModify2_HandleDestroyed(object sender, EventArgs e)
        {
            if (bidBrowser == null || bidBrowser.DataTable == null)
            {
                return;
            }
            _savedState = new Modify2State
            {
                selectedElementsFromCurrentGridView = GetCurrentGridViewRows(),
                RowFilter = bidBrowser.RowFilter,
                Sort = bidBrowser.Sort,
                RowFilterGrid = bidBrowser.RowFilterGrid
            };
        }

        #endregion

        #region Element accessors

        public List<Element> GetAllElementsAsElements()
        {
            return _allElements.Where(x => x != null && x.Element != null).Select(x => x.Element).ToList();
        }

        public List<Element> GetAllElementsAsElementsForCategory(int categoryId)
        {
            return GetAllElementsAsElements().Where(x => x.Category != null && x.Category.Id.IntegerValue == categoryId).ToList();
        }

        public List<Element> GetSelectedElementsCategory(int categoryId)
        {
            return GetSelectedElements().Where(x => x.Category != null && x.Category.Id.IntegerValue == categoryId).ToList();
        }

        public List<string> GetSelectedColumnsNames()
        {
            return GetSelectedColumns().Select(x => x.Name).ToList();
        }

        /// <summary>
        /// The names of the categories of the shown elements, each once.
        /// </summary>
        public List<string> GetAllElementsCategoriesNames()
        {
            return _allElements.Where(x => x != null && x.Category != null).Select(x => x.Category).Distinct().ToList();
        }

        /// <summary>
        /// The picked categories' names, else the shown elements' categories.
        /// </summary>
        public List<string> GetSelectedCategoriesNames()
        {
            if (_selectedCategories != null && _selectedCategories.Count > 0)
            {
                return _selectedCategories.Select(x => x.Name).Distinct().ToList();
            }
            return GetAllElementsCategoriesNames();
        }

        /// <summary>
        /// The table row behind a grid row.
        /// </summary>
        public DataRow GetBoundRow(DataGridViewRow row)
        {
            DataRowView view = row.DataBoundItem as DataRowView;
            if (view == null)
            {
                return null;
            }
            DataRow bound;
            return bidBrowser.NewOldRows.TryGetValue(view.Row, out bound) ? bound : view.Row;
        }

        public void SetAllElememts(List<ElementInfoCS> elements)
        {
            _allElements = elements;
        }

        /// <summary>
        /// Whether the element belongs in this browser: it is of a category the browser shows.
        /// </summary>
        public bool Check(Element element)
        {
            if (element == null || element.Category == null || element is ElementType)
            {
                return false;
            }
            int id = element.Category.Id.IntegerValue;
            if (assCategories != null && assCategories.Count > 0 && !assCategories.Contains(id))
            {
                return false;
            }
            return _allElements.Any(x => x != null && x.Element != null && x.Element.Category != null && x.Element.Category.Id.IntegerValue == id);
        }

        /// <summary>
        /// Takes the elements of rows added to the table while the browser is shown.
        /// </summary>
        public void AddNewDataRowsToGrid(DataTable dataTable)
        {
            if (dataTable == null)
            {
                return;
            }
            foreach (DataRow row in dataTable.Rows)
            {
                ElementInfoCS info = row["AGAElementHid"] as ElementInfoCS;
                if (info != null && !_allElements.Any(x => x.Element.Id == info.Element.Id && x.Element.Document == info.Element.Document))
                {
                    _allElements.Add(info);
                }
            }
            SetRowsCountCallBack(bidBrowser.DataGridView.RowCount, null);
        }

        /// <summary>
        /// Forgets the elements of the given ids, deleted from the model while the browser is shown.
        /// </summary>
        public void RemoveDataRowsFromGrid(HashSet<int> elementIds)
        {
            _allElements.RemoveAll(x => x.Element != null && elementIds.Contains(x.Element.Id.IntegerValue));
            if (selectedElements != null)
            {
                selectedElements.RemoveWhere(x => x != null && x.Element != null && elementIds.Contains(x.Element.Id.IntegerValue));
            }
            SetRowsCountCallBack(bidBrowser.DataGridView.RowCount, null);
        }


        /// <summary>
        /// Registers the parameter of that name, taken from the first element having it, as a
        /// parameter of the table when it is not yet one.
        /// </summary>
        public void AddToAllParametersIfNeeded(string parameterName, List<Element> elements)
        {
            if (allParameters.ContainsKey(parameterName))
            {
                return;
            }
            foreach (Element element in elements)
            {
                Parameter parameter = element.get_Parameter(parameterName);
                if (parameter != null)
                {
                    allParameters.Add(parameterName, new ParameterInfo(parameter, true, true));
                    return;
                }
            }
        }

        /// <summary>
        /// Makes the parameter a column of the grid and saves the column list.
        /// </summary>
        public void AddToSelectedParameters(string parameterName)
        {
            if (selectedParameters.Contains(parameterName))
            {
                return;
            }
            selectedParameters.Insert(0, parameterName);
            if (_selectedParametersInfoList == null)
            {
                _selectedParametersInfoList = new List<ParameterInfo>();
            }
            ParameterInfo parameterInfo;
            _selectedParametersInfoList.Add(allParameters.TryGetValue(parameterName, out parameterInfo) ? parameterInfo : new ParameterInfo(parameterName, true, ""));
            SaveSelectedParameters(_selectedParametersInfoList);
        }

        #endregion

        #region Refresh

        /// <summary>
        /// Drops elements deleted from their documents and adds the elements of the shown
        /// categories that are new in the documents.
        /// </summary>
        protected virtual void ExtractNewElementsForUpdate()
        {
            _allElements.RemoveAll(x => x == null || x.Element == null || x.Element.Document.GetElement(x.Element.Id) == null);
            if (_allDocuments == null)
            {
                return;
            }
            HashSet<int> categoryIds = new HashSet<int>(_allElements.Where(x => x.Element.Category != null).Select(x => x.Element.Category.Id.IntegerValue));
            Document active = commandData.Application.ActiveUIDocument.Document;
            foreach (Document document in _allDocuments)
            {
                foreach (int categoryId in categoryIds)
                {
                    foreach (Element element in new FilteredElementCollector(document).OfCategoryId(new ElementId(categoryId)).WhereElementIsNotElementType())
                    {
                        if (!_allElements.Any(x => x.Element.Id == element.Id && x.Element.Document == document))
                        {
                            ElementInfoCS info = new ElementInfoCS(element, false);
                            info.InitalizeFieldsByGroups(element, _allDocuments, document.PathName != active.PathName, bidBrowser.GetSelectedGroups());
                            _allElements.Add(info);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads one parameter of every element again into the table and shows the rows again.
        /// </summary>
        public void RefreshDataLIGHT(string parameterName)
        {
            if (_dataTable == null || !_dataTable.Columns.Contains(parameterName))
            {
                RefreshAllData(false);
                return;
            }
            foreach (DataRow row in _dataTable.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                ElementInfoCS info = row["AGAElementHid"] as ElementInfoCS;
                if (info == null || info.Element == null)
                {
                    continue;
                }
                object value = ElementsToDataTable.GetCellValue(ElementInfoCS.GetParameter(info.Element, parameterName));
                try
                {
                    row[parameterName] = value ?? DBNull.Value;
                }
                catch
                {
                }
            }
            bidBrowser.CollectUiData();
            bidBrowser.Refresh();
            bidBrowser.SetUiData();
        }

        /// <summary>
        /// Builds the whole table again and restores the tree path, sort and filters.
        /// </summary>
        public void RefreshDataHEAVY(bool extractNewElements)
        {
            bidBrowser.CollectUiData();
            List<Serializations.KeyValue> rowFilter = bidBrowser.RowFilter;
            RefreshAllData(extractNewElements);
            bidBrowser.RowFilter = rowFilter;
            bidBrowser.DataSettingsStarted = false;
            bidBrowser.SetUiData();
        }

        public void RefreshData(Category category)
        {
            RefreshDataHEAVY(true);
        }

        #endregion
    }
}
