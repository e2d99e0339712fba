// Stand-in for the maker's library Ac.Gui.Forms.Progress: a small progress window with a bar, a comment and a cancel button.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ac.Gui.Forms
{
    public static class Progress
    {
        private static Form form;
        private static ProgressBar bar;
        private static Label comment;
        private static Button cancel;

        public static bool IsShown
        {
            get { return form != null; }
        }

        public static bool WasTerminatedByUser { get; private set; }

        public static void Show(bool showCancelButton)
        {
            Show("", showCancelButton);
        }

        public static void Show(string caption, bool showCancelButton)
        {
            if (form == null)
            {
                form = new Form { Text = caption, Width = 360, Height = 130, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, ShowInTaskbar = false };
                comment = new Label { Left = 10, Top = 8, Width = 320, Text = caption };
                bar = new ProgressBar { Left = 10, Top = 30, Width = 320, Style = ProgressBarStyle.Marquee };
                cancel = new Button { Left = 255, Top = 60, Text = "Cancel" };
                cancel.Click += (s, e) => WasTerminatedByUser = true;
                form.Controls.AddRange(new Control[] { comment, bar, cancel });
            }
            WasTerminatedByUser = false;
            form.Text = caption;
            cancel.Visible = showCancelButton;
            form.Show();
            Application.DoEvents();
        }

        public static void Hide()
        {
            if (form != null)
            {
                form.Close();
                form.Dispose();
                form = null;
            }
        }

        public static void Hide(bool resetTerminated)
        {
            Hide();
            if (resetTerminated) WasTerminatedByUser = false;
        }

        public static void ProgressInit(int count)
        {
            if (form == null) return;
            bar.Style = ProgressBarStyle.Continuous;
            bar.Minimum = 0;
            bar.Maximum = Math.Max(count, 1);
            bar.Value = 0;
            Application.DoEvents();
        }

        public static void ProgressNext()
        {
            if (form == null) return;
            if (bar.Value < bar.Maximum) bar.Value++;
            Application.DoEvents();
        }

        public static void ProgressMargue()
        {
            if (form == null) return;
            bar.Style = ProgressBarStyle.Marquee;
            Application.DoEvents();
        }

        public static void SetComment(string text)
        {
            if (form == null) return;
            comment.Text = text;
            Application.DoEvents();
        }

        public static void SetStatus(string text)
        {
            SetComment(text);
        }

        public static void ShowCancelButton()
        {
            if (form != null) cancel.Visible = true;
        }

        public static void HideCancelButton()
        {
            if (form != null) cancel.Visible = false;
        }
    }
}
