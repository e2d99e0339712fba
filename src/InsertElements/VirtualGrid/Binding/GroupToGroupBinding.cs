/*
 * Plain data holder that pairs a binding kind with the name of the group it binds to. The
 * insertion commands build one from the placement grid's id, and it is serialized into each placed
 * element's schema data.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Binding
{
    public class GroupToGroupBinding
    {

        GroupToGroupBindingType bindingType;

        public GroupToGroupBindingType BindingType
        {
            get { return bindingType; }
            set { bindingType = value; }
        }

        string bindsToGroup;

        public string BindsToGroup
        {
            get { return bindsToGroup; }
            set { bindsToGroup = value; }
        }
        public GroupToGroupBinding()
        {

        }
        public GroupToGroupBinding(GroupToGroupBindingType bindingType,
                                    string bindsTo)
        {
            this.bindingType = bindingType;
            bindsToGroup = bindsTo;
        }
    }
}
