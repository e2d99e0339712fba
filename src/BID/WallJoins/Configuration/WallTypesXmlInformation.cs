/*
 * Keeps a list of per-wall-type gap settings and answers lookups for walls. Entries are identified
 * by type name plus family name: AddUpdateType with a settings object overwrites the matching
 * entry's fields in place or appends, while the element overload appends a default entry only when
 * none matches and returns the entry found. GetGapDistanceForType and GetIfUnjoinIsAllowed look up
 * a wall's type and fall back to the given default distance or to true. Lookups, comparisons and
 * element reads catch their exceptions and answer null, false or the default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using System.Xml.Serialization;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Configuration
{
    public class WallTypesXmlInformation
    {
        /// <summary>
        /// AllowJoins value for every entry created from an element.
        /// </summary>
        private const bool _defaultIfUnjoinAllowed = true;
        /// <summary>
        /// Public, so it can be replaced or set to null from outside; both adding methods recreate
        /// it when null.
        /// </summary>
        public List<WallTypeGapInformation> _wallTypes;

        public WallTypesXmlInformation()
        { 
            _wallTypes = new List<WallTypeGapInformation>();
        }

        /// <summary>
        /// Matches on type name alone, so when two families share a type name the entry earliest in
        /// the list wins; if an entry with a null TypeName is met before a match, the comparison
        /// throws, which is caught and gives null.
        /// </summary>
        public WallTypeGapInformation GetTypeInformation(string typeName)
        {
            if (_wallTypes != null)
            {
                WallTypeGapInformation w = null;
                try
                {
                    w = _wallTypes.Where(x => x.TypeName.Equals(typeName)).FirstOrDefault();
                }
                catch
                { 
                }
                return w;
            }
            return null;
        }
        /// <summary>
        /// Both names must be equal with ordinary case-sensitive string equality.
        /// </summary>
        public WallTypeGapInformation GetTypeInformation(string typeName, string familyName)
        {
            if (_wallTypes != null)
            {
                WallTypeGapInformation w = null;
                try
                {
                    w = _wallTypes.Where(x => x.TypeName.Equals(typeName) && x.TypeFamilyName.Equals(familyName)).FirstOrDefault();
                }
                catch
                { 
                }
                return w;
            }
            return null;
        }
        /// <summary>
        /// Update copies into the existing object, so references already handed out, such as by the
        /// element overload, see the new values.
        /// </summary>
        public void AddUpdateType(WallTypeGapInformation gapInfo)
        {
            if (_wallTypes != null)
            {
                if (IsInList(gapInfo))
                {
                    var oldInfo = GetTypeInformation(gapInfo.TypeName, gapInfo.TypeFamilyName);
                    Update(gapInfo, oldInfo);
                }
                else
                {
                    _wallTypes.Add(gapInfo);
                }
            }
            else
            {
                _wallTypes = new List<WallTypeGapInformation>()
                {
                    gapInfo
                };
            }
        }
        /// <summary>
        /// Returns the existing entry unchanged when the element's type and family names match one,
        /// otherwise a new default entry; returns null when the element lacks either name
        /// parameter.
        /// </summary>
        public WallTypeGapInformation AddUpdateType(Autodesk.Revit.DB.Element e)
        {
            if (_wallTypes != null)
            {
                Autodesk.Revit.DB.Parameter typeName = e.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_TYPE_NAME);
                Autodesk.Revit.DB.Parameter typeFamilyName = e.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_FAMILY_NAME);

                if (typeName != null && typeFamilyName != null)
                {
                    var gapInfo = GetTypeInformation(typeName.AsString(), typeFamilyName.AsString());
                    if (gapInfo == null)
                    {
                        gapInfo = FromElement(e);
                        _wallTypes.Add(gapInfo);
                    }
                    return gapInfo;
                }
                return null;
            }
            else
            {
                // With no list, the entry is built without the parameter check above.
                WallTypeGapInformation gapInfo = FromElement(e);
                _wallTypes = new List<WallTypeGapInformation>()
                {
                    gapInfo
                };
                return gapInfo;
            }
        }
        /// <summary>
        /// Fields are filled in order, so if reading a name parameter throws, the earlier fields
        /// keep their values and the names stay null; the partly filled object is still returned.
        /// </summary>
        private WallTypeGapInformation FromElement(Autodesk.Revit.DB.Element e)
        {
            WallTypeGapInformation info = new WallTypeGapInformation();
            try
            {
                info.AllowJoins = _defaultIfUnjoinAllowed;
                info.ElementId = e.Id.IntegerValue;
                info.UniqueId = e.UniqueId;
                info.GapDistance = 0;
                info.TypeName = e.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_TYPE_NAME).AsString();
                info.TypeFamilyName = e.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_FAMILY_NAME).AsString();
            }
            catch
            { 
            }
            return info;
        }
        /// <summary>
        /// Copies all six fields, names included, from newInfo onto oldInfo.
        /// </summary>
        private void Update(WallTypeGapInformation newInfo, WallTypeGapInformation oldInfo)
        {
            oldInfo.AllowJoins = newInfo.AllowJoins;
            oldInfo.ElementId = newInfo.ElementId;
            oldInfo.GapDistance = newInfo.GapDistance;
            oldInfo.TypeFamilyName = newInfo.TypeFamilyName;
            oldInfo.TypeName = newInfo.TypeName;
            oldInfo.UniqueId = newInfo.UniqueId;
        }
        public bool IsInList(WallTypeGapInformation gapInfo)
        { 
            if(gapInfo!=null && _wallTypes!=null)
            {
                try
                {
                    return _wallTypes.Any(x => x.TypeName.Equals(gapInfo.TypeName) && x.TypeFamilyName.Equals(gapInfo.TypeFamilyName));
                }
                catch
                {
                }
            }
            return false;
        }

        /// <summary>
        /// The key is WallType.Name with the type's family name parameter; no entry or any
        /// exception gives defaultGapDistance, e.g. an unlisted type with default 0.5 returns 0.5.
        /// </summary>
        internal double GetGapDistanceForType(Autodesk.Revit.DB.Wall wall, double defaultGapDistance = 0)
        {
            if (wall != null && wall.WallType != null)
            {
                try
                {
                    var gapInfo = GetTypeInformation(wall.WallType.Name, wall.WallType.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_FAMILY_NAME).AsString());
                    if (gapInfo != null)
                    {
                        return gapInfo.GapDistance;
                    }
                }
                catch
                { 
                }                
            }
            return defaultGapDistance;
        }

        /// <summary>
        /// Answers true when the wall or its type is null, no entry matches, or the lookup throws;
        /// only a matching entry can answer false.
        /// </summary>
        internal bool GetIfUnjoinIsAllowed(Autodesk.Revit.DB.Wall wall)
        {
            if (wall != null && wall.WallType != null)
            {
                try
                {
                    var gapInfo = GetTypeInformation(wall.WallType.Name, wall.WallType.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_FAMILY_NAME).AsString());
                    if (gapInfo != null)
                    {
                        return gapInfo.AllowJoins;
                    }
                }
                catch
                {
                }                
            }
            return true;
        }
    }
}
