// Stand-in for Revit's API: a moved wall keeps its end joins: the straight walls joined end to end with it
// stretch so that their joined ends move with it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class LocationCurve
    {
        /// <summary>What moves the joined ends of the other walls once this wall has been moved by the translation.</summary>
        internal Action JoinedEndsFollowing(XYZ translation)
        {
            List<Action> moves = new List<Action>();
            Wall wall = owner as Wall;
            if (wall == null) return () => { };
            for (int end = 0; end < 2; end++)
            {
                if (wall.joinDisallowed.Contains(end)) continue;
                XYZ point = curve.GetEndPoint(end);
                foreach (Wall other in get_ElementsAtJoin(end).Cast<Element>().OfType<Wall>().Where(w => w != wall))
                {
                    LocationCurve lc = other.Location as LocationCurve;
                    if (lc == null || !(lc.curve is Line)) continue;
                    for (int i = 0; i < 2; i++)
                    {
                        XYZ p = lc.curve.GetEndPoint(i);
                        if (new XYZ(p.X - point.X, p.Y - point.Y, 0).GetLength() >= JoinTolerance || other.joinDisallowed.Contains(i)) continue;
                        int moved = i;
                        LocationCurve target = lc;
                        moves.Add(() =>
                        {
                            XYZ start = target.curve.GetEndPoint(0), stop = target.curve.GetEndPoint(1);
                            target.Curve = moved == 0 ? Line.CreateBound(start + translation, stop) : Line.CreateBound(start, stop + translation);
                        });
                    }
                }
            }
            return () => moves.ForEach(m => m());
        }
    }
}
