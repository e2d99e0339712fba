// Stand-in for Revit's API: reinforcement bars and their shapes (Rebar.RebarShape), as elements of the model.
namespace Autodesk.Revit.DB.Structure
{
    public class RebarShape : ElementType
    {
        protected internal RebarShape() { }
    }

    public class Rebar : Element
    {
        protected internal Rebar() { }

        /// <summary>The shape element named by the "Shape" parameter (an element id), or null.</summary>
        public RebarShape RebarShape
        {
            get
            {
                Parameter p = get_Parameter("Shape");
                return p == null || p.StorageType != StorageType.ElementId || Document == null ? null : Document.GetElement(p.AsElementId()) as RebarShape;
            }
        }
    }
}
