/*
 * Keeps, for one wall, a join record per end type (Start, End, Midlle) and uses it to reverse,
 * switch or re-space the gap at an end. Reverse and LengthenOrShorthenAlreadyDisjoined follow the
 * same path: ResoreToOriginalState undoes the recorded change on this end and on each joined end
 * through a chain of committed transactions, then a fresh transaction asks WallJoinsManager to
 * apply the opposite change. Gap edits measure the live gap with RecalculateGapDistance and
 * shorten or lengthen the wall by the difference. Records of joined walls are loaded and saved
 * through WallJoinsPersistance.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.FormSettings;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Enums;
using System;
using System.Xml.Serialization;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins
{
    public class WallEnds
    {
        /// <summary>
        /// Location curve captured at construction or set through SetLocationCurve; the geometry
        /// methods below read the wall's live curve instead.
        /// </summary>
        public Curve Lc;
        public ElementId Id;
        /// <summary>
        /// One record per end type; stays null until the first AddWallEndInformation call, so every
        /// public entry point checks for null before indexing.
        /// </summary>
        public SerializableDictionary<WallEndType, WallEndInformation> wallEnds;
        public double Ver = 1.0;

        /// <summary>
        /// Parameterless constructor lets XML deserialization create the object before it fills in
        /// the public fields.
        /// </summary>
        public WallEnds()
        {
        }

        /// <summary>
        /// Takes the wall's id and current location curve; wallEnds is left null.
        /// </summary>
        public WallEnds(Wall wall)
        {
            Id = wall.Id;
            Lc = Common.MyGeometry.GetLocationCurveCurve(wall);
        }

        public void SetLocationCurve(Curve locationCurve)
        {
            Lc = locationCurve;
        }

        /// <summary>
        /// Stores wei under its EndType, so a later record for the same end replaces the earlier
        /// one.
        /// </summary>
        internal void AddWallEndInformation(WallEndInformation wei)
        {
            if (wallEnds == null)
            {
                wallEnds = new SerializableDictionary<WallEndType, WallEndInformation>();
            }
            if (wallEnds.ContainsKey(wei.EndType))
            {
                wallEnds[wei.EndType] = wei;
            }
            else
            {
                wallEnds[wei.EndType] = wei;
            }

        }

        public void Reverse(WallEndType endType, ExternalCommandData commandData, bool useTypeConfig = false)
        {
            if (wallEnds != null && wallEnds.ContainsKey(endType))
            {
                if (wallEnds[endType] != null)
                {
                    // An end that is shortened and joined to ends that are shortened too is left
                    // untouched.
                    if (wallEnds[endType].IsShorthenedAndConnectingShorthenedToo(commandData.Application.ActiveUIDocument.Document))
                    {
                        return;
                    }
                    Wall wall = WallUtilities.GetWall(Id, commandData);
                    // Restoring runs in its own committed transactions first, so the flip below
                    // starts from the original joined geometry.
                    ResoreToOriginalState(endType, commandData, wall);

                    Document doc = commandData.Application.ActiveUIDocument.Document;
                    Transaction tr = new Transaction(doc, "aa");
                    tr.Start();
                    var manager = new WallJoinsManager(commandData);
                    // Applies the opposite of the recorded change with a gap of 0: a shortened end
                    // is lengthened and a lengthened one shortened; if neither flag is set the
                    // transaction commits with no change.
                    if (wallEnds[endType].Shortened)
                    {
                        manager.DisallowWallJoinsToOneEnd(wall, 0, WallShorteningType.LenthenOneEnd, endType, false, true);
                    }
                    else if (wallEnds[endType].Lengthened)
                    {
                        manager.DisallowWallJoinsToOneEnd(wall, 0, WallShorteningType.ShorthenOneEnd, endType, false, true);
                    }

                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Undoes the recorded change at endType in six transactions, each committed before the
        /// next starts, so every step runs against the model the previous step produced.
        /// </summary>
        public void ResoreToOriginalState(WallEndType endType, ExternalCommandData commandData, Wall wall)
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;
            Transaction tr = new Transaction(doc, "aa");
            tr.Start();
            // Restores this end and each joined end from their records; errors inside are
            // swallowed, so a missing record does not stop the later steps.
            RestoreOriginalJoinedStateNoAllow(endType, commandData);
            tr.Commit();
            tr.Start();
            WallUtilities.AllowWallJoinAtEnd(wall, endType);
            tr.Commit();
            tr.Start();
            // Allows joins at the matching end of every joined wall still in the document.
            AllowJoining(endType, commandData);
            tr.Commit();
            tr.Start();
            // Regenerates before toggling this end off and on again, so the disallow acts on the
            // model updated by the steps above.
            commandData.Application.ActiveUIDocument.Document.Regenerate();
            WallUtilities.DisallowWallJoinAtEnd(wall, endType);
            tr.Commit();
            tr.Start();
            WallUtilities.AllowWallJoinAtEnd(wall, endType);
            tr.Commit();
            tr.Start();

            try
            {
                // Moves the wall by 0.0001 feet along its own direction, e.g. direction (1,0,0)
                // shifts it 0.0001 in X; a curve that is not a Line makes the cast null and the
                // exception is swallowed.
                wall.Location.Move((Common.MyGeometry.GetLocationCurveCurve(wall) as Line).Direction * 0.0001);
            }
            catch { }
            tr.Commit();
        }

        private void RestoreOriginalJoinedState(WallEndType endType, ExternalCommandData commandData)
        {
            wallEnds[endType].RestoreOriginal(Id, commandData, endType);
            foreach (IdWallEndType item in wallEnds[endType].JoinsTo)
            {
                Wall WallJoinedTo = item.GetWall(commandData.Application.ActiveUIDocument.Document);
                if (WallJoinedTo != null)
                {
                    WallUtilities.AllowWallJoinAtEnd(WallJoinedTo, item.EndType);
                    WallEnds wallEndsInfo0 = WallJoinsPersistance.GetWallJoinInformation(WallJoinedTo);
                    if (wallEndsInfo0 != null)
                    {
                        wallEndsInfo0.wallEnds[item.EndType].RestoreOriginal(wallEndsInfo0.Id, commandData, item.EndType);
                    }
                }
            }

        }

        /// <summary>
        /// Restores this end and each joined wall's matching end from their records without
        /// allowing joins on the joined walls; any exception, such as a missing key, ends the loop
        /// silently.
        /// </summary>
        private void RestoreOriginalJoinedStateNoAllow(WallEndType endType, ExternalCommandData commandData)
        {
            try
            {
                wallEnds[endType].RestoreOriginal(Id, commandData, endType);
                foreach (IdWallEndType item in wallEnds[endType].JoinsTo)
                {
                    Wall WallJoinedTo = item.GetWall(commandData.Application.ActiveUIDocument.Document);
                    if (WallJoinedTo != null)
                    {
                        WallEnds wallEndsInfo0 = WallJoinsPersistance.GetWallJoinInformation(WallJoinedTo);
                        if (wallEndsInfo0 != null)
                        {
                            wallEndsInfo0.wallEnds[item.EndType].RestoreOriginal(wallEndsInfo0.Id, commandData, item.EndType);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Relies on the caller having confirmed that endType has a record.
        /// </summary>
        private void AllowJoining(WallEndType endType, ExternalCommandData commandData)
        {
            foreach (IdWallEndType item in wallEnds[endType].JoinsTo)
            {
                Wall WallJoinedTo = item.GetWall(commandData.Application.ActiveUIDocument.Document);
                if (WallJoinedTo != null)
                {
                    WallUtilities.AllowWallJoinAtEnd(WallJoinedTo, item.EndType);
                }
            }
        }

        /// <summary>
        /// Switches a recorded end between shortened and lengthened, keeping its stored gap.
        /// </summary>
        internal void LengthenOrShorthenAlreadyDisjoined(double gapDistanceInFeet, WallShorteningType shorteningType, WallEndType endType, ExternalCommandData commandData)
        {
            if (wallEnds != null && wallEnds.ContainsKey(endType))
            {
                if (wallEnds[endType] != null)
                {
                    if (wallEnds[endType].IsShorthenedAndConnectingShorthenedToo(commandData.Application.ActiveUIDocument.Document))
                    {
                        if (shorteningType == WallShorteningType.ShorthenOneEnd)
                        {
                            return;
                        }
                    }
                    // Requests that match the current state do nothing: shortening a shortened end
                    // or lengthening a lengthened one.
                    if (wallEnds[endType].Shortened && shorteningType == WallShorteningType.ShorthenOneEnd)
                    {
                        return;
                    }
                    if (wallEnds[endType].Lengthened && shorteningType == WallShorteningType.LenthenOneEnd)
                    {
                        return;
                    }

                    Wall wall = WallUtilities.GetWall(Id, commandData);
                    ResoreToOriginalState(endType, commandData, wall);

                    Document doc = commandData.Application.ActiveUIDocument.Document;
                    Transaction tr = new Transaction(doc, "aa");
                    tr.Start();
                    var manager = new WallJoinsManager(commandData);
                    // Only a switch reaches the manager, and it passes the record's stored
                    // GapDistance, e.g. 0.3, rather than a fresh value.
                    if (wallEnds[endType].Shortened && shorteningType == WallShorteningType.LenthenOneEnd)
                    {
                        manager.DisallowWallJoinsToOneEnd(wall, wallEnds[endType].GapDistance, WallShorteningType.LenthenOneEnd, endType, false, true);
                    }
                    else if (wallEnds[endType].Lengthened && shorteningType == WallShorteningType.ShorthenOneEnd)
                    {
                        manager.DisallowWallJoinsToOneEnd(wall, wallEnds[endType].GapDistance, WallShorteningType.ShorthenOneEnd, endType, false, true);
                    }

                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Start and End are re-spaced on this wall; Midlle re-spaces the ends of the walls joined
        /// at this wall's middle.
        /// </summary>
        internal void ChangeGapDistanceBothEnds(double newGapDistance, ExternalCommandData commandData)
        {
            ChangeGapDistanceOneEnd(newGapDistance, WallEndType.Start, commandData);
            ChangeGapDistanceOneEnd(newGapDistance, WallEndType.End, commandData);
            ChangeGapDistanceOneEndMidlle(newGapDistance, WallEndType.Midlle, commandData);
        }

        private void ChangeGapDistanceOneEnd(double newGapDistance, WallEndType endType, ExternalCommandData commandData, bool firstTime = true)
        {
            if (wallEnds != null && wallEnds.ContainsKey(endType))
            {
                if (wallEnds[endType] != null)
                {
                    var oldLen = 0.0;
                    var newLen = newGapDistance - wallEnds[endType].GapDistance;
                    // Only shortened ends are adjusted; lengthened or plain ends keep their
                    // geometry.
                    if (wallEnds[endType].Shortened)
                    {
                        Wall wall0 = WallUtilities.GetWall(Id, commandData.Application.ActiveUIDocument.Document);

                        // Measures the real gap from the model rather than trusting the stored
                        // value; -1 means it could not be measured and nothing changes.
                        oldLen = RecalculateGapDistance(wall0, endType, commandData);
                        if (oldLen != -1.0)
                        {
                            // Example: target 0.5, measured 0.3 gives 0.2, so the wall is
                            // shortened by 0.2; measured 0.7 gives -0.2, so it is lengthened by
                            // 0.2; a difference of exactly 0 goes to MakeWallLonger.
                            newLen = newGapDistance - oldLen;
                            if (wall0 != null)
                            {
                                XYZ res = null;
                                if (newLen > 0)
                                {
                                    res = WallUtilities.MakeWallShorter(wall0, (int)endType, newLen, commandData);
                                }
                                else
                                {
                                    newLen = Math.Abs(newLen);
                                    res = WallUtilities.MakeWallLonger(wall0, (int)endType, newLen, commandData);
                                }
                                // The new gap is recorded only when the resize returned a point;
                                // this updates the in-memory record and saves nothing itself.
                                if (res != null)
                                {
                                    wallEnds[endType].GapDistance = newGapDistance;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when endType is Midlle: each joined wall's record is loaded, its end re-spaced
        /// and the record written back to that wall.
        /// </summary>
        private void ChangeGapDistanceOneEndMidlle(double newGapDistance, WallEndType endType, ExternalCommandData commandData)
        {
            if (wallEnds != null && wallEnds.ContainsKey(endType))
            {
                if (wallEnds[endType] != null)
                {
                    if (endType == WallEndType.Midlle)
                    {
                        foreach (IdWallEndType item in wallEnds[endType].JoinsTo)
                        {
                            Wall WallJoinedTo = item.GetWall(commandData.Application.ActiveUIDocument.Document);
                            if (WallJoinedTo != null)
                            {
                                WallEnds wallEndsInfo0 = WallJoinsPersistance.GetWallJoinInformation(WallJoinedTo);
                                if (wallEndsInfo0 != null)
                                {
                                    wallEndsInfo0.ChangeGapDistanceOneEnd(newGapDistance, item.EndType, commandData, false);
                                    WallJoinsPersistance.SetWallJoinInformation(WallJoinedTo, wallEndsInfo0);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Measures the current gap between this wall end and the first joined wall lying along
        /// this wall's direction. Returns -1 when the end point is missing, this wall is not
        /// straight, no joined wall fits, or an error occurs; joined walls no longer in the
        /// document are skipped.
        /// </summary>
        private double RecalculateGapDistance(Wall wall0, WallEndType endType, ExternalCommandData commandData)
        {
            var p0 = WallUtilities.GetWallEndPoint(wall0, (int)endType);
            LocationCurve lc0 = Common.MyGeometry.GetLocationCurve(wall0);
            // Only straight walls with a known end point are measured; otherwise -1 is returned.
            if (p0 != null && lc0.Curve is Line)
            {
                foreach (var item in wallEnds[endType].JoinsTo)
                {
                    Wall wall1 = item.GetWall(commandData.Application.ActiveUIDocument.Document);
                    if (wall1 == null)
                    {
                        continue;
                    }
                    LocationCurve lc1 = Common.MyGeometry.GetLocationCurve(wall1);
                    // The joined wall's curve is lengthened before projecting, so an end lying
                    // just past it still gets a projected point.
                    Curve lengthenedCurve = WallUtilities.LengthenCurve(lc1.Curve, commandData);
                    XYZ p1 = Common.MyGeometry.GetPointProjected(lengthenedCurve, p0);
                    if (p1 != null)
                    {
                        XYZ vector = Common.MyGeometry.GetVector(p0, p1);
                        XYZ direction0 = (lc0.Curve as Line).Direction;
                        // The joined wall counts only if the step from this end to the projection
                        // runs along this wall's direction, forward or backward.
                        if (vector.IsAlmostEqualTo(direction0) || vector.IsAlmostEqualTo(direction0.Negate()))
                        {
                            var res = GetGapDistanceBetweenWalls(wall0, wall1, endType, item.EndType, commandData);
                            return res;
                        }
                        else
                        {
                            // Fallback: intersect this wall's line with the joined wall's line.
                            // A joined wall that fits neither test is passed over and the next
                            // entry is tried.
                            try
                            {
                                Line ulc1 = lc1.Curve as Line;
                                if (ulc1 != null)
                                {
                                    // Rebuilds this wall's curve as a bound line so it can be
                                    // intersected with the joined wall's line.
                                    Line ulc0 = commandData.Application.Application.Create.NewLineBound(lc0.Curve.get_EndPoint(0), lc0.Curve.get_EndPoint(1));
                                    if (lc1.Curve is Line)
                                    {
                                        Line line0 = lc1.Curve as Line;
                                        p1 = Common.MyGeometry.GetLinesIntersectionPoint(ulc0, line0);
                                        if (p1 != null)
                                        {
                                            vector = Common.MyGeometry.GetVector(p0, p1);
                                            direction0 = (lc0.Curve as Line).Direction;
                                            if (vector.IsAlmostEqualTo(direction0) || vector.IsAlmostEqualTo(direction0.Negate()))
                                            {
                                                var res = GetGapDistanceBetweenWalls(wall0, wall1, endType, item.EndType, commandData);
                                                return res;
                                            }
                                        }
                                    }
                                }
                            }
                            catch { }
                            continue;
                        }
                    }
                }
            }
            // Reached when no joined wall passed either test, or the end point was missing or the
            // wall not straight.
            return -1;
        }
        /// <summary>
        /// Returns the distance from this wall's end to the nearer side face of wall1, measured
        /// along this wall's unbounded line.
        /// </summary>
        private double GetGapDistanceBetweenWalls(Wall wall0, Wall wall1, WallEndType wall0EndType, WallEndType wall1EndType, ExternalCommandData commandData)
        {
            LocationCurve lc0 = Common.MyGeometry.GetLocationCurve(wall0);
            Plane innerPlane1, outerPlane1;
            WallUtilities.GetWallSideFacesPlanes(wall1, out innerPlane1, out outerPlane1);
            Curve unboundCrv0 = WallUtilities.MakeCurveUnbound(lc0.Curve, commandData);
            // Parameters 0 and 1 on the unbounded curve give two points that define the line for
            // the plane intersections.
            XYZ p0 = unboundCrv0.Evaluate(0, false);
            XYZ p1 = unboundCrv0.Evaluate(1, false);
            XYZ innerProj = Common.MyGeometry.LinePlaneIntersection(innerPlane1.Normal, innerPlane1.Origin, p0, p1);
            XYZ outerProj = Common.MyGeometry.LinePlaneIntersection(outerPlane1.Normal, outerPlane1.Origin, p0, p1);
            XYZ p = lc0.Curve.get_EndPoint((int)wall0EndType);
            double l0 = p.DistanceTo(innerProj);
            double l1 = p.DistanceTo(outerProj);
            // Example: end at x=10, side faces crossed at x=10.5 and x=11.2, giving 0.5 and 1.2,
            // so 0.5 is returned.
            if (l0 < l1)
            {
                return l0;
            }
            return l1;
        }
    }
}
