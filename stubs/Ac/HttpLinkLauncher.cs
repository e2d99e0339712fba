// Stand-in for the maker's library Ac.Gui.Controls.HttpLinkLauncher: opens a link with the system's handler.
using System.Diagnostics;

namespace Ac.Gui.Controls
{
    public static class HttpLinkLauncher
    {
        /// <summary>Returns false when no program could open the link.</summary>
        public static bool OpenLink(string url)
        {
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
