/*
 * Pairs a double X with an entry mapping a double key to a Revit FamilyType.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.RoomData.Forms
{
    public class MyPointKeyValue
    {
        public double X;
        /// <summary>
        /// The default entry has key zero and a null FamilyType until the constructor replaces it.
        /// </summary>
        public KeyValuePair<double, FamilyType> kvp = new KeyValuePair<double, FamilyType>() ;
        public MyPointKeyValue(double x, KeyValuePair<double, FamilyType> kvp)
        {
            this.X = x;
            this.kvp = kvp;
        }
        public MyPointKeyValue()
        {
        }
    }
}
