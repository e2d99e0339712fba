/*
 * Gathers every non-type element of the categories found in the current Revit selection, from each
 * document DocumentManager returns, and shows them in FormAnalyseQuantities1 inside one
 * transaction. Proceed sets up the documents, calls GetData and starts the transaction, then
 * loops. Each round it builds a fresh form with a controller and shows it, re-showing it after
 * each single-element pick. On a Refresh exit it clears both element collections and calls GetData
 * again. GetData derives the parameters file name from the selected categories and fills
 * _allElements and _selectedElements through GetElementInfoPartial, which reads only the parameter
 * groups that GetSelectedGroups returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using RevitAPI = Autodesk.Revit.DB;
using ElementFilter = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations.ElementFilter;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2.Controllers;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.AnalyzeQuantities
{
	/// <summary>
	/// Analizuje parametry w elemtnach w revit i prezentuje analize w formularzu
	/// </summary>
	public class AnalyseQuantities1
	{
		#region variables

		// variables to support multiply documents
		private List<Document> _allDocuments;

		/// <summary>
		/// Starting file name, replaced by GetData once the selected categories are known; it is
		/// passed to every form and also builds the file names of the fallback controller in
		/// GetSelectedGroups.
		/// </summary>
		private string categorySelectedParametersXmlFile = "_defaultSelectedParameters.xml";
		/// <summary>
		/// Holds the category name only when exactly one category is selected; it is appended to
		/// the form title, and GetData empties it again as soon as a second category appears.
		/// </summary>
		private string selectedCategoriesName = "";

		/// <summary>
		/// Shared with each form shown by Proceed; every element read by GetData is added both here
		/// and to _selectedElements, and both are cleared before a refresh.
		/// </summary>
		private List<ElementInfoCS> _allElements = new List<ElementInfoCS>();
		private HashSet<ElementInfoCS> _selectedElements = new HashSet<ElementInfoCS>();

		// variables to support one document
		private Transaction _transaction;
		


		/// <summary>
		/// Combined with a category name in GetData, so a selection of walls only gives
		/// "spap_Walls.xml".
		/// </summary>
		public string selectedParametersFilePreffix = "spap_";
		public string groupingFilePreffix = "groupingap_";

		private RevitAPI.View _view;
		
		public Document DbDocument;
		public UIDocument UiDocument;

		private ExternalCommandData _commandData;

		private FormAnalyseQuantities1 _form;
		private DataTable _allElementsDataTable;
		

		public ElementInfoControlerModify2 FormController;
		public MultiConfigurationController2 FormMultiConfigurationController;
		#endregion


		public void Proceed(ExternalCommandData commandData)
		{
			// Uses the localized form title as the transaction name; the null controller is
			// replaced inside the overload in any case.
			Proceed(commandData, Localization.GetString("FormAnalyseQuantities1"), null);

		}
		public void Proceed(ExternalCommandData commandData, string transactionName, ElementInfoControler controller)
		{
			GC.Collect();
			// Stays true after the first form is widened, so forms built on later refresh rounds
			// keep their own width.
			bool widthChanged = false;
			_commandData = commandData;
			_view = _commandData.View;
			DbDocument = _commandData.Application.ActiveUIDocument.Document;
			UiDocument = _commandData.Application.ActiveUIDocument;

			_allDocuments = DocumentManager.GetAllDocuments(DbDocument);

			// A failed read returns here, before any transaction has been started, so nothing
			// needs rolling back.
			if (!GetData()) return;


			
			

			// variables to support one document
			_transaction = new Transaction(DbDocument);
			// A single transaction spans every dialog round, including refreshes, so whatever
			// happens in the document during all rounds is committed or rolled back together.
			_transaction.Start(transactionName);

			try
			{
				do
				{
					_form = null;
					_form = new FormAnalyseQuantities1(_commandData, this, categorySelectedParametersXmlFile);
					_form.Text = transactionName;
					if (!string.IsNullOrEmpty(selectedCategoriesName))
					{
						_form.Text += " - " + selectedCategoriesName;
					}

					// The controller argument is always overwritten: a new
					// AnalyseParametersController when FormController is null, otherwise
					// FormController.
					if (FormController == null)
					{
						controller = new AnalyseParametersController();
					}
					else
					{
						controller = FormController;
					}

					if(FormMultiConfigurationController != null)
					{
						FormMultiConfigurationController.IsLoaded = false;
						_form.FormMultiConfigurationController = FormMultiConfigurationController;
					}

					_form.elementBrowser.selectedParametersFilePreffix =
						selectedParametersFilePreffix;
					_form.elementBrowser.groupingFilePreffix =
						groupingFilePreffix;

					if (!widthChanged && _form.Width < 900)
					{
						_form.Width = 900;
						widthChanged = true;
					}
					// The form gets the same collection instances that GetData fills, so a refresh
					// only has to clear and refill them.
					_form.ShowDialog(_allDocuments, _allElements, _selectedElements, 
						categorySelectedParametersXmlFile, controller);


					// Runs a pick in Revit, then shows the same form again with ShowDialog(true);
					// this repeats for as long as the form keeps closing with PickOneElement.
					while (_form.ExitCode == FormAnalyseQuantities1.ExitCodes.PickOneElement)
					{
						MyElement.PickOne(UiDocument);
						// modeless execution
						_form.ExitCode = FormAnalyseQuantities1.ExitCodes.Undefined;
						_form.ShowDialog(true);
					}

					// Any exit code other than Refresh leaves the loop, as does a GetData that
					// returns false after a refresh.
					if (_form.ExitCode != FormAnalyseQuantities1.ExitCodes.Refresh)
					{
						break;
					}

					_form.ExitCode = FormAnalyseQuantities1.ExitCodes.Undefined;


					// Cleared before GetData refills it, otherwise refreshed elements would be
					// duplicated. The selected set is cleared too.
					_allElements.Clear();
					_selectedElements.Clear();
				} while (GetData());

				// Only the last form's OK result commits; every other close, and any exception
				// logged by the catch, falls through to RollBack.
				if (_form.DialogResult ==
					DialogResult.OK)
				{
					_transaction.Commit();
					return;
				}
			}
			catch (Exception ex) { DebugUtilities.WriteLine(" Proceed(ExternalCommandData commandData, string transactionName, PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.ElementInfoControler controller) ", ex); }

			_transaction.RollBack();
		}

		public bool GetData()
		{
			try
			{
				// Keyed by the category's integer id, so each category is added once however many
				// selected elements share it.
				Dictionary<int, Category> categories = new Dictionary<int, Category>();

				// An empty selection gives no categories, so no elements are read, yet GetData
				// still returns true.
				foreach (Element selElem in UiDocument.Selection.Elements)
				{
					if (
						selElem != null
						&& selElem.Category != null
						&& selElem.Category.Id != null
						&& !categories.ContainsKey(selElem.Category.Id.IntegerValue))
					{
						categories.Add(selElem.Category.Id.IntegerValue, selElem.Category);
						// Example: selecting walls then doors sets "spap_Walls.xml" at the first
						// wall and "spap__Default.xml" at the first door; only the first category
						// also sets the default configuration's category.
						if( categories.Count == 1 )
						{
							categorySelectedParametersXmlFile = selectedParametersFilePreffix + selElem.Category.Name + ".xml";
							selectedCategoriesName = selElem.Category.Name;

							// Ustal kategorię dla Default Configuration
							// żeby kolumny ładne były
							if(FormController != null && FormController.DefaultConfiguration != null)
							{
								FormController.DefaultConfiguration.SetCategoryData(
									selElem.Category.Id.IntegerValue);
							}

						}
						else
						{
							categorySelectedParametersXmlFile = selectedParametersFilePreffix + "_Default.xml";
							selectedCategoriesName = "";
						}
					}
				}

				
				GetElementInfoPartial(categories);

				return true;
			}
			catch (Exception ex){ DebugUtilities.WriteLine(" aaaaa ", ex); }
			// Returned on any exception, which ends Proceed or its refresh loop.
			return false;
		}

		/// <summary>
		/// zaczytuje wszystkie elementy należące do wybranych kategorii. grupy ustawione jako wszystkie
		/// </summary>
		/// <param name="categories">kategorie</param>
		private void GetElementsFull(Dictionary<int, Category> categories)
		{
			foreach (var cat in categories)
			{
				// The category id is resolved against the active document and then used to filter
				// every document in _allDocuments.
				ElementId catId = DocumentManager.GetCategory(
					this.DbDocument, cat.Key).Id;

				foreach (var doc in _allDocuments)
				{
					if (doc == null)
					{
						continue;
					}

					FilteredElementCollector collector = new FilteredElementCollector(doc);
					// Only element instances are collected; element types are excluded.
					collector.OfCategoryId(catId).WhereElementIsNotElementType();
					foreach (Element element in collector)
					{
						AddElementInfoCS2Collections(element);
					}

				}
			}
		}

		private void GetElementInfoPartial(Dictionary<int, Category> categories)
		{
			// Computed once, so every element in every category and document is read with the same
			// groups.
			ElementInfoCS.ElementFieldGroups agregatedFieldGroup = GetSelectedGroups();
			foreach (var cat in categories)
			{
				ElementId catId = DocumentManager.GetCategory(
					this.DbDocument, cat.Key).Id;

				foreach (var doc in _allDocuments)
				{
					if (doc == null)
					{
						continue;
					}

					FilteredElementCollector collector = new FilteredElementCollector(doc);
					collector.OfCategoryId(catId).WhereElementIsNotElementType();
					foreach (Element element in collector)
					{
						AddPartialElementInfoCS2Collections(element, agregatedFieldGroup);
					}

				}
			}
		}
		/// <summary>
		/// dodaje dane zawarte w navendties data grupie parametrów do kolekcji
		/// </summary>
		/// <param name="element"></param>
		private void AddPartialElementInfoCS2Collections(Element element, ElementInfoCS.ElementFieldGroups agregatedFieldGroup)
		{
			// Unlike AddElementInfoCS2Collections, which passes true, this passes false and then
			// fills fields only for the given groups.
			ElementInfoCS tempElemInfo = new ElementInfoCS(element, false);
			tempElemInfo.InitalizeFieldsByGroups(element, _allDocuments, false
				, agregatedFieldGroup);

			// Elements whose document path differs from the active document's, such as those from
			// other open documents, are marked ReadOnly.
			if (this.DbDocument.PathName != element.Document.PathName)
			{
				tempElemInfo.ReadOnly = true;
			}
			this._allElements.Add(tempElemInfo);
			// Every element read starts out selected.
			this._selectedElements.Add(tempElemInfo);
		}


		/// <summary>
		/// dodaje dane zawarte w element data do kolekcji
		/// alloelements oraz selected
		/// </summary>
		/// <param name="element"></param>
		private void AddElementInfoCS2Collections(Element element)
		{
			ElementInfoCS tempElemInfo = new ElementInfoCS(element, true);
			if (this.DbDocument.PathName != element.Document.PathName)
			{
				tempElemInfo.ReadOnly = true;
			}
			this._allElements.Add(tempElemInfo);
			this._selectedElements.Add(tempElemInfo);
		}

		/// <summary>
		/// zaczytuje grupy parametrów na podstawie danych wczytanych w 
		/// controller
		/// </summary>
		/// <returns></returns>
		private ElementInfoCS.ElementFieldGroups GetSelectedGroups()
		{
			// Without a form controller, a temporary one reads the saved files; with
			// "spap_Walls.xml" the grouping file is "groupingap_spap_Walls.xml".
			ElementInfoControlerModify2 controllerUsed = null;
			if (this.FormController == null)
			{
				controllerUsed = new ElementInfoControlerModify2(
					this.groupingFilePreffix + this.categorySelectedParametersXmlFile,
					this.categorySelectedParametersXmlFile,
					null
					);
			}
			else
			{
				controllerUsed = this.FormController;
			}

			// Groups are matched by their saved names, as in BidBrowserModify2.GetSelectedGroups.
			ElementFilter ef;
			ElementFilterSelected efs;
			controllerUsed.GetFilter(out ef, out efs);

			// Unmatched names add nothing; Common is always read.
			var ctgGroups = ElementInfoCS.ElementFieldGroups.Common;
			// With no selected-filter data the result is just Common.
			if (efs != null)
			{
				foreach (var item in efs.Groups)
				{
					if (item == "Architectural")
					{
						ctgGroups |= ElementInfoCS.ElementFieldGroups.Architectural;
					}
					if (item == "Common")
					{
						ctgGroups |= ElementInfoCS.ElementFieldGroups.Common;
					}
					if (item == "Host")
					{
						ctgGroups |= ElementInfoCS.ElementFieldGroups.Host;
					}
					if (item == "Mechanical")
					{
						ctgGroups |= ElementInfoCS.ElementFieldGroups.Mechanical;
					}
					// The saved name "Costs" maps to the flag Cost; names are compared exactly, so
					// {"Host","Costs"} gives Common | Host | Cost.
					if (item == "Costs")
					{
						ctgGroups |= ElementInfoCS.ElementFieldGroups.Cost;
					}
					if (item == "Assembly")
					{
						ctgGroups |= ElementInfoCS.ElementFieldGroups.Assembly;
					}
				}
			}

				return ctgGroups;


		}
	}
}
