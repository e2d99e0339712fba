using System;
using System.Collections.Generic;
using System.Globalization;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader
{
    /// <summary>
    /// One line of a data file: its comma-separated values looked up by column name.
    /// </summary>
    public class FamilyDataRow
    {
        private string[] values;
        private Dictionary<string, int> parameterIndex;

        public FamilyDataRow(string[] values, Dictionary<string, int> parameterIndex)
        {
            this.values = values;
            this.parameterIndex = parameterIndex;
        }

        /// <summary>The trimmed value of the column; empty when the line has no such column.</summary>
        public string this[string columnName]
        {
            get
            {
                int index;
                if (parameterIndex.TryGetValue(columnName, out index) && index < values.Length)
                {
                    return values[index].Trim();
                }
                return string.Empty;
            }
        }

        /// <summary>The value as a number (an empty value is 0); a decimal comma or point are both read.</summary>
        public double GetAsDouble(string columnName)
        {
            string value = this[columnName];
            if (value.Length == 0)
            {
                return 0;
            }
            return double.Parse(value.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>"1" (or "true") is true, anything else false.</summary>
        public bool GetAsBool(string columnName)
        {
            string value = this[columnName].ToLower();
            return value == "1" || value == "true";
        }
    }
}
