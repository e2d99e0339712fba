// Stand-in for Revit's API: pipe placeholders (Pipe.CreatePlaceholder, PlumbingUtils.ConnectPipePlaceholders...)
// and pipe types.
// - A placeholder is a pipe whose model node has placeholder="1"; it connects only to the elements listed in its
//   joined="id id" attribute (and to those listing it), at the ends that coincide.
// - Joining at a tee or cross needs the connectors (or placeholders) to meet at one point; a placeholder that
//   runs through that point is split there into two placeholders first.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB.Plumbing;

namespace Autodesk.Revit.DB
{
    public partial class MEPCurve
    {
        internal bool isPlaceholder;
        internal HashSet<int> joined = new HashSet<int>();

        internal void ReadPlaceholder(XElement x)
        {
            isPlaceholder = (string)x.Attribute("placeholder") == "1";
            string ids = (string)x.Attribute("joined") ?? "";
            joined = new HashSet<int>(ids.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries).Select(int.Parse));
        }

        internal void WritePlaceholder(XElement x)
        {
            if (isPlaceholder) x.Add(new XAttribute("placeholder", "1"));
            if (joined.Count > 0) x.Add(new XAttribute("joined", string.Join(" ", joined.OrderBy(i => i).Select(i => i.ToString(CultureInfo.InvariantCulture)))));
        }

        /// <summary>Whether coinciding connectors of the two elements are connected.</summary>
        internal static bool Joinable(Element a, Element b)
        {
            MEPCurve ca = a as MEPCurve, cb = b as MEPCurve;
            bool placeholders = (ca != null && ca.isPlaceholder) || (cb != null && cb.isPlaceholder);
            if (!placeholders) return true;
            return (ca != null && ca.joined.Contains(b.Id.IntegerValue)) || (cb != null && cb.joined.Contains(a.Id.IntegerValue));
        }

        internal Line Line
        {
            get { LocationCurve lc = Location as LocationCurve; return lc == null ? null : lc.Curve as Line; }
        }
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class PipeType : ElementType
    {
        protected internal PipeType() { }
    }

    public partial class Pipe
    {
        public bool IsPlaceholder { get { return isPlaceholder; } }

        public PipeType PipeType { get { return Document.GetElement(typeId) as PipeType; } }

        /// <summary>A new placeholder of the type on the level, from startPoint to endPoint.</summary>
        public static Pipe CreatePlaceholder(Document document, ElementId pipeTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            document.CheckModifiable();
            if (!(document.GetElement(pipeTypeId) is PipeType) || !(document.GetElement(levelId) is Level) || startPoint.IsAlmostEqualTo(endPoint))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("A pipe type, a level and two different points are needed.");
            }
            // Revit's Pipe.CreatePlaceholder also takes a piping system type id as its second
            // argument; this stub has no such argument and gives the placeholder no system.
            Pipe pipe = new Pipe { categoryId = BuiltInCategory.OST_PipeCurves, typeId = pipeTypeId, levelId = levelId, isPlaceholder = true };
            pipe.Location = new LocationCurve(pipe, Line.CreateBound(startPoint, endPoint));
            document.AddElement(pipe);
            pipe.AddParameter(LabelUtils.GetLabelFor(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM), BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, ParameterType.Length, StorageType.Double, false).Load(0.0);
            return pipe;
        }

