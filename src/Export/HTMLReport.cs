using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Export
{
    /// <summary>
    /// Writes the cost report as an HTML page in the temporary folder and opens it with the
    /// system's browser: one row per report line (keynote, job name, unit, amount, mark, hours,
    /// labour, machinery, materials and total price) and a row of totals.
    /// </summary>
    public class HTMLReport
    {
        /// <summary>
        /// Returns the path of the page written. Lines whose keynote has no job are left out.
        /// </summary>
        public static string MakeHtmlReport(Dictionary<string, Job> jobs, List<ReportLine> lines, string projectName)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            StringBuilder sb = new StringBuilder();
            string title = "Cost report - " + projectName;
            sb.AppendLine("<!DOCTYPE html>");
            sb.AppendLine("<html><head><meta charset=\"utf-8\"><title>" + HttpUtility.HtmlEncode(title) + "</title></head><body>");
            sb.AppendLine("<h1>" + HttpUtility.HtmlEncode(title) + "</h1>");
            sb.AppendLine("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
            sb.AppendLine("<tr><th>Keynote</th><th>Name</th><th>Unit</th><th>Amount</th><th>Mark</th><th>Hours</th><th>Job</th><th>Machinery</th><th>Materials</th><th>Price</th></tr>");
            double hours = 0, labour = 0, machinery = 0, materials = 0, price = 0;
            foreach (ReportLine line in lines)
            {
                Job job;
                if (line.Keynote == null || !jobs.TryGetValue(line.Keynote, out job))
                {
                    continue;
                }
                double h = job.GetHours(line.Amount);
                double l = job.GetResourcePrice(line.Amount, 1);
                double m = job.GetResourcePrice(line.Amount, 70);
                double t = job.GetResourcePrice(line.Amount, 20);
                double p = job.GetPrice(line.Amount);
                hours += h; labour += l; machinery += m; materials += t; price += p;
                sb.AppendLine(string.Format(c, "<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3:0.###}</td><td>{4}</td><td>{5:0.0}</td><td>{6:0.00}</td><td>{7:0.00}</td><td>{8:0.00}</td><td>{9:0.00}</td></tr>",
                    HttpUtility.HtmlEncode(line.Keynote), HttpUtility.HtmlEncode(job.Name), HttpUtility.HtmlEncode(job.Unit), line.Amount,
                    HttpUtility.HtmlEncode(line.Mark ?? ""), h, l, m, t, p));
            }
            sb.AppendLine(string.Format(c, "<tr><th colspan=\"5\">Total</th><th>{0:0.0}</th><th>{1:0.00}</th><th>{2:0.00}</th><th>{3:0.00}</th><th>{4:0.00}</th></tr>",
                hours, labour, machinery, materials, price));
            sb.AppendLine("</table></body></html>");

            string path = Path.Combine(Path.GetTempPath(), "BID_CostReport_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".html");
            File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
            try
            {
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            }
            catch (Exception)
            {
            }
            return path;
        }
    }
}
