/*
 * Holds one export entry: keynote text, numeric amount and mark.
 */
using Autodesk.Revit.DB;
using System;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Export
{
    public class ReportLine
    {
        public String Keynote;
        public double Amount;
        public string Mark;
    }
}
