using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark
{
        /// <summary>
        /// The part of SortMarkCommon that the swing direction needs, built while SortMarkCommon.cs
        /// is out of the build (it needs the Sort Mark configuration); one copy is built.
        /// </summary>
        public class SortMarkCommon
        {
                /// <summary>
                /// Collects every instance of the given category in the document, leaving element
                /// types out. The category must not be null, since its Id is read.
                /// </summary>
                public static List<Element> GetElementsByCategory(Document doc, Category category)
                {
                        FilteredElementCollector collector = new FilteredElementCollector(doc);

                        List<Element> result = collector.OfCategoryId(category.Id).WhereElementIsNotElementType().ToElements() as List<Element>;

                        return result;
                }
        }
}
