using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Commands
{
    /// <summary>
    /// Writes a layer mass or volume of the selected walls into the parameter the subclass names.
    /// </summary>
    public abstract class WallLayerCommand : IExternalCommand
    {
        protected abstract string ParameterName { get; }

        protected abstract void Calculate(Calculate.Calculate calculate, List<Element> elements);

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            List<Element> selected = CommandUtilities.GetSelectedElements(commandData);
            if (selected.Count == 0)
            {
                message = "Select walls.";
                return Result.Cancelled;
            }
            return CommandUtilities.RunInTransaction(commandData.Application.ActiveUIDocument.Document, ParameterName,
                () => Calculate(new Calculate.Calculate(), selected));
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class TotalMassCommand : WallLayerCommand
    {
        protected override string ParameterName { get { return "Total Mass"; } }

        protected override void Calculate(Calculate.Calculate calculate, List<Element> elements)
        {
            calculate.GetTotalMass(elements, ParameterName);
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class StructureMassCommand : WallLayerCommand
    {
        protected override string ParameterName { get { return "Structure Mass"; } }

        protected override void Calculate(Calculate.Calculate calculate, List<Element> elements)
        {
            calculate.GetStructureMass(elements, ParameterName);
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class StructureVolumeCommand : WallLayerCommand
    {
        protected override string ParameterName { get { return "Structure Volume"; } }

        protected override void Calculate(Calculate.Calculate calculate, List<Element> elements)
        {
            calculate.GetStructureVolume(elements, ParameterName);
        }
    }
}
