using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit;
using PelreLia.Revit.BID.ExtentionsSmartBrowser;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SwingDirection.Controllers;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SwingDirection {
	public class SwingDirection {
		
		#region SwingDirectionGetDataFromDataGrid
		/// <summary>
		/// Получить элементы и имя параметра для записи
		/// </summary>
		/// <param name="category">out Категория</param>
		/// <param name="parameterName">out Имя параметра</param>
		/// <param name="elements">out Элементы</param>
		/// <param name="dg">Источник</param>
		/// <param name="doc">Документ</param>
		/// <returns>Успешность операции</returns>
		public static bool SwingDirectionGetDataFromDataGrid(ref Category category, ref string parameterName, ref List<Element> elements, ref DataGridView dg, Document doc)
		{
			// Any exception while reading the grid or the model ends in false, the same result as
			// a selection that cannot be used.
			try
			{

				// The branches are tried in order: one cell, one row, one column, then several
				// rows. A one-cell selection also lies on one row and one column, so it must be
				// handled first.
				if (dg.SelectedCells.Count == 1)
				{

					bool all_selected_params_is_same = false;
					Element element = null;
					
					elements = new List<Element>();
					// The grid column's Name is taken as the parameter name. The whole branch
					// depends on grid columns being named after parameters.
					parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;

					// The row's "Id" cell must hold a boxed int. Any other value type throws and
					// ends up in the catch.
					element = doc.get_Element(new ElementId((int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value));
					
					if (element.Category != null)
					{
						category = element.Category;
					}
					
					// element is family instance of not door or window
					if (element.Category.Id.IntegerValue != Convert.ToInt32(BuiltInCategory.OST_Doors) && element.Category.Id.IntegerValue != Convert.ToInt32(BuiltInCategory.OST_Windows))
					{
						return false;
					}
						
					// check parameter exists and have storage type is strig
					var paramStorageType = StorageType.None;
					if (element != null)
					{
						Parameter param = element.get_Parameter(parameterName);
						if (param != null)
						{

							// if some field is numerical then can't decide and write BID
							// param.StorageType not equal StorageType.String
							if (param.StorageType != StorageType.String) all_selected_params_is_same = true;
							
							// save StorageType from first element DataGridViewCell
							if (paramStorageType == StorageType.None) paramStorageType = param.StorageType;
							// if StorageType from first element DataGridViewCell not same on other element DataGridViewCell
							if (param.StorageType != paramStorageType) all_selected_params_is_same = true;
							
							// A writable parameter keeps the picked column as the target. A
							// read-only one still keeps the element but sets the flag, so the name
							// is replaced below.
							if (param.IsReadOnly == false)
							{
								
								category = element.Category;
								elements.Add(element);
								
							}
							else
							{
								
								elements.Add(element);
								all_selected_params_is_same = true;
								
							}
							
						}
					}
					
					// category not a null that means element selected and so category
					if (category != null)
					{
						
						// if all selected params is not same then make BID (type mark) in category context
						if (all_selected_params_is_same)
						{
							
							// When the flag is set, the picked column is dropped and the target
							// becomes the category's text parameter found through "BID".
							parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
							
							return true;
						}
						else
						{
							
							return true;
						}
					}
					else
					{
						return false;
					}
				}
					
				// A whole row gives no column to write to, so the "BID" parameter is always used.
				// Elements stays empty here, so Write later falls back to every element of the
				// category.
				if (dg.SelectedRows.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
				{

					Element element = null;
					elements = new List<Element>();
					
					element = doc.get_Element(new ElementId((int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value));

					if (element.Category != null)
					{
						category = element.Category;
					}

					// element is not single row family instance, that mean family is not door or window
					// or is type, not instance
					if (element.Category.Id.IntegerValue != Convert.ToInt32(BuiltInCategory.OST_Doors) && element.Category.Id.IntegerValue != Convert.ToInt32(BuiltInCategory.OST_Windows))
					{
						return false;
					}
					
					if (category != null)
					{
						parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
						return true;
					}
					else
					{
						return false;
					}
				}
					
				// Every selected row must share one category. The first mismatch returns false.
				if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(dg.SelectedCells))
				{

					bool all_selected_params_is_same = false;
					Element element = null;
					
					elements = new List<Element>();
					parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
					
					List<DataGridViewRow> rows = DataGridViewUtilities.GetSelectedRows(dg);
					foreach (DataGridViewRow row in rows)
					{

						element = doc.get_Element(new ElementId((int)row.Cells["Id"].Value));
						
						if (element.Category != null)
						{
							if (category == null) category = element.Category;
							else if (category.Id != element.Category.Id) return false;
						}
						
						// element is family instance of not door or window
						if (element.Category.Id.IntegerValue != Convert.ToInt32(BuiltInCategory.OST_Doors) && element.Category.Id.IntegerValue != Convert.ToInt32(BuiltInCategory.OST_Windows))
						{
							return false;
						}
						
						// check parameter exists and have storage type is strig
						var paramStorageType = StorageType.None;
						if (element != null)
						{
							Parameter param = element.get_Parameter(parameterName);
							if (param != null)
							{
								
								// if some field is numerical then can't decide and write BID
								// param.StorageType not equal StorageType.String
								if (param.StorageType != StorageType.String) all_selected_params_is_same = true;
								
								// save StorageType from first element DataGridViewCell
								if (paramStorageType == StorageType.None) paramStorageType = param.StorageType;
								// if StorageType from first element DataGridViewCell not same on other element DataGridViewCell
								if (param.StorageType != paramStorageType) all_selected_params_is_same = true;
								
								if (param.IsReadOnly == false)
								{
									
									category = element.Category;
									elements.Add(element);
									
								}
								else
								{
									
									elements.Add(element);
									all_selected_params_is_same = true;
									
								}
								
							}
						}
						
					}
					
					// category not a null that means element selected and so category
					if (category != null)
					{
						
						// if all selected params is not same then make BID (type mark) in category context
						if (all_selected_params_is_same)
						{
							
							parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
							
							return true;
						}
						else
						{
							
							return true;
						}
					}
					else
					{
						return false;
					}
				}

				// Several rows: all selected elements are kept, and the target is always the "BID"
				// parameter.
				if (dg.SelectedRows.Count > 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells) == false)
				{

					Element element = null;
					elements = new List<Element>();

					List<DataGridViewRow> rows = DataGridViewUtilities.GetSelectedRows(dg);
					foreach (DataGridViewRow row in rows)
					{

						element = doc.get_Element(new ElementId((int)row.Cells["Id"].Value));
						
						if (element.Category != null)
						{
							elements.Add(element);
							if (category == null) category = element.Category;
							else if (category.Id != element.Category.Id) return false;
						}

						// element is not single row family instance, that mean family is not door or window
						// or is type, not instance
						if (element.Category.Id.IntegerValue != Convert.ToInt32(BuiltInCategory.OST_Doors) && element.Category.Id.IntegerValue != Convert.ToInt32(BuiltInCategory.OST_Windows))
						{
							return false;
						}

					}
					
					if (category != null)
					{
						parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
						return true;
					}
					else
					{
						return false;
					}
				}
					
			}
			catch
			{
				return false;
			}


			// Reached only when no selection shape matched.
			return false;
		}
		#endregion
		
		#region SetSetSwingDirectionMenu
		/// <summary>
		/// Returns true only if the list is non-empty and every element is a door or window in the
		/// active document. One element from another document or without a category makes it false.
		/// </summary>
		public static bool SetSetSwingDirectionMenu(List<Element> elements, ExternalCommandData commandData)
		{
			
			int countElementOrigin = 0;
			
			foreach (var element in elements)
			{

				
				if (DocumentManager.IsActiveUIDocument(commandData.Application, element.Document) == false)
					return false;
				
				if (element.Category == null) return false;

				if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows |
				    element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
				{
					countElementOrigin++;
				}
			}

			// An empty list gives false, because both counts are zero.
			if (countElementOrigin == elements.Count && countElementOrigin != 0)
			{
				return true;
				
			}
			else
			{
				return false;
			}
			
		}
		
		#endregion
		
		#region Write for Element
		/// <summary>
		/// Write to document
		/// </summary>
		/// <param name="document">document</param>
		/// <param name="category">category</param>
		/// <param name="parameterName">parameter name</param>
		/// <param name="elements">elements</param>
		/// <param name="labelMarkLeft">format string</param>
		/// <param name="labelMarkRight">format string</param>
		/// <param name="writeHandFlip">wrtite hand flip</param>
		public static bool Write(Document document, Category category, string parameterName, List<Element> elements, string labelMarkLeft = null, string labelMarkRight = null, bool writeHandFlip = false)
		{
			
			// Any progress form still open is closed first, so Start opens a fresh one.
			FormProgressThread.Finish();
			FormProgressThread.Start(ConfigAppDomain.GetComponentDisplayName());
			FormProgressThread.ProgressStatus(Ac.Mui.Localization.GetString("messageReadingProject"));
			
			bool addedAllCategoryElementToUpdateParamterValue = false;
			
			// An empty or null list means the whole category. The flag tells the dialog that the
			// scope was widened.
			if (elements == null || elements.Count == 0)
			{
				// For example, a whole-row selection arrives with 0 elements, and every door or
				// window of that category is collected here.
				elements = SortMarkCommon.GetElementsByCategory(document, category);
				addedAllCategoryElementToUpdateParamterValue = true;
			}

			// The category itself may have no elements, so the count is checked again after the
			// fallback.
			if (elements.Count == 0)
			{
				Microsoft.VisualBasic.Interaction.MsgBox("Elements not found.", Microsoft.VisualBasic.MsgBoxStyle.OkOnly);
				return false;
			}
			
			// Settings are stored per category name and parameter name, so each pair keeps its own
			// settings.
			var config = Config.SDConfig.Load(category.Name, parameterName);
			
			var isWindow = true;
			// Any category other than doors is treated as a window by the dialog.
			if (category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors) isWindow = false;
			
			// The progress form is closed before the modal dialog so it does not stay on screen
			// while the user edits settings.
			FormProgressThread.Finish();
			var formSDConfig = new Forms.FormSDConfig(ref config, addedAllCategoryElementToUpdateParamterValue, elements.Count, isWindow);
			if (string.IsNullOrEmpty(labelMarkLeft) == false) formSDConfig.LabelMarkLeft.Text = labelMarkLeft;
			if (string.IsNullOrEmpty(labelMarkRight) == false) formSDConfig.LabelMarkRight.Text = labelMarkRight;
			formSDConfig.ShowDialog();
			
			// On cancel nothing is saved or written, and the method returns false.
			if (formSDConfig.DialogResult != System.Windows.Forms.DialogResult.OK) return false;
			
			formSDConfig.Close();
			
			FormProgressThread.Start(ConfigAppDomain.GetComponentDisplayName());
			
			// Settings are saved only after OK, before any element is changed.
			config.Save();
			
			FormProgressThread.ProgressStatus(Ac.Mui.Localization.GetString("messgeUpdatingProject"));
			
			// Hand/flip marks and swing-direction marks go to the same parameter. Only the
			// analyzer call differs.
			if (writeHandFlip) {
				WriteFlip(elements, config);
			}
			else {
				Write(elements, config);
			}
			
			FormProgressThread.Finish();
			
			return true;
		}
		#endregion
		
		#region Write for List of Element
		/// <summary>
		/// Write Swing Direction to revit elelement list
		/// </summary>
		/// <param name="elements">Revit Elements List</param>
		/// <param name="config">Config</param>
		public static void Write(List<Element> elements, PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SwingDirection.Config.SDConfig config)
		{
			// The progress range equals the element count, and it advances once per element before
			// that element is written.
			FormProgressThread.ProgressInit(elements.Count);
			foreach (var element in elements)
			{
				FormProgressThread.ProgressNext();
				Write(element, config);
			}
		}

		public static void WriteFlip(List<Element> elements,
		                                    PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SwingDirection.Config.SDConfig config)
		{
			FormProgressThread.ProgressInit(elements.Count);
			foreach (var element in elements)
			{
				FormProgressThread.ProgressNext();
				WriteFlip(element, config);
			}
		}
		#endregion
		
		#region Write for Revit Element
		/// <summary>
		/// Elements whose parameter is missing, read-only or not text are skipped without notice,
		/// so a run can leave some elements unchanged.
		/// </summary>
		public static void Write(Element element, PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SwingDirection.Config.SDConfig config)
		{
			
			var param = element.get_Parameter(config.ParameterName);
			if (param != null &&
			    param.IsReadOnly == false &&
			    param.StorageType == StorageType.String)
			{
				// The element is passed as a FamilyInstance through "as". For elements that are
				// not family instances, GetMark receives null.
				var mark = SwingDirectionAnalizer.GetMark(element as FamilyInstance, config);
				param.Set(mark);

			}
		}
		




		/// <summary>
		/// Same rules as Write, but the mark comes from GetFlip.
		/// </summary>
		public static void WriteFlip(Element element, PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SwingDirection.Config.SDConfig config)
		{
			
			var param = element.get_Parameter(config.ParameterName);
			if (param != null &&
			    param.IsReadOnly == false &&
			    param.StorageType == StorageType.String)
			{
				var mark = SwingDirectionAnalizer.GetFlip(element as FamilyInstance, config);
				param.Set(mark);

			}
		}
		#endregion

	}
}
