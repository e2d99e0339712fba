// Stand-in for Revit's API: creating rooms and spaces (Creation.Document.NewRoom / NewSpace). A room or space made
// for a phase alone is unplaced: no level, no boundary (as Revit's unplaced rooms). Each gets the Number and Name
// parameters and the parameters bound to its category.
namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;
    using Autodesk.Revit.DB.Mechanical;

    public partial class Document
    {
        public Room NewRoom(Phase phase)
        {
            return NewSpatial(new Room());
        }

        public Space NewSpace(Phase phase)
        {
            return NewSpatial(new Space());
        }

        private T NewSpatial<T>(T element) where T : SpatialElement
        {
            document.CheckModifiable();
            element.categoryId = element.DefaultCategory;
            element.AddParameter("Number", BuiltInParameter.ROOM_NUMBER, ParameterType.Text, StorageType.String, false);
            element.AddParameter("Name", BuiltInParameter.ROOM_NAME, ParameterType.Text, StorageType.String, false);
            return document.AddElement(element);
        }
    }
}
