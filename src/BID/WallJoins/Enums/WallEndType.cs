/*
 * Marks a wall position: Start 0, End 1, Midlle 2, or Invalid -1.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Enums
    {
    public enum WallEndType
        {
        Invalid = -1,
        Start = 0,
        End = 1,
        Midlle = 2
        }
    }
