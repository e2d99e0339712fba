/*
 * Eight compass directions, numbered counterclockwise from N = 0, plus INVALID = 8.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands
    {
    public enum Orientation
        {
        N = 0,
        NW = 1,
        W = 2,
        SW = 3,
        S = 4,
        SE = 5,
        E = 6,
        NE = 7,
        INVALID = 8
        }
    }
