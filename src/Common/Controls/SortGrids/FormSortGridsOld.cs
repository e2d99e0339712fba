namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortGrids
{
    /// <summary>
    /// What is left of the first sort dialog: the kinds of symbol a grid mark is made of.
    /// </summary>
    public class FormSortGridsOld
    {
        public enum SymbolType
        {
            Undefined,
            Numeric,
            Upper,
            Lower
        }
    }
}
