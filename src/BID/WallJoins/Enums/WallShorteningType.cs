/*
 * Ways of changing a wall's ends. The first three are explicitly numbered 0 to 2, and the last two
 * continue at 3 and 4.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Enums
    {
    public enum WallShorteningType
        {
        AtStartPoint = 0,
        AtEndPoint = 1,
        AtBothEnds = 2,
        ShorthenOneEnd,
        LenthenOneEnd
        }
    }
