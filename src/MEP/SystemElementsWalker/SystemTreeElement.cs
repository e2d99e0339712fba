/*
 * Builds a tree over the elements of an MEP system, where each node wraps one Revit element with
 * its in and out connectors. Each node holds flow, velocity and pressure-drop values that the
 * caller sets, and AddChild maintains the parent and child links. The Balanced flag is stored on
 * the element through a parameter, not in this object. CollectElements flattens the subtree into a
 * list of ElementInfoCS.
 */
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.MEP.SystemElementsWalker
{
	public class SystemTreeElement
	{
		private Element e;

		private Connector cOut;

		private Connector cIn;

		private PipeFixtureInformation pipeFixtureInformation;

		private bool optimized;

		private List<SystemTreeElement> childs;

		private SystemTreeElement parent;

		private double pressureDrop;

		private double pressureDropB;

		private double totalLineDrop;

		private double flow;

		private double velocity;

		public bool Optimized
		{
			get
			{
				return optimized;
			}
			set
			{
				optimized = value;
			}
		}

		public PipeFixtureInformation PipeFixtureInformation
		{
			get
			{
				return pipeFixtureInformation;
			}
			set
			{
				pipeFixtureInformation = value;
			}
		}

		public bool Balanced
		{
			get
			{
				// Reads the parameter as an integer, and only 1 counts as balanced. A missing
				// parameter reads as false, and writes to it are ignored.
				Parameter parameter = e.get_Parameter(SystemGlobalParameters.Balanced_ParameterName);
				if (parameter != null)
				{
					int num = parameter.AsInteger();
					return num == 1;
				}
				return false;
			}
			set
			{
				Parameter parameter = e.get_Parameter(SystemGlobalParameters.Balanced_ParameterName);
				if (parameter != null)
				{
					parameter.Set((value == true) ? 1 : 0);
				}
			}
		}

		public Connector ConnectorIn
		{
			get
			{
				return cIn;
			}
			set
			{
				cIn = value;
			}
		}

		public Connector ConnectorOut
		{
			get
			{
				return cOut;
			}
			set
			{
				cOut = value;
			}
		}

		public Element Element
		{
			get
			{
				return e;
			}
		}

		public ElementId Id
		{
			get
			{
				return e.Id;
			}
		}

		public SystemTreeElement Parent
		{
			get
			{
				return parent;
			}
		}

		public List<SystemTreeElement> Childs
		{
			get
			{
				return childs;
			}
		}

		public double PressureDrop
		{
			get
			{
				return pressureDrop;
			}
			set
			{
				pressureDrop = value;
			}
		}

		public double PressureDropB
		{
			get
			{
				return pressureDropB;
			}
			set
			{
				pressureDropB = value;
			}
		}

		public double TotalPressureDrop
		{
			get
			{
				// Sum of the two stored drops; neither drop is computed in this class.
				return pressureDropB + pressureDrop;
			}
		}

		public double TotalLineDrop
		{
			get
			{
				return totalLineDrop;
			}
			set
			{
				totalLineDrop = value;
			}
		}

		public double Flow
		{
			get
			{
				return flow;
			}
			set
			{
				flow = value;
			}
		}

		public double Velocity
		{
			get
			{
				return velocity;
			}
			set
			{
				velocity = value;
			}
		}

		public SystemTreeElement(Element e)
			: this()
		{
			this.e = e;
			Parameter parameter = e.get_Parameter(BuiltInParameter.RBS_VELOCITY);
			if (parameter != null)
			{
				velocity = parameter.AsDouble();
			}
		}

		public SystemTreeElement()
		{
			optimized = false;
			childs = new List<SystemTreeElement>();
		}

		/// <summary>
		/// Sets the child's parent link as well as adding it; adding through Childs directly would
		/// leave the child's Parent unset.
		/// </summary>
		public void AddChild(SystemTreeElement e)
		{
			e.parent = this;
			childs.Add(e);
		}

		public void RemoveChild(SystemTreeElement e)
		{
			childs.Remove(e);
		}

		/// <summary>
		/// Walks depth-first, adding a parent before its children. A call without the second
		/// argument starts at this node. Nodes without an element, such as those made by the
		/// parameterless constructor, are skipped, but their children are still visited.
		/// </summary>
		public void CollectElements(ref List<ElementInfoCS> elements, SystemTreeElement systemTreeElement = null)
		{
			if (systemTreeElement == null)
			{
				systemTreeElement = this;
			}
			if (systemTreeElement.Element != null)
			{
				elements.Add(new ElementInfoCS(systemTreeElement.Element));
			}
			foreach (SystemTreeElement child in systemTreeElement.Childs)
			{
				CollectElements(ref elements, child);
			}
		}
	}
}
