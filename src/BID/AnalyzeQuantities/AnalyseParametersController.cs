/*
 * Initialises the analyse-parameters browser: it builds parameter data with
 * ParameterDataManager.Init from the browser's command data and the categories
 * GetAllElementsCategories returns, and stores it as bidBrowser's ParameterData.
 */
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Interfaces;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.AnalyzeQuantities
{
	public class AnalyseParametersController: ElementInfoControlerModify2, IModifyElementsController2
    {
        public void InitController(ref ElementBrowserModify2 elementBrowser)
        {
            // Assignment replaces any parameter data set earlier, so calling InitController again
            // rebuilds it from the current categories.
            elementBrowser.bidBrowser.ParameterData = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ParameterDataManager.Init(elementBrowser.commandData, elementBrowser.GetAllElementsCategories());
        }
    }
}
