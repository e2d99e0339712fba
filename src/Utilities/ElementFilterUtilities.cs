/*
 * Turns category ids or Category objects into Revit ElementCategoryFilter objects, one per usable
 * input, in a list the caller can combine.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
	/// <summary>
	/// General utility class
	/// </summary>
	public class ElementFilterUtilities {
		public static List<ElementFilter> GetCategoryFilter(ICollection<int> categorysIdInt) {
			List<ElementFilter> filterList = new List<ElementFilter>();
			foreach (int i in categorysIdInt) {
				// Each integer is cast straight to BuiltInCategory, so the inputs are expected to
				// be values such as (int)BuiltInCategory.OST_PipeCurves.
				BuiltInCategory cat = (BuiltInCategory) i;
				filterList.Add(new ElementCategoryFilter(cat));
			}
			return filterList;
		}

		public static List<ElementFilter> GetCategoryFilter(ICollection<Category> categorys) {
			List<ElementFilter> filterList = new List<ElementFilter>();
			foreach (Category cat in categorys) {
				// Null categories are skipped, so the list can be shorter than the input.
				if (cat != null)
					filterList.Add(new ElementCategoryFilter(cat.Id));
			}

			return filterList;
		}
	}
}
