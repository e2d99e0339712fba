using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid
{
    /// <summary>
    /// A placed instance with the point it was placed at and its 1-based grid column (XIndex) and
    /// row (YIndex).
    /// </summary>
    public class InsertedElement
    {
        FamilyInstance fi;
        XYZ point;
        int xIndex;
        int yIndex;

        public FamilyInstance Fi
        {
            get { return fi; }
            set { fi = value; }
        }

        public XYZ Point
        {
            get { return point; }
            set { point = value; }
        }

        public int XIndex
        {
            get { return xIndex; }
            set { xIndex = value; }
        }

        public int YIndex
        {
            get { return yIndex; }
            set { yIndex = value; }
        }

        public InsertedElement(FamilyInstance fi, XYZ point, int x, int y)
        {
            this.fi = fi;
            this.point = point;
            xIndex = x;
            yIndex = y;
        }

        /// <summary>
        /// The ids of the placed instances; entries without an instance are left out.
        /// </summary>
        public static List<int> ToElementIds(List<InsertedElement> insertedElements)
        {
            return insertedElements.Where(e => e != null && e.Fi != null).Select(e => e.Fi.Id.IntegerValue).ToList();
        }

        public static List<FamilyInstance> ToFamilyInstances(List<InsertedElement> insertedElements)
        {
            return insertedElements.Where(e => e != null && e.Fi != null).Select(e => e.Fi).ToList();
        }
    }

    public static class InsertedElementExtensions
    {
        public static List<FamilyInstance> ToFamilyInstances(this List<InsertedElement> insertedElements)
        {
            return InsertedElement.ToFamilyInstances(insertedElements);
        }
    }
}
