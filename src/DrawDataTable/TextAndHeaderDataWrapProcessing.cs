using System.Collections.Generic;

using Autodesk.Revit.DB;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.DrawDataTable
{
	/// <summary>
	/// Класс насыщения колонок и полкчения заголовков
	/// </summary>
	internal class TextAndHeaderDataWrapProcessing
	{
		/// <summary>
		/// Returns the header names of the visible columns, in the same order as PopulateTextData
		/// returns cells.
		/// </summary>
		public static List<string> PopulateHeaderData(List<DataFormattingSettings> formatingContent)
		{
			List<string> headerData = new List<string>();

			int columnCount = formatingContent.Count;

			for (int j = 0; j < columnCount; j++) {
				if (!formatingContent[j].hidden) {
					string cellData = formatingContent[j].columnHeaderName ;
					headerData.Add(cellData);
				}
			}
			return headerData ;
		}

		/// <summary>
		/// Returns the visible cells of row i. Column j of the formatting list matches column j of
		/// the row, so each row needs at least as many cells as there are formatting entries.
		/// </summary>
		public static List<string> PopulateTextData(List<List<string>> _rowData,int i, List<DataFormattingSettings> formatingContent)
		{
			List<string> textData = new List<string>();

			int columnCount = formatingContent.Count;

			for (int j = 0; j < columnCount; j++) {
				if (!formatingContent[j].hidden) {
					// get the data for each cell in each col in each row from the List of Data
					string cellData = _rowData[i][j];
					textData.Add(cellData);
				}
			}
			return textData ;
		}
	}
}
