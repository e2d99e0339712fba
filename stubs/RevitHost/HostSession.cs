// The host example: plays Revit's part. It reads an add-in manifest, starts the application, opens a
// model, sets the selection and the queued picks and runs a ribbon button's command.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    public class HostSession
    {
        private readonly Application application = new Application();
        private readonly UIControlledApplication controlled;
        private readonly List<IExternalApplication> started = new List<IExternalApplication>();
        private readonly UIApplication uiApplication;

        static HostSession()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
                AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == new AssemblyName(e.Name).Name);
        }

        /// <summary>Loads the manifest's applications and calls their OnStartup.</summary>
        public HostSession(string manifestPath)
        {
            controlled = new UIControlledApplication(application);
            uiApplication = new UIApplication(application);
            string folder = Path.GetDirectoryName(Path.GetFullPath(manifestPath));
            foreach (XElement addIn in XElement.Load(manifestPath).Elements("AddIn"))
            {
                string assemblyPath = Path.Combine(folder, (string)addIn.Element("Assembly"));
                string className = (string)addIn.Element("FullClassName");
                Guid id;
                // A missing or unparsable AddInId gets a new random GUID here, whereas Revit
                // refuses to load a manifest entry that lacks a valid AddInId.
                controlled.ActiveAddInId = new AddInId(Guid.TryParse((string)addIn.Element("AddInId"), out id) ? id : Guid.NewGuid());
                application.ActiveAddInId = controlled.ActiveAddInId;
                if ((string)addIn.Attribute("Type") == "Command")
                {
                    RibbonPanel panel = controlled.panels.FirstOrDefault(p => p.Name == "External Tools") ?? controlled.CreateRibbonPanel("External Tools");
                    panel.AddItem(new PushButtonData(className, (string)addIn.Element("Text") ?? className, assemblyPath, className));
                    continue;
                }
                IExternalApplication app = (IExternalApplication)Assembly.LoadFrom(assemblyPath).CreateInstance(className);
                Result result = app.OnStartup(controlled);
                if (result != Result.Succeeded) throw new InvalidOperationException(className + ".OnStartup returned " + result);
                started.Add(app);
            }
        }

        public Document Document { get; private set; }

        public IEnumerable<PushButtonData> Buttons
        {
            get { return controlled.panels.SelectMany(p => p.items).Select(i => i.Data); }
        }

        public Document Open(string modelPath)
        {
            Document = application.OpenDocumentFile(modelPath);
            uiApplication.ActiveUIDocument = new UIDocument(Document);
            return Document;
        }

        /// <summary>What Revit hands a command: the UI application with the open document.</summary>
        public ExternalCommandData CommandData
        {
            get { return new ExternalCommandData(uiApplication); }
        }

        public void Select(IEnumerable<int> ids)
        {
            uiApplication.ActiveUIDocument.Selection.SetElementIds(ids.Select(i => new ElementId(i)).ToList());
        }

        public void QueuePick(int id)
        {
            Document.picks.Enqueue(new ElementId(id));
        }

        public void QueuePick(XYZ point)
        {
            Document.picks.Enqueue(point);
        }

        /// <summary>
        /// Runs the named button's command as Revit does; a cancelled pick ends it as Cancelled, any other exception
        /// as Failed with the exception's message. Either way the transactions the command left open are rolled back.
        /// </summary>
        public Result Press(string buttonName, out string message)
        {
            PushButtonData button = Buttons.FirstOrDefault(b => b.Name == buttonName);
            if (button == null) throw new ArgumentException("No ribbon button named " + buttonName);
            IExternalCommand command = (IExternalCommand)Assembly.LoadFrom(button.AssemblyName).CreateInstance(button.ClassName);
            message = "";
            try
            {
                return command.Execute(CommandData, ref message, new ElementSet());
            }
            catch (Exception e)
            {
                while (Document.openTransactions.Count > 0) Document.openTransactions.Peek().RollBack();
                if (e is Autodesk.Revit.Exceptions.OperationCanceledException) return Result.Cancelled;
                message = e.Message;
                return Result.Failed;
            }
        }

        public void Shutdown()
        {
            foreach (IExternalApplication app in started) app.OnShutdown(controlled);
            started.Clear();
            UpdaterRegistry.Reset();
        }
    }
}
