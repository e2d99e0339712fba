/*
 * Flattens a spatial element's boundary loops into one curve list. Both the space method here and
 * the room method call the shared internal helper, which walks every loop in order and collects
 * each segment's curve.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.MEP.Utilities
{
	public class SpaceUtilities
	{
		/// <summary>
		/// The curves of all boundary loops of the space, loop after loop.
		/// </summary>
		public static List<Curve> GetBoundaryCurveList(Space space, SpatialElementBoundaryOptions options)
		{
			return GetBoundaryCurves(space, options);
		}

		internal static List<Curve> GetBoundaryCurves(SpatialElement spatialElement, SpatialElementBoundaryOptions options)
		{
			List<Curve> curves = new List<Curve>();
			IList<IList<BoundarySegment>> loops = spatialElement.GetBoundarySegments(options);
			// A null loop list gives an empty list, not null, so callers can loop over the result
			// without checking.
			if (loops == null)
			{
				return curves;
			}
			foreach (IList<BoundarySegment> loop in loops)
			{
				foreach (BoundarySegment segment in loop)
				{
					// Null segments, and segments without a curve, are skipped. Order is kept:
					// loops of 4 and 3 segments give 7 curves, the first loop's four coming first.
					if (segment != null && segment.Curve != null)
					{
						curves.Add(segment.Curve);
					}
				}
			}
			return curves;
		}
	}
}
