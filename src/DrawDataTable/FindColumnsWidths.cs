/*
 * Computes the size of a drawn table from its text, where row 0 is the header, the last row is the
 * footer and the rows between are the body. For each column it measures those three parts with
 * fonts built from three Revit text types. Where the column settings allow, it inserts line breaks
 * into long cells and headers, then takes the widest result as the column width. Every column gets
 * the same padding, derived from the font sizes. Row heights come from the font size, the row
 * height factor and whether a cell holds a line break. The caller's data list is changed in place
 * and also returned inside the TableDimensions, together with the widths, heights and font
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;



using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Web;
using System.Drawing;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Autodesk.Revit.ApplicationServices;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.DrawDataTable
{
    class FindColumnsWidths
    {
        #region SizeTable

        /// <summary>
        /// Needs at least two rows of equal length and one formatting entry per column: with a
        /// single row the body width list stays empty and Max throws. A rowHeightFactor that fails
        /// to parse leaves the factor at 0, which gives body and footer rows zero height.
        /// </summary>
        public static TableDimensions calculateTableDimmensions(Document document, Graphics datagridGraphics, List<List<string>> data, TableTextTypes tableTextTypes, string rowHeightFactor, int rowsNumber, bool divide, List<DataFormattingSettings> formatingContent)
        {
            // This is the same list object as data, not a copy, so the header height check further
            // down sees headers wrapped during measurement.
            List<List<string>> sampleListData = data;
            double rowHeightFactorDouble = 0.0;
            double.TryParse(rowHeightFactor, out rowHeightFactorDouble);

            int columnsNumber = data[0].Count();
            int rowsNumberFromData = data.Count();
            string fontHeader = "";
            string fontText = "";
            string fontFooter = "";
            double fontWidthText = 0.0;
            double fontWidthHeader = 0.0;
            double fontWidthFooter = 0.0;
            // Each text size is used twice: as the font size for measuring and as the unit of row
            // height.
            fontWidthText = tableTextTypes.textType.get_Parameter(BuiltInParameter.TEXT_SIZE).AsDouble();
            fontText = tableTextTypes.textType.get_Parameter(BuiltInParameter.TEXT_FONT).AsString();
            fontWidthHeader = tableTextTypes.headerType.get_Parameter(BuiltInParameter.TEXT_SIZE).AsDouble();
            fontHeader = tableTextTypes.headerType.get_Parameter(BuiltInParameter.TEXT_FONT).AsString();
            fontWidthFooter = tableTextTypes.footerType.get_Parameter(BuiltInParameter.TEXT_SIZE).AsDouble();
            fontFooter = tableTextTypes.footerType.get_Parameter(BuiltInParameter.TEXT_FONT).AsString();

            double fontHeaderWidth = fontWidthHeader / 11.824324324324325;   // header left/right padding based on linear regression of data about:
            double columnHeightHeader = fontWidthHeader / 3.8251366120218577 + fontHeaderWidth; // (column width , header padding)

            double fontRowWidth = fontWidthText / 11.824324324324325;   // row left/right padding based on linear regression of data about:
            double columnHeightRow = fontWidthText / 3.8251366120218577 + fontRowWidth; // (column width , row padding)

            double fontFooterWidth = fontWidthFooter / 11.824324324324325;   // footer left/right padding based on linear regression of data about:
            double columnHeightFooter = fontWidthFooter / 3.8251366120218577 + fontFooterWidth; // (column width , footer padding)

            // For each section the value is its size divided by the second constant plus its size
            // divided by the first; the largest of the three becomes the one padding added to
            // every column.
            List<double> heightsList = new List<double>(3);
            heightsList.Add(columnHeightHeader);
            heightsList.Add(columnHeightRow);
            heightsList.Add(columnHeightFooter);
            double padding = heightsList.Max();

            FontParameters fontParameters = new FontParameters(fontWidthText, fontWidthHeader, fontWidthFooter, fontHeaderWidth, columnHeightHeader,
                                           fontRowWidth, columnHeightRow, fontFooterWidth, columnHeightFooter, padding);
            List<double> columnsWidths = new List<double>(columnsNumber);


            // The Revit text size values are passed directly as em sizes to GDI+ fonts, so
            // measured widths scale with those values.
            Font headerFont = new Font(fontHeader, (float)fontWidthHeader);
            Font rowFont = new Font(fontText, (float)fontWidthText);
            Font footerFont = new Font(fontFooter, (float)fontWidthFooter);

            List<double> widthsOfColumn = new List<double>();

            widthsOfColumn.Clear();
            // Each column is measured twice with the same rules. The second pass restarts from the
            // text as the first pass left it, so it measures any line breaks already inserted, and
            // its width is the one kept.
            for (int column = 0; column < columnsNumber; column++)
            {
                widthsOfColumn.Clear();

                var headerWidth = datagridGraphics.MeasureString(formatingContent[column].columnHeaderName, headerFont).Width;

                // The header cell is measured with the header font and the last row with the
                // footer font.
                var firstCellWidth = datagridGraphics.MeasureString(data[0][column], headerFont).Width;
                var headerTextLenght = Convert.ToDouble(firstCellWidth);

                var lastCellWidth = datagridGraphics.MeasureString(data[rowsNumberFromData - 1][column], footerFont).Width;
                var lastCellTextLenght = Convert.ToDouble(lastCellWidth);

                // Rows 1 to the last, footer included, are measured with the body font. When
                // wrapping is on and a cell without a line break is wider than the header,
                // WrapText splits it and the whole column is measured again. Later rows keep
                // appending, so the list may hold repeats; repeats do not change its Max.
                for (int row = 1; row < rowsNumberFromData; row++)
                {
                    widthsOfColumn.Add(Convert.ToDouble(datagridGraphics.MeasureString(data[row][column], rowFont).Width));
                    if (formatingContent[column].wrapText)
                    {
                        var headerText = Convert.ToDouble(datagridGraphics.MeasureString(data[0][column], headerFont).Width);
                        var textLength = Convert.ToDouble(datagridGraphics.MeasureString(data[row][column], rowFont).Width);
                        if (headerText < textLength)
                        {
                            if (data[row][column].IndexOf('\n') < 0)
                            {
                                data[row][column] = WrapText(data[row][column]);
                                widthsOfColumn.Clear();
                                for (int rowInner = 1; rowInner < rowsNumberFromData; rowInner++)
                                {
                                    widthsOfColumn.Add(Convert.ToDouble(datagridGraphics.MeasureString(data[rowInner][column], rowFont).Width));
                                }
                            }
                        }
                    }
                }
                // Case where the header is wider than every other cell. If the column allows
                // header wrapping, the header is split and the width becomes the widest of the new
                // header, the body and the footer. Otherwise the unsplit header width stays.
                if (headerTextLenght > widthsOfColumn.Max() && headerTextLenght > lastCellTextLenght)
                {
                    if (formatingContent[column].wrapHeaderName)
                    {
                        data[0][column] = WrapText(data[0][column]);
                        headerWidth = datagridGraphics.MeasureString(data[0][column], headerFont).Width;
                        headerTextLenght = Convert.ToDouble(headerWidth);

                        if (headerTextLenght < widthsOfColumn.Max() && widthsOfColumn.Max() > lastCellTextLenght)
                        {
                            headerTextLenght = widthsOfColumn.Max();
                        }
                        else if (headerTextLenght < lastCellTextLenght && widthsOfColumn.Max() < lastCellTextLenght)
                        {
                            headerTextLenght = lastCellTextLenght;
                        }
                    }
                }
                else
                {
                    // Otherwise the width rises to the larger of the body maximum and the footer,
                    // and a tie takes the footer value. Example: header 40, body maximum 55,
                    // footer 30 gives 55.
                    if (headerTextLenght < widthsOfColumn.Max() || headerTextLenght < lastCellTextLenght)
                    {
                        if (widthsOfColumn.Max() > lastCellTextLenght)
                        {
                            headerTextLenght = widthsOfColumn.Max();
                        }
                        else if (widthsOfColumn.Max() < lastCellTextLenght)
                        {
                            headerTextLenght = lastCellTextLenght;
                        }
                        else
                        {
                            headerTextLenght = lastCellTextLenght;
                        }
                    }
                }

                widthsOfColumn.Clear();

                headerWidth = datagridGraphics.MeasureString(data[0][column], headerFont).Width;
                headerTextLenght = Convert.ToDouble(headerWidth);

                lastCellWidth = datagridGraphics.MeasureString(data[rowsNumberFromData - 1][column], footerFont).Width;
                lastCellTextLenght = Convert.ToDouble(lastCellWidth);
                for (int row = 1; row < rowsNumberFromData; row++)
                {
                    widthsOfColumn.Add(Convert.ToDouble(datagridGraphics.MeasureString(data[row][column], rowFont).Width));
                    if (formatingContent[column].wrapText)
                    {
                        var headerText = Convert.ToDouble(datagridGraphics.MeasureString(data[0][column], headerFont).Width);
                        var textLength = Convert.ToDouble(datagridGraphics.MeasureString(data[row][column], rowFont).Width);
                        if (headerText < textLength)
                        {
                            if (data[row][column].IndexOf('\n') < 0)
                            {
                                data[row][column] = WrapText(data[row][column]);
                                widthsOfColumn.Clear();
                                for (int rowInner = 1; rowInner < rowsNumberFromData; rowInner++)
                                {
                                    widthsOfColumn.Add(Convert.ToDouble(datagridGraphics.MeasureString(data[rowInner][column], rowFont).Width));
                                }
                            }
                        }
                    }
                }
                if (headerTextLenght > widthsOfColumn.Max() && headerTextLenght > lastCellTextLenght)
                {
                    // The header is wrapped here only if it still has no line break, so a header
                    // split in the first pass is not split again.
                    if (formatingContent[column].wrapHeaderName && data[0][column].IndexOf('\n') < 0)
                    {
                        data[0][column] = WrapText(data[0][column]);
                        headerWidth = datagridGraphics.MeasureString(data[0][column], headerFont).Width;
                        headerTextLenght = Convert.ToDouble(headerWidth);

                        if (headerTextLenght < widthsOfColumn.Max() && widthsOfColumn.Max() > lastCellTextLenght)
                        {
                            headerTextLenght = widthsOfColumn.Max();
                        }
                        else if (headerTextLenght < lastCellTextLenght && widthsOfColumn.Max() < lastCellTextLenght)
                        {
                            headerTextLenght = lastCellTextLenght;
                        }
                    }
                }
                else
                {
                    if (headerTextLenght < widthsOfColumn.Max() || headerTextLenght < lastCellTextLenght)
                    {
                        if (widthsOfColumn.Max() > lastCellTextLenght)
                        {
                            headerTextLenght = widthsOfColumn.Max();
                        }
                        else if (widthsOfColumn.Max() < lastCellTextLenght)
                        {
                            headerTextLenght = lastCellTextLenght;
                        }
                        else
                        {
                            headerTextLenght = lastCellTextLenght;
                        }
                    }
                }

                // A wrapped cell is restored to one line when its text, with the line break turned
                // back into a space, fits within the final column width. A break at index 0 is not
                // found by the > 0 test.
                for (int row = 1; row < rowsNumberFromData; row++)
                {
                    var cellText = data[row][column];
                    if (cellText.IndexOf('\n') > 0)
                    {
                        var cellNoWrap = cellText.Replace('\n', ' ');
                        if (headerTextLenght > Convert.ToDouble(datagridGraphics.MeasureString(cellNoWrap, rowFont).Width))
                        {
                            data[row][column] = cellNoWrap;
                        }
                    }
                }
                columnsWidths.Add(headerTextLenght);
                headerTextLenght = 0.0;
            }

            List<double> columnWidthFinal = new List<double>();
            int columnsWidthCount = columnsWidths.Count();
            for (int col = 0; col < columnsWidthCount; col++)
            {
                // Each final width is the measured width plus the shared padding; for example,
                // measured 55 with padding 4 gives 59.
                columnWidthFinal.Add(columnsWidths[col] + padding);
            }
            double tableWidthDouble = columnWidthFinal.Sum();
            // The summed width is passed through MyUnit.CovertFromAPI as a length and rounded to
            // one decimal, while the heights below are rounded to two.
            double tableWidth = MyUnit.CovertFromAPI(document, UnitType.UT_Length, tableWidthDouble);
            double tableWidthMetric = Math.Round(tableWidth, 1);


            // Despite its name, this list holds one height per row: the tallest cell height in
            // that row across all columns.
            List<double> widthsOfRows = new List<double>();
            if (columnsNumber > 0)
            {
                for (int row = 0; row < rowsNumberFromData; row++)
                {
                    List<double> heightsRow = new List<double>();
                    for (int column = 0; column < columnsNumber; column++)
                    {
                        // The header row is twice the header size, doubled again when the header
                        // cell holds a line break past index 0. Body and footer rows are their
                        // text size times the factor, doubled only when the column wraps and the
                        // cell holds a break. Example: size 2.5 with factor 1.5 gives 3.75, or 7.5
                        // for a wrapped cell.
                        if (row == 0)
                        {
                            if (sampleListData[row][column].IndexOf('\n') > 0)
                            {
                                heightsRow.Add(2 * fontWidthHeader * 2);
                            }
                            else
                            {
                                heightsRow.Add(fontWidthHeader * 2);
                            }                            
                        }
                        else if (row == rowsNumberFromData - 1)
                        {
                            if (formatingContent[column].wrapText)
                            {
                                if (data[row][column].IndexOf('\n') > 0)
                                {
                                    heightsRow.Add(fontWidthFooter * 2 * rowHeightFactorDouble);
                                }
                                else
                                {
                                    heightsRow.Add(fontWidthFooter * rowHeightFactorDouble);
                                }
                            }
                            else
                            {
                                heightsRow.Add(fontWidthFooter * rowHeightFactorDouble);
                            }
                        }
                        else
                        {
                            if (formatingContent[column].wrapText)
                            {
                                if (data[row][column].IndexOf('\n') > 0)
                                {
                                    heightsRow.Add(fontWidthText * 2 * rowHeightFactorDouble);
                                }
                                else
                                {
                                    heightsRow.Add(fontWidthText * rowHeightFactorDouble);
                                }
                            }
                            else
                            {
                                heightsRow.Add(fontWidthText * rowHeightFactorDouble);
                            }
                        }
                    }
                    widthsOfRows.Add(heightsRow.Max());
                }
            }

            List<double> tableRowFinal = new List<double>();
            // With divide set, the first rowsNumber + 1 heights (the header plus rowsNumber rows)
            // are kept, and rowsNumber + 1 must not exceed the row count or indexing throws.
            // Without divide the list stays empty and sums to 0.
            if (columnsNumber > 0 && divide)
            {
                for (int r = 0; r < rowsNumber + 1; r++)
                {
                    tableRowFinal.Add(widthsOfRows[r]);
                }
            }

            double tableHeightDouble = widthsOfRows.Sum();
            double tableHeight = MyUnit.CovertFromAPI(document, UnitType.UT_Length, tableHeightDouble);
            double tableHeightMetric = Math.Round(tableHeight, 2);

            double tableBottomRowHeightDouble = tableRowFinal.Sum();
            double tableBottomRowHeight = MyUnit.CovertFromAPI(document, UnitType.UT_Length, tableBottomRowHeightDouble);
            double tableBottomRowHeightMetric = Math.Round(tableBottomRowHeight, 2);

            // The result carries data itself, including any line breaks inserted above.
            TableDimensions tableDimensions = new TableDimensions(tableWidthMetric, columnsWidths, columnWidthFinal, tableHeightMetric, widthsOfRows, tableRowFinal, tableBottomRowHeightMetric, fontParameters, data);
            return tableDimensions;
        }

        /// <summary>
        /// Splits text into two lines at the space nearest its middle and replaces that space with
        /// a line break. Text comes back unchanged when it is empty, has no space or its first
        /// space at index 0, or already holds a line break. Example: "ab cd ef" has length 8 and
        /// middle 4; its spaces at 2 and 5 are 2 and 1 away, so the break goes at 5, giving "ab cd"
        /// and "ef".
        /// </summary>
        private static string WrapText(string text)
        {
            string result = string.Empty;
            int length = text.Length;
            int halfOfLength = (int)(Math.Ceiling((double)length / 2));
            int breakPlace = 0;
            int place = Int32.MaxValue;

            if (!string.IsNullOrEmpty(text) && text.IndexOf(' ') > 0 && text.IndexOf('\n') < 0)
            {
                // The scan runs from the start up to the middle; each later space is closer, so
                // the last one found wins.
                for (int t = 0; t <= halfOfLength; t++)
                {
                    if (text[t] == ' ')
                    {
                        var localPosition = t;
                        var localPlace = halfOfLength - localPosition;
                        if (localPlace < place)
                        {
                            place = localPlace;
                            breakPlace = localPosition;
                        }
                    }
                }

                // The scan runs from the end down to the middle and changes the choice only when
                // strictly closer, so on equal distance the space before the middle is kept.
                for (int i = length - 1; i >= halfOfLength; i--)
                {
                    if (text[i] == ' ')
                    {
                        var localPosition = i;
                        var localPlace = localPosition - halfOfLength;
                        if (localPlace < place)
                        {
                            place = localPlace;
                            breakPlace = localPosition;
                        }
                    }
                }

                StringBuilder sb = new StringBuilder();
                sb.Append(text.Substring(0, breakPlace));
                sb.Append('\n');
                sb.Append(text.Substring(breakPlace + 1));
                result = sb.ToString();
            }
            else
            {
                result = text;
            }
            return result;
        }

        #endregion SizeTable

    }
}
