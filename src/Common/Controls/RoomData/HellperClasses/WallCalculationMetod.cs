/*
 * Three wall calculation methods numbered from 1: Room, LessWall and CeilingHeight.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.RoomData.HellperClasses
    {
    public enum WallCalculationMetod
        {
        Room = 1,
        LessWall = 2,
        CeilingHeight = 3
        }
    }
