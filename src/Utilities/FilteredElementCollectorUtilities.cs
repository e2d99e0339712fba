using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
    /// <summary>
    /// Collectors and filters used by the add-in: elements of categories, and elements whose bounding
    /// boxes meet a box, an element's box or a vertical line from a point.
    /// </summary>
    public static class FilteredElementCollectorUtilities
    {
        /// <summary>Passes elements of any of the categories (BuiltInCategory values).</summary>
        public static ElementFilter GetCategoriesFilter(ICollection<int> categoryIds)
        {
            List<ElementFilter> filters = new List<ElementFilter>();
            foreach (int categoryId in categoryIds)
            {
                filters.Add(new ElementCategoryFilter((BuiltInCategory)categoryId));
            }
            if (filters.Count == 1)
            {
                return filters[0];
            }
            return new LogicalOrFilter(filters);
        }

        /// <summary>The elements (not types) of the category.</summary>
        public static List<Element> GetElementsOfCategory(Document document, BuiltInCategory category)
        {
            return new FilteredElementCollector(document).OfCategory(category).WhereElementIsNotElementType().ToElements().ToList();
        }

        /// <summary>The smallest outline that holds the box, in model coordinates.</summary>
        public static Outline GetOutline(this BoundingBoxXYZ boundingBox)
        {
            Transform t = boundingBox.Transform ?? Transform.Identity;
            List<XYZ> corners = new List<XYZ>();
            foreach (double x in new double[] { boundingBox.Min.X, boundingBox.Max.X })
            {
                foreach (double y in new double[] { boundingBox.Min.Y, boundingBox.Max.Y })
                {
                    foreach (double z in new double[] { boundingBox.Min.Z, boundingBox.Max.Z })
                    {
                        corners.Add(t.OfPoint(new XYZ(x, y, z)));
                    }
                }
            }
            return new Outline(new XYZ(corners.Min(p => p.X), corners.Min(p => p.Y), corners.Min(p => p.Z)),
                new XYZ(corners.Max(p => p.X), corners.Max(p => p.Y), corners.Max(p => p.Z)));
        }

        /// <summary>
        /// The elements whose bounding boxes meet the element's own (the element itself included), or
        /// null when the element has no bounding box.
        /// </summary>
        public static FilteredElementCollector GetFilteredElementCollectorByBoundingBoxXYZ(Element element)
        {
            if (element == null || element.Document == null)
            {
                return null;
            }
            BoundingBoxXYZ boundingBox = element.get_BoundingBox(null);
            if (boundingBox == null)
            {
                return null;
            }
            return new FilteredElementCollector(element.Document).WherePasses(new BoundingBoxIntersectsFilter(GetOutline(boundingBox)));
        }

        /// <summary>
        /// The elements whose bounding boxes meet the box between the two points, widened by the
        /// tolerance in every direction.
        /// </summary>
        public static FilteredElementCollector GetFilteredElementCollectorByOutlinePoints(Document document, XYZ point1, XYZ point2, double tolerance)
        {
            if (document == null || point1 == null || point2 == null)
            {
                return null;
            }
            BoundingBoxIntersectsFilter filter = new BoundingBoxIntersectsFilter(new Outline(point1, point2));
            filter.Tolerance = Math.Abs(tolerance);
            return new FilteredElementCollector(document).WherePasses(filter);
        }

        /// <summary>
        /// The elements whose bounding boxes meet the vertical line from the point up by height (down
        /// when height is negative).
        /// </summary>
        public static FilteredElementCollector GetFilteredElementCollectorByPoint(Document document, XYZ point, double height)
        {
            if (document == null || point == null)
            {
                return null;
            }
            Outline outline = new Outline(point, new XYZ(point.X, point.Y, point.Z + height));
            return new FilteredElementCollector(document).WherePasses(new BoundingBoxIntersectsFilter(outline));
        }
    }
}
