/*
 * A plain holder for seven integer index values set once in the constructor and exposed as public
 * mutable fields.
 */
using PelreLia.Revit.BID.ExtentionsSmartBrowser.DrawDataTable;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.DrawDataTable
{
    class SelectedFieldIndexes
    {
        /// <summary>
        /// The constructor copies each parameter into the field of the same name, in the same
        /// order. Callers must pass the arguments in that order because all seven are ints and the
        /// compiler cannot catch a swap.
        /// </summary>
        public int selectedIndexHeader, selectedIndexText, selectedIndexFooter, selectedIndex, selectedAlignmentIndex, selectedTextAlignmentIndex, selectedDraftingViewIndex;

        public SelectedFieldIndexes(int selectedIndexHeader, int selectedIndexText, int selectedIndexFooter, int selectedIndex, int selectedAlignmentIndex, int selectedTextAlignmentIndex, int selectedDraftingViewIndex)
        {
            this.selectedIndexHeader = selectedIndexHeader;
            this.selectedIndexText = selectedIndexText;
            this.selectedIndexFooter = selectedIndexFooter;
            this.selectedIndex = selectedIndex;
            this.selectedAlignmentIndex = selectedAlignmentIndex;
            this.selectedTextAlignmentIndex = selectedTextAlignmentIndex;
            this.selectedDraftingViewIndex = selectedDraftingViewIndex;
        }
    }
}
