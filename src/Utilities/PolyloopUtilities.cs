/*
 * Splits a Revit Polyloop into edges and groups them. GetLines turns the loop's points into bound
 * lines, including a closing edge from the last point back to the first. GetPolyloopData groups
 * consecutive short edges, finds the edge with the highest endpoint, and returns that edge's whole
 * group as the upper curves and every other edge separately. DrawPolyline and GetPerimeter walk
 * the same closed point sequence, to create model lines or to sum edge lengths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using Autodesk.Revit.ApplicationServices;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
    public class PolyloopUtilities
    {
        #region PolyloopData

        /// <summary>
        /// Result of GetPolyloopData. Every entry is built with a null point, so only the index and
        /// curve are meaningful here.
        /// </summary>
        public class PolyloopData
        {
            public List<CurveData> UpperCurves;
            public List<CurveData> OtherCurves;
        }

        #endregion

        #region GetPolyloopData

        public class PolyloopCombinedLinesArray
        {
            public List<PolyloopCombinedLine> CombinedLines;

            /// <summary>
            /// Linear search over the groups in order. Returns the first group holding an edge with
            /// this index, or null if no group does.
            /// </summary>
            public PolyloopCombinedLine GetCombinedLine(int index)
            {
                foreach (var combinedLine in CombinedLines)
                {
                    foreach (var polyloopLine in combinedLine.PolyloopLines)
                    {
                        if (polyloopLine.Index == index)
                        {
                            return combinedLine;
                        }
                    }
                }
                return null;
            }
        }

        public class PolyloopCombinedLine
        {
            public List<PolyloopLine> PolyloopLines;
        }

        public class PolyloopLine
        {
            public int Index;
            public Line Line;

            public PolyloopLine(int Index, Line Line)
            {
                this.Index = Index;
                this.Line = Line;
            }
        }

        /// <summary>
        /// Requires a polyloop with at least one point. Edge i runs from point i to point i+1, so
        /// CurveData indexes match positions in the GetLines list.
        /// </summary>
        public static PolyloopData GetPolyloopData(Autodesk.Revit.ApplicationServices.Application app, Polyloop polyloop)
        {
            var plo = new PolyloopData();
            plo.UpperCurves = new List<CurveData>();
            plo.OtherCurves = new List<CurveData>();
            var LinesList = GetLines(app, polyloop);
            var LinesCombinedArray = new PolyloopCombinedLinesArray();
            LinesCombinedArray.CombinedLines = new List<PolyloopCombinedLine>();
            bool isCombineLinesMade = false;
            PolyloopCombinedLine NewCombined = null;
            for (int i = 0; i < LinesList.Count; i++)
            {
                var line = LinesList[i];
                // An edge longer than 1 unit always forms a group on its own. A run of consecutive
                // edges of length 1 or less shares one group. For example, lengths 5, 0.5, 0.3, 4
                // give groups {0}, {1,2}, {3}. Runs do not wrap from the last edge back to the
                // first.
                if (line.Length > 1)
                {
                    NewCombined = new PolyloopCombinedLine();
                    LinesCombinedArray.CombinedLines.Add(NewCombined);
                    NewCombined.PolyloopLines = new List<PolyloopLine>();
                    var pline = new PolyloopLine(i, line);
                    NewCombined.PolyloopLines.Add(pline);
                    // Resetting the flag makes the next short edge open a new group instead of
                    // joining the long edge's group.
                    isCombineLinesMade = false;
                }
                else
                {
                    if (isCombineLinesMade)
                    {
                        var pline = new PolyloopLine(i, line);
                        NewCombined.PolyloopLines.Add(pline);
                    }
                    else
                    {
                        NewCombined = new PolyloopCombinedLine();
                        LinesCombinedArray.CombinedLines.Add(NewCombined);
                        NewCombined.PolyloopLines = new List<PolyloopLine>();
                        var pline = new PolyloopLine(i, line);
                        NewCombined.PolyloopLines.Add(pline);
                        // Later short edges now append to this group until a long edge appears.
                        isCombineLinesMade = true;
                    }
                }
            }
            // Each edge appears twice, once per endpoint, so either end can be the highest point.
            List<CurveData> CurveDataList = new List<CurveData>();
            for (int i = 0; i < LinesList.Count; i++)
            {
                CurveData cd = new CurveData(i, LinesList[i].get_EndPoint(0), LinesList[i]);
                CurveDataList.Add(cd);
                CurveData cd2 = new CurveData(i, LinesList[i].get_EndPoint(1), LinesList[i]);
                CurveDataList.Add(cd2);
            }
            // Sorts endpoints highest first. Z is rounded to 5 decimals so near-equal heights tie.
            // Ties go to the edge with the smallest vertical extent, so a flat top edge beats a
            // sloped one touching the same height, and then to the lower index.
            var list = (from item in CurveDataList
                        let p = item.Point
                        let curve = item.Curve
                        let p0 = curve.get_EndPoint(0)
                        let p1 = curve.get_EndPoint(1)
                        let distance = p0.DistanceTo(p1)
                        let distanceZ = Math.Abs(p0.Z - p1.Z)
                        let Z = System.Convert.ToDecimal(Math.Round(p.Z, 5))
                        orderby Z descending, distanceZ, item.Index
                        select new { Index = item.Index, Z, distanceZ, distance, p, item })
                .ToList();

            // The top endpoint's edge always belongs to some group, because every index was
            // grouped above. Its whole group of short edges becomes the upper curves.
            var upperPolyline = LinesCombinedArray.GetCombinedLine(list[0].Index);
            foreach (var pline in upperPolyline.PolyloopLines)
            {
                plo.UpperCurves.Add(new CurveData(pline.Index, null, LinesList[pline.Index]));
            }
            for (int i = 0; i < LinesList.Count; i++)
            {
                var lcurve = new CurveData(i, null, LinesList[i]);
                // Membership is decided by CurveDataIndexComparer, not by reference, because each
                // lcurve is a new object.
                if (!plo.UpperCurves.Contains(lcurve, new CurveDataIndexComparer()))
                {
                    plo.OtherCurves.Add(lcurve);
                }
            }
            return plo;
        }
        
        #endregion

        /// <summary>
        /// Produces one line per point, closing the loop. Points [A,B,C] give A-B, B-C, C-A.
        /// </summary>
        public static List<Line> GetLines(Autodesk.Revit.ApplicationServices.Application app, Polyloop polyloop)
        {
            var result = new List<Line>();
            var points = polyloop.GetPoints().ToList();
            for (int i = 0; i < points.Count - 1; i++)
            {
                var p1 = points[i];
                var p2 = points[i + 1];
                var line = app.Create.NewLineBound(p1, p2);
                result.Add(line);
            }
            // The closing edge makes the result cyclic. With no points, points[Count - 1] throws.
            var lastLine = app.Create.NewLineBound(points[points.Count - 1], points[0]);
            result.Add(lastLine);
            return result;
        }

        /// <summary>
        /// Draws the same closed edge sequence as GetLines through MyGeometry.DrawLine and returns
        /// the created lines in edge order.
        /// </summary>
        public static List<ModelLine> DrawPolyline(Autodesk.Revit.DB.Document document, Polyloop pl)
        {
            List<ModelLine> lresult = new List<ModelLine>();
            var points = pl.GetPoints().ToList();
            for (int i = 0; i < points.Count - 1; i++)
            {
                var lastPoint = points[i];
                var newPoint = points[i + 1];
                var result = MyGeometry.DrawLine(document, lastPoint, newPoint);
                lresult.Add(result);
            }
            var result1 = MyGeometry.DrawLine(document, points[points.Count - 1], points[0]);
            lresult.Add(result1);

            return lresult;
        }

        public static double GetPerimeter(Polyloop polyloop)
        {
            double perimeter = 0;
            var points = polyloop.GetPoints().ToList();
            for (int i = 0; i < points.Count - 1; i++)
            {
                perimeter += points[i].DistanceTo(points[i + 1]);
            }
            // Adds the closing edge. For a square of side 2, the three inner edges give 6 and the
            // closing edge brings the total to 8.
            perimeter += points[points.Count - 1].DistanceTo(points[0]);
            return perimeter;
        }
    }
}
