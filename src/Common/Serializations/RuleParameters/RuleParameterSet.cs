/*
 * A named, XML-serializable list of RuleParameter entries plus display settings such as caption
 * and value widths and a visualisation size. Lookups scan RuleParameters by Name, and the typed
 * getters convert ValueString, falling back to a default or null when nothing matches or
 * conversion fails. Edited values flow back through the Refresh methods from a DataTable or a
 * RuleParameterSetControl grid. Init deserializes a set and rebuilds each DataType from
 * DataTypeString, and the Serialize methods write it to "<name>.xml" through ApplicationData. Most
 * methods catch every exception, some logging through DebugUtilities and some silently.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations.RuleParameters
{

	public class RuleParameterSet
	{
		public string Name;
		public string Caption;
		public List<RuleParameter> RuleParameters;
		public int CaptionWidth;
		public int ValueWidth;
		public string SerializationName;
		public RuleParameterSetResourceManager Resource;
		public List<string> PictureSort;
		public SizeAc VisualisationSize;

		public RuleParameterSet()
		{
		}

		/// <summary>
		/// Builds "Caption=Value;" for each parameter, e.g. captions Width and Height with values
		/// 10 and 20 give "Width=10;Height=20;". There is no try block here, so RuleParameters must
		/// not be null.
		/// </summary>
		public override string ToString()
		{
			string text = "";
			foreach (var ruleParameter in RuleParameters)
			{
				text = text + ruleParameter.Caption + "=" + ruleParameter.ValueString + ";";
			}
			return text;
		}

		/// <summary>
		/// The default also passes through MyUnit.CovertToAPI, so a missing parameter still returns
		/// a converted value.
		/// </summary>
		public double GetValueDouble(Document document, UnitType unitType, string name, double defauldValue)
		{
			var value = GetValueDouble(name, defauldValue);
			return MyUnit.CovertToAPI(value, document, unitType);
		}

		public double GetValueDouble(string name, double defauldValue)
		{
			var value = defauldValue;
			try
			{
				foreach (var ruleParameter in RuleParameters)
				{
					if (ruleParameter.Name == name)
					{
						value = Convert.ToDouble(ruleParameter.ValueString);
						return value;
					}
				}
			}
			catch (Exception e)
			{
				DebugUtilities.WriteLine(" GetValueDouble(string name, double defauldValue)  ", e, this);
			}
			return value;
		}

		/// <summary>
		/// Text such as "3.5" or a value beyond Int32 range throws, is swallowed, and yields the
		/// default; a null ValueString gives 0.
		/// </summary>
		public int GetValueInteger(string name, int defauldValue)
		{
			var value = defauldValue;
			try
			{
				foreach (var ruleParameter in RuleParameters)
				{
					if (ruleParameter.Name == name)
					{
						value = Convert.ToInt32(ruleParameter.ValueString);
						return value;
					}
				}
			}
			catch (Exception)
			{
			}
			return value;
		}

		/// <summary>
		/// Returns null when nothing matches and also when RuleParameters is null, because the
		/// resulting exception is swallowed.
		/// </summary>
		public string GetValueString(string name)
		{
			try
			{
				foreach (var ruleParameter in RuleParameters)
				{
					if (ruleParameter.Name == name)
					{
						return ruleParameter.ValueString;
					}
				}
			}
			catch (Exception)
			{
			}
			return null;
		}

		/// <summary>
		/// Unlike the other getters this keeps scanning, so the last matching name decides.
		/// Convert.ToBoolean accepts "True"/"false" in any case; other text ends the scan and
		/// leaves the value from any earlier match.
		/// </summary>
		public bool GetValueBoolean(string name)
		{
			var value = false;
			try
			{
				foreach (var ruleParameter in RuleParameters)
				{
					if (ruleParameter.Name == name)
					{
						value = Convert.ToBoolean(ruleParameter.ValueString);
					}
				}
			}
			catch (Exception)
			{
			}
			return value;
		}

		/// <summary>
		/// Name and Value are string columns; Refresh later reads the same Name and Value columns
		/// back, and the RuleParameter column keeps the object itself.
		/// </summary>
		public DataTable ToDataTable()
		{
			var t = new DataTable();
			t.Columns.Add("Name");
			t.Columns.Add("RuleParameter", typeof(RuleParameter));
			t.Columns.Add("Caption");
			t.Columns.Add("Value");
			foreach (var RuleParameter in RuleParameters)
			{
				t.Rows.Add(RuleParameter.Name, RuleParameter, RuleParameter.Caption, RuleParameter.ValueString);
			}
			return t;
		}

		/// <summary>
		/// A parameter is updated only when exactly one row has its Name; missing or duplicated
		/// rows leave it unchanged. A name containing a single quote breaks the filter expression,
		/// and the swallowed exception stops the remaining updates.
		/// </summary>
		public void Refresh(DataTable oDataTable)
		{
			try
			{
				if (oDataTable.Rows.Count == 0)
				{
					return;
				}
				DataView oDataView = null;
				foreach (var RuleParameter in RuleParameters)
				{
					oDataView = null;
					oDataView = new DataView(oDataTable, "[Name]='" + RuleParameter.Name + "'", "",
						DataViewRowState.CurrentRows);
					if (oDataView != null)
					{
						if (oDataView.Count == 1)
						{
							RuleParameter.ValueString = oDataView[0]["Value"].ToString();
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The table needs an IsValueChanged column; the filter compares it with the text "True"
		/// from true.ToString(). Without that column the filter throws and nothing is updated.
		/// </summary>
		public void RefreshOnlyChangedData(DataTable oDataTable)
		{
			try
			{
				if (oDataTable.Rows.Count == 0)
				{
					return;
				}
				DataView oDataView = null;
				foreach (var RuleParameter in RuleParameters)
				{
					oDataView = null;
					oDataView = new DataView(oDataTable,
						" [Name]='" + RuleParameter.Name +
						"' AND [IsValueChanged]='" + true + "'    "
						, "",
						DataViewRowState.CurrentRows);
					if (oDataView != null)
					{
						if (oDataView.Count == 1)
						{
							RuleParameter.ValueString = oDataView[0]["Value"].ToString();
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Grid rows are paired with RuleParameters by index, so the grid must list them in the
		/// same order. The value is copied only when the row's stored parameter has the same Name,
		/// but SelectedDisplayName is updated whenever that stored parameter is non-null. A grid
		/// with fewer rows throws, which is logged and ends the loop.
		/// </summary>
		public void Refresh(RuleParameterSetControl control)
		{
			try
			{
				var oDataGridView = control.dataGrid;
				for (var i = 0; i <= RuleParameters.Count - 1; i++)
				{
					var ruleParameter = RuleParameters[i];
					var oDataGridViewRow = oDataGridView.Rows[i];
					var ruleParameter2 = oDataGridViewRow.Cells["RuleParameter"].Value as RuleParameter;
					if (ruleParameter2 != null)
					{
						if (ruleParameter2.Name == ruleParameter.Name)
						{
							ruleParameter.ValueString = oDataGridViewRow.Cells["Value"].Value.ToString();
						}
						if (ruleParameter.DataSource != null)
						{
							ruleParameter.DataSource.SelectedDisplayName = oDataGridViewRow.Cells["Value"].FormattedValue.ToString();
						}
					}
				}
			}
			catch (Exception e)
			{
				DebugUtilities.WriteLine(" Refresh(RuleParameterSetControl control)  ", e, this);
			}
		}

		public void Serialize(string serializationName)
		{
			try
			{
				ApplicationData.SerializeXml(this, serializationName + ".xml");
			}
			catch (Exception e)
			{
				DebugUtilities.WriteLine("  Serialize(string serializationName)  ", e, this);
			}
		}

		public void Serialize()
		{
			try
			{
				ApplicationData.SerializeXml(this, SerializationName + ".xml");
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// DataType is rebuilt from DataTypeString after loading; Type.GetType returns null for a
		/// name it cannot resolve. A missing or unreadable file is logged and gives null.
		/// </summary>
		public static RuleParameterSet Init(string serializationName)
		{
			try
			{
				var RuleParameterSet = ApplicationData.DeserializeXml(typeof(RuleParameterSet),
					serializationName + ".xml") as RuleParameterSet;
				foreach (var RuleParameter in RuleParameterSet.RuleParameters)
				{
					RuleParameter.DataType = Type.GetType(RuleParameter.DataTypeString);
				}
				return RuleParameterSet;
			}
			catch (Exception e)
			{
				DebugUtilities.WriteLine("RuleParameterSet Init(string serializationName)", e);
			}
			return null;
		}

		/// <summary>
		/// No duplicate-name check is made; because lookups take the first match, a later parameter
		/// with the same Name is hidden from the typed getters.
		/// </summary>
		public void AddRuleParameter(Document document, string name, string caption, UnitType unitType, double value, bool useRevitRounding = false, bool readOnly = false)
		{
			var ruleParameter = new RuleParameter();
			ruleParameter.Name = name;
			ruleParameter.Caption = caption;
			ruleParameter.ReadOnly = readOnly;
			ruleParameter.SetValueDouble(document, unitType, value, useRevitRounding);
			RuleParameters.Add(ruleParameter);
		}

		public void AddRuleParameter(Document document, string name, string caption, UnitType unitType, double value, string format, bool useRevitRounding = false, bool readOnly = false)
		{
			var ruleParameter = new RuleParameter();
			ruleParameter.Format = format;
			ruleParameter.Name = name;
			ruleParameter.Caption = caption;
			ruleParameter.ReadOnly = readOnly;
			ruleParameter.SetValueDouble(document, unitType, value, useRevitRounding);
			RuleParameters.Add(ruleParameter);
		}

		/// <summary>
		/// Makes a list-backed parameter: its choices come from dt, and its DataType is set to
		/// DataSourceData.
		/// </summary>
		public void AddRuleParameter(string name, string caption, DataTable dt, string DisplayName, string ValueName, string SortName, string ObjectValueName, string SelectedDisplayName = "")
		{
			var ruleParameter = new RuleParameter();
			ruleParameter.Name = name;
			ruleParameter.Caption = caption;
			ruleParameter.DataSource = new DataSourceData(dt, DisplayName, ValueName, SortName, ObjectValueName);
			ruleParameter.DataSource.SelectedDisplayName = SelectedDisplayName;
			ruleParameter.SetDataType(typeof(DataSourceData));
			RuleParameters.Add(ruleParameter);
		}

		/// <summary>
		/// ValueString is looked up in the DataSource table's ValueName column, and the
		/// ObjectValueName cell of the single matching row is returned. With zero or several
		/// matching rows the scan goes on, so a later parameter of the same name can still answer;
		/// otherwise null.
		/// </summary>
		public object GetValueObject(string name)
		{
			try
			{
				foreach (var ruleParameter in RuleParameters)
				{
					if (ruleParameter.Name == name)
					{
						if (ruleParameter.DataSource != null)
						{
							if (ruleParameter.DataSource.DataTable != null)
							{
								var dv = DataSetUtilities.GetDataView(ruleParameter.DataSource.DataTable,
									ruleParameter.DataSource.ValueName, ruleParameter.ValueString);
								if (dv.Count == 1)
								{
									var value = dv[0][ruleParameter.DataSource.ObjectValueName];
									return value;
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				DebugUtilities.WriteLine(" GetValueObject(string name)  ", e);
			}
			return null;
		}

		/// <summary>
		/// Names are resolved only when the element's document has the same PathName as document;
		/// otherwise both results stay empty. "FamilyType" returns FamilyName and
		/// "FamilyNameAndType" the combined name; any other returnData, or a swallowed exception
		/// such as a null Category, yields an empty string.
		/// </summary>
		public static string GetDefaultElementName(Document document, Element element, string returnData)
		{
			string FamilyName;
			string Type;
			string FamilyAndTypeName;
			Space Space;

			try
			{
				FamilyName = string.Empty;
				Type = string.Empty;
				FamilyAndTypeName = string.Empty;
				Space = null;

				if ((element != null) && (document.PathName == element.Document.PathName))
				{
					var CategoryName = element.Category.Name;

					ElementInfoCS.GetFamilyAndTypeInfo(element,
						out Type,
						out FamilyName,
						out FamilyAndTypeName,
						out Space);
				}
				switch (returnData)
				{
					case "FamilyType":
						return FamilyName;
					case "FamilyNameAndType":
						return FamilyAndTypeName;
				}
			}
			catch (Exception e)
			{
				DebugUtilities.WriteLine(" GetDefaultElementName(Element element, string returnData)  ", e);
			}
			return string.Empty;
		}

		public List<string> GetPictureSort()
		{
			return PictureSort;
		}

		/// <summary>
		/// Returns the first parameter with this Name, or null when none matches.
		/// </summary>
		public RuleParameter GetRuleParameter(string ruleParameterName)
		{
			try
			{
				foreach (RuleParameter RuleParameter in RuleParameters)
				{
					if (RuleParameter.Name == ruleParameterName)
					{
						return RuleParameter;
					}
				}
			}
			catch (Exception e)
			{
				DebugUtilities.WriteLine(" GetRuleParameter(string ruleParameterName)  ", e, this);
			}
			return null;
		}

		public void RemoveRuleParameter(RuleParameter ruleParameter)
		{
			try
			{
				RuleParameters.Remove(ruleParameter);
			}
			catch (Exception e)
			{
				DebugUtilities.WriteLine(" RemoveRuleParameter(RuleParameter ruleParameter)  ", e, this);
			}
		}

		/// <summary>
		/// Writes a reduced copy holding only the named parameters, in the order of
		/// ruleParametersNames; unknown names are skipped. The same RuleParameter objects are
		/// added, not copies. Caption, Resource, PictureSort and VisualisationSize are not carried
		/// over, and no file is written when no name matches.
		/// </summary>
		public static void Serialize(string fileName, RuleParameterSet sourceRuleParameterSet, string[] ruleParametersNames)
		{
			try
			{
				var ruleParameterSet = new RuleParameterSet();
				ruleParameterSet.RuleParameters = new List<RuleParameter>();
				ruleParameterSet.CaptionWidth = sourceRuleParameterSet.CaptionWidth;
				ruleParameterSet.Name = sourceRuleParameterSet.Name;
				ruleParameterSet.SerializationName = sourceRuleParameterSet.SerializationName;
				ruleParameterSet.ValueWidth = sourceRuleParameterSet.ValueWidth;
				foreach (var ruleParameterName in ruleParametersNames)
				{
					var ruleParameter = sourceRuleParameterSet.GetRuleParameter(ruleParameterName);
					if (ruleParameter != null)
					{
						ruleParameterSet.RuleParameters.Add(ruleParameter);
					}
				}
				if (ruleParameterSet != null)
				{
					if (ruleParameterSet.RuleParameters != null)
					{
						if (ruleParameterSet.RuleParameters.Count > 0)
						{
							ApplicationData.SerializeXml(ruleParameterSet, fileName + ".xml");
						}
					}
				}
			}
			catch (Exception e)
			{
				DebugUtilities.WriteLine(" Serialize(string fileName, RuleParameterSet sourceRuleParameterSet, string[] ruleParametersNames)  ", e);
			}
		}

		/// <summary>
		/// When reading VisualisationSize throws, the error is logged and a 0 by 0 size is
		/// returned.
		/// </summary>
		public Size GetSize()
		{
			try
			{
				return new Size(VisualisationSize.Width, VisualisationSize.Height);
			}
			catch (Exception e)
			{
				DebugUtilities.WriteLine(" GetSize()  ", e, this);
			}
			return new Size(0, 0);
		}
	}
}
