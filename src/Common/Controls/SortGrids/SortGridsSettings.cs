namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortGrids
{
    /// <summary>
    /// Sort settings of one configuration code: "A" all grids, "H" horizontal, "V" vertical,
    /// "D" diagonal, "C" arc grids. The public fields are what XmlSerializer writes.
    /// </summary>
    public class SortGridsSettings
    {
        public string configurationCode;
        /// <summary>The mark of the first grid, such as "1", "A", "A12" or "AA".</summary>
        public string startMarkValue;
        /// <summary>Diagonal grids are numbered together with this code's grids.</summary>
        public bool showDiagonal;
        /// <summary>Arc grids are numbered together with this code's grids.</summary>
        public bool showArc;
        /// <summary>Only the last symbol counts on; when off, a mark such as "AA" goes on as "BB", "CC".</summary>
        public bool changeLastSymbol;

        public SortGridsSettings()
        {
        }

        public SortGridsSettings(string configurationCode, string startMarkValue, bool showDiagonal, bool showArc, bool changeLastSymbol)
        {
            this.configurationCode = configurationCode;
            this.startMarkValue = startMarkValue;
            this.showDiagonal = showDiagonal;
            this.showArc = showArc;
            this.changeLastSymbol = changeLastSymbol;
        }
    }
}
