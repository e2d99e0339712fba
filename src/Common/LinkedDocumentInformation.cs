/*
 * Holds a Revit document together with an instance, and keeps the document's title as read when
 * the object is built. GetElement looks up elements in the held document by unique id through
 * ElementInfoCS.GetElement.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    public class LinkedDocumentInformation
    {
        public LinkedDocumentInformation(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.Instance instance)
        {
            this.document = document;
            this.instance = instance;
            // The title is read once here, so assigning a different document later, or renaming
            // the document, leaves documentTitle unchanged.
            this.documentTitle = document.Title;
        }

        public Autodesk.Revit.DB.Element GetElement(string uid)
        {
            return ElementInfoCS.GetElement(document, uid);
        }

        public string documentTitle
        {
            get;
            set;
        }
        public Autodesk.Revit.DB.Document document
        {
            get;
            set;
        }

        public Autodesk.Revit.DB.Instance instance
        {
            get;
            set;
        }
    }
}
