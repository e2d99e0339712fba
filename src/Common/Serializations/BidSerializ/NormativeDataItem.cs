namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations.BidSerializ
{
    /// <summary>
    /// One item of the formula calculator's normative data; the calculator keeps a list of them
    /// and reads nothing from an item yet.
    /// </summary>
    public class NormativeDataItem
    {
    }
}
