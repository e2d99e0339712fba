using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitHost;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ExtentionsSmartBrowser.Tests
{
    /// <summary>
    /// Runs the add-in as the host example does: starts it from its manifest, opens the example model,
    /// selects, presses a ribbon button and reads the model back.
    /// </summary>
    public static class Host
    {
        private static HostSession session;

        static Host()
        {
            // The add-in's per-user settings files go to a folder of the test run.
            string home = Path.Combine(Path.GetTempPath(), "esb-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            Environment.SetEnvironmentVariable("APPDATA", home);
        }

        public static string AppData
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData); }
        }

        public static string RepositoryFile(string relative)
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, relative))) dir = dir.Parent;
            if (dir == null) throw new FileNotFoundException(relative);
            return Path.Combine(dir.FullName, relative);
        }

        /// <summary>The started add-in with a fresh copy of the example model open.</summary>
        public static HostSession Open()
        {
            // Each test starts the add-in anew, as Revit does at each start: no form or updater of an earlier test is left.
            if (session != null) session.Shutdown();
            foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList()) form.Close();
            session = new HostSession(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExtentionsSmartBrowser.addin"));
            session.Open(RepositoryFile(Path.Combine("examples", "model.xml")));
            return session;
        }

        public static Transaction Transaction(this Document document)
        {
            Transaction t = new Transaction(document, "test");
            t.Start();
            return t;
        }

        public static Result Press(string button, params int[] selection)
        {
            HostSession host = Open();
            host.Select(selection);
            string message;
            return host.Press(button, out message);
        }

        /// <summary>The document saved and read back, as the host's --save writes it.</summary>
        public static Document Saved()
        {
            string path = Path.GetTempFileName();
            session.Document.SaveAs(path);
            Document reopened = session.Open(path);
            File.Delete(path);
            return reopened;
        }

        public static Element E(Document document, int id)
        {
            return document.GetElement(new ElementId(id));
        }

        public static double Value(this Document document, int id, string parameter)
        {
            return document.GetElement(new ElementId(id)).get_Parameter(parameter).AsDouble();
        }
    }
}
