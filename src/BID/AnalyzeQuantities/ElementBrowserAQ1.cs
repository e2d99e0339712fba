/*
 * Groups Revit elements that share the same values in the grouping fields, and shows each group in
 * a read-only grid with its element count and summarised parameter values. Init or InitNew
 * collects the elements, either from the given list or from categories the user picks. InitData
 * then builds a table with one row per element, kept in _allElementsTable, and Agregate reduces
 * that table to the group table passed to bidBrowser. The grouping fields and sort order come from
 * the controller, whose files are named after the picked category. Button and browser events
 * re-run Agregate on the kept element table after the user changes parameters, grouping or
 * categories.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

using Ac.Gui.Forms;
using Ac.Mui;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.EventHandlers;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

using MyExtentions = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.ElementBrowserModify2;
using DataSerializations = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.AnalyzeQuantities
{
	/// <summary>
	/// Browser that shows aggregated element groups instead of single elements, so grid rows are
	/// read-only and each one stands for many elements.
	/// </summary>
	public class ElementBrowserAQ1 : ElementBrowserModify2
	{
		/// <summary>
		/// Table with one row per element, holding AGAElementHid and the res_ columns. It is the
		/// source that Agregate groups and that SelectGridViewElementsInRevit searches, and it is
		/// rebuilt only by InitData or by a refill after new field groups are added.
		/// </summary>
		private DataTable _allElementsTable;

		/// <summary>
		/// Raised once the categories have been picked, with the single category's name as sender,
		/// or an empty string when several categories were chosen.
		/// </summary>
		public event EventHandler SelectedCategoriesChanged;

		/// <summary>
		/// Ensures the grid menu is generated only on the first Agregate, since Agregate runs again
		/// after every change.
		/// </summary>
		private bool _isMenuGenerated;
		public bool ButtonConfigureGroupingEnabled = true;

		/// <summary>
		/// File name prefixes; for a single category "Walls" the parameter file is "spap_Walls.xml"
		/// and the grouping file is "groupingap_spap_Walls.xml".
		/// </summary>
		public String selectedParametersFilePreffix = "spap_";
		public String groupingFilePreffix = "groupingap_";

		public ElementBrowserAQ1()
		{
		}

		/// <summary>
		/// Subscribes to parameter configuration first, so that later changes to the grouping
		/// re-run the aggregation, then continues with InitNew.
		/// </summary>
		public override bool Init(System.Windows.Forms.Form ownerForm, ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, System.Collections.Generic.HashSet<ElementInfoCS> selectedElements)
		{
			this.bidBrowser.AfterConfigureParameter += new EventHandler(this.bidBrowser_AfterConfigureParameter);
			return this.InitNew(commandData, allDocuments, elements, selectedElements);
		}

		/// <summary>
		/// Resets the parameter and category state, gets elements either from the user's category
		/// choice or from the given list, then builds the grouped table through InitData. It
		/// returns false only when the category dialog is cancelled.
		/// </summary>
		public override bool InitNew(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, System.Collections.Generic.HashSet<ElementInfoCS> selectedElements)
		{
			this.commandData = commandData;
			this.selectedElements = selectedElements;
			_allDocuments = allDocuments;
			_selectedCategories = new List<Category>();
			this.allParameters = new Dictionary<string, ParameterInfo>();
			this.hiddenColumns = new HashSet<string>();
			// Copies allParameters while it is still empty, so commonParameters also starts empty.
			this.commonParameters = new Dictionary<string, ParameterInfo>(this.allParameters);
			if (elements.Count == 0)
			{
				// The progress window is hidden while the modal category dialog is open and shown
				// again once elements have been collected.
				if (Progress.IsShown)
				{
					Progress.Hide();
				}

				if (!this.InitFromEmptySelection(allDocuments, ref elements))
				{
					return false;
				}
				
				Progress.Show(false);
			}
			else
			{
				// Collects the distinct category ids of the given elements, skipping elements with
				// no category, so that the selected categories match the elements passed in.
				IEnumerable<int> categoryCodes = (from eli in elements
												  let elem = eli.Element
												  let cat = elem.Category
												  let code = cat != null ? eli.Element.Category.Id.IntegerValue : 0
												  where cat != null && code != 0
												  select code).Distinct<int>();
				this._selectedCategories = new List<Category>();
				foreach (int categoryCode in categoryCodes)
				{
					this._selectedCategories.Add(commandData.Application.ActiveUIDocument.Document.Settings.Categories.get_Item((BuiltInCategory)categoryCode));
				}
			}
			_allElements = elements;
			this.bidBrowser.SortDataEvent += new BidBrowserModify2.SortDataEventHandler(this.SortData);
			// The element manager and its selection function are created only once per browser,
			// even if InitNew is called again.
			if (_bem == null)
			{
				this._bem = new BidBrowserElementManagerModify2(this.bidBrowser, "AGAElementHid", commandData, this.pnDynamicSection);
				this._bem.GenerateElementSelectionFunction();
			}
			return InitData(elements, allDocuments);
		}


		/// <summary>
		/// Shows a multi-select list of categories sorted by name. On OK it points the controller
		/// at the parameter and grouping files for that choice and loads every element of the
		/// chosen categories into elements. It returns true on OK, even if no category ends up
		/// selected, and false on cancel, leaving elements unchanged.
		/// </summary>
		protected override bool InitFromEmptySelection(List<Document> allDocuments, ref List<ElementInfoCS> elements)
		{
			GC.Collect();
			Dictionary<string, Category> categories = ModifyElementsCategories.ChooseCategory(commandData);

			DataTable dt = new DataTable();
			dt.Columns.Add("CategoryElement", typeof(Category));
			dt.Columns.Add("Category");
			foreach (KeyValuePair<string, Category> pair in categories)
			{
				dt.Rows.Add(pair.Value, pair.Key);
			}

			GC.Collect();

			string captionSelectCategories = Ac.Mui.Localization.GetString("globalCaptionSelectCategories");
			string captionCategory = Ac.Mui.Localization.GetString("globalCaptionCategory");
			dt.DefaultView.Sort = "Category";
			// The first column holds the Category object and is hidden through the false flag;
			// only the localized name column is visible.
			var formShowData = new FormShowData(dt.DefaultView, captionSelectCategories, DataGridViewSelectionMode.FullRowSelect, new[] { false, true }, new[] { 10, 300 }, new[] { "CategoryElement", captionCategory });
			formShowData.Width = 300;
			formShowData.EnableDoubleClick();
			formShowData.dataGrid.MultiSelect = true;
			formShowData.ShowDataAfterShown += new EventHandler(this.FormShowData_FormAfterShown);
			formShowData.ShowDialog();
			if (formShowData.DialogResult == DialogResult.OK)
			{
				this._selectedCategories = new List<Category>();
				elements = new List<ElementInfoCS>();
				DataGridViewSelectedRowCollection selectedRows = formShowData.dataGrid.SelectedRows;
				if (selectedRows != null)
				{
					foreach (DataGridViewRow dataGridViewRow in selectedRows)
					{
						try
						{
							// Rows whose cell cannot be read as a Category are skipped instead of
							// ending the selection.
							Category item = dataGridViewRow.Cells["CategoryElement"].Value as Category;
							this._selectedCategories.Add(item);
						}
						catch
						{
						}
					}
					
					// A single category gets its own parameter and grouping files; several
					// categories share "spap__Default.xml" and "groupingap_spap__Default.xml",
					// because the prefix and "_Default.xml" both bring an underscore.
					if (this._selectedCategories.Count == 1)
					{
						string specifiedFile = this.selectedParametersFilePreffix + this._selectedCategories[0].Name + ".xml";

						// An existing controller is re-initialised with the new file names instead
						// of being replaced, so the browser keeps the same controller object.
						ElementInfoControlerModify2 _elementControler = this.controler as ElementInfoControlerModify2;
						if (_elementControler != null)
							_elementControler.Init(this.groupingFilePreffix + specifiedFile, specifiedFile);
						else
							this.controler = new ElementInfoControlerModify2(this.groupingFilePreffix + specifiedFile, specifiedFile, null);

						this.bidBrowser._controler = this.controler;
						
						_specifiedParametersFileName = specifiedFile;
						this.RefreshSelectedParameters(specifiedFile);
						
						SelectedCategoriesChanged(_selectedCategories[0].Name, null);
					}
					else
					{
						string specifiedFile = this.selectedParametersFilePreffix + "_Default.xml";

						ElementInfoControlerModify2 _elementControler = this.controler as ElementInfoControlerModify2;
						if (_elementControler != null)
							_elementControler.Init(this.groupingFilePreffix + specifiedFile, specifiedFile);
						else
							this.controler = new ElementInfoControlerModify2(this.groupingFilePreffix + specifiedFile, specifiedFile, null);

						this.bidBrowser._controler = this.controler;
						
						_specifiedParametersFileName = specifiedFile;
						this.RefreshSelectedParameters(specifiedFile);
						
						SelectedCategoriesChanged("", null);
					}

					// The field groups currently chosen in the browser decide which parts of each
					// element are read when its info is loaded.
					var sel = bidBrowser.GetSelectedGroups();
					foreach (Category category in _selectedCategories)
					{
						if (category != null)
						{
							DocumentManager.GetCategoryPartialElementInfoCS(allDocuments, category, ref elements, sel);
						}
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Variant that takes its elements from a category form when none are given; every element
		/// from the form is also added to selectedElements. Cancelling the form returns false
		/// without building any table.
		/// </summary>
		public override bool Init(System.Windows.Forms.Form ownerForm, ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, System.Collections.Generic.HashSet<ElementInfoCS> selectedElements, SelectCategoryModify2 form)
		{
			this.commandData = commandData;
			this.selectedElements = selectedElements;
			if (elements.Count == 0)
			{
				if (form == null)
				{
					form = new SelectCategoryModify2(commandData);
				}
				form.ShowDialog();
				if (form.DialogResult == DialogResult.OK)
				{
					elements = form.CategoryElements;
					foreach (ElementInfoCS item in elements)
						this.selectedElements.Add(item);
				}
				else
				{
					return false;
				}
			}
			return InitData(elements, allDocuments);
		}

		/// <summary>
		/// Builds the per-element table and aggregates it. The parameter dictionaries are rebuilt
		/// from scratch by BuildTable through the ref arguments. It always returns true.
		/// </summary>
		public bool InitData(List<ElementInfoCS> elements, List<Document> allDocuments)
		{
			if (allDocuments != null)
			{
				_allDocuments = allDocuments;
			}
			this.allParameters = new Dictionary<string, ParameterInfo>();
			this.hiddenColumns = new HashSet<string>();
			this.commonParameters = new Dictionary<string, ParameterInfo>(this.allParameters);
			groupingParameters = new Dictionary<string, ParameterInfo>();

			ElementsToDataTable etdt = new ElementsToDataTable(false);
			GC.Collect();
			_allElementsTable = etdt.BuildTable(elements, this.hiddenColumns, ref this.allParameters, ref this.commonParameters, _allDocuments, false, true, ref this.groupingParameters);
			_allElementsTable.TableName = "Main";
			GC.Collect();

			//Добавляем поля для обработки совпадающих групп элеменов с разными типоразмерами семейств
			_allElementsTable.Columns.Add("res_ElementTypeFullId");
			_allElementsTable.Columns.Add("res_NestLevel", typeof(int));
			_allElementsTable.Columns.Add("res_Quantity", typeof(int));

			// For each element, stores the full id of its type and its nest level, so that
			// Agregate can tell whether all elements in a group share one type. A row that throws
			// here keeps empty values in these columns.
			foreach (DataRow row in _allElementsTable.Rows)
			{
				try
				{
					ElementInfoCS eli1 = row["AGAElementHid"] as ElementInfoCS;
					Element elem = ElementInfoCS.GetObjectTypeAsElement(eli1.Element);
					ElementInfoCS eli2 = new ElementInfoCS(elem, false);
					eli2.SetFullId();
					row["res_ElementTypeFullId"] = eli2.FullId;
					row["res_NestLevel"] = ElementInfoCS.GetNestLevel(eli1.Element);
				}
				catch { }
			}

			Agregate(_allElementsTable);
			return true;
		}

		/// <summary>
		/// Groups dtAllElements by the controller's grouping fields. Each distinct combination of
		/// their values becomes one row, which gets the number of matching elements in res_Quantity
		/// and a value for each selected parameter. The result becomes _dataTable and is pushed
		/// into bidBrowser.
		/// </summary>
		private void Agregate(DataTable dtAllElements)
		{
			GC.Collect();
			bool isUodated = false;
			string columnsAndSorting;
			ElementInfoControlerModify2 _elementControler;
			string[] selectedFields = null;
			// Loop that runs at most twice: an IndexOutOfRangeException from the sort string makes
			// it delete the AQ1 controller's stored grouping file and try once more with what the
			// controller then returns.
			while (true)
			{
				columnsAndSorting = "";
				//Если только одна категория - добавляем параметры для нее.
				if (this._selectedCategories != null && this._selectedCategories.Count == 1)
				{
					_elementControler = this.controler as ElementInfoControlerModify2;
					if (_elementControler != null && _elementControler.DefaultConfiguration != null)
					{
						// With one category, the default configuration is narrowed to that
						// category before the grouping fields are read.
						_elementControler.DefaultConfiguration.SetCategoryData(this._selectedCategories[0].Id.IntegerValue);
					}
				}

				selectedFields = controler.GetFilterSelectedFields(out columnsAndSorting);
				if (columnsAndSorting == "")
				{
					break;
				}
				try
				{
					dtAllElements.DefaultView.Sort = columnsAndSorting;
					break;
				}
				catch (IndexOutOfRangeException)
				{
					if (!isUodated)
					{
						ElementInfoControlerAQ1 _elementControler2 = this.controler as ElementInfoControlerAQ1;
						if (_elementControler2 != null)
						{
							_elementControler2.DeleteFile();
							isUodated = true;
							continue;
						}
						// A controller that is not an ElementInfoControlerAQ1 has no file to
						// delete, so the code goes on with the fields it already has.
						break;
					}
					// A second failure, after the file was deleted, leaves the previous grid
					// contents unchanged.
					return;
				}
			}
			// The distinct parameter of ToTable makes each combination of grouping-field values
			// appear once. For example, six elements with two distinct (Family, Type) pairs give
			// two group rows.
			DataTable dt = dtAllElements.DefaultView.ToTable(true, selectedFields);

			dt.TableName = "Groups";

			List<ParameterInfo> selectedParameterItemsList = LoadSelectedParameters();
			// When no selected-parameter list has been loaded yet, it is read from the current
			// parameter file and loaded again.
			if (selectedParameterItemsList == null)
			{
				RefreshSelectedParameters( _specifiedParametersFileName);
				selectedParameterItemsList = LoadSelectedParameters();
			}

			dt.Columns.Add("res_Quantity", typeof(int));

			// Quantity and nest level are registered as parameters so that they can be offered
			// when columns are chosen in RunGeneric.
			if (!this.allParameters.ContainsKey("res_Quantity"))
			{
				this.allParameters.Add("res_Quantity", new ParameterInfo("res_Quantity", StorageType.Integer, "globalCaptionQuantity"));
			}
			if (!this.allParameters.ContainsKey("res_NestLevel"))
			{
				this.allParameters.Add("res_NestLevel", new ParameterInfo("res_NestLevel", StorageType.Integer, "globalCaptionNestLevel"));
			}

			if (!dt.Columns.Contains("AGAElementHid")) dt.Columns.Add("AGAElementHid", typeof(ElementInfoCS));

			foreach (ParameterInfo selectedParameterItem in selectedParameterItemsList)
			{
				if (selectedParameterItem != null)
				{
					if (!dt.Columns.Contains(selectedParameterItem.Name))
					{
						// Columns added here have no type given, so DataTable makes them strings;
						// a summed total is stored as its text form.
						dt.Columns.Add(selectedParameterItem.Name);
					}
				}
			}

			DataView dv = null;
			DataTable dtemp = null;

			string varies = Ac.Mui.Localization.GetString("globalCaptionVaries");

			foreach (DataRow dr in dt.Rows)
			{
				string rowFilter = "";
				foreach (string field in selectedFields)
				{
					rowFilter += " AND " + DataSetUtilities.GetString4RowFilter(field, dr[field]);
				}
				// Removes the leading " AND " (five characters), so two fields turn " AND a AND b"
				// into "a AND b".
				rowFilter = rowFilter.Substring(5);
				
				dv = new DataView(dtAllElements, rowFilter, "", DataViewRowState.CurrentRows);
				// The filtered view holds exactly the elements of this group, so its row count is
				// the group's quantity.
				dr["res_Quantity"] = dv.Count;

				foreach (ParameterInfo currP in selectedParameterItemsList)
				{
					// Quantity is skipped because res_Quantity was already set from the view's
					// count.
					if (currP != null && currP.mlCode != "globalCaptionQuantity")
					{
						if (dv.Table.Columns.Contains(currP.Name))
						{
							// Parameters marked Total are summed over the group; cells that cannot
							// be converted to double, such as empty ones, are left out. For
							// example, 2.5, 3 and an empty cell sum to 5.5.
							if (currP.KeyValueList.GetItemValueAsBoolean("Total") == true)
							{
								double summ = 0;
								foreach (DataRowView rowView in dv)
								{
									try
									{
										summ += Convert.ToDouble(rowView[currP.Name]);
									}
									catch
									{ 
									}
								}
								dr[currP.Name] = summ;
							}
							else
							{
								// Without Total, the group shows the shared value if every element
								// has the same value, and otherwise the localized "varies"
								// caption.
								dtemp = dv.ToTable(true, currP.Name);
								if (dtemp.Rows.Count == 1)
								{
									dr[currP.Name] = dtemp.Rows[0][currP.Name];
								}
								else
								{
									dr[currP.Name] = varies;
								}
							}
						}
					}
				}

				//calculate AGAElementHid - want single type of each group
				dtemp = dv.ToTable(true, "res_ElementTypeFullId");
				if (dtemp.Rows.Count == 1) //means that all groups have the same type
				{
					// The type element is stored as the group's AGAElementHid only when it belongs
					// to the active document; otherwise the cell stays empty and the group has no
					// element behind it.
					ElementInfoCS eli = dv[0]["AGAElementHid"] as ElementInfoCS;
                    ElementType et = ElementInfoCS.GetObjectTypeAsElementType(eli.Element);

					if (et != null && DocumentManager.IsActiveUIDocument(this.commandData.Application, et.Document))
					{
                        dr["AGAElementHid"] = new ElementInfoCS(et, true);
                    }
				}
			}
			_dataTable = dt;
			if (_dataTable == null)
			{
				return;
			}

			// The grid columns follow the order of the loaded parameter list.
			selectedParameters = new List<string>();

			foreach (ParameterInfo selectedParameterItem in selectedParameterItemsList)
			{
				selectedParameters.Add(selectedParameterItem.Name);
			}

			bidBrowser.Init(commandData, _dataTable, selectedParameters, this.controler);

			bidBrowser.buttonConfigureGrouping.Enabled = this.ButtonConfigureGroupingEnabled;
			// Grid cells are aggregates and have no single element to write back to, so editing is
			// turned off.
			bidBrowser.dataGridView.ReadOnly = true;

			var bm = new BidBrowserElementManagerModify2(this.bidBrowser, "AGAElementHid", commandData, this.pnDynamicSection);

			if (!_isMenuGenerated)
			{
				bm.GenerateMenuDl();
				_isMenuGenerated = true;
			}

			GC.Collect();
		}

		/// <summary>
		/// Left empty, so no per-cell formatting is applied to the grouped rows.
		/// </summary>
		public override void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
		}

		/// <summary>
		/// Runs after the user changes the parameter configuration. If new field groups were added,
		/// the element table is refilled with their data before it is aggregated again. On any
		/// exception it still aggregates the existing table.
		/// </summary>
		public void bidBrowser_AfterConfigureParameter(object sender, EventArgs e)
		{
			try
			{
				DataSerializations.ElementFilterSelected elementFilterSelectedK;
				DataSerializations.ElementFilter elementFilterK;
				bidBrowser._controler.GetFilter(out elementFilterK, out elementFilterSelectedK);

				ElementInfoCS.ElementFieldGroups currentGroups = bidBrowser.GetNewlyAddedGroups(elementFilterSelectedK.Groups);
				if (currentGroups != ElementInfoCS.ElementFieldGroups.none)
				{
					ElementsToDataTable etdt = new ElementsToDataTable(false);
					// The refill gets fresh parameter dictionaries, so allParameters and
					// commonParameters are not changed by it.
					Dictionary<string, ParameterInfo> refillParameters = new Dictionary<string, ParameterInfo>();
					HashSet<string> refillHiddenColumns = new HashSet<string>();
					Dictionary<string, ParameterInfo> refillCommonParameters = new Dictionary<string, ParameterInfo>(refillParameters);

					_allElementsTable = etdt.RefillDataTable(_allElements, refillHiddenColumns, ref refillParameters, ref refillCommonParameters, _allDocuments, true, this._allElementsTable, currentGroups, _allDocuments);
				}

				Agregate(_allElementsTable);
			}
			catch (Exception)
			{
				Agregate(_allElementsTable);
			}
		}

		/// <summary>
		/// Ignores the incoming list and always returns the quantity and Mark columns as the
		/// default selection.
		/// </summary>
		public override List<ParameterInfo> DefaultColumnsInitialization(List<ParameterInfo> list)
		{
			list = new List<ParameterInfo>();
			list.Add(new ParameterInfo("res_Quantity", StorageType.Integer, "globalCaptionQuantity"));
			list.Add(new ParameterInfo("Mark", StorageType.String, "globalCaptionMark"));
			return list;
		}

		public override void Init(string specifiedParametersFileName)
		{
			this.controler = new ElementInfoControlerModify2();
			base.Init(specifiedParametersFileName);
			// The change-value menu item is hidden because a grouped row cannot be assigned a
			// single value.
			bidBrowser.GridContextMenu.Items["menuItemChangeValue"].Visible = false;
			bidBrowser.DataUpdate += new EventHandler(this.bidBrowser_DataUpdate);
		}

		private void bidBrowser_DataUpdate(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Lets the user change the shown parameters. When they confirm, the table is aggregated
		/// again and the saved UI state is restored, so the new columns get values.
		/// </summary>
		protected override void GenericButton_Click(object sender, EventArgs e)
		{
			bool needRefreshData = false;
			bidBrowser.CollectUiData();
			RunGeneric(ref needRefreshData);
			if (needRefreshData)
			{
				Agregate(_allElementsTable);
				bidBrowser.SetUiData();
			}
		}

		/// <summary>
		/// Shows the parameter choice dialog and saves the chosen parameters with their Total
		/// flags. Confirming sets needRefreshData; the grid is re-initialised on the current
		/// _dataTable, and Agregate only runs later in GenericButton_Click.
		/// </summary>
		private void RunGeneric(ref bool needRefreshData)
		{
			_selectedParametersInfoList = null;
			// Read before the dialog opens, so the rows the user was looking at can be filtered in
			// again afterwards.
			var selectedElementsFromCurrentGridView = GetCurrentGridViewRows();
			
			SelectElementsForm4Agregation f = new SelectElementsForm4Agregation(this.allParameters, this.commonParameters, LoadSelectedParameters(),ref _allElementsTable);
			f.ShowDialog();
			if (f.DialogResult == DialogResult.OK)
			{
				needRefreshData = true;
				
				List<ParameterInfo> list = new List<ParameterInfo>();

				foreach (DataGridViewRow dgvr in f.dgSelected.Rows)
				{
					ParameterInfo parameterInfo = dgvr.Cells["ParameterInfo"].Value as ParameterInfo;
					// Quantity is always marked as a total, whatever the dialog shows.
					if (parameterInfo.Name == "res_Quantity")
					{
						List<KeyValue> tmpkeyValueList = new List<KeyValue>();
						KeyValue.AddItem(ref tmpkeyValueList, "Total", true.ToString());
						parameterInfo.KeyValueList = tmpkeyValueList;
					}
					else
					{
						List<KeyValue> tmpkeyValueList = new List<KeyValue>();
						bool Total = false;
						// An unset Total cell holds DBNull, which counts as false.
						if (!(dgvr.Cells["Total"].Value is DBNull))
						{
							Total = (bool)dgvr.Cells["Total"].Value;
						}
						KeyValue.AddItem(ref tmpkeyValueList, "Total", Total.ToString());
						parameterInfo.KeyValueList = tmpkeyValueList;
					}
					list.Add(parameterInfo);
				}

				this.SaveSelectedParameters(list);
				_selectedParametersInfoList = list;
				
				this.selectedParameters = new List<string>(list.Select(x => x.Name));
				AddSpecialColumns();

				bidBrowser.Init(commandData, _dataTable, selectedParameters, this.controler);

				//Выделить строки в таблице выбранные в гриде выбранных данных
				if (selectedElementsFromCurrentGridView != null && selectedElementsFromCurrentGridView.Count > 0)
				{
					try
					{
						// Keeps only the grid rows whose element was among the rows shown before;
						// errors from the filter are ignored.
						bidBrowser.FilterRows(x => selectedElementsFromCurrentGridView.Contains((x as DataRow)["AGAElementHid"] as ElementInfoCS));
					}
					catch { }
				}


				ElementInfoControlerAQ1 _elementControler = this.controler as ElementInfoControlerAQ1;
				if (_elementControler != null)
				{
					// Fields that the controller reports for removal are taken out of the saved
					// grouping. Because this happens before the caller runs Agregate, the next
					// grouping no longer uses them.
					List<string> selectedFieldsListTmp = _elementControler.CheckFilterSelected4Delete(list);
					if (selectedFieldsListTmp.Count > 0)
					{
						string columnsAndSorting = "";
						string[] selectedFields = _elementControler.GetFilterSelectedFields(out columnsAndSorting);
						List<string> retGroupingFieldsNameList = new List<string>();

						foreach (string f2F in selectedFields)
						{
							if (!selectedFieldsListTmp.Contains(f2F))
							{
								retGroupingFieldsNameList.Add(f2F);
							}
						}
						ElementInfoControlerAQ1.SerializeSelected(retGroupingFieldsNameList);
					}
				}
			}
		}
		
		/// <summary>
		/// Detaches itself before clearing selectedElements, so it takes effect only once for each
		/// time it was subscribed.
		/// </summary>
		protected override void bidBrowser_TreeAfterSelect(object sender, EventArgs args)
		{
			this.bidBrowser.TreeAfterSelect -= new EventHandler(this.bidBrowser_TreeAfterSelect);
			this.selectedElements.Clear();
		}

		protected override void GenericButton1_Click(object sender, EventArgs e)
		{
			bidBrowser.CollectUiData();
			// Lets the user pick categories again. _allElements is replaced by reference, and the
			// whole table is rebuilt only when the dialog was confirmed.
			if (InitFromEmptySelection(_allDocuments, ref _allElements))
			{
				InitData(_allElements, _allDocuments);
				bidBrowser.SetUiData();
			}
		}

		private void SortData(object sender, BidBrowserSortDataEventArgs e)
		{
			// Sorting is passed to the shared numeric sort.
			Utilities.Utilities.SortDataNumeric(this, e);
		}

		
		/// <summary>
		/// Replaces the Revit selection with every element the browser holds. Elements that cannot
		/// be added are skipped one by one, and any other error is only logged.
		/// </summary>
		public override void SelectAllElementsInRevit()
		{
			try
			{
				List<ElementInfoCS> eic = GetAllElements();
				commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
				foreach (ElementInfoCS el in eic)
				{
					try
					{
						commandData.Application.ActiveUIDocument.Selection.Elements.Add(el.Element);
					}
					catch
					{ 
					}
				}
			}
			catch(Exception ex)
			{
				DebugUtilities.WriteLine(" aaaa  ",ex);
			}
		}

		public override void SelectGridViewElementsInRevit()
		{
			try
			{
				// Each grid row is a group, so the elements of every shown group are selected,
				// found in the element table by the group's field values as in Agregate.
				string columnsAndSorting;
				string[] selectedFields = controler.GetFilterSelectedFields(out columnsAndSorting);
				commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
				foreach (DataGridViewRow row in bidBrowser.dataGridView.Rows)
				{
					// Grid rows with no bound DataRowView are skipped.
					DataRowView group = row.DataBoundItem as DataRowView;
					if (group == null)
					{
						continue;
					}
					string rowFilter = "";
					foreach (string field in selectedFields)
					{
						rowFilter += " AND " + DataSetUtilities.GetString4RowFilter(field, group[field]);
					}
					// The filter is cut the same way as in Agregate; members that fail to be added
					// are skipped without stopping the rest.
					foreach (DataRowView member in new DataView(_allElementsTable, rowFilter.Substring(5), "", DataViewRowState.CurrentRows))
					{
						try
						{
							commandData.Application.ActiveUIDocument.Selection.Elements.Add((member["AGAElementHid"] as ElementInfoCS).Element);
						}
						catch
						{ 
						}
					}
				}
			}
			catch(Exception ex)
			{
				DebugUtilities.WriteLine(" aaaa  ",ex);
			}
		}
	}
}
