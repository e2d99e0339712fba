/*
 * Holds a column's name, its unit type name and its units as three public strings, set field by
 * field or through the three-argument constructor.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    public class ColumnInfo
    {
        public string ColumnName;
        public string UnitTypeName;
        public string Units;

        public ColumnInfo() { }
        public ColumnInfo(string columnName, string unitTypeName, string units)
        {
            this.ColumnName = columnName;
            this.UnitTypeName = unitTypeName;
            this.Units = units;
        }
    }
}
