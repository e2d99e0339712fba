/*
 * Splits each selected wall that has a multi-layer compound structure and a straight or arc
 * location curve into one new single-layer wall per layer, then deletes the originals. Explode
 * drives the flow: it gathers WallInformation objects, records which of them are joined at their
 * ends, computes an offset curve per layer, trims or extends matching layers at each end-to-end
 * joint through ConnectWall, and then deletes and recreates walls inside sub-transactions. The
 * single-layer wall types are found or built by GetNewWallType, which the WallInformation objects
 * reach through the runner, and are cached in wallTypes for the runner's lifetime. Because
 * SubTransaction is used throughout, the caller must already have an open Transaction on the
 * active document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.ExplodeWall
{
    /// <summary>
    /// Holds the command data, the active document and a cache of single-layer wall types shared by
    /// every wall exploded in one run.
    /// </summary>
    public class CommandRunner
    {
        /// <summary>
        /// Cache of wall types keyed by type name, filled by GetNewWallType so that layers with the
        /// same generated name reuse one type instead of duplicating it again.
        /// </summary>
        private Dictionary<string, WallType> wallTypes;
        private ExternalCommandData commandData;
        private Autodesk.Revit.DB.Document document;

        public ExternalCommandData CommandData
        {
            get
            {
                return this.commandData;
            }
        }

        public Autodesk.Revit.DB.Document Document
        {
            get
            {
                return this.document;
            }
        }

        /// <summary>
        /// Captures the document once, from the active UI document, so all later creation and
        /// deletion targets that document.
        /// </summary>
        public CommandRunner(ExternalCommandData commandData)
        {
            this.commandData = commandData;
            this.document = commandData.Application.ActiveUIDocument.Document;
            this.wallTypes = new Dictionary<string, WallType>();
        }

        /// <summary>
        /// The phases must run in this order: joints are read while the original walls still exist,
        /// connecting rewrites the original walls' location curves so the profiles can be
        /// recomputed, and only then are the originals deleted and the new walls created from the
        /// stored curves and profiles.
        /// </summary>
        public void Explode(IList<Element> elements)
        {
            List<WallInformation> walls = new List<WallInformation>();
            List<WallsToConnect> listWallsToConnect = new List<WallsToConnect>();
            Dictionary<int, List<NewWallInformation>> newWallsByWallId = new Dictionary<int, List<NewWallInformation>>();
            // The progress window is opened here and closed by Finish at the end; an exception
            // thrown in between skips Finish.
            FormProgressThread.Start("Explode wall");
            FormProgressThread.ProgressStatus("Collecting walls");
            FormProgressThread.ProgressMargue();
            // Keeps only walls whose type has more than one layer, whose curve is a line or an
            // arc, and for which WallInformation found new wall types; anything else is silently
            // left untouched.
            foreach (Element element in elements)
            {
                Wall wall = element as Wall;
                if (wall != null)
                {
                    CompoundStructure compoundStructure = wall.WallType.GetCompoundStructure();
                    if (compoundStructure != null)
                    {
                        IList<CompoundStructureLayer> layers = compoundStructure.GetLayers();
                        if (layers != null && layers.Count > 1)
                        {
                            WallInformation wallInfo = new WallInformation(this, wall);
                            if (wallInfo.IsArc || wallInfo.IsLine)
                            {
                                if (wallInfo.NewWallTypeFound)
                                    walls.Add(wallInfo);
                            }
                        }
                    }
                }
            }
            // Joint pairs are collected before any geometry changes, because ConnectingByEnds
            // reads the join state of the still-unchanged walls.
            foreach (WallInformation wallInformation in walls)
                this.InvestigateWallsConnections(listWallsToConnect, wallInformation.Wall, walls);
            FormProgressThread.ProgressComment(string.Empty);
            FormProgressThread.ProgressStatus("Calculating new walls");
            FormProgressThread.ProgressMargue();
            // Every collected wall gets an entry in newWallsByWallId, even if no layer yields a
            // curve, so the lookups in the connection step below never miss.
            foreach (WallInformation explodeWall in walls)
            {
                List<NewWallInformation> newWalls = new List<NewWallInformation>();
                newWallsByWallId.Add(explodeWall.WallId, newWalls);
                // offset is the running sum of the widths of the layers already placed, measured
                // from the orientation side of the wall.
                double offset = 0.0;
                foreach (WallType newWallType in explodeWall.NewWallTypeList)
                {
                    CompoundStructure compoundStructure = newWallType.GetCompoundStructure();
                    if (compoundStructure != null)
                    {
                        IList<CompoundStructureLayer> layers = compoundStructure.GetLayers();
                        if (layers != null)
                        {
                            double width = layers[0].Width;
                            // shift is the signed distance from the original centre line to this
                            // layer's centre, positive toward Orientation. With TotalThickness 0.9
                            // and layer widths 0.3, 0.4, 0.2: first shift = -0.15 - 0 + 0.45 =
                            // 0.3, second = -0.2 - 0.3 + 0.45 = -0.05, third = -0.1 - 0.7 + 0.45 =
                            // -0.35, so the layers stack edge to edge when their widths sum to
                            // TotalThickness.
                            double shift = (-0.5 * width - offset + explodeWall.TotalThickness / 2.0);
                            Curve geometryCurve = null;
                            if (explodeWall.IsArc)
                            {
                                XYZ midPoint = ((Arc)explodeWall.Curve).Evaluate(0.5, true);
                                XYZ center = ((Arc)explodeWall.Curve).Center;
                                double radius = ((Arc)explodeWall.Curve).Radius;
                                XYZ startShift;
                                XYZ endShift;
                                XYZ midShift;
                                // Tests whether Orientation points away from the centre by
                                // stepping one unit from the start point and comparing with the
                                // radius; both branches then move every point along Orientation by
                                // shift, outward or inward as needed.
                                if ((explodeWall.Curve.get_EndPoint(0) + explodeWall.Orientation).DistanceTo(center) > radius)
                                {
                                    startShift = (center - explodeWall.Curve.get_EndPoint(0)).Normalize() * -shift;
                                    endShift = (center - explodeWall.Curve.get_EndPoint(1)).Normalize() * -shift;
                                    midShift = (center - midPoint).Normalize() * -shift;
                                }
                                else
                                {
                                    startShift = (center - explodeWall.Curve.get_EndPoint(0)).Normalize() * shift;
                                    endShift = (center - explodeWall.Curve.get_EndPoint(1)).Normalize() * shift;
                                    midShift = (center - midPoint).Normalize() * shift;
                                }
                                // The new arc runs through the shifted start, end and midpoint, so
                                // it stays concentric with the original with the radius changed by
                                // shift.
                                geometryCurve = this.commandData.Application.Application.Create.NewArc(explodeWall.Curve.get_EndPoint(0) + startShift, explodeWall.Curve.get_EndPoint(1) + endShift, midPoint + midShift);
                            }
                            if (explodeWall.IsLine)
                            {
                                // A line only needs one translation vector, since Orientation is
                                // the same along its whole length.
                                XYZ lineShift = explodeWall.Orientation * shift;
                                geometryCurve = this.commandData.Application.Application.Create.NewLineBound(explodeWall.Curve.get_EndPoint(0) + lineShift, explodeWall.Curve.get_EndPoint(1) + lineShift);
                            }
                            newWalls.Add(new NewWallInformation(newWallType, explodeWall, geometryCurve, this));
                            // offset grows after the layer is placed, so the next layer is
                            // positioned past this one's full width.
                            offset += width;
                        }
                    }
                }
            }
            // T-type pairs are left unconnected; only end-to-end joints have their layers trimmed
            // or extended to meet.
            foreach (WallsToConnect wallsToConnect in listWallsToConnect)
            {
                if (wallsToConnect.WallConenctionType != PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Enums.WallConnectionType.TType)
                {
                    List<NewWallInformation> newWalls0 = newWallsByWallId[wallsToConnect.Wall0Id];
                    List<NewWallInformation> newWalls1 = newWallsByWallId[wallsToConnect.Wall1Id];
                    // WasConnected is reset per joint so that, within this joint, the first
                    // connection always applies and later ones only lengthen a curve.
                    this.ClearWasConnected(newWalls0);
                    this.ClearWasConnected(newWalls1);
                    List<NewWallInformation> list1 = newWalls0.ToList<NewWallInformation>();
                    List<NewWallInformation> list2 = newWalls1.ToList<NewWallInformation>();
                    double radians = wallsToConnect.Orientation0.AngleTo(wallsToConnect.Orientation1);
                    // For two straight walls, IsWrapped decides whether the first wall's layer
                    // order must be reversed so that layers on the same side of the corner are
                    // paired.
                    if (wallsToConnect.IsLine0 && wallsToConnect.IsLine1 && this.IsWrapped(wallsToConnect))
                    {
                        list1.Reverse();
                    }
                    // Without Different, layers are paired by index, which requires list2 to be at
                    // least as long as list1.
                    if (!wallsToConnect.Different)
                    {
                        for (int index = 0; index < list1.Count; ++index)
                            this.ConnectWall(list1[index], list2[index], wallsToConnect.OriginalPoint);
                    }
                    else
                    {
                        // Ensures list1 is the longer list; the swap means longerArray may belong
                        // to either wall of the pair.
                        if (list1.Count < list2.Count)
                        {
                            List<NewWallInformation> temp = list1;
                            list1 = list2;
                            list2 = temp;
                        }
                        // The shorter list is padded with nulls to the longer length so every
                        // arrangement produced below lines up index for index with longerArray.
                        int missingCount = list1.Count - list2.Count;
                        for (int index = 0; index < missingCount; ++index)
                            list2.Add(null);
                        NewWallInformation[] longerArray = list1.ToArray();
                        NewWallInformation[] shorterArray = list2.ToArray();
                        List<NewWallInformation[]> combinations = new List<NewWallInformation[]>();
                        // CombinationGenerator fills combinations from the padded shorter array;
                        // each resulting array is scored against longerArray and the first one
                        // with the highest score wins, since ties do not replace it.
                        CombinationGenerator<NewWallInformation>.Generate(combinations, shorterArray, shorterArray.Length - 1);
                        int bestValue = -1;
                        NewWallInformation[] bestCombination = null;
                        foreach (NewWallInformation[] combination in combinations)
                        {
                            int value = this.ValuateCombination(longerArray, combination);
                            if (value > bestValue)
                            {
                                bestValue = value;
                                bestCombination = combination;
                            }
                        }
                        NewWallInformation connectTo = null;
                        // Each layer of the longer wall connects to the paired shorter layer, or
                        // to the last non-null one before it. At the start, where none is seen
                        // yet, it looks ahead. With best = [null, A, null, B], index 0 finds A
                        // ahead, 1 uses A, 2 keeps A, 3 uses B.
                        for (int index = 0; index < longerArray.Length; ++index)
                        {
                            if (bestCombination[index] != null)
                                connectTo = bestCombination[index];
                            if (connectTo == null)
                            {
                                for (int nextIndex = index; nextIndex < bestCombination.Length; ++nextIndex)
                                {
                                    if (bestCombination[nextIndex] != null)
                                    {
                                        connectTo = bestCombination[nextIndex];
                                        break;
                                    }
                                }
                            }
                            if (connectTo != null)
                                this.ConnectWall(longerArray[index], connectTo, wallsToConnect.OriginalPoint);
                        }
                    }
                }
            }
            // Originals are deleted only after all new curves and profiles were computed from
            // them.
            FormProgressThread.ProgressStatus("Deleting walls");
            FormProgressThread.ProgressInit(walls.Count);
            int deletedCount = 0;
            foreach (WallInformation wallInformation in walls)
            {
                this.document.Delete(wallInformation.Wall);
                FormProgressThread.ProgressNext();
                object[] commentParts = new object[4]
                {
          "Deleting wall ",
          ++deletedCount,
          " out of ",
          walls.Count
                };
                string comment = string.Concat(commentParts);
                FormProgressThread.ProgressComment(comment);
            }
            FormProgressThread.ProgressStatus("Creating walls");
            FormProgressThread.ProgressInit(newWallsByWallId.Values.Count);
            int createdCount = 0;
            // One progress step per original wall, covering all of its layer walls.
            foreach (List<NewWallInformation> newWalls in newWallsByWallId.Values)
            {
                // Makes sure hosted family instances of the original wall are recreated on only
                // one of its layer walls.
                bool instancesPlaced = false;
                foreach (NewWallInformation newWall in newWalls)
                {
                    if (newWall != null)
                    {
                        // Each layer wall is built in its own sub-transaction, committed before
                        // parameters are restored in a second one.
                        SubTransaction subTransaction = new SubTransaction(this.commandData.Application.ActiveUIDocument.Document);
                        subTransaction.Start();
                        WallInformation originalWall = newWall.OriginalWall;
                        Wall wall = null;
                        // Non-cyclic curves are built from the stored profile with the original
                        // orientation; cyclic curves use the curve overload with the original
                        // wall's height.
                        if (!newWall.Curve.IsCyclic)
                            wall = this.document.Create.NewWall(newWall.Profile, newWall.NewWallType, originalWall.Level, false, originalWall.Orientation);
                        else
                            wall = this.document.Create.NewWall(newWall.Curve, newWall.NewWallType, originalWall.Level, originalWall.Height, 1.0, false, false);
                        // Joins at both ends are disallowed while the exact curve is assigned, so
                        // the wall is not trimmed against neighbours during the change, and then
                        // allowed again.
                        WallUtils.DisallowWallJoinAtEnd(wall, 0);
                        WallUtils.DisallowWallJoinAtEnd(wall, 1);
                        ((LocationCurve)wall.Location).Curve = newWall.Curve;
                        WallUtils.AllowWallJoinAtEnd(wall, 0);
                        WallUtils.AllowWallJoinAtEnd(wall, 1);
                        // A zero-vector move makes the element update, so the Orientation read
                        // next reflects the new curve.
                        this.document.Move(wall, XYZ.Zero);
                        XYZ orientation = originalWall.Orientation;
                        Wall recreated = null;
                        try
                        {
                            // If the created wall faces the other way, a second wall is built with
                            // the opposite flip input, flipped again if still wrong, given the
                            // same curve treatment, and replaces the first one.
                            if (wall.Orientation != null && !wall.Orientation.IsAlmostEqualTo(orientation))
                            {
                                if (!newWall.Curve.IsCyclic)
                                    recreated = this.document.Create.NewWall(newWall.Profile, newWall.NewWallType, originalWall.Level, false, originalWall.Orientation.Negate());
                                else
                                    recreated = this.document.Create.NewWall(newWall.Curve, newWall.NewWallType, originalWall.Level, originalWall.Height, 1.0, true, false);
                                this.document.Move(recreated, XYZ.Zero);
                                if (!recreated.Orientation.IsAlmostEqualTo(orientation))
                                    recreated.flip();
                                WallUtils.DisallowWallJoinAtEnd(recreated, 0);
                                WallUtils.DisallowWallJoinAtEnd(recreated, 1);
                                ((LocationCurve)recreated.Location).Curve = newWall.Curve;
                                WallUtils.AllowWallJoinAtEnd(recreated, 0);
                                WallUtils.AllowWallJoinAtEnd(recreated, 1);
                                this.document.Move(recreated, XYZ.Zero);
                                recreated.Orientation.IsAlmostEqualTo(orientation);
                                this.document.Delete(wall);
                                wall = recreated;
                            }
                        }
                        catch (Exception)
                        {
                            if (recreated != null && recreated != wall)
                                this.document.Delete(recreated);
                        }
                        subTransaction.Commit();
                        // The parameter copy runs in its own sub-transaction and is committed even
                        // when it throws, so whatever it set before failing is kept.
                        subTransaction.Start();
                        try
                        {
                            newWall.RestoreParameters(wall);
                            subTransaction.Commit();
                        }
                        catch
                        {
                            subTransaction.Commit();
                        }
                        CompoundStructure compoundStructure = newWall.NewWallType.GetCompoundStructure();
                        if (compoundStructure != null)
                        {
                            IList<CompoundStructureLayer> layers = compoundStructure.GetLayers();
                            // Inserts go onto the first layer wall of this group whose type's
                            // first layer is structural; if no such layer exists, no insert is
                            // recreated.
                            if (layers != null && layers[0].Function == MaterialFunctionAssignment.Structure && !instancesPlaced)
                            {
                                foreach (FamilyInstanceInformation familyInstance in newWall.OriginalWall.FamilyInstances)
                                {
                                    XYZ geometryCenter = wall.Orientation * (wall.Width / 2.0);
                                    // Each recorded insert is placed again at its stored location
                                    // and symbol, hosted by the new wall on that wall's level,
                                    // then its facing and hand flips and parameters are restored.
                                    FamilyInstance newInstance = this.document.Create.NewFamilyInstance(familyInstance.Location, familyInstance.familySymbol, wall, wall.Level, StructuralType.NonStructural);
                                    if (familyInstance.FacingFlipped)
                                        newInstance.flipFacing();
                                    if (familyInstance.HandFlipped)
                                        newInstance.flipHand();
                                    instancesPlaced = true;
                                    familyInstance.RestoreParameters(newInstance);
                                }
                            }
                        }
                    }
                }
                FormProgressThread.ProgressNext();
                object[] commentParts = new object[4]
                {
          "Creating wall ",
          ++createdCount,
          " out of ",
          newWallsByWallId.Values.Count
                };
                string comment = string.Concat(commentParts);
                FormProgressThread.ProgressComment(comment);
            }
            FormProgressThread.Finish();
        }

        /// <summary>
        /// Mirrors the wall about a plane whose normal is the exterior side face's normal at the
        /// lower corner of that face's UV bounding box, with the plane passing through that face
        /// point offset by (10, 10, 0).
        /// </summary>
        public void MirrorWall(Autodesk.Revit.DB.Document document, Wall wall)
        {
            Reference reference = Enumerable.First<Reference>(HostObjectUtils.GetSideFaces(wall, ShellLayerType.Exterior));
            Face face = wall.GetGeometryObjectFromReference(reference) as Face;
            UV min = face.GetBoundingBox().Min;
            Plane plane = new Plane(face.ComputeNormal(min), face.Evaluate(min).Add(new XYZ(10.0, 10.0, 0.0)));
            ElementTransformUtils.MirrorElement(document, wall.Id, plane);
        }

        /// <summary>
        /// Turns each wall into parts in a sub-transaction, reads its part maker and parts, and
        /// then divides the parts using every grid in the document and a sketch plane of the active
        /// view.
        /// </summary>
        private void TestParts(IList<Element> elements)
        {
            Autodesk.Revit.DB.Document document = this.commandData.Application.ActiveUIDocument.Document;
            ICollection<ElementId> elementSet = new List<ElementId>();
            foreach (Element element in elements)
            {
                if (element is Wall)
                {
                    elementSet.Add(element.Id);
                    SubTransaction subTransaction = new SubTransaction(document);
                    subTransaction.Start();
                    PartUtils.CreateParts(document, elementSet);
                    subTransaction.Commit();
                    Autodesk.Revit.DB.PartMaker associatedPartMaker = PartUtils.GetAssociatedPartMaker(document, element.Id);
                    associatedPartMaker.GetDividedElementIds();
                    PartUtils.GetAssociatedParts(document, element.Id, true, true);
                    ICollection<ElementId> referenceSet = this.getGrids();
                    IList<Curve> curveList = new List<Curve>();
                    SketchPlane sketchPlane = this.CreateSketchPlane();
                    PartUtils.DivideParts(document, elementSet, referenceSet, curveList, sketchPlane.Id);
                }
            }
        }

        /// <summary>
        /// Builds a sketch plane through the active view's origin, with the view direction as its
        /// normal.
        /// </summary>
        private SketchPlane CreateSketchPlane()
        {
            View activeView = this.commandData.Application.ActiveUIDocument.Document.ActiveView;
            XYZ origin = activeView.Origin;
            XYZ viewDirection = activeView.ViewDirection;
            Plane plane = this.commandData.Application.Application.Create.NewPlane(viewDirection, origin);
            SketchPlane sketchPlane = this.commandData.Application.ActiveUIDocument.Document.Create.NewSketchPlane(plane);
            return sketchPlane;
        }

        /// <summary>
        /// Returns the ids of all elements in the grid category that are Grid instances.
        /// </summary>
        private ICollection<ElementId> getGrids()
        {
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(this.commandData.Application.ActiveUIDocument.Document);
            IList<Element> elements = filteredElementCollector.OfCategory(BuiltInCategory.OST_Grids).ToElements();
            ICollection<ElementId> elementIdSet = new List<ElementId>();
            foreach (Element element in elements)
            {
                if (element is Grid)
                    elementIdSet.Add(element.Id);
            }
            return elementIdSet;
        }

        private void TestWallInformation(IList<Element> elements)
        {
            foreach (Element element in elements)
            {
                if (element is Wall)
                {
                    Wall wall = element as Wall;
                    wall.FindInserts(true, true, true, true);
                    CompoundStructure compoundStructure = wall.WallType.GetCompoundStructure();
                    IList<CompoundStructureLayer> layers = compoundStructure.GetLayers();
                    foreach (CompoundStructureLayer layer in layers)
                    {
                    }
                    Options options = new Options();
                    options.ComputeReferences = true;
                    options.DetailLevel = DetailLevels.Fine;
                    options.IncludeNonVisibleObjects = true;
                    GeometryElement geometryElement = element.get_Geometry(options);
                    foreach (GeometryObject geometryObject in geometryElement.Objects)
                    {
                    }
                    compoundStructure.GetWallSweepsInfo(WallSweepType.Reveal);
                    compoundStructure.GetWallSweepsInfo(WallSweepType.Sweep);
                    compoundStructure.GetRegionIds();
                    HostObjectUtils.GetSideFaces(wall, ShellLayerType.Exterior);
                    wall.WallType.GetDividedSurfaceData();
                }
            }
        }

        /// <summary>
        /// Draws an unbounded line through the joint along the sum of both wall directions and a
        /// segment between the two orientation tips one unit from the joint; returns true when they
        /// do not overlap, and false if building or intersecting the lines throws, for example when
        /// both tips coincide.
        /// </summary>
        private bool IsWrapped(WallsToConnect wallsToConnect)
        {
            try
            {
                XYZ vector = wallsToConnect.WallVector0 + wallsToConnect.WallVector1;

                Line unbound = this.commandData.Application.Application.Create.NewLineUnbound(wallsToConnect.OriginalPoint, vector);
                Line boundLine = this.commandData.Application.Application.Create.NewLineBound(wallsToConnect.OriginalPoint + wallsToConnect.Orientation0, wallsToConnect.OriginalPoint + wallsToConnect.Orientation1);
                return unbound.Intersect(boundLine) != SetComparisonResult.Overlap;

            }
            catch { return false; }
        }

        /// <summary>
        /// Scores one arrangement against longerArray: each index where both entries are non-null
        /// adds the array length times a weight taken from c0's first layer function, 6 for
        /// structure, 5 for substrate, 3 for Finish1, 2 for Finish2 and 1 otherwise. With length 4
        /// and pairs at a structure and a Finish1 layer, the score is 24 + 12 = 36.
        /// </summary>
        private int ValuateCombination(NewWallInformation[] c0, NewWallInformation[] c1)
        {
            int value = 0;
            for (int index = 0; index < c0.Length; ++index)
            {
                if (c0[index] != null && c1[index] != null)
                {
                    CompoundStructure compoundStructure0 = c0[index].NewWallType.GetCompoundStructure();
                    CompoundStructure compoundStructure1 = c1[index].NewWallType.GetCompoundStructure();
                    if (compoundStructure0 != null && compoundStructure1 != null)
                    {
                        IList<CompoundStructureLayer> layers0 = compoundStructure0.GetLayers();
                        IList<CompoundStructureLayer> layers1 = compoundStructure1.GetLayers();
                        if (layers0 != null && layers1 != null)
                        {
                            // The weight depends only on the longer wall's layer; the c1 entry
                            // only has to be present.
                            switch (layers0[0].Function)
                            {
                                case MaterialFunctionAssignment.Structure:
                                    value += c0.Count<NewWallInformation>() * 6;
                                    // continue here moves on to the next index of the for loop,
                                    // skipping the weight-1 addition below.
                                    continue;
                                case MaterialFunctionAssignment.Substrate:
                                    value += c0.Count<NewWallInformation>() * 5;
                                    continue;
                                case MaterialFunctionAssignment.Insulation:
                                    break;
                                case MaterialFunctionAssignment.Finish1:
                                    value += c0.Count<NewWallInformation>() * 3;
                                    continue;
                                case MaterialFunctionAssignment.Finish2:
                                    value += c0.Count<NewWallInformation>() * 2;
                                    continue;
                            }
                            // Reached for insulation and for any function not listed, giving
                            // weight 1.
                            value += c0.Count<NewWallInformation>();
                        }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Resets the per-joint flag used by ConnectWall to tell a first connection from a repeat
        /// one.
        /// </summary>
        private void ClearWasConnected(List<NewWallInformation> list)
        {
            foreach (NewWallInformation wallInformation in list)
                wallInformation.WasConnected = false;
        }

        /// <summary>
        /// Trims or extends two layer curves so they meet at the intersection of their full lines
        /// or circles, keeping each curve's end that lies farther from that intersection; if the
        /// shapes do not intersect, nothing changes.
        /// </summary>
        private void ConnectWall(
          NewWallInformation wall0,
          NewWallInformation wall1,
          XYZ originalPoint)
        {
            if (wall0.IsLine && wall1.IsLine)
            {
                Line wallLine0 = (Line)wall0.Curve;
                Line wallLine1 = (Line)wall1.Curve;
                // The unbounded lines run through each wall's start point along the wall
                // direction, so the intersection is found even beyond the current ends.
                Line unbound1 = this.commandData.Application.Application.Create.NewLineUnbound(wallLine0.get_EndPoint(0), wallLine0.get_EndPoint(0) - wallLine0.get_EndPoint(1));
                Line unbound2 = this.commandData.Application.Application.Create.NewLineUnbound(wallLine1.get_EndPoint(0), wallLine1.get_EndPoint(0) - wallLine1.get_EndPoint(1));
                IntersectionResultArray results;
                // Parallel lines give no Overlap result, and the walls are then left as they are.
                if (unbound1.Intersect(unbound2, out results) == SetComparisonResult.Overlap)
                {
                    XYZ xyzPoint = results[0].XYZPoint;
                    Line newLine0;
                    // The new segment runs from the intersection to whichever endpoint is farther
                    // from it, so the end near the joint is the one moved.
                    if ((xyzPoint.DistanceTo(wallLine0.get_EndPoint(0))) > (xyzPoint.DistanceTo(wallLine0.get_EndPoint(1))))
                        newLine0 = this.commandData.Application.Application.Create.NewLineBound(xyzPoint, wallLine0.get_EndPoint(0));
                    else
                        newLine0 = this.commandData.Application.Application.Create.NewLineBound(xyzPoint, wallLine0.get_EndPoint(1));
                    Line newLine1;
                    if ((xyzPoint.DistanceTo(wallLine1.get_EndPoint(0))) > (xyzPoint.DistanceTo(wallLine1.get_EndPoint(1))))
                        newLine1 = this.commandData.Application.Application.Create.NewLineBound(xyzPoint, wallLine1.get_EndPoint(0));
                    else
                        newLine1 = this.commandData.Application.Application.Create.NewLineBound(xyzPoint, wallLine1.get_EndPoint(1));
                    // A repeated connection in the same joint only replaces the curve if it makes
                    // it longer. A shorter-layer wall connected to several longer-layer walls
                    // therefore ends at the farthest intersection.
                    if (!wall0.WasConnected || wall0.Curve.Length < newLine0.Length)
                    {
                        wall0.WasConnected = true;
                        try
                        {
                            // Only for straight pairs, the original wall's location curve is
                            // reassigned so CalculateProfile rebuilds the stored profile from it;
                            // failures are ignored, but Curve is still updated below.
                            WallUtils.DisallowWallJoinAtEnd(wall0.OriginalWall.Wall, 0);
                            WallUtils.DisallowWallJoinAtEnd(wall0.OriginalWall.Wall, 1);
                            ((LocationCurve)wall0.OriginalWall.Wall.Location).Curve = newLine0;
                            wall0.CalculateProfile(wall0.OriginalWall, this);
                            WallUtils.AllowWallJoinAtEnd(wall0.OriginalWall.Wall, 0);
                            WallUtils.AllowWallJoinAtEnd(wall0.OriginalWall.Wall, 1);
                        }
                        catch { }
                        wall0.Curve = newLine0;
                    }
                    if (!wall1.WasConnected || wall1.Curve.Length < newLine1.Length)
                    {
                        wall1.WasConnected = true;
                        try
                        {
                            WallUtils.DisallowWallJoinAtEnd(wall1.OriginalWall.Wall, 0);
                            WallUtils.DisallowWallJoinAtEnd(wall1.OriginalWall.Wall, 1);
                            ((LocationCurve)wall1.OriginalWall.Wall.Location).Curve = newLine1;
                            wall1.CalculateProfile(wall1.OriginalWall, this);
                            WallUtils.AllowWallJoinAtEnd(wall1.OriginalWall.Wall, 0);
                            WallUtils.AllowWallJoinAtEnd(wall1.OriginalWall.Wall, 1);
                        }
                        catch { }
                        wall1.Curve = newLine1;
                    }
                }
            }
            // Arc against line: the arc is widened to a full circle in its own plane so an
            // intersection outside the current arc can still be found.
            if (wall0.IsArc && wall1.IsLine)
            {
                Arc wallArc = (Arc)wall0.Curve;
                Line wallLine = (Line)wall1.Curve;
                XYZ midPoint = wallArc.Evaluate(0.5, true);
                Plane plane = this.commandData.Application.Application.Create.NewPlane(wallArc.Normal, wallArc.Center);
                // The full circle spans 0 to 2π radians.
                Arc fullCircle = this.commandData.Application.Application.Create.NewArc(plane, wallArc.Radius, 0.0, 6.283185307179586);
                Line unbound = this.commandData.Application.Application.Create.NewLineUnbound(wallLine.get_EndPoint(0), wallLine.get_EndPoint(0) - wallLine.get_EndPoint(1));
                IntersectionResultArray results;
                if (unbound.Intersect(fullCircle, out results) == SetComparisonResult.Overlap)
                {
                    XYZ xyzPoint;
                    // A line can cut a circle twice; the point nearer to the original joint point
                    // is taken.
                    if (results.Size == 2)
                    {
                        if (results[0].XYZPoint.DistanceTo(originalPoint) < results[1].XYZPoint.DistanceTo(originalPoint))
                            xyzPoint = results[0].XYZPoint;
                        else
                            xyzPoint = results[1].XYZPoint;
                    }
                    else
                        xyzPoint = results[0].XYZPoint;
                    Arc newArc;
                    // The rebuilt arc keeps the farther endpoint and the old midpoint as its
                    // through-point, so it stays on the same circle.
                    if ((xyzPoint.DistanceTo(wallArc.get_EndPoint(0))) > (xyzPoint.DistanceTo(wallArc.get_EndPoint(1))))
                        newArc = this.commandData.Application.Application.Create.NewArc(wallArc.get_EndPoint(0), xyzPoint, midPoint);
                    else
                        newArc = this.commandData.Application.Application.Create.NewArc(xyzPoint, wallArc.get_EndPoint(1), midPoint);
                    Line newLine;
                    if ((xyzPoint.DistanceTo(wallLine.get_EndPoint(0))) > (xyzPoint.DistanceTo(wallLine.get_EndPoint(1))))
                        newLine = this.commandData.Application.Application.Create.NewLineBound(xyzPoint, wallLine.get_EndPoint(0));
                    else
                        newLine = this.commandData.Application.Application.Create.NewLineBound(xyzPoint, wallLine.get_EndPoint(1));
                    // Only Curve is updated for arcs; the original wall and the stored profile are
                    // not touched here.
                    if (!wall0.WasConnected || wall0.Curve.Length < newArc.Length)
                    {
                        wall0.WasConnected = true;
                        wall0.Curve = newArc;
                    }
                    if (!wall1.WasConnected || wall1.Curve.Length < newLine.Length)
                    {
                        wall1.WasConnected = true;
                        wall1.Curve = newLine;
                    }
                }
            }
            // Arc against arc: both arcs are widened to full circles, and when they cross twice,
            // the point nearest the original joint point is used.
            if (wall0.IsArc && wall1.IsArc)
            {
                Arc wallArc0 = (Arc)wall0.Curve;
                Arc wallArc1 = (Arc)wall1.Curve;
                XYZ midPoint0 = wallArc0.Evaluate(0.5, true);
                XYZ midPoint1 = wallArc1.Evaluate(0.5, true);
                Plane plane0 = this.commandData.Application.Application.Create.NewPlane(wallArc0.Normal, wallArc0.Center);
                Arc fullCircle0 = this.commandData.Application.Application.Create.NewArc(plane0, wallArc0.Radius, 0.0, 6.283185307179586);
                Plane plane1 = this.commandData.Application.Application.Create.NewPlane(wallArc1.Normal, wallArc1.Center);
                Arc fullCircle1 = this.commandData.Application.Application.Create.NewArc(plane1, wallArc1.Radius, 0.0, 6.283185307179586);
                IntersectionResultArray results;
                if (fullCircle0.Intersect(fullCircle1, out results) == SetComparisonResult.Overlap)
                {
                    XYZ xyzPoint;
                    if (results.Size == 2)
                    {
                        if (results[0].XYZPoint.DistanceTo(originalPoint) < results[1].XYZPoint.DistanceTo(originalPoint))
                            xyzPoint = results[0].XYZPoint;
                        else
                            xyzPoint = results[1].XYZPoint;
                    }
                    else
                        xyzPoint = results[0].XYZPoint;
                    Arc newArc0;
                    if ((xyzPoint.DistanceTo(wallArc0.get_EndPoint(0))) > (xyzPoint.DistanceTo(wallArc0.get_EndPoint(1))))
                        newArc0 = this.commandData.Application.Application.Create.NewArc(wallArc0.get_EndPoint(0), xyzPoint, midPoint0);
                    else
                        newArc0 = this.commandData.Application.Application.Create.NewArc(xyzPoint, wallArc0.get_EndPoint(1), midPoint0);
                    Arc newArc1;
                    if ((xyzPoint.DistanceTo(wallArc1.get_EndPoint(0))) > (xyzPoint.DistanceTo(wallArc1.get_EndPoint(1))))
                        newArc1 = this.commandData.Application.Application.Create.NewArc(wallArc1.get_EndPoint(0), xyzPoint, midPoint1);
                    else
                        newArc1 = this.commandData.Application.Application.Create.NewArc(xyzPoint, wallArc1.get_EndPoint(1), midPoint1);
                    if (!wall0.WasConnected || wall0.Curve.Length < newArc0.Length)
                    {
                        wall0.WasConnected = true;
                        wall0.Curve = newArc0;
                    }
                    if (!wall1.WasConnected || wall1.Curve.Length < newArc1.Length)
                    {
                        wall1.WasConnected = true;
                        wall1.Curve = newArc1;
                    }
                }
            }
            // A line paired with an arc is handled by calling again with the arguments swapped,
            // which reaches the arc-line branch; that call then returns here without recursing
            // again.
            if (!wall0.IsLine || !wall1.IsArc)
                return;
            this.ConnectWall(wall1, wall0, originalPoint);
        }

        /// <summary>
        /// For both ends of the given wall, looks at the walls joined there and records each other
        /// exploded wall as a pair, with the joint point taken from this wall's end.
        /// </summary>
        private void InvestigateWallsConnections(
          List<WallsToConnect> listWallsToConnect,
          Wall wallInQuestion,
          List<WallInformation> explodeWalls)
        {
            LocationCurve location = (LocationCurve)wallInQuestion.Location;
            for (int index = 0; index < 2; ++index)
            {
                foreach (Element element in location.get_ElementsAtJoin(index))
                {
                    Wall wall = element as Wall;
                    if (wall != null)
                    {
                        foreach (WallInformation wallInformation in explodeWalls)
                        {
                            // Only walls that are themselves being exploded count, and a wall is
                            // never paired with itself.
                            if (wallInformation.WallId == wall.Id.IntegerValue && wallInQuestion.Id.IntegerValue != wallInformation.WallId)
                            {
                                bool alreadyListed = false;
                                // A pair is recorded once whatever its order, since each wall of a
                                // joint is investigated in turn.
                                foreach (WallsToConnect wallsToConnect in listWallsToConnect)
                                {
                                    if ((wallsToConnect.Wall0Id == wallInQuestion.Id.IntegerValue && wallsToConnect.Wall1Id == wallInformation.Wall.Id.IntegerValue) || (wallsToConnect.Wall1Id == wallInQuestion.Id.IntegerValue && wallsToConnect.Wall0Id == wallInformation.Wall.Id.IntegerValue))
                                        alreadyListed = true;
                                }
                                PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Enums.WallConnectionType connectionType;
                                // The joint point is this wall's endpoint at the end where the
                                // join was found, later used to choose between two circle
                                // intersections.
                                if (!alreadyListed && ConnectingByEnds(wallInQuestion, wallInformation.Wall, out connectionType))
                                    listWallsToConnect.Add(new WallsToConnect(wallInQuestion, wallInformation.Wall, location.Curve.get_EndPoint(index), connectionType));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Classifies the join between two walls by checking whether each appears among the
        /// elements joined at either end of the other; both gives EndToEnd, only one gives TType,
        /// and neither returns false.
        /// </summary>
        public static bool ConnectingByEnds(
          Wall wall0,
          Wall wall1,
          out PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Enums.WallConnectionType connectionType)
        {
            connectionType = PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Enums.WallConnectionType.EndToEnd;
            LocationCurve location0 = (LocationCurve)wall0.Location;
            LocationCurve location1 = (LocationCurve)wall1.Location;
            bool joined0 = false;
            bool joined1 = false;
            for (int index = 0; index < 2; ++index)
            {
                foreach (Element element in location0.get_ElementsAtJoin(index))
                {
                    if (element.Id == wall1.Id)
                    {
                        joined0 = true;
                        break;
                    }
                }
            }
            for (int index = 0; index < 2; ++index)
            {
                foreach (Element element in location1.get_ElementsAtJoin(index))
                {
                    if (element.Id == wall0.Id)
                    {
                        joined1 = true;
                        break;
                    }
                }
            }
            // Each wall lists the other at one of its ends, so both are treated as meeting at
            // their ends.
            if (joined0 && joined1)
            {
                connectionType = PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Enums.WallConnectionType.EndToEnd;
                return true;
            }
            if (!(joined0 | joined1))
                return false;
            // Only one side lists the other; Explode skips pairs of this type when connecting
            // layers.
            connectionType = PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Enums.WallConnectionType.TType;
            return true;
        }

        /// <summary>
        /// Returns a single-layer wall type for a layer: cached by name, else an existing type with
        /// that name, else a copy of a single-layer template reshaped to the layer's width,
        /// material and function. Returns null when no single-layer type exists or the layer is a
        /// membrane.
        /// </summary>
        internal WallType GetNewWallType(
          CompoundStructureLayer currentLayer,
          string newWallTypeName)
        {
            // The cache is checked first, so each name costs one document search at most per
            // runner.
            if (this.wallTypes.ContainsKey(newWallTypeName))
                return this.wallTypes[newWallTypeName];
            // A type already in the document with this name is reused as it is, without checking
            // its layers.
            foreach (WallType wallType in this.document.WallTypes)
            {
                if (wallType.Name == newWallTypeName)
                {
                    this.wallTypes.Add(newWallTypeName, wallType);
                    return wallType;
                }
            }
            WallType templateType = null;
            WallType fallbackType = null;
            // templateType ends as the last single-layer type whose function matches the layer;
            // fallbackType ends as the last single-layer type of any function.
            foreach (WallType wallType in this.document.WallTypes)
            {
                CompoundStructure compoundStructure = wallType.GetCompoundStructure();
                if (compoundStructure != null)
                {
                    IList<CompoundStructureLayer> layers = compoundStructure.GetLayers();
                    if (layers != null && compoundStructure != null && (layers != null && layers.Count == 1))
                    {
                        fallbackType = wallType;
                        if (layers[0].Function == currentLayer.Function)
                            templateType = wallType;
                    }
                }
            }
            if (templateType == null)
            {
                if (fallbackType != null)
                    templateType = fallbackType;
                else
                    return null;
            }
            SubTransaction subTransaction = new SubTransaction(this.commandData.Application.ActiveUIDocument.Document);
            subTransaction.Start();
            // The duplicate is committed in its own sub-transaction before its structure is edited
            // in the next one.
            WallType newWallType = templateType.Duplicate(newWallTypeName) as WallType;
            subTransaction.Commit();
            subTransaction.Start();
            if (newWallType != null)
            {
                CompoundStructure compoundStructure = newWallType.GetCompoundStructure();
                if (compoundStructure != null)
                {
                    IList<CompoundStructureLayer> layers = compoundStructure.GetLayers();
                    if (layers != null)
                    {
                        // Membrane layers give no wall type, so their layer gets no new wall.
                        if (currentLayer.Function != MaterialFunctionAssignment.Membrane)
                        {
                            CompoundStructureLayer structureLayer = new CompoundStructureLayer(currentLayer.Width, currentLayer.Function, currentLayer.MaterialId);
                            // Layer 0 of the copied single-layer structure is rewritten to match
                            // the source layer, and the result is cached under the new name.
                            compoundStructure.SetLayerWidth(0, currentLayer.Width);
                            compoundStructure.SetMaterialId(0, currentLayer.MaterialId);
                            compoundStructure.SetLayerFunction(0, currentLayer.Function);
                            newWallType.SetCompoundStructure(compoundStructure);
                            this.wallTypes.Add(newWallTypeName, newWallType);
                        }
                        else
                            newWallType = null;
                    }
                }
            }
            subTransaction.Commit();
            return newWallType;
        }
    }
}
