/*
 * Fits a least-squares line y = kx + b. The parameterless overload regresses a fixed series on its
 * indices using mean-centred sums, and the list overload uses raw sums and returns intercept and
 * slope packed into a MyPoint.
 */
using System;
using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.RoomData.Forms
{
    class Regression
    {
        public static void LinearRegression()
        {
            double[] values = { 4.8, 4.8, 4.5, 3.9, 4.4, 3.6, 3.6, 2.9, 3.5, 3.0, 2.5, 2.2, 2.6, 2.1, 2.2 };

            double xAxis = 0;
            double yAxis = 0;

            // Index i is the x value, so fifteen values give an x mean of 105/15 = 7.
            for (int i = 0; i < values.Length; i++)
            {          // calculate averages
                xAxis = xAxis + i;
                yAxis = yAxis + values[i];
            }

            xAxis = xAxis / (values.Length);
            yAxis = yAxis / (values.Length);

            double s1 = 0;
            double s2 = 0;
            for (int i = 0; i < values.Length; i++)
            {
                s1 = s1 + (i - xAxis) * (values[i] - yAxis);
                s2 = s2 + Math.Pow((i - xAxis), 2);
            }
            // The slope is the centred cross-product sum over the centred x-square sum.
            double k = s1 / s2;

        }

        /// <summary>
        /// y=kx+b
        ///k=(n·E(xy)-E(x)E(y))/(n·E(x2)-E(x)2) 
        ///b=(E(y)E(x2)-E(x)E(xy))/(n·E(x2)-E(x)2)，
        /// </summary>
        /// <returns></returns>
        //We will use the formulas below
        //k=(n·E(xy)-E(x)E(y))/(n·E(x2)-E(x)2) 
        //b=(E(y)E(x2)-E(x)E(xy))/(n·E(x2)-E(x)2)，
        public static MyPoint LinearRegression(List<MyPoint> dataPoints)
        {
            int i = 0;
            double sumX = 0;
            double sumY = 0;
            double sumXSquared = 0;
            double sumXY = 0;
            double sumDenominator = 0;
            MyPoint result = new MyPoint() ;
            result.X = 0;
            result.Y = 0;
            for (i = 0; i < dataPoints.Count; i++)
            {
                sumX = sumX + dataPoints[i].X;
                sumY = sumY + dataPoints[i].Y;
                sumXSquared = sumXSquared + (dataPoints[i].X * dataPoints[i].X);
                sumXY = sumXY + (dataPoints[i].X * dataPoints[i].Y);
            }

            // This is zero for an empty list or identical X values, and the double divisions below
            // then yield NaN or infinity rather than an exception.
            sumDenominator = dataPoints.Count * sumXSquared - (sumX * sumX);


            // X gets the intercept b and Y the slope k; points (0,1),(1,3),(2,5) give denominator
            // 6, b = (45-39)/6 = 1, k = (39-27)/6 = 2.
            result.X = (sumY * sumXSquared - sumXY * sumX) / sumDenominator;
            result.Y = (dataPoints.Count * sumXY - sumY * sumX) / sumDenominator;
            return result;
        }

    }

}
