using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.DrawDataTable
{
    /// <summary>
    /// The text note types of a drawn table: one for the body rows, one for the header row and one
    /// for the footer (total) row.
    /// </summary>
    class TableTextTypes
    {
        public TextNoteType textType;
        public TextNoteType headerType;
        public TextNoteType footerType;

        public TableTextTypes(TextNoteType textType, TextNoteType headerType, TextNoteType footerType)
        {
            this.textType = textType;
            this.headerType = headerType;
            this.footerType = footerType;
        }
    }
}
