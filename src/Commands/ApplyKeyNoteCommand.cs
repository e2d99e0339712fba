using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Commands
{
    /// <summary>
    /// Matches the selected elements against the keynote rules, lets the user pick a keynote and
    /// writes its key into their "Keynote" parameter. The rules (KeyNotesConfig.xml) and the
    /// keynote table are read from the user's settings folder, else from the folder "KeyNotes"
    /// beside the model file.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ApplyKeyNoteCommand : IExternalCommand
    {
        public const string ParameterName = "Keynote";

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document document = commandData.Application.ActiveUIDocument.Document;
            List<Element> selected = CommandUtilities.GetSelectedElements(commandData);
            KeyNotes.KeyNoteMain keyNoteMain = new KeyNotes.KeyNoteMain();
            string folder = Path.GetDirectoryName(ApplicationData.GetFilePath("KeyNotesConfig.xml"));
            if (!File.Exists(keyNoteMain.GetKeyNotesConfigPath(folder)))
            {
                folder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(string.IsNullOrEmpty(document.PathName) ? "." : document.PathName)), "KeyNotes");
            }
            if (selected.Count == 0 || !File.Exists(keyNoteMain.GetKeyNotesConfigPath(folder)))
            {
                message = "Select the elements to keynote; the rules are read from " + keyNoteMain.GetKeyNotesConfigPath(folder) + ".";
                return Result.Cancelled;
            }
            return CommandUtilities.RunInTransaction(document, "Apply Keynote", () => keyNoteMain.ApplyKeyNote(selected, ParameterName, folder));
        }
    }
}
