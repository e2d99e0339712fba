/*
 * Subclass of ElementBrowserModify2 that adds no members; its parameterless constructor only
 * chains to the base constructor, so all behavior comes from the base browser.
 */
using System.Windows.Forms;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2.Controllers;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.CategoryConfiguration
{
    public class CategoryConfiguration_EB2Inherited : ElementBrowserModify2
    {
        public CategoryConfiguration_EB2Inherited()
            : base()
        {
        }
    }
}
