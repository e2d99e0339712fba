/*
 * Pairs one Revit element with a list of BluePrint view sets, both held as plain settable
 * properties with no checks.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    public class ElementBluePrint
    {
        private List<BluePrint> _bluePrints;
        private Element _element;

        public List<BluePrint> BluePrints
        {
            get{ return _bluePrints;} 
            set{ _bluePrints = value;}
        }

        public Element Element
        {
            get { return _element; }
            set { _element = value; }
        }

        /// <summary>
        /// Leaves both the element and the list null.
        /// </summary>
        public ElementBluePrint()
        {          
        }

        /// <summary>
        /// Keeps the list reference passed in, so later changes to that list show through
        /// BluePrints.
        /// </summary>
        public ElementBluePrint(Element elem, List<BluePrint> bluePrints)
        {
            this.Element = elem;
            this.BluePrints = bluePrints;
        }
    }
}
