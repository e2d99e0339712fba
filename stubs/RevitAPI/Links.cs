// Stand-in for Revit's API: linked models. A RevitLinkInstance names its model file with the attribute "path"
// (relative to the host model's folder); the linked document is opened once, on first use.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public class RevitLinkType : ElementType
    {
        protected internal RevitLinkType() { }

        internal override BuiltInCategory DefaultCategory { get { return BuiltInCategory.OST_RvtLinks; } }
    }

    public class RevitLinkInstance : Instance
    {
        internal string path;

        protected internal RevitLinkInstance() { }

        internal override BuiltInCategory DefaultCategory { get { return BuiltInCategory.OST_RvtLinks; } }

        public Document GetLinkDocument()
        {
            if (string.IsNullOrEmpty(path)) return null;
            string full = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Document.PathName) ?? "", path));
            Document linked = Document.Application.documents.FirstOrDefault(d => d.PathName == full);
            // Revit returns null for a link that is not loaded; this stub instead opens the file
            // on first call and keeps it among the application's documents.
            if (linked == null && File.Exists(full))
            {
                linked = Document.Load(Document.Application, full);
                linked.IsLinked = true;
                Document.Application.documents.Add(linked);
            }
            return linked;
        }

        internal override void ReadXml(XElement x)
        {
            base.ReadXml(x);
            path = (string)x.Attribute("path");
        }

        internal override XElement WriteXml()
        {
            XElement x = base.WriteXml();
            if (path != null) x.Add(new XAttribute("path", path));
            return x;
        }
    }

    public partial class Document
    {
        public bool IsLinked { get; internal set; }
    }
}
