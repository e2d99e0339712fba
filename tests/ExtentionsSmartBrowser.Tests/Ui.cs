using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ExtentionsSmartBrowser.Tests
{
    /// <summary>
    /// Answers the forms a job opens as a user would: each form that appears is handed once to the
    /// handler, on the form's own message loop.
    /// </summary>
    public static class Ui
    {
        public static void Answer(Action<Form> handler, Action job)
        {
            HashSet<Form> seen = new HashSet<Form>();
            Exception failure = null;
            EventHandler idle = (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (f.Visible && f.IsHandleCreated && seen.Add(f))
                    {
                        Form form = f;
                        form.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                handler(form);
                            }
                            catch (Exception ex)
                            {
                                failure = failure ?? ex;
                                form.Close();
                            }
                        }));
                    }
                }
            };
            Application.Idle += idle;
            // A form left unanswered fails the test instead of hanging the run.
            Timer watchdog = new Timer { Interval = 60000 };
            watchdog.Tick += (s, e) =>
            {
                watchdog.Stop();
                failure = failure ?? new TimeoutException("A form was left open: " + string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.Name)));
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Close();
            };
            watchdog.Start();
            try
            {
                job();
            }
            finally
            {
                watchdog.Stop();
                watchdog.Dispose();
                Application.Idle -= idle;
            }
            if (failure != null)
            {
                throw new InvalidOperationException("A form's handler failed", failure);
            }
        }

        /// <summary>Closes message boxes and hands other forms to the handler; the titles of the message boxes are kept.</summary>
        public static List<string> AnswerClosingMessages(Action<Form> handler, Action job)
        {
            List<string> messages = new List<string>();
            Answer(f =>
            {
                if (f.GetType().Name.Contains("MessageBox"))
                {
                    messages.Add(string.Join(" ", f.Controls.Cast<Control>().Select(c => c.Text)) + " " + f.Text);
                    f.Close();
                }
                else
                {
                    handler(f);
                }
            }, job);
            return messages;
        }

        /// <summary>Opens the control's context menu as a right-click does (Mono sets its source control only then).</summary>
        public static ContextMenuStrip OpenContextMenu(Control control)
        {
            ContextMenuStrip menu = control.ContextMenuStrip;
            menu.Show(control, new System.Drawing.Point(1, 1));
            typeof(ContextMenuStrip).GetMethod("SetSourceControl", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                ?.Invoke(menu, new object[] { control });
            return menu;
        }

        /// <summary>
        /// Right-clicks the grid's cell, made current by a click before, and opens the grid's menu,
        /// as a user does (Mono's right-click selects the cell and puts it into edit mode).
        /// </summary>
        public static ContextMenuStrip RightClick(DataGridViewCell cell)
        {
            DataGridView grid = cell.DataGridView;
            grid.CurrentCell = cell;
            System.Drawing.Rectangle bounds = grid.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, false);
            foreach (string handler in new[] { "OnMouseDown", "OnMouseUp" })
            {
                typeof(DataGridView).GetMethod(handler, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Right, 1, bounds.X + 5, bounds.Y + 5, 0) });
            }
            return OpenContextMenu(grid);
        }

        public static T Find<T>(this Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).First();
        }
    }
}
