/*
 * Finds elements by id, their type element, and the space or room an element stands in, and lets
 * the user pick one element. The spatial lookups chain: the ElementInfoCS overload tries the
 * info's own spatial element first, then falls back to the element overload, which tries a space
 * before a room; the one-argument overload keeps the room search to the element's own document.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    public static class MyElement
    {
        public static Element GetElement(Document document, int id)
        {
            return document.GetElement(new ElementId(id));
        }

        public static Element GetObjectTypeAsElement(Element element)
        {
            return ElementInfoCS.GetObjectTypeAsElement(element);
        }

        public static SpatialElement GetSpatialElement(this Element element)
        {
            return GetSpatialElement(element, true);
        }

        /// <summary>
        /// The space the element stands in, else its room; with sameProject false the rooms of the
        /// linked documents count too.
        /// </summary>
        public static SpatialElement GetSpatialElement(this Element element, bool sameProject)
        {
            // With sameProject true only the element's own document is searched for a room.
            List<Document> documents = sameProject ? new List<Document> { element.Document } : DocumentManager.GetAllDocuments(element.Document);
            return (SpatialElement)ElementInfoCS.GetSpace(element, null) ?? ElementInfoCS.GetRoom(element, documents);
        }

        public static SpatialElement GetSpatialElement(ElementInfoCS elementInfo, bool sameProject)
        {
            // The element is looked up only when the info gives no spatial element.
            return elementInfo.GetSpatialElement() ?? GetSpatialElement(elementInfo.Element, sameProject);
        }

        /// <summary>
        /// Asks the user to pick one element; a cancelled pick gives null.
        /// </summary>
        public static Element PickOne(UIDocument uiDocument)
        {
            try
            {
                Reference reference = uiDocument.Selection.PickObject(ObjectType.Element);
                return uiDocument.Document.GetElement(reference.ElementId);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // PickObject throws this when the user cancels the pick, so callers get null
                // instead of an exception.
                return null;
            }
        }
    }
}
