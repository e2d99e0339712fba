/*
 * Writes grid names into a location-mark parameter of elements by intersecting each element's
 * location line with the straight grids of the active document. The command data passed to the
 * constructor supplies that document and the application used for geometry. For each element, the
 * parameter is first blanked to a single space, and then every matching grid writes its name. A
 * later matching grid overwrites an earlier one, so the last match in set order wins. An exception
 * on one element is swallowed, so the remaining elements are still processed.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DefineConnections;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.PropagateElements;
using PelreLia.Revit.BID.ExtentionsSmartBrowser;
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands
{
    public class StructuralFramingGrids
    {
        ExternalCommandData _commandData = null;

        String _framingLocationMarkParameterName = "Location Mark";
        String _framingLocationMarkStartParameterName = "Start Location Mark";
        String _framingLocationMarkEndParameterName = "End Location Mark";

        public StructuralFramingGrids(ExternalCommandData commandData)
        {
            _commandData = commandData;
        }

        /// <summary>
        /// Chooses which test SetLocationMarks applies. The switch compares by equality, so exactly
        /// one member is used per call.
        /// </summary>
        [Flags]
        public enum LocationMarkType
        {
            StartLocationMark = 0,
            EndLocationMark = 1,
            LocationMark = 2
        };

        public void SetLocationMarks(List<Element> relatedElements, string parameterName, LocationMarkType locationMarkType)
        {
            // Grids are collected once per call from the active document, not from each element's
            // own document.
            HashSet<agaElement> grids = agaElement.GetElementsByTypeAndCategory(_commandData.Application.ActiveUIDocument.Document, typeof(Grid), BuiltInCategory.OST_Grids);
            foreach (Element e in relatedElements)
            {
                try
                {
                    Element el = e;
                    Parameter param_LocationMark = el.get_Parameter(parameterName);
                    // The value is cleared to a single space before matching, so an element that
                    // crosses no grid ends up with " " instead of a stale name.
                    agaElement.SetParameterValue(e, parameterName, " ");
                    if (param_LocationMark == null)
                        continue;
                    // Elements without a straight location line are skipped after being blanked.
                    Line el_lLine = agaGeometry.GetLocationCurveLine(_commandData.Application.Application, el);
                    if (el_lLine == null)
                        continue;
                    foreach (agaElement grid in grids)
                    {
                        Curve gCurve = grid.GetGridCurve();
                        // Only straight grids take part; curved grids are ignored.
                        if (gCurve is Line)
                        {
                            Line gLine = (Line)gCurve;
                            XYZ gStart = gLine.get_EndPoint(0);
                            XYZ gEnd = gLine.get_EndPoint(1);
                            // The grid is rebuilt at the Z of the element's start point, so the
                            // intersection is computed in that horizontal plane. E.g. a beam
                            // starting at Z 3.0 is tested against the grid lifted to Z 3.0.
                            Line gLinePoint = e.Document.Application.Create.NewLineBound(new XYZ(gStart.X, gStart.Y, el_lLine.get_EndPoint(0).Z), new XYZ(gEnd.X, gEnd.Y, el_lLine.get_EndPoint(0).Z));
                            SetComparisonResult result = SetComparisonResult.Disjoint;
                            XYZ pointIntersection = agaGeometry.GetLinesIntersectionPoint(el_lLine, gLinePoint, ref result);
                            switch (locationMarkType)
                            {
                                case LocationMarkType.StartLocationMark:
                                    // The grid counts only if the intersection lies within 0.001
                                    // of the element's start point; a grid crossing mid-span is
                                    // ignored.
                                    if (pointIntersection != null && Math.Abs(pointIntersection.DistanceTo(el_lLine.get_EndPoint(0))) < 0.001)
                                        param_LocationMark.Set(grid.Element.Name);
                                    break;
                                case LocationMarkType.EndLocationMark:
                                    if (pointIntersection != null && Math.Abs(pointIntersection.DistanceTo(el_lLine.get_EndPoint(1))) < 0.001)
                                        param_LocationMark.Set(grid.Element.Name);
                                    break;
                                case LocationMarkType.LocationMark:
                                    // This mode ignores the point's position and sets the name
                                    // only when the helper reports the comparison result as Equal.
                                    if (result == SetComparisonResult.Equal)
                                        param_LocationMark.Set(grid.Element.Name);
                                    break;
                            }
                        }
                    }
                }
                catch (Exception) { }
            }
        }
    }
}
