using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Commands
{
    /// <summary>
    /// Writes the swing direction (or, in the subclass, the hand flip) of the selected doors or
    /// windows into a text parameter the user picks.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class SwingDirectionCommand : IExternalCommand
    {
        protected virtual bool WriteHandFlip { get { return false; } }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document document = commandData.Application.ActiveUIDocument.Document;
            List<Element> selected = CommandUtilities.GetSelectedElements(commandData);
            if (!Common.Controls.SwingDirection.SwingDirection.SetSetSwingDirectionMenu(selected, commandData))
            {
                message = "Select doors or windows.";
                return Result.Cancelled;
            }
            Category category = selected[0].Category;
            string parameterName = InstaceTextParametersGetter.GetTextParameter(document, category, "BID");
            if (string.IsNullOrWhiteSpace(parameterName))
            {
                return Result.Cancelled;
            }
            return CommandUtilities.RunInTransaction(document, "Swing Direction",
                () => Common.Controls.SwingDirection.SwingDirection.Write(document, category, parameterName, selected, null, null, WriteHandFlip));
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class HandFlipCommand : SwingDirectionCommand
    {
        protected override bool WriteHandFlip { get { return true; } }
    }
}
