/*
 * Prices each element from its BID_Keynote and its area, volume, length and weight, using the Job
 * that JobReader loaded from the given folder for that keynote. Amounts are summed per keynote,
 * and the rounded price, hours and three resource prices are written back to BID_ parameters. Only
 * elements of the active document are written to. The summed amounts then become ReportLine
 * entries, which go to HTMLReport with the jobs and the project name.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Export
{
	public class CostReport
	{
		public void Export(ExternalCommandData commandData, IList<Element> elements, string path)
		{
			// The capacities only presize the dictionaries and do not limit how many entries they
			// hold.
			var jobs = new Dictionary<string,Job>(10000);
			var jobtable = new Dictionary<string,double>(1000);

			JobReader.ReadJobFolder(jobs, path);
			foreach (Element ce in elements) {
				// An element without BID_Keynote keeps the empty key. A keynote parameter that
				// returns null skips the job lookup below.
				string type = "";
				double area = 0;
				double volume = 0;
				double length = 0;
				double weight = 0;

				Parameter p;
				p = ce.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_NAME);
				if (p != null)
				{
					p.AsString();
				}
				p = ce.get_Parameter("BID_Keynote");
				if (p != null)
				{
					type = p.AsString();
				}
				p = ce.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED);
				if (p != null) {
					// Area and length are converted through MyUnit to square meters and meters,
					// while volume and weight are used as their raw AsDouble values.
					area = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, p.AsDouble());
				}
				p = ce.get_Parameter("BID_Volume");
				if (p!= null) {
					volume = p.AsDouble();
				}
				p = ce.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH);
				if (p != null) {
					length = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, p.AsDouble());
				}
				p = ce.get_Parameter("BID_Weight");
				if (p!= null)
				{
					weight = p.AsDouble();
				}
				
				p = ce.get_Parameter("BID_Phase");
				if (p != null)
				{
					p.AsInteger();
				}

				double price = 0.0;
				double duration = 0.0;
				double resources1 = 0.0;
				double resources70 = 0.0;
				double resources20 = 0.0;
				
				// An element with no matching job keeps all five results at 0, and those zeros are
				// still written to its parameters below.
				if (type!= null && jobs.ContainsKey(type))
				{
					Job t = jobs[type];
					double Amount = 0;
					Amount = t.GetAmount(volume, area, length, weight, 1);
						
					// Amounts add up per keynote: two elements with keynote K and amounts 3.5 and
					// 2.0 leave 5.5 under K.
					if (jobtable.ContainsKey(type)) {
						jobtable[type] = jobtable[type] + Amount;
					} else {
						jobtable.Add(type,Amount);
					}
					
					price = t.GetPrice(Amount);
					duration = t.GetHours(Amount);
					resources1 = t.GetResourcePrice(Amount, 1);
					resources70 = t.GetResourcePrice(Amount, 70);
					resources20 = t.GetResourcePrice(Amount, 20);

				}
				
				// Money values keep two decimals and hours keep one. Math.Round rounds midpoints
				// to even, so a duration of 7.25 becomes 7.2.
				price = Math.Round(price, 2);
				duration = Math.Round(duration, 1);
				resources1 = Math.Round(resources1, 2);
				resources70 = Math.Round(resources70, 2);
				resources20 = Math.Round(resources20, 2);

				// Elements from other documents still add to jobtable above, but their parameters
				// are left untouched.
				if (DocumentManager.IsActiveUIDocument(commandData.Application, ce.Document)) {
					p = ce.get_Parameter("BID_Cost");
					// Each value is written only to a writable parameter stored as a double; any
					// other parameter is passed over silently.
					if (p!= null && p.StorageType == StorageType.Double && !p.IsReadOnly) p.Set(price);
					p = ce.get_Parameter("BID_Duration");
					if (p!= null && p.StorageType == StorageType.Double && !p.IsReadOnly) p.Set(duration);
					p = ce.get_Parameter("BID_Job");
					if (p!= null && p.StorageType == StorageType.Double && !p.IsReadOnly) p.Set(resources1);
					p = ce.get_Parameter("BID_Machinery");
					if (p!= null && p.StorageType == StorageType.Double && !p.IsReadOnly) p.Set(resources70);
					p = ce.get_Parameter("BID_Materials");
					if (p!= null && p.StorageType == StorageType.Double && !p.IsReadOnly) p.Set(resources20);
				}
			}

			// Report lines follow the dictionary's enumeration order, one line per distinct
			// keynote.
			List<ReportLine> reportLines = new List<ReportLine>(jobtable.Count);
			foreach (KeyValuePair<string, double> v in jobtable)
			{
				ReportLine t = new ReportLine();
				t.Keynote = v.Key;
				t.Amount = v.Value;
				reportLines.Add(t);
			}
			HTMLReport.MakeHtmlReport (jobs, reportLines , commandData.Application.ActiveUIDocument.Document.ProjectInformation.Name);

			return;
		}
	}
}
