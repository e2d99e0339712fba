/*
 * A dual-list picker control. Items from AllItems that are not already in the selected list are
 * shown in the available list. Add and Remove, by button or by double-click, move the
 * multi-selected items between the two lists, and Move Up/Down reorder the selected list.
 * ItemsChanged is raised after an add or remove, and ItemsOrderChanged after a reorder. Button
 * enabled states are recomputed from the selection counts after each change, on load and on click.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.HellperClasses
{
    internal partial class MyListBoxCollector
    {
        public delegate void ItemsChangedEventHandler();
        public event ItemsChangedEventHandler ItemsChanged;
        public delegate void ItemsOrderChangedEventHandler();
        public event ItemsOrderChangedEventHandler ItemsOrderChanged;
        /// <summary>
        /// The full set of items on offer; the available list is this set minus whatever is already
        /// selected. If it is null, the available list stays empty.
        /// </summary>
        private MyListBoxItems m_allItems = new MyListBoxItems();

        public MyListBoxCollector()
        {
            InitializeComponent();
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MyListBoxItems AllItems
        {
            get { return m_allItems; }
            // The available list is rebuilt against the current selected list, so AllItems and
            // SelectedItems can be assigned in either order.
            set { m_allItems = value; RefreshAvailable(); }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MyListBoxItems SelectedItems
        {
            get { return new MyListBoxItems(ListBoxSelectedItems.Items); }
            set { value.ToListBoxItems(ListBoxSelectedItems.Items); RefreshAvailable(); RefreshButtonsSelected(); }
        }

        [DefaultValue(false)]
        public bool Sorted
        {
            get { return ListBoxSelectedItems.Sorted; }
            // The move buttons are hidden while the list is sorted, because the list box then sets
            // the order itself.
            set
            {
                ListBoxSelectedItems.Sorted = value;
                ButtonMoveDown.Visible = !ListBoxSelectedItems.Sorted;
                ButtonMoveUp.Visible = !ListBoxSelectedItems.Sorted;
            }
        }

        /// <summary>
        /// Membership is tested with ListBox Contains, so it relies on how MyListBoxItem compares
        /// for equality. If nothing is selected afterwards, the first available item is selected.
        /// </summary>
        private void RefreshAvailable()
        {
            ListBoxAvailableItems.Items.Clear();
            if (m_allItems != null)
            {
                foreach (MyListBoxItem item in m_allItems)
                {
                    if (!ListBoxSelectedItems.Items.Contains(item))
                    {
                        ListBoxAvailableItems.Items.Add(item);
                    }
                }
            }
            if (ListBoxAvailableItems.SelectedItems.Count == 0 && ListBoxAvailableItems.Items.Count > 0)
            {
                ListBoxAvailableItems.SelectedIndex = 0;
            }
            RefreshButtonsAvailable();
        }

        private void ItemsAdd()
        {
            // firstAdded ends as the index of the last selected available item, or the last index
            // if none is selected. After the move, that index is clamped to the shorter list.
            // Example: available [A,B,C,D] with B and C selected gives 2; the list becomes [A,D],
            // 2 is clamped to 1, and D is selected. An emptied list clamps to -1, which clears the
            // selection.
            int firstAdded = ListBoxAvailableItems.Items.Count - 1;
            foreach (MyListBoxItem item in ListBoxAvailableItems.SelectedItems)
            {
                firstAdded = ListBoxAvailableItems.Items.IndexOf(item);
            }
            // The snapshot is taken before any list changes, because SelectedItems shrinks as
            // items are removed.
            MyListBoxItems selectedItems = new MyListBoxItems(ListBoxAvailableItems.SelectedItems);
            // New items go right after the last selected entry, or at the end if none is selected,
            // and keep their own order. Example: [X,Y,Z] with Y selected gives 1, so B and C land
            // at 2 and 3, giving [X,Y,B,C,Z].
            int lastInserted = ListBoxSelectedItems.Items.Count - 1;
            foreach (MyListBoxItem item in ListBoxSelectedItems.SelectedItems)
            {
                lastInserted = ListBoxSelectedItems.Items.IndexOf(item);
            }
            foreach (MyListBoxItem item in selectedItems)
            {
                ListBoxSelectedItems.Items.Insert(lastInserted + 1, item);
                lastInserted = lastInserted + 1;
            }
            foreach (MyListBoxItem item in selectedItems)
            {
                ListBoxAvailableItems.Items.Remove(item);
            }
            selectedItems.ToListBoxItems(ListBoxSelectedItems.SelectedItems);
            if (firstAdded > ListBoxAvailableItems.Items.Count - 1)
            {
                firstAdded = ListBoxAvailableItems.Items.Count - 1;
            }
            ListBoxAvailableItems.SelectedItems.Clear();
            ListBoxAvailableItems.SelectedIndex = firstAdded;
            RefreshButtonsAvailable();
            RefreshButtonsSelected();
            if (ItemsChanged != null) ItemsChanged();
        }

        /// <summary>
        /// Works like ItemsAdd in reverse. Removed items are appended to the sorted available list,
        /// and the selection moves to the index of the last removed item, clamped to the new last
        /// index.
        /// </summary>
        private void ItemsRemove()
        {
            int firstRemoved = ListBoxSelectedItems.Items.Count - 1;
            foreach (MyListBoxItem item in ListBoxSelectedItems.SelectedItems)
            {
                firstRemoved = ListBoxSelectedItems.Items.IndexOf(item);
            }
            MyListBoxItems selectedItems = new MyListBoxItems(ListBoxSelectedItems.SelectedItems);
            foreach (MyListBoxItem item in selectedItems)
            {
                ListBoxAvailableItems.Items.Add(item);
            }
            foreach (MyListBoxItem item in selectedItems)
            {
                ListBoxSelectedItems.Items.Remove(item);
            }
            selectedItems.ToListBoxItems(ListBoxAvailableItems.SelectedItems);
            if (firstRemoved > ListBoxSelectedItems.Items.Count - 1)
            {
                firstRemoved = ListBoxSelectedItems.Items.Count - 1;
            }
            ListBoxSelectedItems.SelectedItems.Clear();
            ListBoxSelectedItems.SelectedIndex = firstRemoved;
            RefreshButtonsAvailable();
            RefreshButtonsSelected();
            if (ItemsChanged != null) ItemsChanged();
        }

        private void ItemsMoveUp()
        {
            MyListBoxItems selectedItems = new MyListBoxItems(ListBoxSelectedItems.SelectedItems);
            // Top to bottom, the i-th selected item moves only if itemPos - i > 0, meaning a free
            // slot exists above the i selected items already packed at the top. Example: [A,B,C,D]
            // with A and C selected: A at 0 stays, and C at 2 gives 1 > 0, so it moves to 1,
            // giving [A,C,B,D].
            for (int i = 0, n = ListBoxSelectedItems.SelectedItems.Count; i <= n - 1; i++)
            {
                MyListBoxItem item = selectedItems[i];
                int itemPos = ListBoxSelectedItems.Items.IndexOf(item);
                if (itemPos - i > 0)
                {
                    ListBoxSelectedItems.Items.Remove(item);
                    ListBoxSelectedItems.Items.Insert(itemPos - 1, item);
                }
            }
            selectedItems.ToListBoxItems(ListBoxSelectedItems.SelectedItems);
            RefreshButtonsSelected();
            if (ItemsOrderChanged != null)
                ItemsOrderChanged();
        }

        private void ItemsMoveDown()
        {
            MyListBoxItems selectedItems = new MyListBoxItems(ListBoxSelectedItems.SelectedItems);
            // Bottom to top, an item moves only if its position plus the number of selected items
            // after it stays below the last index. Example: [A,B,C,D] with B and D selected: D
            // gives 3+0, not below 3, so it stays; B gives 1+1 = 2, so it moves to 2, giving
            // [A,C,B,D].
            for (int i = ListBoxSelectedItems.SelectedItems.Count - 1; i >= 0; i += -1)
            {
                MyListBoxItem item = selectedItems[i];
                int itemPos = ListBoxSelectedItems.Items.IndexOf(item);
                if (itemPos + ListBoxSelectedItems.SelectedItems.Count - 1 - i < ListBoxSelectedItems.Items.Count - 1)
                {
                    ListBoxSelectedItems.Items.Remove(item);
                    ListBoxSelectedItems.Items.Insert(itemPos + 1, item);
                }
            }
            selectedItems.ToListBoxItems(ListBoxSelectedItems.SelectedItems);
            RefreshButtonsSelected();
            if (ItemsOrderChanged != null) ItemsOrderChanged();
        }

        /// <summary>
        /// Add needs at least one selected available item; Remove and both move buttons need a
        /// selection in the selected list.
        /// </summary>
        private void RefreshButtonsAvailable()
        {
            ButtonAdd.Enabled = ListBoxAvailableItems.SelectedItems.Count > 0;
        }

        private void RefreshButtonsSelected()
        {
            ButtonRemove.Enabled = ListBoxSelectedItems.SelectedItems.Count > 0;
            ButtonMoveUp.Enabled = ListBoxSelectedItems.SelectedItems.Count > 0;
            ButtonMoveDown.Enabled = ListBoxSelectedItems.SelectedItems.Count > 0;
        }

        private void ButtonMoveUp_Click(object sender, EventArgs e)
        {
            ItemsMoveUp();
        }

        private void ButtonMoveDown_Click(object sender, EventArgs e)
        {
            ItemsMoveDown();
        }

        private void ButtonAdd_Click(object sender, EventArgs e)
        {
            ItemsAdd();
        }

        private void ButtonRemove_Click(object sender, EventArgs e)
        {
            ItemsRemove();
        }

        private void MyListBoxCollector_Load(object sender, EventArgs e)
        {
            RefreshButtonsAvailable();
            RefreshButtonsSelected();
        }

        /// <summary>
        /// A click can change the selection, so only the button states are refreshed here; a
        /// double-click performs the move.
        /// </summary>
        private void ListBoxAvailableItems_Click(object sender, EventArgs e)
        {
            RefreshButtonsAvailable();
        }

        private void ListBoxSelectedItems_Click(object sender, EventArgs e)
        {
            RefreshButtonsSelected();
        }

        private void ListBoxAvailableItems_DoubleClick(object sender, EventArgs e)
        {
            ItemsAdd();
        }

        private void ListBoxSelectedItems_DoubleClick(object sender, EventArgs e)
        {
            ItemsRemove();
        }
    }
}
