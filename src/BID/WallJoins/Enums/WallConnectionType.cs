/*
 * Names two wall connection kinds, EndToEnd and TType, numbered 0 and 1.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Enums
    {
    public enum WallConnectionType
        {
        EndToEnd,
        TType
        }
    }
