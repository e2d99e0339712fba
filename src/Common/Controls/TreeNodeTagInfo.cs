/*
 * Holds the category, family and type ids plus a preview bitmap for a tree node, each readable and
 * replaceable through its property.
 */
using System.Drawing;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    public class TreeNodeTagInfo
    {
        ElementId _categoryId;
        Bitmap _previewImage;
        ElementId _typeId;
        ElementId _familyId;
        
        /// <summary>
        /// This three-argument form leaves FamilyId null until it is set through its property.
        /// </summary>
        public TreeNodeTagInfo(ElementId catId, ElementId typeId, Bitmap image)
        {
            _categoryId = catId;
            _typeId = typeId;
            _previewImage = image;
        }
        public TreeNodeTagInfo(ElementId catId, ElementId famId, ElementId typeId, Bitmap image)
        {
            _categoryId = catId;
            _typeId = typeId;
            _familyId = famId;
            _previewImage = image;
        }

        public ElementId TypeId
        {
            get { return _typeId; }
            set { _typeId = value; }
        }

        public ElementId FamilyId
        {
            get { return _familyId; }
            set { _familyId = value; }
        }

        public Bitmap PreviewImage
        {
            get { return _previewImage; }
            set { _previewImage = value; }
        }

        public ElementId CategoryId
        {
            get { return _categoryId; }
            set { _categoryId = value; }
        }
    }
}
