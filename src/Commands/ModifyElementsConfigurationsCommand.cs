using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2.Controllers;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Commands
{
    /// <summary>
    /// Modify Elements Grouping with named configurations: the grid's menu saves the columns and
    /// grouping of the shown category under a name and opens a saved one
    /// (MultiConfigurationController, the browser's controller).
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ModifyElementsConfigurationsCommand : ModifyElementsGroupingCommand
    {
        protected override FormModifyElementsGroupingByParameters CreateForm(ExternalCommandData commandData)
        {
            MultiConfigurationController controller = new MultiConfigurationController();
            controller.Init("ModifyConfigurations_Grouping.xml", "ModifyConfigurations_SelectedParameters.xml");
            // The form names the browser's column file after a selected-parameters controller; the
            // browser then runs with the configurations controller on the same files.
            FormModifyElementsGroupingByParameters form = new FormModifyElementsGroupingByParameters(commandData, "Modify Elements",
                new ElementInfoControler4SelectedParameters(controller.selectedParametersFileName, controller.groupingFileName));
            form.elementBrowser.controler = controller;
            return form;
        }
    }
}
