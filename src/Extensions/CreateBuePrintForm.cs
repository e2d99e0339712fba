/*
 * Builds section views that frame each given element of the active document. The OK handler reads
 * the three view toggles and the millimetre margin, then calls CreateBluePrints with the margin
 * converted to API units. For each element, GetExtent finds an extent, which is grown by the
 * margin on every side. CreateView then builds one centred box per chosen view. Results collect in
 * ElementBluePrints, one entry per element that had an extent, for the caller to read after OK.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Extensions
{
    /// <summary>
    /// Creates "blueprint" section views of each element: a front view (looking north), a side
    /// view (looking west) and a view from above, each cut around the element with the chosen
    /// margin. Runs inside the caller's transaction.
    /// </summary>
    public partial class CreateBuePrintForm : Form
    {
        /// <summary>
        /// Elements to draw; entries that are null, hold no element, or belong to another document
        /// than the active one are skipped.
        /// </summary>
        private readonly HashSet<ElementInfoCS> _elements;
        private readonly ExternalCommandData _commandData;

        public CreateBuePrintForm(HashSet<ElementInfoCS> elements, ExternalCommandData commandData)
        {
            InitializeComponent();
            if (!DesignMode)
            {
                Ac.Mui.Localization.SetControlsText(this);
            }
            _elements = elements;
            _commandData = commandData;
            // Created here so the list is empty rather than null after Cancel or when no element
            // qualifies.
            ElementBluePrints = new List<ElementBluePrint>();
        }

        /// <summary>
        /// The views created for each element, after OK.
        /// </summary>
        public List<ElementBluePrint> ElementBluePrints { get; private set; }

        public void CreateBluePrints(bool front, bool side, bool top, double margin)
        {
            Document document = _commandData.Application.ActiveUIDocument.Document;
            foreach (ElementInfoCS info in _elements)
            {
                if (info == null || info.Element == null || info.Element.Document != document)
                {
                    continue;
                }
                XYZ min, max;
                if (!GetExtent(info.Element, out min, out max))
                {
                    continue;
                }
                // Half-extents in world axes plus the margin on each side: an extent from (0,0,0)
                // to (10,4,3) with margin 1 gives center (5,2,1.5) and half (6,3,2.5).
                XYZ center = (min + max) * 0.5;
                XYZ half = (max - min) * 0.5 + new XYZ(margin, margin, margin);
                string name = info.Element.Name + " " + info.Element.Id.IntegerValue;
                BluePrint bluePrint = new BluePrint();
                if (front)
                {
                    // Each call reorders half into the view's own axes (across, up, depth); for
                    // the front view the example (6,3,2.5) becomes (6,2.5,3), since world Z is up
                    // and world Y is depth.
                    bluePrint.ViewFront = CreateView(document, center, XYZ.BasisX, XYZ.BasisZ, -XYZ.BasisY, new XYZ(half.X, half.Z, half.Y), name + " Front");
                }
                if (side)
                {
                    bluePrint.ViewSide = CreateView(document, center, XYZ.BasisY, XYZ.BasisZ, XYZ.BasisX, new XYZ(half.Y, half.Z, half.X), name + " Side");
                }
                if (top)
                {
                    bluePrint.ViewTop = CreateView(document, center, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ, half, name + " Top");
                }
                // An entry is added even when no view was chosen, holding one BluePrint with none
                // of its views set.
                ElementBluePrints.Add(new ElementBluePrint(info.Element, new List<BluePrint> { bluePrint }));
            }
        }

        private static ViewSection CreateView(Document document, XYZ origin, XYZ right, XYZ up, XYZ direction, XYZ half, string name)
        {
            // Each caller passes direction equal to right cross up (X×Z = -Y, Y×Z = X, X×Y = Z),
            // which keeps the box's frame right-handed.
            Transform transform = new Transform(Transform.Identity);
            transform.Origin = origin;
            transform.BasisX = right;
            transform.BasisY = up;
            transform.BasisZ = direction;
            BoundingBoxXYZ box = new BoundingBoxXYZ();
            box.Transform = transform;
            // Min and max mirror each other about the origin, so the box is centred on the
            // element.
            box.Min = -half;
            box.Max = half;
            ViewSection view = document.Create.NewViewSection(box);
            view.Name = name;
            return view;
        }

        /// <summary>
        /// The element's bounding box, else one foot around its location.
        /// </summary>
        private static bool GetExtent(Element element, out XYZ min, out XYZ max)
        {
            // A null view asks for the model extent rather than one tied to a view.
            BoundingBoxXYZ box = element.get_BoundingBox(null);
            if (box != null)
            {
                min = box.Min;
                max = box.Max;
                return true;
            }
            LocationPoint point = element.Location as LocationPoint;
            LocationCurve curve = element.Location as LocationCurve;
            if (point != null)
            {
                min = point.Point - new XYZ(1, 1, 1);
                max = point.Point + new XYZ(1, 1, 1);
                return true;
            }
            if (curve != null)
            {
                XYZ a = curve.Curve.GetEndPoint(0);
                XYZ b = curve.Curve.GetEndPoint(1);
                min = new XYZ(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z));
                // Z max gets one extra unit so a level curve still yields a box with height: ends
                // (0,0,0) and (10,5,0) give (0,0,0) to (10,5,1).
                max = new XYZ(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z) + 1);
                return true;
            }
            min = max = null;
            return false;
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            double margin;
            // The text is parsed with the user's culture; anything unparsable becomes margin 0,
            // framing the bare extent.
            if (!double.TryParse(textBoxMargin.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out margin))
            {
                margin = 0;
            }
            CreateBluePrints(checkBoxFront.Checked, checkBoxSide.Checked, checkBoxTop.Checked,
                MyUnit.CovertToAPI(margin, DisplayUnitType.DUT_MILLIMETERS));
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
