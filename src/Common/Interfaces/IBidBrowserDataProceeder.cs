/*
 * Contract for preparing browser data. Implementers receive a DataTable and a by-reference
 * parameter dictionary, which they may replace.
 */
using System.Collections.Generic;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Interfaces
    {
    public interface IBidBrowserDataProceeder
        {
        void PrepareBidBrowserData(System.Data.DataTable dt, ref Dictionary<string, ParameterInfo> allParameters);
        }
    }
