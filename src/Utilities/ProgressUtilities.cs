/*
 * Shows a progress display titled with the component display name and a status text, hiding the
 * current one first. ShowByCode turns a message code into text and then follows the same path.
 * Errors are logged, not thrown.
 */
using System;
using Autodesk.Revit.UI;

using Ac.Gui.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
	public class ProgressUtilities
	{
		public static void Show(string statusText)
		{
			try
			{
				// A failing Hide is ignored on purpose so the Show below still runs.
				Progress.Hide();
            }
            catch
            {
            }

            try
            {
                string comName = ConfigAppDomain.GetComponentDisplayName();
                Progress.Show(comName, true);
                Progress.SetStatus(statusText);
			}
			catch (Exception e)
			{
                DebugUtilities.WriteLine(" Show(string statusText)  ", e);
			}
		}

		public static void ShowByCode(string statusTextCode)
		{
			try
			{

				string txt = Utilities.GetMessageText(statusTextCode);
				Show(txt);
			}
			catch (Exception e)
			{
                DebugUtilities.WriteLine(" Show()  ", e);
			}
		}
	}
}
