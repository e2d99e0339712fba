/*
 * Lets the user pick one pipe in the model and returns it only when every connector on it has
 * bidirectional flow, together with the connector nearest the click point. GetBidirectionalPipe
 * drives the prompt, uses IsBidirectional as the gate, then calls
 * GetNearestConnector2ReferenceGlobalPoint. That method forwards the reference's global point to
 * GetNearestConnector2Point, which does a linear distance search over the curve's connectors.
 */
using System;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.SelectionFilter;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using ElementCategoryFilter = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.SelectionFilter.ElementCategoryFilter;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.MEP.Utilities
{
    public class MEPCurveUtilities
    {
        /// <summary>
        /// Returns null on cancel, on a failed bidirectional check or on any exception.
        /// nearestConnector is only written when a pipe is returned, so in every other case the
        /// caller's value is left as it was.
        /// </summary>
        static public Pipe GetBidirectionalPipe(Document document, ref Connector nearestConnector)
        {
            try
            {
                Pipe pipe = null;
                Reference refEle = null;
                bool canceled = false;

                BuiltInCategory[] catArray = new BuiltInCategory[] { BuiltInCategory.OST_PipeCurves };
                ElementCategoryFilter MEPCurvesFilter = new ElementCategoryFilter(catArray, false);
                string tosAtMessage = "vz Please select one pipe. Note that if selected item is bidirectional, walking direction will be calculated as nearest connector to point of object selection click";
                canceled = false;
                // The category filter limits picking to pipe curves, and the helper reports a
                // cancel through the ref flag.
                refEle = SelectionUtils.PromptUserToSelectInModelReference(document, ObjectType.Element, MEPCurvesFilter, tosAtMessage, ref canceled);
                if (canceled)
                {
                    return null;
                }

                if (refEle != null)
                {
                    pipe = document.GetElement(refEle) as Pipe;
                }

                // A null pipe, from no reference or an element that is not a Pipe, also fails
                // here, because IsBidirectional catches the null access and returns false.
                if (!IsBidirectional(pipe))
                {
                    return null;
                }

                nearestConnector = GetNearestConnector2ReferenceGlobalPoint(pipe, refEle);
                return pipe;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns true when all connectors are bidirectional, including when there is no connector
        /// manager or no connectors at all. Any exception, such as one from a null curve, gives
        /// false. The loop stops at the first connector that is not bidirectional.
        /// </summary>
        static public bool IsBidirectional(MEPCurve mepCurve)
        {
            bool isBidir = true;
            try
            {
                MEPCurve mc = mepCurve;
                ConnectorManager cm = mc.ConnectorManager;
                if (cm != null)
                    foreach (Connector connector in cm.Connectors)
                    {
                        if (connector.Direction != FlowDirectionType.Bidirectional)
                        {
                            isBidir = false;
                            break;
                        }
                    }
                return isBidir;
            }
            catch { }
            return false;
        }

        static public Connector GetNearestConnector2ReferenceGlobalPoint(Element element, Reference r)
        {
            return GetNearestConnector2Point(element, r.GlobalPoint);
        }
        /// <summary>
        /// Returns null for elements that are not MEP curves, for curves without connectors and on
        /// any exception. The strict less-than keeps the first of equally distant connectors: with
        /// two ends both 2.0 away, the one enumerated first wins.
        /// </summary>
        static public Connector GetNearestConnector2Point(Element element, XYZ point)
        {
            Connector nearestConnector = null;
            if (element is MEPCurve)
            {
                try
                {
                    MEPCurve pipe = (MEPCurve)element;

                    ConnectorManager cm = pipe.ConnectorManager;

                    double minDistance = double.MaxValue;
                    if (cm != null)
                        foreach (Connector connector in cm.Connectors)
                        {
                            double dist = connector.Origin.DistanceTo(point);
                            if (dist < minDistance)
                            {
                                minDistance = dist;
                                nearestConnector = connector;
                            }
                        }
                }
                catch { return null; }
            }
            return nearestConnector;
        }
    }
}
