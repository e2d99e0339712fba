// Stand-in for the maker's library Ac.Mui.SendKeys2Revit: sends a Revit keyboard shortcut as keystrokes to the
// active window. The host example does not act on keys, so under it the keys reach no command.
using System.Windows.Forms;

namespace Ac.Mui
{
    public static class SendKeys2Revit
    {
        public static void Keys(string shortcut)
        {
            SendKeys.SendWait(shortcut);
        }
    }
}
