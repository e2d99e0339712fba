using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    /// <summary>
    /// What is needed to place a replacement element where an old one stood: its id and planned type
    /// name, its size (project units), base offset, insertion point, a temporary line across it, the
    /// host, its flips and orientations, its rotation and its old type.
    /// </summary>
    public class ElementInsertionInfo
    {
        public ElementId Id { get; set; }
        public string Name { get; set; }
        public double Length { get; set; }
        public double Heigth { get; set; }
        public double BaseOffset { get; set; }
        public XYZ InsertionPoint { get; set; }
        public XYZ TempLinePoint1 { get; set; }
        public XYZ TempLinePoint2 { get; set; }
        public Element Host { get; set; }
        public bool FacingFliped { get; set; }
        public bool HandFliped { get; set; }
        public XYZ Direction { get; set; }
        public double Rotation { get; set; }
        public XYZ HandOrientation { get; set; }
        public FamilySymbol FamilyFS { get; set; }
    }
}
