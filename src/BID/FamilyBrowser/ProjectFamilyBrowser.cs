/*
 * Shows the project family browser dialog and lets the user place chosen family types by drag and
 * drop. When elements are selected, their built-in categories are collected and passed to
 * CategoryBrowserForm.FillCategories, which receives the symbol id set by reference before the
 * form is initialised with it; with no selection null is passed instead of a category set. A
 * progress indicator covers that filling. The dialog is then shown in a loop: each drag-drop exit
 * commits the caller's transaction, prompts for placement of the dragged symbol, restarts the
 * transaction and reopens the dialog, while any other exit ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ac.Mui;
using Ac.Gui.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using System.ComponentModel;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.FamilyBrowser
{
	public class ProjectFamilyBrowser
	{
        ///<summary>
        /// Покажет окно с выбором семейств из проекта
        /// </summary>
        public static void ShowProjectFamilyBrowser(ExternalCommandData commandData, Transaction currentTransaction)
        {            
            CategoryBrowserForm frmFamilyCategories = new CategoryBrowserForm();
            // Drag-drop placement is switched on here; the loop below only acts when the form
            // comes back with exit code "DragDrop" and a selected symbol.
            frmFamilyCategories.EnableDragDropWithSymbolPlace = true;
            frmFamilyCategories.ShowKeepOldDimensionsCheckBox(false);
            frmFamilyCategories.buttonEditFamilySetVisible(true);
            frmFamilyCategories.buttonCloseVisible(true);
            frmFamilyCategories.buttonOkVisible(false);
            Progress.Show(ConfigAppDomain.GetComponentDisplayName(), true);
            Progress.SetComment(Localization.GetString("globalCaptionProceedingData"));

            HashSet<ElementId> usedFamilySymbol = new HashSet<ElementId>();
            // Stays null when nothing is selected, so FillCategories then gets null instead of a
            // category filter.
            HashSet<BuiltInCategory> codes = null;
            // Получим выбранные объекты
            if (commandData != null && commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0)
            {
                codes = new HashSet<BuiltInCategory>();
                foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
                {
                    if (element != null && element.Category != null && element.Category.Id != null)
                    {
                        try
                        {
                            // The category's integer id is taken as a BuiltInCategory, and the set
                            // drops duplicates: two walls and a door give two codes.
                            BuiltInCategory bic = (BuiltInCategory)(element.Category.Id.IntegerValue);
                            if (!codes.Contains(bic))
                            {
                                codes.Add(bic);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            CategoryBrowserForm.FillCategories(commandData.Application.ActiveUIDocument.Document, ref usedFamilySymbol, codes, null);
            frmFamilyCategories.Initialize(commandData, usedFamilySymbol);
            Progress.Hide();            
            frmFamilyCategories.Text = Localization.GetString("formProjectFamilyBrowser");

            // Reopens the dialog after every placement, so several types can be placed in one
            // session.
            while (true)
            {
                frmFamilyCategories.ShowDialog();
                if (!String.IsNullOrEmpty(frmFamilyCategories.exitCode) && frmFamilyCategories.exitCode.Equals("DragDrop") && frmFamilyCategories.selectedFamilySymbolForDrag != null)
                {
                    try
                    {
                        // The caller's transaction is committed before the interactive placement,
                        // and only when it is currently started; exceptions from placement are
                        // swallowed and the dialog opens again.
                        if (currentTransaction != null && currentTransaction.GetStatus() == TransactionStatus.Started)
                        {
                            currentTransaction.Commit();
                        }
                        commandData.Application.ActiveUIDocument.PromptForFamilyInstancePlacement((frmFamilyCategories.selectedFamilySymbolForDrag));
                        // Restarting only after a commit hands the caller back a started
                        // transaction, matching the state it passed in.
                        if (currentTransaction.GetStatus() == TransactionStatus.Committed)
                        {
                            currentTransaction.Start();
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    break;
                }
            }
        }
	}
}
