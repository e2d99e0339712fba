/*
 * Declares LocalApplicationData, a class with only an empty parameterless constructor.
 */
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
	public class LocalApplicationData
	{
        public LocalApplicationData()
        {
        }
	}
}
