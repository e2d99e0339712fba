namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Binding
{
    /// <summary>
    /// Direction of a binding: placed objects that follow a grid of place holders, or place holders
    /// whose grid drives a group of objects.
    /// </summary>
    public enum GroupToGroupBindingType
    {
        ObjectToPalceHolder,
        PlaceHolderToObject
    }
}
