/*
 * Changes how walls meet at their ends in a Revit model. For each connection it detaches the
 * walls, trims one wall back from a side face of the other by a gap and extends its partner
 * through that face. It saves a record of each changed end on the wall, and the restore, reverse
 * and gap-change methods read those records back. Batch methods take a selection and a shortening
 * mode; click methods act on one wall end inside their own transaction and, when no connection is
 * found, hand the end to its stored record. Gaps come from the general configuration, optionally
 * replaced per wall type from an XML file loaded once at construction; the same type file decides
 * whether a wall may be unjoined at all.
 */
using Autodesk.Revit.DB;

using System;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Configuration;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Enums;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.AutoClick;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins
{
    /// <summary>
    /// One instance carries the type configuration and the command data between calls; the batch
    /// disallow methods also leave the current selection in _selectedWalls, which ProceedEndToEndJT
    /// reads, so that step depends on them running first.
    /// </summary>
    public class WallJoinsManager
    {
        private const short _defaultGapDistanceToUndefinedInFeets = 0;

        /// <summary>
        /// Set by the constructor and replaced by each batch disallow call; the reshaping steps and
        /// TryToDo read it to reach the application's geometry factory.
        /// </summary>
        private ExternalCommandData _commandData;
        /// <summary>
        /// Only DisallowWallJoinsToSelected assigns this, so it is null until that method has run;
        /// the fallback branch of ProceedEndToEndJT reads it to decide which wall of a pair is
        /// shortened.
        /// </summary>
        private List<Wall> _selectedWalls;
        /// <summary>
        /// Per-type settings for the unjoin permission and the gap; it is never null after
        /// construction because a failed or empty load is replaced by a new instance.
        /// </summary>
        private WallTypesXmlInformation _wallTypesConfig;
        private Wall _userClickedWall;

        /// <summary>
        /// Static and writable, so a new value affects only managers constructed afterwards.
        /// </summary>
        public static string wallTypesXmlFileName = @"WallTypesJoinsConfiguration.xml";

        public WallJoinsManager(ExternalCommandData commandData)
        {
            _commandData = commandData;
            // The type configuration is read once here, so later edits to the XML file are seen
            // only by managers created after them.
            InitalizeTypeConfig();
        }

        private void InitalizeTypeConfig()
        {
            try
            {
                // Any exception from the read is swallowed so construction always completes; the
                // as cast also gives null when the result is of another type.
                _wallTypesConfig = ApplicationData.DeserializeXml(typeof(WallTypesXmlInformation), wallTypesXmlFileName) as WallTypesXmlInformation;
            }
            catch
            { }
            // A failed read, a null result and a wrongly typed result all end here with a newly
            // constructed configuration, so later lookups need no null check.
            if (_wallTypesConfig == null)
            {
                _wallTypesConfig = new WallTypesXmlInformation();
            }
        }

        /// <summary>
        /// Restores the original state of both ends of the selected walls.
        /// </summary>
        public void AllowWallJoinsToSelectedFormConfig(List<Wall> selectedWalls, ExternalCommandData commandData)
        {
            // Walls without a stored record are skipped; the two ends are restored in separate try
            // blocks, so a failure at the start does not prevent restoring the end.
            foreach (Wall wall in selectedWalls)
            {
                WallEnds wallEnds = WallJoinsPersistance.GetWallJoinInformation(wall);
                if (wallEnds != null)
                {
                    try
                    {
                        // If looking up the start entry throws, the restore call is skipped and
                        // the exception is swallowed, and the loop moves on to the end entry.
                        WallEndInformation startWallEndInfo = wallEnds.wallEnds[WallEndType.Start];
                        wallEnds.ResoreToOriginalState(WallEndType.Start, commandData, wall);
                    }
                    catch (Exception)
                    {

                    }

                    try
                    {
                        // Same guarded lookup-then-restore for the end entry of the wall.
                        WallEndInformation startWallEndInfo = wallEnds.wallEnds[WallEndType.End];
                        wallEnds.ResoreToOriginalState(WallEndType.End, commandData, wall);
                    }
                    catch (Exception)
                    {

                    }
                }

            }
        }

        /// <summary>
        /// Disallows wall joins of the selected walls using the general configuration.
        /// </summary>
        public void DisallowWallJoinsToSelectedFormConfig(List<Wall> selectedWalls, ExternalCommandData commandData)
        {
            // The general configuration is read on every call, so changes to it apply without
            // rebuilding the manager.
            WallJoinsConfiguration config = WallJoinsConfiguration.GetConfiguration();
            DisallowWallJoinsToSelected(selectedWalls, commandData, config.GapDistanceInFeet, config.ShorteringType);
        }

        /// <summary>
        /// Disallows wall joins of the selected walls using the wall types configuration.
        /// </summary>
        public void DisallowWallJoinsToSelectedFormTypesConfig(List<Wall> selectedWalls, ExternalCommandData commandData)
        {
            WallJoinsConfiguration config = WallJoinsConfiguration.GetConfiguration();
            // Same general gap and mode as above; the extra true makes each shortened wall's gap
            // come from its type entry, with the general gap as the fallback.
            DisallowWallJoinsToSelected(selectedWalls, commandData, config.GapDistanceInFeet, config.ShorteringType, true);
        }

        /// <summary>
        /// Disallows wall joins of the selected walls.
        /// </summary>
        private void DisallowWallJoinsToSelected(List<Wall> selectedWalls, ExternalCommandData commandData, double gapDistanceInFeet, WallShorteningType shorteningType, bool useTypeConfig = false)
        {
            // These fields let ProceedEndToEndJT and the geometry helpers work without extra
            // parameters; the stored list stays in place until the next batch call.
            _commandData = commandData;
            _selectedWalls = selectedWalls;
            // Connections for all walls are collected before any of them is processed, so no
            // reshaping happens while discovery is still running.
            List<WallsToConnectJoin> wallsToConnectJoinS = new List<WallsToConnectJoin>();

            foreach (Wall wall in selectedWalls)
            {
                // AtStartPoint and AtEndPoint inspect a single end of each wall, AtBothEnds also
                // passes the whole selection, and any other mode collects nothing because the
                // switch has no default.
                switch (shorteningType)
                {
                    case WallShorteningType.AtStartPoint:
                        WallConnections.InvestigateWallsConnectionsOneEnd(ref wallsToConnectJoinS, wall, WallEndType.Start);
                        break;

                    case WallShorteningType.AtEndPoint:
                        WallConnections.InvestigateWallsConnectionsOneEnd(ref wallsToConnectJoinS, wall, WallEndType.End);
                        break;

                    case WallShorteningType.AtBothEnds:
                        WallConnections.InvestigateWallsConnections22(ref wallsToConnectJoinS, wall, selectedWalls);
                        break;

                }

            }
            // Each connection has its own try block, so an exception, for example from a wall
            // curve that is not a Line and makes the as Line casts null, skips only that
            // connection.
            foreach (WallsToConnectJoin wtc in wallsToConnectJoinS)
            {
                try
                {
                    switch (wtc.connectionType)
                    {
                        case WallConnectionType.EndToEnd:
                            ProceedEndToEndJT(wtc, gapDistanceInFeet, shorteningType, useTypeConfig);
                            break;

                        case WallConnectionType.TType:
                            ProceedTJT(wtc, gapDistanceInFeet);
                            break;
                    }
                }
                catch { }
            }

            // With no connections found, joins are disallowed on every selected wall and nothing
            // is reshaped or recorded; with at least one found this is skipped even if every
            // connection failed.
            if (wallsToConnectJoinS.Count == 0)
            {
                WallUtilities.DisallowWallJoinsToWalls(selectedWalls);
            }
        }

        /// <summary>
        /// Proceeds the end to end j t.
        /// </summary>
        /// <param name="wtc">The WTC.</param>
        private void ProceedEndToEndJT(WallsToConnectJoin wtc, double gapDistanceInFeet, WallShorteningType shorteningType, bool useTypeConfig = false)
        {
            // The type configuration can block either wall: if both are blocked the pair is left
            // untouched, otherwise only the permitted walls are unjoined, reshaped and recorded.
            bool canUnjoinWall0 = IsUnjoinAllowedFromTypesConfig(wtc.Wall0);
            bool canUnjoinWall1 = IsUnjoinAllowedFromTypesConfig(wtc.Wall1);
            if (!canUnjoinWall0 && !canUnjoinWall1)
                return;

            // Joins are disallowed before either curve moves, so the curve changes below act on
            // walls no longer joined at these ends.
            if (canUnjoinWall0)
                WallUtilities.DisallowWallJoinAtEnd(wtc.Wall0, wtc.Wall0EndType);
            if (canUnjoinWall1)
                WallUtilities.DisallowWallJoinAtEnd(wtc.Wall1, wtc.Wall1EndType);

            // Loading the existing record first means the new end entry is added to what is
            // already stored for the wall; a wall with nothing stored gets a fresh record set.
            WallEnds wallEnds0 = WallJoinsPersistance.GetWallJoinInformation(wtc.Wall0);
            WallEnds wallEnds1 = WallJoinsPersistance.GetWallJoinInformation(wtc.Wall1);

            if (wallEnds0 == null)
                wallEnds0 = new WallEnds(wtc.Wall0);
            if (wallEnds1 == null)
                wallEnds1 = new WallEnds(wtc.Wall1);
            WallEndInformation endInformation0 = null;
            WallEndInformation endInformation1 = null;
            // End type and mode are compared as integers, so this branch runs only when Wall0's
            // end type has the same underlying value as the requested mode; Wall0 is then
            // shortened and Wall1 lengthened to meet it, as far as each is permitted.
            if ((int)wtc.Wall0EndType == (int)shorteningType)
            {
                if (useTypeConfig)
                {
                    // The shortened wall's type gap is also written into the partner's record
                    // below.
                    gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.Wall0, gapDistanceInFeet);
                }
                if (canUnjoinWall0)
                {
                    // The record is built before MakeWallShorter runs, so it keeps the end point
                    // as it was before the change; true/false is the flag pair used for every
                    // shortened end in this class, false/true for every lengthened one.
                    endInformation0 = new WallEndInformation(MyGeometry.GetLocationCurveCurve(wtc.Wall0).get_EndPoint((int)wtc.Wall0EndType), wtc.Wall0EndType, true, false, gapDistanceInFeet);
                    MakeWallShorter(_commandData, wtc.Wall0, wtc.Wall1, (int)wtc.Wall0EndType, gapDistanceInFeet);
                }
                if (canUnjoinWall1)
                {

                    endInformation1 = new WallEndInformation(MyGeometry.GetLocationCurveCurve(wtc.Wall1).get_EndPoint((int)wtc.Wall1EndType), wtc.Wall1EndType, false, true, gapDistanceInFeet);
                    // No gap is passed, so Wall1 is extended right to a side face of Wall0.
                    MakeWallLonger(_commandData, wtc.Wall1, wtc.Wall0, (int)wtc.Wall1EndType);
                }
            }
            else if ((int)wtc.Wall1EndType == (int)shorteningType)
            {
                if (useTypeConfig)
                {
                    gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.Wall1, gapDistanceInFeet);
                }
                if (canUnjoinWall1)
                {
                    endInformation1 = new WallEndInformation(MyGeometry.GetLocationCurveCurve(wtc.Wall1).get_EndPoint((int)wtc.Wall1EndType), wtc.Wall1EndType, true, false, gapDistanceInFeet);
                    MakeWallShorter(_commandData, wtc.Wall1, wtc.Wall0, (int)wtc.Wall1EndType, gapDistanceInFeet);
                }
                if (canUnjoinWall0)
                {
                    endInformation0 = new WallEndInformation(MyGeometry.GetLocationCurveCurve(wtc.Wall0).get_EndPoint((int)wtc.Wall0EndType), wtc.Wall0EndType, false, true, gapDistanceInFeet);
                    MakeWallLonger(_commandData, wtc.Wall0, wtc.Wall1, (int)wtc.Wall0EndType);
                }
            }
            else
            {
                // Neither end type matches the mode numerically: a wall that appears exactly once
                // in the current selection is shortened, any other is lengthened, so of a selected
                // and an unselected wall only the selected one loses length.
                bool aw0Present = _selectedWalls.FindAll(new Predicate<Wall>(delegate(Wall x)
                { return x.Id == wtc.Wall0.Id; })).Count == 1;
                bool aw1Present = _selectedWalls.FindAll(new Predicate<Wall>(delegate(Wall x)
                { return x.Id == wtc.Wall1.Id; })).Count == 1;
                // Each wall's type gap is looked up from the configured default.
                double defaultGapDistanceInFeet = gapDistanceInFeet;

                if (aw0Present)
                {

                    if (useTypeConfig)
                    {
                        gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.Wall0, defaultGapDistanceInFeet);
                    }
                    if (canUnjoinWall0)
                    {
                        endInformation0 = new WallEndInformation(MyGeometry.GetLocationCurveCurve(wtc.Wall0).get_EndPoint((int)wtc.Wall0EndType), wtc.Wall0EndType, true, false, gapDistanceInFeet);
                        MakeWallShorter(_commandData, wtc.Wall0, wtc.Wall1, (int)wtc.Wall0EndType, gapDistanceInFeet);
                    }
                }
                else
                {
                    if (canUnjoinWall0)
                    {
                        // An unselected wall is extended to the partner's face and its record
                        // stores a gap of 0.
                        endInformation0 = new WallEndInformation(MyGeometry.GetLocationCurveCurve(wtc.Wall0).get_EndPoint((int)wtc.Wall0EndType), wtc.Wall0EndType, false, true, 0);
                        MakeWallLonger(_commandData, wtc.Wall0, wtc.Wall1, (int)wtc.Wall0EndType);
                    }
                }
                // Example: with only Wall1 selected, Wall0 is lengthened with a recorded gap of 0
                // and Wall1 is shortened by its gap; with both selected, both are shortened and
                // neither is lengthened.
                if (aw1Present)
                {
                    if (useTypeConfig)
                    {
                        gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.Wall1, defaultGapDistanceInFeet);
                    }
                    if (canUnjoinWall1)
                    {
                        endInformation1 = new WallEndInformation(MyGeometry.GetLocationCurveCurve(wtc.Wall1).get_EndPoint((int)wtc.Wall1EndType), wtc.Wall1EndType, true, false, gapDistanceInFeet);
                        MakeWallShorter(_commandData, wtc.Wall1, wtc.Wall0, (int)wtc.Wall1EndType, gapDistanceInFeet);
                    }
                }
                else
                {
                    if (canUnjoinWall1)
                    {
                        endInformation1 = new WallEndInformation(MyGeometry.GetLocationCurveCurve(wtc.Wall1).get_EndPoint((int)wtc.Wall1EndType), wtc.Wall1EndType, false, true, 0);
                        MakeWallLonger(_commandData, wtc.Wall1, wtc.Wall0, (int)wtc.Wall1EndType);
                    }
                }
            }

            // A record is saved only for a wall that was allowed to change, and before saving it
            // also gets the partner's id and end type as its joining wall.
            if (endInformation0 != null)
            {
                endInformation0.AddJoiningWall(new IdWallEndType(wtc.Wall1.Id, wtc.Wall1EndType));
                wallEnds0.AddWallEndInformation(endInformation0);
                WallJoinsPersistance.SetWallJoinInformation(wtc.Wall0, wallEnds0);
            }
            if (endInformation1 != null)
            {
                endInformation1.AddJoiningWall(new IdWallEndType(wtc.Wall0.Id, wtc.Wall0EndType));
                wallEnds1.AddWallEndInformation(endInformation1);
                WallJoinsPersistance.SetWallJoinInformation(wtc.Wall1, wallEnds1);

            }
        }

        /// <summary>
        /// Any exception from the type lookup is swallowed, and the given default is then returned
        /// unchanged, so a failed lookup with a default of 0.1 still yields 0.1.
        /// </summary>
        private double GetGapDistanceFromTypesConfig(Wall wall, double defaultGapDistanceInFeet)
        {
            try
            {
                defaultGapDistanceInFeet = _wallTypesConfig.GetGapDistanceForType(wall, defaultGapDistanceInFeet);
            }
            catch
            {
            }
            return defaultGapDistanceInFeet;
        }


        /// <summary>
        /// Unlike the gap lookup this call is not guarded, so an exception from it reaches the
        /// caller.
        /// </summary>
        private bool IsUnjoinAllowedFromTypesConfig(Wall wall)
        {
            return _wallTypesConfig.GetIfUnjoinIsAllowed(wall);
        }

        /// <summary>
        /// Proceeds the T j t.
        /// </summary>
        /// <param name="wtc">The WTC.</param>
        private void ProceedTJT(WallsToConnectJoin wtc, double gapDistanceInFeet)
        {
            // Only TTypeJoiner is reshaped, trimmed back from a side face of TTypeJoinsTo; its
            // type gap and permission decide the outcome, and TTypeJoinsTo's curve is not changed.
            gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.TTypeJoiner, gapDistanceInFeet);
            bool canUnjoinWall0 = IsUnjoinAllowedFromTypesConfig(wtc.TTypeJoiner);

            if (!canUnjoinWall0)
                return;

            DissableWallJoinsAtEnds(wtc);
            LocationCurve locationCurve1 = MyGeometry.GetLocationCurve(wtc.TTypeJoiner);

            Plane plane1;
            Plane plane2;

            // Each side face of TTypeJoinsTo gives a plane; the joiner's line through its moving
            // end and a point 100 feet further along the wall direction is intersected with both.
            WallUtilities.GetWallSideFacesPlanes(wtc.TTypeJoinsTo, out plane1, out plane2);
            XYZ intersection1 = MyGeometry.LinePlaneIntersection(plane1.Normal, plane1.Origin, locationCurve1.Curve.get_EndPoint(((int)wtc.Wall0EndType)), locationCurve1.Curve.get_EndPoint(((int)wtc.Wall0EndType)) + ((locationCurve1.Curve as Line).Direction) * 100);
            XYZ intersection2 = MyGeometry.LinePlaneIntersection(plane2.Normal, plane2.Origin, locationCurve1.Curve.get_EndPoint(((int)wtc.Wall0EndType)), locationCurve1.Curve.get_EndPoint(((int)wtc.Wall0EndType)) + ((locationCurve1.Curve as Line).Direction) * 100);

            WallEnds wallEnds0 = WallJoinsPersistance.GetWallJoinInformation(wtc.Wall0);
            WallEnds wallEnds1 = WallJoinsPersistance.GetWallJoinInformation(wtc.Wall1);
            if (wallEnds0 == null)
                wallEnds0 = new WallEnds(wtc.Wall0);
            if (wallEnds1 == null)
                wallEnds1 = new WallEnds(wtc.Wall1);

            WallEndInformation endInformation0;
            WallEndInformation endInformation1;
            XYZ newEndValue;
            // Index 0 means the start moves: the intersection nearer to end 1 is taken and the gap
            // is added toward end 1. Example: line (0,0,0)-(10,0,0), faces at x=0.5 and x=-0.5,
            // gap 0.1: distances 9.5 and 10.5 pick (0.5,0,0), giving a new start of (0.6,0,0).
            if (((int)wtc.Wall0EndType) == 0)
            {
                double distance1 = intersection1.DistanceTo(locationCurve1.Curve.get_EndPoint(1));
                double distance2 = intersection2.DistanceTo(locationCurve1.Curve.get_EndPoint(1));
                if (distance2 > distance1)
                {
                    newEndValue = intersection1;
                    newEndValue = intersection1 + ((locationCurve1.Curve as Line).Direction) * gapDistanceInFeet;

                }
                else
                {
                    newEndValue = intersection2;
                    newEndValue = intersection2 + ((locationCurve1.Curve as Line).Direction) * gapDistanceInFeet;
                }

                // The joiner's record keeps its end point from before the change; the joined
                // wall's record has no point, both flags false and a gap of -1.
                endInformation0 = new WallEndInformation(locationCurve1.Curve.get_EndPoint((int)wtc.Wall0EndType), wtc.Wall0EndType, true, false, gapDistanceInFeet);
                endInformation1 = new WallEndInformation(null, wtc.Wall1EndType, false, false, -1);

                // End 1 is read from the current curve before the new bound line is assigned, so
                // only the start changes.
                locationCurve1.Curve = _commandData.Application.Application.Create.NewLineBound(newEndValue, locationCurve1.Curve.get_EndPoint(1));

            }
            else
            {
                // Mirror case for the end: distances are measured to the start, and the gap is
                // applied against the line direction so the new end stops short of the chosen
                // face.
                double distance1 = intersection1.DistanceTo(locationCurve1.Curve.get_EndPoint(0));
                double distance2 = intersection2.DistanceTo(locationCurve1.Curve.get_EndPoint(0));
                if (distance2 > distance1)
                {
                    newEndValue = intersection1;
                    newEndValue = intersection1 + ((locationCurve1.Curve as Line).Direction).Negate() * gapDistanceInFeet;
                }
                else
                {
                    newEndValue = intersection2;
                    newEndValue = intersection2 + ((locationCurve1.Curve as Line).Direction).Negate() * gapDistanceInFeet;
                }
                endInformation0 = new WallEndInformation(locationCurve1.Curve.get_EndPoint((int)wtc.Wall0EndType), wtc.Wall0EndType, true, false, gapDistanceInFeet);
                endInformation1 = new WallEndInformation(null, wtc.Wall1EndType, false, false, -1);
                locationCurve1.Curve = _commandData.Application.Application.Create.NewLineBound(locationCurve1.Curve.get_EndPoint(0), newEndValue);
            }

            // Each record lists the other wall's id and end type as its joining wall.
            endInformation0.AddJoiningWall(new IdWallEndType(wtc.Wall1.Id, wtc.Wall1EndType));
            endInformation1.AddJoiningWall(new IdWallEndType(wtc.Wall0.Id, wtc.Wall0EndType));


            wallEnds0.AddWallEndInformation(endInformation0);
            wallEnds1.AddWallEndInformation(endInformation1);

            // Records are read through Wall0 and Wall1 but written through TTypeJoiner and
            // TTypeJoinsTo, so the connection must list the same walls in that order for each
            // record to return to the wall it was read from.
            WallJoinsPersistance.SetWallJoinInformation(wtc.TTypeJoiner, wallEnds0);
            WallJoinsPersistance.SetWallJoinInformation(wtc.TTypeJoinsTo, wallEnds1);

        }

        /// <summary>
        /// End types rejected by IsWallEndValid are skipped, so only accepted values are passed to
        /// Revit's WallUtils as integer end indices.
        /// </summary>
        private static void DissableWallJoinsAtEnds(WallsToConnectJoin wtc)
        {
            if (WallUtilities.IsWallEndValid(wtc.Wall0EndType))
            {
                WallUtils.DisallowWallJoinAtEnd(wtc.Wall0, (int)wtc.Wall0EndType);
            }
            if (WallUtilities.IsWallEndValid(wtc.Wall1EndType))
            {
                WallUtils.DisallowWallJoinAtEnd(wtc.Wall1, (int)wtc.Wall1EndType);
            }
        }

        /// <summary>
        /// Counterpart of the method above: allows joins again at the valid ends of both walls.
        /// </summary>
        private static void EnableWallJoinsAtEnds(WallsToConnectJoin wtc)
        {
            if (WallUtilities.IsWallEndValid(wtc.Wall0EndType))
            {
                WallUtils.AllowWallJoinAtEnd(wtc.Wall0, (int)wtc.Wall0EndType);
            }
            if (WallUtilities.IsWallEndValid(wtc.Wall1EndType))
            {
                WallUtils.AllowWallJoinAtEnd(wtc.Wall1, (int)wtc.Wall1EndType);
            }
        }

        /// <summary>
        /// Trims a wall back to whichever side face of the other wall is nearer the trimmed wall's
        /// kept end, then moves the new end a further gabDistanceInFeet toward that kept end. Every
        /// call here leaves shorteningType at its default, so the branch depends on whether the end
        /// index equals the integer value of AtStartPoint.
        /// </summary>
        private void MakeWallShorter(ExternalCommandData commandData, Wall wallToMakeShorter, Wall wallToMakeShoerterFrom, int wallToMakeShorterEnd,
            double gabDistanceInFeet = 0, WallShorteningType shorteningType = WallShorteningType.AtStartPoint)
        {
            LocationCurve locationCurave0 = MyGeometry.GetLocationCurve(wallToMakeShorter);
            Plane wall0Plane;
            Plane wall1Plane;
            XYZ intersectionWall0;
            XYZ intersectionWall1;

            WallUtilities.GetWallSideFacesPlanes(wallToMakeShoerterFrom, out wall0Plane, out wall1Plane);
            intersectionWall0 = MyGeometry.LinePlaneIntersection(wall0Plane.Normal, wall0Plane.Origin, locationCurave0.Curve.get_EndPoint(wallToMakeShorterEnd), locationCurave0.Curve.get_EndPoint(wallToMakeShorterEnd) + ((locationCurave0.Curve as Line).Direction) * 100);
            intersectionWall1 = MyGeometry.LinePlaneIntersection(wall1Plane.Normal, wall1Plane.Origin, locationCurave0.Curve.get_EndPoint(wallToMakeShorterEnd), locationCurave0.Curve.get_EndPoint(wallToMakeShorterEnd) + ((locationCurave0.Curve as Line).Direction) * 100);
            XYZ newEndValue;
            double distance1;
            double distance2;
            // This branch rebuilds the line from the new point to end 1, replacing the start; the
            // other branch keeps the start and replaces end 1.
            if (wallToMakeShorterEnd == (int)shorteningType)
            {
                distance1 = intersectionWall0.DistanceTo(locationCurave0.Curve.get_EndPoint(1));
                distance2 = intersectionWall1.DistanceTo(locationCurave0.Curve.get_EndPoint(1));
                if (distance2 > distance1)
                {
                    newEndValue = intersectionWall0 + (locationCurave0.Curve as Line).Direction * gabDistanceInFeet;
                }
                else
                {
                    newEndValue = intersectionWall1 + (locationCurave0.Curve as Line).Direction * gabDistanceInFeet;
                }
                locationCurave0.Curve = commandData.Application.Application.Create.NewLineBound(newEndValue, locationCurave0.Curve.get_EndPoint(1));

            }
            else
            {
                distance1 = intersectionWall0.DistanceTo(locationCurave0.Curve.get_EndPoint(0));
                distance2 = intersectionWall1.DistanceTo(locationCurave0.Curve.get_EndPoint(0));
                if (distance2 > distance1)
                {
                    newEndValue = intersectionWall0 + (locationCurave0.Curve as Line).Direction.Negate() * gabDistanceInFeet;
                }
                else
                {
                    newEndValue = intersectionWall1 + (locationCurave0.Curve as Line).Direction.Negate() * gabDistanceInFeet;
                }
                locationCurave0.Curve = commandData.Application.Application.Create.NewLineBound(locationCurave0.Curve.get_EndPoint(0), newEndValue);
            }
        }

        /// <summary>
        /// Extends a wall to whichever side face of the other wall is farther from its kept end,
        /// without a gap. Example: line (-10,0,0)-(-0.6,0,0) moving end 1, faces at x=0.5 and
        /// x=-0.5: distances 10.5 and 9.5 to the start pick (0.5,0,0), whichever plane is first,
        /// giving (-10,0,0)-(0.5,0,0).
        /// </summary>
        private void MakeWallLonger(ExternalCommandData commandData, Wall wallToMakeLonger, Wall wallToMakeLongerFrom, int wallToMakeLongerEnd,
            double gabDistanceInFeet = 0)
        {
            LocationCurve locationCurave0 = MyGeometry.GetLocationCurve(wallToMakeLonger);
            Plane wall0Plane;
            Plane wall1Plane;
            XYZ intersectionWall0;
            XYZ intersectionWall1;

            WallUtilities.GetWallSideFacesPlanes(wallToMakeLongerFrom, out wall0Plane, out wall1Plane);
            intersectionWall0 = MyGeometry.LinePlaneIntersection(wall0Plane.Normal, wall0Plane.Origin, locationCurave0.Curve.get_EndPoint(wallToMakeLongerEnd), locationCurave0.Curve.get_EndPoint(wallToMakeLongerEnd) + ((locationCurave0.Curve as Line).Direction) * 100);
            intersectionWall1 = MyGeometry.LinePlaneIntersection(wall1Plane.Normal, wall1Plane.Origin, locationCurave0.Curve.get_EndPoint(wallToMakeLongerEnd), locationCurave0.Curve.get_EndPoint(wallToMakeLongerEnd) + ((locationCurave0.Curve as Line).Direction) * 100);
            XYZ newEndValue;
            double distance1;
            double distance2;
            // Unlike MakeWallShorter, the branch is chosen by the literal index: 0 replaces the
            // start, any other value replaces end 1.
            if (wallToMakeLongerEnd == 0)
            {
                distance1 = intersectionWall0.DistanceTo(locationCurave0.Curve.get_EndPoint(1));
                distance2 = intersectionWall1.DistanceTo(locationCurave0.Curve.get_EndPoint(1));
                if (distance2 < distance1)
                {
                    newEndValue = intersectionWall0;
                }
                else
                {
                    newEndValue = intersectionWall1;
                }
                locationCurave0.Curve = commandData.Application.Application.Create.NewLineBound(newEndValue, locationCurave0.Curve.get_EndPoint(1));

            }
            else
            {
                distance1 = intersectionWall0.DistanceTo(locationCurave0.Curve.get_EndPoint(0));
                distance2 = intersectionWall1.DistanceTo(locationCurave0.Curve.get_EndPoint(0));
                if (distance2 < distance1)
                {
                    newEndValue = intersectionWall0;
                }
                else
                {
                    newEndValue = intersectionWall1;
                }
                locationCurave0.Curve = commandData.Application.Application.Create.NewLineBound(locationCurave0.Curve.get_EndPoint(0), newEndValue);
            }
        }


        /// <summary>
        /// Allows joins at both ends of the walls.
        /// </summary>

        public void AllowWallJoinsOnlyIntersections(List<Wall> walls)
        {
            // Allows joins at indices 0 and 1 without consulting stored records or the type
            // configuration; a wall whose call throws is skipped and the loop continues.
            foreach (Wall wall in walls)
            {
                try
                {
                    WallUtils.AllowWallJoinAtEnd(wall, 0);
                    WallUtils.AllowWallJoinAtEnd(wall, 1);
                }
                catch { }
            }
        }

        /// <summary>
        /// Each click mode builds a new AutoJoinUnjoinManager for the given walls and starts it;
        /// nothing is kept on this instance.
        /// </summary>
        public void ClickJoinsLenthen(List<Wall> selectedWalls, ExternalCommandData commandData)
        {
            AutoJoinUnjoinManager manager = new AutoJoinUnjoinManager(commandData, selectedWalls);
            manager.StartLengthen();
        }

        public void ClickJoinsShorten(List<Wall> selectedWalls, ExternalCommandData commandData)
        {
            AutoJoinUnjoinManager manager = new AutoJoinUnjoinManager(commandData, selectedWalls);
            manager.StartShorten();
        }

        public void ClickJoinsReverse(List<Wall> selectedWalls, ExternalCommandData commandData)
        {
            AutoJoinUnjoinManager manager = new AutoJoinUnjoinManager(commandData, selectedWalls);
            manager.StartReverse();
        }


        internal void ClickOnWallShorthen(Wall wall, WallEndType endType, double gapDistance)
        {
            // Starting at true means an exception in the one-end step leaves the fallback below
            // unrun; the transaction is committed even after such an exception, keeping changes
            // made before it.
            bool DisallowWallJoinsToOneEndRes = true;
            Transaction transact = new Transaction(wall.Document, "aa");
            transact.Start();
            try
            {
                DisallowWallJoinsToOneEndRes = DisallowWallJoinsToOneEnd(wall, gapDistance, WallShorteningType.ShorthenOneEnd, endType, true, true);
            }
            catch
            {
            }
            transact.Commit();
            // False means no connection was found at that end; if the type permits unjoining, the
            // wall's stored record is adjusted instead, with a gap of 0 and after the commit,
            // outside this method's transaction.
            if (!DisallowWallJoinsToOneEndRes && IsUnjoinAllowedFromTypesConfig(wall))
                TryToDo(wall, 0, WallShorteningType.ShorthenOneEnd, endType);
        }

        /// <summary>
        /// Same flow as ClickOnWallShorthen, but LenthenOneEnd makes the one-end step shorten Wall1
        /// and lengthen Wall0.
        /// </summary>
        internal void ClickOnWallLengthen(Wall wall, WallEndType endType, double gapDistance)
        {
            bool DisallowWallJoinsToOneEndRes = true;
            Transaction transact = new Transaction(wall.Document, "aa");
            transact.Start();
            try
            {
                DisallowWallJoinsToOneEndRes = DisallowWallJoinsToOneEnd(wall, gapDistance, WallShorteningType.LenthenOneEnd, endType, true, true);
            }
            catch
            {
            }
            transact.Commit();
            if (!DisallowWallJoinsToOneEndRes && IsUnjoinAllowedFromTypesConfig(wall))
                TryToDo(wall, 0, WallShorteningType.LenthenOneEnd, endType);
        }

        internal void ClickOnWallReverse(Wall wall, WallEndType endType)
        {
            // The reverse is applied by WallEnds.Reverse to the wall's stored record; a wall
            // without one is left unchanged, and no transaction is opened here.
            WallJoinsConfiguration config = WallJoinsConfiguration.GetConfiguration();
            if (IsUnjoinAllowedFromTypesConfig(wall))
                DisallowWallJoinsToOneEndReverse(wall, config.GapDistanceInFeet, WallShorteningType.ShorthenOneEnd, endType);

        }

        /// <summary>
        /// Returns false only when fromUser is true and no connection was found; a found connection
        /// counts as success even if processing it threw or the type configuration refused it.
        /// </summary>
        public bool DisallowWallJoinsToOneEnd(Wall wall, double gapDistanceInFeet, WallShorteningType shorteningType, WallEndType endType, bool fromUser = true, bool useTypeConfig = true)
        {
            List<WallsToConnectJoin> wallsToConnectJoinS = new List<WallsToConnectJoin>();

            WallConnections.InvestigateWallsConnectionsOneEnd(ref wallsToConnectJoinS, wall, endType);
            // This disallows only the wall's own end; partner ends are disallowed inside the
            // end-to-end step, and T connections are reshaped without a further disallow.
            if (IsUnjoinAllowedFromTypesConfig(wall))
                WallUtilities.DisallowWallJoinAtEnd(wall, endType);
            foreach (WallsToConnectJoin wtc in wallsToConnectJoinS)
            {
                try
                {
                    switch (wtc.connectionType)
                    {
                        case WallConnectionType.EndToEnd:
                            ProceedEndToEndJT_OneEnd(wtc, gapDistanceInFeet, shorteningType, useTypeConfig);
                            break;

                        case WallConnectionType.TType:
                            ProceedTJT2(wtc, gapDistanceInFeet);
                            break;
                    }
                }
                catch { }
            }

            if (wallsToConnectJoinS.Count == 0 && fromUser)
            {
                return false;
            }
            return true;
        }

        private void TryToDo(Wall wall, double gapDistanceInFeet, WallShorteningType shorteningType, WallEndType endType)
        {
            // A wall without a stored record is left unchanged; otherwise the record's
            // LengthenOrShorthenAlreadyDisjoined does the work using the _commandData field.
            WallEnds wallEnds = WallJoinsPersistance.GetWallJoinInformation(wall);
            if (wallEnds == null)
                return;
            wallEnds.LengthenOrShorthenAlreadyDisjoined(gapDistanceInFeet, shorteningType, endType, _commandData);
        }

        private void DisallowWallJoinsToOneEndReverse(Wall wall, double gapDistanceInFeet, WallShorteningType shorteningType, WallEndType endType)
        {
            // Only the wall and the end type reach WallEnds.Reverse through this call.
            ProceedEndToEndJT_OneEndReverse(wall, gapDistanceInFeet, shorteningType, endType);
        }

        /// <summary>
        /// Proceeds the end to end j t.
        /// </summary>
        /// <param name="wtc">The WTC.</param>
        private void ProceedEndToEndJT_OneEnd(WallsToConnectJoin wtc, double gapDistanceInFeet, WallShorteningType shorteningType, bool useTypeConfig)
        {
            // Unlike ProceedEndToEndJT, the wall roles come from the click mode rather than from
            // comparing end types, and joins are disallowed only after the curves have moved.
            bool canUnjoinWall0 = IsUnjoinAllowedFromTypesConfig(wtc.Wall0);
            bool canUnjoinWall1 = IsUnjoinAllowedFromTypesConfig(wtc.Wall1);
            if (!canUnjoinWall0 && !canUnjoinWall1)
                return;
            WallEnds wallEnds0 = WallJoinsPersistance.GetWallJoinInformation(wtc.Wall0);
            WallEnds wallEnds1 = WallJoinsPersistance.GetWallJoinInformation(wtc.Wall1);

            if (wallEnds0 == null)
                wallEnds0 = new WallEnds(wtc.Wall0);
            if (wallEnds1 == null)
                wallEnds1 = new WallEnds(wtc.Wall1);
            WallEndInformation endInformation0 = null;
            WallEndInformation endInformation1 = null;

            switch (shorteningType)
            {
                // ShorthenOneEnd shortens Wall0 by its type gap and extends Wall1 to a side face
                // of Wall0; both records carry Wall0's gap.
                case WallShorteningType.ShorthenOneEnd:
                    if (useTypeConfig)
                    {
                        gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.Wall0, gapDistanceInFeet);
                    }
                    if (canUnjoinWall0)
                    {
                        endInformation0 = new WallEndInformation(MyGeometry.GetLocationCurveCurve(wtc.Wall0).get_EndPoint((int)wtc.Wall0EndType), wtc.Wall0EndType, true, false, gapDistanceInFeet);
                        MakeWallShorter(_commandData, wtc.Wall0, wtc.Wall1, (int)wtc.Wall0EndType, gapDistanceInFeet);
                    }

                    if (canUnjoinWall1)
                    {
                        endInformation1 = new WallEndInformation(MyGeometry.GetLocationCurveCurve(wtc.Wall1).get_EndPoint((int)wtc.Wall1EndType), wtc.Wall1EndType, false, true, gapDistanceInFeet);
                        MakeWallLonger(_commandData, wtc.Wall1, wtc.Wall0, (int)wtc.Wall1EndType);
                    }

                    break;

                // LenthenOneEnd swaps the roles, using Wall1's type gap. Any other mode matches no
                // case, so no record is made, though joins are still disallowed below.
                case WallShorteningType.LenthenOneEnd:
                    if (useTypeConfig)
                    {
                        gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.Wall1, gapDistanceInFeet);
                    }

                    if (canUnjoinWall1)
                    {
                        endInformation1 = new WallEndInformation(MyGeometry.GetLocationCurveCurve(wtc.Wall1).get_EndPoint((int)wtc.Wall1EndType), wtc.Wall1EndType, true, false, gapDistanceInFeet);
                        MakeWallShorter(_commandData, wtc.Wall1, wtc.Wall0, (int)wtc.Wall1EndType, gapDistanceInFeet);

                    }
                    if (canUnjoinWall0)
                    {
                        endInformation0 = new WallEndInformation(MyGeometry.GetLocationCurveCurve(wtc.Wall0).get_EndPoint((int)wtc.Wall0EndType), wtc.Wall0EndType, false, true, gapDistanceInFeet);
                        MakeWallLonger(_commandData, wtc.Wall0, wtc.Wall1, (int)wtc.Wall0EndType);
                    }
                    break;

            }

            if (canUnjoinWall0)
                WallUtilities.DisallowWallJoinAtEnd(wtc.Wall0, wtc.Wall0EndType);
            if (canUnjoinWall1)
                WallUtilities.DisallowWallJoinAtEnd(wtc.Wall1, wtc.Wall1EndType);
            if (endInformation0 != null)
            {
                endInformation0.AddJoiningWall(new IdWallEndType(wtc.Wall1.Id, wtc.Wall1EndType));
                wallEnds0.AddWallEndInformation(endInformation0);
                WallJoinsPersistance.SetWallJoinInformation(wtc.Wall0, wallEnds0);
            }
            if (endInformation1 != null)
            {
                endInformation1.AddJoiningWall(new IdWallEndType(wtc.Wall0.Id, wtc.Wall0EndType));
                wallEnds1.AddWallEndInformation(endInformation1);
                WallJoinsPersistance.SetWallJoinInformation(wtc.Wall1, wallEnds1);
            }

        }


        /// <summary>
        /// Reverses the stored join information at the given end of the wall.
        /// </summary>
        private void ProceedEndToEndJT_OneEndReverse(Wall wall, double gapDistanceInFeet, WallShorteningType shorteningType, WallEndType endType)
        {

            // Without a stored record there is nothing to reverse.
            WallEnds wallEnds0 = WallJoinsPersistance.GetWallJoinInformation(wall);
            if (wallEnds0 == null)
                return;

            wallEnds0.Reverse(endType, _commandData, false);
        }

        /// <summary>
        /// Proceeds the T j t.
        /// </summary>
        /// <param name="wtc">The WTC.</param>
        private void ProceedTJT2(WallsToConnectJoin wtc, double gapDistanceInFeet)
        {
            // Same trimming as ProceedTJT, but joins at the ends are not disallowed here;
            // DisallowWallJoinsToOneEnd has already done that for the wall passed to it.
            gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.TTypeJoiner, gapDistanceInFeet);
            if (!IsUnjoinAllowedFromTypesConfig(wtc.TTypeJoiner))
                return;
            LocationCurve locationCurve1 = MyGeometry.GetLocationCurve(wtc.TTypeJoiner);

            Plane plane1;
            Plane plane2;

            WallUtilities.GetWallSideFacesPlanes(wtc.TTypeJoinsTo, out plane1, out plane2);
            XYZ intersection1 = MyGeometry.LinePlaneIntersection(plane1.Normal, plane1.Origin, locationCurve1.Curve.get_EndPoint(((int)wtc.Wall0EndType)), locationCurve1.Curve.get_EndPoint(((int)wtc.Wall0EndType)) + ((locationCurve1.Curve as Line).Direction) * 100);
            XYZ intersection2 = MyGeometry.LinePlaneIntersection(plane2.Normal, plane2.Origin, locationCurve1.Curve.get_EndPoint(((int)wtc.Wall0EndType)), locationCurve1.Curve.get_EndPoint(((int)wtc.Wall0EndType)) + ((locationCurve1.Curve as Line).Direction) * 100);

            WallEnds wallEnds0 = WallJoinsPersistance.GetWallJoinInformation(wtc.Wall0);
            WallEnds wallEnds1 = WallJoinsPersistance.GetWallJoinInformation(wtc.Wall1);
            if (wallEnds0 == null)
                wallEnds0 = new WallEnds(wtc.Wall0);
            if (wallEnds1 == null)
                wallEnds1 = new WallEnds(wtc.Wall1);

            WallEndInformation endInformation0;
            WallEndInformation endInformation1;
            XYZ newEndValue;
            // Index 0 moves the start forward past the chosen face, any other index moves the end
            // back against the line direction; the worked example in ProceedTJT applies unchanged.
            if (((int)wtc.Wall0EndType) == 0)
            {
                double distance1 = intersection1.DistanceTo(locationCurve1.Curve.get_EndPoint(1));
                double distance2 = intersection2.DistanceTo(locationCurve1.Curve.get_EndPoint(1));
                if (distance2 > distance1)
                {
                    newEndValue = intersection1;
                    newEndValue = intersection1 + ((locationCurve1.Curve as Line).Direction) * gapDistanceInFeet;

                }
                else
                {
                    newEndValue = intersection2;
                    newEndValue = intersection2 + ((locationCurve1.Curve as Line).Direction) * gapDistanceInFeet;
                }

                endInformation0 = new WallEndInformation(locationCurve1.Curve.get_EndPoint((int)wtc.Wall0EndType), wtc.Wall0EndType, true, false, gapDistanceInFeet);
                endInformation1 = new WallEndInformation(null, wtc.Wall1EndType, false, false, -1);

                locationCurve1.Curve = _commandData.Application.Application.Create.NewLineBound(newEndValue, locationCurve1.Curve.get_EndPoint(1));

            }
            else
            {
                double distance1 = intersection1.DistanceTo(locationCurve1.Curve.get_EndPoint(0));
                double distance2 = intersection2.DistanceTo(locationCurve1.Curve.get_EndPoint(0));
                if (distance2 > distance1)
                {
                    newEndValue = intersection1;
                    newEndValue = intersection1 + ((locationCurve1.Curve as Line).Direction).Negate() * gapDistanceInFeet;
                }
                else
                {
                    newEndValue = intersection2;
                    newEndValue = intersection2 + ((locationCurve1.Curve as Line).Direction).Negate() * gapDistanceInFeet;
                }
                endInformation0 = new WallEndInformation(locationCurve1.Curve.get_EndPoint((int)wtc.Wall0EndType), wtc.Wall0EndType, true, false, gapDistanceInFeet);
                endInformation1 = new WallEndInformation(null, wtc.Wall1EndType, false, false, -1);
                locationCurve1.Curve = _commandData.Application.Application.Create.NewLineBound(locationCurve1.Curve.get_EndPoint(0), newEndValue);
            }

            // The joiner's record is saved here and again below after both records are linked;
            // TTypeJoinsTo's record has no point, both flags false and a gap of -1.
            endInformation0.AddJoiningWall(new IdWallEndType(wtc.Wall1.Id, wtc.Wall1EndType));
            wallEnds0.AddWallEndInformation(endInformation0);
            WallJoinsPersistance.SetWallJoinInformation(wtc.TTypeJoiner, wallEnds0);

            endInformation0.AddJoiningWall(new IdWallEndType(wtc.Wall1.Id, wtc.Wall1EndType));
            endInformation1.AddJoiningWall(new IdWallEndType(wtc.Wall0.Id, wtc.Wall0EndType));

            wallEnds0.AddWallEndInformation(endInformation0);
            wallEnds1.AddWallEndInformation(endInformation1);

            WallJoinsPersistance.SetWallJoinInformation(wtc.TTypeJoiner, wallEnds0);
            WallJoinsPersistance.SetWallJoinInformation(wtc.TTypeJoinsTo, wallEnds1);

        }

        /// <summary>
        /// Walls without a stored record are skipped and start no transaction. The one Transaction
        /// object is started and committed per remaining wall, and the finally block commits even
        /// when regapping throws, after which the exception ends the loop.
        /// </summary>
        public void ChangeGapDistanceFromConfig(List<Wall> selectedWalls)
        {
            WallJoinsConfiguration jc = WallJoinsConfiguration.GetConfiguration();
            Transaction transact = new Transaction(_commandData.Application.ActiveUIDocument.Document, "aa");
            foreach (Wall wall in selectedWalls)
            {
                WallEnds wallEnds = WallJoinsPersistance.GetWallJoinInformation(wall);
                if (wallEnds != null)
                {
                    transact.Start();
                    try
                    {
                        wallEnds.ChangeGapDistanceBothEnds(jc.GapDistanceInFeet, _commandData);
                        WallJoinsPersistance.SetWallJoinInformation(wall, wallEnds);
                    }
                    finally
                    {
                        transact.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Same per-wall transaction pattern, but each wall gets its type gap with the general gap
        /// as fallback; this lookup is not guarded like GetGapDistanceFromTypesConfig, so an
        /// exception from it commits and ends the loop.
        /// </summary>
        public void ChangeGapDistanceFromTYPEConfig(List<Wall> selectedWalls)
        {
            WallJoinsConfiguration jc = WallJoinsConfiguration.GetConfiguration();
            Transaction transact = new Transaction(_commandData.Application.ActiveUIDocument.Document, "aa");
            foreach (Wall wall in selectedWalls)
            {
                WallEnds wallEnds = WallJoinsPersistance.GetWallJoinInformation(wall);
                if (wallEnds != null)
                {
                    transact.Start();
                    try
                    {
                        double gapDistanceInFeet = _wallTypesConfig.GetGapDistanceForType(wall, jc.GapDistanceInFeet);
                        wallEnds.ChangeGapDistanceBothEnds(gapDistanceInFeet, _commandData);
                        WallJoinsPersistance.SetWallJoinInformation(wall, wallEnds);
                    }
                    finally
                    {
                        transact.Commit();
                    }
                }
            }
        }




        /// <summary>
        /// Unlike the list versions this opens no transaction, so any document change made by these
        /// calls relies on one the caller has already started.
        /// </summary>
        public void ChangeGapDistanceFromConfigClick(Wall wall, double gap)
        {

            WallEnds wallEnds = WallJoinsPersistance.GetWallJoinInformation(wall);
            if (wallEnds != null)
            {
                wallEnds.ChangeGapDistanceBothEnds(gap, _commandData);
                WallJoinsPersistance.SetWallJoinInformation(wall, wallEnds);
            }
        }
    }
}
