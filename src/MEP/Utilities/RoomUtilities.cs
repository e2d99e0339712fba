using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.MEP.Utilities
{
	public class RoomUtilities
	{
		/// <summary>
		/// The curves of all boundary loops of the room, loop after loop.
		/// </summary>
		public static List<Curve> GetBoundaryCurveList(Room room, SpatialElementBoundaryOptions options)
		{
			return SpaceUtilities.GetBoundaryCurves(room, options);
		}
	}
}
