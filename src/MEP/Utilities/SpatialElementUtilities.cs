/*
 * Finds Revit elements that lie in rooms or spaces and answers simple questions about those
 * spatial elements. The two search methods share a pattern: a collector limited to the spatial
 * element's bounding box and narrowed to the given categories. For family instances, a second
 * check keeps only those whose own spatial element has the same UniqueId, because the bounding box
 * is only a coarse bound. The remaining methods branch on whether the spatial element is a Room or
 * a Space.
 */
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using System;
using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.MEP.Utilities
{
	public class SpatialElementUtilities
	{
		public static List<FamilyInstance> GetAllFamilyInstancesInSpatialElements(List<SpatialElement> foundSpatialElements, ICollection<int> categoryIds)
		{
			ElementFilter categoriesFilter = FilteredElementCollectorUtilities.GetCategoriesFilter(categoryIds);
			List<FamilyInstance> list = new List<FamilyInstance>();
			foreach (SpatialElement foundSpatialElement in foundSpatialElements)
			{
				// This UniqueId is compared against the space each candidate instance reports. A
				// spatial element listed twice in the input adds its instances twice.
				string uniqueId = foundSpatialElement.UniqueId;
				FilteredElementCollector filteredElementCollectorByBoundingBoxXYZ = FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(foundSpatialElement);
				if (filteredElementCollectorByBoundingBoxXYZ != null)
				{
					filteredElementCollectorByBoundingBoxXYZ.OfClass(typeof(FamilyInstance)).WhereElementIsNotElementType().WherePasses(categoriesFilter);
					foreach (Element item in filteredElementCollectorByBoundingBoxXYZ)
					{
						if (item is FamilyInstance)
						{
							FamilyInstance familyInstance = item as FamilyInstance;
							Space space = ElementInfoCS.GetSpace(familyInstance);
							if (space != null && space.UniqueId == uniqueId)
							{
								list.Add(familyInstance);
							}
						}
					}
				}
			}
			return list;
		}

		public static List<Element> GetAllElementsInSpatialElements(SpatialElement spatialElement, ICollection<int> categoryIds, bool searchOnlyForInstance = false)
		{
			ElementFilter categoriesFilter = FilteredElementCollectorUtilities.GetCategoriesFilter(categoryIds);
			List<Element> list = new List<Element>();
			string uniqueId = spatialElement.UniqueId;
			// As in the method above, a null collector gives no elements instead of failing.
			FilteredElementCollector filteredElementCollectorByBoundingBoxXYZ = FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(spatialElement);
			if (filteredElementCollectorByBoundingBoxXYZ == null)
			{
				return list;
			}
			// When searchOnlyForInstance is false, no containment check is made: every non-type
			// element of the chosen categories in the bounding box is returned.
			if (searchOnlyForInstance)
			{
				filteredElementCollectorByBoundingBoxXYZ.OfClass(typeof(FamilyInstance)).WhereElementIsNotElementType().WherePasses(categoriesFilter);
			}
			else
			{
				filteredElementCollectorByBoundingBoxXYZ.WhereElementIsNotElementType().WherePasses(categoriesFilter);
			}
			foreach (Element item in filteredElementCollectorByBoundingBoxXYZ)
			{
				if (item != null && (!searchOnlyForInstance || item is FamilyInstance))
				{
					if (searchOnlyForInstance)
					{
						// An exception while resolving an element's spatial element drops only
						// that element and does not abort the search.
						try
						{
							SpatialElement spatialElement2 = MyElement.GetSpatialElement(item);
							if (spatialElement2 != null && spatialElement2.Id != null && !string.IsNullOrEmpty(spatialElement2.UniqueId) && spatialElement2.UniqueId.Equals(uniqueId))
							{
								list.Add(item);
							}
						}
						catch
						{
						}
						continue;
					}
					try
					{
						if (item != null && item.Category != null && item.Category.Id != null)
						{
							list.Add(item);
						}
					}
					catch
					{
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Returns null when the element is neither a Room nor a Space, or when the boundary lookup
		/// throws; the exception is only logged.
		/// </summary>
		public static List<Curve> GetBoundaryCurveList(SpatialElement spatialElement, SpatialElementBoundaryOptions options)
		{
			try
			{
				if (spatialElement is Room)
				{
					return RoomUtilities.GetBoundaryCurveList(spatialElement as Room, options);
				}
				if (spatialElement is Space)
				{
					return SpaceUtilities.GetBoundaryCurveList(spatialElement as Space, options);
				}
			}
			catch (Exception E)
			{
				DebugUtilities.WriteLine(" GetBoundaryCurveList(SpatialElement spatialElement, SpatialElementBoundaryOptions options)  ", E);
			}
			return null;
		}

		public static bool IsPointInSpatialElement(SpatialElement spatialElement, XYZ point)
		{
			if (spatialElement != null)
			{
				// Space is tried before Room. Any other SpatialElement type gives false, as does a
				// null argument.
				Space space = spatialElement as Space;
				if (space != null)
				{
					return space.IsPointInSpace(point);
				}
				Room room = spatialElement as Room;
				if (room != null)
				{
					return room.IsPointInRoom(point);
				}
			}
			return false;
		}

		public static bool SpatialElementHasBounds(SpatialElement spatialElement)
		{
			if (spatialElement != null)
			{
				// Uses default boundary options, so the result is true whenever at least one
				// boundary loop is returned.
				SpatialElementBoundaryOptions options = new SpatialElementBoundaryOptions();
				IList<IList<BoundarySegment>> boundarySegments = spatialElement.GetBoundarySegments(options);
				if (boundarySegments != null && boundarySegments.Count > 0)
				{
					return true;
				}
			}
			return false;
		}
	}
}
