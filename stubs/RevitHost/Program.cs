// The host example's command line:
// RevitHost <manifest.addin> <model.xml> <button> [--select 12,15] [--pick 12] [--pick 1.5,2,0]
//           [--then <button> [--select ..] [--pick ..]]... [--save out.xml]
// RevitHost <manifest.addin> --list
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length == 2 && args[1] == "--list")
            {
                HostSession listing = new HostSession(args[0]);
                foreach (PushButtonData b in listing.Buttons) Console.WriteLine(b.Name + "\t" + b.Text + "\t" + b.ClassName);
                listing.Shutdown();
                return 0;
            }
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: RevitHost <manifest.addin> <model.xml> <button> [--select 12,15] [--pick 12] [--pick 1.5,2,0] [--then <button> ...] [--save out.xml]");
                Console.Error.WriteLine("       RevitHost <manifest.addin> --list");
                return 2;
            }
            HostSession host = new HostSession(args[0]);
            host.Open(args[1]);
            string save = null;
            string button = args[2];
            List<string> results = new List<string>();
            bool failed = false;
            // A button is pressed with the --select and --pick that follow it, at the next --then or the end;
            // the forms an earlier button left open stay shown meanwhile.
            for (int i = 3; button != null; i += 2)
            {
                if (i + 1 >= args.Length || args[i] == "--then")
                {
                    string message;
                    Result result = host.Press(button, out message);
                    failed |= result == Result.Failed;
                    results.Add("Result: " + result + (string.IsNullOrEmpty(message) ? "" : Environment.NewLine + "Message: " + message));
                    Application.DoEvents();
                    button = i + 1 < args.Length ? args[i + 1] : null;
                    continue;
                }
                if (args[i] == "--save")
                {
                    save = args[i + 1];
                    continue;
                }
                List<double> numbers = args[i + 1].Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToList();
                switch (args[i])
                {
                    case "--select": host.Select(numbers.Select(n => (int)n)); break;
                    case "--pick":
                        if (numbers.Count == 3) host.QueuePick(new XYZ(numbers[0], numbers[1], numbers[2]));
                        else host.QueuePick((int)numbers[0]);
                        break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }
            while (Application.OpenForms.Count > 0)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            foreach (string line in results) Console.WriteLine(line);
            host.Shutdown();
            if (save != null) host.Document.SaveAs(save);
            return failed ? 1 : 0;
        }
    }
}