        /// <summary>Cuts the placeholder at the point and returns the new placeholder beyond it.</summary>
        internal Pipe SplitAt(XYZ point)
        {
            Line line = Line;
            XElement x = WriteXml();
            Pipe rest = new Pipe();
            rest.Document = Document;
            rest.ReadXml(x);
            rest.UniqueId = null;
            rest.joined = new HashSet<int>();
            Document.AddElement(rest);
            rest.Location = new LocationCurve(rest, Line.CreateBound(point, line.GetEndPoint(1)));
            Location = new LocationCurve(this, Line.CreateBound(line.GetEndPoint(0), point));
            return rest;
        }
    }

    public static class PlumbingUtils
    {
        public static bool ConnectPipePlaceholdersAtTee(Document document, Connector connector1, Connector connector2, Connector connector3)
        {
            return Join(document, new[] { connector1, connector2, connector3 });
        }

        public static bool ConnectPipePlaceholdersAtCross(Document document, Connector connector1, Connector connector2, Connector connector3, Connector connector4)
        {
            return Join(document, new[] { connector1, connector2, connector3, connector4 });
        }

        /// <summary>The three placeholders meet where two of them end; the one running through is split there.</summary>
        public static bool ConnectPipePlaceholdersAtCross(Document document, ElementId placeholder1Id, ElementId placeholder2Id, ElementId placeholder3Id)
        {
            return JoinAtCrossing(document, new[] { placeholder1Id, placeholder2Id, placeholder3Id });
        }

        /// <summary>The two placeholders cross each other; both are split at the crossing.</summary>
        public static bool ConnectPipePlaceholdersAtCross(Document document, ElementId placeholder1Id, ElementId placeholder2Id)
        {
            return JoinAtCrossing(document, new[] { placeholder1Id, placeholder2Id });
        }

        private static bool Join(Document document, Connector[] connectors)
        {
            document.CheckModifiable();
            List<Pipe> pipes = connectors.Select(c => c == null ? null : c.Owner as Pipe).ToList();
            if (pipes.Any(p => p == null || !p.IsPlaceholder) || pipes.Select(p => p.Id.IntegerValue).Distinct().Count() != pipes.Count) return false;
            if (connectors.Any(c => !c.Origin.IsAlmostEqualTo(connectors[0].Origin, Connector.Tolerance))) return false;
            foreach (Pipe a in pipes)
            {
                foreach (Pipe b in pipes)
                {
                    if (a != b) a.joined.Add(b.Id.IntegerValue);
                }
            }
            return true;
        }

        private static bool JoinAtCrossing(Document document, ElementId[] ids)
        {
            document.CheckModifiable();
            List<Pipe> pipes = ids.Select(id => document.GetElement(id) as Pipe).ToList();
            if (pipes.Any(p => p == null || !p.IsPlaceholder || p.Line == null)) return false;
            XYZ point = Crossing(pipes);
            if (point == null) return false;
            List<Pipe> ends = new List<Pipe>(), through = new List<Pipe>();
            foreach (Pipe p in pipes)
            {
                Line l = p.Line;
                if (l.GetEndPoint(0).IsAlmostEqualTo(point, 1e-6) || l.GetEndPoint(1).IsAlmostEqualTo(point, 1e-6)) ends.Add(p);
                else if (l.Project(point) != null && l.Project(point).Distance < 1e-6) through.Add(p);
                else return false;
            }
            if (ends.Count + 2 * through.Count != 4) return false;
            List<Pipe> pieces = new List<Pipe>(ends);
            foreach (Pipe p in through)
            {
                pieces.Add(p);
                pieces.Add(p.SplitAt(point));
            }
            return Join(document, pieces.Select(p => p.GetConnectors().First(c => c.Origin.IsAlmostEqualTo(point, 1e-6))).ToArray());
        }

        /// <summary>A point where two of the placeholders' lines meet, or null.</summary>
        private static XYZ Crossing(List<Pipe> pipes)
        {
            foreach (Pipe a in pipes)
            {
                foreach (Pipe b in pipes)
                {
                    if (a == b) continue;
                    XYZ pa = a.Line.GetEndPoint(0), da = a.Line.Direction, pb = b.Line.GetEndPoint(0), db = b.Line.Direction;
                    XYZ n = da.CrossProduct(db);
                    if (n.GetLength() < 1e-9) continue;
                    double t = (pb - pa).CrossProduct(db).DotProduct(n) / n.DotProduct(n);
                    XYZ p = pa + da * t;
                    if (b.Line.Project(p) != null && b.Line.Project(p).Distance < 1e-6 && a.Line.Project(p).Distance < 1e-6) return p;
                }
            }
            return null;
        }
    }
}
