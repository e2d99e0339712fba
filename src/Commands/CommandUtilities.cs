using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Commands
{
    /// <summary>
    /// What the commands share: the selected elements and running a job in one transaction.
    /// </summary>
    public static class CommandUtilities
    {
        public static List<Element> GetSelectedElements(ExternalCommandData commandData)
        {
            return commandData.Application.ActiveUIDocument.Selection.Elements.Cast<Element>().ToList();
        }

        public static Result RunInTransaction(Document document, string name, System.Action job)
        {
            using (Transaction transaction = new Transaction(document, name))
            {
                transaction.Start();
                job();
                transaction.Commit();
            }
            return Result.Succeeded;
        }
    }
}
