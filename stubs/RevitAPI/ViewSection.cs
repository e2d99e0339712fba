// Stand-in for Revit's API: section views (the older API's Document.Create.NewViewSection).
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// A section view: its crop box's transform gives the view's origin and directions (BasisZ looks
    /// into the view), Min and Max its extent in those directions. The model file keeps the box as
    /// a "CropBox" node.
    /// </summary>
    public class ViewSection : View
    {
        private BoundingBoxXYZ cropBox = new BoundingBoxXYZ();

        protected internal ViewSection()
        {
            viewType = ViewType.Section;
        }

        public BoundingBoxXYZ CropBox
        {
            get { return Copy(cropBox); }
            set { CheckModifiable(); cropBox = Copy(value); }
        }

        public XYZ Origin { get { return cropBox.Transform.Origin; } }
        public XYZ ViewDirection { get { return cropBox.Transform.BasisZ; } }
        public XYZ UpDirection { get { return cropBox.Transform.BasisY; } }

        private static BoundingBoxXYZ Copy(BoundingBoxXYZ box)
        {
            return new BoundingBoxXYZ { Min = box.Min, Max = box.Max, Transform = new Transform(box.Transform), Enabled = box.Enabled };
        }

        internal override void ReadXml(XElement x)
        {
            base.ReadXml(x);
            viewType = ViewType.Section;
            XElement b = x.Element("CropBox");
            cropBox = new BoundingBoxXYZ();
            if (b != null)
            {
                Transform t = new Transform(Transform.Identity);
                t.Origin = ReadXyz(b, "o");
                t.BasisX = ReadXyz(b, "bx");
                t.BasisY = ReadXyz(b, "by");
                t.BasisZ = ReadXyz(b, "bz");
                cropBox.Transform = t;
                cropBox.Min = ReadXyz(b, "min");
                cropBox.Max = ReadXyz(b, "max");
            }
        }

        internal override XElement WriteXml()
        {
            XElement x = base.WriteXml();
            XElement b = new XElement("CropBox");
            AddXyz(b, cropBox.Transform.Origin, "o");
            AddXyz(b, cropBox.Transform.BasisX, "bx");
            AddXyz(b, cropBox.Transform.BasisY, "by");
            AddXyz(b, cropBox.Transform.BasisZ, "bz");
            AddXyz(b, cropBox.Min, "min");
            AddXyz(b, cropBox.Max, "max");
            x.Add(b);
            return x;
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Document
    {
        /// <summary>
        /// A section view looking along the box transform's BasisZ; the box's directions must be
        /// perpendicular unit vectors.
        /// </summary>
        public ViewSection NewViewSection(BoundingBoxXYZ box)
        {
            Transform t = box.Transform;
            if (System.Math.Abs(t.BasisX.DotProduct(t.BasisY)) > 1e-6 || System.Math.Abs(t.BasisX.DotProduct(t.BasisZ)) > 1e-6
                || System.Math.Abs(t.BasisY.DotProduct(t.BasisZ)) > 1e-6)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The box's directions are not perpendicular.");
            }
            ViewSection view = document.AddElement(new ViewSection());
            view.CropBox = box;
            view.Name = "Section " + view.Id.IntegerValue;
            return view;
        }
    }
}
