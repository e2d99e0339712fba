using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Microsoft.VisualBasic;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations.ParameterDefinitions
{
    /// <summary>
    /// One parameter of the definition XML: its name, type, group, the categories it is bound to,
    /// and a value (in the units ValueDUT) for the elements of those categories.
    /// </summary>
    public class ParameterDefinition
    {
        [XmlAttribute]
        public string Name;

        [XmlAttribute]
        public ParameterType ParameterType = ParameterType.Text;

        [XmlAttribute]
        public BuiltInParameterGroup ParameterGroup = BuiltInParameterGroup.PG_DATA;

        [XmlAttribute]
        public string Value;

        [XmlAttribute]
        public DisplayUnitType ValueDUT = DisplayUnitType.DUT_GENERAL;

        public List<Category> Categories = new List<Category>();

        /// <summary>
        /// True when an element of one of the definition's categories carries the parameter as a
        /// project (not shared) parameter, False when it is shared, UseDefault when no such element
        /// carries it.
        /// </summary>
        public TriState IsProjectParameter(Document document, string name)
        {
            foreach (Category category in Categories)
            {
                foreach (Element element in new FilteredElementCollector(document).OfCategory(category.Id).WhereElementIsNotElementType())
                {
                    Parameter parameter = element.LookupParameter(name);
                    if (parameter != null)
                    {
                        return parameter.IsShared ? TriState.False : TriState.True;
                    }
                }
            }
            return TriState.UseDefault;
        }
    }

    /// <summary>A category of a parameter definition, by its built-in id ("OST_Rooms").</summary>
    public class Category
    {
        [XmlAttribute]
        public BuiltInCategory Id;
    }
}
