/*
 * Kinds of tree node commands, with fixed values 1 to 6, 10 for DataSource and 999 for Other.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
    {
    public enum TreeViewNodeCommandType
        {
        Filter = 1,
        GetChildChild = 2,
        GetChildFields = 3,
        GetChildRoomNumbers = 4,
        ShowChildFieldsData = 5,
        NodeDataObject=6,
        DataSource=10,
        Other = 999
        }
    }
