// Stand-in for Revit's API: ElementId.
namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        public static readonly ElementId InvalidElementId = new ElementId(-1);

        public ElementId(int id)
        {
            IntegerValue = id;
        }

        public ElementId(BuiltInCategory category) : this((int)category) { }

        public ElementId(BuiltInParameter parameter) : this((int)parameter) { }

        public int IntegerValue { get; private set; }

        public override bool Equals(object obj)
        {
            ElementId other = obj as ElementId;
            return !ReferenceEquals(other, null) && other.IntegerValue == IntegerValue;
        }

        public override int GetHashCode()
        {
            return IntegerValue;
        }

        public override string ToString()
        {
            return IntegerValue.ToString();
        }

        public static bool operator ==(ElementId a, ElementId b)
        {
            if (ReferenceEquals(a, null)) return ReferenceEquals(b, null);
            return a.Equals(b);
        }

        public static bool operator !=(ElementId a, ElementId b)
        {
            return !(a == b);
        }
    }
}
