/*
 * Holds one X,Y pair of doubles; the parameterless constructor leaves both at 0.0.
 */
using System.Windows.Forms;

using System.Windows;
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Regression
{
    public class RegressionPoint
    {
        public double X;
        public double Y;

        public RegressionPoint(double x, double y)
        {
            X = x;
            Y = y;
        }
        public RegressionPoint()
        {

        }

    }

}
