/*
 * Describes a command aimed at a tree view node: a TreeViewNodeCommandType paired with an untyped
 * value, with a parameterless constructor for serialization and one that sets both fields.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Analysis;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    [Flags]
    public enum TreeViewNodeCommandType { ShowAtCurrentView, IsolateAtCurrentView, CreateSectionAndIsolate, IsolateAtTreeViewNode, OpenElementProperties, ShowAtActiveView }

    [Serializable()]
    public class TreeViewNodeCommand
    {
        public TreeViewNodeCommandType Type;
        public object Value;

        /// <summary>
        /// The value is passed by ref but only read, so the caller's variable is left unchanged.
        /// </summary>
        public TreeViewNodeCommand(TreeViewNodeCommandType oType, ref object oValue)
        {
            Type = oType;
            Value = oValue;
        }

        public TreeViewNodeCommand()
        {
        }
    }
}
