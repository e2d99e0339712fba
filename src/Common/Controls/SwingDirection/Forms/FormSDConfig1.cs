/*
 * Blank Windows Forms window; the constructor only runs designer-generated initialization.
 */
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SwingDirection.Forms
{
    public partial class FormSDConfig1 : Form
    {
        public FormSDConfig1()
        {
            InitializeComponent();
        }
    }
}
