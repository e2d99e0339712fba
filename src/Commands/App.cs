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
            AddButton(panel, path, "DrawTable", "Draw Table", typeof(DrawTableCommand));
            AddButton(panel, path, "CostReport", "Cost Report", typeof(CostReportCommand));
            AddButton(panel, path, "ExportToMSProject", "Export to MS Project", typeof(ExportToMSProjectCommand));
            AddButton(panel, path, "ReplaceType", "Replace Type", typeof(ReplaceTypeCommand));
            AddButton(panel, path, "ReplaceCurtainWalls", "Replace Curtain Walls", typeof(ReplaceCurtainWallsCommand));
            AddButton(panel, path, "ReplaceWallsWithWindows", "Replace Walls with Windows", typeof(ReplaceWallsWithWindowsCommand));
            AddButton(panel, path, "WindowAssemblies", "Window Assemblies", typeof(WindowAssembliesCommand));
            AddButton(panel, path, "FamilyBrowser", "Family Browser", typeof(FamilyBrowserCommand));
            AddButton(panel, path, "OpeningsLinked", "Openings (Linked)", typeof(OpeningsLinkedCommand));
            AddButton(panel, path, "OpeningsLocal", "Openings (Local)", typeof(OpeningsLocalCommand));
            AddButton(panel, path, "UpdateRadiators", "Update Radiators", typeof(UpdateRadiatorsCommand));
            AddButton(panel, path, "PlanRadiators", "Radiators under Windows", typeof(PlanRadiatorsCommand));
            AddButton(panel, path, "RecalculateRadiator", "Recalculate Radiator", typeof(RecalculateRadiatorCommand));
            AddButton(panel, path, "SpaceRectangle", "Space Rectangle", typeof(SpaceRectangleCommand));
            AddButton(panel, path, "SortMark", "Sort Mark", typeof(SortMarkCommand));
            AddButton(panel, path, "ModifyElementsGrouping", "Modify Elements Grouping", typeof(ModifyElementsGroupingCommand));
            AddButton(panel, path, "ResizeWindowsByAssembly", "Resize Windows by Assembly", typeof(ResizeWindowsByAssemblyCommand));
            AddButton(panel, path, "ResizeAssembliesByWindow", "Resize Assemblies by Window", typeof(ResizeAssembliesByWindowCommand));
            AddButton(panel, path, "FixWindowAssemblies", "Fix Window Assemblies", typeof(FixWindowAssembliesCommand));
            AddButton(panel, path, "InsertHiddenGroup", "Insert Hidden Group", typeof(InsertHiddenGroupCommand));
            AddButton(panel, path, "ManageHiddenGroup", "Manage Hidden Group", typeof(ManageHiddenGroupCommand));
            AddButton(panel, path, "SelectHiddenGroupSameGroup", "Select Same Hidden Group in Space", typeof(SelectHiddenGroupSameGroupCommand));
            AddButton(panel, path, "SelectHiddenGroupsInSpaces", "Select Hidden Groups in Spaces", typeof(SelectHiddenGroupsInSpacesCommand));
            AddButton(panel, path, "SelectSameHiddenGroup", "Select Same Hidden Group", typeof(SelectSameHiddenGroupCommand));
            AddButton(panel, path, "InsertAirTerminalsOnGrid", "Air Terminals on Grid", typeof(InsertAirTerminalsOnGridCommand));
            AddButton(panel, path, "InsertSprinklersOnGrid", "Sprinklers on Grid", typeof(InsertSprinklersOnGridCommand));
            AddButton(panel, path, "InsertOnGrid", "Elements on Grid", typeof(InsertOnGridCommand));
            AddButton(panel, path, "SpecialGrid", "Special Grid", typeof(SpecialGridCommand));
            AddButton(panel, path, "ModifyElements", "Modify Elements", typeof(ModifyElementsCommand));
            AddButton(panel, path, "ModifyElementsModeless", "Modify Elements (Modeless)", typeof(ModifyElementsModelessCommand));
            AddButton(panel, path, "DisallowWallJoins", "Disallow Wall Joins", typeof(DisallowWallJoinsCommand));
            AddButton(panel, path, "DisallowWallJoinsByType", "Disallow Wall Joins by Type", typeof(DisallowWallJoinsByTypeCommand));
            AddButton(panel, path, "RestoreWallJoins", "Restore Wall Joins", typeof(RestoreWallJoinsCommand));
            AddButton(panel, path, "AllowWallJoinsOnlyIntersections", "Allow Wall Joins", typeof(AllowWallJoinsOnlyIntersectionsCommand));
            AddButton(panel, path, "ChangeWallJoinsGap", "Change Wall Gap", typeof(ChangeWallJoinsGapCommand));
            AddButton(panel, path, "ChangeWallJoinsGapByType", "Change Wall Gap by Type", typeof(ChangeWallJoinsGapByTypeCommand));
            AddButton(panel, path, "WallJoinsClickShorten", "Shorten Wall Ends", typeof(WallJoinsClickShortenCommand));
            AddButton(panel, path, "WallJoinsClickLengthen", "Lengthen Wall Ends", typeof(WallJoinsClickLengthenCommand));
            AddButton(panel, path, "WallJoinsClickReverse", "Reverse Wall Ends", typeof(WallJoinsClickReverseCommand));
            AddButton(panel, path, "WallJoinsClickChangeGap", "Change Gap at Wall Ends", typeof(WallJoinsClickChangeGapCommand));
            AddButton(panel, path, "WallJoinsConfiguration", "Wall Joins Configuration", typeof(WallJoinsConfigurationCommand));
            AddButton(panel, path, "CalculateAreas", "Calculate Opening Areas", typeof(CalculateAreasCommand));
            AddButton(panel, path, "ChooseCategories", "Choose Categories", typeof(ChooseCategoriesCommand));
            AddButton(panel, path, "DataReader", "Data Tables", typeof(DataReaderCommand));
            AddButton(panel, path, "RoomsData", "Room Data", typeof(RoomsDataCommand));
            AddButton(panel, path, "SpaceData", "Space Data", typeof(SpaceDataCommand));
            AddButton(panel, path, "CreateParametersFromTable", "Parameters from Table", typeof(CreateParametersFromTableCommand));
            AddButton(panel, path, "Normatives", "Normatives", typeof(NormativesCommand));
            AddButton(panel, path, "ProjectParameters", "Project Parameters", typeof(ProjectParametersCommand));
            AddButton(panel, path, "InsertSpaces", "Insert Spaces", typeof(InsertSpacesCommand));
            AddButton(panel, path, "PlaceSpace", "Place Space", typeof(PlaceSpaceCommand));
            AddButton(panel, path, "SpacesForSelectedRooms", "Spaces for Selected Rooms", typeof(SpacesForSelectedRoomsCommand));
            AddButton(panel, path, "SelectSystem", "Select System", typeof(SelectSystemCommand));
            AddButton(panel, path, "SelectSystemWithoutEnds", "Select System without Ends", typeof(SelectSystemWithoutEndsCommand));
            AddButton(panel, path, "ShowSystem", "System Elements", typeof(ShowSystemCommand));
            AddButton(panel, path, "ConnectPlaceholdersTee", "Connect Placeholders at Tee", typeof(ConnectPlaceholdersTeeCommand));
            AddButton(panel, path, "ConnectPlaceholdersCross", "Connect Placeholders at Cross", typeof(ConnectPlaceholdersCrossCommand));
            AddButton(panel, path, "CreatePlaceholder", "Create Placeholder", typeof(CreatePlaceholderCommand));
            AddButton(panel, path, "SprinklerInterference", "Sprinkler Interference", typeof(SprinklerInterferenceCommand));
            AddButton(panel, path, "FamilyInstanceInterference", "Family Instance Interference", typeof(FamilyInstanceInterferenceCommand));
            AddButton(panel, path, "AnalyseQuantities", "Analyse Quantities", typeof(AnalyseQuantitiesCommand));
            AddButton(panel, path, "ApplyKeyNote", "Apply Keynote", typeof(ApplyKeyNoteCommand));
            AddButton(panel, path, "ChartFormula", "Chart Formula", typeof(ChartFormulaCommand));
            AddButton(panel, path, "TestConnectorInfo", "Test Connector Info", typeof(TestConnectorInfoCommand));
            AddButton(panel, path, "AnalyticalOpenings", "Analytical Openings", typeof(AnalyticalOpeningsCommand));
            AddButton(panel, path, "StoreDataInWall", "Store Data In Wall", typeof(StoreDataInWallCommand));
            AddButton(panel, path, "SpecifiedSupplyAirflow", "Specified Supply Airflow", typeof(CalculateSpecifiedSupplyAirflowCommand));
            AddButton(panel, path, "ModifyElementsGroupingCompact", "Modify Elements Grouping (Compact)", typeof(ModifyElementsGroupingCompactCommand));
            AddButton(panel, path, "ModifyElementsConfigurations", "Modify Elements (Configurations)", typeof(ModifyElementsConfigurationsCommand));
            Common.Controls.SortGrids.AutoSortGrids.EnableDisableAutoSortGridsTrigger(application.ActiveAddInId);
            Common.Controls.Modify2.Controllers.ModifyModlessFormControls.ModifyModlessTriger.RegisterUpdater(application.ActiveAddInId);
            Utilities.TrigerUpdater.InterferenceCheckUpdater.RegisterUpdater(application.ActiveAddInId);
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            Common.Controls.SortGrids.GridUpdater.UnregisterUpdater(application.ActiveAddInId);
            Common.Controls.Modify2.Controllers.ModifyModlessFormControls.ModifyModlessTriger.UnregisterUpdater(application.ActiveAddInId);
            Utilities.TrigerUpdater.InterferenceCheckUpdater.UnregisterUpdater(application.ActiveAddInId);
            return Result.Succeeded;
        }

        private static void AddButton(RibbonPanel panel, string path, string name, string text, System.Type command)
        {
            panel.AddItem(new PushButtonData(name, text, path, command.FullName));
        }
    }
}
