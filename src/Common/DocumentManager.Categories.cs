using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    public partial class DocumentManager
    {
        /// <summary>
        /// Adds every instance of the category in the documents to the list, with the field groups
        /// asked for read; instances of documents other than the first are read-only.
        /// </summary>
        public static void GetCategoryPartialElementInfoCS(List<Document> documents, Category category,
            ref List<ElementInfoCS> elements, ElementInfoCS.ElementFieldGroups groups)
        {
            if (elements == null)
            {
                elements = new List<ElementInfoCS>();
            }
            if (documents == null || documents.Count == 0 || category == null)
            {
                return;
            }
            foreach (Document document in documents)
            {
                foreach (Element element in new FilteredElementCollector(document).OfCategoryId(category.Id).WhereElementIsNotElementType())
                {
                    ElementInfoCS info = new ElementInfoCS(element, false);
                    info.InitalizeFieldsByGroups(element, documents, document.PathName != documents[0].PathName, groups);
                    elements.Add(info);
                }
            }
        }
    }
}
