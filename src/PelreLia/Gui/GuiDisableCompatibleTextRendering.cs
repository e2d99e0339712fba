/*
 * Walks a form or user control and every nested control, switching buttons, labels, group boxes,
 * checked list boxes and property grids to GDI text rendering by setting
 * UseCompatibleTextRendering to false.
 */
using System.Windows.Forms;

namespace PelreLia.Gui
{
    public class GuiDisableCompatibleTextRendering
    {
        public static void Run(Form form)
        {
            RunRecursive(form);
        }

        public static void Run(UserControl userControl)
        {
            RunRecursive(userControl);
        }

        private static void RunRecursive(Control ctrl)
        {
            // ButtonBase also covers CheckBox and RadioButton. Controls of other types are left
            // unchanged.
            if (ctrl is ButtonBase)
            {
                ButtonBase but = (ButtonBase)ctrl;
                but.UseCompatibleTextRendering = false;
            }
            else if (ctrl is Label)
            {
                Label lbl = (Label)ctrl;
                lbl.UseCompatibleTextRendering = false;
            }
            else if (ctrl is GroupBox)
            {
                GroupBox box = (GroupBox)ctrl;
                box.UseCompatibleTextRendering = false;
            }
            else if (ctrl is CheckedListBox)
            {
                CheckedListBox box = (CheckedListBox)ctrl;
                box.UseCompatibleTextRendering = false;
            }
            else if (ctrl is PropertyGrid)
            {
                var box = (PropertyGrid)ctrl;
                box.UseCompatibleTextRendering = false;
            }


            // Children are visited whatever the parent's type, so panels and other containers pass
            // the setting down to everything they hold.
            foreach (Control c in ctrl.Controls)
            {
                RunRecursive(c);
            }
        }
    }
}
