/*
 * WinForms helpers for placing forms near the mouse and checking numeric text boxes.
 * SetFormLocationByMouse centers a form on the cursor through CalcUpperCornerFromCenterPoint, then
 * clamps it into the working area of the screen under the cursor. CheckNumber accepts comma or
 * period as the decimal point, rounds the value and rewrites it through Format, then flags text
 * that isn't numeric or is out of range by background color. It stores each box's normal
 * background in a shared static dictionary keyed by parent and control name, so the color can be
 * restored on later calls. ReadOnlyField switches a box's read-only flag together with its
 * background.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    public class MyGUI
    {
        static Dictionary<string, Color> lastBgColors;

        public static void SetFormLocationByMouse(Form form)
        {
            Point p = CalcUpperCornerFromCenterPoint(Control.MousePosition, form.Size);

            Screen scn;
            scn = Screen.FromPoint(Control.MousePosition);

            // The left and top edges are clamped to 0 and the right and bottom edges to the
            // working area's width and height. For example, a 400-wide form centered at X=1900 on
            // a 1920-wide area starts at 1700, which is pushed back to 1520.
            if (p.X <0)
            {
                p = new Point(0, p.Y);
            }
            else
            {
                if ((p.X + form.Width) > scn.WorkingArea.Width)
                {
                    p = new Point(scn.WorkingArea.Width - form.Width, p.Y);
                }
            }

            if (p.Y < 0)
            {
                p = new Point(p.X, 0);
            }
            else
            {
                if ((p.Y + form.Height) > scn.WorkingArea.Height)
                {
                    p = new Point(p.X, scn.WorkingArea.Height - form.Height);
                }
            }
            form.Location = p;
        }

        public static Point CalcUpperCornerFromCenterPoint(Point center, Size size)
        {
            // Integer division halves the size, so center (500,300) with size 201x100 gives
            // (400,250).
            return new Point(center.X - size.Width / 2, center.Y - size.Height / 2);
        }

        /// <summary>
        /// With raiseError True or UseDefault, bad input colors the box; with False, the box keeps
        /// its remembered background. Only True also shows a message box and refocuses the box.
        /// Returns true only if the text is numeric and its rounded value lies within min..max
        /// inclusive.
        /// </summary>
        public static bool CheckNumber(ref TextBox tb, double min, double max, TriState raiseError, int digitsAfterDecimal)
        {
            if (lastBgColors == null)
            {
                lastBgColors = new Dictionary<string, Color>();
            }

            Color DEFAULT_BG = System.Drawing.SystemColors.Window;
            Color ERROR_BG = default(Color);
            // Read-only boxes are marked LightCoral, and editable ones are marked Red.
            if (tb.ReadOnly)
            {
                ERROR_BG = Color.LightCoral;
            }
            else
            {
                ERROR_BG = Color.Red;
            }

            string t = tb.Text;
            //Clean Up
            t = t.Replace(",", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            // Commas and periods both become the current culture's decimal separator, so "3,5" and
            // "3.5" parse the same way.
            t = t.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

            // The background is recorded only when it isn't one of the marking colors, so a box
            // already flagged keeps its earlier normal color as the value to restore.
            if ((tb.BackColor != Color.Red & tb.BackColor != Color.LightCoral & tb.BackColor != Color.Yellow))
            {
                lastBgColors[tb.Parent.Name + " : " + tb.Name] = tb.BackColor;
            }
            // The key joins the parent's name and the box's name, so the box must have a parent.
            DEFAULT_BG = lastBgColors[tb.Parent.Name + " : " + tb.Name];
            if (!(Information.IsNumeric(t)))
            {
                if (raiseError == TriState.UseDefault | raiseError == TriState.True)
                {
                    tb.BackColor = ERROR_BG;
                }
                else
                {
                    tb.BackColor = DEFAULT_BG;
                }
                if (raiseError == TriState.True)
                {
                    Interaction.MsgBox("Enter correct number", MsgBoxStyle.Exclamation, "Wrong value");
                    tb.Focus();
                }
                return false;
            }
            double maxr;
            // The value is rounded and then rewritten in the box. For example, "3.14159" with 2
            // digits becomes 3.14, shown as "3.14", and the text is replaced even if the range
            // check then fails.
            double val = Math.Round(Convert.ToDouble(t), digitsAfterDecimal);
            t = val.ToString();
            t = Format(t, digitsAfterDecimal);
            tb.Text = "";
            tb.Text = t;

            // The range check uses the rounded text, so rounding can push a value out of range:
            // 9.996 with max 9.99 and 2 digits becomes 10.00 and fails.
            maxr = Convert.ToDouble(t);
            if (maxr < min | maxr > max)
            {
                if (raiseError == TriState.UseDefault | raiseError == TriState.True)
                {
                    tb.BackColor = ERROR_BG;
                }
                else
                {
                    tb.BackColor = DEFAULT_BG;
                }
                if (raiseError == TriState.True)
                {

                    Interaction.MsgBox("Value must be between " + min + " and " + max, MsgBoxStyle.Exclamation, "Wrong value");
                    tb.Focus();
                }
                return false;
            }
            tb.BackColor = DEFAULT_BG;
            return true;
        }

        public static string Format(object num, int digitsAfterDecimal)
        {
            return Strings.FormatNumber(num, digitsAfterDecimal, TriState.True, TriState.UseDefault,
            TriState.False);
        }

        //Sets appearnace of controls to regular or readonly-mode
        public static void ReadOnlyField(ref TextBox ctrl, bool IsReadOnly)
        {
            if ((IsReadOnly))
            {
                ctrl.BackColor = System.Drawing.SystemColors.Control;
            }
            else
            {
                ctrl.BackColor = System.Drawing.SystemColors.Window;
            }
            ctrl.ReadOnly = IsReadOnly;

        }
    }

}
