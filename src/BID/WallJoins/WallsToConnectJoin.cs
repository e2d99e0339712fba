/*
 * Records a pair of walls that meet at a point: the connection type, optional T-joint walls, end
 * types, and values read from both walls at construction, namely their ids, whether their types
 * differ, flipped state, orientation, whether the location curve is a line and a direction vector
 * toward the meeting point. One constructor takes integer ends and leaves both end types Invalid.
 * The other takes WallEndType values and, for T-type joins, turns Invalid ends into Midlle.
 * IsConnectionEqualTo matches a pair by ids in either order.
 */
using System;
using Autodesk.Revit.DB;


using PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Enums;
using Autodesk.Revit.DB.Structure;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins
{
	/// <summary>
	/// Informacja o potencjalnym lub wykonanym połączeniu dwóch ścian
	/// </summary>
	public class WallsToConnectJoin
	{
		#region editable properties & fields
		public WallConnectionType connectionType;
		public Wall TTypeJoinsTo;
		public Wall TTypeJoiner;

		private bool isLine0;
		private bool isLine1;

		/// <summary>
		/// Built by GetWallVector: a unit vector pointing from a point on the wall toward
		/// originalPoint.
		/// </summary>
		private XYZ wallVector0;
		private XYZ wallVector1;
		private XYZ originalPoint;

		private int wall0Id;
		private int wall1Id;

		/// <summary>
		/// True when the two walls have different wall type ids.
		/// </summary>
		private bool different;

		private bool flipped0;
		private bool flipped1;
		private XYZ orientation0;
		private XYZ orientation1;

		/// <summary>
		/// Order does not matter: a join built from walls 5 and 7 also matches (7, 5).
		/// </summary>
		public bool IsConnectionEqualTo(Wall w0, Wall w1)
		{
			if (
				Wall0Id == w0.Id.IntegerValue && Wall1Id == w1.Id.IntegerValue ||
				Wall1Id == w0.Id.IntegerValue && Wall0Id == w1.Id.IntegerValue
				)
			{
				return true;
			}
			return false;
		}


		/// <summary>
		/// Stays Invalid when the integer-end constructor is used.
		/// </summary>
		public WallEndType Wall0EndType = WallEndType.Invalid;
		public WallEndType Wall1EndType = WallEndType.Invalid;




		#endregion
		#region constructors
		public WallsToConnectJoin(Wall wall0, Wall wall1, int wall0End, int wall1End, XYZ originalPoint, WallConnectionType connectionType, Wall TTypeJoinsTo = null,Wall TTypeJoiner = null)
		{
			this.connectionType = connectionType;
			this.TTypeJoinsTo = TTypeJoinsTo;
			this.TTypeJoiner = TTypeJoiner;
			Wall0 = wall0;
			Wall1 = wall1;
			this.wall0Id = wall0.Id.IntegerValue;
			this.wall1Id = wall1.Id.IntegerValue;
			this.originalPoint = originalPoint;
			this.different = wall0.WallType.Id != wall1.WallType.Id;
			this.flipped0 = wall0.Flipped;
			this.flipped1 = wall1.Flipped;
			this.orientation0 = wall0.Orientation;
			this.orientation1 = wall1.Orientation;
			// GetWallVector reads the originalPoint field, so that field must be assigned before
			// these calls.
			this.wallVector0 = GetWallVector(wall0);
			this.wallVector1 = GetWallVector(wall1);

			this.isLine0 = IsLine(wall0);
			this.isLine1 = IsLine(wall1);
		}

		public WallsToConnectJoin(Wall wall0, Wall wall1, 
			WallEndType wall0EndType,WallEndType wall1EndType, 
			XYZ originalPoint, WallConnectionType connectionType, Wall TTypeJoinsTo = null, Wall TTypeJoiner = null)
		{
			this.connectionType = connectionType;
			this.TTypeJoinsTo = TTypeJoinsTo;
			this.TTypeJoiner = TTypeJoiner;
			Wall0 = wall0;
			Wall1 = wall1;
			Wall0EndType = wall0EndType;
			Wall1EndType = wall1EndType;

			// Only T-type joins fill Invalid ends with Midlle; other types keep whatever values
			// were passed.
			if (connectionType == WallConnectionType.TType)
			{
				if (wall0EndType == WallEndType.Invalid)
				{
					Wall0EndType = WallEndType.Midlle;
				}

				if (wall1EndType == WallEndType.Invalid)
				{
					Wall1EndType = WallEndType.Midlle;
				}
			}
			

			this.wall0Id = wall0.Id.IntegerValue;
			this.wall1Id = wall1.Id.IntegerValue;
			this.originalPoint = originalPoint;
			this.different = wall0.WallType.Id != wall1.WallType.Id;
			this.flipped0 = wall0.Flipped;
			this.flipped1 = wall1.Flipped;
			this.orientation0 = wall0.Orientation;
			this.orientation1 = wall1.Orientation;
			this.wallVector0 = GetWallVector(wall0);
			this.wallVector1 = GetWallVector(wall1);

			this.isLine0 = IsLine(wall0);
			this.isLine1 = IsLine(wall1);
		}
		#endregion
		#region Private methods

		public Wall Wall0 { get; set; }
		public Wall Wall1 { get; set; }

		public bool IsLine0 { get { return isLine0; } }
		public bool IsLine1 { get { return isLine1; } }

		public XYZ WallVector0 { get { return wallVector0; } }
		/// <summary>
		/// Unlike WallVector0, this vector can be replaced after construction.
		/// </summary>
		public XYZ WallVector1 { get { return wallVector1; } set { wallVector1 = value; } }
		private bool IsLine(Wall wall)
		{
			// The explicit cast throws when the wall's Location is not a LocationCurve.
			LocationCurve lc = (LocationCurve)wall.Location;
			Curve curve = lc.Curve;

			if (curve is Line)
			{
				return true;
			}

			return false;
		}

		private XYZ GetWallVector(Wall wall)
		{
			LocationCurve lc = (LocationCurve)wall.Location;
			Curve curve = lc.Curve;

			if (curve is Line)
			{
				// Uses the endpoint farther from originalPoint; for a line (0,0,0)-(10,0,0) and
				// point (10,0,0) the result is (1,0,0).
				if ((originalPoint - curve.get_EndPoint(0)).GetLength() > (originalPoint - curve.get_EndPoint(1)).GetLength())
				{
					return (originalPoint - curve.get_EndPoint(0)).Normalize();
				}
				else
				{
					return (originalPoint - curve.get_EndPoint(1)).Normalize();
				}

			}
			if (curve is Arc)
			{
				Arc arc = (Arc)curve;
				// Arcs sample normalized parameters 0.1 and 0.9 and take the sample nearer to
				// originalPoint, the reverse of the line case.
				if ((originalPoint - arc.Evaluate(0.1, true)).GetLength() < (originalPoint - arc.Evaluate(0.9, true)).GetLength())
				{
					return (originalPoint - arc.Evaluate(0.1, true)).Normalize();

				}
				else
				{
					return (originalPoint - arc.Evaluate(0.9, true)).Normalize();
				}
			}

			// Null for any location curve that is neither a Line nor an Arc.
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
		#endregion







	}
}
