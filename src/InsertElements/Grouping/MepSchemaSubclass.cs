/*
 * Mutable holder for a pair of grid indices, a lock flag, grid and extend info, and a public
 * binding field.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Schemas;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Binding;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.Grouping
{
	public class MepSchemaSubclass
	{
		private bool _locked;
		private VirtualGridInfo _gridInfo;
		private LockedGroupExtendInfo _extendInfo;

		/// <summary>
		/// A plain public field rather than a property, so callers assign it directly; it starts as
		/// null.
		/// </summary>
		public GroupToGroupBinding binding;

		public LockedGroupExtendInfo ExtendInfo
		{
			get
			{
				return _extendInfo;
			}
			set
			{
				_extendInfo = value;
			}
		}

		public VirtualGridInfo GridInfo
		{
			get
			{
				return _gridInfo;
			}
			set
			{
				_gridInfo = value;
			}
		}

		public int XIndex
		{
			get
			{
				return _xIndex;
			}
			set
			{
				_xIndex = value;
			}
		}

		public int YIndex
		{
			get
			{
				return _yIndex;
			}
			set
			{
				_yIndex = value;
			}
		}

		public bool Locked
		{
			get
			{
				return _locked;
			}
			set
			{
				_locked = value;
			}
		}

		/// <summary>
		/// -1 marks an unset index; the parameterless constructor keeps both at -1, while the other
		/// constructor takes any values without checks.
		/// </summary>
		private int _xIndex = -1;
		private int _yIndex = -1;

		public MepSchemaSubclass()
		{
		}

		/// <summary>
		/// Optional arguments default to unlocked with no grid or extend info, so new
		/// MepSchemaSubclass(2, 3) gives XIndex 2, YIndex 3, Locked false and null GridInfo and
		/// ExtendInfo.
		/// </summary>
		public MepSchemaSubclass(int x, int y, bool locked = false, VirtualGridInfo gridInfo = null, LockedGroupExtendInfo extendInfo = null)
		{
			_xIndex = x;
			_yIndex = y;
			_locked = locked;
			_gridInfo = gridInfo;
			_extendInfo = extendInfo;
		}
	}
}
