/*
 * Finds which walls are joined at the ends of a given wall and records each new pair once as a
 * WallsToConnectJoin. A pair is end-to-end when each wall lists the other at one of its ends, or a
 * T when only one does. The investigate methods walk the joined elements at a wall's ends, skip
 * the wall itself and any pair already in the list in either order, then call ConnectingByEnds or
 * ConnectingByEnds2 to classify the pair. The first two methods store the end point of the
 * investigated wall and use integer end indices; the later two use end-type values and store
 * XYZ.Zero as the point. The caller's list is the shared state: it grows across calls, and
 * duplicates are kept out only by checking it before each add.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.Creation;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Analysis;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins
{
    public class WallConnections
    {


        /// <summary>
        /// Considers only joined walls that are also in explodeWalls, matched by integer id. A
        /// joined wall listed twice in explodeWalls is tested twice, but the pair check stops the
        /// second add. The stored point is the end of wallInQuestion where the join was found.
        /// </summary>
        public static void InvestigateWallsConnections(List<WallsToConnectJoin> listWallsToConnect, Wall wallInQuestion, List<Wall> explodeWalls)
        {
            var locationCurveFound = (LocationCurve)wallInQuestion.Location;
            for (int end = 0; end < 2; end++)
            {
                ElementArray array = locationCurveFound.get_ElementsAtJoin(end);
                foreach (Element element in array)
                {
                    Wall w = element as Wall;
                    if (w != null)
                    {
                        foreach (Wall explodeWall in explodeWalls)
                        {
                            if (explodeWall.Id.IntegerValue == w.Id.IntegerValue && wallInQuestion.Id.IntegerValue != explodeWall.Id.IntegerValue)
                            {
                                // Scans the whole list in both orders, so a pair already added
                                // while looking at the other wall is not added again.
                                Boolean foundConnectPair = false;                                
                                foreach (var wallPair in listWallsToConnect)
                                {
                                    if ((wallPair.Wall0Id == wallInQuestion.Id.IntegerValue && wallPair.Wall1Id == explodeWall.Id.IntegerValue) || 
                                        (wallPair.Wall1Id == wallInQuestion.Id.IntegerValue && wallPair.Wall0Id == explodeWall.Id.IntegerValue))
                                    {
                                        foundConnectPair = true;
                                    }
                                }       

                                int wall0End = 0;
                                int wall1End = 0;
                                Enums.WallConnectionType wtc;
                                Wall connector;
                                Wall connectsTo;
                                if (!foundConnectPair && ConnectingByEnds(wallInQuestion, explodeWall, out wall0End, out wall1End, out wtc, out connector, out connectsTo))
                                {
                                    // connectsTo goes before connector here; ConnectingByEnds
                                    // leaves both null for an end-to-end pair.
                                    listWallsToConnect.Add(new WallsToConnectJoin(wallInQuestion, explodeWall, wall0End, wall1End, locationCurveFound.Curve.get_EndPoint(end),wtc, connectsTo, connector));
                                }                                                                

                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Same as InvestigateWallsConnections, but accepts any joined wall other than
        /// wallInQuestion, with no explodeWalls filter.
        /// </summary>
        public static void InvestigateWallsConnections2(List<WallsToConnectJoin> listWallsToConnect, Wall wallInQuestion, List<Wall> explodeWalls)
        {
            var locationCurveFound = (LocationCurve)wallInQuestion.Location;
            for (int end = 0; end < 2; end++)
            {

                ElementArray array = locationCurveFound.get_ElementsAtJoin(end);

                foreach (Element element in array)
                {
                    Wall w = element as Wall;
                    if (w != null && wallInQuestion.Id.IntegerValue != w.Id.IntegerValue)
                    {
                        Boolean foundConnectPair = false;
                        foreach (var wallPair in listWallsToConnect)
                        {
                            if ((wallPair.Wall0Id == wallInQuestion.Id.IntegerValue && wallPair.Wall1Id == w.Id.IntegerValue) ||
                                (wallPair.Wall1Id == wallInQuestion.Id.IntegerValue && wallPair.Wall0Id == w.Id.IntegerValue))
                            {
                                foundConnectPair = true;
                            }
                        }

                        int wall0End = 0;
                        int wall1End = 0;
                        Enums.WallConnectionType wtc;
                        Wall connector;
                        Wall connectsTo;
                        if (!foundConnectPair &&
                            ConnectingByEnds(wallInQuestion, w, out wall0End, out wall1End, out wtc, out connector,
                                out connectsTo))
                        {
                            listWallsToConnect.Add(new WallsToConnectJoin(wallInQuestion, w, wall0End, wall1End, locationCurveFound.Curve.get_EndPoint(end), wtc, connectsTo, connector));
                        }

                    }
                }
            }
        }


        // Подключаем на концах динамические стены , не exploded
        public static void InvestigateWallsConnections22(ref List<WallsToConnectJoin> connectingWalls, Wall wallInQuestion, List<Wall> allWalls)
        {
            // For each joined wall that is new to the list, ConnectingByEnds2 classifies the pair,
            // and only a true result adds its record.
            LocationCurve locationCurveFound = Common.MyGeometry.GetLocationCurve(wallInQuestion);
            for (int end = 0; end < 2; end++)
            {
                ElementArray array = locationCurveFound.get_ElementsAtJoin(end);

                foreach (Element element in array)
                {
                    Wall w = element as Wall;

                    // отработаем случай когда стены справшивают о себе же, для этого проверим их id
                    if (w != null && w.Id.IntegerValue != wallInQuestion.Id.IntegerValue)
                    {
                        bool connecting = connectingWalls.Any(x => x.IsConnectionEqualTo(wallInQuestion, w));

                        // стены уже были добавлены в информацию о соединении, не важно какая была "Question", а какая была "Connect"  и можно не продолжать
                        // в дальнейшем в методе join нужно будет создать соединение в случае если стена "connect"  не была соединена

                        if (!connecting)
                        {
                            WallsToConnectJoin wtcj = null;
                            // ConnectingByEnds2 returns false when neither wall lists the other at
                            // an end, and then nothing is added.
                            if (ConnectingByEnds2(wallInQuestion, w, out wtcj))
                            {
                                connectingWalls.Add(wtcj);
                            }
                        }

                    }
                }
            }
        }




        /// <summary>
        /// Same as InvestigateWallsConnections22, but for a single end. The numeric value of
        /// endType is passed straight to get_ElementsAtJoin as the join index, so the enum's values
        /// decide which end is scanned.
        /// </summary>
        public static void InvestigateWallsConnectionsOneEnd(ref List<WallsToConnectJoin> connectingWalls, Wall wallInQuestion, Enums.WallEndType endType)
        {
            LocationCurve locationCurveFound = Common.MyGeometry.GetLocationCurve(wallInQuestion);
            {
                ElementArray array = locationCurveFound.get_ElementsAtJoin((int)endType);

                foreach (Element element in array)
                {
                    Wall connectingWall = element as Wall;

                    // отработаем случай когда стены справшивают о себе же, для этого проверим их id
                    if (connectingWall != null && connectingWall.Id.IntegerValue != wallInQuestion.Id.IntegerValue)
                    {
                        bool connecting = connectingWalls.Any(x => x.IsConnectionEqualTo(wallInQuestion, connectingWall));

                        // стены уже были добавлены в информацию о соединении, не важно какая была "Question", а какая была "Connect"  и можно не продолжать
                        // в дальнейшем в методе join нужно будет создать соединение в случае если стена "connect"  не была соединена

                        if (!connecting)
                        {
                            WallsToConnectJoin wtcj = null;
                            if (ConnectingByEnds2(wallInQuestion, connectingWall, out wtcj))
                            {
                                connectingWalls.Add(wtcj);
                            }
                        }

                    }
                }
            }

        }





        /// <summary>
        /// Classifies a pair by whether each wall lists the other at one of its ends. If both do,
        /// the result is EndToEnd with connector and connectsTo left null. If only wall0 does, it
        /// is TType with wall0 as connector and wall1 as connectsTo; if only wall1 does, the roles
        /// swap. If neither does, it returns false with both ends at -1 and wtc still EndToEnd, so
        /// callers must test the return value.
        /// </summary>
        public static bool ConnectingByEnds(Wall wall0, Wall wall1, out int wall0End, out int wall1End, out Enums.WallConnectionType wtc, out Wall connector, out Wall connectsTo)
        {
            connector = null;
            connectsTo = null;
            wtc = Enums.WallConnectionType.EndToEnd;
            wall0End = -1;
            wall1End = -1;

            LocationCurve lc0 = (LocationCurve)wall0.Location;
            LocationCurve lc1 = (LocationCurve)wall1.Location;

            Boolean found = false;
            Boolean foundT = false;

            // The break leaves only the inner loop, so when wall1 is joined at both ends of wall0,
            // the second pass overwrites wall0End and it ends as 1.
            for (int end = 0; end < 2; end++)
            {
                ElementArray array = lc0.get_ElementsAtJoin(end);
                foreach (Element element in array)
                {
                    if (element.Id == wall1.Id)
                    {
                        wall0End = end;
                        found = true;
                        break;
                    }
                }
            }

            // Same scan from wall1's side; foundT only means wall0 appears at an end of wall1.
            for (int end = 0; end < 2; end++)
            {
                ElementArray array = lc1.get_ElementsAtJoin(end);
                foreach (Element element in array)
                {
                    if (element.Id == wall0.Id)
                    {
                        wall1End = end;
                        foundT = true;
                        break;
                    }
                }
            }

            if (found && foundT)
            {
                wtc = Enums.WallConnectionType.EndToEnd;
                return true;
            }
            else if (found || foundT)
            {
                wtc = Enums.WallConnectionType.TType;

                if (found)
                {
                    connector = wall0;
                    connectsTo = wall1;
                }
                else
                {
                    connector = wall1;
                    connectsTo = wall0;
                }
                return true;
            }

            return false;
        }




        /// <summary>
        /// Same classification as ConnectingByEnds, returned as one record whose point is XYZ.Zero.
        /// A side counts as found when its end value does not carry the Invalid flag.
        /// </summary>
        public static bool ConnectingByEnds2(Wall wall0, Wall wall1, out WallsToConnectJoin wtcj)
        {
            wtcj = null;

            Enums.WallEndType wall0End = Enums.WallEndType.Invalid;
            Enums.WallEndType wall1End = Enums.WallEndType.Invalid;


            // No early exit: if wall1 is at both ends of wall0, the value cast from index 1 is
            // what remains.
            for (int end = 0; end < 2; end++)
            {
                ElementArray array = ((LocationCurve)wall0.Location).get_ElementsAtJoin(end);

                IEnumerable<Element> linqMyEnumerable = array.Cast<Element>();

                if (linqMyEnumerable.Any(e0 => e0.Id == wall1.Id))
                {
                    wall0End = (Enums.WallEndType)end;
                }

            }

            for (int end = 0; end < 2; end++)
            {
                ElementArray array = ((LocationCurve)wall1.Location).get_ElementsAtJoin(end);
                IEnumerable<Element> linqMyEnumerable = array.Cast<Element>();
                if (linqMyEnumerable.Any(e1 => e1.Id == wall0.Id))
                {
                    wall1End = (Enums.WallEndType)end;
                }
            }

            // Both sides resolved gives EndToEnd, with no connector roles.
            if (!wall0End.HasFlag(Enums.WallEndType.Invalid) && !wall1End.HasFlag(Enums.WallEndType.Invalid))
            {
                //  EndToEnd
                wtcj = new WallsToConnectJoin(wall0, wall1, wall0End, wall1End, XYZ.Zero, Enums.WallConnectionType.EndToEnd, null, null);
                return true;
            }
            else if (!wall0End.HasFlag(Enums.WallEndType.Invalid) || !wall1End.HasFlag(Enums.WallEndType.Invalid))
            {
                // TType
                if (!wall0End.HasFlag(Enums.WallEndType.Invalid))
                {
                    // Here wall0's end touches wall1. In the argument order
                    // InvestigateWallsConnections uses, wall1 fills the connectsTo slot and wall0
                    // the connector slot; the else branch swaps them.
                    wtcj = new WallsToConnectJoin(wall0, wall1, wall0End, wall1End, XYZ.Zero, Enums.WallConnectionType.TType, wall1, wall0);
                }
                else
                {
                    wtcj = new WallsToConnectJoin(wall0, wall1, wall0End, wall1End, XYZ.Zero, Enums.WallConnectionType.TType, wall0, wall1);
                }
                return true;
            }


            // Reached only when neither wall lists the other; wtcj stays null.
            return false;
        }
    }
}
