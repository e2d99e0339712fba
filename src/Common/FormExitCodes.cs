/*
 * Exit codes for forms. Undefined is 0 and the others have fixed, non-contiguous values, so a
 * code's number stays the same if members are reordered.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
    {
    public enum FormExitCodes
        {
        Undefined = 0,
        Action1 = 1,
        RefreshData = 10,
        AdjustView = 99,
        MaleConnection= 11,
        FemaleConnection=12,
        AllowJoinCustom=20,
        DisallowJoinCustom=21,
        ChangeGapDistance=22,
        DecomposeWall=30,
        PickElement=40
        }
    }
