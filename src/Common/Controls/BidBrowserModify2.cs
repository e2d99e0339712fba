using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2.Controllers;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    /// <summary>
    /// The browser held by ElementBrowserModify2: a BidBrowser whose controller can be swapped by
    /// its owner, which reports tree selections to a sort and filter controller, and which takes
    /// rows added to or removed from its table while it is shown.
    /// </summary>
    public class BidBrowserModify2 : BidBrowser
    {
        public delegate void ListOfObjectsEventHandler(object sender, ListOfObjectsEventArgs e);

        /// <summary>
        /// Raised with the selected tree node after the grid shows the node's rows.
        /// </summary>
        public event ListOfObjectsEventHandler SetRowFilterEvent;

        /// <summary>
        /// Raised after the grouping configuration was accepted, after AfterConfigure.
        /// </summary>
        public event EventHandler AfterConfigureParameter;

        public ParameterDataManager ParameterData;

        /// <summary>
        /// The controller whose grouping file this browser reads. It is handed to the base browser
        /// by the next Init.
        /// </summary>
        public BidBrowserControler _controler { get; set; }

        public TreeView treeView { get { return TreeView; } }

        public BidBrowserModify2()
        {
            TreeView.AfterSelect += TreeView_AfterSelect;
            AfterConfigure += BidBrowserModify2_AfterConfigure;
        }

        public new void Init(ExternalCommandData commandData, DataTable dataTable, BidBrowserControler controler)
        {
            _controler = controler;
            base.Init(commandData, dataTable, controler);
        }

        public new void Init(ExternalCommandData commandData, DataTable dataTable, List<String> visibleColumns, BidBrowserControler controler)
        {
            _controler = controler;
            base.Init(commandData, dataTable, visibleColumns, controler);
        }

        public new void Init(ExternalCommandData commandData, DataTable dataTable, List<String> visibleColumns, BidBrowserControler controler, List<ElementInfoCS> elements, List<Autodesk.Revit.DB.Document> allDocuments)
        {
            _controler = controler;
            base.Init(commandData, dataTable, visibleColumns, controler, elements, allDocuments);
        }

        /// <summary>
        /// The element field groups the controller's saved grouping needs; Common is always one of
        /// them. A grouping that names only fields gets the groups of those fields.
        /// </summary>
        public ElementInfoCS.ElementFieldGroups GetSelectedGroups()
        {
            ElementInfoCS.ElementFieldGroups groups = ElementInfoCS.ElementFieldGroups.Common;
            if (_controler == null)
            {
                return groups;
            }
            ElementFilter filter;
            ElementFilterSelected filterSelected;
            _controler.GetFilter(out filter, out filterSelected);
            if (filterSelected == null || filterSelected.Groups == null)
            {
                return groups;
            }
            foreach (string group in filterSelected.Groups)
            {
                switch (group)
                {
                    case "Architectural": groups |= ElementInfoCS.ElementFieldGroups.Architectural; break;
                    case "Host": groups |= ElementInfoCS.ElementFieldGroups.Host; break;
                    case "Mechanical": groups |= ElementInfoCS.ElementFieldGroups.Mechanical; break;
                    case "Costs": groups |= ElementInfoCS.ElementFieldGroups.Cost; break;
                    case "Assembly": groups |= ElementInfoCS.ElementFieldGroups.Assembly; break;
                }
            }
            if (filterSelected.Groups.Count == 0 && filterSelected.Fields != null && filterSelected.Fields.Count > 0)
            {
                groups |= GroupUtils.GetAgregattedGroupsFromFields(filterSelected, filter);
            }
            return groups;
        }

        /// <summary>
        /// Keeps the shown rows for which showRow returns true, judged on the grid rows.
        /// </summary>
        public void FilterRows(Func<DataGridViewRow, bool> showRow)
        {
            Dictionary<DataRow, DataGridViewRow> gridRows = new Dictionary<DataRow, DataGridViewRow>();
            foreach (DataGridViewRow row in DataGridView.Rows)
            {
                DataRowView view = row.DataBoundItem as DataRowView;
                if (view != null)
                {
                    gridRows[view.Row] = row;
                }
            }
            FilterRows(o =>
            {
                DataGridViewRow row;
                return o is DataRow && gridRows.TryGetValue((DataRow)o, out row) && showRow(row);
            });
        }

        /// <summary>
        /// Rebuilds the tree after rows were added to the table, keeping the selected node when it
        /// is still there.
        /// </summary>
        public void AddNewDataRowentryToTreeView()
        {
            TreeNode selected = TreeView.SelectedNode;
            if (selected != null && selected.Parent != null)
            {
                UpdateTree(selected);
            }
            else
            {
                UpdateTree();
            }
        }

        /// <summary>
        /// Removes the rows of the given element ids from the table, then rebuilds the tree.
        /// </summary>
        public void RemoveElementsFromDataTableTreeView(HashSet<int> elementIds)
        {
            if (DataTable == null || !DataTable.Columns.Contains("AGAElementHid"))
            {
                return;
            }
            List<DataRow> rows = new List<DataRow>();
            foreach (DataRow row in DataTable.Rows)
            {
                if (row.RowState == DataRowState.Deleted || row.RowState == DataRowState.Detached)
                {
                    continue;
                }
                ElementInfoCS elementInfo = row["AGAElementHid"] as ElementInfoCS;
                Autodesk.Revit.DB.Element element = elementInfo != null ? elementInfo.Element : row["AGAElementHid"] as Autodesk.Revit.DB.Element;
                if (element != null && element.Id != null && elementIds.Contains(element.Id.IntegerValue))
                {
                    rows.Add(row);
                }
            }
            foreach (DataRow row in rows)
            {
                row.Delete();
            }
            if (rows.Count > 0)
            {
                AddNewDataRowentryToTreeView();
            }
        }

        private void TreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (SetRowFilterEvent != null && !DataSettingsStarted && !(e.Node.Tag is TreeViewNodeCommands))
            {
                SetRowFilterEvent(this, new ListOfObjectsEventArgs(e.Node));
            }
        }

        private void BidBrowserModify2_AfterConfigure(object sender, EventArgs e)
        {
            if (AfterConfigureParameter != null)
            {
                AfterConfigureParameter(sender, e);
            }
        }
    }
}
