/*
 * Each Init overload sets the scope (a category set, a family set or one category) and calls Fill.
 * Fill takes the types from CollectTypes, which applies the scope, the parameter rules and the
 * search filter, then rebuilds the tree and the table and refills the list through FillTypesList.
 * FillTypesList runs again when a tree node is chosen or ShowAllFamilySymbols changes, and every
 * list item carries a type id for the callers' handlers and DragDropEvent. The assembly list is
 * filled only by FillDataTableAssembliesForReplaceFiltered. The rule and filter setters each
 * trigger a full rebuild.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertWindowCS;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    /// <summary>
    /// Browser of the project's family types: a tree of categories, families and types on the left,
    /// the types of the node chosen in the tree on the right (every item tagged with the type's id),
    /// and, for window assemblies, a second list of the assembly types found by the family search.
    /// </summary>
    public partial class CategoryBrowserControl1 : UserControl
    {
        /// <summary>
        /// Until an Init overload sets this, Fill and FillTypesList return at once, and the
        /// Document property dereferences it.
        /// </summary>
        private ExternalCommandData _commandData;
        // The categories and families the browser was opened for.
        private HashSet<ElementId> _categoryIds = new HashSet<ElementId>();
        /// <summary>
        /// When non-null, CollectTypes matches on these family ids instead of _categoryIds; the
        /// category overloads of Init set it back to null.
        /// </summary>
        private HashSet<ElementId> _familyIds;
        // The family search result: family ids or type ids; null shows everything.
        private HashSet<ElementId> _filteredIds;
        /// <summary>
        /// Rules only accumulate: each Exclude/Include call appends one and nothing here removes
        /// them, so all of them apply in every later Fill.
        /// </summary>
        private List<ParameterRule> _rules = new List<ParameterRule>();
        /// <summary>
        /// Set only by the two single-category Init overloads; the other overloads leave it as it
        /// was.
        /// </summary>
        private ElementId _initialTypeId;
        /// <summary>
        /// Even when true, the assembly column appears only if at least one listed type resolves to
        /// an assembly name.
        /// </summary>
        private bool _typeImagesWithAssemblies = true;
        private bool _showAllFamilySymbols;
        /// <summary>
        /// Fill replaces this with a new table each time, so a table assigned through the setter
        /// lasts only until the next rebuild.
        /// </summary>
        private DataTable _dataTable;

        /// <summary>Raised when a type of the list is dragged out of the browser, to be placed in the model.</summary>
        public event EventHandler DragDropEvent;

        /// <summary>
        /// A category-scoped test on a built-in parameter: with Include true a type must match
        /// Value to be kept, with false a type that matches is dropped.
        /// </summary>
        private class ParameterRule
        {
            public ElementId CategoryId;
            public BuiltInParameter Parameter;
            public StorageType StorageType;
            public object Value;
            public bool Include;
        }

        public CategoryBrowserControl1()
        {
            InitializeComponent();
            if (!this.DesignMode)
            {
                Ac.Mui.Localization.SetControlsText(this);
            }
        }

        /// <summary>The types the browser lists: Category, Family, Type and Id columns.</summary>
        public DataTable DataTable
        {
            get { return _dataTable; }
            set { _dataTable = value; }
        }

        /// <summary>With true the list shows every type of the browser, whatever is chosen in the tree.</summary>
        public bool ShowAllFamilySymbols
        {
            get { return _showAllFamilySymbols; }
            // Before Init the flag is only stored; it takes effect at the first FillTypesList that
            // Fill runs.
            set
            {
                _showAllFamilySymbols = value;
                if (_commandData != null)
                {
                    FillTypesList();
                }
            }
        }

        /// <summary>The families of the given categories.</summary>
        public void Init(ExternalCommandData commandData, HashSet<ElementId> categoryIds)
        {
            _commandData = commandData;
            // Copies the caller's set, so later changes to it do not reach the browser; a null set
            // gives an empty scope, which lists no types.
            _categoryIds = new HashSet<ElementId>(categoryIds ?? new HashSet<ElementId>());
            _familyIds = null;
            Fill();
        }

        /// <summary>Only the given families.</summary>
        public void Init(ExternalCommandData commandData, HashSet<ElementId> familyIds, bool onlyTheseFamilies)
        {
            _commandData = commandData;
            // _categoryIds is cleared, but CollectTypes does not read it while _familyIds is
            // non-null.
            _familyIds = new HashSet<ElementId>(familyIds ?? new HashSet<ElementId>());
            _categoryIds = new HashSet<ElementId>();
            Fill();
        }

        /// <summary>The families of one category; the type of the first initial element is chosen.</summary>
        public void Init(ExternalCommandData commandData, ElementId categoryId, List<Element> initialElements)
        {
            _commandData = commandData;
            _categoryIds = new HashSet<ElementId> { categoryId };
            _familyIds = null;
            // Only FamilyInstance elements count; if the list holds none, no tree node is
            // preselected.
            FamilyInstance first = initialElements == null ? null : initialElements.OfType<FamilyInstance>().FirstOrDefault();
            _initialTypeId = first == null ? null : first.GetTypeId();
            Fill();
        }

        /// <summary>The families of one category, and with assemblies the list of assembly types.</summary>
        public void Init(ExternalCommandData commandData, ElementId categoryId, List<int> selectedElementsIds, bool assemblies)
        {
            _commandData = commandData;
            _categoryIds = new HashSet<ElementId> { categoryId };
            _familyIds = null;
            _initialTypeId = null;
            if (selectedElementsIds != null && selectedElementsIds.Count > 0)
            {
                // Only the first id is used; a missing element or one that is not a FamilyInstance
                // gives no preselection.
                FamilyInstance first = Document.GetElement(new ElementId(selectedElementsIds[0])) as FamilyInstance;
                _initialTypeId = first == null ? null : first.GetTypeId();
            }
            Fill();
            // Shown after Fill; the list stays empty until
            // FillDataTableAssembliesForReplaceFiltered fills it.
            if (assemblies)
            {
                AssemblyWindowVisible();
            }
        }

        /// <summary>
        /// Each call adds another subscription, so registering the same handler twice runs it
        /// twice.
        /// </summary>
        public void selectedItemChangedCallBack(EventHandler handler)
        {
            familyTypesListView.SelectedIndexChanged += handler;
        }

        public void treeAfterSelectCallBack(EventHandler handler)
        {
            // Wrapped because AfterSelect is a TreeViewEventHandler. It was attached after
            // familyTreeView_AfterSelect in InitializeComponent, so by the time the handler runs
            // the list has already been refilled for the new node.
            familyTreeView.AfterSelect += (s, e) => handler(s, e);
        }

        public void AssemblySelectionChangedCallback(EventHandler handler)
        {
            assemblyListView.SelectedIndexChanged += handler;
        }

        public void selectedItemAssemblyChangedCallBack(EventHandler handler)
        {
            assemblyListView.SelectedIndexChanged += handler;
        }

        /// <summary>With true (the default) each type shows the assembly type it is linked to.</summary>
        public void changeTypeImagesWithAssemblies(bool show)
        {
            // Takes effect at the next FillTypesList; nothing is refreshed here.
            _typeImagesWithAssemblies = show;
        }

        public void AssemblyWindowVisible()
        {
            assemblyListView.Visible = true;
        }

        /// <summary>
        /// Drops the types of catId whose built-in parameter, on the type or else its family,
        /// equals parameterValue; other categories are unaffected.
        /// </summary>
        public void ExcludeCategoryFamilyHavingBuiltinParameter(ElementId catId, BuiltInParameter parameter, StorageType st, object parameterValue)
        {
            _rules.Add(new ParameterRule { CategoryId = catId, Parameter = parameter, StorageType = st, Value = parameterValue, Include = false });
            Fill();
        }

        /// <summary>
        /// Keeps only the types of catId whose parameter equals parameterValue; a type without the
        /// parameter is dropped.
        /// </summary>
        public void IncludeOnlyCategoryFamilyHavingBuiltinParameter(ElementId catId, BuiltInParameter parameter, StorageType st, object parameterValue)
        {
            _rules.Add(new ParameterRule { CategoryId = catId, Parameter = parameter, StorageType = st, Value = parameterValue, Include = true });
            Fill();
        }

        /// <summary>Shows only the families (or types) found by the family search.</summary>
        public void SetFilteredFamilies(HashSet<ElementId> filteredFamilies)
        {
            // The set is kept without copying, and null shows everything again.
            _filteredIds = filteredFamilies;
            Fill();
        }

        /// <summary>Lists the assembly types of the families (or the types) found by the assembly search.</summary>
        public void FillDataTableAssembliesForReplaceFiltered(HashSet<ElementId> foundIds)
        {
            // Items are cleared even when foundIds is null, which leaves the list empty;
            // Begin/EndUpdate make it redraw once.
            assemblyListView.BeginUpdate();
            assemblyListView.Items.Clear();
            if (foundIds != null && _commandData != null)
            {
                foreach (ElementId id in foundIds)
                {
                    Element element = Document.GetElement(id);
                    // A family expands to all its types, a type stands for itself, and any other
                    // or missing element adds nothing. Nothing removes duplicates: a family with 3
                    // types plus one of those types gives 4 rows.
                    IEnumerable<FamilySymbol> symbols = element is Family ? (element as Family).Symbols.Cast<FamilySymbol>()
                        : element is FamilySymbol ? new[] { (FamilySymbol)element } : new FamilySymbol[0];
                    foreach (FamilySymbol fs in symbols)
                    {
                        ListViewItem item = new ListViewItem(new[] { fs.Name, fs.Family.Name });
                        item.Tag = fs.Id;
                        assemblyListView.Items.Add(item);
                    }
                }
            }
            assemblyListView.EndUpdate();
        }

        public void setSplitterDistance(int distance)
        {
            try
            {
                // Zero or negative values are ignored, and a value the SplitContainer rejects
                // throws inside the try, so the old distance stays.
                if (distance > 0)
                {
                    splitContainer.SplitterDistance = distance;
                }
            }
            catch { }
        }

        public int getSplitterDistance()
        {
            return splitContainer.SplitterDistance;
        }

        private Document Document
        {
            // Read on every access, so it follows whichever document is active at that moment.
            get { return _commandData.Application.ActiveUIDocument.Document; }
        }

        /// <summary>The families shown: those given, or those with types in the given categories.</summary>
        private List<FamilySymbol> CollectTypes()
        {
            List<FamilySymbol> types = new List<FamilySymbol>();
            foreach (FamilySymbol fs in new FilteredElementCollector(Document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>())
            {
                // Types without a family or category are skipped, since the tree needs both
                // levels.
                if (fs.Family == null || fs.Category == null)
                {
                    continue;
                }
                bool wanted = _familyIds != null ? _familyIds.Contains(fs.Family.Id) : _categoryIds.Contains(fs.Category.Id);
                if (!wanted || !PassesRules(fs))
                {
                    continue;
                }
                // A type passes if its family id or its own id is in the set, so one set can mix
                // the two.
                if (_filteredIds != null && !_filteredIds.Contains(fs.Family.Id) && !_filteredIds.Contains(fs.Id))
                {
                    continue;
                }
                types.Add(fs);
            }
            // This order sets the tree and the table order, because GroupBy in Fill keeps the
            // order in which groups first appear.
            return types.OrderBy(t => t.Category.Name).ThenBy(t => t.Family.Name).ThenBy(t => t.Name).ToList();
        }

        private bool PassesRules(FamilySymbol fs)
        {
            foreach (ParameterRule rule in _rules.Where(r => r.CategoryId == fs.Category.Id))
            {
                // The type's own parameter is preferred; the family's is read only when the type
                // has none.
                Parameter p = fs.get_Parameter(rule.Parameter) ?? fs.Family.get_Parameter(rule.Parameter);
                bool has = p != null && HasValue(p, rule);
                // Include rule, parameter missing: has=false ≠ true, so the type is dropped.
                // Exclude rule, value matches: has=true ≠ false, dropped. With no rules for the
                // category the type passes.
                if (has != rule.Include)
                {
                    return false;
                }
            }
            return true;
        }

        private static bool HasValue(Parameter p, ParameterRule rule)
        {
            switch (rule.StorageType)
            {
                // Convert throws on a Value it cannot convert; doubles compare within 1e-9; an
                // ElementId rule needs an ElementId Value for Equals to match, and every other
                // storage type compares as text.
                case StorageType.Integer: return p.AsInteger() == Convert.ToInt32(rule.Value);
                case StorageType.Double: return Math.Abs(p.AsDouble() - Convert.ToDouble(rule.Value)) < 1e-9;
                case StorageType.ElementId: return p.AsElementId() != null && p.AsElementId().Equals(rule.Value);
                default: return p.AsString() == Convert.ToString(rule.Value);
            }
        }

        /// <summary>Rebuilds the tree (category, family, type) and the table.</summary>
        private void Fill()
        {
            if (_commandData == null)
            {
                return;
            }
            List<FamilySymbol> types = CollectTypes();

            DataTable table = new DataTable("Types");
            table.Columns.Add("Category", typeof(string));
            table.Columns.Add("Family", typeof(string));
            table.Columns.Add("Type", typeof(string));
            // Holds the type's IntegerValue, not the ElementId object.
            table.Columns.Add("Id", typeof(int));

            familyTreeView.BeginUpdate();
            familyTreeView.Nodes.Clear();
            TreeNode toSelect = null;
            foreach (var byCategory in types.GroupBy(t => t.Category.Id))
            {
                Category category = byCategory.First().Category;
                TreeNode categoryNode = familyTreeView.Nodes.Add(category.Name);
                // Tag depth marks the level: category nodes carry only the category id, family
                // nodes add the family id, type nodes add the type id. FillTypesList reads a null
                // FamilyId as a category node.
                categoryNode.Tag = new TreeNodeTagInfo(category.Id, null, null, null);
                foreach (var byFamily in byCategory.GroupBy(t => t.Family.Id))
                {
                    Family family = byFamily.First().Family;
                    TreeNode familyNode = categoryNode.Nodes.Add(family.Name);
                    familyNode.Tag = new TreeNodeTagInfo(category.Id, family.Id, null, null);
                    foreach (FamilySymbol fs in byFamily)
                    {
                        TreeNode typeNode = familyNode.Nodes.Add(fs.Name);
                        typeNode.Tag = new TreeNodeTagInfo(category.Id, family.Id, fs.Id, null);
                        table.Rows.Add(category.Name, family.Name, fs.Name, fs.Id.IntegerValue);
                        if (_initialTypeId != null && fs.Id == _initialTypeId)
                        {
                            toSelect = typeNode;
                        }
                    }
                }
                categoryNode.Expand();
            }
            familyTreeView.EndUpdate();
            // Nodes.Clear removed the old selection, so unless toSelect is set the call below
            // lists every type.
            _dataTable = table;

            if (toSelect != null)
            {
                familyTreeView.SelectedNode = toSelect;
            }
            FillTypesList();
        }

        private void familyTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            FillTypesList();
        }

        /// <summary>The list shows the types under the tree's chosen node (all types when nothing is chosen or ShowAllFamilySymbols).</summary>
        private void FillTypesList()
        {
            if (_commandData == null)
            {
                return;
            }
            // A null node or tag lists everything; a type node has FamilyId set, so its whole
            // family is listed and that type is then selected.
            TreeNode node = familyTreeView.SelectedNode;
            TreeNodeTagInfo info = node == null ? null : node.Tag as TreeNodeTagInfo;
            ElementId chosenType = info == null ? null : info.TypeId;
            List<TreeNode> typeNodes = new List<TreeNode>();
            foreach (TreeNode categoryNode in familyTreeView.Nodes)
            {
                foreach (TreeNode familyNode in categoryNode.Nodes)
                {
                    foreach (TreeNode typeNode in familyNode.Nodes)
                    {
                        TreeNodeTagInfo t = (TreeNodeTagInfo)typeNode.Tag;
                        // Example: a chosen category node (FamilyId null) keeps the types with its
                        // CategoryId; a chosen family or type node keeps all types of that family.
                        bool under = _showAllFamilySymbols || info == null
                            || (info.FamilyId == null && t.CategoryId == info.CategoryId)
                            || (info.FamilyId != null && t.FamilyId == info.FamilyId);
                        if (under)
                        {
                            typeNodes.Add(typeNode);
                        }
                    }
                }
            }

            // Width 0 hides the column when no listed type has an assembly, so the column shows
            // only where it has content.
            bool showAssemblies = _typeImagesWithAssemblies && typeNodes.Any(n => AssemblyName((TreeNodeTagInfo)n.Tag) != null);
            columnHeaderAssembly.Width = showAssemblies ? 120 : 0;
            familyTypesListView.BeginUpdate();
            familyTypesListView.Items.Clear();
            foreach (TreeNode typeNode in typeNodes)
            {
                TreeNodeTagInfo t = (TreeNodeTagInfo)typeNode.Tag;
                string assembly = showAssemblies ? AssemblyName(t) ?? string.Empty : string.Empty;
                // The parent node of a type node is its family node, so this column holds the
                // family name.
                ListViewItem item = new ListViewItem(new[] { typeNode.Text, typeNode.Parent.Text, assembly });
                item.Tag = t.TypeId;
                familyTypesListView.Items.Add(item);
            }
            familyTypesListView.EndUpdate();
            // Only a chosen type node gives a type to reselect; category and family nodes leave
            // the list unselected.
            if (chosenType != null)
            {
                foreach (ListViewItem item in familyTypesListView.Items)
                {
                    if ((ElementId)item.Tag == chosenType)
                    {
                        item.Selected = true;
                    }
                }
            }
        }

        /// <summary>The name of the assembly type a window type points to, or null.</summary>
        private string AssemblyName(TreeNodeTagInfo info)
        {
            // Returns null if the type is gone, lacks the parameter, the parameter does not hold
            // an element id, or the id points to no element.
            Element type = Document.GetElement(info.TypeId);
            Parameter p = type == null ? null : type.get_Parameter(WindowsAssemblyName.AssemblyParameterName);
            if (p == null || p.StorageType != StorageType.ElementId || p.AsElementId() == null)
            {
                return null;
            }
            Element assembly = Document.GetElement(p.AsElementId());
            return assembly == null ? null : assembly.Name;
        }

        /// <summary>Dragging a type out of the list chooses it and hands it to the caller for placing.</summary>
        private void familyTypesListView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            ListViewItem item = e.Item as ListViewItem;
            if (item == null)
            {
                return;
            }
            // Selects the dragged item first because the event carries no data and receivers read
            // the selection; with MultiSelect off this replaces any earlier choice.
            item.Selected = true;
            if (DragDropEvent != null)
            {
                DragDropEvent(this, EventArgs.Empty);
            }
        }
    }
}
