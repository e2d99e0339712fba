/*
 * Keeps a list of commands for a tree view node and finds them by command type, returning the
 * first match or its value.
 */
using System;
using System.Collections.Generic;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    public class TreeViewNodeCommands
    {
        /// <summary>
        /// Only the constructor that takes a first command creates this list; after the
        /// parameterless constructor it stays null until assigned.
        /// </summary>
        public List<TreeViewNodeCommand> Commands;

        public TreeViewNodeCommands(TreeViewNodeCommandType oType, ref object oValue)
        {
            Commands = new List<TreeViewNodeCommand>();

            Commands.Add(new TreeViewNodeCommand ( oType,ref oValue));
        }

        public TreeViewNodeCommands()
        {
        }

        public void AddCommand(TreeViewNodeCommandType oType,ref object oValue)
        {
            Commands.Add(new TreeViewNodeCommand(oType,ref oValue));
        }

        public void RemoveCommand(TreeViewNodeCommand item)
        {
            Commands.Remove(item);
        }

        /// <summary>
        /// Searches in insertion order, so when several commands share a type the earliest one
        /// wins; null means none matched.
        /// </summary>
        public TreeViewNodeCommand  GetCommand(TreeViewNodeCommandType oCommandType)
        {
            foreach (TreeViewNodeCommand oCommand in Commands)
            {
                if (oCommand.Type == oCommandType)
                {
                    return oCommand;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null both when no command of that type exists and when the matching command's
        /// value is null.
        /// </summary>
        public object GetCommandValue(TreeViewNodeCommandType oCommandType)
        {
            object oReturn = null;
            TreeViewNodeCommand oCommand = GetCommand(oCommandType);

            if (oCommand != null)
            {
                oReturn = oCommand.Value;
            }

            return oReturn;
        }
        	
    }
}
