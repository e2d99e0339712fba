/*
 * Captures, when constructed, what later code needs to join two walls at a shared point: their
 * ids, whether their wall types differ, their flip state and orientation, whether each location
 * curve is a line, and a unit direction for each wall relative to that point. Every value is read
 * once from the walls, and no reference to the walls is kept, so later edits to them are not
 * reflected here.
 */
using PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Enums;
using Autodesk.Revit.DB;
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.ExplodeWall
{
	public class WallsToConnect
	{
		private WallConnectionType connectionType;

		private bool isLine0;

		private bool isLine1;

		private XYZ wallVector0;

		private XYZ wallVector1;

		private XYZ originalPoint;

		private int wall0Id;

		private int wall1Id;

		private bool different;

		private bool flipped0;

		private bool flipped1;

		private XYZ orientation0;

		private XYZ orientation1;

		public WallsToConnect(Wall wall0, Wall wall1, XYZ originalPoint, WallConnectionType connectionType)
		{
			this.connectionType = connectionType;
			wall0Id = wall0.Id.IntegerValue;
			wall1Id = wall1.Id.IntegerValue;
			// Must be assigned before the GetWallVector calls below, because that method reads
			// this field rather than taking the point as a parameter.
			this.originalPoint = originalPoint;
			different = !wall0.WallType.Id.Equals(wall1.WallType.Id);
			flipped0 = wall0.Flipped;
			flipped1 = wall1.Flipped;
			orientation0 = wall0.Orientation;
			orientation1 = wall1.Orientation;
			wallVector0 = GetWallVector(wall0);
			wallVector1 = GetWallVector(wall1);
			isLine0 = IsLine(wall0);
			isLine1 = IsLine(wall1);
		}

		public WallConnectionType WallConenctionType
		{
			get
			{
				return connectionType;
			}
			set
			{
				connectionType = value;
			}
		}

		public bool IsLine0
		{
			get
			{
				return isLine0;
			}
		}

		public bool IsLine1
		{
			get
			{
				return isLine1;
			}
		}

		public XYZ WallVector0
		{
			get
			{
				return wallVector0;
			}
		}

		public XYZ WallVector1
		{
			get
            {
                return wallVector1;
            }
			set
			{
				wallVector1 = value;
			}
		}

		/// <summary>
		/// The direct cast throws if the wall's location is not a LocationCurve.
		/// </summary>
		private bool IsLine(Wall wall)
		{
			LocationCurve location = (LocationCurve)wall.Location;
			Curve curve = location.Curve;
			if (curve is Line)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// For a straight wall, returns the unit vector from the endpoint farther from
		/// originalPoint toward originalPoint: with ends (0,0,0) and (10,0,0) and the point at
		/// (10,0,0), it gives (1,0,0). For an arc, it takes the points at normalized parameters 0.1
		/// and 0.9 and uses the one nearer the point. Any other curve gives null.
		/// </summary>
		private XYZ GetWallVector(Wall wall)
		{
			LocationCurve location = wall.Location as LocationCurve;
			Curve curve = location.Curve;
			if (curve is Line line)
			{
				if (originalPoint.Subtract(line.get_EndPoint(0)).GetLength() > originalPoint.Subtract(line.get_EndPoint(1)).GetLength())
				{
					return originalPoint.Subtract(line.get_EndPoint(0)).Normalize();
				}
				return originalPoint.Subtract(line.get_EndPoint(1)).Normalize();
			}
			if (curve is Arc arc)
			{
				if (originalPoint.Subtract(arc.Evaluate(0.1, true)).GetLength() < originalPoint.Subtract(arc.Evaluate(0.9, true)).GetLength())
				{
					return originalPoint.Subtract(arc.Evaluate(0.1, true)).Normalize();
				}
				return originalPoint.Subtract(arc.Evaluate(0.9, true)).Normalize();
			}
			return null;
		}

		public XYZ OriginalPoint
		{
			get
			{
				return originalPoint;
			}
		}

		public int Wall0Id
		{
			get
			{
				return wall0Id;
			}
		}

		public int Wall1Id
		{
			get
			{
				return wall1Id;
			}
		}

		public bool Different
		{
			get
			{
				return different;
			}
		}

		public bool Flipped0
		{
			get
			{
				return flipped0;
			}
		}

		public bool Flipped1
		{
			get
			{
				return flipped1;
			}
		}

		public XYZ Orientation0
		{
			get
			{
				return orientation0;
			}
		}

		public XYZ Orientation1
		{
			get
			{
				return orientation1;
			}
		}
	}
}
