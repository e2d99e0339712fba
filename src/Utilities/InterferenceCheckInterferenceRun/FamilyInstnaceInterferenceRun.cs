/*
 * Finds the elements that clash with a family instance, limited to the elements recorded for the
 * same space. Both checks look up the instance's space id in elementSpaceDictionary, then take
 * that space's element ids from spaceElementsDictionary. They drop the instance and its host from
 * the candidates and keep those that pass an ElementIntersectsSolidFilter.
 * RunInterferenceCheckForElement tests against the instance's own solids, while
 * RunInterferenceCheckForSelectedSprinkler builds a cylinder around the instance's location. Hits
 * are appended to the caller's list, which is created when null, and failures are swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.InterferenceCheckInterferenceRun
{
    public class FamilyInstnaceInterferenceRun : I_InterferenceRun
    {
        //500 mm radius
        public double DefaultRadius = MyUnit.CovertToAPI(500, DisplayUnitType.DUT_MILLIMETERS);
        public FamilyInstnaceInterferenceRun() { }

        /// <summary>
        /// Collects the elements of the instance's space whose geometry intersects any of the
        /// instance's solids. A missing dictionary key throws KeyNotFoundException, which the outer
        /// catch swallows, so an unmapped element yields no hits rather than an error.
        /// </summary>
        public void RunInterferenceCheckForElement(Element element, ref List<Element> intersectingElements,
           Dictionary<int, int> elementSpaceDictionary,
          Dictionary<int, List<ElementId>> spaceElementsDictionary
           )
        {
            // Deduplication works only within this call; elements already in the caller's list are
            // not checked against this set.
            HashSet<int> ids = new HashSet<int>(); //I'll use this set to collect intersecting element ids.
            try
            {
                if (element != null && element is FamilyInstance)
                {
                    FamilyInstance inst = element as FamilyInstance;
                    if (inst!=null)
                    {
                        int spaceid = elementSpaceDictionary[inst.Id.IntegerValue];
                        List<ElementId> spaceElementIdCollection = spaceElementsDictionary[spaceid];

                        if (spaceElementIdCollection != null &&
                            spaceElementIdCollection.Count > 0)
                        {
                            // An instance with no solids, or with an empty solid list, adds
                            // nothing.
                            List<Solid> solids = MyGeometry.GetSolids(inst);
                            if (solids != null && solids.Count > 0)
                            {
                                ElementInfoCS inffo = null;
                                // If the host lookup fails, inffo stays null and only the instance
                                // itself is excluded.
                                try { inffo = ElementInfoCS.GetHostData(inst); }
                                catch { }

                                foreach (Solid solid in solids)
                                {
                                    if (solid != null)
                                    {
                                        // A new collector is built for each solid because
                                        // WherePasses narrows the collector itself, so reusing one
                                        // would combine the filters of earlier solids.
                                        FilteredElementCollector collector
                                               = new FilteredElementCollector(inst.Document, spaceElementIdCollection);
                                        #region Exlude elements from congregation

                                        List<ElementId> excludes = new List<ElementId>();
                                        if (inffo != null &&
                                            inffo.HostElement != null &&
                                            inffo.HostElement.Id != null)
                                        {
                                            excludes.Add(inffo.HostElement.Id);//Excludes the host element.
                                        }

                                        // The instance always intersects its own solids, so it is
                                        // excluded along with its host.
                                        excludes.Add(inst.Id);
                                        collector.Excluding(excludes);

                                        #endregion Exlude elements from congregation

                                        ElementIntersectsSolidFilter filter = new ElementIntersectsSolidFilter(solid);
                                        var intersecting = collector.WherePasses(filter).ToElements();
                                        collector.Dispose();
                                        filter.Dispose();


                                        if (intersecting != null && intersecting.Count > 0)
                                        {
                                            if (intersectingElements == null)
                                            {
                                                intersectingElements = new List<Element>();
                                            }
                                            foreach (Element intr in intersecting)
                                            {
                                                try
                                                {
                                                    // An element hit by several of the instance's solids
                                                    // is added only once, keyed by its integer id.
                                                    if (intr != null && intr.Id != null && !ids.Contains(intr.Id.IntegerValue))
                                                    {
                                                        intersectingElements.Add(intr);
                                                        ids.Add(intr.Id.IntegerValue);
                                                    }
                                                }
                                                catch { }
                                            }
                                        }
                                        intersecting.Clear();
                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Treats the instance's protection zone as a cylinder centred on its location point. The
        /// radius is half the plan diagonal of its bounding box but at least defaultRadius, and the
        /// height is the box's vertical extent. The method then collects the space elements that
        /// intersect this cylinder. Only a point-located family instance with a bounding box and a
        /// transform gets this far; otherwise nothing is added.
        /// </summary>
        public void RunInterferenceCheckForSelectedSprinkler(Element element, ref List<Element> intersectingElements, double defaultRadius,
            Dictionary<int, int> elementSpaceDictionary,
            Dictionary<int, List<ElementId>> spaceElementsDictionary
            )
        {
            HashSet<int> ids = new HashSet<int>(); //I'll use this set to collect intersecting element ids.
            try
            {
                if (element != null && element is FamilyInstance
                    &&
                    element.Location != null && element.Location is LocationPoint)
                {

                    BoundingBoxXYZ bb = element.get_BoundingBox(null);
                    if (bb != null)
                    {
                        FamilyInstance inst = element as FamilyInstance;

                        Transform transform = inst.GetTransform();
                        if (transform != null && transform.BasisZ != null)
                        {
                            int spaceid = elementSpaceDictionary[inst.Id.IntegerValue];
                            List<ElementId> spaceElementIdCollection = spaceElementsDictionary[spaceid];
                            if (spaceElementIdCollection != null && spaceElementIdCollection.Count > 0)
                            {
                                XYZ p = (element.Location as Autodesk.Revit.DB.LocationPoint).Point;
                                XYZ minPoint = bb.Min;
                                XYZ maxPoint = bb.Max;

                                XYZ rp = new XYZ(maxPoint.X, maxPoint.Y, minPoint.Z);
                                // rp differs from the minimum corner only in X and Y, so this
                                // distance is the plan diagonal: a 0.4 by 0.3 box gives 0.5, which
                                // is halved to a 0.25 radius below.
                                double radius = rp.DistanceTo(minPoint);//sprinkler width diameter. (radius of proteciton sphere/cylinder)
                                radius = radius / 2;//sprinkler widtj radius

                                // A small body is widened to the minimum radius; for example, a
                                // 0.25 radius with defaultRadius 1.0 becomes 1.0.
                                if (radius < defaultRadius)
                                {
                                    radius = defaultRadius;
                                }


                                // hp differs from the minimum corner only in Z, so height is the
                                // box's vertical extent.
                                XYZ hp = new XYZ(minPoint.X, minPoint.Y, maxPoint.Z);
                                double height = hp.DistanceTo(minPoint);


                                CurveLoop sphere = new CurveLoop();
                                XYZ center = p;

                                // These are two half arcs of the same circle in the XY plane
                                // through the location point, from 0 to π and from π to 2π. Joined
                                // end to end, they form the closed loop that the extrusion needs.
                                Arc a1 = element.Document.Application.Create.NewArc(center, radius, 0.0, Math.PI, XYZ.BasisX, XYZ.BasisY);
                                Arc a2 = element.Document.Application.Create.NewArc(center, radius, Math.PI, Math.PI * 2, XYZ.BasisX, XYZ.BasisY);

                                sphere.Append(a1);
                                sphere.Append(a2);


                                List<CurveLoop> curveLoops = new List<CurveLoop>();
                                curveLoops.Add(sphere);

                                // The circle is swept along the instance's Z axis by the box
                                // height, so the cylinder extends from the location point toward
                                // positive BasisZ.
                                Solid protectionSolid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoops, transform.BasisZ, height);

                                FilteredElementCollector collector
                                      = new FilteredElementCollector(inst.Document, spaceElementIdCollection);
                                #region Exlude elements from congregation

                                List<ElementId> excludes = new List<ElementId>();
                                try
                                {
                                    // A failed host lookup only means the host is not excluded;
                                    // the instance itself is still excluded below.
                                    var inffo = ElementInfoCS.GetHostData(inst);
                                    if (inffo != null &&
                                        inffo.HostElement != null &&
                                        inffo.HostElement.Id != ElementId.InvalidElementId)
                                    {
                                        excludes.Add(inffo.HostElement.Id);//Excludes the host element.
                                    }
                                }
                                catch { }

                                excludes.Add(inst.Id);
                                collector.Excluding(excludes);

                                #endregion Exlude elements from congregation
                                // Only elements from the space's id set, minus the exclusions, can
                                // match.
                                var rslt = collector.WherePasses(new ElementIntersectsSolidFilter(protectionSolid)).ToElements();

                                if (rslt != null && rslt.Count > 0)
                                {
                                    if (intersectingElements == null)
                                        intersectingElements = new List<Element>();

                                    foreach (Element intr in rslt)
                                    {
                                        try
                                        {
                                            // Duplicates are skipped by integer id within this
                                            // call only.
                                            if (intr != null && intr.Id != ElementId.InvalidElementId && !ids.Contains(intr.Id.IntegerValue))
                                            {
                                                intersectingElements.Add(intr);
                                                ids.Add(intr.Id.IntegerValue);
                                            }

                                        }
                                        catch { }
                                    }
                                }


                            }

                        }

                    }

                }
            }
            catch { }
        }
    }
}
