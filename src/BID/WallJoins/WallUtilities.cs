/*
 * Static helpers for Revit walls. They find a wall from an element id, move one end of a straight
 * wall's location line inward or outward along the line, and read end points. They also collect
 * the wall's exterior and interior side faces and their planes, extend or unbind line curves, and
 * allow or disallow joins at wall ends. Geometry edits build new bound lines through the
 * application's creation object and assign them to the wall's LocationCurve, so they change the
 * model and need an open transaction. Faces are collected exterior first, then interior, which
 * decides which plane becomes sidePlane0.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Enums;
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins
{
    public static class WallUtilities
    {
        /// <summary>
        /// Get wall located from its wallId
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static Wall GetWall(ElementId wallId, Document doc)
        {
            Element wallElement = doc.GetElement(wallId);
            // Returns null both when the id matches no element and when it matches something other
            // than a wall, so callers need only one null check.
            if (wallElement != null && wallElement is Wall)
            {
                return wallElement as Wall;
            }
            return null;
        }

        /// <summary>
        /// Get wall located from its wallId
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static Wall GetWall(ElementId wallId, ExternalCommandData commandData)
        {
            if(commandData != null)
            {
                // Gets the document from the active UI document; a null commandData gives null
                // rather than an exception.
                return GetWall(wallId, commandData.Application.ActiveUIDocument.Document);
            }
            return null;
        }

        /// <summary>
        /// It shortens pointed wall end on user defined distance. This implementation changes wall's length.
        /// </summary>
        internal static XYZ MakeWallShorter(Wall wall, int wallEnd, double distanceToShorthenInFeet, ExternalCommandData commandData)
        {
            // A null location curve ends the method with null and leaves the wall untouched.
            LocationCurve wallLC = MyGeometry.GetLocationCurve(wall);
            if (wallLC != null)
            {
                // Maps end 0 to 1 and end 1 to 0, giving the index of the end that stays fixed.
                int otherEnd = Math.Abs(wallEnd - 1);
                XYZ v = null;
                XYZ dv = null;
                // Only straight location lines are edited; for an arc or any other curve dv stays
                // null and null is returned.
                if (wallLC.Curve is Line)
                {
                    Line ln = wallLC.Curve as Line;
                    // Unit vector from the moving end toward the fixed end, so adding it pulls the
                    // end inward. Example: for the line (0,0,0)-(10,0,0) with wallEnd 0 and
                    // distance 2, v is (1,0,0), dv is (2,0,0), and the new line runs
                    // (2,0,0)-(10,0,0).
                    v = (ln.get_EndPoint(otherEnd).Subtract(ln.get_EndPoint(wallEnd)).Normalize());
                    dv = ln.get_EndPoint(wallEnd) + (v * distanceToShorthenInFeet);
                    // The curve is replaced only for ends 0 and 1, and assigning Curve moves the
                    // wall in the model.
                    if (wallEnd == 0)
                    {
                        wallLC.Curve = commandData.Application.Application.Create.NewLineBound(dv, ln.get_EndPoint(1));
                    }
                    else if (wallEnd == 1)
                    {
                        wallLC.Curve = commandData.Application.Application.Create.NewLineBound(ln.get_EndPoint(0), dv);
                    }
                }

                // Returns the new position of the moved end.
                return dv;
            }
            return null;
        }

        /// <summary>
        /// It lengthens pointed wall end on user defined distance. This implementation changes wall's length.
        /// </summary>
        internal static XYZ MakeWallLonger(Wall wall, int wallEnd, double distanceToLenthenInFeet, ExternalCommandData commandData)
        {
            LocationCurve wallLC = MyGeometry.GetLocationCurve(wall);
            if (wallLC != null)
            {
                int otherEnd = Math.Abs(wallEnd - 1);
                XYZ v = null;
                XYZ dv = null;
                if (wallLC.Curve is Line)
                {
                    Line ln = wallLC.Curve as Line;
                    v = (ln.get_EndPoint(otherEnd).Subtract(ln.get_EndPoint(wallEnd)).Normalize());
                    // Negating v points away from the fixed end, so the end moves outward.
                    // Example: for the line (0,0,0)-(10,0,0) with wallEnd 1 and distance 3, v is
                    // (-1,0,0), dv is (13,0,0), and the new line runs (0,0,0)-(13,0,0).
                    dv = ln.get_EndPoint(wallEnd) + (v.Negate() * distanceToLenthenInFeet);
                    if (wallEnd == 0)
                    {
                        wallLC.Curve = commandData.Application.Application.Create.NewLineBound(dv, ln.get_EndPoint(1));
                    }
                    else if (wallEnd == 1)
                    {
                        wallLC.Curve = commandData.Application.Application.Create.NewLineBound(ln.get_EndPoint(0), dv);
                    }
                }

                return dv;
            }
            return null;
        }

        /// <summary>
        /// Return end point for specified wall end
        /// </summary>
        /// <param name="w"></param>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        internal static XYZ GetWallEndPoint(Wall w, int endPoint)
        {
            LocationCurve lc = MyGeometry.GetLocationCurve(w);
            if (lc != null)
            {
                // Index 0 is the curve start and 1 its end; null comes back when the wall has no
                // location curve.
                return lc.Curve.get_EndPoint(endPoint);
            }
            return null;
        }

        /// <summary>
        /// This method retrieves the planes of the wall's planar side faces
        /// </summary>
        /// <param name="wall"></param>
        public static void GetWallSideFacesPlanes(
                            Wall wall
                            , out Plane sidePlane0
                            , out Plane sidePlane1)
        {
            sidePlane0 = null;
            sidePlane1 = null;
            // Faces arrive in order: exterior first, then interior.
            List<Face> faces = GetWallFaces(wall);
            foreach (Face f in faces)
            {
                if (f is PlanarFace)
                {
                    PlanarFace pf = f as PlanarFace;
                    // Plane built from the face's normal and a point on the face.
                    Plane plane = new Plane(pf.Normal, pf.Origin);
                    // The first planar face fills sidePlane0 and each later one overwrites
                    // sidePlane1, so with more than two planar faces sidePlane1 holds the last
                    // one; with one or none, the missing planes stay null.
                    if (sidePlane0 == null)
                    {
                        sidePlane0 = plane;
                    }
                    else
                    {
                        sidePlane1 = plane;
                    }
                }
            }
        }

        /// <summary>
        /// This method retreives wall faces: exterior and interior faces.
        /// </summary>
        /// <param name="wall"></param>
        /// <returns></returns>
        public static List<Face> GetWallFaces(Wall wall)
        {
            List<Face> faces = new List<Face>();

            // GetSideFaces returns references, not faces; GetFaces resolves them against the wall
            // and appends them to the same list.
            IList<Reference> facesRefs = HostObjectUtils.GetSideFaces(wall, ShellLayerType.Exterior);
            GetFaces(wall, ref faces, facesRefs);

            facesRefs = HostObjectUtils.GetSideFaces(wall, ShellLayerType.Interior);
            GetFaces(wall, ref faces, facesRefs);

            return faces;
        }

        /// <summary>
        /// Appends to the caller's list, skipping without error a null reference list, null
        /// references, and geometry that is not a Face.
        /// </summary>
        private static void GetFaces(Wall wall, ref List<Face> faces, IList<Reference> facesRefs)
        {
            if (facesRefs != null)
            {
                foreach (Reference reference in facesRefs)
                {
                    if (reference != null)
                    {
                        GeometryObject geoObject = wall.GetGeometryObjectFromReference(reference);
                        if (geoObject != null && geoObject is Face)
                        {
                            faces.Add(geoObject as Face);
                        }
                    }
                }
            }
        }

        internal static Curve MakeCurveUnbound(Curve curve, ExternalCommandData commandData)
        {
            // Only a Line is handed to MyGeometry.MakeLineUnbound; any other curve is returned as
            // passed.
            if (curve is Line)
            {
                Line line = curve as Line;
                Autodesk.Revit.ApplicationServices.Application uiApp = commandData.Application.Application;
                Line newLine = MyGeometry.MakeLineUnbound(ref uiApp, line);
                return newLine;
            }
            return curve;
        }

        internal static Curve LengthenCurve(Curve curve, ExternalCommandData commandData)
        {
            // Extension applied at each end, in Revit internal length units (feet); curves other
            // than Line are returned unchanged.
            double lengthenDistance1 = 1000.0;
            double lengthenDistance2 = 1000.0;

            if (curve is Line)
            {
                Line line = curve as Line;
                // Direction points from end 0 to end 1, so subtracting it from end 0 moves it outward.
                // With both shifts the ends move apart, and the line grows by 2000 while keeping
                // its direction.
                XYZ startPoint = line.get_EndPoint(0) + (line.Direction.Negate() * lengthenDistance1);
                XYZ endPoint = line.get_EndPoint(1) + (line.Direction * lengthenDistance2);
                // Set the start and end location 
                Line GeomLine = commandData.Application.Application.Create.NewLineBound(startPoint, endPoint);

                return GeomLine;
            }
            return curve;
        }

        /// <summary>
        /// Validate passed wall end
        /// </summary>
        /// <param name="wallEndType"></param>
        /// <returns></returns>
        internal static bool IsWallEndValid(PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Enums.WallEndType wallEndType)
        {
            // Only Start and End count as valid; any other enum value makes the allow and disallow
            // helpers below do nothing.
            if (wallEndType == PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Enums.WallEndType.Start || wallEndType == PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Enums.WallEndType.End)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Disallow wall join on passed wall end
        /// </summary>
        /// <param name="wall"></param>
        /// <param name="endType"></param>
        public static void DisallowWallJoinAtEnd(Wall wall, PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Enums.WallEndType endType)
        {
            if (WallUtilities.IsWallEndValid(endType))
            {
                // The enum's numeric value is passed as Revit's end index, which takes 0 or 1, so
                // Start and End must keep those values.
                WallUtils.DisallowWallJoinAtEnd(wall, (int)endType);
            }
        }

        /// <summary>
        /// Allow wall join on passed wall end
        /// </summary>
        /// <param name="wall"></param>
        /// <param name="endType"></param>
        public static void AllowWallJoinAtEnd(Wall wall, PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Enums.WallEndType endType)
        {
            if (WallUtilities.IsWallEndValid(endType))
            {
                WallUtils.AllowWallJoinAtEnd(wall, (int)endType);
            }
        }

        /// <summary>
        /// This method disallows wall Joins on passed collection of walls.
        /// </summary>
        /// <param name="selectedWalls"></param>
        internal static void DisallowWallJoinsToWalls(List<Wall> selectedWalls)
        {
            foreach (Wall wall in selectedWalls)
            {
                // Both ends of every wall in the list are disallowed with no end check; like the
                // other join changes, this edits the model and needs an open transaction.
                WallUtils.DisallowWallJoinAtEnd(wall, 0);
                WallUtils.DisallowWallJoinAtEnd(wall, 1);
            }
        }

    }
}
