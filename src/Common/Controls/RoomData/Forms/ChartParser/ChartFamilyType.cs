using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.RoomData.Forms.ChartParser
{
    /// <summary>
    /// One family type with its chart readings (X air flow, Y pressure drop, internal units) and its
    /// power-law coefficients: log10(Y) = A * log10(X) + B.
    /// </summary>
    public class ChartFamilyType
    {
        public FamilyType familyType;
        public List<MyPoint> Points = new List<MyPoint>();
        public double A = 0.0;
        public double B = 0.0;

        private readonly Document _document;
        private MyPoint _typePointForB;

        public ChartFamilyType(Document document, FamilyType familyType)
        {
            _document = document;
            this.familyType = familyType;
        }

        /// <summary>
        /// The reading B is taken from once A is shared by all types: the one set, else the first.
        /// </summary>
        public MyPoint TypePointForB
        {
            get { return _typePointForB ?? Points.FirstOrDefault(); }
            set { _typePointForB = value; }
        }

        /// <summary>
        /// The type's duct width in internal units; 0 when the family has no such value.
        /// </summary>
        public double GetDiameter()
        {
            FamilyManager familyMng = _document.FamilyManager;
            FamilyParameter famParam = familyMng.get_Parameter(GlobalParameters.ductWidthParameterName);
            return famParam == null ? 0.0 : familyType.AsDouble(famParam) ?? 0.0;
        }

        /// <summary>
        /// Fits a straight line through the readings in log-log scale; returns X = A (the slope) and
        /// Y = B (the intercept), and keeps them.
        /// </summary>
        public MyPoint CalculateABParameters()
        {
            List<MyPoint> logPoints = Points.Where(p => p.X > 0 && p.Y > 0)
                .Select(p => new MyPoint(System.Math.Log10(p.X), System.Math.Log10(p.Y))).ToList();
            MyPoint line = Regression.LinearRegression(logPoints);
            A = line.Y;
            B = line.X;
            return new MyPoint(A, B);
        }

        public void WriteBParameter(Document doc)
        {
            FamilyManager familyMng = doc.FamilyManager;
            familyMng.CurrentType = familyType;
            familyMng.Set(familyMng.get_Parameter(GlobalParameters.BParameterName), B);
        }
    }
}
