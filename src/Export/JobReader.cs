using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Export
{
    /// <summary>
    /// Reads the job-rate folder: every *.txt file in it (not its subfolders) holds jobs, one field
    /// per ';'. A line "JOB;code;unit;name" starts a job; each following line "RES;type;norm;price"
    /// adds a resource to it. Empty lines and lines starting with '#' are skipped; numbers take '.'
    /// or ',' as decimal separator. A later job with the same code replaces the earlier one.
    /// </summary>
    public class JobReader
    {
        public static void ReadJobFolder(Dictionary<string, Job> jobs, string path)
        {
            if (!Directory.Exists(path))
            {
                throw new DirectoryNotFoundException("The job-rate folder does not exist: " + path);
            }
            string[] files = Directory.GetFiles(path, "*.txt");
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            foreach (string file in files)
            {
                ReadJobFile(jobs, file);
            }
        }

        private static void ReadJobFile(Dictionary<string, Job> jobs, string file)
        {
            Job job = null;
            int lineNumber = 0;
            foreach (string raw in File.ReadAllLines(file))
            {
                lineNumber++;
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string[] fields = line.Split(';');
                string kind = fields[0].Trim().ToUpperInvariant();
                if (kind == "JOB" && fields.Length >= 4)
                {
                    job = new Job();
                    job.Code = fields[1].Trim();
                    job.Unit = fields[2].Trim();
                    job.Name = string.Join(";", fields, 3, fields.Length - 3).Trim();
                    jobs[job.Code] = job;
                }
                else if (kind == "RES" && fields.Length >= 4 && job != null)
                {
                    Resource resource = new Resource();
                    resource.Type = int.Parse(fields[1].Trim(), CultureInfo.InvariantCulture);
                    resource.Norm = ParseNumber(fields[2]);
                    resource.Price = ParseNumber(fields[3]);
                    job.Resources.Add(resource);
                }
                else
                {
                    throw new FormatException(string.Format("{0}, line {1}: not a job or resource line: {2}", file, lineNumber, raw));
                }
            }
        }

        private static double ParseNumber(string text)
        {
            return double.Parse(text.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
