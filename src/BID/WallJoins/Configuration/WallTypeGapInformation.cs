/*
 * Holds one wall type's gap settings: its element id as an integer, unique id, type and family
 * names, gap distance and whether joins are allowed. WallTypesXmlInformation identifies entries by
 * TypeName together with TypeFamilyName and gives new ones a gap of 0 with joins allowed.
 */
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Configuration
{
    public class WallTypeGapInformation
    {
        /// <summary>
        /// Integer value of the type's id, taken from ElementId.IntegerValue when the entry is
        /// built from an element.
        /// </summary>
        private int _elementId;
        private string _uniqueId;
        private string _typeName;
        private string _typeFamilyName;
        /// <summary>
        /// Returned by GetGapDistanceForType when a wall's type matches this entry.
        /// </summary>
        private double _gapDistance;
        private bool _allowJoins;
        public bool AllowJoins
        {
            get { return _allowJoins; }
            set { _allowJoins = value; }
        }
        public double GapDistance
        {
            get { return _gapDistance; }
            set { _gapDistance = value; }
        }
        public string TypeFamilyName
        {
            get { return _typeFamilyName; }
            set { _typeFamilyName = value; }
        }
        public string TypeName
        {
            get { return _typeName; }
            set { _typeName = value; }
        }        
        public string UniqueId
        {
            get { return _uniqueId; }
            set { _uniqueId = value; }
        }
        public int ElementId
        {
            get { return _elementId; }
            set { _elementId = value; }
        }
    }
}
