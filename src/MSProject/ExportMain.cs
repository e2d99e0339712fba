/*
 * Exports a grouped DataTable for Microsoft Project and opens the result. The table must contain
 * all required columns, otherwise a message is shown and nothing is written. MSProjectCreator
 * builds the data with grouping keys Level, Category, Family and Mark+Type, then writes it to a
 * uniquely named XML file in the temp folder. The program then opens that file, and if starting it
 * fails, Explorer shows the file selected instead.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;

using Autodesk.Revit.UI;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.MSProject
{
    public class ExportMain
    {
        /// <summary>
        /// The program that opens the file: the setting BID_MSPROJECT_PROGRAM (an environment
        /// variable) when it is set, else Microsoft Project's WinProj.exe.
        /// </summary>
        private static string MSProjectProgram
        {
            get { return Environment.GetEnvironmentVariable("BID_MSPROJECT_PROGRAM") ?? "WinProj.exe"; }
        }

        public void ExportToMSProject(DataTable dt)
        {
            // The first missing column stops the export with a message, before any file is
            // created.
            foreach (string key in new[] { "Level", "Category", "Family", "Mark", "Type", "Duration", "Cost", "BID_Phase" })
            {
                if (!dt.Columns.Contains(key))
                {
                    MessageBox.Show("Please make sure that Level, Category, Family, Mark, Type, Duration, Cost, BID_Phase are selected in grouping");
                    return;
                }
            }

            MSProjectCreator msprojectCreator = new MSProjectCreator(dt, new[] { "Level", "Category", "Family", "Mark+Type" });
            // Create runs before WriteToXML, so the file holds the built data.
            msprojectCreator.Create();
            
            string path = System.IO.Path.GetTempPath();
            // A GUID file name keeps repeated exports from overwriting each other in the shared
            // temp folder.
            string fileName = Guid.NewGuid().ToString() + ".xml";
            string xmlFile = System.IO.Path.Combine(path, fileName);
            msprojectCreator.WriteToXML(xmlFile);

            try
            {
                // The path is quoted so that spaces in the temp path reach the program as one
                // argument.
                System.Diagnostics.Process.Start(MSProjectProgram, "\"" + xmlFile + "\"");
            }
            catch
            {

                // If the program cannot be started, e.g. because it is not installed, Explorer
                // opens with the written file selected so it can be found by hand.
                System.Diagnostics.Process.Start("explorer.exe", "/select, " + xmlFile);
            }
        }
    }
}
