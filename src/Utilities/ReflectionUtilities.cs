/*
 * Adds a DataTable column for each public field of dataClass, typed like the field; properties are
 * not included.
 */
using System;
using System.Data;
using System.Reflection;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
	public class ReflectionUtilities
	{
		public static void GetDataColumnsFromClass<dataClass>(ref DataTable table) where dataClass : class
		{
			FieldInfo[] fields = typeof(dataClass).GetFields();
			FieldInfo[] array = fields;
			int num = 0;
			while (num < array.Length)
			{
				FieldInfo fieldInfo = array[num];
				// Skipping names that are already present lets the method run again on the same
				// table without a duplicate-name exception.
				if (!table.Columns.Contains(fieldInfo.Name))
				{
					DataColumn column = new DataColumn(fieldInfo.Name, fieldInfo.FieldType);
					table.Columns.Add(column);
				}
				num++;
			}
		}
	}
}
