/*
 * Captures and restores a WinForms window's position, size, splitter position and form-specific
 * settings. The Form constructor takes a snapshot of a live form, and SetData later applies the
 * stored values to a form after fitting its bounds onto the primary screen. Both use GetSplitter
 * to find the SplitContainer. Both also exchange FormSpecificSettings with forms that implement
 * ISettingsProvider. The public fields and the parameterless constructor let an instance be
 * created empty and filled field by field.
 */
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.FormSettings
{
    public class FormData
    {
        public int X;
        public int Y;
        public int Height;
        public int Width;

        public int SplitterDistance;
        public SerializableDictionary<string, object> FormSpecificSettings;

        public FormData()
        {

        }

        /// <summary>
        /// SplitterDistance stays 0 when no SplitContainer is found, and SetData treats 0 as
        /// leaving the splitter unchanged.
        /// </summary>
        public FormData(Form form)
        {
            this.X = form.Location.X;
            this.Y = form.Location.Y;

            this.Height = form.Height;
            this.Width = form.Width;

            SplitContainer splitContainer = GetSplitter(form);
            if (splitContainer != null)
            {
                this.SplitterDistance = splitContainer.SplitterDistance;
            }

            if (form is ISettingsProvider)
            {
                this.FormSpecificSettings = (form as ISettingsProvider).Settings;
            }
        }

        /// <summary>
        /// Checks only the form's direct children and returns the first SplitContainer among them.
        /// Inside an ElementBrowser it searches exactly three levels down, taking a SplitContainer
        /// that is a direct child of a BidBrowser grandchild. Exceptions are logged and the result
        /// is null.
        /// </summary>
        private SplitContainer GetSplitter(Form form)
        {
            SplitContainer result = null;
            try
            {
                foreach (Control control in form.Controls)
                {
                    if (control is SplitContainer)
                    {
                        result = control as SplitContainer;
                        return result;
                    }
                    if (control is ElementBrowser)
                    {
                        foreach (Control c in control.Controls)
                        {
                            foreach (Control c2 in c.Controls)
                            {
                                if (c2 is BidBrowser)
                                {
                                    foreach (Control c3 in c2.Controls)
                                    {
                                        if (c3 is SplitContainer)
                                        {
                                            result = c3 as SplitContainer;
                                            return result;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" GetSplitter(System.Windows.Forms.Form form)  ", ex);
            }

            return result;
        }
        /// <summary>
        /// Negative coordinates are clamped to 0 before the screen fit. A window that overhangs the
        /// primary screen is then shifted back: with X=1800 and Width=400 on a 1920-wide screen,
        /// 2200 &gt; 1920, so X becomes 1520.
        /// </summary>
        public void SetData(Form form)
        {

            if (this.X < 0)
                this.X = 0;
            if (this.Y < 0)
                this.Y = 0;

            int h = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            int v = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;

            if ((this.X + this.Width) > h)
                this.X = h - this.Width;

            if ((this.Y + this.Height) > v)
                this.Y = v - this.Height;

            // Layout is suspended so the size, location and splitter changes are laid out once, at
            // ResumeLayout.
            form.SuspendLayout();

            form.Size = new System.Drawing.Size(this.Width, this.Height);
            form.Location = new System.Drawing.Point(this.X, this.Y);

            // settings specific for this form
            SplitContainer splitContainer = GetSplitter(form);
            if (splitContainer != null)
            {
                if (this.SplitterDistance > 0)
                {
                    splitContainer.SplitterDistance = this.SplitterDistance;
                }
            }

            if (form is ISettingsProvider)
            {
                (form as ISettingsProvider).Settings = this.FormSpecificSettings;
            }

            form.ResumeLayout();
        }
    }
}
