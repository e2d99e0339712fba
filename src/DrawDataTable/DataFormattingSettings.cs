namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.DrawDataTable
{
    /// <summary>
    /// How one column of the grid is drawn: its header name, whether it is left out, whether its
    /// cells and its header may be wrapped onto two lines, and the alignment of the header and of
    /// the body text ("Left", "Center" or "Right").
    /// </summary>
    class DataFormattingSettings
    {
        public string columnHeaderName;
        public bool hidden;
        public bool wrapText;
        public bool wrapHeaderName;
        public string alignment;
        public string alignmentText;

        public DataFormattingSettings(string columnHeaderName, bool hidden, bool wrapText, bool wrapHeaderName, string alignment, string alignmentText)
        {
            this.columnHeaderName = columnHeaderName;
            this.hidden = hidden;
            this.wrapText = wrapText;
            this.wrapHeaderName = wrapHeaderName;
            this.alignment = alignment;
            this.alignmentText = alignmentText;
        }
    }
}
