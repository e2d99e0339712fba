/*
 * Loads a family file into the active document and reports the outcome through a result code and,
 * when asked, a localized message box. Also provides a selection filter that admits elements by
 * category id. LoadFamily returns the family only on success and null in every other case.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
    public class FamilyLoaderUtilities
    {
        /// <summary>
        /// LoadFamily sets only FileNotFound, AlreadyExistsOrRevitFailed and Loaded; on an
        /// exception the caller's value is left as it was.
        /// </summary>
        public enum LoadFamilyResult { Unknown, AlreadyExistsOrRevitFailed, FileNotFound, LibraryNotFound, Loaded }

        public static Family LoadFamily(UIApplication application, string FileName,bool ShowMessage, ref LoadFamilyResult resultCode)
        {
            try
            {
                Family family = null;
                if (File.Exists(FileName))
                {
                    // Document.LoadFamily modifies the document, so the caller needs an open
                    // transaction; a false result is reported as already loaded or failed.
                    if (application.ActiveUIDocument.Document.LoadFamily(FileName, out family))
                    {
                        resultCode = LoadFamilyResult.Loaded;
                        if (ShowMessage)                            
                            MessageBox.Show(Localization.GetString("messageLoadFamily001", FileName), ConfigAppDomain.GetComponentDisplayName());

                        return family;
                    }
                    else
                    {
                        resultCode = LoadFamilyResult.AlreadyExistsOrRevitFailed;
                        if (ShowMessage)
                            MessageBox.Show(Localization.GetString("messageLoadFamily002",FileName), ConfigAppDomain.GetComponentDisplayName());
                    }
                }
                else
                {
                    resultCode = LoadFamilyResult.FileNotFound;
                    if (ShowMessage)
                        MessageBox.Show(Localization.GetString("messageLoadFamily003", FileName), ConfigAppDomain.GetComponentDisplayName());
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from localization or the message box, is logged,
                // and the method falls through to return null.
                DebugUtilities.WriteLine(" LoadFamily(Autodesk.Revit.UI.UIApplication application  ", ex);
            }
            return null;
        }

    }

    #region Selection Rectangle 

    public class SelectionFilterWithNeededCategories : ISelectionFilter
    {
        /// <summary>
        /// Holds the integer category ids allowed for picking. It must be set before AllowElement
        /// runs, which reads it without a null check.
        /// </summary>
        public List<int> neededCatIds;
        /// <summary>
        /// Args: neededCatIds, список integer value catForSelection которые разрешено выделять
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public bool AllowElement(Element element)
        {
            if (element != null && element.Category != null && neededCatIds.Contains(element.Category.Id.IntegerValue))
                return true;
            return false;
        }

        /// <summary>
        /// Always false, so picks of faces, edges or points are rejected and only whole elements
        /// can be chosen.
        /// </summary>
        public bool AllowReference(Autodesk.Revit.DB.Reference refer, Autodesk.Revit.DB.XYZ point)
        {
            return false;
        }
    }
    #endregion

}
