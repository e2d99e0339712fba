using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.MEP.Utilities
{
	public class MEPSystemUtilities
	{
		/// <summary>
		/// For each curve in turn, its connector at the point (within 0.001 ft), so the list keeps
		/// the curves' order. Curves without a connector there add nothing.
		/// </summary>
		public static List<Connector> GetConnectorsAtPoint(List<MEPCurve> curves, XYZ point)
		{
			List<Connector> connectors = new List<Connector>();
			foreach (MEPCurve curve in curves)
			{
				if (curve == null || curve.ConnectorManager == null)
				{
					continue;
				}
				foreach (Connector connector in curve.ConnectorManager.Connectors)
				{
					if (connector.Origin.DistanceTo(point) < 0.001)
					{
						connectors.Add(connector);
						break;
					}
				}
			}
			return connectors;
		}
	}
}
