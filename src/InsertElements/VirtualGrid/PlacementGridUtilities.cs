/*
 * Extension helpers that lay out Revit family instances on a virtual grid of points.
 * MoveXYElementsToPoints puts each inserted element on the grid cell named by its 1-based
 * XIndex/YIndex, then hands leftover elements the still-unused points. GroupByCoords splits
 * sub-component location points into runs lying along an orientation, each run sorted by distance
 * from an origin. Point matching throughout uses the IsAlmostEqualTo tolerance, not exact
 * equality. A dialog for picking a sprinkler type and a count of non-null grid cells complete the
 * set.
 */
using System.Linq;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid
{
  public static class PlacementGridUtilities
  {
    public static void MoveXYElementsToPoints(this System.Collections.Generic.List<InsertedElement> groupElements, Autodesk.Revit.DB.XYZ[,] coords)
    {
      var single = new System.Collections.Generic.List<InsertedElement>();
      // The clone is the pool of free points: cells used directly are nulled here, while coords
      // itself stays unchanged for the index lookups.
      var cClone = coords.Clone() as Autodesk.Revit.DB.XYZ[,];
      try
      {
        var cXLength = coords.GetLength(0);
        var cYLength = coords.GetLength(1);
        foreach (var element in groupElements)
        {
          // Indices are 1-based, so an element with XIndex 2, YIndex 1 on a 3×2 grid lands on
          // coords[1,0]. An index beyond the grid, or a null cell, defers the element to the
          // fallback pass.
          if ((element.XIndex <= cXLength) && (element.YIndex <= cYLength))
          {
            if (coords[element.XIndex - 1, element.YIndex - 1] != null)
            {
              ((element.Fi.Location as Autodesk.Revit.DB.LocationPoint)).Point = coords[element.XIndex - 1, element.YIndex - 1];
              cClone[element.XIndex - 1, element.YIndex - 1] = null;
            }
            else
              single.Add(element);
          }
          else
            single.Add(element);
        }
        // Each deferred element takes the first free point, scanning x then y, and that point is
        // removed from the pool. Elements left over once the pool is empty keep their current
        // location.
        if (single.Count > 0) // Если есть другие
        {
          foreach (var rangeElement in single)
          {
            Autodesk.Revit.DB.XYZ pointFound = null;
            var isPointFound = false;
            for (var x = 0; x < cClone.GetLength(0); x++)
            {
              for (var y = 0; y < cClone.GetLength(1); y++)
              {
                if (cClone[x, y] != null)
                {
                  pointFound = cClone[x, y];
                  cClone[x, y] = null;
                  isPointFound = true;
                  break;
                }
              }
              // The inner break only leaves the y loop; this flag also stops the x loop so one
              // element takes exactly one point.
              if (isPointFound)
                break;
            }
            if (pointFound != null)
            {
              ((rangeElement.Fi.Location as Autodesk.Revit.DB.LocationPoint)).Point = pointFound;
            }
          }
        }
      }
      catch { }
    }

    /// <summary>
    /// Seeds with the point nearest the origin and gathers every point whose GetVector result
    /// against the seed matches orientation or its reverse. That group, sorted by distance from the
    /// origin, is removed from the pool and added to the result, and the nearest remaining point
    /// becomes the next seed. Null sub-components and those whose location lookup throws are left
    /// out.
    /// </summary>
    public static System.Collections.Generic.List<System.Collections.Generic.List<Autodesk.Revit.DB.XYZ>> GroupByCoords(this System.Collections.Generic.List<Autodesk.Revit.DB.FamilyInstance> subComponents, Autodesk.Revit.DB.XYZ origin, Autodesk.Revit.DB.XYZ orientation)
    {
      var result = new System.Collections.Generic.List<System.Collections.Generic.List<Autodesk.Revit.DB.XYZ>>();
      var allPoints = GetLocationPointsFromSubcomponents(subComponents);
      Autodesk.Revit.DB.XYZ testPoint = null;
      var points = from point in allPoints
                   select new { point = point, distance = origin.DistanceTo(point) };
      var orderedPoints = from point in points.OrderBy(point => point.distance)
                          select point.point;
      if (orderedPoints.Count() > 0)
        testPoint = orderedPoints.First();

      // The loop ends because each pass removes at least the seed, which came from allPoints; with
      // no points at all it never runs.
      while (allPoints.Count > 0)
      {
        if (testPoint != null)
        {
          var pointsLikeFirst = from point in allPoints
                                let vector = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.MyGeometry.GetVector(point, testPoint)
                                where vector.IsAlmostEqualTo(orientation) || vector.IsAlmostEqualTo(orientation.Negate())
                                select point;
          var xzTestPoints = pointsLikeFirst.ToList();
          // Adding the seed explicitly ensures every group contains it, whatever GetVector returns
          // for a point paired with itself.
          xzTestPoints.Add(testPoint);
          var orderedTestPoints = from point in xzTestPoints
                                  select new { point = point, distance = origin.DistanceTo(point) };
          var xzPoints = from orderedPoint in orderedTestPoints.OrderBy(i => i.distance)
                         select orderedPoint.point;
          var xzPoints2 = xzPoints.ToList();

          RemoveFromList(ref allPoints, xzPoints2);

          result.Add(xzPoints2);
        }

        if (allPoints.Count > 0)
        {
          var points2 = from point in allPoints
                         select new { point = point, distance = origin.DistanceTo(point) };
          var orderedPoints2 = from point in points2.OrderBy(point => point.distance)
                               select point.point;
          if (orderedPoints2.Count() > 0)
            testPoint = orderedPoints2.First();
        }

      }
      return result;
    }

    private static System.Collections.Generic.List<Autodesk.Revit.DB.XYZ> GetLocationPointsFromSubcomponents(System.Collections.Generic.List<Autodesk.Revit.DB.FamilyInstance> subComponents)
    {
      var allPoints = new System.Collections.Generic.List<Autodesk.Revit.DB.XYZ>();
      foreach (var singleSubComponent in subComponents)
      {
        if (singleSubComponent != null)
        {
          try
          {
            allPoints.Add(PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.MyGeometry.GetLocationPointPoint(singleSubComponent));
          }
          catch { }
        }
      }
      return allPoints;
    }

    /// <summary>
    /// Every point within tolerance of an entry is removed, so more points can disappear than
    /// pointsToRemove holds.
    /// </summary>
    public static void RemoveFromList(
      ref System.Collections.Generic.List<Autodesk.Revit.DB.XYZ> points,
      System.Collections.Generic.List<Autodesk.Revit.DB.XYZ> pointsToRemove)
    {
      foreach (var pToRemove in pointsToRemove)
      {
        points.RemoveAll(x => x.IsAlmostEqualTo(pToRemove));
      }
    }

    /// <summary>
    /// Shows a category browser limited to the families of the Sprinkler types that the sprinkler
    /// filter accepts. Returns the chosen type, or null on cancel or when nothing is selected.
    /// </summary>
    public static Autodesk.Revit.DB.FamilySymbol PromptToSelectThrowSymbol(Autodesk.Revit.UI.ExternalCommandData commandData, string formCaption)
    {
      var document = commandData.Application.ActiveUIDocument.Document;
      
      var elementIds = new System.Collections.Generic.HashSet<Autodesk.Revit.DB.ElementId>();
      var collector = new Autodesk.Revit.DB.FilteredElementCollector(document);
      System.Collections.Generic.IList<Autodesk.Revit.DB.Element> elementTypeList = collector.OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_Sprinklers).WhereElementIsElementType().ToElements();
      var filter = new PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.Sprinklers.SprinklerVirtualGridElementSelectionFilter();
      // Family ids, not type ids, are collected, so a family is offered when any of its sprinkler
      // types passes the filter; the HashSet keeps each family once.
      foreach (Autodesk.Revit.DB.Element element in elementTypeList)
      {
      if (element is Autodesk.Revit.DB.FamilySymbol)
      {
      var fs = (Autodesk.Revit.DB.FamilySymbol)element;
      if (fs != null && filter.AllowElement(fs))
          elementIds.Add(fs.Family.Id);
      }
      }
      Autodesk.Revit.DB.FamilySymbol selectedType = null;
      var form = new Forms.CategoryBrowserForm();

      form.ShowKeepOldDimensionsCheckBox(false);
      form.buttonEditFamilySetVisible(false);
      form.buttonCloseVisible(true);
      form.buttonOkVisible(true);

      form.InitializeForSpecifiedFamilies(commandData, elementIds, null);
      form.Text = formCaption;
      if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        if (form.SelectedElementId != null)
        {
          var element = Common.ElementInfoCS.GetElement(commandData.Application.ActiveUIDocument.Document, form.SelectedElementId);
          // The result is null when the chosen element is not a FamilySymbol.
          return element as Autodesk.Revit.DB.FamilySymbol;
        }
      }
      return selectedType;
    }



    /// <summary>
    /// Counts the non-null cells, i.e. points still available; a 2×3 grid with one null cell gives
    /// 5.
    /// </summary>
    public static int GetValidCoordinatesCount(this Autodesk.Revit.DB.XYZ[,] coords)
    {
      var count = 0;
      for (var x = 0; x < coords.GetLength(0); x++)
      {
        for (var y = 0; y < coords.GetLength(1); y++)
        {
          if (coords[x, y] != null)
          {
            count++;
          }
        }
      }
      return count;
    }
  }
}
