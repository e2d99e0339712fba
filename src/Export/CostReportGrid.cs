/*
 * Builds an HTML cost report from the selected grid rows. Job definitions are read from the folder
 * at path into a dictionary keyed by keynote text, and each selected row's keynote, count, volume,
 * weight, area, length and mark are read, with area and length passed through unit conversion to
 * square metres and metres. Rows whose keynote is in the dictionary yield a report line with the
 * keynote, mark and the amount that job computes from those quantities. The lines and all jobs
 * then go to HTMLReport with the project name.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Export
{
    public class CostReportGrid
    {
        public void Export(Document document, DataGridView dg, string path)
        {
            // Initial capacity only; the dictionary grows if the folder holds more jobs.
            Dictionary<string, Job> jobs = new Dictionary<string, Job>(10000);
            // One slot per selected row plus one; rows without a matching job add nothing.
            List<ReportLine> lines = new List<ReportLine>(dg.SelectedRows.Count + 1);

            JobReader.ReadJobFolder(jobs, path);
            foreach (DataGridViewRow row in dg.SelectedRows)
            {
                double area = 0;
                double length = 0;
                double vol = 0;
                double weight = 0;
                double count = 0;
                String mark = "";
                string tempKey;
                try
                {
                    // A grid without a BID_Keynote column throws here and the row is skipped; a
                    // value that is not a string gives null, which the job check below also skips.
                    tempKey = row.Cells["BID_Keynote"].Value as string;
                }
                catch (Exception)
                {
                    continue;
                }
                try
                {
                    // An unboxing cast only succeeds when the cell holds exactly that type, so a
                    // value of another numeric type or an empty cell leaves the quantity at 0; the
                    // same holds for the quantities below.
                    count = (int)row.Cells["Count"].Value;
                }
                catch (Exception)
                {
                }
                try
                {
                    vol = (double)row.Cells["Calculated Volume"].Value;
                }
                catch (Exception)
                {
                }
                try
                {
                    weight = (double)row.Cells["Calculated Weight"].Value;
                }
                catch (Exception)
                {
                }
                try
                {
                    area = (double)row.Cells["Area"].Value;
                    // The area goes through CovertToAPI with the document and UT_Area, then
                    // CovertFromAPI with DUT_SQUARE_METERS; if a step throws, area keeps the value
                    // reached so far.
                    area = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.MyUnit.CovertToAPI(area, document, UnitType.UT_Area);
                    area = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, area);
                }
                catch (Exception)
                {
                }
                try
                {
                    // Length takes the same two steps with UT_Length and DUT_METERS.
                    length = (double)row.Cells["Length"].Value;
                    length = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.MyUnit.CovertToAPI(length, document, UnitType.UT_Length);
                    length = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, length);
                }
                catch (Exception)
                {
                }
                try
                {
                    mark = row.Cells["Mark"].Value as string;
                }
                catch (Exception)
                {
                }
                // Keynote matching is exact, with the dictionary's default case-sensitive string
                // comparer.
                if (tempKey != null && jobs.ContainsKey(tempKey))
                {
                    Job job = jobs[tempKey];
                    double amount = 0;
                    // All five quantities go to GetAmount; the job decides how they combine.
                    amount = job.GetAmount(vol, area, length, weight, count);

                    ReportLine line = new ReportLine();
                    line.Keynote = tempKey;
                    line.Amount = amount;
                    line.Mark = mark;

                    lines.Add(line);
                }
            }
            HTMLReport.MakeHtmlReport(jobs, lines, document.ProjectInformation.Name);
        }
    }
}
