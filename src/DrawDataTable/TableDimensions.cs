using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.DrawDataTable
{
    /// <summary>
    /// The measured size of a table, as FindColumnsWidths works it out: the table width and height in
    /// display units, the column widths without padding (the text note widths) and with padding (the
    /// cell widths), the row heights, the row heights of the first part when the table is split,
    /// that part's height, the font sizes and paddings, and the (wrapped) cell texts.
    /// </summary>
    class TableDimensions
    {
        public double tableWidth;
        public List<double> dimensionsWidthArray;
        public List<double> cellsWidthArray;
        public double tableHeight;
        public List<double> tableHeightArray;
        public List<double> firstPartHeightArray;
        public double bottomHeight;
        public FontParameters fontParameters;
        public List<List<string>> data;

        public TableDimensions(double tableWidth, List<double> dimensionsWidthArray, List<double> cellsWidthArray, double tableHeight,
            List<double> tableHeightArray, List<double> firstPartHeightArray, double bottomHeight, FontParameters fontParameters, List<List<string>> data)
        {
            this.tableWidth = tableWidth;
            this.dimensionsWidthArray = dimensionsWidthArray;
            this.cellsWidthArray = cellsWidthArray;
            this.tableHeight = tableHeight;
            this.tableHeightArray = tableHeightArray;
            this.firstPartHeightArray = firstPartHeightArray;
            this.bottomHeight = bottomHeight;
            this.fontParameters = fontParameters;
            this.data = data;
        }
    }
}
