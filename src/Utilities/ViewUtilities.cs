/*
 * Utilities for Revit views. ViewDuplicateWithDetailing runs Revit's duplicate-with-detailing
 * command by sending its keyboard shortcut once per copy the user asks for. It first rejects
 * sheets, then needs the shortcut settings and a shortcut bound to ID_DUPLICATE_WITH_DETAILING,
 * and otherwise shows a localized message and stops. GetAssemblyInstance returns the assembly
 * instance a view is associated with. Both methods log exceptions through DebugUtilities instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations.KeyboardShortcuts;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using System.Windows.Forms;
using Ac.Mui;
using Application = Autodesk.Revit.ApplicationServices.Application;
using View = Autodesk.Revit.DB.View;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
    public class ViewUtilities
    {
        ////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Method that duplicates the current view with details
        /// </summary>
        /// <param name="uIApplication"></param>
        public static void ViewDuplicateWithDetailing(UIApplication uIApplication)
        {
            try
            {
                Application app = uIApplication.Application;
                Document doc = uIApplication.ActiveUIDocument.Document;

                // Sheets are rejected with a localized message before any shortcut is loaded.
                if (doc.ActiveView.ViewType == ViewType.DrawingSheet)
                {
                    Utilities.ShowText(Localization.GetString("message054"));
                    return;
                }
                RevitShortcuts oRevitShortcuts = RevitShortcuts.Init(app);
                // If Init returns null, the method shows a localized message box and does nothing
                // more.
                if (oRevitShortcuts == null)
                {
                    String text = Localization.GetString("message053");
                    MessageBox.Show(text); return;
                }
                // Only the first shortcut is used; an empty list means no key sequence is
                // available to send.
                List<string> lstCommand = oRevitShortcuts.GetShortcuts("ID_DUPLICATE_WITH_DETAILING");
                if (lstCommand.Count == 0)
                {
                    String text = Localization.GetString("message053");
                    Utilities.ShowText(text);
                    return;
                }
                FormGetValue ff = new FormGetValue(Localization.GetString("globalCaptionDuplicateWithDetailing"), typeof(int), Localization.GetString("globalCaptionNumberOfViews"));
                ff.ShowDialog();
                if(ff.DialogResult == DialogResult.OK)
                {
                    FilteredElementCollector cols = new FilteredElementCollector(doc);
                    cols.OfClass(typeof(View)).WhereElementIsNotElementType();
                    foreach (Element e in cols) { };

                    // The count comes from the dialog's text box, and each iteration sends the
                    // shortcut once, so N=3 asks for three duplicates. Text that isn't an integer
                    // throws a FormatException, which the catch below logs.
                    int N = Convert.ToInt32(ff.tbValue.Text);
                    
                    for (int i = 0; i < N; i++)
                    {
                        SendKeys2Revit.Keys(lstCommand[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ViewDuplicateWithDetailing(Autodesk.Revit.ApplicationServices.Application app) ", ex);
            }
        }

        public static AssemblyInstance GetAssemblyInstance(Autodesk.Revit.DB.View view)
        {
            if (view == null)
                return null;
            try
            {
                // Returns null for a null view, when the lookup finds nothing, or when the element
                // isn't an AssemblyInstance, because the as cast then yields null.
                Element e = ElementInfoCS.GetElement(view.Document, view.AssociatedAssemblyInstanceId);
                if (e != null)
                {
                    AssemblyInstance ai = e as AssemblyInstance;
                    return ai;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetAssemblyInstance(View view)  ", ex);
            }
            return null;
        }
    }
}
