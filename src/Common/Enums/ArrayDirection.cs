/*
 * Array directions, with Undefined as the default 0, then HorizontalRight and VerticalDown.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Enums
    {
    public enum ArrayDirection
        {
        Undefined,
        HorizontalRight,
        VerticalDown
        }
    }
