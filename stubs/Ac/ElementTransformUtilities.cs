// Stand-in for the maker's library Ac.Gui.Forms.ElementTransformUtilities: moves an element by a vector.
using Autodesk.Revit.DB;

namespace Ac.Gui.Forms
{
    public static class ElementTransformUtilities
    {
        /// <summary>Moves the element's location by the translation (needs an open transaction); regenerates the document when asked.</summary>
        public static bool MoveElement(Element element, XYZ translation, bool regenerate)
        {
            if (element == null || element.Location == null || translation == null)
            {
                return false;
            }
            bool moved = element.Location.Move(translation);
            if (moved && regenerate)
            {
                element.Document.Regenerate();
            }
            return moved;
        }
    }
}
