// Stand-in for Revit's API: the project's units (the older API's ProjectUnit element and its format options).
// The project is metric unless the model file's ProjectUnit element says otherwise with
// <Format unitType="UT_Length" units="DUT_METERS" /> children.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public class FormatOptions
    {
        internal FormatOptions(UnitType unitType, DisplayUnitType units)
        {
            UnitType = unitType;
            Units = units;
        }

        internal UnitType UnitType { get; private set; }

        public DisplayUnitType Units { get; set; }

        /// <summary>The step values are rounded to: 1 for whole millimetres and watts, else 0.01.</summary>
        public double Accuracy
        {
            get { return Units == DisplayUnitType.DUT_MILLIMETERS || Units == DisplayUnitType.DUT_WATTS ? 1 : 0.01; }
        }

        /// <summary>The unit type's name as the units dialog shows it ("Length", "HVAC Velocity").</summary>
        public string Name
        {
            get { return UnitType.ToString().Substring(3).Replace('_', ' '); }
        }
    }

    public class ProjectUnit : Element
    {
        private static readonly Dictionary<UnitType, DisplayUnitType> Metric = new Dictionary<UnitType, DisplayUnitType>
        {
            { UnitType.UT_Length, DisplayUnitType.DUT_MILLIMETERS },
            { UnitType.UT_Area, DisplayUnitType.DUT_SQUARE_METERS },
            { UnitType.UT_Volume, DisplayUnitType.DUT_CUBIC_METERS },
            { UnitType.UT_Angle, DisplayUnitType.DUT_DECIMAL_DEGREES },
            { UnitType.UT_HVAC_Velocity, DisplayUnitType.DUT_METERS_PER_SECOND },
            { UnitType.UT_Piping_Pressure, DisplayUnitType.DUT_PASCALS },
            { UnitType.UT_HVAC_Pressure, DisplayUnitType.DUT_PASCALS },
            { UnitType.UT_HVAC_Temperature, DisplayUnitType.DUT_CELSIUS },
            { UnitType.UT_HVAC_Airflow, DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR },
            { UnitType.UT_HVAC_Power, DisplayUnitType.DUT_WATTS },
            { UnitType.UT_Mass_Density, DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER },
            { UnitType.UT_Force, DisplayUnitType.DUT_NEWTONS },
        };

        internal Dictionary<UnitType, DisplayUnitType> formats = new Dictionary<UnitType, DisplayUnitType>(Metric);

        protected internal ProjectUnit() { }

        /// <summary>A copy of the format of a unit type.</summary>
        public FormatOptions get_FormatOptions(UnitType unitType)
        {
            DisplayUnitType u;
            return new FormatOptions(unitType, formats.TryGetValue(unitType, out u) ? u : DisplayUnitType.DUT_GENERAL);
        }

        internal override void ReadXml(XElement x)
        {
            base.ReadXml(x);
            formats = new Dictionary<UnitType, DisplayUnitType>(Metric);
            foreach (XElement f in x.Elements("Format"))
            {
                formats[(UnitType)System.Enum.Parse(typeof(UnitType), (string)f.Attribute("unitType"))] = (DisplayUnitType)System.Enum.Parse(typeof(DisplayUnitType), (string)f.Attribute("units"));
            }
        }

        internal override XElement WriteXml()
        {
            XElement x = base.WriteXml();
            foreach (KeyValuePair<UnitType, DisplayUnitType> f in formats.Where(p => !Metric.ContainsKey(p.Key) || Metric[p.Key] != p.Value))
            {
                x.Add(new XElement("Format", new XAttribute("unitType", f.Key), new XAttribute("units", f.Value)));
            }
            return x;
        }
    }

    public partial class Document
    {
        /// <summary>The model's ProjectUnit element; a model without one gets one, as every Revit project has it.</summary>
        public ProjectUnit ProjectUnit
        {
            get
            {
                ProjectUnit u = elements.Values.OfType<ProjectUnit>().FirstOrDefault();
                if (u != null) return u;
                u = new ProjectUnit { Document = this, Id = new ElementId(nextId++), UniqueId = System.Guid.NewGuid().ToString() };
                elements[u.Id.IntegerValue] = u;
                return u;
            }
        }
    }
}
