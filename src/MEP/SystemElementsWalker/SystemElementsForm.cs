/*
 * Shows an MEP system as a tree on the left and, for the selected branch, a grid of element
 * parameters on the right; grid edits are written back to the Revit elements. Init builds the tree
 * and labels each node with pressure drop, line drop and a plumbing fixture count. Selecting a
 * node builds a DataTable through ElementsToDataTable and cuts it to the chosen columns. Every
 * filter and rebuild goes through GetTmpTable and ShowTmpTable, so selectedParameters,
 * hiddenColumns and the saved widths are shared state. Init must run before any tree or grid
 * event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using Ac.Mui;

using UI = Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.MEP.SystemElementsWalker
{
	public partial class SystemElementsForm : System.Windows.Forms.Form, F1Help
	{
        /// <summary>
        /// Revit command context. Its active UI document is used to look up fixtures and to mirror
        /// the grid selection, and it is passed on to the table drawing dialog.
        /// </summary>
        private UI.ExternalCommandData commandData;
        /// <summary>
        /// Columns to hide. The set is recreated empty on every node selection and handed to
        /// BuildTable, which can add to it. dataGridView_DataSourceChanged reads it, so it must
        /// exist before any rebinding.
        /// </summary>
        private HashSet<string> hiddenColumns;
        /// <summary>
        /// Parameter maps that ElementsToDataTable.BuildTable fills through ref arguments on each
        /// node selection. They are later passed to the parameter picker dialog.
        /// </summary>
        private Dictionary<string, ParameterInfo> allParameters;
        private Dictionary<string, ParameterInfo> commonParameters;
        /// <summary>
        /// Widths the user has given columns, keyed by column name. They outlive each rebinding
        /// because ShowTmpTable applies them again after every new DataSource.
        /// </summary>
        private Dictionary<String, Int32> columnsWidths = new Dictionary<string, int>();
        /// <summary>
        /// Ordered names of the columns to show. GetTmpTable copies columns in this order, and
        /// AddSpecialColumns keeps the two hidden helper columns in the list.
        /// </summary>
        private List<string> selectedParameters;
        /// <summary>
        /// Fixture information for pipe segments, keyed by the integer element id. Init fills it
        /// and the qvz calculation reads it.
        /// </summary>
        private Dictionary<int, PipeFixtureInformation> pipeFixtureInformationDictionary = new Dictionary<int, PipeFixtureInformation>();

        /// <summary>
        /// Root of the system tree given to Init.
        /// </summary>
        private SystemTreeElement _mainPlumbingTreeElement;
		/// <summary>
		/// The SystemElementsForm class is used to create the System Analysis Window GUI in Revit.
		/// </summary>
		/// <param name="commandData">The commandData param is a reference to Revit's document data
		/// and elements.</param>
		/// <param name="readOnly">The readOnly param is an optional Boolean based on whether the 
		/// elements in the BalancingForm Window are being edited (readOnly=False) or just shown for 
		/// easy viewing (readOnly=True).</param>
		/// <param name="text">Optional text to display in instruction panel.</param>
		public SystemElementsForm(UI.ExternalCommandData commandData, Boolean readOnly, string text)
        {
			// The designer controls must exist before the localization pass and the menu caption
			// overrides below can touch them.
			InitializeComponent();
			Localization.SetControlsText(this);
			// Each context menu caption is replaced by the localized string whose key is the
			// item's designer name.
			this.menuItemChangeValue.Text 				   = Localization.GetString("menuItemChangeValue");
            this.menuItemDeleteRows.Text                   = Localization.GetString("menuItemDeleteRows");
            this.menuItemSelectColumn.Text                 = Localization.GetString("menuItemSelectColumn");
            this.menuItemfilterBySelectedData.Text         = Localization.GetString("menuItemfilterBySelectedData");
            this.menuItemdistinctValuesInColumn.Text       = Localization.GetString("menuItemdistinctValuesInColumn");
            this.menuItemRemoveAllFilters.Text             = Localization.GetString("menuItemRemoveAllFilters");
            this.menuItemCopyToClipboard.Text              = Localization.GetString("menuItemCopyToClipboard");
			
			// A null or empty text keeps the caption set by the designer.
			if(!string.IsNullOrEmpty(text)) this.Text = text;
			this.commandData = commandData;
			// In read-only mode the grid is locked. The return skips wiring the edit, formatting
			// and begin-edit handlers, so no grid change ever reaches Revit.
			if (readOnly)
            {
                this.dataGridView.ReadOnly = true;
                return;
            }
            this.dataGridView.CellValueChanged += new DataGridViewCellEventHandler(DataGridView_CellValueChanged);
            this.dataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(DataGridView_CellFormatting);
            this.dataGridView.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.DataGridView_CellBeginEdit);
        }

        /// <summary>
        /// DataGridView_CellValueChanged is to edit elements attributes.
        /// </summary>
        /// <param name="sender">A Revit object parameter.</param>
	    /// <param name="e">Any event parameter.</param>
        private void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // The hidden element column holds the row's ElementInfoCS. Rows marked read-only are
            // ignored.
            DataGridViewRow row = this.dataGridView.Rows[e.RowIndex];
            ElementInfoCS elementInfo = (ElementInfoCS)row.Cells[SystemGlobalParameters.AGAElementHid_ParameterName].Value;
            if (elementInfo.ReadOnly) return;
            Element element = elementInfo.Element;
            String paramName = this.dataGridView.Columns[e.ColumnIndex].Name;
            // The parameter is looked up by the grid column name. A column that is not a parameter
            // of this element gives null, and nothing is written.
            Autodesk.Revit.DB.Parameter paramInstance = element.get_Parameter(paramName);
            if (paramInstance != null)
            {
                switch (paramInstance.StorageType)
                {
                    case StorageType.Integer:
                        // Yes/No parameters are stored as integers, so the grid's Boolean becomes
                        // 0 or 1; a ticked box sets 1.
                        if (paramInstance.Definition.ParameterType == ParameterType.YesNo)
                        {
                            paramInstance.Set(((Boolean)row.Cells[e.ColumnIndex].Value == false) ? 0 : 1);
                            return;
                        }
                        paramInstance.Set((Int32)(row.Cells[e.ColumnIndex].Value));
                        break;
                    case StorageType.Double:
                        // The grid shows doubles in the parameter's display unit.
                        // MyUnit.CovertToAPI converts them back with that unit before Set. Storage
                        // types not listed here fall through with no write.
                        Double res = MyUnit.CovertToAPI((Double)(row.Cells[e.ColumnIndex].Value), paramInstance.DisplayUnitType);
                        paramInstance.Set(res);
                        break;
                    case StorageType.String:
                        paramInstance.Set((String)(row.Cells[e.ColumnIndex].Value));
                        break;
                }
            }
        }

        ///
        /// <summary>
        /// Event that fires when a cell is about to be edited
        /// </summary>
        /// <param name="sender">A Revit element parameter that becomes the datagrid.</param>
        /// <param name="e">Any event parameter.</param>
        ///
        private void DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            DataGridView dgv = (DataGridView)sender;

            // Each row carries, in a hidden column, the set of parameter names that may be edited
            // for its element. Editing is cancelled for any other column, and for a read-only
            // element.
            HashSet<string> hashSet = (HashSet<string>)dgv.Rows[e.RowIndex].Cells[SystemGlobalParameters.AGAElementHIDParameters_ParameterName].Value;
            ElementInfoCS elementInfo = (ElementInfoCS)dgv.Rows[e.RowIndex].Cells[SystemGlobalParameters.AGAElementHid_ParameterName].Value;
            if (!hashSet.Contains(dgv.Columns[e.ColumnIndex].Name) || elementInfo.ReadOnly)
            {
                e.Cancel = true;
            }
        }

        ///
        /// <summary>
        /// Event that fires when a cell is about to be formatted 
        /// </summary>
        /// <param name="sender">A Revit element parameter that becomes the datagrid.</param>
        /// <param name="e">Any event parameter.</param>
        ///
        private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            DataGridView dgv = (DataGridView)sender;
            // This runs whenever a cell is formatted. It greys and locks every cell that the
            // begin-edit check would refuse.
            HashSet<string> hashSet = (HashSet<string>)dgv.Rows[e.RowIndex].Cells[SystemGlobalParameters.AGAElementHIDParameters_ParameterName].Value;
            ElementInfoCS elementInfo = (ElementInfoCS)dgv.Rows[e.RowIndex].Cells[SystemGlobalParameters.AGAElementHid_ParameterName].Value;
            if (!hashSet.Contains(dgv.Columns[e.ColumnIndex].Name) || elementInfo.ReadOnly)
            {
                // Cells in a column that is already read-only are left with their normal colour.
                if (!dgv.Columns[e.ColumnIndex].ReadOnly)
                {
                    e.CellStyle.BackColor = System.Drawing.Color.LightGray;
                    dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
                }
            }
        }
		
		/// <summary>
        /// Init is used to initialize the System Analysis GUI.
        /// </summary>
        /// <param name="te">The te param is the selected element the user 
        /// chooses in Revit's GUI prior to launching the System Analysis GUI.</param>
		public void Init(SystemTreeElement te)
        {	
			// The saved column choice is loaded from the settings file. Null means the load
			// failed, so the default single Mark column is created and saved for next time.
			List<ParameterInfo> info = LoadSelectedParameters();
			if (info != null)
			{
				this.selectedParameters = new List<string>(info.Select(x => x.Name));
			}
			else
			{
				info = DefaultColumnsInitialization(info);
				SaveSelectedParameters(info);
				this.selectedParameters = new List<string>(info.Select(x => x.Name));
			}
            // The hidden helper columns are appended so that every row still carries its element
            // info and its set of editable names.
            this.AddSpecialColumns();

            // Pressures are shown in the display unit of the first static pressure parameter found
            // by following the first child of each node down from the root. Pascals are used if
            // none is found. For example, if the root has no element and its first child is a
            // pipe, the pipe's pressure unit is used.
            Autodesk.Revit.DB.DisplayUnitType displayUnitType = DisplayUnitType.DUT_PASCALS;
            Autodesk.Revit.DB.Parameter parameter = null;
            var childNode = te;
            while (childNode != null)
            {
                if (childNode.Element != null)
                {
                    parameter = null;
                    // A failed lookup is treated as a missing parameter, so the walk moves on to
                    // the next first child.
                    try
                    {
                        parameter = childNode.Element.get_Parameter(BuiltInParameter.RBS_PIPE_STATIC_PRESSURE);
                        if (parameter == null)
                        {
                            parameter = childNode.Element.get_Parameter(BuiltInParameter.RBS_DUCT_STATIC_PRESSURE_PARAM);
                        }
                    }
                    catch
                    {
                        parameter = null;
                    }
                    if (parameter != null)
                    {
                        displayUnitType = parameter.DisplayUnitType;
                        break;
                    }
                }
                // The walk stops at a leaf, so only the first-child chain is searched.
                if (childNode.Childs.Count <= 0)
                    break;
                childNode = childNode.Childs[0];
            }

            // Both values are converted from the API value to the chosen unit and rounded to three
            // decimals for the node label.
            var PD = Math.Round(MyUnit.CovertFromAPI(displayUnitType, te.PressureDrop), 3);
            var LPD = Math.Round(MyUnit.CovertFromAPI(displayUnitType, te.TotalLineDrop), 3);

            // The dictionary is recreated before it is filled from this tree.
            pipeFixtureInformationDictionary = new Dictionary<int, PipeFixtureInformation>();

            TreeNode node;

            if (te.Element != null)
            {
                // Fixture totals for the whole tree are stored on the root, so the label's NPF
                // figure and the dictionary entry use the same object.
                var pipeFixtureInformation = new PipeFixtureInformation();
                pipeFixtureInformation = CalculateTreeFixtures(te, pipeFixtureInformation);
                te.PipeFixtureInformation = pipeFixtureInformation;

                // The root is recorded only if it is a pipe.
                if (!pipeFixtureInformationDictionary.ContainsKey(te.Element.Id.IntegerValue) && te.Element.Category != null && te.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves)
                {
                    pipeFixtureInformationDictionary.Add(te.Element.Id.IntegerValue, te.PipeFixtureInformation);
                }

                node = this.treeViewIn.Nodes.Add((te.Element.Category.Name + ": PD=" + PD + ";  LPD=" + LPD + "; NPF=" + pipeFixtureInformation.SK.ToString()));
            }
            else
            {
                // A root with no element gets the fixed parent caption instead of figures.
                node = this.treeViewIn.Nodes.Add(SystemGlobalParameters.treeParentNodeName);
            }
            node.Tag = te;
            // BuildTree must run before FillPipeFixtureInformationDictionary, because BuildTree
            // sets PipeFixtureInformation on every descendant.
            BuildTree(node, te, displayUnitType);
            this._mainPlumbingTreeElement = te;
            FillPipeFixtureInformationDictionary(te);
            // Selecting the root node raises AfterSelect, which fills the grid for the whole
            // system.
            this.treeViewIn.SelectedNode = node;
            // The grid selection and width handlers are attached last, once the tree and the first
            // table are in place.
            this.dataGridView.SelectionChanged += this.dataGridView_SelectionChanged;
            this.dataGridView.ColumnWidthChanged += dataGridView_ColumnWidthChanged;
        }
        
        private void dataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Keeps the latest width for each column name. ShowTmpTable detaches this handler
            // while it rebinds, so the default widths from binding do not replace saved ones.
            this.columnsWidths[e.Column.Name] = e.Column.Width;
        }

        private List<ParameterInfo> DefaultColumnsInitialization(List<ParameterInfo> list)
        {
            // The incoming list is ignored. The default is a single Mark string column, captioned
            // by the globalCaptionMark resource.
            list = new List<ParameterInfo>();
            list.Add(new ParameterInfo(SystemGlobalParameters.Mark_ParameterName, StorageType.String, "globalCaptionMark"));
            return list;
        }

        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // Cells are reduced to their distinct rows, so three selected cells in one row add
            // only one element.
            IEnumerable<DataGridViewRow> selectedRows = this.dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(cell => cell.OwningRow).Distinct();
            UI.UIDocument currentActiveDoc = commandData.Application.ActiveUIDocument;
            // Revit's selection is cleared, replaced with the elements of the selected rows, and
            // the view is refreshed to show it.
            currentActiveDoc.Selection.Elements.Clear();
            foreach (DataGridViewRow row in selectedRows)
            {
                ElementInfoCS elementInfo = (ElementInfoCS)row.Cells[SystemGlobalParameters.AGAElementHid_ParameterName].Value;
                currentActiveDoc.Selection.Elements.Add(elementInfo.Element);
            }
            currentActiveDoc.RefreshActiveView();
        }

        /// <summary>
        /// Adds one tree node for each child, recursively. The label holds the category name, PD
        /// and LPD rounded in pressureDUT, and the child's fixture count, and the node's Tag holds
        /// the child for AfterSelect. Each child must have an element with a category.
        /// </summary>
        private void BuildTree(TreeNode rootNode, SystemTreeElement e, DisplayUnitType pressureDUT)
        {
            foreach (var childNode in e.Childs)
            {
                var PD = Math.Round(MyUnit.CovertFromAPI(pressureDUT, childNode.PressureDrop), 3);
                var LPD = Math.Round(MyUnit.CovertFromAPI(pressureDUT, childNode.TotalLineDrop), 3);

                // A child's fixture information covers its whole subtree, so a node's NPF includes
                // every fixture below it.
                var pipeFixtureInformation = new PipeFixtureInformation();
                pipeFixtureInformation = CalculateTreeFixtures(childNode, pipeFixtureInformation);
                childNode.PipeFixtureInformation = pipeFixtureInformation;

                var node = rootNode.Nodes.Add(childNode.Element.Category.Name + ": PD=" + PD + ";  LPD=" + LPD + "; NPF=" + pipeFixtureInformation.SK.ToString());

                node.Tag = childNode;
                BuildTree(node, childNode, pressureDUT);
            }
        }

        /// <summary>
        /// Visits every descendant. It adds one to SK for each plumbing fixture and records each
        /// fixture id once in FixturIdList. A fixture reached through two branches is counted twice
        /// but listed once; three hits with one repeated give SK 3 and two ids.
        /// </summary>
        private PipeFixtureInformation CalculateTreeFixtures(SystemTreeElement e, PipeFixtureInformation pipeFixtureInformation)
        {
            foreach (var childNode in e.Childs)
            {
                if (childNode.Element.Category != null && childNode.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PlumbingFixtures)
                {
                    pipeFixtureInformation.SK = pipeFixtureInformation.SK + 1;

                    if (!pipeFixtureInformation.FixturIdList.Contains(childNode.Element.Id.IntegerValue))
                    {
                        pipeFixtureInformation.FixturIdList.Add(childNode.Element.Id.IntegerValue);
                    }
                }

                pipeFixtureInformation = CalculateTreeFixtures(childNode, pipeFixtureInformation);
            }

            return pipeFixtureInformation;
        }

        /// <summary>
        /// Adds the PipeFixtureInformation of every pipe descendant, keyed by element id. When an
        /// id repeats, the first one met in depth-first order is kept.
        /// </summary>
        private void FillPipeFixtureInformationDictionary(SystemTreeElement e)
        {
            foreach (var childNode in e.Childs)
            {
                if (!pipeFixtureInformationDictionary.ContainsKey(childNode.Element.Id.IntegerValue) && childNode.Element.Category != null && childNode.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves)
                {
                    pipeFixtureInformationDictionary.Add(childNode.Element.Id.IntegerValue, childNode.PipeFixtureInformation);
                }

                FillPipeFixtureInformationDictionary(childNode);
            }
        }

        /// <summary>
        /// For each selected pipe row, computes a qvz value from the fixtures below that pipe and
        /// writes it to the pipe's qvz parameter. qhmax and U come from the system of the latest
        /// pipe seen.
        /// </summary>
        private void menuItemCalculateQvz_Click(object sender, EventArgs e)
        {
            MEPSystem mEPSystem = null;

            IEnumerable<DataGridViewRow> selectedRows = dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(cell => cell.OwningRow).Distinct();
            UI.UIDocument currentActiveDoc = commandData.Application.ActiveUIDocument;
            foreach (DataGridViewRow row in selectedRows)
            {
                ElementInfoCS elementInfoA = (ElementInfoCS)row.Cells[SystemGlobalParameters.AGAElementHid_ParameterName].Value;

                if (elementInfoA != null && elementInfoA.Element != null && elementInfoA.Element.Category != null && elementInfoA.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves)
                {
                    try
                    {
                        var mEPCurve = elementInfoA.Element as MEPCurve;
                        if (mEPCurve != null)
                        {
                            if (mEPSystem == null || (mEPSystem != null && mEPSystem.Id.IntegerValue != mEPCurve.MEPSystem.Id.IntegerValue))
                            {
                                mEPSystem = mEPCurve.MEPSystem;
                            }

                            // Finds this pipe's fixture information. A missing key gives a default
                            // pair whose Value is null, and the row is then skipped.
                            var pipeFixtureInformationDictionaryItem = pipeFixtureInformationDictionary.Where(trE => trE.Key == elementInfoA.Element.Id.IntegerValue).SingleOrDefault();
                            if (pipeFixtureInformationDictionaryItem.Value != null)
                            {
                                var pipeFixtureInformation = pipeFixtureInformationDictionaryItem.Value;

                                if (pipeFixtureInformation.FixturIdList != null && pipeFixtureInformation.FixturIdList.Count > 0)
                                {
                                    // Picks the fixture whose type has the largest qpt. Fixtures
                                    // with no type or no qpt parameter are passed over.
                                    Double qptMax = Double.MinValue;
                                    Autodesk.Revit.DB.FamilyInstance plumbingFixture = null;
                                    Autodesk.Revit.DB.Parameter qpt = null;

                                    Autodesk.Revit.DB.Parameter qhmaxParameter = mEPSystem.get_Parameter("qhmax");
                                    Autodesk.Revit.DB.Parameter numberOfUnitsParameter = mEPSystem.get_Parameter("U");

                                    for (int i = 0; i < pipeFixtureInformation.FixturIdList.Count; i++)
                                    {
                                        var elem = currentActiveDoc.Document.get_Element(new ElementId(pipeFixtureInformation.FixturIdList[i]));
                                        var fs = elem as Autodesk.Revit.DB.FamilyInstance;
                                        if (fs != null && fs.Symbol != null)
                                        {
                                            var qptTemp = fs.Symbol.get_Parameter("qpt");
                                            if (qptTemp != null)
                                            {
                                                var qptTempD = qptTemp.AsDouble();
                                                if (qptTempD > qptMax)
                                                {
                                                    plumbingFixture = fs;
                                                    qpt = qptTemp;
                                                    qptMax = qptTempD;
                                                }
                                            }
                                        }
                                    }

                                    // All four inputs are needed; without any of them the pipe is
                                    // left unchanged.
                                    if (plumbingFixture != null && qpt != null && qhmaxParameter != null && numberOfUnitsParameter != null)
                                    {
                                        int u = numberOfUnitsParameter.AsInteger();

                                        var SK = pipeFixtureInformation.SK;

                                        // SK is recounted as the number of plumbing fixtures among
                                        // all elements of the pipe's system. skTemp keeps the
                                        // count below this pipe only.
                                        if (mEPCurve.MEPSystem != null && mEPCurve.MEPSystem.Elements != null)
                                        {
                                            SK = 0;
                                            var su = mEPCurve.MEPSystem.Elements;

                                            foreach (Element item in su)
                                            {
                                                if (item.Category != null && item.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PlumbingFixtures)
                                                {
                                                    SK = SK + 1;
                                                }
                                            }
                                        }

                                        var skTemp = pipeFixtureInformation.SK;

                                        var qhmax = qhmaxParameter.AsDouble();

                                        // Worked example: qhmax 2, U 10, qptMax 0.5 and SK 40 give
                                        // dqqpt = 20 / 20 = 1. With skTemp 4 the product is 4.
                                        var dqqpt = qhmax * u / (qptMax * SK);

                                        double Ks = 0;
                                        // For a product from 0.015 to 10, Ks = 0.2 + 0.777 *
                                        // (product - 0.015)^0.686; the example gives 0.2 + 0.777 *
                                        // 3.985^0.686 ≈ 2.21. Below 0.015 Ks is 0.2, and above 10
                                        // it stays 0.
                                        if (0.015 <= skTemp * dqqpt && skTemp * dqqpt <= 10)
                                        {
                                            double daskTemp = skTemp * dqqpt - 0.015d; // 0.015 <= x <= 10
                                            double wqqpt = 0.2 + 0.777 * Math.Pow(daskTemp, 0.686);
                                            Ks = wqqpt;
                                        }
                                        else if (skTemp * dqqpt < 0.015)
                                        {
                                            Ks = 0.2;
                                        }
                                        // qvz is five times the largest qpt times Ks. The example
                                        // gives 5 * 0.5 * 2.21 ≈ 5.52.
                                        var nqvz = 5 * qptMax * Ks;

                                        var qvzParameter = elementInfoA.Element.get_Parameter("qvz");

                                        // A failing Set is caught here, and so is a missing qvz
                                        // parameter, so the remaining rows are still processed.
                                        try
                                        {
                                            qvzParameter.Set(nqvz);
                                        }
                                        catch (Exception ex)
                                        {
                                            var messageString = ex.Message;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any other failure for a row is shown in a message box, and the loop goes
                        // on with the next row.
                        System.Windows.Forms.MessageBox.Show(((ex)).Message, (ConfigAppDomain.GetComponentName()), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
        }
        
        void treeViewIn_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Rebuilds the grid for the clicked node from scratch. It starts fresh parameter maps
            // and an empty hidden set, collects the node's element and all descendants, builds the
            // full table with BuildTable, and keeps only the selected columns with their data.
            SystemTreeElement te = (SystemTreeElement)e.Node.Tag;
            ElementsToDataTable ed = new ElementsToDataTable(false);
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            List<Document> doc = new List<Document>();
            // Only the active document is passed to BuildTable.
            doc.Add(commandData.Application.ActiveUIDocument.Document);
            List<ElementInfoCS> elements = new List<ElementInfoCS>();
            CollectElements(elements, te);
            DataTable dt = ed.BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, doc);
            ShowTmpTable(GetTmpTable(dt, true));
        }

        private void ShowTmpTable(DataTable dt)
        {
            // The width handler is detached so the widths that binding produces are not recorded.
            dataGridView.ColumnWidthChanged -= dataGridView_ColumnWidthChanged;
            // Binding to null first drops the old columns. Each assignment raises
            // DataSourceChanged, which sets column visibility.
            dataGridView.DataSource = null;
            dataGridView.DataSource = dt;
            // Saved widths are applied only to columns in the new table. The rest stay remembered
            // for later tables.
            foreach (var columnName in this.columnsWidths.Keys)
            {
                if(dataGridView.Columns.Contains(columnName))
                {
                    dataGridView.Columns[columnName].Width = this.columnsWidths[columnName];
                }
            }
            dataGridView.ColumnWidthChanged += dataGridView_ColumnWidthChanged;
        }

        /// <summary>
        /// Copies the columns named in selectedParameters that exist in table, in
        /// selectedParameters order and with the source types. With withData false the result is an
        /// empty table of the same shape, which the filters use. For example, selecting Mark, Size
        /// and the hidden id against a table without Size gives Mark and the id.
        /// </summary>
        private DataTable GetTmpTable(DataTable table, Boolean withData)
        {
            DataTable dt = new DataTable();
            foreach (string paramName in selectedParameters)
            {
                if (table.Columns.Contains(paramName))
                {
                    dt.Columns.Add(paramName, table.Columns[paramName].DataType);
                }
            }
            if (withData)
            {
                foreach (DataRow row in table.Rows)
                {
                    DataRow newRow = dt.NewRow();
                    foreach (DataColumn col in dt.Columns)
                    {
                        newRow[col] = row[col.ColumnName];
                    }
                    dt.Rows.Add(newRow);
                }
            }

            return dt;
        }

        private void AddSpecialColumns()
        {
            // Editing, selection and filtering all read the hidden element-info and editable-names
            // columns by name, so both must stay in the list.
            if (!selectedParameters.Contains(SystemGlobalParameters.AGAElementHid_ParameterName))
            {
                selectedParameters.Add(SystemGlobalParameters.AGAElementHid_ParameterName);
            }
            if (!selectedParameters.Contains(SystemGlobalParameters.AGAElementHIDParameters_ParameterName))
            {
                selectedParameters.Add(SystemGlobalParameters.AGAElementHIDParameters_ParameterName);
            }
        }

        /// <summary>
        /// Collects depth-first, with each node's element ahead of its children's. Nodes without an
        /// element are skipped, but their children are still visited.
        /// </summary>
        private void CollectElements(List<ElementInfoCS> elements, SystemTreeElement e)
        {
            if (e.Element != null)
            {
                elements.Add(new ElementInfoCS(e.Element, true));
            }
            foreach (SystemTreeElement child in e.Childs)
            {
                CollectElements(elements, child);
            }
        }

        private void dataGridView_DataSourceChanged(object sender, EventArgs e)
        {
            DataGridView dgv = (DataGridView)sender;
            foreach (DataGridViewColumn col in dgv.Columns)
            {
                // A column is shown only when it is among the selected parameters and not in
                // hiddenColumns.
                col.Visible = !hiddenColumns.Contains(col.Name) && selectedParameters.Contains(col.Name);
            }
        }

        private void changeValueToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The first selected cell seeds the value dialog. On OK every editable selected cell
            // gets the value, and each assignment raises CellValueChanged, which writes it to
            // Revit.
            if (this.dataGridView.SelectedCells.Count > 0)
            {
                FormGetValue fgv = new FormGetValue(Localization.GetString("globalCaptionChangeValue"), this.dataGridView.SelectedCells[0]);
                fgv.ShowDialog();
                if (fgv.DialogResult == DialogResult.OK)
                {
                    foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
                    {
                        if (!cell.ReadOnly)
                        {
                            cell.Value = fgv.ReturnValue;
                        }
                    }
                    buttonExcel.Focus();
                }
            }
        }

        private List<ParameterInfo> LoadSelectedParameters()
        {
            try
            {
                // Any failure, including a missing or unreadable file, returns null, which Init
                // treats as having no saved choice.
                return (List<ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), SystemGlobalParameters.SelectedParametersRadiatorsDataFile);
            }
            catch
            {
                return null;
            }
        }

        private void SaveSelectedParameters(List<ParameterInfo> selectedParameters)
        {
            try
            {
                // Errors are shown to the user instead of being thrown, so after a failed save the
                // in-memory column choice stays in use.
                ApplicationData.SerializeXml(selectedParameters, SystemGlobalParameters.SelectedParametersRadiatorsDataFile);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btSelectParameters_Click(object sender, EventArgs e)
        {
            // After the picker returns OK, the choice is saved and the table is rebuilt for the
            // selected node. The table is then cut back to the elements shown before, so an active
            // filter survives.
            SelectElementsForm info = new SelectElementsForm(allParameters, commonParameters, LoadSelectedParameters());
            info.ShowDialog();
            if (info.DialogResult == DialogResult.OK)
            {
                SaveSelectedParameters(info.SelectedParameters);
                selectedParameters = new List<string>(info.SelectedParameters.Select(x => x.Name));
                AddSpecialColumns();
                if (this.treeViewIn.SelectedNode != null)
                {
                    HashSet<ElementInfoCS> selectedElementsFromCurrentGridView = new HashSet<ElementInfoCS>();
                    foreach (DataGridViewRow dataGridViewRow in this.dataGridView.Rows)
                    {
                        // Rows are read only when the hidden element column is bound.
                        if (this.dataGridView.Columns.Contains(SystemGlobalParameters.AGAElementHid_ParameterName))
                        {
                            ElementInfoCS elementInfo = (ElementInfoCS)(dataGridViewRow.Cells[SystemGlobalParameters.AGAElementHid_ParameterName].Value);

                            selectedElementsFromCurrentGridView.Add(elementInfo);
                        }
                    }

                    treeViewIn_AfterSelect(treeViewIn, new TreeViewEventArgs(treeViewIn.SelectedNode));
                    // FilterRows passes each bound DataRow and keeps those whose element info is
                    // in the set taken above.
                    FilterRows(a => selectedElementsFromCurrentGridView.Contains((ElementInfoCS)((DataRow)a)[SystemGlobalParameters.AGAElementHid_ParameterName]));
                }
            }
        }

        private delegate bool ShowRow<T>(T x);

        /// <summary>
        /// Builds an empty table with the current column layout and copies in each bound row that
        /// showRow accepts. A null predicate keeps no rows.
        /// </summary>
        private void FilterRows(ShowRow<object> showRow)
        {
            DataTable dt = GetTmpTable((DataTable)dataGridView.DataSource, false);
            foreach (DataGridViewRow row in dataGridView.Rows)
			{
				DataRow dataRow = ((DataRowView)row.DataBoundItem).Row;
				if (showRow != null && showRow(dataRow))
				{
					DataRow newRow = dt.NewRow();
					foreach (DataColumn col in dt.Columns)
					{
						newRow[col.ColumnName] = dataRow[col.ColumnName];
					}
					dt.Rows.Add(newRow);
				}
			}
            ShowTmpTable(dt);
        }
		
		private void btOk_Click(object sender, EventArgs e)
		{
            // The result is set before closing so the caller can read it.
            this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void btExcel_Click(object sender, EventArgs e)
		{
			Export.Excel.ExportToExcel(dataGridView);
		}

		private void btDrawTable_Click(object sender, EventArgs e)
		{
			this.FindForm();
			// Adding rows is turned off so no blank new-row entry reaches the table format dialog,
			// which receives the grid and the command data.
			dataGridView.AllowUserToAddRows = false;
            DrawDataTable.TableDataFormatForm drawTableForm = new DrawDataTable.TableDataFormatForm(dataGridView, commandData);
			drawTableForm.ShowDialog();
		}

        private void copyToClipboardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The clipboard is cleared first, so it ends up empty when nothing is selected.
            Clipboard.Clear();
            if (this.dataGridView.SelectedCells.Count > 0)
            {
                Clipboard.SetDataObject(this.dataGridView.GetClipboardContent());
            }
        }

        private void selectColumnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Selects the cell of every row in the first visible column among the selected cells.
            // The SelectionChanged handler is detached meanwhile, so Revit's selection is not
            // rebuilt once per cell.
            DataGridViewColumn column = this.dataGridView.SelectedCells.Cast<DataGridViewCell>().Where(cell => cell.OwningColumn.Visible).Select(cell => cell.OwningColumn).Distinct().FirstOrDefault();
            if (column != null)
            {
                this.dataGridView.SelectionChanged -= dataGridView_SelectionChanged;

                foreach (DataGridViewRow row in this.dataGridView.Rows)
                {
                    row.Cells[column.Index].Selected = true;
                }
                this.dataGridView.SelectionChanged += dataGridView_SelectionChanged;
            }
        }

        private void filterBySelectedDataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            List<DataGridViewCell> cells = new List<DataGridViewCell>();
            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                cells.Add(cell);
            }
            FilterByCells(cells);
        }

        /// <summary>
        /// Keeps a row when, for every column in cells, it matches at least one value picked in
        /// that column. Values in one column are alternatives, and all columns must match. Picks
        /// A=1, A=2 and B=x keep rows where A is 1 or 2 and B is x.
        /// </summary>
        private void FilterByCells(List<DataGridViewCell> cells)
        {
            DataTable dt = GetTmpTable((DataTable)dataGridView.DataSource, false);
            Dictionary<int, bool> wasSelected = new Dictionary<int, bool>(cells.Count);
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                // The per-column flags are reset for each row.
                wasSelected.Clear();
                foreach (DataGridViewCell cell in cells)
                {
                    if (!wasSelected.ContainsKey(cell.ColumnIndex))
                    {
                        wasSelected.Add(cell.ColumnIndex, false);
                    }
                    if (row.Cells[cell.ColumnIndex].Value.Equals(cell.Value))
                    {
                        wasSelected[cell.ColumnIndex] = true;
                    }
                }
                bool areAllSelected = true;
                foreach (bool check in wasSelected.Values)
                {
                    if (!check)
                    {
                        areAllSelected = false;
                        break;
                    }
                }
                DataRow dataRow = ((DataRowView)row.DataBoundItem).Row;

                if (areAllSelected)
                {
                    DataRow newRow = dt.NewRow();
                    foreach (DataColumn col in dt.Columns)
                    {
                        newRow[col.ColumnName] = dataRow[col.ColumnName];
                    }
                    dt.Rows.Add(newRow);
                }
            }
            ShowTmpTable(dt);
        }

        private void removeAllFiltersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Rebuilding from the selected tree node brings back every row the node holds.
            TreeViewEventArgs tmpArg = new TreeViewEventArgs(this.treeViewIn.SelectedNode);
            treeViewIn_AfterSelect(sender, tmpArg);
        }

        private void distinctValuesInColumnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Lists the sorted distinct non-null values from visible rows for each visible
            // selected column. The columns fill one table side by side from the top, so shorter
            // lists leave blank cells below.
            IEnumerable<DataGridViewColumn> columns = this.dataGridView.SelectedCells.Cast<DataGridViewCell>().Where(cell => cell.OwningColumn.Visible).Select(cell => cell.OwningColumn).Distinct();
            DataTable table = new DataTable();
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                // Columns are added in grid order, not in selection order.
                if (columns.Contains(column))
                {
                    table.Columns.Add(column.Name, column.ValueType);
                }
            }

            foreach (DataGridViewColumn column in columns)
            {
                IEnumerable<object> distinctValuesOfColumn = this.dataGridView.Rows.Cast<DataGridViewRow>().Where(row => row.Visible && row.Cells[column.Index].Value != System.DBNull.Value).OrderBy(row => row.Cells[column.Index].Value).Select(row => row.Cells[column.Index].Value).Distinct();
                
                int displayRowNumber = 0;
                foreach (var value in distinctValuesOfColumn)
                {
                    DataRow dataRow;
                    if (displayRowNumber < table.Rows.Count)
                    {
                        dataRow = table.Rows[displayRowNumber];
                    }
                    else
                    {
                        dataRow = table.NewRow();
                        table.Rows.Add(dataRow);
                    }
                    dataRow[column.Name] = value;
                    displayRowNumber++;
                }
            }
            DistinctValuesForm form = new DistinctValuesForm(table);
            form.ShowDialog();
            if (form.DialogResult == DialogResult.OK)
            {
                List<DataGridViewCell> cellsToSelect = new List<DataGridViewCell>();
                // Each value picked in the dialog is matched to the first grid cell in the same
                // column that holds it. Those cells then drive FilterByCells.
                foreach (DataGridViewCell cell in form.SelectedCells)
                {
                    foreach (DataGridViewRow row in this.dataGridView.Rows)
                    {
                        if (cell.Value.Equals(row.Cells[cell.OwningColumn.Name].Value))
                        {
                            cellsToSelect.Add(row.Cells[cell.OwningColumn.Name]);
                            break;
                        }
                    }
                }
                FilterByCells(cellsToSelect);
            }
        }

        private void cmGrid_Opening(object sender, CancelEventArgs e)
        {
            // Select Column needs exactly one column in the selection. Change Value also needs
            // that column and every selected cell to be editable. With nothing selected, both stay
            // disabled.
            List<DataGridViewColumn> columns = GetSelectedColumns();
            this.menuItemChangeValue.Enabled = false;
            this.menuItemSelectColumn.Enabled = false;
            if (columns.Count == 1)
            {
                this.menuItemSelectColumn.Enabled = true;
                if (!columns[0].ReadOnly)
                {
                    this.menuItemChangeValue.Enabled = true;
                }
            }
            foreach(DataGridViewCell cell in this.dataGridView.SelectedCells)
            {
                if(cell.ReadOnly)
                {
                    this.menuItemChangeValue.Enabled = false;
                    break;
                }
            }
        }

        private List<DataGridViewColumn> GetSelectedColumns()
        {
            return this.dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(c => c.OwningColumn).Distinct().ToList();
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
			// Only the result is set; for a form shown with ShowDialog, this closes it.
			this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Position and size are shared by all instances of the form. They are saved on closing and
        /// reused by the next instance opened.
        /// </summary>
        private static Int32 locationX = 0;
        private static Int32 locationY = 0;
        private static Int32 height = 0;
        private static Int32 width = 0;

        private void BalancingForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            locationX = this.Location.X;
            locationY = this.Location.Y;
            height = this.Height;
            width = this.Width;
        }

        private void SetPosition()
        {
            // A saved X of 0 counts as no saved position, and the form opens at 100, 100 with its
            // designer size.
            if (locationX != 0)
            {
                this.Location = new System.Drawing.Point(locationX, locationY);
                this.Size = new System.Drawing.Size(width, height);
            }
            else
            {
                this.Location = new System.Drawing.Point(100, 100);
            }
        }

        private void BalancingFormForm_Load(object sender, EventArgs e)
        {
            SetPosition();
        }

        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            // A help request, such as F1, opens the component help.
            ConfigAppDomain.ShowHelp();
        }
    }
}
