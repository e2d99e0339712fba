using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.InterferenceCheckInterferenceRun;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.InterferenceCheckUtilitiesSelectionMethods;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.TrigerUpdater;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
    /// <summary>
    /// Runs an interference check space by space and shows the clashing elements in the Modify
    /// browser. The checked elements come from the fill manager, or, without one, are the given
    /// family instances. Each is checked against the other elements in its space (the checked
    /// elements themselves are not obstacles); sprinklers with their protection cylinder.
    /// </summary>
    public class InterferenceCheckManager
    {
        private readonly ExternalCommandData _commandData;
        private readonly I_InterferenceRun _interferenceRun;
        private readonly I_InterferenceElementFillManager _fillManager;

        public Dictionary<Element, List<Element>> Results = new Dictionary<Element, List<Element>>();
        public Dictionary<int, int> ElementSpaceDictionary = new Dictionary<int, int>();

        public InterferenceCheckManager(ExternalCommandData commandData, I_InterferenceRun interferenceRun, I_InterferenceElementFillManager fillManager)
        {
            _commandData = commandData;
            _interferenceRun = interferenceRun;
            _fillManager = fillManager;
        }

        /// <summary>
        /// Fills Results with each checked element that clashes and what it clashes with.
        /// </summary>
        public void Run(List<Element> familyInstances)
        {
            Document document = _commandData.Application.ActiveUIDocument.Document;
            Dictionary<int, SpatialElement> spaces = new FilteredElementCollector(document).OfClass(typeof(Space)).Cast<SpatialElement>().ToDictionary(x => x.Id.IntegerValue);
            List<Element> checkedElements = new List<Element>();
            if (_fillManager != null)
            {
                Dictionary<int, Dictionary<int, List<Element>>> spaceCategoryElements = spaces.Keys.ToDictionary(x => x, x => new Dictionary<int, List<Element>>());
                _fillManager.FillSpatialElementCategoriesList(spaceCategoryElements, spaces, ref checkedElements, ref ElementSpaceDictionary, document);
            }
            else
            {
                foreach (FamilyInstance instance in familyInstances.OfType<FamilyInstance>())
                {
                    Space space = ElementInfoCS.GetSpace(instance);
                    if (space != null && !ElementSpaceDictionary.ContainsKey(instance.Id.IntegerValue))
                    {
                        checkedElements.Add(instance);
                        ElementSpaceDictionary.Add(instance.Id.IntegerValue, space.Id.IntegerValue);
                    }
                }
            }

            HashSet<int> checkedIds = new HashSet<int>(checkedElements.Select(x => x.Id.IntegerValue));
            Dictionary<int, List<ElementId>> spaceElements = new Dictionary<int, List<ElementId>>();
            foreach (int spaceId in ElementSpaceDictionary.Values.Distinct())
            {
                FilteredElementCollector collector = FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(spaces[spaceId]);
                spaceElements[spaceId] = collector == null ? new List<ElementId>() : collector.WhereElementIsNotElementType()
                    .Where(x => x.Category != null && !(x is SpatialElement) && !checkedIds.Contains(x.Id.IntegerValue))
                    .Select(x => x.Id).ToList();
            }

            double defaultRadius = MyUnit.CovertToAPI(500, DisplayUnitType.DUT_MILLIMETERS);
            foreach (Element element in checkedElements)
            {
                List<Element> clashes = null;
                if (element.Category != null && element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Sprinklers)
                {
                    _interferenceRun.RunInterferenceCheckForSelectedSprinkler(element, ref clashes, defaultRadius, ElementSpaceDictionary, spaceElements);
                }
                else
                {
                    _interferenceRun.RunInterferenceCheckForElement(element, ref clashes, ElementSpaceDictionary, spaceElements);
                }
                if (clashes != null && clashes.Count > 0)
                {
                    Results.Add(element, clashes);
                }
            }
        }

        /// <summary>
        /// Shows the results in the Modify browser with the saved interference configurations, left
        /// open beside the model: the command's transaction commits, and while the browser is open
        /// the interference updater watches the shown elements and reloads it when a committed
        /// change reaches them.
        /// </summary>
        public void ShowResults()
        {
            if (Results.Count == 0)
            {
                Utilities.ShowText(Ac.Mui.Localization.GetString("messageNoInterferenceFound"));
                return;
            }
            AddInId addInId = _commandData.Application.Application.ActiveAddInId;
            MODIFY2_TEST form = new MODIFY2_TEST();
            form.FormMultiConfigurationController = new Modify2MultiConfigurationControllerForInterference("Interference");
            form.ShowDialog(_commandData, Results, ElementSpaceDictionary, _interferenceRun);

            // RegisterUpdater adds the triggers only to an updater not yet registered: the one
            // registered at start goes first, and comes back when the browser closes.
            InterferenceCheckUpdater.UnregisterUpdater(addInId);
            InterferenceCheckUpdater updater = new InterferenceCheckUpdater(addInId);
            updater._document = _commandData.Application.ActiveUIDocument.Document;
            updater.elementIds = Results.Keys.Concat(Results.Values.SelectMany(x => x)).Select(x => x.Id).ToList();
            updater.callbackRefresh = (sender, e) => form.elementBrowser.ReloadSelectedParameterAndRefreshBidBrowser();
            updater.RegisterUpdater(updater);
            form.FormClosed += (sender, e) =>
            {
                InterferenceCheckUpdater.UnregisterUpdater(addInId);
                InterferenceCheckUpdater.RegisterUpdater(addInId);
            };
            form.Show();
        }
    }
}
