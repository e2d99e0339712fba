/*
 * Least-squares line fitting, plus logarithmic and power fits that reduce to it by taking logs of
 * the inputs. The point-list overload returns the intercept in X and the slope in Y, with a flag
 * that is false when the fit is undefined.
 */
using System;
using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Regression
{
    public class Regression
    {
        /// <summary>
        /// Fits a line to a fixed sample, using each value's index 0..14 as x. B is the slope, the
        /// covariance of the centred index and values divided by the variance of the index.
        /// </summary>
        public static void LinearRegression()
        {
            double[] x = { 4.8, 4.8, 4.5, 3.9, 4.4, 3.6, 3.6, 2.9, 3.5, 3.0, 2.5, 2.2, 2.6, 2.1, 2.2 };
            double Sumx = 0;
            double Sumy = 0;
            for (int i = 0; i < x.Length; i++)
            {
                Sumx = Sumx + i;
                Sumy = Sumy + x[i];
            }
            Sumx = Sumx / x.Length;
            Sumy = Sumy / x.Length;

            double Sumxy = 0;
            double Sumxx = 0;
            for (int i = 0; i < x.Length; i++)
            {
                Sumxy = Sumxy + (i - Sumx) * (x[i] - Sumy);
                Sumxx = Sumxx + Math.Pow(i - Sumx, 2);

            }
            double B = Sumxy / Sumxx;
        }

        public static RegressionPoint LinearRegression(List<RegressionPoint> dataPoints, out bool sucsessfullyCalculated)
        {
            sucsessfullyCalculated = true;
            int i;
            double sumx = 0, sumy = 0, sumxx = 0, sumxy = 0, denominator = 0;
            RegressionPoint rs = new RegressionPoint(0, 0);

            for (i = 0; i < dataPoints.Count; i++)
            {
                sumx = sumx + dataPoints[i].X;
                sumy = sumy + dataPoints[i].Y;
                sumxx = sumxx + dataPoints[i].X * dataPoints[i].X;
                sumxy = sumxy + dataPoints[i].X * dataPoints[i].Y;
            }

            // This is zero when every X is equal or the list is empty. For example, (1,2),(2,4)
            // give n=2, sumx=3, sumy=6, sumxx=5 and sumxy=10, so the denominator is 1, the
            // intercept 0 and the slope 2.
            denominator = dataPoints.Count * sumxx - sumx * sumx;
            rs.X = (sumy * sumxx - sumxy * sumx) / denominator;
            rs.Y = (dataPoints.Count * sumxy - sumy * sumx) / denominator;

            // The divisions above have already run, so a zero denominator leaves NaN or infinity
            // in rs until these lines reset both values to 0.
            if (denominator == 0)
            {
                rs.X = 0;
                rs.Y = 0;
                sucsessfullyCalculated = false;
            }
            return rs;
        }


        /// <summary>
        /// Overwrites each X in the caller's points with its natural log, so the list is changed
        /// after the call. A zero X becomes negative infinity and a negative X becomes NaN.
        /// </summary>
        public static RegressionPoint LogarithmicRegression(List<RegressionPoint> dataPoints, out bool sucsessfullyCalculated)
        {
            foreach (RegressionPoint rp in dataPoints)
            {
                rp.X = Math.Log(rp.X);
            }
            return LinearRegression(dataPoints, out sucsessfullyCalculated);
        }

        /// <summary>
        /// Fits ln y = a + b ln x, which is y = e^a · x^b. Both coordinates of the caller's points
        /// are replaced by their logs.
        /// </summary>
        public static RegressionPoint PowerRegression(List<RegressionPoint> dataPoints, out bool sucsessfullyCalculated)
        {
            foreach (RegressionPoint rp in dataPoints)
            {
                rp.X = Math.Log(rp.X);
                rp.Y = Math.Log(rp.Y);
            }
            return LinearRegression(dataPoints, out sucsessfullyCalculated);
        }
    }
}
