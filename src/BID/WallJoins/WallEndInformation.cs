/*
 * Records one wall end: its original point as three doubles, whether it was shortened or
 * lengthened, a gap distance, its end type and the ends of other walls joined to it.
 * RestoreOriginal writes the stored point back into a straight wall's location line. The
 * shortening queries walk JoinsTo, load each joined wall's WallEnds through WallJoinsPersistance
 * and read the record for the joined end.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Enums;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins
    {
    public class WallEndInformation
        {
        public double Ver = 1.00;
        public double GapDistance;
        /// <summary>
        /// The point is kept as plain doubles, and GetOrgPoint and SetOrgPoint convert it to and
        /// from XYZ.
        /// </summary>
        public double OrgPointX, OrgPointY, OrgPointZ;
        public bool Shortened;
        public bool Lengthened;
        /// <summary>
        /// Stays null until the first AddJoiningWall call, so the methods that loop over it need at
        /// least one join added first.
        /// </summary>
        public List<IdWallEndType> JoinsTo;
        public WallEndType EndType;

        /// <summary>
        /// Leaves the point at 0,0,0, the flags false, JoinsTo null and EndType as Start, the
        /// enum's zero value.
        /// </summary>
        public WallEndInformation()
            {
            }

        /// <summary>
        /// A null point leaves the stored coordinates at 0,0,0.
        /// </summary>
        public WallEndInformation(XYZ point, WallEndType endType, bool shortened, bool lengthened, double gapDistance = 0.0)
            {
            this.GapDistance = gapDistance;
            if ( point != null )
                {
                this.OrgPointX = point.X;
                this.OrgPointY = point.Y;
                this.OrgPointZ = point.Z;
                }
            this.EndType = endType;
            this.Shortened = shortened;
            this.Lengthened = lengthened;
            }

        public void AddJoiningWall(IdWallEndType joiningWall)
            {
            if ( this.JoinsTo == null )
                this.JoinsTo = new List<IdWallEndType>() { joiningWall };
            else
                this.JoinsTo.Add(joiningWall);
            }

        /// <summary>
        /// Returns null if building the XYZ throws.
        /// </summary>
        public XYZ GetOrgPoint()
            {
            try
                {
                return new XYZ(this.OrgPointX, OrgPointY, this.OrgPointZ);
                }
            catch
                {
                }
            return null;
            }

        /// <summary>
        /// Walls that WallUtilities.GetWall cannot find are left out, so the list can be shorter
        /// than JoinsTo.
        /// </summary>
        public List<Wall> GetJoiningWalls(Document doc)
            {
            List<Wall> joiningWallsList = new List<Wall>();
            foreach ( IdWallEndType id in this.JoinsTo )
                {
                Wall wall = WallUtilities.GetWall(new ElementId(id.IdInt), doc);
                if ( wall != null )
                    {
                    joiningWallsList.Add(wall);
                    }
                }
            return joiningWallsList;
            }

        /// <summary>
        /// The endType argument, not the EndType field, picks the end. Start rebuilds the line from
        /// the stored point to endpoint 1, End rebuilds it from endpoint 0 to the stored point, and
        /// other values change nothing. Only Line curves are handled, and assigning the curve edits
        /// the model, so a Revit transaction must be open.
        /// </summary>
        public void RestoreOriginal(ElementId id, ExternalCommandData commandData, WallEndType endType)
            {
            Wall wall = WallUtilities.GetWall(id, commandData.Application.ActiveUIDocument.Document);
            if ( wall != null )
                {
                LocationCurve location = MyGeometry.GetLocationCurve(wall);
                if ( location.Curve is Line )
                    {
                    XYZ point = this.GetOrgPoint();
                    if ( endType == WallEndType.Start )
                        location.Curve = commandData.Application.Application.Create.NewLineBound(point, location.Curve.get_EndPoint(1));
                    else if ( endType == WallEndType.End )
                        location.Curve = commandData.Application.Application.Create.NewLineBound(location.Curve.get_EndPoint(0), point);
                    }
                }
            }

        /// <summary>
        /// Returns true only when this end is shortened and at least one joined end is shortened as
        /// well.
        /// </summary>
        internal bool IsShorthenedAndConnectingShorthenedToo(Document doc)
            {
            if ( this.Shortened && this.IsConnectingWallsShorthened(doc) )
                return true;
            return false;
            }

        /// <summary>
        /// Returns true on the first joined end marked as shortened. A failing lookup of an end
        /// record is caught and the next join is tried.
        /// </summary>
        internal bool IsConnectingWallsShorthened(Document doc)
            {
            foreach ( IdWallEndType id in this.JoinsTo )
                {
                Wall wall = id.GetWall(doc);
                if ( wall != null )
                    {
                    WallEnds joinInfo = WallJoinsPersistance.GetWallJoinInformation(wall);
                    if ( joinInfo != null )
                        {
                        try
                            {
                            if ( joinInfo.wallEnds[id.EndType].Shortened )
                                {
                                return true;
                                }
                            }
                        catch
                            {
                            }
                        }
                    }
                }

            return false;
            }

        internal void SetOrgPoint(XYZ point)
            {
            this.OrgPointX = point.X;
            this.OrgPointY = point.Y;
            this.OrgPointZ = point.Z;
            }

        /// <summary>
        /// Walks the joins the same way and returns the gap of the first shortened joined end, or
        /// 0.0 if there is none. Here a failing lookup is not caught.
        /// </summary>
        internal double GetFirstConnectingShorthenedWallGap(Document doc)
            {
            foreach ( IdWallEndType id in this.JoinsTo )
                {
                Wall wall = id.GetWall(doc);
                if ( wall != null )
                    {
                    WallEnds joinInfo = WallJoinsPersistance.GetWallJoinInformation(wall);
                    if ( joinInfo != null )
                        {
                        if ( joinInfo.wallEnds[id.EndType].Shortened )
                            {
                            return joinInfo.wallEnds[id.EndType].GapDistance;
                            }
                        }
                    }
                }

            return 0.0;
            }
        }
    }
