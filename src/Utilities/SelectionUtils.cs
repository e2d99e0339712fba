/*
 * Gets Revit elements from the user in three ways: an interactive pick in the model, the current
 * selection, or a CategoryBrowserForm dialog that returns a FamilySymbol. The pick methods wrap
 * Selection.PickObject, catch every exception and return null instead of throwing, so callers must
 * check for null. The overloads with a ref canceled flag also tell a user cancel apart from other
 * failures. Several pick overloads clear the current selection first, so a later call to the
 * selection readers here finds it empty. GetElementInSpace combines both routes: it reads the
 * selection and falls back to a pick.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms;

using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
	public class SelectionUtils
	{
		/// <summary>
		/// Picks one object of objectType and resolves it to its Element, and unlike the overloads
		/// below it leaves the current selection untouched. Any exception, including the one Revit
		/// throws when the user presses Esc, is logged and becomes null.
		/// </summary>
		public static Element PromptUserToSelectInModel(UIDocument uiDoc, ObjectType objectType, string statusPrompt)
		{
			try
			{
				Reference selectedReference = uiDoc.Selection.PickObject(objectType, statusPrompt);
				if (selectedReference != null)
				{
					return uiDoc.Document.GetElement(selectedReference);
				}
			}
			catch (Exception e)
			{
                DebugUtilities.WriteLine(" aaaa  ", e);
			}
			return null;
		}

		public static Element PromptUserToSelectInModel(UIDocument uiDoc, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
		{
			try
			{
				// Empties the current selection before picking, so any preselection the caller
				// wanted to read afterwards is gone.
				uiDoc.Selection.Elements.Clear();
				Reference selectedReference = uiDoc.Selection.PickObject(objectType, selectionFilter, statusPrompt);
				if (selectedReference != null)
				{
					return uiDoc.Document.GetElement(selectedReference);
				}
			}
			catch (Exception e)
			{
                DebugUtilities.WriteLine(" aaaa  ", e);
			}
			return null;
		}

		/// <summary>
		/// A user cancel sets canceled to true. The flag is never set back to false, so the caller
		/// must initialize it. Any other error leaves the flag as it was and still returns null.
		/// </summary>
		public static Element PromptUserToSelectInModel(ExternalCommandData commandData, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt, ref bool canceled)
		{
			try
			{
				commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
				Reference selectedReference = commandData.Application.ActiveUIDocument.Selection.PickObject(objectType, selectionFilter, statusPrompt);
				if (selectedReference != null)
				{
					return commandData.Application.ActiveUIDocument.Document.GetElement(selectedReference);
				}
			}
			catch (Autodesk.Revit.Exceptions.OperationCanceledException e)
			{
                DebugUtilities.WriteLine(" Operation Canceled:  ", e);
				canceled = true;
				return null;
			}
			catch (Exception e)
			{
                DebugUtilities.WriteLine(" aaaa  ", e);
			}
			return null;
		}

		public static Element PromptUserToSelectInModel(ExternalCommandData commandData, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
		{
			try
			{
				commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
				Reference selectedReference = commandData.Application.ActiveUIDocument.Selection.PickObject(objectType, selectionFilter, statusPrompt);
				if (selectedReference != null)
				{
					return commandData.Application.ActiveUIDocument.Document.GetElement(selectedReference);
				}
			}
			catch (Exception e)
			{
                DebugUtilities.WriteLine(" aaaa  ", e);
			}
			return null;
		}

		public static Element PromptUserToSelectInModel(ExternalCommandData commandData, ObjectType objectType, string statusPrompt)
		{
			try
			{
				commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
				Reference selectedReference = commandData.Application.ActiveUIDocument.Selection.PickObject(objectType, statusPrompt);
				if (selectedReference != null)
				{
					return commandData.Application.ActiveUIDocument.Document.GetElement(selectedReference);
				}
			}
			catch (Exception e)
			{
                DebugUtilities.WriteLine(" aaaa  ", e);
			}
			return null;
		}

		/// <summary>
		/// Returns the raw Reference instead of an Element, which keeps sub-element data such as a
		/// picked face when objectType asks for one. The selection is not cleared here.
		/// </summary>
		public static Reference PromptUserToSelectInModelReference(ExternalCommandData commandData, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
		{
			try
			{
				Reference selectedReference = commandData.Application.ActiveUIDocument.Selection.PickObject(objectType, selectionFilter, statusPrompt);
				return selectedReference;
			}
			catch (Exception e)
			{
                DebugUtilities.WriteLine(" aaaa  ", e);
			}
			return null;
		}

		/// <summary>
		/// Forwards the active UIDocument to the UIDocument overload, which holds the pick and the
		/// cancel handling.
		/// </summary>
		public static Reference PromptUserToSelectInModelReference(ExternalCommandData commandData, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt, ref bool canceled)
		{
			UIDocument doc= commandData.Application.ActiveUIDocument ;
			return PromptUserToSelectInModelReference(doc, objectType, selectionFilter, statusPrompt, ref canceled);
		}

        public static Reference PromptUserToSelectInModelReference(Document document, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt, ref bool canceled)
        {
            // Wraps the database document in a UIDocument so the UI-level pick can run on it.
            var uiDoc = new UIDocument(document);
            return PromptUserToSelectInModelReference(uiDoc, objectType, selectionFilter, statusPrompt, ref canceled);
        }

        public static Reference PromptUserToSelectInModelReference(UIDocument uiDocument ,  ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt, ref bool canceled)
		{
			try
			{

                var uiDoc = uiDocument;

				Reference selectedReference = uiDoc.Selection.PickObject(objectType, selectionFilter, statusPrompt);

				return selectedReference;
			}
			catch (Autodesk.Revit.Exceptions.OperationCanceledException)
			{
				canceled = true;
				return null;
			}
			catch (Exception e)
			{
                DebugUtilities.WriteLine(" aaaa  ", e);
			}
			return null;
		}

		/// <summary>
		/// Keeps asking for a pick until the picked element's own string parameter, or that of its
		/// family type, equals valueForCheck. The comparison ignores case, done with ToLower on both sides. A cancel
		/// throws and ends the loop with null.
		/// </summary>
		public static Element PromptUserToSelectInModelWithParameterCheck(ExternalCommandData commandData, ObjectType objectType, ISelectionFilter selectionFilter,
			string statusPrompt, BuiltInParameter builtInParameter, string valueForCheck)
		{
			try
			{
				// An element that fails both checks is dropped without any message, and the user
				// is asked again with the same prompt.
				while (true)
				{
					Reference selectedReference = commandData.Application.ActiveUIDocument.Selection.PickObject(objectType, selectionFilter, statusPrompt);
					if (selectedReference != null)
					{
						Element elem = commandData.Application.ActiveUIDocument.Document.GetElement(selectedReference);
						if (elem != null)
						{
							Parameter p = elem.get_Parameter(builtInParameter);
							// Both sides are lowercased, so valueForCheck "Level 1" matches a
							// stored "LEVEL 1". A parameter with no value reads as the empty
							// string and matches only an empty valueForCheck. A null valueForCheck
							// throws here and ends the call with null through the outer catch.
							if (p != null && p.StorageType == StorageType.String && (p.AsString() ?? string.Empty).ToLower().Equals(valueForCheck.ToLower()))
							{
								return elem;
							}

							// When the instance's own parameter does not match, the same check
							// runs on its FamilySymbol, which covers values stored on the type.
							if (elem is FamilyInstance)
							{
								FamilySymbol fs = (elem as FamilyInstance).Symbol;
								p = fs.get_Parameter(builtInParameter);
								if (p != null && p.StorageType == StorageType.String && (p.AsString() ?? string.Empty).ToLower().Equals(valueForCheck.ToLower()))
								{
									return elem;
								}
							}
						}
					}
					else
					{
						break;// this is the same as null Element - most probably operation was canceled by the User
					}
				}
			}
			catch (Exception e)
			{
                DebugUtilities.WriteLine(" aaaa  ", e);
			}
			return null;
		}

		public static bool IsMultipleCategoriesSelected(ExternalCommandData commandData)
		{
			return IsMultipleCategoriesSelected(commandData.Application.ActiveUIDocument);
		}

		/// <summary>
		/// Returns true as soon as a second, different category id appears, and skips elements
		/// without a category. Example: a selection of wall, wall, door returns true at the door;
		/// walls only, or an empty selection, return false.
		/// </summary>
		public static bool IsMultipleCategoriesSelected(Autodesk.Revit.UI.UIDocument activeUiDocument)
		{
			Autodesk.Revit.DB.Category cat = null;
			foreach (Element elementId in activeUiDocument.Selection.Elements)
			{
				if (elementId != null && elementId.Category != null)
				{
					if (cat == null)
					{
						cat = elementId.Category;
					}
					else if (cat.Id != elementId.Category.Id)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Keeps the selection's iteration order and drops entries that are null or have no
		/// category.
		/// </summary>
		public static List<Element> GetElementsFromSelection(Autodesk.Revit.UI.UIDocument activeUiDocument)
		{
			List<Element> result = new List<Element>();
			foreach (Element elementId in activeUiDocument.Selection.Elements)
			{
				if (elementId != null && elementId.Category != null)
				{
					result.Add(elementId);
				}
			}
			return result;
		}

		/// <summary>
		/// catIds holds category ids as integers compared with Category.Id.IntegerValue. Built-in
		/// categories have negative ids, so a BuiltInCategory cast to int fits here.
		/// </summary>
		public static List<Element> GetElementsFromSelection(Autodesk.Revit.UI.UIDocument activeUiDocument,
			ICollection<int> catIds)
		{
			List<Element> result = new List<Element>();
			foreach (Element elementId in activeUiDocument.Selection.Elements)
			{
				if (elementId != null && elementId.Category != null)
				{
					if (catIds.Contains(elementId.Category.Id.IntegerValue))
					{
						result.Add(elementId);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Keeps, rather than removes, the selected elements whose category id is in categoryIds.
		/// The result equals GetElementsFromSelection with the same ids on the active UIDocument.
		/// </summary>
		public static List<Element> FilterOutElementsFromSelection(ExternalCommandData commandData, ICollection<int> categoryIds)
		{
			List<Element> result = new List<Element>();
			Autodesk.Revit.DB.ElementSet elemetns = commandData.Application.ActiveUIDocument.Selection.Elements;

			foreach (Element elementId in elemetns)
			{
				if (elementId != null && elementId.Category != null)
				{
					if (categoryIds.Contains(elementId.Category.Id.IntegerValue))
					{
						result.Add(elementId);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Uses the selection only when exactly one categorized element is selected. With none or
		/// several, for example two walls, the user is asked to pick, and null comes back if that
		/// pick fails or is cancelled.
		/// </summary>
		public static Element GetElementInSpace(UIDocument uiDoc)
		{
			Element elementInSpace = null;
			List<Element> elements = GetElementsFromSelection(uiDoc);
			if (elements.Count == 1)
			{
				elementInSpace = elements[0];
			}
			if (elementInSpace == null)
			{
				elementInSpace = SelectionUtils.PromptUserToSelectInModel(uiDoc, ObjectType.Element, Localization.GetString("messageSelectElementInSpace"));
			}
			return elementInSpace;
		}

		/// <summary>
		/// Shows the category browser limited to types of the given built-in category and returns
		/// the chosen FamilySymbol. Closing without OK, selecting nothing, or selecting an element
		/// that is not a FamilySymbol all give null.
		/// </summary>
		public static FamilySymbol PromptUserToSelectFamilySymbol(Autodesk.Revit.UI.ExternalCommandData commandData, 
			Autodesk.Revit.DB.BuiltInCategory category,
			string formCaption)
		{
			FamilySymbol selectedFamilySymbol = null;
			CategoryBrowserForm new_form = new CategoryBrowserForm();
			new_form.ShowKeepOldDimensionsCheckBox(false);
			new_form.buttonEditFamilySetVisible(false);
			new_form.buttonCloseVisible(true);
			new_form.buttonOkVisible(true);

			// The category is looked up in the active document's settings, and its Id scopes the
			// browser.
			Autodesk.Revit.DB.Category cat = commandData.Application.ActiveUIDocument.Document.Settings.Categories[category];
			new_form.InitializeForTypeChange(commandData, cat.Id, null);
			new_form.Text = formCaption;


			// OK alone is not enough: SelectedElementId must also be set. The element it names is
			// converted with as, so anything other than a FamilySymbol yields null.
			if (new_form.ShowDialog() == DialogResult.OK)
			{
				if (new_form.SelectedElementId != null)
				{
					Element element = ElementInfoCS.GetElement(commandData.Application.ActiveUIDocument.Document, new_form.SelectedElementId);
					selectedFamilySymbol = element as FamilySymbol;
				}
			}
			return selectedFamilySymbol;
		}

		/// <summary>
		/// Same flow as PromptUserToSelectFamilySymbol, with the type-name configuration button
		/// shown and cbc handed to the form after initialization.
		/// </summary>
		public static FamilySymbol PromptUserToSelectFamilySymbolOpening(Autodesk.Revit.UI.ExternalCommandData commandData,
			Autodesk.Revit.DB.BuiltInCategory category,
			string formCaption, Forms.CategoryBrowserController cbc)
		{
			FamilySymbol selectedFamilySymbol = null;
			CategoryBrowserForm new_form = new CategoryBrowserForm();
			new_form.ShowKeepOldDimensionsCheckBox(false);
			new_form.buttonEditFamilySetVisible(false);
			new_form.buttonCloseVisible(true);
			new_form.buttonOkVisible(true);
			new_form.buttonTypeNameConfigurationVisible(true);

			Autodesk.Revit.DB.Category cat = commandData.Application.ActiveUIDocument.Document.Settings.Categories[category];
			new_form.InitializeForTypeChange(commandData, cat.Id, null);
			new_form.Text = formCaption;

			new_form.SetCBC(cbc);

			if (new_form.ShowDialog() == DialogResult.OK)
			{
				if (new_form.SelectedElementId != null)
				{
					Element element = ElementInfoCS.GetElement(commandData.Application.ActiveUIDocument.Document, new_form.SelectedElementId);
					selectedFamilySymbol = element as FamilySymbol;
				}
			}
			return selectedFamilySymbol;
		}

		/// <summary>
		/// The browser lists only the families whose ids are in familyIdHash, not a whole category.
		/// </summary>
		public static FamilySymbol PromptToSelectFamilySymbol(ExternalCommandData commandData, string formCaption, HashSet<ElementId> familyIdHash)
		{
			FamilySymbol selectedFamilySymbol = null;
			CategoryBrowserForm new_form = new CategoryBrowserForm();
			new_form.ShowKeepOldDimensionsCheckBox(false);
			new_form.buttonEditFamilySetVisible(false);
			new_form.buttonCloseVisible(true);
			new_form.buttonOkVisible(true);

			new_form.InitializeForSpecifiedFamilies(commandData, familyIdHash, null);
			new_form.Text = formCaption;

			if (new_form.ShowDialog() == DialogResult.OK)
			{
				if (new_form.SelectedElementId != null)
				{
					Element element = ElementInfoCS.GetElement(commandData.Application.ActiveUIDocument.Document, new_form.SelectedElementId);
					selectedFamilySymbol = element as FamilySymbol;
				}
			}
			return selectedFamilySymbol;
		}

		/// <summary>
		/// Builds the set of categories to browse from the categories of the current selection,
		/// minus excludeCategories. FillCategories then collects the family ids for that set, and
		/// the browser opens on them.
		/// </summary>
		public static FamilySymbol PromptToSelectFamilySybolFromAllCategories(ExternalCommandData commandData, string formCaption,
			List<int> excludeCategories = null)
		{
			FamilySymbol selectedFamilySymbol = null;
			CategoryBrowserForm new_form = new CategoryBrowserForm();
			new_form.ShowKeepOldDimensionsCheckBox(false);
			new_form.buttonEditFamilySetVisible(false);
			new_form.buttonCloseVisible(true);
			new_form.buttonOkVisible(true);

			HashSet<ElementId> familyIdHash = new HashSet<ElementId>();

			HashSet<BuiltInCategory> includeCats = new HashSet<BuiltInCategory>();
			// Include selected categories
			if (commandData != null && commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0)
			{
				foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
				{
					if (element != null && element.Category != null && element.Category.Id != null)
					{
						try
						{
							// The category id is cast straight to BuiltInCategory, and the set
							// keeps each category once even when many selected elements share it.
							BuiltInCategory builtInCategory = (BuiltInCategory)element.Category.Id.IntegerValue;
							if (!includeCats.Contains(builtInCategory))
							{
								includeCats.Add(builtInCategory);
							}
						}
						catch
						{
						}
					}
				}
			}

			// Excluded ids are removed from the included set here and are also passed to
			// FillCategories below.
			if (excludeCategories != null)
			{
				foreach (int exCatId in excludeCategories)
				{
					try { includeCats.Remove((BuiltInCategory)exCatId); }
					catch { }
				}
			}

			// familyIdHash is filled through ref by FillCategories and then handed to Initialize,
			// so these two calls must stay in this order.
			CategoryBrowserForm.FillCategories(commandData.Application.ActiveUIDocument.Document, ref familyIdHash, includeCats,
				excludeCategories);
			new_form.Initialize(commandData, familyIdHash);
			new_form.Text = formCaption;

			if (new_form.ShowDialog() == DialogResult.OK)
			{
				if (new_form.SelectedElementId != null)
				{
					Element element = ElementInfoCS.GetElement(commandData.Application.ActiveUIDocument.Document, new_form.SelectedElementId);
					selectedFamilySymbol = element as FamilySymbol;
				}
			}
			return selectedFamilySymbol;
		}
	}
}
