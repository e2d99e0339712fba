/*
 * Pairs a wall's element id, kept as a plain int rather than an ElementId, with a wall end type;
 * GetWall turns the int back into an ElementId to look the wall up in whichever document is
 * passed.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Enums;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins
{
    public class IdWallEndType
    {
        public int IdInt;
        public WallEndType EndType;

        public IdWallEndType()
        {
        }

        public IdWallEndType(ElementId id, WallEndType endType)
        {
            this.IdInt = id.IntegerValue;
            this.EndType = endType;
        }

        public Wall GetWall(Document doc)
        {
            return WallUtilities.GetWall(new ElementId(IdInt), doc);
        }
    }

}
