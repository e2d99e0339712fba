/*
 * Resolves which hidden-group family instances a command should act on. The current selection is
 * tried first through the given ISelectionFilter. Only when that yields nothing is the user
 * prompted to pick one element in the model, under a localized caption. One method returns a
 * single instance, the other a list.
 */
using System.Collections.Generic;

using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;

using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.HiddenGroup
{
    public static class HiddenGroupUtilities
    {
        /// <summary>
        /// Stops at the first selected element the filter accepts, so with several qualifying
        /// selections only that one is used. Returns null if the prompt is cancelled or yields
        /// nothing.
        /// </summary>
        public static FamilyInstance GetHiddenGroupElementFromSelectionOrPrompt(Document doc, ISelectionFilter filter)
        {
            List<Element> selElements = ElementInfoCS.GetElementsSelected(doc);

            FamilyInstance hiddenGroupElement = null;
            if (selElements != null &&
                selElements.Count > 0)
            {
                foreach (Element selElement in selElements)
                {
                    if (filter.AllowElement(selElement))
                    {

                        return selElement as FamilyInstance;
                    }
                }
            }
            if (hiddenGroupElement == null)
            {

                // The prompt needs a UIDocument, so one is built around the given document.
                Element element = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.SelectionUtils.PromptUserToSelectInModel(new UIDocument(doc), ObjectType.Element, filter, Localization.GetString("globalCaptionSelectHiddenGroupElement"));
                if (element != null)
                {
                    hiddenGroupElement = element as FamilyInstance;
                }
            }

            return hiddenGroupElement;
        }

        /// <summary>
        /// Keeps every accepted selected element, in selection order. When the selection
        /// contributes nothing, the prompt picks a single element, so the list then has at most one
        /// entry and may be empty.
        /// </summary>
        public static List<FamilyInstance> GetHiddenGroupElementFromSelectionOrPromptMulti(Document doc, ISelectionFilter filter)
        {
            var hiddenGroupElement = new List<FamilyInstance>();

            List<Element> selElements = ElementInfoCS.GetElementsSelected(doc);

            if (selElements != null &&
                selElements.Count > 0)
            {
                foreach (Element selElement in selElements)
                {
                    if (filter.AllowElement(selElement))
                    {

                        hiddenGroupElement.Add(selElement as FamilyInstance);

                    }
                }
            }
            if (hiddenGroupElement.Count == 0)
            {
                Element element = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.SelectionUtils.PromptUserToSelectInModel(new UIDocument(doc), ObjectType.Element, filter, Localization.GetString("globalCaptionSelectHiddenGroupElement"));
                if (element != null)
                {
                    hiddenGroupElement.Add(element as FamilyInstance);
                }
            }

            return hiddenGroupElement;
        }
    }
}
