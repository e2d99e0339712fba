/*
 * Bundles an index, a point and a curve, and compares these records by index alone, so hashing
 * collections such as HashSet or Distinct treat two records with the same Index as duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    public class CurveData
    {
        public int Index;
        public Autodesk.Revit.DB.XYZ Point;
        public Autodesk.Revit.DB.Curve Curve;

        public CurveData() { }

        public CurveData(int Index, Autodesk.Revit.DB.XYZ Point, Autodesk.Revit.DB.Curve Curve)
        {
            this.Index = Index;
            this.Point = Point;
            this.Curve = Curve;
        }
    }

    public class CurveDataIndexComparer : IEqualityComparer<CurveData>
    {
        public bool Equals(CurveData x, CurveData y)
        {
            // Point and Curve are ignored here.
            return x.Index.Equals(y.Index);
        }

        public int GetHashCode(CurveData obj)
        {
            // Hashes only Index, so records that Equals calls equal always get the same hash.
            return (obj.Index).GetHashCode();
        }
    }
}
