/*
 * Reacts to a tree node selection and receives the data grid by reference, so it may replace it.
 */
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Interfaces
    {
    public interface ITreeViewNodeCommandsProceeder
        {
        void AfterSelect(ref DataGridView dataGridView, TreeNode node);
        }
    }
