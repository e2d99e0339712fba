// Stand-in for Revit's API: the application, which opens model files, and the creation factories.
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public enum LanguageType
    {
        English_USA = 0,
        Russian = 10,
    }

    public partial class Application
    {
        internal readonly List<Document> documents = new List<Document>();

        internal Application()
        {
            Create = new Autodesk.Revit.Creation.Application();
        }

        public Autodesk.Revit.Creation.Application Create { get; private set; }
        /// <summary>
        /// A fixed text in this stub, unlike Revit, where VersionName gives the running product's
        /// version name.
        /// </summary>
        public string VersionName { get { return "Revit stand-in"; } }
        public string Product { get { return "Revit stand-in"; } }
        /// <summary>
        /// Always English_USA in this stub, unlike Revit, where Language reports the language the
        /// running session uses.
        /// </summary>
        public LanguageType Language { get { return LanguageType.English_USA; } }
        public AddInId ActiveAddInId { get; internal set; }

        public Document OpenDocumentFile(string path)
        {
            Document doc = Document.Load(this, path);
            documents.Add(doc);
            return doc;
        }
    }
}

namespace Autodesk.Revit.DB
{
    public class DocumentSet : APIObject, System.Collections.IEnumerable
    {
        private readonly List<Document> items;

        internal DocumentSet(List<Document> items)
        {
            this.items = items;
        }

        public int Size { get { return items.Count; } }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class AddInId
    {
        public AddInId(System.Guid guid)
        {
            Guid = guid;
        }

        public System.Guid Guid { get; private set; }

        public System.Guid GetGUID()
        {
            return Guid;
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Application
    {
        internal Application() { }

        public Options NewGeometryOptions()
        {
            return new Options();
        }

        public Line NewLineBound(XYZ start, XYZ end)
        {
            return Line.CreateBound(start, end);
        }

        public Line NewLine(XYZ start, XYZ end, bool bound)
        {
            return bound ? Line.CreateBound(start, end) : Line.CreateUnbound(start, end - start);
        }

        public Arc NewArc(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            return Arc.Create(end0, end1, pointOnArc);
        }

        public CategorySet NewCategorySet()
        {
            return new CategorySet();
        }
    }

    public class ItemFactoryBase
    {
        internal readonly Autodesk.Revit.DB.Document document;

        internal ItemFactoryBase(Autodesk.Revit.DB.Document document)
        {
            this.document = document;
        }
    }

    public partial class Document : ItemFactoryBase
    {
        internal Document(Autodesk.Revit.DB.Document document) : base(document) { }
    }
}
