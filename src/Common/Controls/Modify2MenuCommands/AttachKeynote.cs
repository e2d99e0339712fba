/*
 * Declares AttachKeynote, a class with only a parameterless constructor whose body is empty; it
 * keeps no state.
 */
using Autodesk.Revit.UI;
using System.Windows;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.KeyNotes;
using System.Linq.Expressions;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands
{
	public class AttachKeynote
	{
        public AttachKeynote()
        { 
        }
	}
}
