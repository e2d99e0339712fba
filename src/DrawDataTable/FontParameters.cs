/*
 * Groups the text sizes, border heights and paddings used when drawing a data table. Each value is
 * supplied through the constructor and kept in a public field, and no other logic is applied.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.DrawDataTable
{
    /// <summary>
    /// The fields are public and writable, so any holder of an instance can change a value after
    /// construction.
    /// </summary>
    class FontParameters
    {
        public double textSize;
        public double headerSize;
        public double footerSize;
        public double headerBorderHeight;
        public double headerPadding;
        public double textBorderHeight;
        public double textPadding;
        public double footerBorderHeight;
        public double footerPadding;
        public double sidePadding;

        /// <summary>
        /// Arguments are stored in the order given, with no checks on range or sign.
        /// </summary>
        public FontParameters(double textSize, double headerSize, double footerSize,
            double headerBorderHeight, double headerPadding, double textBorderHeight,
            double textPadding, double footerBorderHeight, double footerPadding, double sidePadding)
        {
            this.textSize = textSize;
            this.headerSize = headerSize;
            this.footerSize = footerSize;
            this.headerBorderHeight = headerBorderHeight;
            this.headerPadding = headerPadding;
            this.textBorderHeight = textBorderHeight;
            this.textPadding = textPadding;
            this.footerBorderHeight = footerBorderHeight;
            this.footerPadding = footerPadding;
            this.sidePadding = sidePadding;
        }
    }
}
