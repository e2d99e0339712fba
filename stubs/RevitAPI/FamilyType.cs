// Stand-in for Revit's API: a type of the family being edited in the family editor.
namespace Autodesk.Revit.DB
{
    public class FamilyType : APIObject
    {
        public string Name { get; set; }
    }
}
