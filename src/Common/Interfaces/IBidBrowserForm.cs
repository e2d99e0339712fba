/*
 * Lets a browser form apply a row filter based on a tree node.
 */
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Interfaces
    {
    public interface IBidBrowserForm
        {
        void SetRowFilter( TreeNode node );
        }
    }
