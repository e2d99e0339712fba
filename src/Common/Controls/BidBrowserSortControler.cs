/*
 * Builds a filter description from a DataGridView: each visible column becomes a field holding the
 * column's name and header text, and the columns that own the currently selected cells become the
 * selected fields. The grid must be passed to the one-argument constructor before GetFilter is
 * called, because the parameterless constructor leaves it null.
 */
using System;
using System.Collections.Generic;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    public class BidBrowserSortControler : ElementInfoControler
    {
        DataGridView _dataGridView;

        public BidBrowserSortControler()
        {

        }

        public BidBrowserSortControler(DataGridView dataGridView)
        {
            _dataGridView = dataGridView;
        }

        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            filter = new ElementFilter();
            filter.Fields = new List<Field>();
            // Every filter built here carries the same serialization name, whatever columns it
            // holds.
            filter.SerializationName = "_BidBrowserSortControler.xml";
            foreach (DataGridViewColumn col in _dataGridView.Columns)
            {
                if (col.Visible)
                {
                    Field f = new Field();
                    f.Name = col.Name;
                    f.Caption = col.HeaderText;
                    filter.Fields.Add(f);
                }
            }

            filterSelected = new ElementFilterSelected();
            filterSelected.Fields = new List<string>();
            // Groups is created empty and nothing fills it in this method.
            filterSelected.Groups = new List<string>();

            foreach (DataGridViewCell cell in _dataGridView.SelectedCells)
	        {
                // A column with several selected cells is listed once, in the order the grid
                // enumerates SelectedCells.
                if (!filterSelected.Fields.Contains(cell.OwningColumn.Name))
                {
                    filterSelected.Fields.Add(cell.OwningColumn.Name);
                }
	        }

        }
    }
}
