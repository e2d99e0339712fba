// Stand-in for Revit's API: polyloops and the energy analysis model's openings. The model (built by
// EnergyAnalysisDetailModel.Create, kept out of the document's elements) has one opening per door or window
// hosted by a wall: a rectangle in the wall's direction, centred on the instance's point, from the point's
// height up; its width and height are the first of WINDOW_WIDTH, FAMILY_WIDTH_PARAM, GENERIC_WIDTH (and the
// HEIGHT ones) that the instance or its type has.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Builds the energy model's openings from wall-hosted doors and windows, each a Polyloop
    /// rectangle sized by the first width and height parameter found on the instance or its symbol.
    /// Unlike Revit's model, which also holds analytical spaces and surfaces, this stub has
    /// openings only.
    /// </summary>
    public class Polyloop : APIObject
    {
        private readonly List<XYZ> points;

        internal Polyloop(IEnumerable<XYZ> points)
        {
            this.points = points.ToList();
        }

        public IList<XYZ> GetPoints()
        {
            return points.ToList();
        }

        /// <summary>The area of the closed loop (Newell's method, for a planar loop in any direction).</summary>
        public double ComputeArea()
        {
            XYZ n = XYZ.Zero;
            for (int i = 0; i < points.Count; i++) n = n + points[i].CrossProduct(points[(i + 1) % points.Count]);
            return n.GetLength() / 2;
        }
    }

    public class LinkElementId
    {
        internal LinkElementId(ElementId hostElementId)
        {
            HostElementId = hostElementId;
            LinkInstanceId = ElementId.InvalidElementId;
            LinkedElementId = ElementId.InvalidElementId;
        }

        public ElementId HostElementId { get; private set; }
        public ElementId LinkInstanceId { get; private set; }
        public ElementId LinkedElementId { get; private set; }
    }
}

namespace Autodesk.Revit.DB.Analysis
{
    public class EnergyAnalysisDetailModelOptions
    {
        public bool IncludeShadingSurfaces { get; set; }
        public bool SimplifyCurtainSystems { get; set; }
    }

    public class EnergyAnalysisOpening : Element
    {
        private readonly Polyloop polyloop;

        internal EnergyAnalysisOpening(Document document, ElementId origin, Polyloop polyloop, double width, double height)
        {
            Document = document;
            Id = ElementId.InvalidElementId;
            OriginatingElementId = new LinkElementId(origin);
            this.polyloop = polyloop;
            Width = width;
            Height = height;
        }

        public LinkElementId OriginatingElementId { get; private set; }
        public double Width { get; private set; }
        public double Height { get; private set; }

        public Polyloop GetPolyloop()
        {
            return polyloop;
        }
    }

    public partial class EnergyAnalysisDetailModel : Element
    {
        private readonly List<EnergyAnalysisOpening> openings = new List<EnergyAnalysisOpening>();

        private EnergyAnalysisDetailModel(Document document)
        {
            Document = document;
            Id = ElementId.InvalidElementId;
        }

        /// <summary>
        /// The options argument is ignored here, unlike Revit, where settings such as shading
        /// surfaces and curtain system simplification change the model built.
        /// </summary>
        public static EnergyAnalysisDetailModel Create(Document document, EnergyAnalysisDetailModelOptions options)
        {
            document.CheckModifiable();
            EnergyAnalysisDetailModel model = new EnergyAnalysisDetailModel(document);
            foreach (FamilyInstance f in document.elements.Values.OfType<FamilyInstance>())
            {
                if (f.categoryId != BuiltInCategory.OST_Doors && f.categoryId != BuiltInCategory.OST_Windows) continue;
                LocationCurve wallLine = f.Host is Wall ? f.Host.Location as LocationCurve : null;
                LocationPoint lp = f.Location as LocationPoint;
                double width = Size(f, BuiltInParameter.WINDOW_WIDTH, BuiltInParameter.FAMILY_WIDTH_PARAM, BuiltInParameter.GENERIC_WIDTH);
                double height = Size(f, BuiltInParameter.WINDOW_HEIGHT, BuiltInParameter.FAMILY_HEIGHT_PARAM, BuiltInParameter.GENERIC_HEIGHT);
                if (wallLine == null || lp == null || width <= 0 || height <= 0) continue;
                XYZ along = Tangent(wallLine.Curve, lp.Point) * (width / 2);
                XYZ up = XYZ.BasisZ * height;
                XYZ a = lp.Point - along, b = lp.Point + along;
                model.openings.Add(new EnergyAnalysisOpening(document, f.Id, new Polyloop(new[] { a, b, b + up, a + up }), width, height));
            }
            return model;
        }

        public IList<EnergyAnalysisOpening> GetAnalyticalOpenings()
        {
            return openings.ToList();
        }

        private static double Size(FamilyInstance f, params BuiltInParameter[] ids)
        {
            foreach (Element e in new Element[] { f, f.Symbol })
            {
                if (e == null) continue;
                foreach (BuiltInParameter id in ids)
                {
                    Parameter p = e.get_Parameter(id);
                    if (p != null && p.HasValue && p.StorageType == StorageType.Double) return p.AsDouble();
                }
            }
            return 0;
        }

        /// <summary>The curve's horizontal unit direction at the point of the curve nearest to the given one.</summary>
        private static XYZ Tangent(Curve c, XYZ point)
        {
            const int n = 64;
            int best = 0;
            for (int i = 1; i <= n; i++)
            {
                if (c.Evaluate(i / (double)n, true).DistanceTo(point) < c.Evaluate(best / (double)n, true).DistanceTo(point)) best = i;
            }
            XYZ d = c.Evaluate(Math.Min(best + 1, n) / (double)n, true) - c.Evaluate(Math.Max(best - 1, 0) / (double)n, true);
            return new XYZ(d.X, d.Y, 0).Normalize();
        }
    }
}
