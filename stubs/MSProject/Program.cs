// Stand-in for Microsoft Project (WinProj.exe): opens the MS Project XML (MSPDI) file named on its command
// line and prints the project's task count and the tasks' names by outline level; exit code 1 when the file
// cannot be read.
using System;
using System.Linq;
using System.Xml.Linq;

namespace MSProject
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: MSProject.exe <project.xml>");
                return 1;
            }
            try
            {
                XNamespace ns = "http://schemas.microsoft.com/project";
                XDocument doc = XDocument.Load(args[0].Trim('"'));
                var tasks = doc.Root.Element(ns + "Tasks")?.Elements(ns + "Task").ToList() ?? new System.Collections.Generic.List<XElement>();
                Console.WriteLine(args[0] + ": " + tasks.Count + " tasks");
                foreach (XElement t in tasks)
                {
                    int level;
                    int.TryParse((string)t.Element(ns + "OutlineLevel"), out level);
                    Console.WriteLine(new string(' ', 2 * Math.Max(0, level - 1)) + (string)t.Element(ns + "Name"));
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}
