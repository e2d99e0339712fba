// Stand-in for Revit's API: a grid's name, which no other grid of the document may carry, and its curve kind.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Grid
    {
        public override string Name
        {
            get { return base.Name; }
            set
            {
                if (Document != null && Document.elements.Values.OfType<Grid>().Any(g => g != this && g.Name == value))
                {
                    throw new Autodesk.Revit.Exceptions.ArgumentException("The name \"" + value + "\" is already in use by another grid.");
                }
                base.Name = value;
            }
        }

        public bool IsCurved
        {
            get { return !(Curve is Line); }
        }
    }
}
