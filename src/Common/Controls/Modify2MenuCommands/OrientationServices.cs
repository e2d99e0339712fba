/*
 * Finds which compass direction a wall, or an element tied to one, faces. The result can be
 * written to a text parameter. CalculateAngleToNorth builds a facing vector and turns it into a
 * signed angle measured from north, with the project's north offset added. GetOrientationFromAngle
 * sorts that angle into eight 45-degree sectors. The save and get methods return or store the
 * sector name. A separate check decides whether the orientation command applies to a selection.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands
{
    public class OrientationServices
    {
        /// <summary>
        /// Used only by GetElementOrientation; SaveElementOrientation takes the parameter name from
        /// its caller.
        /// </summary>
        private const string OrientationParameterName = "Orientation";

        /// <summary>
        /// Returns NaN for any element it cannot orient. orientationVector is set only when a
        /// facing vector was found.
        /// </summary>
        public static double CalculateAngleToNorth(Element element, ref XYZ orientationVector)
        {
            FamilyInstance instance = element as FamilyInstance;
            XYZ NorthVector = new XYZ(0, 1, 0);
            XYZ UpVector = new XYZ(0, 0, 1);
            double angle = double.NaN;

            XYZ orientation = null;

            if (instance != null)
            {
                // Instances on a roof or a face-based wall take their facing from the cross
                // product of hand and facing. Flips are undone so mirrored copies give the same
                // direction.
                if ((instance.Host != null && instance.Host.Category.Id.IntegerValue ==
                    (int)BuiltInCategory.OST_Roofs)
                    || instance.Host is FaceWall)
                {
                    LocationPoint location = instance.Location as LocationPoint;
                    XYZ hand = null;
                    if (instance.HandFlipped)
                        hand = (instance.HandOrientation * -1);
                    else
                        hand = instance.HandOrientation;

                    orientation = hand.CrossProduct(instance.FacingOrientation);
                    if (instance.FacingFlipped)
                        orientation = orientation * -1;
                }
                else if ((instance.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows ||
                    instance.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                    && instance.Host != null && instance.Host.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls)
                {
                    // A door or window in a plain wall reports the wall's facing, found by calling
                    // this method again on its host.
                    return CalculateAngleToNorth(instance.Host, ref orientationVector);
                }
            }
            else if (element is Wall)
            {
                Wall wall = (Wall)element;
                orientation = wall.Orientation;
            }

            if (orientation != null)
            {
                orientationVector = orientation;
                XYZ orientation2D = new XYZ(orientation.X, orientation.Y, 0);

                // AngleOnPlaneTo measures counterclockwise about Z from north. West (-1,0,0) gives
                // π/2. East (1,0,0) gives 3π/2, which the step below turns into -π/2.
                angle = NorthVector.AngleOnPlaneTo(orientation, UpVector);
                ProjectPosition pp = element.Document.ActiveProjectLocation.get_ProjectPosition(new XYZ(0, 0, 0));
                double projNorth = pp.Angle;
                angle = angle + projNorth;
                // The wrap runs once, after the project's angle is added, so a result above π is
                // moved into the negative range.
                if (angle > System.Math.PI)
                    angle = angle - (2 * System.Math.PI);
            }

            return angle;
        }

        /// <summary>
        /// Writes the sector name, or an empty string for INVALID, but only into a parameter that
        /// exists and stores a string. Parameter.Set changes the document, so Revit needs an open
        /// transaction around this call.
        /// </summary>
        public static void SaveElementOrientation(Element element, string parameterName)
        {
            XYZ orientation = null;
            double angle = CalculateAngleToNorth(element, ref orientation);
            if (!double.IsNaN(angle))
            {
                Parameter orientationParameter = ElementInfoCS.GetParameter(element, parameterName);
                if (orientationParameter != null && orientationParameter.StorageType == StorageType.String)
                {
                    string val = GetOrientationFromAngle(angle).ToString();
                    if (val != Orientation.INVALID.ToString())
                        orientationParameter.Set(val);
                    else
                        orientationParameter.Set(string.Empty);
                }
            }
        }

        /// <summary>
        /// The Orientation parameter is only checked for existence and string storage; the returned
        /// name is the computed one, not the stored value.
        /// </summary>
        public static string GetElementOrientation(Element element)
        {
            XYZ orientation = null;
            double angle = CalculateAngleToNorth(element, ref orientation);
            if (!double.IsNaN(angle))
            {
                Parameter orientationParameter = ElementInfoCS.GetParameter(element, OrientationParameterName);
                if (orientationParameter != null && orientationParameter.StorageType == StorageType.String)
                {
                    return GetOrientationFromAngle(angle).ToString();
                }
            }

            return null;
        }

        /// <summary>
        /// Divides by π/8, so each sector is two units wide. For example π/2 gives 4, which is W,
        /// and π gives 8, which is S. Lower bounds are inclusive on the positive side and upper
        /// bounds on the negative side. Values at or beyond ±9 give INVALID.
        /// </summary>
        public static Orientation GetOrientationFromAngle(double angleToNorth)
        {
            double direction = angleToNorth / (Math.PI / 8);

            if (-1 <= direction && direction < 1)
            {
                return Orientation.N;
            }
            if (1 <= direction && direction < 3)
            {
                return Orientation.NW;
            }
            if (3 <= direction && direction < 5)
            {
                return Orientation.W;
            }
            if (5 <= direction && direction < 7)
            {
                return Orientation.SW;
            }
            // South covers both ends of the range, so angles near +π and near -π both map to S.
            if ((7 <= direction && direction < 9) ||
                (-9 < direction && direction <= -7))
            {
                return Orientation.S;
            }
            if (-7 < direction && direction <= -5)
            {
                return Orientation.SE;
            }
            if (-5 < direction && direction <= -3)
            {
                return Orientation.E;
            }
            if (-3 < direction && direction <= -1)
            {
                return Orientation.NE;
            }
            return Orientation.INVALID;
        }

        /// <summary>
        /// True only for a non-empty list in which every element belongs to the active document and
        /// is a window, door or wall. The first element from another document, or without a
        /// category, returns false at once.
        /// </summary>
        public static bool SetWriteOrientationMenu(List<Element> elements, ExternalCommandData commandData)
        {
            int correctCount = 0;
            foreach (Element element in elements)
            {
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, element.Document))
                    return false;
                if (element.Category == null) return false;

                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows ||
                    element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors ||
                    element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls)
                {
                    correctCount += 1;
                }
            }

            if (correctCount == elements.Count && correctCount != 0)
                return true;

            return false;
        }
    }
}
