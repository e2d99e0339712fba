/*
 * Finds the smallest-area rectangle around a polygon with rotating calipers, and builds a convex
 * hull from a point list by gift wrapping. FindSmallestBoundingRectangle calls ResetBoundingRect
 * once and then calls CheckNextRectangle once per vertex. These methods share state in the m_
 * fields: four control-point indexes, the current caliper slot, and the best area and best
 * rectangle. Each step calls FindBoundingRectangle, which intersects four perpendicular support
 * lines and keeps the result when its area is smaller and the needed-point filter accepts it.
 * Points must be set before any of this runs. MakeConvexHull and its static helpers work only on
 * the list passed in.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Calculate.Polygons
{
    public class PolygonXYZ
    {

        /// <summary>
        /// Z value given to the corners of each rectangle that wins the area test, and to the
        /// points measured against edge.
        /// </summary>
        public double ZCoord = 0;
        /// <summary>
        /// Read whenever a candidate rectangle becomes the best; when it is null no edge points
        /// are found.
        /// </summary>
        public Curve edge;
        /// <summary>
        /// When set, only rectangles built on a caliper edge whose two endpoints each match
        /// neededPoint1 or neededPoint2 can become the best.
        /// </summary>
        public XYZ neededPoint1;
        public XYZ neededPoint2;

        /// <summary>
        /// Every area and rectangle method reads this array and wraps indexes modulo its length.
        /// OrientPolygonClockwise reverses it in place.
        /// </summary>
        public XYZ[] Points;
        public Document _document;

        /// <summary>
        /// These hold the best rectangle's corners that lie within 0.001 of edge, and GetEdgePoints
        /// returns them.
        /// </summary>
        XYZ m_lastGoodXYZ1;
        XYZ m_lastGoodXYZ2;

        public PolygonXYZ()
        { }

        public PolygonXYZ(XYZ[] points)
        {
            Points = points;
        }

        /// Return True if the polygon's vertices are oriented clockwise (for a Look down Z-axis,and Y axis go to up plane).
        public bool PolygonIsOrientedClockwise()
        {
            // For the square (0,0),(1,0),(1,1),(0,1), SignedPolygonArea gives -1, so this method
            // returns true for that vertex order.
            return (SignedPolygonArea() < 0);
        }

        /// Orient the polygon's vertices clockwise(for a Look down Z-axis,and Y axis go to up plane).
        private void OrientPolygonClockwise()
        {
            if (!PolygonIsOrientedClockwise())
            {
                // Reversing the vertex order flips the sign of SignedPolygonArea.
                Array.Reverse(Points);
            }
        }

        public double PolygonArea()
        {
            return Math.Abs(SignedPolygonArea());
        }

        private double SignedPolygonArea()
        {
            int num_points = Points.Length;
            // Copies the first vertex to the end so the loop below also covers the closing edge
            // from the last vertex back to the first.
            XYZ[] pts = new XYZ[num_points + 1];
            Points.CopyTo(pts, 0);
            pts[num_points] = Points[0];

            double area = 0;
            for (int i = 0; i < num_points; i++)
            {
                // Adds each edge's trapezoid term (x2-x1)(y2+y1)/2. For the square above, only the
                // edge (1,1)->(0,1) contributes, giving (-1)(2)/2 = -1.
                area +=
                    (pts[i + 1].X - pts[i].X) *
                        (pts[i + 1].Y + pts[i].Y) / 2;
            }

            return area;
        }

        #region Math functions

        /// <summary>
        /// Returns the z component of (A-B)×(C-B). For A=(1,0), B=(0,0), C=(0,1) this is 1·1 - 0·0
        /// = 1.
        /// </summary>
        public static float CrossProductLength(float Ax, float Ay, float Bx, float By, float Cx, float Cy)
        {
            float BAx = Ax - Bx;
            float BAy = Ay - By;
            float BCx = Cx - Bx;
            float BCy = Cy - By;
            return (BAx * BCy - BAy * BCx);
        }

        static float DotProduct(float Ax, float Ay, float Bx, float By, float Cx, float Cy)
        {
            float BAx = Ax - Bx;
            float BAy = Ay - By;
            float BCx = Cx - Bx;
            float BCy = Cy - By;
            return (BAx * BCx + BAy * BCy);
        }

        public static float GetAngle(float Ax, float Ay, float Bx, float By, float Cx, float Cy)
        {
            float dot_product = DotProduct(
                Ax, Ay, Bx, By, Cx, Cy);
            float cross_product = CrossProductLength(
                Ax, Ay, Bx, By, Cx, Cy);
            
            // Atan2 of the cross and dot products gives the signed angle ABC in radians, in (-π,
            // π]. The example above gives π/2.
            return (float)Math.Atan2(cross_product, dot_product);
        }

        #endregion 

        public XYZ[] FindSmallestBoundingRectangle()
        {
            ResetBoundingRect();
            // Runs one caliper step per vertex, after the single rectangle that ResetBoundingRect
            // builds.
            for (int i = 0; i < Points.Length; i++ )
            {
                CheckNextRectangle();
            }
            // ResetBoundingRect does not clear m_BestRectangle. When no rectangle passes the
            // needed-point filter, this returns whatever it held before, which on a first call is
            // the first rectangle built, with Z = 0.
            return m_BestRectangle;
        }

        public void DrawRectangle(Document doc, XYZ[] points)
        {
            // Draws the closed outline 0-1-2-3-0, so the array must hold at least four points.
            MyGeometry.DrawLine(doc, points[0], points[1]);

            MyGeometry.DrawLine(doc, points[1], points[2]);

            MyGeometry.DrawLine(doc, points[2], points[3]);

            MyGeometry.DrawLine(doc, points[3], points[0]);
        }

        /// <summary>
        /// Holds which of the four slots (0 to 3) supplied the last caliper edge. At -1,
        /// CheckNextRectangle does not advance any control point.
        /// </summary>
        int m_CurrentControlPoint = -1;
        int m_lastGoodI1 = -1;
        int m_lastGoodI2 = -1;
        /// <summary>
        /// Vertex index of each support point. The edge leaving slot k is compared after being
        /// turned back by k quarter turns.
        /// </summary>
        int[] m_ControlPoints = new int[4];
        double m_CurrentArea = double.MaxValue;
        double m_BestArea = double.MaxValue;
        private void CheckNextRectangle()
        {
            if (m_CurrentControlPoint >= 0)
            {
                // Moves the slot that defined the previous rectangle on to its next vertex,
                // wrapping past the last vertex to 0.
                m_ControlPoints[m_CurrentControlPoint] =
                    (m_ControlPoints[m_CurrentControlPoint] + 1) % m_NumPoints;
            }

            double dx0, dy0;
            FindDxDy(out dx0, out dy0, m_ControlPoints[0]); ;

            double dx1, dy1;
            FindDxDy(out dx1, out dy1, m_ControlPoints[1]);

            double dx2, dy2;
            FindDxDy(out dx2, out dy2, m_ControlPoints[2]);

            double dx3, dy3;
            FindDxDy(out dx3, out dy3, m_ControlPoints[3]);

            double dx, dy;
            double dx0_ = dx0;
            double dy0_ = dy0;
            // Turns each slot's edge back by that slot's quarter turn: slot 1 maps (x,y) to
            // (-y,x), slot 2 negates, and slot 3 maps (x,y) to (y,-x). This puts all four
            // directions in slot 0's frame so they can be compared.
            double dx1_ = -dy1;
            double dy1_ = dx1;
            double dx2_ = -dx2;
            double dy2_ = -dy2;
            double dx3_ = dy3;
            double dy3_ = -dx3;
            dx = dx0_;
            dy = dy0_;
            int control_point = 0;
            // The candidate replaces the current direction when current × candidate is positive,
            // that is, when the candidate lies counterclockwise of it. On a tie the lower slot is
            // kept.
            if (dx1_ * dy < dx * dy1_)
            {
                dx = dx1_;
                dy = dy1_;
                control_point = 1;
            }
            if (dx2_ * dy < dx * dy2_)
            {
                dx = dx2_;
                dy = dy2_;
                control_point = 2;
            }
            if (dx3_ * dy < dx * dy3_)
            {
                dx = dx3_; dy = dy3_;
                control_point = 3;
            }

            m_CurrentControlPoint = control_point;
            // The slot chosen here has its control point advanced at the start of the next call.
            m_EdgeChecked[m_ControlPoints[m_CurrentControlPoint]] = true;

            FindBoundingRectangle();
        }

        private void ResetBoundingRect()
        {
            // Cached because every modulo step below uses it.
            m_NumPoints = Points.Length;

            FindInitialControlPoints();

            m_EdgeChecked = new bool[m_NumPoints];
      
            // Starts with slot 1. When the search succeeds, CheckInitialControlPoints leaves slot
            // 1 at the start vertex i, so the first rectangle sits on edge i -> i+1.
            m_CurrentControlPoint = 1;
            // Resetting the best area makes the first rectangle that passes the filter replace
            // whatever rectangle is stored.
            m_BestArea = double.MaxValue;

            FindBoundingRectangle();
            m_EdgeChecked[m_ControlPoints[m_CurrentControlPoint]] = true;
        }

        private void FindInitialControlPoints()
        {
            for (int i = 0; i < m_NumPoints; i++)
            {
                // Tries each start vertex until one yields all control points. If none does, the
                // control points keep the values from the last attempt.
                if (CheckInitialControlPoints(i)) return;
            }
        }

        private bool CheckInitialControlPoints(int i)
        {
            // The base edge runs from i to the next vertex and sets the reference direction for
            // the searches below.
            int j = (i + 1) % m_NumPoints;
            double dx = Points[j].X - Points[i].X;
            double dy = Points[j].Y - Points[i].Y;
            // Find 'left' point.
            for (int k = 0; k < 4; k++)
            {
                // Every slot starts at i, and a search that fails is detected by its slot still
                // equalling i.
                m_ControlPoints[k] = i;
            }
            for (int step = 1; step < m_NumPoints; step++)
            {
                // Walks backwards from i. The first edge whose dot product with the base edge is
                // negative puts slot 0 at that edge's end vertex n.
                int m = (i - step + m_NumPoints) % m_NumPoints;
                int n = (m + 1) % m_NumPoints;
                double dx_test = Points[n].X - Points[m].X;
                double dy_test = Points[n].Y - Points[m].Y;
                double dy_cross = dx * dx_test + dy * dy_test;
                if (dy_cross < 0)
                {
                    m_ControlPoints[0] = n;
                    break;
                }
            }
            
            // No edge opposes the base direction, so this start vertex cannot be used.
            if (m_ControlPoints[0] == i) return false;

            // Find the 'right' point.
            for (int step = 1; step < m_NumPoints; step++)
            {
                // Walks forwards. The first edge with a dot product of zero or less against the
                // base puts slot 2 at that edge's start vertex m.
                int m = (i + step) % m_NumPoints;
                int n = (m + 1) % m_NumPoints;
                double dx_test = Points[n].X - Points[m].X;
                double dy_test = Points[n].Y - Points[m].Y;
                double dy_cross = dx * dx_test + dy * dy_test;
                if (dy_cross <= 0)
                {
                    m_ControlPoints[2] = m;
                    break;
                }
            }
            
            if (m_ControlPoints[2] == i) return false;
                    
            // Restarts from slot 2 with the base direction turned by (x,y) -> (y,-x). Because m =
            // i + step, the first edge tested starts at slot 2 itself.
            i = m_ControlPoints[2] - 1;          
            double dx_tmp = dx; dx = dy; dy = -dx_tmp;
            
            for (int step = 1; step < m_NumPoints; step++)
            {
                int m = (i + step) % m_NumPoints;
                int n = (m + 1) % m_NumPoints;
                double dx_test = Points[n].X - Points[m].X;
                double dy_test = Points[n].Y - Points[m].Y;

                double dy_cross = dx * dx_test + dy * dy_test;
                if (dy_cross <= 0)
                {
                    // For the square (0,0),(1,0),(1,1),(0,1) with i = 0, the searches give control
                    // points 3, 0, 1, 1.
                    m_ControlPoints[3] = m;
                    break;
                }
            }

            if (m_ControlPoints[0] == i) return false;

            return true;
        }

        public void GetEdgeIndexes(out int i1, out int i2)
        {
            i1 = m_lastGoodI1;
            i2 = m_lastGoodI2;
        }

        public void GetEdgePoints(out XYZ p1, out XYZ p2)
        {
            p1 = m_lastGoodXYZ1;
            p2 = m_lastGoodXYZ2;
        }

        XYZ[] m_CurrentRectangle;
        XYZ[] m_BestRectangle;
        int m_NumPoints;
        bool[] m_EdgeChecked;

        private void FindBoundingRectangle()
        {
            // The caliper edge is the edge leaving the current slot's control point.
            int i0 = m_ControlPoints[m_CurrentControlPoint];
            int i1 = (i0 + 1) % m_NumPoints;

            double dx = Points[i1].X - Points[i0].X;
            double dy = Points[i1].Y - Points[i0].Y;

            // Undoes the slot's quarter turn, so (dx,dy) becomes the direction of the support line
            // through slot 0.
            switch (m_CurrentControlPoint)
            {
                case 0:
                    break;
                case 1:
                    double dx_temp = dx;
                    dx = -dy;
                    dy = dx_temp;
                    break;
                case 2:
                    dx = -dx;
                    dy = -dy;
                    break;
                case 3:
                    double dx_temp1 = dx;
                    dx = dy;
                    dy = -dx_temp1;
                    break;
            }

            double X0 = Points[m_ControlPoints[0]].X;
            double Y0 = Points[m_ControlPoints[0]].Y;
            double Nx0 = dx;
            double Ny0 = dy;

            double X1 = Points[m_ControlPoints[1]].X;
            double Y1 = Points[m_ControlPoints[1]].Y;
            // Each support line passes through its control point, and its direction is turned a
            // further quarter turn from the previous one, so consecutive lines are perpendicular.
            double Nx1 = dy;
            double Ny1 = -dx;

            double X2 = Points[m_ControlPoints[2]].X;
            double Y2 = Points[m_ControlPoints[2]].Y;
            double Nx2 = -dx;
            double Ny2 = -dy;

            double X3 = Points[m_ControlPoints[3]].X;
            double Y3 = Points[m_ControlPoints[3]].Y;
            double Nx3 = -dy;
            double Ny3 = dx;

            // New corners start as null, so FindIntersection gives them Z = 0. The side lines are
            // perpendicular, so every corner is found for a caliper edge of any non-zero length.
            m_CurrentRectangle = new XYZ[4];
            // Corner k is the intersection of support line k with line k+1, wrapping from 3 back
            // to 0.
            FindIntersection(X0, Y0, X0 + Nx0, Y0 + Ny0, X1, Y1, X1 + Nx1, Y1 + Ny1, ref m_CurrentRectangle[0]);
            FindIntersection(X1, Y1, X1 + Nx1, Y1 + Ny1, X2, Y2, X2 + Nx2, Y2 + Ny2, ref m_CurrentRectangle[1]);
            FindIntersection(X2, Y2, X2 + Nx2, Y2 + Ny2, X3, Y3, X3 + Nx3, Y3 + Ny3, ref m_CurrentRectangle[2]);
            FindIntersection(X3, Y3, X3 + Nx3, Y3 + Ny3, X0, Y0, X0 + Nx0, Y0 + Ny0, ref m_CurrentRectangle[3]);

            // Width is the distance from corner 0 to corner 1 and height from corner 1 to corner
            // 2. Both lengths are reduced to float precision before the area is computed.
            double dx_width = m_CurrentRectangle[0].X - m_CurrentRectangle[1].X;
            double dy_width = m_CurrentRectangle[0].Y - m_CurrentRectangle[1].Y;
            float width = (float)Math.Sqrt(dx_width * dx_width + dy_width * dy_width);

            double dx_height = m_CurrentRectangle[1].X - m_CurrentRectangle[2].X;
            double dy_height = m_CurrentRectangle[1].Y - m_CurrentRectangle[2].Y;
            double height = (float)Math.Sqrt(dx_height * dx_height + dy_height * dy_height);

            // Only the very first rectangle built lands here. Corners 0 and 1 become the initial
            // edge points.
            if (m_BestRectangle == null)
            {
                m_BestRectangle = m_CurrentRectangle;
                m_lastGoodXYZ1 = m_CurrentRectangle[0];
                m_lastGoodXYZ2 = m_CurrentRectangle[1];
            }

            // Without needed points every caliper edge may give the best rectangle.
            if(neededPoint1 == null || Points[i1].IsAlmostEqualTo(neededPoint1) || Points[i1].IsAlmostEqualTo(neededPoint2))
            if (neededPoint1 == null || Points[i0].IsAlmostEqualTo(neededPoint1) || Points[i0].IsAlmostEqualTo(neededPoint2))
            {
                // A rectangle with sides 2 and 3 gives area 6 and becomes the best only if the
                // stored best area is larger than 6.
                m_CurrentArea = width * height;
                if (m_CurrentArea < m_BestArea)
                {
                    // The edge points are cleared so they are refilled only from this rectangle.
                    m_lastGoodXYZ1 = null;
                    m_lastGoodXYZ2 = null;
                    m_BestArea = m_CurrentArea;
                    // Best and current rectangle are the same array, so the Z rewrite below also
                    // applies to the best rectangle.
                    m_BestRectangle = m_CurrentRectangle;
                    for (int i = 0; i < m_CurrentRectangle.Length; i++)
                    {
                        XYZ p = new XYZ(m_CurrentRectangle[i].X, m_CurrentRectangle[i].Y, ZCoord);
                        // A corner counts when it lies within 0.001 of edge. The first match goes
                        // to point 1, and each later match overwrites point 2.
                        if (edge != null && edge.Distance(p) < 0.001)
                        {
                            if(m_lastGoodXYZ1 == null)
                                m_lastGoodXYZ1 = p;
                            else m_lastGoodXYZ2 = p;
                        }
                        m_CurrentRectangle[i] = new XYZ(m_CurrentRectangle[i].X, m_CurrentRectangle[i].Y, ZCoord);
                    }
                }
            }
        }

        /// <summary>
        /// Intersects the line through (X1,Y1)-(X2,Y2) with the line through (A1,B1)-(A2,B2).
        /// Near-parallel lines (|cross| &lt; 0.001 of the product of the lengths) return false and
        /// leave intersect unchanged.
        /// Example: (0,0) along (1,0) against (2,1) along (0,-1) gives t2 = 2, which is the point
        /// (2,0).
        /// </summary>
        private bool FindIntersection(
            double X1, double Y1, double X2, double Y2,
            double A1, double B1, double A2, double B2,
            ref XYZ intersect)
        {
            double dxBA = X2 - X1;
            double dyBA = Y2 - Y1;
            double dxDC = A2 - A1;
            double dyDC = B2 - B1;
            // Because |cross| equals |a||b|sinθ, this test rejects lines whose angle has |sinθ| <
            // 0.001, whatever the lengths of the direction vectors.
            if (Math.Abs(dxDC * dyBA - dyDC * dxBA) < 0.001 * Math.Sqrt((dxBA * dxBA + dyBA * dyBA) * (dxDC * dxDC + dyDC * dyDC))) return false;

            // t2 is the parameter along the first line where it meets the second line, so the
            // point is (X1,Y1) + t2·(dxBA,dyBA).
            double t2 = (dxDC * (Y1 - B1) + dyDC * (A1 - X1)) / (dyDC * dxBA - dxDC * dyBA);
            // An existing point keeps its Z value, and a null one gets Z = 0.
            if (intersect != null)
                intersect = new XYZ(X1 + t2 * dxBA, Y1 + t2 * dyBA, intersect.Z);
            else
                intersect = new XYZ(X1 + t2 * dxBA, Y1 + t2 * dyBA, 0);

            return true;
        }

        private void FindDxDy(out double dx, out double dy, int i)
        {
            // Wraps so the last vertex pairs with vertex 0.
            int i1 = (i + 1) % m_NumPoints;
            dx = Points[i1].X - Points[i].X;
            dy = Points[i1].Y - Points[i].Y;
        }

        public static List<XYZ> MakeConvexHull(List<XYZ> points)
        {
            // Removes points strictly inside the diagonal-extremes box before wrapping. An empty
            // list throws at points[0] below.
            points = HullCull(points);

            XYZ pivot = points[0];

            // определяем P0 как точку с минимальной y либо, среди них, с минимальной x 
            foreach (XYZ p in points)
                if (p.Y < pivot.Y || (p.Y == pivot.Y && p.X < pivot.X))
                    pivot = p;

            // стартуем наш обход из P0 
            // вектор ориентации для поиска следующей по против часовой стрелки предыдущей точки      
            List<XYZ> result = new List<XYZ> { pivot };
            points.Remove(pivot);
            // lastAngel is the pseudo-angle of the last hull edge taken. Directions below it are
            // never chosen, so the walk turns only one way.
            float lastAngel = 0;

            //от P0(pivot) до Pn-1
            do
            {
                // Angles are measured from the exact coordinates of the last hull point.
                double pivotX = result[result.Count - 1].X;
                double pivotY = result[result.Count - 1].Y;

                // Falls back to the first remaining point, which is used when no candidate beats
                // minAngel.
                pivot = points[0];
                // AngleValue returns 3600 for coincident points. The strict comparison below
                // therefore never picks a duplicate of the last hull point.
                float minAngel = 3600;
                foreach (var point in points)
                {
                    var pX = point.X;
                    var pY = point.Y;
                    var anglePiToP0Pn_1 = AngleValue(pivotX, pivotY, pX, pY);
                    if (anglePiToP0Pn_1 >= lastAngel)
                    {
                        if (minAngel > anglePiToP0Pn_1)
                        {
                            minAngel = anglePiToP0Pn_1;
                            pivot = point;
                        }
                    }
                }
                
                //от Pn-1 до P0(pivot)
                var confirm = AngleValue(pivotX, pivotY, result[0].X, result[0].Y);
                // Stops when the direction back to the start is at least lastAngel and no larger
                // than the best candidate. On the first pass the last point is the start, so
                // confirm is 3600 and the loop goes on unless no candidate was found.
                if (confirm >= lastAngel)
                    if (minAngel >= confirm) break;

                result.Add(pivot);
                points.Remove(pivot);
                // The chosen point leaves the candidate list, so the loop also ends when every
                // point has joined the hull.
                lastAngel = minAngel;
            } while (points.Count != 0);

            return result;
        }

        static List<XYZ> HullCull(List<XYZ> points)
        {
            // For points (0,0),(2,0),(2,2),(0,2),(1,1), the box spans 0..2 in both axes.
            RectangleF minMaxBox = GetMinMaxBox(points);
            List<XYZ> keepers = new List<XYZ>();

            foreach (XYZ point in points)
            {
                // Rounding to three decimals is used only for the comparison. The original point
                // is the one kept.
                XYZ pt =
                    new XYZ(Math.Round((double)point.X, 3),
                            Math.Round((double)point.Y, 3),
                            Math.Round((double)point.Z, 3));

                // Keeps points on or outside the box and drops interior ones. In the example
                // above, (1,1) is dropped and all four corners are kept.
                if ((pt.X <= Math.Round(minMaxBox.Left, 3)) ||
                    (pt.X >= Math.Round(minMaxBox.Right, 3)) ||
                    (pt.Y <= Math.Round(minMaxBox.Top, 3)) ||
                    (pt.Y >= Math.Round(minMaxBox.Bottom, 3)))
                    keepers.Add(point);
            }
            return keepers;
        }

        static RectangleF GetMinMaxBox(List<XYZ> points)
        {
            XYZ zero = XYZ.Zero;
            XYZ pMin = zero, pMax = zero, pUL = zero, pLR = zero;

            // The four references are filled with the point of smallest x+y, the point of largest
            // x-y, the point of largest y-x, and the point of largest x+y, in that order.
            GetMinMaxCorners(points,ref pMin, ref pMax, ref pUL, ref pLR);

            // Each box side takes the inner value of the two diagonal extremes that bound it, for
            // example left = max(smallest-x+y point.X, largest-y-x point.X).
            double left = pMin.X;
            double top = pMin.Y;
            double right = pMax.X;

            if (top < pMax.Y) top = pMax.Y;
            if (right > pLR.X) right = pLR.X;
            double bottom = pLR.Y;
            if (left < pUL.X) left = pUL.X;
            if (bottom > pUL.Y) bottom = pUL.Y;

            return new RectangleF((float)left, (float)top,
                (float)(right - left), (float)(bottom - top));
        }

        static void GetMinMaxCorners(List<XYZ> points,
            ref XYZ ul, ref XYZ ur, ref XYZ ll, ref XYZ lr)
        {
            // Every extreme starts at the first point, and the strict comparisons keep the
            // earliest point on ties.
            ul = points[0]; ur = ul; ll = ul; lr = ul;
            foreach (XYZ p in points)
            {
                if ((-p.X - p.Y) > (-ul.X - ul.Y)) ul = p;
                if ((p.X - p.Y) > (ur.X - ur.Y)) ur = p;
                if ((-p.X + p.Y) > (-ll.X + ll.Y)) ll = p;
                if ((p.X + p.Y) > (lr.X + lr.Y)) lr = p;
            }
        }

        
        private static float AngleValue(double x1, double y1, double x2, double y2)
        {
            // Gives a pseudo-angle in [0,360) that increases with the true direction: (1,0) gives
            // 0, (0,1) gives 90, (-1,0) gives 180 and (0,-1) gives 270.
            var dX = (float)(x2 - x1);
            var dY = (float)(y2 - y1);
            var dXAbs = Math.Abs(dX);
            var dYAbs = Math.Abs(dY);
            float t;
            // Coincident points get t = 40, which becomes 3600 and lies above every real
            // direction.
            if (dXAbs + dYAbs == 0.0f)
                t = 40f;
            else
                t = dY / (dXAbs + dYAbs);

            // Left-pointing vectors map into 90..270 through 2-t. Lower-right vectors map into
            // 270..360 through 4+t.
            if (dX < 0.0f)
                t = 2f - t;
            else if (dY < 0.0f)
                t = 4f + t;
            return t * 90f;            
        }
    }
}
