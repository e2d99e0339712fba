/*
 * Places generic-model openings in host walls wherever a window from a linked model lies.
 * APelreLia gathers top-level window instances from every linked document, asks the user for an
 * opening type, and maps each window's bounding box and location point into host coordinates
 * through its link instance transform. Host walls and generic models whose boxes meet that box are
 * collected. If none of those generic models already has the window's width and height
 * (CheckIfExistsGoodOpening, sizes read by GetDimensions), a type of that size is found or
 * duplicated and an instance is placed on each wall. Type names come from a saved naming scheme or
 * a default format, and the scheme is written back. Because a SubTransaction is started and
 * elements are created, the call must run inside an open Transaction on the active document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.Creation;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Autodesk.Revit.NotificationSystem;
using Autodesk.Revit.Utility;
using Autodesk.Revit.DB.Structure;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Openings
{
    public class OpeningWinodws
    {
        public static Result APelreLia(ExternalCommandData commandData)
        {
            // RevitDAA is the active host document; new types and instances are created there,
            // while windows are read from the linked documents.
            Autodesk.Revit.DB.Document RevitDAA = commandData.Application.ActiveUIDocument.Document;
            CategoryBrowserController categoryBrowserController = new CategoryBrowserController();

            List<LinkedDocumentInformation> LDIs = DocumentManager.GetLinkedDocumentsInformation(commandData.Application.ActiveUIDocument.Document);
            // Walls collects the window instances (OST_Windows) from every link, not walls.
            List<Element> Walls = new List<Element>();
            foreach (LinkedDocumentInformation LDI in LDIs)
            {
                FilteredElementCollector collector = new FilteredElementCollector(LDI.document);
                IList<Element> multipleElement = collector.OfCategory(BuiltInCategory.OST_Windows).WhereElementIsNotElementType().ToList();
                Walls.AddRange(multipleElement);
            }

            List<Element> good_windows = new List<Element>();
            foreach (Element el in Walls)
            {
                if (el != null)
                {
                    if (el is FamilyInstance)
                    {
                        FamilyInstance fi = el as FamilyInstance;
                        // Nested instances, those with a SuperComponent, are skipped, so a window
                        // nested in another family does not get its own opening.
                        if (fi != null && fi.SuperComponent == null)
                        {
                            good_windows.Add(el);
                        }
                    }
                }
            }

            // If the user picks no type, nothing is created and the method still returns
            // Succeeded.
            FamilySymbol element_selected = Utilities.SelectionUtils.PromptUserToSelectFamilySymbolOpening(commandData, BuiltInCategory.OST_GenericModel, "Select Opening", categoryBrowserController);
            
            if (element_selected != null)
            {
                NewTypeNaming newTypeNamingEntity = null;

                newTypeNamingEntity = (ExtentionsSmartBrowser.Forms.NewTypeNaming)Utilities.ApplicationData.DeserializeXml(typeof(NewTypeNaming), ExtentionsSmartBrowser.Forms.TypeNamingXML.WindowsTypeNamingFile);

                // A saved scheme whose Name equals DefaultString counts as no scheme, so default
                // naming is used.
                if (newTypeNamingEntity != null) if (newTypeNamingEntity.Name == ExtentionsSmartBrowser.Forms.TypeNamingXML.DefaultString) newTypeNamingEntity = null;
                string newSufix = "";    
                if (newTypeNamingEntity != null)
                {
                    newSufix = newTypeNamingEntity.Suffix;
                    // An empty suffix starts at "a" so getNextSymbolFromSymbol has a value to
                    // advance from.
                    if (newSufix == "") newSufix = "a";
                }

                foreach (Element el in good_windows)
                {
                    // Windows without a model bounding box are skipped.
                    BoundingBoxXYZ bb = el.get_BoundingBox(null);
                    if (bb != null)
                    {
                        LinkedDocumentInformation LDI = DocumentManager.GetLinkedDocument(LDIs, el);
                        Transform tr = LDI.instance.GetTransform();

                        XYZ XYZ_a = LDI.instance.GetTransform().OfPoint(bb.Min);
                        XYZ XYZ_b = LDI.instance.GetTransform().OfPoint(bb.Max);
                        // The box corners come from the link's coordinates, and a transform can
                        // swap them, so the outline is rebuilt per axis. Example, a link rotated
                        // 180° about Z: Min (1,2,0) maps to (-1,-2,0) and Max (3,4,3) maps to
                        // (-3,-4,3), which gives an outline from (-3,-4,0) to (-1,-2,3). The
                        // outline uses only these two corners.
                        XYZ XYZ_min = new XYZ(Math.Min(XYZ_a.X, XYZ_b.X), Math.Min(XYZ_a.Y, XYZ_b.Y), Math.Min(XYZ_a.Z, XYZ_b.Z));
                        XYZ XYZ_max = new XYZ(Math.Max(XYZ_a.X, XYZ_b.X), Math.Max(XYZ_a.Y, XYZ_b.Y), Math.Max(XYZ_a.Z, XYZ_b.Z));
                        XYZ locationPoint = MyGeometry.GetLocationPointPoint(el);
                        // The window's location point is also taken into host coordinates; it is
                        // later projected onto each wall.
                        XYZ locationPoint_t = LDI.instance.GetTransform().OfPoint(locationPoint);

                        BoundingBoxIntersectsFilter bbifilter = new BoundingBoxIntersectsFilter(new Outline(XYZ_min, XYZ_max));
                        
                        FilteredElementCollector ec = new FilteredElementCollector(RevitDAA);
                        // rooms holds the host walls whose bounding boxes meet the window box;
                        // each of them receives an opening.
                        IList<Element> rooms = ec.OfCategory(BuiltInCategory.OST_Walls).WherePasses(bbifilter).ToList();
                        // A new collector is needed because filters on a FilteredElementCollector
                        // accumulate, so reusing ec would combine both category filters.
                        ec = new FilteredElementCollector(RevitDAA);
                        IList<Element> existingOpeners = ec.OfCategory(BuiltInCategory.OST_GenericModel).WherePasses(bbifilter).ToList();

                        // If any generic model in the box already matches the window's size, this
                        // window gets no new opening on any wall.
                        if (!(CheckIfExistsGoodOpening(el, existingOpeners)))
                        {
                            // GetDimensions overwrites these defaults with sizes in the host's
                            // display units, or with 0 if reading fails.
                            double width = 1;
                            double height = 1;
                            GetDimensions(el, ref width, ref height, RevitDAA);
                            // A new type is duplicated only when the chosen family has no type
                            // with this width and height.
                            FamilySymbol fam_symbol = ExtentionsSmartBrowser.Forms.CategoryBrowserController.FindFamilySymbolInFamily(element_selected.Family, width, height, RevitDAA);
                            if (fam_symbol == null)
                            {
                                SubTransaction transaction = new SubTransaction(RevitDAA);
                                transaction.Start();
                                string newTypeName = "";
                                if (newTypeNamingEntity == null)
                                {
                                    newTypeName = ExtentionsSmartBrowser.Forms.CategoryBrowserController.FormatDefaultName(element_selected, el, element_selected.Family, RevitDAA);
                                }
                                else
                                {
                                    // The suffix advances until separator plus suffix is unused in
                                    // the family, then advances once more after use, so the next
                                    // new type in this run starts from a fresh suffix.
                                    while (!StringUtilities.isValidSymbol(newTypeNamingEntity.Separator, newSufix, element_selected.Family))
                                    {
                                        newSufix = StringUtilities.getNextSymbolFromSymbol(newSufix);
                                    }

                                    newTypeName = newTypeNamingEntity.Name + newTypeNamingEntity.Separator + newSufix;
                                    newSufix = StringUtilities.getNextSymbolFromSymbol(newSufix);
                                }
                                if (ExtentionsSmartBrowser.Forms.CategoryBrowserController.IsFamilyTypeNameValid(newTypeName, element_selected.Family))
                                {
                                    fam_symbol = (FamilySymbol)element_selected.Duplicate(newTypeName);
                                }
                                else
                                {
                                    // On a name clash, a space and a counter are appended: if "X"
                                    // and "X 1" exist, the loop ends at "X 2".
                                    int inc = 1;
                                    string newTypeName2 = newTypeName;
                                    newTypeName2 = newTypeName2 + " " + inc;
                                    while (!ExtentionsSmartBrowser.Forms.CategoryBrowserController.IsFamilyTypeNameValid(newTypeName2, element_selected.Family))
                                    {
                                        newTypeName2 = newTypeName;
                                        inc = inc + 1;
                                        newTypeName2 = newTypeName2 + " " + inc;
                                    }
                                    fam_symbol = (FamilySymbol)element_selected.Duplicate(newTypeName2);
                                }

                                try
                                {
                                    transaction.Commit();
                                }
                                catch { }

                                // The display-unit sizes are converted back to API units before
                                // they are written to the new type's WINDOW_HEIGHT and
                                // WINDOW_WIDTH.
                                double width_new = MyUnit.CovertToAPI(width, RevitDAA, UnitType.UT_Length);
                                double height_new = MyUnit.CovertToAPI(height, RevitDAA, UnitType.UT_Length);

                                ElementInfoCS.SetParameterValue(fam_symbol, BuiltInParameter.WINDOW_HEIGHT, height_new);
                                ElementInfoCS.SetParameterValue(fam_symbol, BuiltInParameter.WINDOW_WIDTH, width_new);
                            }
                            if (fam_symbol != null)
                            {
                                // One instance is placed per intersecting wall, hosted on that
                                // wall and its level.
                                foreach (Element l in rooms)
                                {
                                    LocationCurve lc = MyGeometry.GetLocationCurve(l);
                                    // A null projection result means the wall gets no opening.
                                    IntersectionResult ir = lc.Curve.Project(locationPoint_t);
                                    if (ir != null)
                                    {
                                        if (ir.XYZPoint != null)
                                        {
                                            // Only X and Y come from the wall projection; Z stays
                                            // the window's height in host coordinates.
                                            XYZ newPosition = new XYZ(ir.XYZPoint.X, ir.XYZPoint.Y, locationPoint_t.Z);
                                            FamilyInstance newFI2 = RevitDAA.Create.NewFamilyInstance(newPosition, fam_symbol, l, l.Level, StructuralType.NonStructural);
                                            if (newFI2 != null)
                                            {
                                                double width_new = MyUnit.CovertToAPI(width, RevitDAA, UnitType.UT_Length);
                                                double height_new = MyUnit.CovertToAPI(height, RevitDAA, UnitType.UT_Length);
                                                // The instance gets GENERIC_HEIGHT and GENERIC_WIDTH
                                                // from the same converted values used for the type's
                                                // window parameters.
                                                ElementInfoCS.SetParameterValue(newFI2, BuiltInParameter.GENERIC_HEIGHT, height_new);
                                                ElementInfoCS.SetParameterValue(newFI2, BuiltInParameter.GENERIC_WIDTH, width_new);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Saving the scheme keeps the advanced suffix for the next run. Without a scheme,
                // one with DefaultString in all three fields is written, which a later run reads
                // again as no scheme.
                if (newTypeNamingEntity != null)
                    ApplicationData.SerializeXml(newTypeNamingEntity, TypeNamingXML.WindowsTypeNamingFile);
                else
                {
                    newTypeNamingEntity = new NewTypeNaming(TypeNamingXML.DefaultString, TypeNamingXML.DefaultString, TypeNamingXML.DefaultString);
                    ApplicationData.SerializeXml(newTypeNamingEntity, TypeNamingXML.WindowsTypeNamingFile);
                }

            }


            return Result.Succeeded;
        }

         /// <summary>
         /// Returns true when any given element has the same width and height as the linked window,
         /// compared with DoubleUtilities.IsDoublesEqual. An empty list returns false without
         /// reading the window. The window's sizes use the first opener's document.
         /// </summary>
         public static bool CheckIfExistsGoodOpening(Element linkedWindow, IList<Element> existingOpeners)
        {
            if (existingOpeners.Count > 0)
            {
                double width_window = 0;
                double height_window = 0;
                // Both sizes are given in the units of the openings' (host) document.
                GetDimensions(linkedWindow, ref width_window, ref height_window,existingOpeners[0].Document);
                foreach (Element el in existingOpeners)
                {
                    double width_opening = 0;
                    double height_opening = 0;
                    GetDimensions(el, ref width_opening, ref height_opening,el.Document);
                    
                    if (DoubleUtilities.IsDoublesEqual(width_window, width_opening) &&
                        DoubleUtilities.IsDoublesEqual(height_window, height_opening))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public void aa()
        { 

        }

        /// <summary>
        /// For an instance, reads width and height from both the instance and its type, converted
        /// and rounded by GetWidthAndHeightAsProjectUnits. The instance values win unless both are
        /// zero; for example, an instance with 0 by 0 on a type of 900 by 1200 gives 900 by 1200.
        /// Any exception sets both sizes to 0. For a type, its own values are used. For any other
        /// element, Width and Height keep the values passed in.
        /// </summary>
        public static void GetDimensions(Element el, ref double Width, ref double Height,Autodesk.Revit.DB.Document doc)
        {
            if (el is FamilyInstance)
            {
                FamilyInstance fi = (FamilyInstance)el;
                FamilySymbol fs = fi.Symbol;
                try
                {
                    double width_i = (double)ElementInfoCS.GetParameterValue(el, BuiltInParameter.WINDOW_WIDTH);
                    double height_i = (double)ElementInfoCS.GetParameterValue(el, BuiltInParameter.WINDOW_HEIGHT);
                    GetWidthAndHeightAsProjectUnits(el, out width_i, out height_i,doc);


                    double width_f = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_WIDTH);
                    double height_f = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_HEIGHT);
                    GetWidthAndHeightAsProjectUnits(fs, out width_f, out height_f,doc);
                    
                    if (width_i == 0 && height_i == 0)
                    {
                        Width = width_f;
                        Height = height_f;
                    }
                    else
                    {
                        Width = width_i;
                        Height = height_i;
                    }
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(ex);
                    Width = 0;
                    Height = 0;
                }
            }
            else if (el is FamilySymbol)
            {
                FamilySymbol fs = (FamilySymbol)el;
                // This branch has no try/catch, so a failed read or cast propagates to the caller.
                Width = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_WIDTH);
                Height = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_HEIGHT);
                GetWidthAndHeightAsProjectUnits(fs, out Width, out Height,doc);
            }
        }

        /// <summary>
        /// Reads WINDOW_WIDTH and WINDOW_HEIGHT, converts them with MyUnit.CovertFromAPI as lengths
        /// for doc, and rounds them to two decimals. When the project's length unit is millimetres,
        /// the rounded values are also floored to whole numbers.
        /// </summary>
        private static void GetWidthAndHeightAsProjectUnits(Element el, out double width, out double height, Autodesk.Revit.DB.Document doc)
        {
            ProjectUnit punit = doc.ProjectUnit;
            double widthInch = (double)ElementInfoCS.GetParameterValue(el, BuiltInParameter.WINDOW_WIDTH);
            double heightInch = (double)ElementInfoCS.GetParameterValue(el, BuiltInParameter.WINDOW_HEIGHT);
            width = MyUnit.CovertFromAPI(doc, UnitType.UT_Length, widthInch);
            height = MyUnit.CovertFromAPI(doc, UnitType.UT_Length, heightInch);

            double roundedWidth = Math.Round(width, 2);
            double roundedHeight = Math.Round(height, 2);

            DisplayUnitType unitType = doc.ProjectUnit.get_FormatOptions(UnitType.UT_Length).Units;
            if (unitType == DisplayUnitType.DUT_MILLIMETERS)
            {
                // Flooring after rounding keeps a converted 899.996 at 900 (rounds to 900.00,
                // floors to 900) rather than 899, while 1200.7 rounds to 1200.7 and floors to
                // 1200.
                width = Math.Floor(roundedWidth);
                height = Math.Floor(roundedHeight);
            }
            else
            {
                width = roundedWidth;
                height = roundedHeight;
            }
        }

    }
}
