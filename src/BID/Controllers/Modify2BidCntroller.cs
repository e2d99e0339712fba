/*
 * Adds a "define connections" command to the element browser's grid context menu and shows it only
 * when every selected element belongs to one fixed category. InitController connects the
 * controller to the browser, hooks the menu's Opening event, runs the inherited setup, and then
 * inserts the new item. Each time the menu opens, the item's visibility is worked out again from
 * the current selection. Clicking the item shows a modal dialog and passes the selected element
 * infos and the dialog choices to SetLoad.SetLoads. When the browser sits in a MODIFY2_TEST form,
 * it then regenerates the view and closes that form with a refresh exit code.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DefineConnections;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Interfaces;
using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.Controllers
{
    public class Modify2BidCntroller : Modify2CommonCommandsCntroller, IModifyElementsController2
    {
        #region members
        private ExternalCommandData _commandData;
        private Document _document;
        #endregion members

        #region IModifyElementsController2 Members

        void IModifyElementsController2.InitController(ref ElementBrowserModify2 elementBrowser)
        {
            // Keeps the browser, its command data and the active document for the click handler;
            // GridContextMenu is taken from the browser's bidBrowser, so the Opening hook and the
            // new item attach to the same menu.
            _elementBrowser = elementBrowser;
            _commandData = _elementBrowser.commandData;
            _document = _elementBrowser.commandData.Application.ActiveUIDocument.Document;

            GridContextMenu = elementBrowser.bidBrowser.GridContextMenu;
            GridContextMenu.Opening += new System.ComponentModel.CancelEventHandler(Grid_Opening);


            // Resolves to the InitController inherited from the base controller, not this explicit
            // interface implementation, because an explicit implementation cannot be called by its
            // simple name.
            InitController(ref elementBrowser);

            // Runs after the inherited setup because InitalizeMenu inserts next to an item named
            // menuItemSetFramingLocationMark; if no item has that name, the new item is created
            // but never added to the menu.
            InitalizeMenu();
        }
        private void Grid_Opening(object sender, EventArgs e)
        {
            int nCatoryID = -2001320;

            // Starting hidden means an empty selection leaves the item hidden.
            menuItemDefineConnections.Visible = false;

            List<Element> selectElements = _elementBrowser.GetSelectedElements();
            // The item ends visible only if every selected element is non-null, has a category,
            // and has a category id equal to nCatoryID. The first element that fails hides it and
            // stops the loop: with three selected elements where only the third differs, the item
            // is shown after the first two and hidden again at the third.
            foreach (Element oElement in selectElements)
                if (oElement != null && oElement.Category != null && oElement.Category.Id.IntegerValue == nCatoryID)
                    menuItemDefineConnections.Visible = true;
                else
                {
                    menuItemDefineConnections.Visible = false;
                    break;
                }
        }
        #endregion IModifyElementsController2 Members

        #region his members

        /// <summary>
        /// Created in InitalizeMenu and toggled in Grid_Opening; it stays null until InitalizeMenu
        /// has run.
        /// </summary>
        protected ToolStripMenuItem menuItemDefineConnections;
        #endregion his members

        #region his methods
        private void InitalizeMenu()
        {
            // DefineСonnections
            this.menuItemDefineConnections = new ToolStripMenuItem();
            this.menuItemDefineConnections.Name = "menuItemDefineConnections";
            this.menuItemDefineConnections.Size = new System.Drawing.Size(203, 22);
            this.menuItemDefineConnections.Text = Localization.GetString("DefineConnectionsForm");
            this.menuItemDefineConnections.Click += new EventHandler(DefineConnections_Click);

            for (int i = 0; i < this.GridContextMenu.Items.Count; i++)
                if (this.GridContextMenu.Items[i].Name == "menuItemSetFramingLocationMark")
                {
                    // Inserting at index i places the new item directly above the matched item,
                    // and the break makes sure it is inserted only once.
                    this.GridContextMenu.Items.Insert(i, this.menuItemDefineConnections);
                    break;
                }
        }
        #endregion his methods

        #region his event handlers
        #region DefineConnections
        private void DefineConnections_Click(object sender, EventArgs e)
        {

            DefineConnectionsForm formDefineConnections = new DefineConnectionsForm(Localization.GetString("DefineConnectionsForm"));
            formDefineConnections.ShowDialog();
            // Nothing is changed if the dialog is closed with any result other than OK.
            if (formDefineConnections.DialogResult == DialogResult.OK)
            {
                SetLoad oSetLoad = new SetLoad(_commandData);
                System.Collections.Generic.HashSet<ElementInfoCS> oElementInfoCSs = _elementBrowser.GetSelectedElementInfoCSs();
                // The combo box's selected value is passed as text, together with the checkbox
                // state and the element infos of the browser's current selection.
                oSetLoad.SetLoads(oElementInfoCSs, formDefineConnections.cbAccordingTo.SelectedValue.ToString(), formDefineConnections.checkBoxGoodCooperation.Checked);
                // Regeneration, the RefreshData exit code and closing happen only when the
                // browser's host form is a MODIFY2_TEST; in any other form the loads are set but
                // nothing is refreshed here.
                MODIFY2_TEST frm = _elementBrowser.FindForm() as MODIFY2_TEST;
                if (frm != null)
                {
                    DocumentManager.RegenerateWithRefreshActiveView(_commandData);
                    frm.ExitCode = FormExitCodes.RefreshData;
                    frm.Close();
                }
            }
        }
        #endregion DefineConnections
        #endregion his event handlers
    }
}
