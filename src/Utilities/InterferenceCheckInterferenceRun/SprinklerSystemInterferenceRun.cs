/*
 * Finds elements in the same space as a given element that intersect it, and adds them to a
 * caller-supplied list. Both methods look the element up in elementSpaceDictionary to get a space
 * id and take that space's element ids from spaceElementsDictionary. They exclude the element and
 * its host, then test the remaining elements with ElementIntersectsSolidFilter. The sprinkler
 * variant tests a cylinder built around the instance's location point; the general variant tests
 * the element's own solids. Exceptions are swallowed, so a failure leaves the list with whatever
 * was added up to that point.
 */
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.InterferenceCheckInterferenceRun
{
    public class SprinklerSystemInterferenceRun : I_InterferenceRun
    {
        /// <summary>
        /// Holds 500 millimetres converted by MyUnit.CovertToAPI; the methods below take their
        /// radius from the defaultRadius argument instead.
        /// </summary>
        public double DefaultRadius = MyUnit.CovertToAPI(500, DisplayUnitType.DUT_MILLIMETERS);

        /// <summary>
        /// Checks only a family instance that has a point location and a bounding box. A missing
        /// entry in either dictionary throws, the outer catch ends the run, and the list is left
        /// unchanged. The list is created on the first hit and otherwise appended to, and ids stops
        /// one element from being added twice within this call.
        /// </summary>
        public void RunInterferenceCheckForSelectedSprinkler(Element element, ref List<Element> intersectingElements
            , double defaultRadius, Dictionary<int, int> elementSpaceDictionary,
            Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            HashSet<int> ids = new HashSet<int>();
            try
            {
                if (element != null && element is FamilyInstance && element.Location != null && element.Location is LocationPoint)
                {
                    BoundingBoxXYZ familyInstanceBoundingBox = element.get_BoundingBox(null);
                    if (familyInstanceBoundingBox != null)
                    {
                        FamilyInstance familyInstance = element as FamilyInstance;
                        if (familyInstance != null)
                        {
                            Transform instanceTransform = familyInstance.GetTransform();
                            if (instanceTransform != null && instanceTransform.BasisZ != null)
                            {
                                int referenceId = elementSpaceDictionary[element.Id.IntegerValue];
                                List<ElementId> spaceRelatedElements = spaceElementsDictionary[referenceId];
                                if (spaceRelatedElements != null && spaceRelatedElements.Count > 0)
                                {
                                    XYZ p0 = (familyInstance.Location as LocationPoint).Point;
                                    XYZ minBB = familyInstanceBoundingBox.Min;
                                    XYZ maxBB = familyInstanceBoundingBox.Max;
                                    // The corner (max X, max Y, min Z) and the box minimum span
                                    // the box's horizontal diagonal, and half of that diagonal is
                                    // the radius. For example, a 0.4 by 0.3 footprint gives a
                                    // diagonal of 0.5 and a radius of 0.25, so any larger
                                    // defaultRadius replaces it.
                                    XYZ minXYZ = new XYZ(maxBB.X, maxBB.Y, minBB.Z);
                                    double radius1 = minXYZ.DistanceTo(minBB);
                                    radius1 = radius1 / 2;
                                    if (radius1 < defaultRadius)
                                    {
                                        radius1 = defaultRadius;
                                    }
                                    // Pairing the box minimum with (min X, min Y, max Z) makes
                                    // height the box's vertical extent.
                                    XYZ maxXYZ = new XYZ(minBB.X, minBB.Y, maxBB.Z);
                                    double height = maxXYZ.DistanceTo(minBB);
                                    CurveLoop curveLoop = new CurveLoop();
                                    XYZ pt = p0;
                                    Application app = familyInstance.Document.Application;
                                    // Two half-circle arcs around the location point, in the plane
                                    // of BasisX and BasisY, close into one circular loop. That
                                    // loop is extruded along the instance's Z axis by the box
                                    // height, giving a cylinder that starts at the location point.
                                    Arc arc1 = app.Create.NewArc(pt, radius1, 0, Math.PI, XYZ.BasisX, XYZ.BasisY);
                                    Arc arc2 = app.Create.NewArc(pt, radius1, Math.PI, Math.PI * 2, XYZ.BasisX, XYZ.BasisY);
                                    curveLoop.Append(arc1);
                                    curveLoop.Append(arc2);
                                    List<CurveLoop> curves = new List<CurveLoop>();
                                    curves.Add(curveLoop);
                                    Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(curves, instanceTransform.BasisZ, height);
                                    // Only the space's elements are candidates. The host, when
                                    // GetHostData finds one, and the sprinkler itself are excluded
                                    // so they never count as hits.
                                    FilteredElementCollector filteredElementCollector = new FilteredElementCollector(familyInstance.Document, spaceRelatedElements);
                                    List<ElementId> excludes = new List<ElementId>();
                                    try
                                    {
                                        ElementInfoCS currentElementHostInfo = ElementInfoCS.GetHostData(familyInstance);
                                        if (currentElementHostInfo != null && currentElementHostInfo.HostElement != null && currentElementHostInfo.HostElement.Id != ElementId.InvalidElementId)
                                        {
                                            excludes.Add(currentElementHostInfo.HostElement.Id);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    excludes.Add(familyInstance.Id);
                                    filteredElementCollector.Excluding(excludes);
                                    ElementIntersectsSolidFilter itemInBoundingBoxFilter = new ElementIntersectsSolidFilter(solid);
                                    IList<Element> clsList = filteredElementCollector.WherePasses(itemInBoundingBoxFilter).ToElements();
                                    if (clsList != null && clsList.Count > 0)
                                    {
                                        if (intersectingElements == null)
                                        {
                                            intersectingElements = new List<Element>();
                                        }
                                        foreach (Element currentElement in clsList)
                                        {
                                            try
                                            {
                                                if (currentElement != null && currentElement.Id != ElementId.InvalidElementId && currentElement.Id.IntegerValue != element.Id.IntegerValue && !ids.Contains(currentElement.Id.IntegerValue))
                                                {
                                                    intersectingElements.Add(currentElement);
                                                    ids.Add(currentElement.Id.IntegerValue);
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        clsList.Clear();
                                    }
                                    filteredElementCollector.Dispose();
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs only when the element has an entry in elementSpaceDictionary and that id resolves
        /// to a SpatialElement in the element's document. A space with no entry in
        /// spaceElementsDictionary throws, and the outer catch swallows it. This check builds no
        /// cylinder and uses no radius: each solid from MyGeometry.GetSolids is tested as it is.
        /// </summary>
        public void RunInterferenceCheckForElement(Element element, ref List<Element> intersectingElements,
            Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            try
            {
                if (elementSpaceDictionary != null && elementSpaceDictionary.Count > 0 && elementSpaceDictionary.ContainsKey(element.Id.IntegerValue))
                {
                    HashSet<int> ids = new HashSet<int>();
                    SpatialElement space = element.Document.get_Element(new ElementId(elementSpaceDictionary[element.Id.IntegerValue])) as SpatialElement;
                    if (space != null)
                    {
                        int referenceId = elementSpaceDictionary[element.Id.IntegerValue];
                        List<ElementId> spaceRelatedElements = spaceElementsDictionary[referenceId];
                        if (spaceRelatedElements != null && spaceRelatedElements.Count > 0)
                        {
                            List<Solid> solids = MyGeometry.GetSolids(element);
                            if (solids != null && solids.Count > 0)
                            {
                                // filter

                                ElementInfoCS currentElementHostInfo = null;
                                // A failed host lookup is ignored, and then only the element
                                // itself is excluded.
                                try
                                {
                                    currentElementHostInfo = ElementInfoCS.GetHostData(element);
                                }
                                catch
                                {
                                }

                                List<ElementId> excludes = new List<ElementId>();
                                if (currentElementHostInfo != null && currentElementHostInfo.HostElement != null && currentElementHostInfo.HostElement.Id != ElementId.InvalidElementId)
                                {
                                    excludes.Add(currentElementHostInfo.HostElement.Id);
                                }
                                excludes.Add(element.Id);

                                // One filter per solid, each on a fresh collector; the id set
                                // merges hits from several solids into one entry each.
                                foreach (Solid solid in solids)
                                {
                                    if (solid != null)
                                    {
                                        ElementIntersectsSolidFilter itemInBoundingBoxFilter = new ElementIntersectsSolidFilter(solid);
                                        // WherePasses narrows a collector in place, so reusing one
                                        // collector would carry the previous solid's filter into
                                        // the next test.
                                        FilteredElementCollector solidCollector = new FilteredElementCollector(element.Document, spaceRelatedElements).Excluding(excludes);
                                        IList<Element> clsList = solidCollector.WherePasses(itemInBoundingBoxFilter).ToElements();
                                        if (clsList != null && clsList.Count > 0)
                                        {
                                            if (intersectingElements == null)
                                            {
                                                intersectingElements = new List<Element>();
                                            }
                                            foreach (Element currentElement in clsList)
                                            {
                                                try
                                                {
                                                    // ids is local to this call. An element already in
                                                    // the list from an earlier call is not consulted and
                                                    // can be added again.
                                                    if (currentElement != null && currentElement.Id != ElementId.InvalidElementId && !ids.Contains(currentElement.Id.IntegerValue))
                                                    {
                                                        intersectingElements.Add(currentElement);
                                                        ids.Add(currentElement.Id.IntegerValue);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                        // The filter and the collector are disposed for each
                                        // solid, after their results have been copied into the
                                        // list.
                                        itemInBoundingBoxFilter.Dispose();
                                        solidCollector.Dispose();
                                        if (clsList != null)
                                        {
                                            clsList.Clear();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
