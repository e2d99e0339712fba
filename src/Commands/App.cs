using System.Reflection;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Commands
{
    /// <summary>
    /// The add-in's start: one ribbon panel with a push button per job.
    /// </summary>
    public class App : IExternalApplication
    {
        public const string PanelName = "Extentions Smart Browser";

        public Result OnStartup(UIControlledApplication application)
        {
            Common.ConfigAppDomain.InitAppDomain(application.ControlledApplication.Language.ToString(),
                Properties.Resources.ApplicationData_Product, Properties.Resources.ApplicationData_SubProduct, null, PanelName);
            RibbonPanel panel = application.CreateRibbonPanel(PanelName);
            string path = Assembly.GetExecutingAssembly().Location;
            AddButton(panel, path, "ConvertToFaceBased", "Convert to Face Based", typeof(ConvertToFaceBasedCommand));
            AddButton(panel, path, "TotalMass", "Total Mass", typeof(TotalMassCommand));
            AddButton(panel, path, "StructureMass", "Structure Mass", typeof(StructureMassCommand));
            AddButton(panel, path, "StructureVolume", "Structure Volume", typeof(StructureVolumeCommand));
            AddButton(panel, path, "KValue", "K-Value", typeof(KValueCommand));
            AddButton(panel, path, "ManageSchemas", "Schema Manager", typeof(ManageSchemasCommand));
            AddButton(panel, path, "DuplicateWithDetailing", "Duplicate with Detailing", typeof(DuplicateWithDetailingCommand));
            AddButton(panel, path, "ExplodeWalls", "Explode Walls", typeof(ExplodeWallsCommand));
            AddButton(panel, path, "InsertBeam", "Insert Beam", typeof(InsertBeamCommand));
            AddButton(panel, path, "SortGrids", "Sort Grids", typeof(SortGridsCommand));
            AddButton(panel, path, "AutoSortGrids", "Auto Sort Grids", typeof(AutoSortGridsCommand));
            AddButton(panel, path, "SwingDirection", "Swing Direction", typeof(SwingDirectionCommand));
            AddButton(panel, path, "HandFlip", "Hand Flip", typeof(HandFlipCommand));
            Common.Controls.SortGrids.AutoSortGrids.EnableDisableAutoSortGridsTrigger(application.ActiveAddInId);
            AddButton(panel, path, "DrawTable", "Draw Table", typeof(DrawTableCommand));
            AddButton(panel, path, "CostReport", "Cost Report", typeof(CostReportCommand));
            AddButton(panel, path, "ExportToMSProject", "Export to MS Project", typeof(ExportToMSProjectCommand));
            AddButton(panel, path, "ApplyKeyNote", "Apply Keynote", typeof(ApplyKeyNoteCommand));
            AddButton(panel, path, "ChartFormula", "Chart Formula", typeof(ChartFormulaCommand));
            AddButton(panel, path, "TestConnectorInfo", "Test Connector Info", typeof(TestConnectorInfoCommand));
            AddButton(panel, path, "AnalyticalOpenings", "Analytical Openings", typeof(AnalyticalOpeningsCommand));
            AddButton(panel, path, "StoreDataInWall", "Store Data In Wall", typeof(StoreDataInWallCommand));
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            Common.Controls.SortGrids.GridUpdater.UnregisterUpdater(application.ActiveAddInId);
            return Result.Succeeded;
        }

        private static void AddButton(RibbonPanel panel, string path, string name, string text, System.Type command)
        {
            panel.AddItem(new PushButtonData(name, text, path, command.FullName));
        }
    }
}
