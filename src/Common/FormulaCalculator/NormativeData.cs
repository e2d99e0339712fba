/*
 * Holds a list of NormativeDataItem; the constructor leaves NormativeDataItems null, so it must be
 * assigned before use.
 */
using System.Collections.Generic;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations.BidSerializ;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.FormulaCalculator
{
    public class NormativeData
    {
        public List<NormativeDataItem> NormativeDataItems ;

        public NormativeData()
        {
        }
    }
}
