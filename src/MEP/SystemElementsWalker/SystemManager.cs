using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.MEP.SystemElementsWalker
{
	/// <summary>
	/// Builds the tree of the elements connected to a picked MEP curve, walking away from it through
	/// the connectors: in the flow direction of the walk (Out for supply, In for return) and through
	/// bidirectional connectors. Each element is taken once, so loops end.
	/// </summary>
	public class SystemManager
	{
		private ExternalCommandData _commandData;

		/// <summary>
		/// Elements already in the tree, by id.
		/// </summary>
		private HashSet<int> _visited = new HashSet<int>();

		/// <summary>
		/// When false, the nodes also get their pressure drops (PD: the element's own, LPD: the sum
		/// from the root down to the node).
		/// </summary>
		private bool _elementsOnly;

		public SystemManager()
		{
		}

		public SystemManager(ExternalCommandData commandData)
		{
			_commandData = commandData;
		}

		/// <summary>
		/// The tree from the element in the walk direction: every connector that leads that way, or
		/// is bidirectional, is followed.
		/// </summary>
		public SystemTreeElement BuildLineTree(Element element, TreeWalkDirection.Direction direction, bool elementsOnly)
		{
			TreeWalkDirection walk = new TreeWalkDirection(direction);
			_visited = new HashSet<int>();
			_elementsOnly = elementsOnly;
			SystemTreeElement root = new SystemTreeElement(element);
			_visited.Add(element.Id.IntegerValue);
			SetDrops(root);
			foreach (Connector connector in GetConnectors(element))
			{
				if (connector.Direction == walk.GetFlowOut() || connector.Direction == FlowDirectionType.Bidirectional)
				{
					Follow(root, connector, walk);
				}
			}
			return root;
		}

		/// <summary>
		/// The tree from the element through the given connector of it; further on, every connector
		/// but the one an element is reached through is followed.
		/// </summary>
		public SystemTreeElement BuildLineTree(Element element, Connector startConnector, bool elementsOnly)
		{
			_visited = new HashSet<int>();
			_elementsOnly = elementsOnly;
			SystemTreeElement root = new SystemTreeElement(element);
			_visited.Add(element.Id.IntegerValue);
			SetDrops(root);
			Follow(root, startConnector, null);
			return root;
		}

		/// <summary>
		/// Adds the elements joined at the connector of the node's element as its children, and
		/// walks on from each.
		/// </summary>
		private void Follow(SystemTreeElement node, Connector connector, TreeWalkDirection walk)
		{
			node.ConnectorOut = connector;
			foreach (Connector joined in connector.AllRefs)
			{
				Element next = joined.Owner;
				if (next == null || _visited.Contains(next.Id.IntegerValue) || next is MEPSystem)
				{
					continue;
				}
				_visited.Add(next.Id.IntegerValue);
				SystemTreeElement child = new SystemTreeElement(next);
				child.ConnectorIn = joined;
				node.AddChild(child);
				SetDrops(child);
				foreach (Connector onward in GetConnectors(next))
				{
					if (onward.Origin.IsAlmostEqualTo(joined.Origin))
					{
						continue;
					}
					if (walk == null || onward.Direction == walk.GetFlowOut() || onward.Direction == FlowDirectionType.Bidirectional)
					{
						Follow(child, onward, walk);
					}
				}
			}
		}

		private void SetDrops(SystemTreeElement node)
		{
			if (_elementsOnly)
			{
				return;
			}
			double drop = 0;
			Parameter parameter = node.Element.get_Parameter(SystemGlobalParameters.PressureDrop_ParameterName);
			if (parameter != null && parameter.StorageType == StorageType.Double)
			{
				drop = parameter.AsDouble();
			}
			else
			{
				foreach (Connector connector in GetConnectors(node.Element))
				{
					drop += connector.PressureDrop;
				}
			}
			node.PressureDrop = drop;
			node.TotalLineDrop = drop + (node.Parent != null ? node.Parent.TotalLineDrop : 0);
		}

		/// <summary>
		/// The connectors of a MEP curve or of a family instance's MEP model; none for other
		/// elements.
		/// </summary>
		private static List<Connector> GetConnectors(Element element)
		{
			List<Connector> connectors = new List<Connector>();
			ConnectorManager manager = null;
			if (element is MEPCurve)
			{
				manager = ((MEPCurve)element).ConnectorManager;
			}
			else if (element is FamilyInstance && ((FamilyInstance)element).MEPModel != null)
			{
				manager = ((FamilyInstance)element).MEPModel.ConnectorManager;
			}
			if (manager != null)
			{
				foreach (Connector connector in manager.Connectors)
				{
					connectors.Add(connector);
				}
			}
			return connectors;
		}
	}
}
