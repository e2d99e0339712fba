using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid
{
    /// <summary>
    /// Places elements at grid points by the hosting of their family: on a level, or on a face of a
    /// ceiling, floor or roof above or below the point.
    /// </summary>
    public interface IElementInsertion
    {
        void AddFace(Document doc, XYZ[,] coords, FamilySymbol fs, ref List<InsertedElement> insertedElements, bool ceilingBottomFace, Level l = null);

        void AddFaceSingle(Document doc, FamilySymbol fs, List<InsertedElement> insertedElements, bool ceilingBottomFace, Document document, XYZ p, XYZ p1, int x, int y, Level l = null, FilteredElementCollector fc = null);

        void AddNone(Document doc, XYZ[,] coords, FamilySymbol fs, ref List<InsertedElement> insertedElements, Level l = null);

        InsertedElement AddNoneSingle(Document doc, XYZ p, FamilySymbol fs, int x, int y, Level l = null);

        void AddCeilingSingle(Document doc, FamilySymbol fs, List<InsertedElement> insertedElements, bool ceilingBottomFace, Document document, XYZ p, XYZ p1, int x, int y, Level l = null, Outline outLine = null);

        void AddFloorSingle(Document doc, FamilySymbol fs, List<InsertedElement> insertedElements, bool ceilingBottomFace, Document document, XYZ p, XYZ p1, int x, int y, Level l = null, Outline outLine = null);

        void AddRoofSingle(Document doc, FamilySymbol fs, List<InsertedElement> insertedElements, bool ceilingBottomFace, Document document, XYZ p, XYZ p1, int x, int y, Level l = null, Outline outLine = null);
    }
}
