/*
 * Holds one rule parameter in a form XmlSerializer can store: name, caption, value as text, type
 * as text, and either a list of key/value choices or a data-table source. The two SetDataSource
 * methods each replace a DataGridView cell with a combo-box cell. The first binds it to the
 * KeyValues list and the second to the DataSource table's DefaultView. SetValueDouble converts a
 * Revit internal number through MyUnit and keeps it as text. GetValueObject goes the other way,
 * mapping a stored value back to the ObjectValueName column of the single matching DataSource row.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Xml.Serialization;

using Autodesk.Revit.DB;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations.RuleParameters
{
	public class RuleParameter
	{
		public string Name;
		public string Caption;
		public string ValueString;

		/// <summary>
		/// XmlSerializer skips DataType, so DataTypeString carries the type through serialization;
		/// SetDataType sets both so they stay in step.
		/// </summary>
		[XmlIgnore]
		public Type DataType;
		public string DataTypeString;

		public List<KeyValue> KeyValues;
		public DataSourceData DataSource;
		public bool ReadOnly;
		public bool Separtator;
		public string Format;

		public RuleParameter()
		{
		}

		public void AddKeyValue(string Key, string Value)
		{
			// The list is created on first use, so KeyValues stays null until a pair is added.
			if (KeyValues == null) {
				KeyValues = new List<KeyValue>();
			}

			KeyValues.Add(new KeyValue(Key, Value));
		}

		public void SetDataType(Type type)
		{
			DataType = type;
			DataTypeString = type.ToString();
		}

		/// <summary>
		/// The cell is passed by ref because the caller's cell is replaced by a new combo-box cell.
		/// Each KeyValue becomes a row whose Key is stored as the cell value and whose Value is
		/// what the user sees.
		/// </summary>
		public void SetDataSource(ref DataGridViewCell cell)
		{
			DataTable dataTable = new DataTable();
			dataTable.Columns.Add("Key");
			dataTable.Columns.Add("Value");
			foreach (KeyValue kv in KeyValues) {
				dataTable.Rows.Add(kv.Key, kv.Value);
			}

			DataGridViewComboBoxCell c = new DataGridViewComboBoxCell();

			c.DataSource = dataTable;
			c.ValueMember = "Key";
			c.DisplayMember = "Value";

			cell = c;
		}

		public void SetDataSource1(ref DataGridViewCell cell)
		{
			DataGridViewComboBoxCell c = new DataGridViewComboBoxCell();

			// The sort is set on the table's DefaultView, the same view every caller binding to
			// DefaultView shares.
			if (DataSource.SortName != null) {
				DataSource.DataTable.DefaultView.Sort = DataSource.SortName;
			}

			c.DataSource = DataSource.DataTable.DefaultView;
			c.ValueMember = DataSource.ValueName;
			c.DisplayMember = DataSource.DisplayName;

			cell = c;
		}

		public void SetValueDouble(Document _document, UnitType unitType, double valueDouble, bool useRevitRounding = false)
		{
			SetDataType(typeof(double));
			double val = 0;
			if (useRevitRounding) {
				val = MyUnit.ConvertFromApiWithRounding(valueDouble, _document.ProjectUnit.get_FormatOptions(unitType).Units, unitType, _document);					
			} else {
				val = MyUnit.CovertFromAPI(_document, unitType, valueDouble);
			}
			// Convert.ToString uses the current culture, so the decimal separator in ValueString
			// follows it.
			ValueString = Convert.ToString(val);
		}

		public object GetValueObject(string fieldValue)
		{
			try {
				if (DataSource != null && DataSource.DataTable != null) {
					DataView v = DataSetUtilities.GetDataView(DataSource.DataTable, DataSource.ValueName, fieldValue);
					// A value is returned only when exactly one row matches; no match, several
					// matches or an exception all give null.
					if (v.Count == 1) {
						return v[0][DataSource.ObjectValueName];
					}
				}
			}
			catch(Exception ex) {
				DebugUtilities.WriteLine(" GetValueObject()  ", ex, this);
			}
			return null;
		}
	}
}
