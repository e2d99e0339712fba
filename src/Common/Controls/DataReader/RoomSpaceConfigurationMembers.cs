/*
 * Carries a limit offset, a base offset and a default height as public doubles. The three-argument
 * constructor assigns them in that order, and the parameterless one leaves all three at zero.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader
{
    public class RoomSpaceConfigurationMembers
    {
        public double LimitOffset;
        public double BaseOffset;
        public double DefaultHeight;

        public RoomSpaceConfigurationMembers() { }
        public RoomSpaceConfigurationMembers(double limitOffset, double baseOffset, double defaulHeight)
        {
            this.LimitOffset = limitOffset;
            this.BaseOffset = baseOffset;
            this.DefaultHeight = defaulHeight;
        }
    }
}
