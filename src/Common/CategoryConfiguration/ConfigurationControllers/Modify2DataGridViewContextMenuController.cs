/*
 * Context-menu controller for the Modify2 data grid that adds no commands of its own. Its
 * InitalizeMenuCommands override only hands off to the base controller's initialization.
 */
using System.Windows.Forms;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.CategoryConfiguration.ConfigurationControllers
{
    public class Modify2DataGridViewContextMenuController : Modify2CommonCommandsCntroller
    {
        public Modify2DataGridViewContextMenuController()
        {
        }
        #region Menu Code
        /// <summary>
        /// Procedure for RowSet ContextMenu Initalization for 
        /// Elements Browser Modify2 Data Grid View
        /// </summary>
        public override void InitalizeMenuCommands()
        {
            // Without this call, the base class's menu initialization would not run for this
            // controller.
            base.InitalizeMenuCommands();
        }
        #endregion
    }
}
