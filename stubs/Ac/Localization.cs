// Stand-in for the maker's library Ac.Mui (its string tables): every text is its key, so no string table is written.
using System.Windows.Forms;

namespace Ac.Mui
{
    public static class Localization
    {
        /// <summary>Returns the key; the caller formats any arguments into it.</summary>
        public static string GetString(string key)
        {
            return key;
        }

        /// <summary>Returns the key followed by the arguments.</summary>
        public static string GetString(string key, params object[] args)
        {
            return args == null || args.Length == 0 ? key : key + " " + string.Join(" ", args);
        }

        /// <summary>Sets the text of the control and of every nested control and menu item from its name.</summary>
        public static void SetControlsText(Control control)
        {
            if (!string.IsNullOrEmpty(control.Name) && !(control is TextBoxBase) && !(control is ComboBox))
            {
                control.Text = GetString(control.Name);
            }
            foreach (Control child in control.Controls)
            {
                SetControlsText(child);
            }
            if (control is ToolStrip strip)
            {
                foreach (ToolStripItem item in strip.Items)
                {
                    if (!string.IsNullOrEmpty(item.Name)) item.Text = GetString(item.Name);
                }
            }
        }
    }
}
