namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Schemas
{
    /// <summary>
    /// Extra data kept with a group of placed elements: whether the group is locked against
    /// updates. Stored as XML in the grid schema's ExtendInfo field.
    /// </summary>
    public class LockedGroupExtendInfo
    {
        bool groupLocked = false;

        public bool GroupLocked
        {
            get { return groupLocked; }
            set { groupLocked = value; }
        }

        public LockedGroupExtendInfo()
        {
        }
    }
}
