/*
 * Collects the host document and the documents linked into it, and finds one of them by element or
 * by title. GetLinkedDocumentsInformation walks the host's link instances and keeps one entry per
 * loaded linked document. The other list methods build on it, and the GetAll ones put the host
 * first, with no link instance, so index 0 is always the host. Small helpers look up a category by
 * id and regenerate a document, optionally refreshing the active view.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    /// <summary>
    /// The host document and the documents linked into it.
    /// </summary>
    public partial class DocumentManager
    {
        public static List<LinkedDocumentInformation> GetLinkedDocumentsInformation(Document document)
        {
            List<LinkedDocumentInformation> linked = new List<LinkedDocumentInformation>();
            foreach (RevitLinkInstance instance in new FilteredElementCollector(document).OfClass(typeof(RevitLinkInstance)))
            {
                Document linkedDocument = instance.GetLinkDocument();
                // An unloaded link has no document, so it is skipped. Several instances of the
                // same link yield one entry, holding the first instance found.
                if (linkedDocument != null && linked.All(l => l.document != linkedDocument))
                {
                    linked.Add(new LinkedDocumentInformation(linkedDocument, instance));
                }
            }
            return linked;
        }

        public static List<Document> GetLinkedDocuments(Document document)
        {
            return GetLinkedDocumentsInformation(document).Select(l => l.document).ToList();
        }

        /// <summary>
        /// The document first, then its linked documents.
        /// </summary>
        public static List<Document> GetAllDocuments(Document document)
        {
            List<Document> documents = new List<Document> { document };
            documents.AddRange(GetLinkedDocuments(document));
            return documents;
        }

        /// <summary>
        /// The document (with no link instance) first, then its linked documents.
        /// </summary>
        public static List<LinkedDocumentInformation> GetAllDocumentsInformation(Document document)
        {
            // The host has no link instance, so null is passed. Callers such as
            // GetCategoryPartialElementInfoCS rely on the host being first and treat other
            // documents as read-only.
            List<LinkedDocumentInformation> documents = new List<LinkedDocumentInformation> { new LinkedDocumentInformation(document, null) };
            documents.AddRange(GetLinkedDocumentsInformation(document));
            return documents;
        }

        public static LinkedDocumentInformation GetLinkedDocument(List<LinkedDocumentInformation> documents, Element element)
        {
            // Returns null when the element belongs to none of the listed documents.
            return documents.FirstOrDefault(l => l.document == element.Document);
        }

        public static LinkedDocumentInformation GetLinkedDocument(List<LinkedDocumentInformation> documents, string documentTitle)
        {
            return documents.FirstOrDefault(l => l.documentTitle == documentTitle);
        }

        public static bool IsActiveUIDocument(UIApplication application, Document document)
        {
            return application.ActiveUIDocument != null && application.ActiveUIDocument.Document == document;
        }

        public static Category GetCategory(Document document, int categoryId)
        {
            // Matches on the integer id value and returns null when no category in the document
            // has it.
            return document.Settings.Categories.Cast<Category>().FirstOrDefault(c => c.Id.IntegerValue == categoryId);
        }

        public static void RegenerateDocument(Document document)
        {
            document.Regenerate();
        }

        public static void RegenerateWithRefreshActiveView(Document document)
        {
            // Regenerates first so the refreshed view shows the updated model.
            document.Regenerate();
            new UIDocument(document).RefreshActiveView();
        }

        public static void RegenerateWithRefreshActiveView(ExternalCommandData commandData)
        {
            RegenerateWithRefreshActiveView(commandData.Application.ActiveUIDocument.Document);
        }
    }
}
