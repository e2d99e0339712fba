/*
 * Declares an element browser that adds no fields or methods of its own, so its empty constructor
 * leaves all of its behaviour to ElementBrowser.
 */
using System.Windows.Forms;

using Ac.Mui;
using RevitView = Autodesk.Revit.DB.View;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
public class ElementBrowserGroupingByParameters : ElementBrowser
  {
    public ElementBrowserGroupingByParameters()
    {
    }
  }
}
