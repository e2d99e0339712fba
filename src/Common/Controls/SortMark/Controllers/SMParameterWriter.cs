/*
 * Writes a value back to a parameter found by InternalName, first on the element and then on its
 * type. DBNull clears it by setting a null string. Other values are converted to the parameter's
 * storage type; ElementId storage, or no parameter found, changes nothing.
 */
using System;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Config;
using Autodesk.Revit.DB;
using Microsoft.VisualBasic;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Controllers
{
	public class SMParameterWriter
	{
		public static void SetParameterValueFromDBValue(Element element, SMParameter param, object value)
		{
			Autodesk.Revit.DB.Parameter realParam = element.get_Parameter(param.InternalName);
			if (realParam == null) {
				try {
					// An exception from the type lookup is ignored, which leaves realParam null so
					// that nothing is written.
					realParam = ElementInfoCS.GetObjectTypeAsElement(element).get_Parameter(param.InternalName);
				} catch (Exception ex) {
				}
			}
			
			if (realParam != null) {
				if (Information.IsDBNull(value)) {
					realParam.Set(Convert.ToString((string)null));
				} else {
					switch (realParam.StorageType) {
						case StorageType.Integer:
							realParam.Set(Convert.ToInt32(value));
							break;
						case StorageType.Double:
							realParam.Set(Convert.ToDouble(value));
							break;
						case StorageType.String:
							realParam.Set(Convert.ToString(value));
							break;
					}
				}
			}
		}
	}
}
