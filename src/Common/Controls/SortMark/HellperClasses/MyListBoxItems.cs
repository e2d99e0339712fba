using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.HellperClasses
{
    /// <summary>
    /// A list of list box items, copied from or into a list box's items or selected items.
    /// </summary>
    public class MyListBoxItems : List<MyListBoxItem>
    {
        public MyListBoxItems()
        {
        }

        public MyListBoxItems(ListBox.ObjectCollection items)
        {
            AddItems(items);
        }

        public MyListBoxItems(ListBox.SelectedObjectCollection items)
        {
            AddItems(items);
        }

        private void AddItems(IEnumerable items)
        {
            foreach (object item in items)
            {
                if (item is MyListBoxItem)
                {
                    Add((MyListBoxItem)item);
                }
            }
        }

        /// <summary>
        /// Replaces the list box's items with these.
        /// </summary>
        public void ToListBoxItems(ListBox.ObjectCollection items)
        {
            items.Clear();
            foreach (MyListBoxItem item in this)
            {
                items.Add(item);
            }
        }

        /// <summary>
        /// Selects these items (those the list box holds) and nothing else.
        /// </summary>
        public void ToListBoxItems(ListBox.SelectedObjectCollection selectedItems)
        {
            selectedItems.Clear();
            foreach (MyListBoxItem item in this)
            {
                selectedItems.Add(item);
            }
        }
    }
}
