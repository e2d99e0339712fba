/*
 * Builds a tree of model elements for system balancing. Each node wraps one element with its inlet
 * and outlet connectors, links to its parent and children, and carries flow, velocity and
 * pressure-drop figures that callers set and read. AddChild is the only code that sets a node's
 * parent, so nodes must be attached through it for Parent to be right. Balanced alone is kept on
 * the model, in a parameter of the element, rather than in a field.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations.RuleParameters;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.MEP.SystemElementsWalker;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.MEP.SystemElementsWalker
{
    public class BalancingSystemTreeElement
    {
        private Element e;
        private Connector cOut;
        private Connector cIn;
        private List<BalancingSystemTreeElement> childs;
        private BalancingSystemTreeElement parent;
        private bool optimized;
        private double pressureDrop;
        private double pressureDropB;
        private double totalLineDrop;
        private double flow;
        private double velocity;

        public Connector ConnectorIn
        {
            get { return cIn; }
            set { cIn = value; }
        }

        public Connector ConnectorOut
        {
            get { return cOut; }
            set { cOut = value; }
        }

        public Element Element
        {
            get { return e; }
        }

        public ElementId Id
        {
            get { return e.Id; }
        }

        public BalancingSystemTreeElement Parent
        {
            get { return parent; }
        }

        public List<BalancingSystemTreeElement> Childs
        {
            get { return childs; }
        }


        public BalancingSystemTreeElement(Element e) : this()
        {
            this.e = e;          
        }

        /// <summary>
        /// This creates a node with no element. Id and Balanced read the element, so they work only
        /// on nodes built with one.
        /// </summary>
        public BalancingSystemTreeElement()
        {

            childs = new List<BalancingSystemTreeElement>();
        }

        /// <summary>
        /// The child's parent is set to this node before the child is added. The child is not
        /// removed from any earlier parent's list, and adding the same node twice lists it twice.
        /// </summary>
        public void AddChild(BalancingSystemTreeElement e)
        {
            e.parent = this;
            childs.Add(e);
        }

        /// <summary>
        /// Only the first matching entry is removed, and the child's Parent still points at this
        /// node.
        /// </summary>
        public void RemoveChild(BalancingSystemTreeElement e)
        {
            childs.Remove(e);
        }

        /// <summary>
        /// This flag is held in memory only and is never written to the model.
        /// </summary>
        public bool Optimized
        {
            get { return optimized; }
            set { optimized = value; }
        }

        public bool Balanced
        {
            get {
                // A node counts as balanced only when the parameter exists and holds integer 1; a
                // missing parameter or any other value gives false.
                Parameter p = e.get_Parameter(BalancingGlobalParameters.Balanced_ParameterName);
                if(p!=null &&  p.AsInteger() == 1)
                {
                    return true;
                }
                return false;
            }                
            // True writes 1 and false writes 0, and nothing is written when the
            // parameter is missing; writing needs an open transaction on the model.
            set {
                Parameter p = e.get_Parameter(BalancingGlobalParameters.Balanced_ParameterName);
                if (p!=null)
                {
                    p.Set(value ? 1 : 0);
                }
            }
        }

        public double PressureDrop
        {
            get { return pressureDrop; }
            set { pressureDrop = value; }
        }

        public double PressureDropB
        {
            get { return pressureDropB; }
            set { pressureDropB = value; }
        }

        /// <summary>
        /// This is computed on each read from the two stored drops, so 120 and 30 give 150, and it
        /// follows later changes to either.
        /// </summary>
        public double TotalPressureDrop
        {
            get { return pressureDropB+pressureDrop; }           
        }

        /// <summary>
        /// This value is stored separately and is not derived from this node's drops or its
        /// parent's, so callers must set it themselves.
        /// </summary>
        public double TotalLineDrop
        {
            get { return totalLineDrop; }
            set { totalLineDrop = value; }
        }

        public double Flow
        {
            get { return flow; }
            set { flow = value; }
        }

        public double Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }
    }

}
