/*
 * Turns a placed beam about a vertical axis so that it lines up with another element's facing
 * direction or with a curtain wall's orientation. Both methods take the angle between the beam's
 * facing orientation and the reference direction, then call Document.Rotate with an axis that runs
 * one unit straight down from a reference point.
 */
using System;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Structure;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertBeam
{
    class RotateBeam
    {
        public static void _RotateBeam(ExternalCommandData commandData, FamilyInstance element, FamilyInstance beam)
        {
            LocationPoint elementCurve = element.Location as LocationPoint;
            Location beamLocation = beam.Location;
            double angle = 0;

            // With a positive X reference, a half turn is added to the measured angle; a beam and
            // an element both facing (1,0,0) give 0 + π.
            if (element.FacingOrientation.X > 0)
            {
                angle = beam.FacingOrientation.AngleTo(element.FacingOrientation);
                angle += Math.PI;

            }
            else
            {
                // Here -dir works out to (X, -Y, 0) of the element's facing, so Y is mirrored and
                // Z dropped before the angle is measured.
                XYZ dir = new XYZ(-element.FacingOrientation.X, element.FacingOrientation.Y, 0);
                angle = beam.FacingOrientation.AngleTo(-dir);
            }

            // The element's Location must be a LocationPoint; otherwise elementCurve is null and
            // reading Point throws.
            Line axis = commandData.Application.Application.Create.NewLineBound(elementCurve.Point, elementCurve.Point - new XYZ(0,0,1));
            commandData.Application.ActiveUIDocument.Document.Rotate(beam, axis, angle);


        }//_RotateBeam
        public static void RotateCurtainBeam(ExternalCommandData commandData, Wall curtainWall, FamilyInstance beam)
        {
            Location beamLocation = beam.Location;

            LocationCurve curtainWallLocation = curtainWall.Location as LocationCurve;
            // The wall's location curve must be a straight Line, and the axis passes through the
            // point that GetLineMiddle returns for it.
            Line curtainWallCurve = curtainWallLocation.Curve as Line;

            XYZ middle = GetLineMiddle._GetLineMiddle(curtainWallCurve);

            double angle = 0;

            if (curtainWall.Orientation.X > 0)
            {
                angle = beam.FacingOrientation.AngleTo(curtainWall.Orientation);
                angle += Math.PI;

            }
            else
            {
                XYZ dir = new XYZ(-curtainWall.Orientation.X, curtainWall.Orientation.Y, 0);
                angle = beam.FacingOrientation.AngleTo(-dir);
            }

            Line axis = commandData.Application.Application.Create.NewLineBound(middle, middle - new XYZ(0, 0, 1));
            commandData.Application.ActiveUIDocument.Document.Rotate(beam, axis, angle);


        }//RotateCurtainBeam
    }//class
}//namespace
