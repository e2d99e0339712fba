// Stand-in for Revit's API: loading a family file (a model file whose Family and FamilySymbol elements are copied
// into the document) and the document's display unit system (the model file's attribute "units").
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public enum DisplayUnit
    {
        IMPERIAL = 0,
        METRIC = 1,
    }

    public partial class Document
    {
        public DisplayUnit DisplayUnitSystem { get; internal set; }

        /// <summary>Copies the file's family and its types in; false when a family of that name is loaded already.</summary>
        public bool LoadFamily(string fileName, out Family family)
        {
            CheckModifiable();
            family = null;
            XElement root = XElement.Load(fileName);
            XElement familyNode = root.Elements("Element").FirstOrDefault(e => (string)e.Attribute("class") == "Family");
            if (familyNode == null) return false;
            string name = (string)familyNode.Attribute("name");
            if (elements.Values.OfType<Family>().Any(f => f.Name == name)) return false;
            family = (Family)CopyIn(familyNode, new Dictionary<string, string>());
            Dictionary<string, string> ids = new Dictionary<string, string> { { (string)familyNode.Attribute("id"), family.Id.IntegerValue.ToString() } };
            foreach (XElement symbol in root.Elements("Element").Where(e => (string)e.Attribute("class") == "FamilySymbol" && (string)e.Attribute("family") == (string)familyNode.Attribute("id")))
            {
                CopyIn(symbol, ids);
            }
            return true;
        }

        public bool LoadFamily(string fileName)
        {
            Family family;
            return LoadFamily(fileName, out family);
        }

        private Element CopyIn(XElement node, Dictionary<string, string> ids)
        {
            XElement copy = new XElement(node);
            Element e = AddElement(CreateElement((string)copy.Attribute("class")));
            copy.SetAttributeValue("id", e.Id.IntegerValue);
            copy.SetAttributeValue("uniqueId", null);
            string family = (string)copy.Attribute("family");
            if (family != null && ids.ContainsKey(family)) copy.SetAttributeValue("family", ids[family]);
            e.ReadXml(copy);
            return e;
        }
    }
}
