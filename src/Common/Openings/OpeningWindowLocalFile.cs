/*
 * Places opening family instances in walls at the positions of existing windows. It collects the
 * windows that are not nested in another family, asks the user for an opening type, and loads an
 * optional naming scheme from XML. For each window where OpeningWinodws.CheckIfExistsGoodOpening
 * returns false, it finds a type matching the window's width and height or duplicates one. It then
 * hosts an instance on each nearby wall that the window's facing line crosses, at the window
 * location projected onto the wall's curve. The naming object is written back afterwards, or a
 * default placeholder is saved when none was in use.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using System.Collections.Generic;
using System.Linq;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Openings
{
    public static class OpeningWindowLocalFile
    {
        /// <summary>
        /// Generates openings in walls based on selected families and window types.
        /// </summary>
        public static Result GenerateWindows(ExternalCommandData commandData)
        {

            // Element creation and the SubTransaction below both need an open transaction, so this
            // method must run inside one opened by the caller.
            Document currentDocument = commandData.Application.ActiveUIDocument.Document;

            // Select Windows

            List<Element> allWindowsElements = new List<Element>();

            FilteredElementCollector windowsCollector = new FilteredElementCollector(currentDocument);
            ElementCategoryFilter windowFilter = new ElementCategoryFilter(BuiltInCategory.OST_Windows);
            // WhereElementIsNotElementType keeps placed window instances and drops window types
            // from the category.
            windowsCollector.WherePasses(windowFilter).WhereElementIsNotElementType();
            IList<Element> windowsList = windowsCollector.ToList();
            allWindowsElements.AddRange(windowsList);

            // Remove nested windows

            List<Element> rootWindows = new List<Element>();
            foreach (var element in allWindowsElements)
            {
                if (element != null && element is FamilyInstance)
                {

                    FamilyInstance familyInst = element as FamilyInstance;
                    // A window with a SuperComponent is nested inside another family. Only
                    // top-level windows are kept, so openings are not placed a second time for
                    // windows inside a host family.
                    if (familyInst != null && familyInst.SuperComponent == null)
                    {
                        rootWindows.Add(element);
                    }
                }
            }

            CategoryBrowserController uiController = new CategoryBrowserController();

            // When no symbol comes back, for example after a cancel, the whole block is skipped
            // and the method still returns Succeeded.
            FamilySymbol selectedFamilySymbol = SelectionUtils.PromptUserToSelectFamilySymbolOpening(commandData, BuiltInCategory.OST_Windows, "Select Opening", uiController);

            if (selectedFamilySymbol != null)
            {
                // Get type name
                NewTypeNaming newTypeObject = null;

                newTypeObject = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);

                if (newTypeObject != null)
                {
                    // A stored name equal to DefaultString is the placeholder saved at the end of
                    // an earlier run. It means no naming scheme is set, so default type names are
                    // used instead.
                    if (newTypeObject.Name == TypeNamingXML.DefaultString)
                    {
                        newTypeObject = null;
                    }
                }

                string number = "";
                if (newTypeObject != null)
                {
                    // number is the running suffix shared by every type duplicated in this run. An
                    // empty stored suffix starts the sequence at "a".
                    number = newTypeObject.Suffix;
                    if (number == "")
                    {
                        number = "a";
                    }
                }
                ;
                // Process each window element
                foreach (Element windowElement in rootWindows)
                {
                    // Passing null to get_BoundingBox returns the model bounding box. Windows that
                    // have none are skipped entirely.
                    BoundingBoxXYZ boundingBox = windowElement.get_BoundingBox(null);
                    if (boundingBox != null)
                    {
                        XYZ windowPoint = MyGeometry.GetLocationPointPoint(windowElement);

                        // The window's bounding box limits the candidate walls and existing
                        // openings (other than the window itself) to those touching this window.
                        BoundingBoxIntersectsFilter bbFilter = new BoundingBoxIntersectsFilter(new Outline(boundingBox.Min, boundingBox.Max));

                        IList<Element> wallsList = new FilteredElementCollector(currentDocument)
                                                            .OfCategory(BuiltInCategory.OST_Walls)
                                                            .WherePasses(bbFilter).ToList();

                        IList<Element> openingsList = new FilteredElementCollector(currentDocument)
                                                                .OfCategory(BuiltInCategory.OST_Windows)
                                                                .WherePasses(bbFilter).Where(o => o.Id != windowElement.Id).ToList();


                        // Check if exists any empty opening with same type
                        if (!OpeningWinodws.CheckIfExistsGoodOpening(windowElement, openingsList))
                        {
                            // Both values start at 1 and are passed by reference to GetDimensions,
                            // which may overwrite them. The resulting pair is used both to look up
                            // a matching type and to size any new type and instance.
                            double floatWidth = 1;
                            double floatHeight = 1;
                            CategoryBrowserController.GetDimensions(windowElement, ref floatWidth, ref floatHeight, windowElement.Document);

                            // When this returns null, no existing type fits, and a new type is
                            // duplicated from the selected symbol below and given these
                            // dimensions.
                            FamilySymbol selectedFamilySymbolCloned = CategoryBrowserController.FindFamilySymbolInFamily(selectedFamilySymbol.Family, floatWidth, floatHeight, currentDocument);
                            if (selectedFamilySymbolCloned == null)
                            {



                                // The duplication is grouped in a sub-transaction and committed
                                // before the width and height parameters are written to the new
                                // type.
                                SubTransaction subTransaction = new SubTransaction(currentDocument);
                                subTransaction.Start();

                                // Create type name


                                string dupName = "";
                                if (newTypeObject == null)
                                {

                                    dupName = CategoryBrowserController.FormatDefaultName(selectedFamilySymbol, windowElement, selectedFamilySymbol.Family, currentDocument);
                                }
                                else
                                {

                                    // The suffix is advanced until isValidSymbol accepts it with
                                    // the scheme's separator. After the name is built it is
                                    // advanced once more, so the next type duplicated in this run
                                    // starts from a later suffix.
                                    while (StringUtilities.isValidSymbol(newTypeObject.Separator, number, selectedFamilySymbol.Family) == false)
                                    {
                                        number = StringUtilities.getNextSymbolFromSymbol(number);
                                    }

                                    dupName = newTypeObject.Name + newTypeObject.Separator + number;

                                    number = StringUtilities.getNextSymbolFromSymbol(number);

                                }

                                if (CategoryBrowserController.IsFamilyTypeNameValid(dupName, selectedFamilySymbol.Family))
                                {
                                    selectedFamilySymbolCloned = (FamilySymbol)selectedFamilySymbol.Duplicate(dupName);
                                }
                                else
                                {
                                    // If the name is rejected, a counter is appended until the
                                    // name passes. For example, if "X" fails, "X 1" is tried, then
                                    // "X 2", and so on, each time rebuilt from the unnumbered
                                    // name.
                                    int i = 1;
                                    string dup2 = dupName;
                                    dup2 = dup2 + " " + i;
                                    while (CategoryBrowserController.IsFamilyTypeNameValid(dup2, selectedFamilySymbol.Family) == false)
                                    {
                                        dup2 = dupName;
                                        i = i + 1;
                                        dup2 = dup2 + " " + i;
                                    }
                                    selectedFamilySymbolCloned = (FamilySymbol)selectedFamilySymbol.Duplicate(dup2);

                                }

                                // Commit sub-transaction
                                try
                                {
                                    subTransaction.Commit();
                                }
                                catch
                                {
                                }


                                // The same converted width and height are written to the new type
                                // here and to each placed instance further down.
                                double doubleWidth = MyUnit.CovertToAPI(floatWidth, currentDocument, UnitType.UT_Length);
                                double doubleHeight = MyUnit.CovertToAPI(floatHeight, currentDocument, UnitType.UT_Length);
                                ElementInfoCS.SetParameterValue(selectedFamilySymbolCloned, BuiltInParameter.CASEWORK_WIDTH, doubleWidth);
                                ElementInfoCS.SetParameterValue(selectedFamilySymbolCloned, BuiltInParameter.CASEWORK_HEIGHT, doubleHeight);


                            }

                            if (selectedFamilySymbolCloned != null)
                            {
                                // The unbound line runs through the window's bounding-box centre
                                // along its facing direction, so it reaches walls on either side
                                // of the window.
                                XYZ normalPoint = MyGeometry.GetBoundingBoxMidPoint(boundingBox);
                                Line line = currentDocument.Application.Create.NewLineUnbound(normalPoint, (windowElement as FamilyInstance).FacingOrientation);

                                foreach (Element wallElement in wallsList)
                                {

                                    // Walls from the bounding-box query that the facing line does
                                    // not actually cross are skipped, so only walls in line with
                                    // the window receive an opening.
                                    if (normalPoint != null)
                                    {
                                        // Graphical find intersection
                                        if (MyGeometry.FindIntersectionsMethod(line, wallElement).Count == 0)
                                        {
                                            continue;
                                        }
                                    }


                                    // Math find intersection
                                    LocationCurve wallCurve = MyGeometry.GetLocationCurve(wallElement);
                                    // Projecting the window's location point onto the wall's
                                    // location curve gives the nearest point on that wall's path.
                                    IntersectionResult projectMethod = wallCurve.Curve.Project(windowPoint);

                                    if (projectMethod != null)
                                    {
                                        if (projectMethod.XYZPoint != null)
                                        {
                                            // The projected X and Y are combined with the window's
                                            // own Z, so the opening sits at the window's height
                                            // rather than at the curve's height. For example, a
                                            // window at (10, 5, 3) projected to (10, 4.8, 0) gives
                                            // (10, 4.8, 3).
                                            XYZ mathPoint = new XYZ(projectMethod.XYZPoint.X, projectMethod.XYZPoint.Y, windowPoint.Z);


                                            // Create
                                            FamilyInstance newDoor = currentDocument.Create.NewFamilyInstance(mathPoint, selectedFamilySymbolCloned, wallElement, wallElement.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                                            // Check if created
                                            if (newDoor != null)
                                            {
                                                // Width and height are also set on the instance,
                                                // matching the values on its type. One instance is
                                                // created for each crossing wall, so a window whose
                                                // line crosses two walls gets two openings.
                                                double instanceWidth = MyUnit.CovertToAPI(floatWidth, currentDocument, UnitType.UT_Length);
                                                double instanceHeight = MyUnit.CovertToAPI(floatHeight, currentDocument, UnitType.UT_Length);
                                                ElementInfoCS.SetParameterValue(newDoor, BuiltInParameter.CASEWORK_WIDTH, instanceWidth);
                                                ElementInfoCS.SetParameterValue(newDoor, BuiltInParameter.CASEWORK_HEIGHT, instanceHeight);
                                            }
                                        }
                                    }



                                }

                            }

                        }
                    }

                }

                // Save type name
                if (newTypeObject != null)
                {
                    // The naming object is written back as it was read. The suffix advanced in
                    // number during this run is kept only in that local variable.
                    ApplicationData.SerializeXml(newTypeObject, TypeNamingXML.WindowsTypeNamingFile);
                }
                else
                {
                    // With no scheme in use, a placeholder with DefaultString in all three fields
                    // is saved. The check near the top of the next run treats that placeholder as
                    // no scheme.
                    newTypeObject = new NewTypeNaming(TypeNamingXML.DefaultString, TypeNamingXML.DefaultString, TypeNamingXML.DefaultString);
                    ApplicationData.SerializeXml(newTypeObject, TypeNamingXML.WindowsTypeNamingFile);
                }

            }

            return Result.Succeeded;
        }

    }
}
