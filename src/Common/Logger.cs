using System;
using System.Data;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Autodesk.Revit.DB;
using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    /// <summary>
    /// Logger class
    /// </summary>
    public static class Logger
    {
        //========================================================================================
        #region Data Members

        /// <summary>
        /// Store information as strings
        /// </summary>
        private static DataTable data;

        //========================================================================================
        #endregion Data Members

        //========================================================================================
        #region Methods

        public static void Init()
        {
            // Replaces any existing table, so earlier log lines are dropped.
            try
            {
                data = new DataTable();
                // Tables created here have only the text column; a later WriteLine with elements
                // adds the element-array column when it is missing.
                data.Columns.Add("LogData");
            }
            catch (Exception ex) { DebugUtilities.WriteLine(" Init() ", ex); }
        }


        public static void Dispose()
        {
            try
            {
                if (data != null) { data.Dispose(); }
                data = null;
                // Forces a collection so the released table, which may hold element references, is
                // freed at once.
                GC.Collect();
            }
            catch (Exception ex) { DebugUtilities.WriteLine(" Dispose() ", ex); }
        }


        /// <summary>
        /// Add line to  System.Data.DataTable with logging information
        /// </summary>
        /// <param name="text">Logging string content</param>
        public static void WriteLine(string text)
        {
            try
            {
                // Creates the table on first use, so calls before Init still log.
                if (data == null) { Init(); }
                data.Rows.Add(text);
            }
            catch (Exception ex) { DebugUtilities.WriteLine(" WriteLine(string item) ", ex); }
        }

     
        /// <summary>
        /// Add line to  System.Data.DataTable with logging information
        /// </summary>
        /// <param name="text">Logging string content</param>
        public static void WriteLine(string text, Element[] elements)
        {
            try
            {
                // A table made here has both the text and element-array columns, a text-only
                // table gains the array column below, and text-only rows leave the array empty.
                if (data == null)
                {
                    data = new DataTable();
                    data.Columns.Add("LogData");
                    data.Columns.Add("ElementArray", typeof(Element[]));
                }
                if (!data.Columns.Contains("ElementArray")) { data.Columns.Add("ElementArray", typeof(Element[])); }
                data.Rows.Add(text, elements);
            }
            catch (Exception ex) { DebugUtilities.WriteLine("  WriteLine(string text, Element[] elements)  ", ex); }
        }


        /// <summary>
        /// Show FormShowData Data registered
        /// </summary>
        public static void Show(string captionForm, EventHandler shownEventHandler = null, FormClosingEventHandler formClosingEventHandler = null)
        {
            try
            {
                // Nothing is shown when no log exists or it holds no rows.
                if (data != null)
                {
                    if (data.Rows.Count > 0)
                    {
                        // The dialog binds to the table's default view, so it shows the live log
                        // rows rather than a copy.
                        FormShowData formShowData = new FormShowData(data.DefaultView, captionForm, DataGridViewSelectionMode.FullRowSelect, true);
                        formShowData.dataGrid.ColumnHeadersVisible = false;
                        formShowData.SetFormLocationByMouse = false;
                        formShowData.StartPosition = FormStartPosition.CenterScreen;
                        if (shownEventHandler != null) formShowData.Shown += shownEventHandler;
                        if (formClosingEventHandler != null) formShowData.FormClosing += formClosingEventHandler;
                        // Modal, so the handlers supplied above run while the call is blocked.
                        formShowData.ShowDialog();
                    }
                }
            }
            catch (Exception ex) { DebugUtilities.WriteLine(" Show(stri2ng captionForm) ", ex); }
        }

        /// <summary>
        /// Show FormShowData Data registered
        /// </summary>
        public static void Show()
        {
            Show(Localization.GetString("globalCaptionReport"));
        }


        //========================================================================================
        #endregion Methods
    }
}
