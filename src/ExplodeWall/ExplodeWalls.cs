using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.ExplodeWall
{
    /// <summary>
    /// Decides whether the Modify browser offers "Explode wall" for the selected elements.
    /// </summary>
    public class ExplodeWalls
    {
        /// <summary>
        /// True when every selected element is a wall of the active document whose type has more
        /// than one layer, the walls CommandRunner.Explode splits. An empty selection gives false.
        /// </summary>
        public static bool SetExplodeWallsMenu(List<Element> elements, ExternalCommandData commandData)
        {
            if (elements == null || elements.Count == 0)
                return false;
            foreach (Element element in elements)
            {
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, element.Document))
                    return false;
                Wall wall = element as Wall;
                if (wall == null || wall.WallType == null)
                    return false;
                CompoundStructure compoundStructure = wall.WallType.GetCompoundStructure();
                if (compoundStructure == null || compoundStructure.GetLayers().Count < 2)
                    return false;
            }
            return true;
        }
    }
}
