/*
 * Places a grid family instance inside a Revit space, sizes it, and places family instances at a
 * 2D array of points. CreateSpecialGridOnCeilingOrDefault gets an insertion height from
 * GetCeilingOrDefault. It passes that height to CreateSpecialGridOnXYZ, which fits a bounding
 * rectangle to the space's convex hull, anchors the instance at a corner beside the wall, and
 * writes its Width and Length. GetCeilingOrDefault relies on GetAllElementsInSpatialElements and
 * GetCategorysFilter to find ceilings that belong to the space. PlaceOnCoords sends each point to
 * an IElementInsertion method chosen by the symbol's hosting behaviour. InitalizeGrid and the
 * count setters fill in the instance parameters whose names are held in the static strings below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Calculate.Polygons;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements
{
  public class SpecialGrid
  {
    /// <summary>
    /// Insertion height in Revit internal units (feet), used when the document's display unit
    /// system is metric. The same value is also the room-height threshold in GetCeilingOrDefault.
    /// </summary>
    public static double gridInsertOffsetMETRIC = 8.202099737525;
    /// <summary>
    /// Default insertion height in feet, used unless the metric or room-height rule in
    /// GetCeilingOrDefault replaces it.
    /// </summary>
    public static double gridInsertOffsetIMPERIAL = 9.0;
    public static string GridWidthParameter = "Width";
    public static string GridLengthParameter = "Length";
    public static string GridOffsetParameter = "Offset";
    /// <summary>
    /// InitalizeGrid sets this parameter to 1 before writing the X and Y counts.
    /// </summary>
    public static string GridPredefinedNumberParameter = "Use Predefined Number";
    public static string GridXCountName = "Number X";
    public static string GridYCountName = "Number Y";

    /// <summary>
    /// Only the Z of the computed point matters, because CreateSpecialGridOnXYZ takes X and Y from
    /// the space's rectangle. The wall decides which side of the rectangle the grid is anchored to.
    /// </summary>
    public static FamilyInstance CreateSpecialGridOnCeilingOrDefault(ExternalCommandData commandData,
      Space space, Wall wall, string familyName)
    {
      XYZ ceilingOrDefault = SpecialGrid.GetCeilingOrDefault(commandData.Application.ActiveUIDocument.Document, space);
      return SpecialGrid.CreateSpecialGridOnXYZ(commandData, space, ceilingOrDefault, familyName, wall);
    }

    /// <summary>
    /// Returns the lower intersection between the first ceiling in the space and a vertical line
    /// through the space's bounding-box midpoint. If that fails, it returns a point with X and Y at
    /// zero and a default Z.
    /// </summary>
    public static XYZ GetCeilingOrDefault(Document doc, SpatialElement spatialElements)
    {
      List<Element> elementsInSpatialElements = SpecialGrid.GetAllElementsInSpatialElements(new List<SpatialElement>()
      {
        spatialElements
      }, new List<int>()
      {
        (int) BuiltInCategory.OST_Ceilings
      });
      // Only the first matching ceiling is tested, in whatever order the collector returned the
      // ceilings.
      if (elementsInSpatialElements.Count > 0)
      {
        Element host = elementsInSpatialElements[0];
        List<Face> facesMethod = null;
        // An unbound line through the midpoint, pointing along Z, so it meets the ceiling whether
        // the ceiling is above or below that point.
        Line line = doc.Application.Create.NewLineUnbound(MyGeometry.GetBoundingBoxMidPoint(spatialElements.get_BoundingBox(null)), XYZ.BasisZ);
        List<XYZ> xyzList = MyGeometry.FindIntersectionsMethod(line, host, ref facesMethod, doc.Application);
        // Only exactly two hits are used, and the lower Z is kept. Any other count falls through
        // to the defaults below.
        if (xyzList.Count == 2)
        {
          XYZ xyz = xyzList[0];
          if ((double) xyzList[1].Z < (double) xyzList[0].Z)
            xyz = xyzList[1];
          return xyz;
        }
      }
      // The defaults are applied in order, so each later rule overrides the earlier one: imperial
      // height first, then the metric height, then the room-height rule.
      XYZ xyz1 = new XYZ(0.0, 0.0, SpecialGrid.gridInsertOffsetIMPERIAL);
      try
      {
        if (doc.DisplayUnitSystem == DisplayUnit.METRIC)
          xyz1 = new XYZ(0.0, 0.0, SpecialGrid.gridInsertOffsetMETRIC);
      }
      catch
      {
      }
      // Rooms lower than the threshold get their bounding-box top instead. For example, Min.Z 0
      // and Max.Z 7.5 gives a height of 7.5, which is below 8.2021, so Z becomes
      // RoundTruncate(7.5). Any exception leaves the earlier default in place.
      try
      {
        BoundingBoxXYZ boundingBox = spatialElements.get_BoundingBox(null);
        if (boundingBox != null)
        {
          double num = boundingBox.Max.Z - boundingBox.Min.Z;
          if (num < 8.202099737525)
            xyz1 = new XYZ(0.0, 0.0, DoubleUtilities.RoundTruncate(spatialElements.get_BoundingBox(null).Max.Z));
        }
      }
      catch
      {
      }
      return xyz1;
    }

    /// <summary>
    /// Walks every cell of coords and skips null cells. Each point goes to the insertion manager
    /// with its 1-based row and column. All inserted elements are returned in one flat list.
    /// </summary>
    public static List<InsertedElement> PlaceOnCoords(IElementInsertion insertManager, Document doc, XYZ[,] coords, FamilySymbol fs, SpatialElement spatialElement, Level level = null)
    {
      List<InsertedElement> insertedElementList = new List<InsertedElement>();
      Outline outline = null;
      if (spatialElement != null)
      {
        // The spatial element's bounding-box outline is passed on to limit host searches. It stays
        // null when there is no spatial element or no bounding box.
        BoundingBoxXYZ boundingBox = spatialElement.get_BoundingBox(null);
        if (boundingBox != null)
          outline = FilteredElementCollectorUtilities.GetOutline(boundingBox);
      }
      FamilyHostingBehavior familyHostingBehavior = ElementInfoCS.GetFamilyHostingBehavior(fs);
      for (int index1 = 0; index1 < coords.GetLength(0); ++index1)
      {
        for (int index2 = 0; index2 < coords.GetLength(1); ++index2)
        {
          if (coords[index1, index2] != null)
          {
            // This point sits one foot below the target and is passed to the host-based insert
            // methods as their second point.
            XYZ xyz1 = new XYZ(coords[index1, index2].X, coords[index1, index2].Y, coords[index1, index2].Z - 1.0);
            if (xyz1 != null)
            {
              List<InsertedElement> insertedElements1 = new List<InsertedElement>();
              bool toleranceDistance = true;
              switch (familyHostingBehavior)
              {
                case FamilyHostingBehavior.None:
                  XYZ pointToPlace1 = new XYZ(coords[index1, index2].X, coords[index1, index2].Y, coords[index1, index2].Z);
                  InsertedElement insertedElement = insertManager.AddNoneSingle(doc, pointToPlace1, fs, index1 + 1, index2 + 1, level);
                  if (insertedElement != null)
                  {
                    insertedElements1.Add(insertedElement);
                    break;
                  }
                  break;
                // Wall-hosted symbols place nothing here.
                case FamilyHostingBehavior.Wall:
                  break;
                case FamilyHostingBehavior.Floor:
                  insertManager.AddFloorSingle(doc, fs, insertedElements1, toleranceDistance, doc, coords[index1, index2], xyz1, index1 + 1, index2 + 1, level, outline);
                  break;
                case FamilyHostingBehavior.Ceiling:
                  insertManager.AddCeilingSingle(doc, fs, insertedElements1, toleranceDistance, doc, coords[index1, index2], xyz1, index1 + 1, index2 + 1, level, outline);
                  break;
                case FamilyHostingBehavior.Roof:
                  insertManager.AddRoofSingle(doc, fs, insertedElements1, toleranceDistance, doc, coords[index1, index2], xyz1, index1 + 1, index2 + 1, level, outline);
                  break;
                case FamilyHostingBehavior.Face:
                  // Search radius around the lowered point. It reaches from that point to the
                  // outline's top plus one foot, or is 2.0 when there is no outline. For example,
                  // an outline top at 10 and a point Z of 8 gives 10 − 7 + 1 = 4.
                  double num = 2.0;
                  if (outline != null)
                    num = outline.MaximumPoint.Z - xyz1.Z + 1.0;
                  FilteredElementCollector byPoint = FilteredElementCollectorUtilities.GetFilteredElementCollectorByPoint(doc, xyz1, num);
                  XYZ pointToPlace2 = xyz1;
                  FilteredElementCollector collector1 = byPoint;
                  // Face-hosted placement only considers ceiling instances near the point.
                  FilteredElementCollector collector2 = collector1.OfCategory(BuiltInCategory.OST_Ceilings).WhereElementIsNotElementType();
                  insertManager.AddFaceSingle(doc, fs, insertedElements1, toleranceDistance, doc, coords[index1, index2], pointToPlace2, index1 + 1, index2 + 1, level, collector2);
                  break;
              }
              insertedElementList.AddRange(insertedElements1);
            }
          }
        }
      }
      return insertedElementList;
    }

    /// <summary>
    /// Collects elements in each spatial element's bounding box that pass the category filter. An
    /// element is kept only if its resolved space has the same UniqueId, which excludes neighbours
    /// that merely overlap the box.
    /// </summary>
    public static List<Element> GetAllElementsInSpatialElements(List<SpatialElement> spatialElements, ICollection<int> categoryIds)
    {
      ElementFilter categorysFilter = SpecialGrid.GetCategorysFilter(categoryIds);
      List<Element> elementList1 = new List<Element>();
      foreach (SpatialElement spatialElement in spatialElements)
      {
        string uniqueId = spatialElement.UniqueId;
        FilteredElementCollector binBoxFilteredElementCollector = FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(spatialElement);
        if (binBoxFilteredElementCollector != null)
        {
          foreach (Element element in binBoxFilteredElementCollector.WhereElementIsNotElementType().WherePasses(categorysFilter))
          {
            if (element != null)
            {
              Space space = ElementInfoCS.GetSpace(element, null);
              if (space != null && space.UniqueId == uniqueId)
                elementList1.Add(element);
            }
          }
        }
      }
      return elementList1;
    }

    /// <summary>
    /// Combines one filter per category id with OR, so an element matching any listed category
    /// passes.
    /// </summary>
    public static ElementFilter GetCategorysFilter(ICollection<int> categoryIds)
    {
      List<ElementFilter> categoryFilter = ElementFilterUtilities.GetCategoryFilter(categoryIds);
      LogicalOrFilter logicalOrFilter = new LogicalOrFilter(categoryFilter);
      return logicalOrFilter;
    }

    /// <summary>
    /// Returns the placed and sized instance. It returns null when no Generic Model symbol matches
    /// familyName or when placement throws.
    /// </summary>
    public static FamilyInstance CreateSpecialGridOnXYZ(ExternalCommandData commandData, SpatialElement space, XYZ pointToPlace, string familyName, Element wall = null)
    {
      List<XYZ> list1 = PolygonXYZManager.GetBoundryPoints(space).ToList<XYZ>();
      // Uses the convex hull so the rectangle fitting works on a convex outline.
      list1 = PolygonXYZ.MakeConvexHull(list1);
      Curve wallCurve = MyGeometry.GetLocationCurveCurve(wall);
      PolygonXYZ polygonXyz = new PolygonXYZ(list1.ToArray());
      // Orders the hull points by their distance to the wall's location curve. The two nearest
      // define the edge handed to the polygon, so at least two hull points are required.
      List<XYZ> xyzList = list1.Select<XYZ, PointDistance<XYZ, double>>((Func<XYZ, PointDistance<XYZ, double>>) (point => new PointDistance<XYZ, double>(point, wallCurve.Distance(point)))).OrderBy<PointDistance<XYZ, double>, double>((Func<PointDistance<XYZ, double>, double>) (a => a.distance)).Select<PointDistance<XYZ, double>, XYZ>((Func<PointDistance<XYZ, double>, XYZ>) (a => a.point)).ToList<XYZ>();
      polygonXyz.neededPoint1 = xyzList[0];
      polygonXyz.neededPoint2 = xyzList[1];
      polygonXyz._document = commandData.Application.ActiveUIDocument.Document;
      polygonXyz.edge = commandData.Application.Application.Create.NewLineUnbound(xyzList[0], MyGeometry.GetVector(xyzList[0], xyzList[1]));
      // Points are reversed to counter-clockwise order before the rectangle search.
      if (polygonXyz.PolygonIsOrientedClockwise())
        Array.Reverse(polygonXyz.Points);
      list1 = polygonXyz.FindSmallestBoundingRectangle().ToList<XYZ>();
      XYZ edgePointMaxX;
      XYZ edgePointMinX;
      polygonXyz.GetEdgePoints(out edgePointMaxX, out edgePointMinX);
      // Sorting the two edge points by X, then Y, makes p3 (the lower-X point) the anchor.
      // otherCornerOnEdge is the far end of that edge.
      List<XYZ> list3 = new List<XYZ>()
      {
        edgePointMaxX,
        edgePointMinX
      }.OrderBy<XYZ, double>((Func<XYZ, double>) (x => x.X)).ThenBy<XYZ, double>((Func<XYZ, double>) (x => x.Y)).ToList<XYZ>();
      XYZ p3 = list3[0];
      XYZ otherCornerOnEdge = list3[1];
      // Picks the rectangle corner farthest from otherCornerOnEdge. Measured from p3, it gives the
      // second direction (vector2) and the Width (num2), while the edge gives vector1 and the
      // Length (num1).
      XYZ p1_1 = list1.Select<XYZ, PointDistance<XYZ, double>>((Func<XYZ, PointDistance<XYZ, double>>) (point => new PointDistance<XYZ, double>(point, point.DistanceTo(otherCornerOnEdge)))).OrderByDescending<PointDistance<XYZ, double>, double>((Func<PointDistance<XYZ, double>, double>) (a => a.distance)).Select<PointDistance<XYZ, double>, XYZ>((Func<PointDistance<XYZ, double>, XYZ>) (a => a.point)).ToList<XYZ>()[0];
      XYZ vector1 = MyGeometry.GetVector(p3, otherCornerOnEdge);
      XYZ vector2 = MyGeometry.GetVector(p3, p1_1);
      double num1 = p3.DistanceTo(otherCornerOnEdge);
      double num2 = p3.DistanceTo(p1_1);
      if (list1.Count > 0)
      {
        Element specialGridFamilySymbol = SpecialGrid.GetSpecialGridFamilySymbol(commandData.Application.ActiveUIDocument.Document, familyName);
        if (specialGridFamilySymbol != null && specialGridFamilySymbol is FamilySymbol)
        {
          FamilySymbol familySymbol = specialGridFamilySymbol as FamilySymbol;
          FamilyInstance specialGrid = null;
          try
          {
            Level level = space.Level;
            // A space without a level falls back to the level found at the insertion height.
            if (space.Level == null)
              level = LevelUtil.GetLevelByElevation(pointToPlace.Z, true, commandData.Application.ActiveUIDocument.Document, false);
            if (level != null)
            {
              XYZ xyz = new XYZ(p3.X, p3.Y, pointToPlace.Z);
              // The instance is created on the level's plane with vector1 as its reference
              // direction. Its location is then set again to the exact corner at the requested Z.
              specialGrid = commandData.Application.ActiveUIDocument.Document.Create.NewFamilyInstance(level.PlaneReference, xyz, vector1, familySymbol);
              (specialGrid.Location as LocationPoint).Point = xyz;
            }
          }
          catch
          {
            return null;
          }
          // When the instance faces away from vector2, it is moved to the other edge corner and
          // rotated about a vertical axis through that corner by −2·angle(vector2, vector1).
          // Perpendicular vectors give −π, a half turn, so it then faces vector2 and its reference
          // direction points back toward p3.
          if (specialGrid.FacingOrientation.IsAlmostEqualTo(vector2.Negate()))
          {
            XYZ xyz = new XYZ(otherCornerOnEdge.X, otherCornerOnEdge.Y, pointToPlace.Z);
            (specialGrid.Location as LocationPoint).Point = xyz;
            double angle = -vector2.AngleTo(vector1) * 2.0;
            Line line = commandData.Application.Application.Create.NewLineUnbound(otherCornerOnEdge, XYZ.BasisZ);
            ElementTransformUtils.RotateElement(commandData.Application.ActiveUIDocument.Document, specialGrid.Id, line, angle);
          }
          // Width and Length are written in their own transaction, after placement and any
          // rotation.
          GlobalTransaction.StartTransaction();
          ParameterSetter.WriteDoubleParameterToFamilyInstance(specialGrid, SpecialGrid.GridWidthParameter, DisplayUnitType.DUT_DECIMAL_FEET, num2);
          ParameterSetter.WriteDoubleParameterToFamilyInstance(specialGrid, SpecialGrid.GridLengthParameter, DisplayUnitType.DUT_DECIMAL_FEET, num1);
          GlobalTransaction.CommitTransaction();
          return specialGrid;
        }
      }
      return null;
    }

    /// <summary>
    /// Returns the first Generic Model type whose family name equals familyName (a case-sensitive
    /// string comparison), or null.
    /// </summary>
    public static Element GetSpecialGridFamilySymbol(Document doc, string familyName)
    {
      foreach (Element element in new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_GenericModel).WherePasses(new ElementIsElementTypeFilter()).ToElements())
      {
        if (element is FamilySymbol)
        {
          FamilySymbol familySymbol = element as FamilySymbol;
          if (familySymbol != null && familySymbol.Family.Name == familyName)
            return element;
        }
      }
      return null;
    }

    /// <summary>
    /// Sets up a newly placed grid as a 2×2 grid using the predefined-number mode.
    /// </summary>
    public static void InitalizeGrid(FamilyInstance specialGrid, bool setOffset = true)
    {
      GlobalTransaction.StartTransaction();
      // Offset is written before it is read on the next line, so with setOffset the Diffuser
      // Elevation becomes 0. Otherwise it copies the instance's current Offset.
      if (setOffset)
        ParameterSetter.WriteDoubleParameterToFamilyInstance(specialGrid, SpecialGrid.GridOffsetParameter, DisplayUnitType.DUT_DECIMAL_FEET, 0.0);
      ParameterSetter.WriteDoubleParameterToFamilyInstance(specialGrid, "Diffuser Elevation", DisplayUnitType.DUT_DECIMAL_FEET, specialGrid.get_Parameter(SpecialGrid.GridOffsetParameter).AsDouble());
      specialGrid.get_Parameter(SpecialGrid.GridPredefinedNumberParameter).Set(1);
      SpecialGrid.SetXItemCount(specialGrid, 2);
      SpecialGrid.SetYItemCount(specialGrid, 2);
      GlobalTransaction.CommitTransaction();
    }

    /// <summary>
    /// Any exception, such as the instance lacking the parameter, is swallowed and the count stays
    /// unchanged. SetYItemCount behaves the same way.
    /// </summary>
    internal static void SetXItemCount(FamilyInstance specialGrid, int XItemsCount)
    {
      try
      {
        specialGrid.get_Parameter(SpecialGrid.GridXCountName).Set(XItemsCount);
      }
      catch
      {
      }
    }

    internal static void SetYItemCount(FamilyInstance specialGrid, int YItemsCount)
    {
      try
      {
        specialGrid.get_Parameter(SpecialGrid.GridYCountName).Set(YItemsCount);
      }
      catch
      {
      }
    }
  }
}
