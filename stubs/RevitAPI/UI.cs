// Stand-in for Revit's UI API: command data, the UI application and document, the selection (the host's
// selection and its queued picks), the ribbon, TaskDialog and the add-in interfaces.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode
    {
        Automatic = 0,
        Manual = 1,
        ReadOnly = 2,
    }

    public enum RegenerationOption
    {
        Automatic = 0,
        Manual = 1,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
        public TransactionMode Mode { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option) { Option = option; }
        public RegenerationOption Option { get; private set; }
    }
}

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1,
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class ExternalCommandData
    {
        internal ExternalCommandData(UIApplication application)
        {
            Application = application;
            JournalData = new Dictionary<string, string>();
        }

        public UIApplication Application { get; private set; }
        public View View { get { return Application.ActiveUIDocument == null ? null : Application.ActiveUIDocument.Document.ActiveView; } }
        public IDictionary<string, string> JournalData { get; private set; }
    }

    public class UIApplication
    {
        internal UIApplication(Autodesk.Revit.ApplicationServices.Application application)
        {
            Application = application;
        }

        public Autodesk.Revit.ApplicationServices.Application Application { get; private set; }
        public UIDocument ActiveUIDocument { get; internal set; }
    }

    public partial class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
            Selection = new Autodesk.Revit.UI.Selection.Selection(document);
        }

        public Document Document { get; private set; }
        public Autodesk.Revit.UI.Selection.Selection Selection { get; private set; }
        public View ActiveView { get { return Document.ActiveView; } }

        /// <summary>
        /// The body is empty, so nothing is redrawn, unlike Revit, which refreshes the active view.
        /// </summary>
        public void RefreshActiveView()
        {
        }
    }

    public class UIControlledApplication
    {
        internal readonly List<RibbonPanel> panels = new List<RibbonPanel>();

        internal UIControlledApplication(Autodesk.Revit.ApplicationServices.Application application)
        {
            ControlledApplication = application;
        }

        public Autodesk.Revit.ApplicationServices.Application ControlledApplication { get; private set; }
        public AddInId ActiveAddInId { get; internal set; }

        public RibbonPanel CreateRibbonPanel(string panelName)
        {
            RibbonPanel panel = new RibbonPanel(panelName);
            panels.Add(panel);
            return panel;
        }

        /// <summary>
        /// The tab name is ignored and the panel just joins the panel list, whereas Revit places it
        /// on the named tab.
        /// </summary>
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            return CreateRibbonPanel(panelName);
        }
    }

    public class RibbonItemData
    {
        public string Name { get; protected set; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
    }

    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
        {
            Name = name;
            Text = text;
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; private set; }
        public string ClassName { get; private set; }
    }

    public class RibbonItem
    {
        internal RibbonItem(PushButtonData data)
        {
            Data = data;
        }

        internal PushButtonData Data { get; private set; }
        public string Name { get { return Data.Name; } }
    }

    public class PushButton : RibbonItem
    {
        internal PushButton(PushButtonData data) : base(data) { }
    }

    public class RibbonPanel
    {
        internal readonly List<RibbonItem> items = new List<RibbonItem>();

        internal RibbonPanel(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Data that is not PushButtonData fails the cast with InvalidCastException, while Revit
        /// also accepts other item data such as pulldown and split buttons.
        /// </summary>
        public RibbonItem AddItem(RibbonItemData data)
        {
            PushButton button = new PushButton((PushButtonData)data);
            items.Add(button);
            return button;
        }
    }

    public static class TaskDialog
    {
        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            System.Windows.Forms.MessageBox.Show(mainInstruction, title);
            return TaskDialogResult.Close;
        }
    }

    public enum TaskDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
        Close = 8,
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType
    {
        Nothing = 0,
        Element = 1,
        PointOnElement = 2,
        Edge = 3,
        Face = 4,
    }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    /// <summary>The host's selection of a document and the picks it has queued.</summary>
    public class Selection
    {
        private readonly Document document;

        internal Selection(Document document)
        {
            this.document = document;
        }

        /// <summary>The selected elements; changing the set changes the selection.</summary>
        public SelElementSet Elements
        {
            get { return document.selection; }
        }

        public ICollection<ElementId> GetElementIds()
        {
            return document.selection.items.Select(e => e.Id).ToList();
        }

        public void SetElementIds(ICollection<ElementId> ids)
        {
            document.selection.Clear();
            foreach (ElementId id in ids)
            {
                Element e = document.GetElement(id);
                if (e != null) document.selection.Insert(e);
            }
        }

        private object NextPick()
        {
            if (document.picks.Count == 0) throw new Autodesk.Revit.Exceptions.OperationCanceledException();
            return document.picks.Dequeue();
        }

        public Reference PickObject(ObjectType objectType)
        {
            return PickObject(objectType, null, null);
        }

        public Reference PickObject(ObjectType objectType, string statusPrompt)
        {
            return PickObject(objectType, null, statusPrompt);
        }

        public Reference PickObject(ObjectType objectType, ISelectionFilter filter)
        {
            return PickObject(objectType, filter, null);
        }

        /// <summary>The next queued element pick; one the filter refuses is skipped, as a click Revit ignores.</summary>
        public Reference PickObject(ObjectType objectType, ISelectionFilter filter, string statusPrompt)
        {
            // The object type and the prompt are ignored, and every pick resolves to a whole
            // element, while Revit lets the user pick the kind of object asked for, such as a face
            // or an edge.
            while (true)
            {
                object pick = NextPick();
                XYZ point = pick as XYZ;
                if (point != null)
                {
                    // A click at a point picks the element there, and the reference keeps the point.
                    Element at = PickAtPoint.ElementAt(document, point, filter);
                    if (at != null) return new Reference(at, point);
                    continue;
                }
                ElementId id = pick as ElementId;
                Element e = id == null ? null : document.GetElement(id);
                if (e != null && (filter == null || filter.AllowElement(e)))
                {
                    return new Reference(e);
                }
            }
        }

        public XYZ PickPoint()
        {
            return PickPoint(null);
        }

        public XYZ PickPoint(string statusPrompt)
        {
            while (true)
            {
                XYZ p = NextPick() as XYZ;
                if (p != null) return p;
            }
        }
    }
}

namespace Autodesk.Revit.DB
{
    /// <summary>The selected elements (the older API's selection set).</summary>
    public class SelElementSet : ElementSet
    {
        public void Add(Element element)
        {
            Insert(element);
        }

        public void Remove(Element element)
        {
            Erase(element);
        }
    }

    public class Reference : APIObject
    {
        internal Reference(Element element)
        {
            ElementId = element.Id;
            LocationPoint lp = element.Location as LocationPoint;
            LocationCurve lc = element.Location as LocationCurve;
            GlobalPoint = lp != null ? lp.Point : lc != null ? lc.Curve.Evaluate(0.5, true) : XYZ.Zero;
        }

        internal Reference(Element element, XYZ point) : this(element)
        {
            GlobalPoint = point;
        }

        public ElementId ElementId { get; private set; }
        public XYZ GlobalPoint { get; private set; }
    }
}
