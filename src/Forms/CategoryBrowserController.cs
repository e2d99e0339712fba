using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertWindowCS;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using ApplicationData = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.ApplicationData;
using StringUtilities = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms
{
    /// <summary>
    /// Holds the form's selection state between events: list-view handlers store the picked type
    /// and assembly ids, the checkbox handler stores the dimension mode, and the replace handlers
    /// read them when clicked. The static helpers further down (size lookups, assembly linking,
    /// name building) take the Document as an argument, so they can be called without an instance.
    /// </summary>
    public class CategoryBrowserController
    {
        /// <summary>
        /// Source of the active document for the instance methods that touch the model. Both
        /// Initialize overloads set it, and it is read without a null check, so one of them must
        /// run first.
        /// </summary>
        private ExternalCommandData _commandData;
        /// <summary>
        /// Type picked in the list view by itemSelected. The replace handlers pass it as the target
        /// type and cast the element it names to FamilySymbol, so it has to be set by a single
        /// selection before a replace button is used.
        /// </summary>
        ElementId _selectedElementId;
        /// <summary>
        /// Assembly type picked by assemblySelected or SelectedAssemblyChanged. While it is null,
        /// the assembly handlers fall back to FixSelectedWindowsAssemblys over the stored
        /// selection.
        /// </summary>
        ElementId _selectedAssemblyId;
        /// <summary>
        /// Integer ids of the model elements being processed. The four-argument Initialize stores
        /// the caller's list object itself, not a copy, and the Resize methods and
        /// FixSelectedWindowsAssemblys(List) overwrite this field with their own argument.
        /// </summary>
        List<int> _selectedElementsIds;
        /// <summary>
        /// Form closed at the end of the element-replacing methods; only the four-argument
        /// Initialize sets it.
        /// </summary>
        private Form _BIDForm = null;
        public int selectedWindowElementIntId;
        /// <summary>
        /// Public naming field; the methods below declare a local ntn read from the XML file and do
        /// not use this one.
        /// </summary>
        public NewTypeNaming ntn;

        /// <summary>
        /// When true, the curtain-wall methods place the window and leave the curtain wall in the
        /// model; SetAddWindow sets it.
        /// </summary>
        private bool addWindow = false;
        /// <summary>
        /// Mirrors the dimension checkbox and starts true, so until the user unticks it each
        /// replace handler takes the keep-old-dimension path.
        /// </summary>
        private bool keepOldDimensions = true;

        public CategoryBrowserController()
        {
        }

        /// <summary>
        /// Full setup for the replace form: stores the command data, the form to close afterwards
        /// and the list of selected element ids.
        /// </summary>
        public void Initialize(ExternalCommandData commandData, ElementId categoryId, List<int> selectedElementsIds, Form parentForm)
        {
            _commandData = commandData;
            _BIDForm = parentForm;
            _selectedElementsIds = selectedElementsIds;
        }

        /// <summary>
        /// Lighter setup for entry points that pass their own id list, such as the Resize methods
        /// and FixSelectedWindowsAssemblys(List); _BIDForm stays null here.
        /// </summary>
        public void Initialize(ExternalCommandData commandData)
        {
            _commandData = commandData;
        }

        /// <summary>
        /// The list item's Tag carries the ElementId of the type it shows. With zero or several
        /// items selected, the previous choice is kept.
        /// </summary>
        public void itemSelected(object sender, EventArgs e)
        {
            ListView lv = (ListView)sender;
            if (lv.SelectedItems.Count == 1)
            {
                _selectedElementId = (ElementId)lv.SelectedItems[0].Tag;
            }
        }

        /// <summary>
        /// Keeps keepOldDimensions in step with the checkbox; the dispatchers read the field when a
        /// button is clicked, not when the form loads.
        /// </summary>
        public void cbKeepOldDimensionsCheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            keepOldDimensions = cb.Checked;
        }

        public void editFamilyCall(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Setter for addWindow, which replaceCurtainWallWithWindowCall passes on to the
        /// curtain-wall methods.
        /// </summary>
        public void SetAddWindow(bool value)
        {
            addWindow = value;
        }

        /// <summary>
        /// The old-dimension path resizes the target family's types to each element's current size;
        /// the new-dimension path uses the picked type with its own size.
        /// </summary>
        public void replaceWithWindowCall(object sender, EventArgs e)
        {
            if (keepOldDimensions)
            {
                replaceWithWindowOldDimension(_selectedElementId);
            }
            else
            {
                replaceWithWindowNewDimension(_selectedElementId);
            }
        }

        /// <summary>
        /// Swaps each selected instance to the picked type as it is, so the instances take that
        /// type's size. A first pass reads data from every element, a second pass changes each
        /// element in its own transaction, and the form is closed at the end.
        /// </summary>
        public void replaceWithWindowNewDimension(ElementId selectedElementId)
        {
            Document doc = _commandData.Application.ActiveUIDocument.Document;
            // Snapshot of id, point, host, facing, rotation and hand orientation per element,
            // taken before any change is made to the model.
            List<SelectedElementsInfo> selectedElementsInfo = new List<SelectedElementsInfo>();
            foreach (int selectedId in _selectedElementsIds)
            {
                Element currElement = _commandData.Application.ActiveUIDocument.Document.get_Element(new ElementId(selectedId));
                // Each selected id is expected to be a FamilyInstance with a point location; for
                // another element the cast throws, and without a LocationPoint the Rotation read
                // throws.
                FamilyInstance fi = (FamilyInstance)currElement;
                LocationPoint lp = fi.Location as LocationPoint;
                double angle = lp.Rotation;
                XYZ facingOrientation = fi.FacingOrientation;

                selectedElementsInfo.Add(new SelectedElementsInfo(currElement.Id, lp.Point, fi.Host, facingOrientation, angle, fi.HandOrientation));
            }
            Element windowElement = doc.get_Element(selectedElementId);
            FamilySymbol windowFamilysymbolF = null;
            if (windowElement is FamilySymbol)
            {
                windowFamilysymbolF = (FamilySymbol)windowElement;
                Family windowFamily = windowFamilysymbolF.Family;
            }
            else if (windowElement is FamilyInstance)
            {
                FamilyInstance windowFamilyInstance = (FamilyInstance)windowElement;
                Family windowFamily = windowFamilyInstance.Symbol.Family;
            }
            // From here the picked element is used as a FamilySymbol, and its family's hosting
            // behaviour is read once for comparison with each old instance's family.
            windowFamilysymbolF = (FamilySymbol)windowElement;
            int hostingBehaviour1 = (int) PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ElementInfoCS.GetParameterValue(windowFamilysymbolF.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
            List<int> ids = new List<int>();
            foreach (SelectedElementsInfo info in selectedElementsInfo)
            {
                // One transaction per element, named after its id, so each replacement is a
                // separate undo step and a failure in one element leaves the others committed.
                Transaction trans = new Transaction(doc, info.Id.ToString());
                FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();
                // Failures raised on commit go through CantReplaceWarningSwallower, and
                // SetClearAfterRollback(true) clears the failure messages if the transaction is
                // rolled back.
                failOpt.SetFailuresPreprocessor(new CantReplaceWarningSwallower());
                failOpt.SetClearAfterRollback(true);
                trans.SetFailureHandlingOptions(failOpt);
                try
                {
                    trans.Start();
                }
                catch
                {
                }
                // Re-read by id inside the transaction; this is the element that gets a new type
                // or is deleted below.
                Element currEnt = doc.get_Element(info.Id);

                // Hosting behaviour of the family the element uses now, cast to int; the code
                // treats 0 as placement on a level with no host.
                int hostingBehaviour2 = (int) PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ElementInfoCS.GetParameterValue((currEnt as FamilyInstance).Symbol.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);

                // With differing hosting behaviour, the old instance is replaced by a level-based
                // one when the new family has hosting behaviour 0; the assembly check then runs on
                // the new instance. If the old family has hosting behaviour 0, the transaction is
                // committed and the assembly check is skipped by the continue.
                if (hostingBehaviour2 != hostingBehaviour1)
                {
                    if (hostingBehaviour1 == 0)
                    {
                        // The old instance is deleted before its replacement is placed, so
                        // everything the new one needs comes from the snapshot in info.
                        doc.Delete(info.Id);
                        FamilyInstance newInstanceBasedOnFloor = doc.Create.NewFamilyInstance(info.InsertionPoint, windowFamilysymbolF, windowElement.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                        // A new level-based instance starts with the family's default facing; it
                        // is flipped when that differs from the saved FacingOrientation so it
                        // faces the same side as the old one.
                        if (!newInstanceBasedOnFloor.FacingOrientation.IsAlmostEqualTo(info.FacingOrientation))
                        {
                            newInstanceBasedOnFloor.flipFacing();
                        }
                        // The hand is flipped only when the family allows it and the saved hand
                        // orientation differs, so a family that cannot flip keeps its default.
                        if (newInstanceBasedOnFloor.CanFlipHand && !newInstanceBasedOnFloor.HandOrientation.IsAlmostEqualTo(info.HandOrientation))
                        {
                            newInstanceBasedOnFloor.flipHand();
                        }
                        // Rotation axis: the insertion point plus BasisZ gives a one-unit line
                        // straight up, and the old instance's saved rotation angle is applied
                        // around it.
                        XYZ start = info.InsertionPoint;
                        XYZ end = start + XYZ.BasisZ;
                        Line axis = doc.Application.Create.NewLineBound(start, end);
                        doc.Rotate(newInstanceBasedOnFloor, axis, info.Rotation);
                        ids.Add(newInstanceBasedOnFloor.Id.IntegerValue);
                        // The replacement becomes currEnt so the assembly check below works on the
                        // new instance rather than the deleted one.
                        currEnt = newInstanceBasedOnFloor;
                    }
                    if (hostingBehaviour2 == 0)
                    {
                        try
                        {
                            trans.Commit();
                        }
                        catch
                        {
                        }
                        continue;
                    }
                }
                else if (hostingBehaviour2 == hostingBehaviour1)
                {
                    // Same hosting behaviour: the instance is kept and only its type changes, so
                    // host, position and orientation carry over.
                    currEnt.ChangeTypeId(windowFamilysymbolF.Id);

                }
                // If the instance links to an assembly whose size differs from the window's, a new
                // assembly type of the window's size is duplicated and linked.
                ElementId AssemblyId = GetAssemblyId(currEnt);
                if (AssemblyId != null)
                {
                    Element assemblyElement = _commandData.Application.ActiveUIDocument.Document.get_Element(AssemblyId);
                    if (!IsWindowAndAssemblyEqual(currEnt.Id, AssemblyId, doc))
                    {
                        // The subtransaction runs inside the element's transaction, so the
                        // assembly change belongs to the same undo step as the replacement.
                        SubTransaction subTrans = new SubTransaction(doc);
                        subTrans.Start();
                        CreateNewAssembly(currEnt, assemblyElement, doc);
                        subTrans.Commit();
                    }
                }
                try
                {
                    trans.Commit();
                }
                catch
                {
                }
            }
            // The form closes once the loop is done; _BIDForm is only set by the four-argument
            // Initialize.
            _BIDForm.Close();
        }

        /// <summary>
        /// Swaps each selected instance to a type of the picked family that has the instance's own
        /// current width and height. A matching type is reused, or the picked type is duplicated
        /// under a new name and resized; each instance is then re-typed or re-placed according to
        /// hosting behaviour, in its own transaction, and the naming file is written back at the
        /// end.
        /// </summary>
        public void replaceWithWindowOldDimension(ElementId windowId)
        {
            Document doc = _commandData.Application.ActiveUIDocument.Document;

            // The picked element is cast to FamilySymbol further down; its category decides which
            // naming file is read.
            Element objType = doc.get_Element(windowId);
            NewTypeNaming ntn = null;
            // The naming scheme is read from the windows or doors XML file; for another category
            // ntn stays null and names are built from the sizes.
            if (objType.Category.Id.IntegerValue == -2000014)//Windows
            {
                ntn = (NewTypeNaming)PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
            }
            else if (objType.Category.Id.IntegerValue == -2000023)//Doors
            {
                ntn = (NewTypeNaming)PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.DoorsTypeNamingFile);
            }
            // A saved name equal to DefaultString marks an unset scheme and is handled as if there
            // were none.
            if ((ntn != null) && (ntn.Name == TypeNamingXML.DefaultString))
            {
                ntn = null;
            }

            FamilySymbol windowFamilysymbolF = (FamilySymbol)objType;

            List<ElementInsertionInfo> elementInsertionInfo = new List<ElementInsertionInfo>();

            // This is where the naming influence starts

            string lastSymbol = "";

            // Custom numbering starts from the stored suffix; an empty suffix starts at a.
            if (ntn != null)
            {
                lastSymbol = ntn.Suffix;

                if (lastSymbol == "")
                {
                    lastSymbol = "a";
                }
            }

            // Naming pass: every element gets its new type name before any model change. With a
            // custom scheme, lastSymbol is advanced until isValidSymbol accepts it for the picked
            // family, used, and then advanced once more for the next element. For example with
            // Name W, Separator - and suffix a, if a is rejected and b accepted, the first element
            // is named W-b and the next search starts from getNextSymbolFromSymbol(b).
            foreach (int selectedId in _selectedElementsIds)
            {
                Element currElement = _commandData.Application.ActiveUIDocument.Document.get_Element(new ElementId(selectedId));
                FamilyInstance fi = (FamilyInstance)currElement;
                FamilySymbol familysymbol = fi.Symbol;

                string tmpName = "";

                if (ntn == null)
                {
                    // Without a scheme the name is built from the instance's size and checked for
                    // collisions in the picked family, where the duplicate will be created.
                    tmpName = FormatDefaultName(familysymbol, currElement, windowFamilysymbolF.Family, doc);
                }
                if (ntn != null)
                {
                    while (!(PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.isValidSymbol(ntn.Separator, lastSymbol, windowFamilysymbolF.Family)))
                    {
                        lastSymbol = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.getNextSymbolFromSymbol(lastSymbol);
                    }
                
                    tmpName = ntn.Name + ntn.Separator + lastSymbol;
                    lastSymbol = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.getNextSymbolFromSymbol(lastSymbol);

                }

                // Size in rounded project units, point, host, orientation and rotation are
                // captured now; the loop below works from this snapshot.
                ElementInsertionInfo info = getElementInsertionInfo(fi, tmpName);

                // The old type is kept so the assembly branch can compare its size with the
                // assembly's.
                info.FamilyFS = familysymbol;
                elementInsertionInfo.Add(info);

            }

            // This is where the naming influence comes to an end

            List<int> ids = new List<int>();
            Element windowElement = doc.get_Element(windowId);
            FamilySymbol windowFamilysymbolNEW = (FamilySymbol)windowElement;
            Family windowFamily = windowFamilysymbolNEW.Family;
            // Assembly linked to the picked type, read once; whether it is set decides which type
            // finder the loop uses.
            ElementId AssemblyId = GetAssemblyId(windowElement);


            foreach (ElementInsertionInfo info in elementInsertionInfo)
            {
                // Per-element transaction named with the new type name and the element id.
                Transaction trans = new Transaction(doc, info.Name + " - " + info.Id.ToString());
                FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();
                try
                {
                    failOpt.SetFailuresPreprocessor(new CantReplaceWarningSwallower());
                    failOpt.SetClearAfterRollback(true);
                    trans.SetFailureHandlingOptions(failOpt);
                    try
                    {
                        trans.Start();
                    }
                    catch
                    {
                    }
                }
                catch
                {

                }
                // Without an assembly, the first type whose width and height match is taken. With
                // one, the type must also link to an assembly type of the same family as the
                // picked type's assembly, sized the same or unsized.
                FamilySymbol newType = null;
                if (AssemblyId == null)
                {
                    newType = FindFamilySymbolInFamily(windowFamily, info, doc);
                }
                else
                {
                    newType = FindFamilySymbolInFamilyHavingAssemblyNew(windowFamily, AssemblyId, info.Length, info.Heigth);
                }
                if (newType == null)
                {
                    // This is when no type for the bid is found
                    SubTransaction subtrans1 = new SubTransaction(_commandData.Application.ActiveUIDocument.Document);
                    subtrans1.Start();

                    // If the name is already used in the family, a counter is appended: for W-a
                    // this tries W-a 1, then W-a 2, and so on, until no type in the family has
                    // that name.
                    if (IsFamilyTypeNameValid(info.Name, windowFamilysymbolNEW.Family))
                    {
                        // Duplicate creates the copy of the picked type in the same family.
                        newType = (FamilySymbol)windowFamilysymbolNEW.Duplicate(info.Name);
                    }
                    else
                    {
                        int i = 1;
                        string nameTemp = info.Name;
                        nameTemp += " " + i.ToString();
                        while (!(IsFamilyTypeNameValid(nameTemp, windowFamilysymbolNEW.Family)))
                        {
                            nameTemp = info.Name;

                            i++;
                            nameTemp += " " + i.ToString();
                        }
                        newType = (FamilySymbol)windowFamilysymbolNEW.Duplicate(nameTemp);

                    }
                    // Committing the subtransaction keeps the duplicate; an exception from the
                    // commit is caught and the code goes on.
                    try
                    {
                        subtrans1.Commit();
                    }
                    catch
                    {
                    }


                    // info sizes are in rounded project units; CovertToAPI turns them back into
                    // internal length before they are written to the new type.
                    double sirina = MyUnit.CovertToAPI(info.Length, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);
                    double visina = MyUnit.CovertToAPI(info.Heigth, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);

                    ElementInfoCS.SetParameterValue(newType, BuiltInParameter.WINDOW_HEIGHT, visina);
                    ElementInfoCS.SetParameterValue(newType, BuiltInParameter.WINDOW_WIDTH, sirina);



                    // The new type's assembly link decides whether an assembly type is set up for
                    // it.
                    ElementId newTypeAssemblyId = GetAssemblyId(newType);
                    if (newTypeAssemblyId != null)
                    {
                        Element assemblyElement = _commandData.Application.ActiveUIDocument.Document.get_Element(AssemblyId);
                        FamilySymbol assemblyFamilySymbol = (FamilySymbol)assemblyElement;
                        bool found = true;
                        // When the old type's size differs from the assembly's and the assembly's
                        // width or height is read-only, the new type is linked straight to that
                        // assembly and the size search below is skipped.
                        if (!(IsWindowAndAssemblyEqual(info.FamilyFS.Id, AssemblyId, doc)))
                        {
                            if (IsWidthAndHeightReadOnlyNoMessageBox(AssemblyId, doc))
                            {
                                CreateFromExistingAssembly(newType, assemblyFamilySymbol, doc);
                                found = false;
                            }
                        }

                        // Otherwise an assembly type of the element's size is looked up in the
                        // assembly's family: linked if found, else created by duplicating the
                        // assembly through CreateNewAssembly.
                        if (found)
                        {
                            Element newAssemblyElement = _commandData.Application.ActiveUIDocument.Document.get_Element(AssemblyId);
                            FamilySymbol newAssemblyFamilySymbol = (FamilySymbol)newAssemblyElement;
                            FamilySymbol foundFS = FindFamilySymbolInFamily(newAssemblyFamilySymbol.Family, info.Length, info.Heigth, doc);
                            SubTransaction subtrans2 = new SubTransaction(_commandData.Application.ActiveUIDocument.Document);
                            subtrans2.Start();
                            if (foundFS == null)
                            {
                                CreateNewAssembly(newType, newAssemblyElement, doc);
                            }
                            else
                            {
                                CreateFromExistingAssembly(newType, foundFS, doc);
                            }
                            try
                            {
                                subtrans2.Commit();
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                else
                {
                    // A reused type keeps its assembly link but is re-pointed to an assembly type
                    // of the required size, in the chosen type's assembly family, or in the reused
                    // type's own when the chosen type has no assembly.
                    ElementId idAss = GetAssemblyId(newType);
                    if (idAss != null)
                    {
                        Element assemblyElement = _commandData.Application.ActiveUIDocument.Document.get_Element(AssemblyId ?? idAss);
                        FamilySymbol assemblyFS = (FamilySymbol)assemblyElement;
                        // The assembly family is searched for a type of the element's size; the
                        // reused window type is linked to it, or to a newly created one when none
                        // matches.
                        FamilySymbol foundFS = FindFamilySymbolInFamily(assemblyFS.Family, info.Length, info.Heigth, doc);
                        SubTransaction subtrans1 = new SubTransaction(_commandData.Application.ActiveUIDocument.Document);
                        subtrans1.Start();
                        if (foundFS == null)
                        {
                            CreateNewAssembly(newType, assemblyElement, doc);
                        }
                        else
                        {
                            CreateFromExistingAssembly(newType, foundFS, doc);
                        }
                        try
                        {
                            subtrans1.Commit();
                        }
                        catch
                        {
                        }
                    }

                }


                // A temporary model line from TempLinePoint1 to TempLinePoint2 is drawn here; each
                // branch below deletes it before the transaction commits.
                ModelLine line3 = MyGeometry.DrawLine(doc, info.TempLinePoint1, info.TempLinePoint2);

                // The old instance is read again by the snapshot id, inside this element's
                // transaction.
                Element currElement = doc.get_Element(info.Id);
                FamilyInstance currFamilyInst = (FamilyInstance)currElement;

                int hostingBehaviour1 = (int) PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ElementInfoCS.GetParameterValue(currFamilyInst.Symbol.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
                int hostingBehaviour2 = (int) PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ElementInfoCS.GetParameterValue(newType.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
                // Hosting behaviour is compared between the old family and the new one. When the
                // new family has hosting behaviour 0, the old instance is deleted and a
                // level-based one is placed in its place. When the old family has hosting
                // behaviour 0, the transaction is committed without a type change.
                if (hostingBehaviour2 != hostingBehaviour1)
                {
                    if (hostingBehaviour2 == 0)
                    {
                        // The temporary line and the old instance are deleted before the
                        // level-based replacement is placed.
                        doc.Delete(line3);
                        doc.Delete(info.Id);
                        // The new instance goes on the Level of windowElement and is turned to
                        // match: facing against info.Direction, hand against info.HandOrientation,
                        // then the saved rotation about a vertical axis through the insertion
                        // point.
                        FamilyInstance newInstanceBasedOnFloor = doc.Create.NewFamilyInstance(info.InsertionPoint, newType, windowElement.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                        if (!newInstanceBasedOnFloor.FacingOrientation.IsAlmostEqualTo(info.Direction))
                        {
                            newInstanceBasedOnFloor.flipFacing();
                        }
                        if (newInstanceBasedOnFloor.CanFlipHand && !newInstanceBasedOnFloor.HandOrientation.IsAlmostEqualTo(info.HandOrientation))
                        {
                            newInstanceBasedOnFloor.flipHand();
                        }
                        XYZ start = info.InsertionPoint;
                        XYZ end = start + XYZ.BasisZ;
                        Line axis = doc.Application.Create.NewLineBound(start, end);
                        doc.Rotate(newInstanceBasedOnFloor, axis, info.Rotation);
                    }
                    // continue skips the shared commit at the end of the loop body, since the
                    // commit has just been made here.
                    if (hostingBehaviour1 == 0)
                    {
                        doc.Delete(line3);
                        try
                        {
                            trans.Commit();
                        }
                        catch
                        {
                        }
                        continue;
                    }
                    else if (hostingBehaviour2 != 0)
                    {
                        // Both families hosted but with different behaviour: the line is removed
                        // and the transaction is committed below without a type change.
                        doc.Delete(line3);
                    }

                }
                else if (hostingBehaviour2 == hostingBehaviour1)
                {
                    // Same hosting behaviour: the instance keeps host and placement and only its
                    // type changes.
                    currElement.ChangeTypeId(newType.Id);
                    doc.Delete(line3);
                }

                try
                {
                    trans.Commit();
                }
                catch
                {
                }
            }

            // The naming object is written back to the category's file after the loop; with no
            // scheme in use, a NewTypeNaming with DefaultString in all three fields is written
            // instead.
            if (ntn != null)
            {
                if (objType.Category.Id.IntegerValue == -2000014)//Windows
                {
                    PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.ApplicationData.SerializeXml(ntn, TypeNamingXML.WindowsTypeNamingFile);
                }
                else if (objType.Category.Id.IntegerValue == -2000023)//Doors
                {
                    PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.ApplicationData.SerializeXml(ntn, TypeNamingXML.DoorsTypeNamingFile);
                }
            }
            else
            {
                ntn = new NewTypeNaming(TypeNamingXML.DefaultString, TypeNamingXML.DefaultString, TypeNamingXML.DefaultString);
                if (objType.Category.Id.IntegerValue == -2000014)//Windows
                {
                    PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.ApplicationData.SerializeXml(ntn, TypeNamingXML.WindowsTypeNamingFile);
                }
                else if (objType.Category.Id.IntegerValue == -2000023)//Doors
                {
                    PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.ApplicationData.SerializeXml(ntn, TypeNamingXML.DoorsTypeNamingFile);
                }
            }



            _BIDForm.Close();
        }

        /// <summary>
        /// Returns the assembly id the element links to. For an instance, the instance parameter
        /// and its type's parameter are both read: if only one is set it is returned, if both are
        /// set and compare equal that value is returned, otherwise null. For a type both reads hit
        /// the same parameter, and other element kinds give null. For example, an instance with no
        /// value whose type holds an id returns the type's id.
        /// </summary>
        public static ElementId GetAssemblyId(Element window)
        {
            ElementId AssemblyId = null;
            ElementId windowAssemblyId = null;
            if (window is FamilyInstance)
            {
                FamilyInstance windowFamilyInst = (FamilyInstance)window;
                windowAssemblyId = (ElementId)PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ElementInfoCS.GetParameterValue(windowFamilyInst, WindowsAssemblyName.AssemblyParameterName);
                AssemblyId = (ElementId)PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ElementInfoCS.GetParameterValue(windowFamilyInst.Symbol, WindowsAssemblyName.AssemblyParameterName);
            }
            else if (window is FamilySymbol)
            {
                windowAssemblyId = (ElementId)PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ElementInfoCS.GetParameterValue(window, WindowsAssemblyName.AssemblyParameterName);
                AssemblyId = (ElementId)PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ElementInfoCS.GetParameterValue((window as FamilySymbol), WindowsAssemblyName.AssemblyParameterName);
            }

            if ((AssemblyId != null) && (windowAssemblyId == null))
            {
                return AssemblyId;
            }
            else if ((AssemblyId == null) && (windowAssemblyId != null))
            {
                return windowAssemblyId;
            }
            else if ((AssemblyId != null) && (windowAssemblyId != null))
            {
                if (AssemblyId == windowAssemblyId)
                {
                    return windowAssemblyId;
                }
            }
            return null;
        }

        /// <summary>
        /// Doors go through the same replace methods as windows.
        /// </summary>
        public void replaceWithDoorCall(object sender, EventArgs e)
        {
            if (keepOldDimensions)
            {
                replaceWithWindowOldDimension(_selectedElementId);
            }
            else
            {
                replaceWithWindowNewDimension(_selectedElementId);
            }
        }

        /// <summary>
        /// Skylights also use the window replace methods.
        /// </summary>
        public void replaceWithSkylightCall(object sender, EventArgs e)
        {
            if (keepOldDimensions)
            {
                replaceWithWindowOldDimension(_selectedElementId);
            }
            else
            {
                replaceWithWindowNewDimension(_selectedElementId);
            }
        }

        /// <summary>
        /// Curtain-wall dispatcher; addWindow is passed on and decides whether the curtain wall is
        /// kept.
        /// </summary>
        public void replaceCurtainWallWithWindowCall(object sender, EventArgs e)
        {
            if (keepOldDimensions)
            {
                replaceCurtainWallWithWindowsOldDimension(_selectedElementId, addWindow);
            }
            else
            {
                replaceCurtainWallWithWindowsNewDimension(_selectedElementId, addWindow);
            }
        }

        /// <summary>
        /// Replaces each selected curtain wall with an instance of the picked family sized to the
        /// wall's length and height. A first pass builds a name and finds a host wall and insertion
        /// point per curtain wall; a second pass, one transaction per wall, finds or makes a type
        /// of that size, removes the curtain wall unless addWindow is set, places the instance
        /// according to hosting behaviour and brings its assembly to the same size.
        /// </summary>
        public void replaceCurtainWallWithWindowsOldDimension(ElementId windowId, bool addWindow)
        {
            Document doc = _commandData.Application.ActiveUIDocument.Document;
            Autodesk.Revit.ApplicationServices.Application app = doc.Application;
            UIDocument uiDoc = new UIDocument(doc);

            List<ElementInsertionInfo> elementInsertionInfo = new List<ElementInsertionInfo>();

            // Curtain walls read the windows naming file, whatever the picked type's category.
            NewTypeNaming ntn = (NewTypeNaming)PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
            if ((ntn != null) && (ntn.Name == TypeNamingXML.DefaultString))
            {
                // An unset scheme is handled as no scheme, as in the other replace paths.
                ntn = null;
            }

            Element windowElement = doc.get_Element(windowId);
            FamilySymbol windowFamilysymbolF = (FamilySymbol)windowElement;

            string lastSymbol = "";
            if (ntn != null)
            {
                // With a scheme, numbering starts at 1, A or a depending on whether the stored
                // suffix is a number, uppercase or neither. GetLastSymbol is called once here, so
                // the count carries on from one curtain wall to the next.
                lastSymbol = GetLastSymbol(ntn, windowFamilysymbolF);
            }


            foreach (int selectedId in _selectedElementsIds)
            {
                Element currElement = _commandData.Application.ActiveUIDocument.Document.get_Element(new ElementId(selectedId));
                // Each selected id must be a Wall; the cast throws for other elements.
                Wall curtainWall = (Wall)currElement;


                //////// NAMING STARTS //////

                string curtainWallWidth = curtainWall.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsValueString();
                // Display strings of the curtain wall's length and unconnected height, as Revit
                // formats them.
                string curtainWallHeight = curtainWall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsValueString();
                // Raw internal values; the call below turns them into project units rounded to two
                // decimals, floored to whole numbers in millimetre projects.
                double GetCurtainWallWidth = (double)PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ElementInfoCS.GetParameterValue(curtainWall, BuiltInParameter.CURVE_ELEM_LENGTH);
                double GetCurtainWallHeigth = (double)PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ElementInfoCS.GetParameterValue(curtainWall, BuiltInParameter.WALL_USER_HEIGHT_PARAM);

                GetWidthAndHeightAsProjectUnits(curtainWall, out GetCurtainWallWidth, out GetCurtainWallHeigth, GetCurtainWallWidth, GetCurtainWallHeigth, doc);

                // The base offset stays in internal units, since it is added to a model Z
                // coordinate below.
                double GetCurtainWallBaseOffset = (double)PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ElementInfoCS.GetParameterValue(curtainWall, BuiltInParameter.WALL_BASE_OFFSET);

                string tmpName = "";
                if (ntn == null)
                {
                    // The display strings read above are replaced here by the project-unit numbers
                    // with their decimal part cut off; with a dot decimal separator, 1500.75
                    // becomes 1500.
                    getWithoutEmptyDecimals(GetCurtainWallWidth, GetCurtainWallHeigth, ref curtainWallWidth, ref curtainWallHeight);

                    string firstSymbol = string.Empty;
                    string secondSymbol = string.Empty;
                    string separatorXsymbol = string.Empty;


                    // The unit text around the x in the wall's name is reused. For a name like 100
                    // x 200 the first part is a single space, the separator x and the second part
                    // empty, so the new name reads 1500 x 2000.
                    findUnitNameAddin(curtainWall.Name, ref firstSymbol, ref secondSymbol, ref separatorXsymbol);

                    // A name without an x separator falls back to a plain x.
                    if (separatorXsymbol == "")
                    {
                        separatorXsymbol = "x";
                    }
                    // The text between the number and the x loses its spaces; if nothing else was
                    // there, a single space is kept so the size is written as W x H.
                    if (firstSymbol.Length > 0)
                    {
                        firstSymbol = firstSymbol.Replace(" ", "");
                        if (firstSymbol == "")
                        {
                            firstSymbol = " ";
                        }
                    }

                    // A bare space goes on both sides of the separator; other unit text goes only
                    // after the width, so a name like 100 mm x 200 mm gives 1500mmx2000 mm.
                    if (firstSymbol == " ")
                    {
                        tmpName = curtainWallWidth + firstSymbol + separatorXsymbol + firstSymbol + curtainWallHeight + secondSymbol;
                    }
                    else
                    {
                        tmpName = curtainWallWidth + firstSymbol + separatorXsymbol + curtainWallHeight + secondSymbol;
                    }


                }

                // Custom scheme: the same advance, use, advance pattern as in
                // replaceWithWindowOldDimension, checked against the picked family.
                if (ntn != null)
                {
                    while (!(PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.isValidSymbol(ntn.Separator, lastSymbol, windowFamilysymbolF.Family)))
                    {
                        lastSymbol = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.getNextSymbolFromSymbol(lastSymbol);
                    }
                    
                        tmpName = ntn.Name + ntn.Separator + lastSymbol;
                        lastSymbol = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.getNextSymbolFromSymbol(lastSymbol);
                    
                }

                /////////// NAMING ENDS  //////





                LocationCurve wallLocationLine = curtainWall.Location as LocationCurve;
                // The wall's location must be a straight Line; for an arc wall this is null and
                // the midpoint call below fails.
                Line yLine = wallLocationLine.Curve as Line;



                // Midpoint of the location line, raised by the base offset; the host search
                // measures distances from this point.
                XYZ middleOfWall = MyGeometry.GetMiddlePointOfCurve(yLine);
                XYZ middleOfWallMoveUpBaseOffset = new XYZ(middleOfWall.X, middleOfWall.Y, middleOfWall.Z + GetCurtainWallBaseOffset);




                // Candidate hosts are walls whose bounding boxes meet the curtain wall's box in
                // the active view.
                BoundingBoxXYZ bbSymbol = curtainWall.get_BoundingBox(doc.ActiveView);
                Outline outlSymbol = new Outline(bbSymbol.Min, bbSymbol.Max);
                BoundingBoxIntersectsFilter bbfSymbol = new BoundingBoxIntersectsFilter(outlSymbol);
                FilteredElementCollector collWalls = new FilteredElementCollector(doc); ;
                IList<Element> foundWalls = collWalls.WherePasses(bbfSymbol).OfCategory(BuiltInCategory.OST_Walls).ToElements();


                XYZ middleWallProjected = null; ;





                // Moving end of a probe segment; it starts at the raised midpoint and is reset
                // there after each candidate.
                XYZ tempLinePoint2XYZ = new XYZ(middleOfWallMoveUpBaseOffset.X, middleOfWallMoveUpBaseOffset.Y, middleOfWallMoveUpBaseOffset.Z);

                ElementInsertionInfo info = new ElementInsertionInfo();

                List<Wall> foundWallsList = new List<Wall>();

                XYZ currentOrientation = curtainWall.Orientation;

                bool foundHost = false;

                // An external_layer parameter of 0 on the picked element makes the search pick the
                // farthest parallel wall instead of the nearest; when the parameter is absent or
                // has another value, the nearest wall wins.
                Parameter externalLayerParam = windowElement.get_Parameter("external_layer");
                bool external = false;
                if (externalLayerParam != null)
                {
                    if (externalLayerParam.AsInteger() == 0)
                    {
                        external = true;
                    }
                }

                // Keeps the non-curtain walls that run parallel to the curtain wall. For each
                // candidate a segment is built from the midpoint along the curtain wall's
                // orientation by the candidate's thickness; if NewLineBound throws, as it does for
                // coincident or too-close points, the candidate is skipped.
                foreach (Element el in foundWalls)
                {
                    if ((el is Wall) && ((el as Wall).WallType.Kind != Autodesk.Revit.DB.WallKind.Curtain))
                    {
                        LocationCurve checkLocCurve = el.Location as LocationCurve;
                        Line checkWallLine = checkLocCurve.Curve as Line;

                        XYZ wallAOrientation = (yLine.get_EndPoint(0) - yLine.get_EndPoint(1)).Normalize();
                        XYZ wallBOrientation = (el as Wall).Orientation;

                        Wall currentWall = (Wall)el;
                        double wallThickness = GetWallThickness(currentWall);
                        // Probe end moved by this wall's thickness, in internal units, along the
                        // curtain wall's orientation.
                        tempLinePoint2XYZ = tempLinePoint2XYZ + (currentOrientation * wallThickness);

                        try
                        {
                            Line temp = app.Create.NewLineBound(middleOfWallMoveUpBaseOffset, tempLinePoint2XYZ);
                        }
                        catch (Exception ex)
                        {
                            DebugUtilities.WriteLine(ex);
                            continue;
                        }
                        List<Face> solidFaces = new List<Face>();
                        MyGeometry.FindIntersectionsMethod(yLine, el, ref solidFaces, _commandData);
                        // Parallel within the tolerance of IsLinesParallel; direction sign does
                        // not matter, so a wall running the opposite way also counts.
                        if (IsLinesParallel(checkWallLine, yLine))
                        {
                            foundWallsList.Add(currentWall);
                        }


                        // Probe end reset so the next candidate starts again from the midpoint.
                        tempLinePoint2XYZ = middleOfWallMoveUpBaseOffset;

                    }


                }

                // Host choice among the parallel walls by the distance from each wall's location
                // line to the raised midpoint: smallest distance normally, largest when external
                // is set. Each new best also moves the probe end by that wall's thickness along
                // the curtain wall's orientation.
                if (foundWallsList.Count != 0)
                {
                    if (foundWallsList.Count >= 1)
                    {
                        // Start values that the first parallel wall beats: MaxValue for the
                        // nearest search, MinValue for the farthest.
                        double mydistance = double.MaxValue;
                        double mydistanceMax = double.MinValue;

                        List<double> myWallDistances = new List<double>();
                        int k = 0;
                        for (; k < foundWallsList.Count; k++)
                        {
                            Line ll = (foundWallsList[k].Location as LocationCurve).Curve as Line;
                            IntersectionResult ir = ll.Project(middleOfWallMoveUpBaseOffset);
                            if (external == false)
                            {
                                if (ir.Distance < mydistance)
                                {
                                    mydistance = ir.Distance;
                                    info.Host = foundWallsList[k];

                                    double wallThickness = GetWallThickness(foundWallsList[k]);
                                    tempLinePoint2XYZ = tempLinePoint2XYZ + (currentOrientation * wallThickness);

                                    foundHost = true;
                                }
                            }
                            else
                            {
                                if (ir.Distance > mydistanceMax)
                                {
                                    mydistanceMax = ir.Distance;
                                    info.Host = foundWallsList[k];
                                    double wallThickness = GetWallThickness(foundWallsList[k]);
                                    tempLinePoint2XYZ = tempLinePoint2XYZ + (currentOrientation * wallThickness);
                                    foundHost = true;
                                }
                            }

                        }
                        foundHost = true;

                        // Flip state and direction come from the curtain wall; the placement code
                        // uses them to decide whether to flip the new instance.
                        info.FacingFliped = curtainWall.Flipped;
                        info.Direction = currentOrientation;

                        middleWallProjected = middleOfWallMoveUpBaseOffset;

                        // The insertion point is the raised midpoint projected onto the host's
                        // location curve, with Z set back to the raised height; if the host has no
                        // location curve, the unprojected point is used.
                        if ((info.Host != null) && (info.Host.Location is LocationCurve))
                        {
                            middleWallProjected = (info.Host.Location as LocationCurve).Curve.Project(middleOfWallMoveUpBaseOffset).XYZPoint;
                            middleWallProjected = new XYZ(middleWallProjected.X, middleWallProjected.Y, middleOfWallMoveUpBaseOffset.Z);
                        }
                    }
                }
                else
                {
                    foundHost = false;
                }
                // Without a parallel host the user gets a warning with the curtain wall's id, and
                // that wall is left out of the replacement.
                if (!foundHost)
                {
                    string messageMessageNoHost = Ac.Mui.Localization.GetString("messageCurrtainWallDoesNotHaveHost");
                    // The localized message text is formatted with the curtain wall's id.
                    messageMessageNoHost = String.Format(messageMessageNoHost, curtainWall.Id.ToString());
                    string captionCaptionNoHost = Ac.Mui.Localization.GetString("messageBoxCaptionCurrtainWallDoesNotHaveHostError");

                    DialogResult resultNoHost = MessageBox.Show(messageMessageNoHost, captionCaptionNoHost, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    if (resultNoHost == DialogResult.OK)
                    {
                        continue;
                    }
                }


                info.Id = curtainWall.Id;
                info.Name = tmpName;
                info.Length = GetCurtainWallWidth;
                info.Heigth = GetCurtainWallHeigth;
                info.BaseOffset = GetCurtainWallBaseOffset;
                // Insertion point on the host at the raised height; TempLinePoint1 and
                // TempLinePoint2 span the probe used for the temporary line.
                info.InsertionPoint = middleWallProjected;
                info.TempLinePoint1 = middleOfWallMoveUpBaseOffset;
                info.TempLinePoint2 = tempLinePoint2XYZ;
                // Rotation is taken from the picked element's point location; if it has none, the
                // exception is logged and Rotation keeps its initial value.
                try
                {
                    LocationPoint lp = (windowElement.Location as LocationPoint);
                    info.Rotation = lp.Rotation;
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(ex);
                }


                elementInsertionInfo.Add(info);

            }

            // This is where the naming influence comes to an end

            List<int> ids = new List<int>();
            windowElement = doc.get_Element(windowId);
            FamilySymbol windowFamilysymbolNEW = (FamilySymbol)windowElement;
            Family windowFamily = windowFamilysymbolNEW.Family;

            // Second pass: one transaction per curtain wall, named after its new type name and id.
            foreach (ElementInsertionInfo info in elementInsertionInfo)
            {

                Transaction trans1 = new Transaction(doc, info.Name + " - " + info.Id.ToString());
                FailureHandlingOptions failOpt = trans1.GetFailureHandlingOptions();
                failOpt.SetFailuresPreprocessor(new CantReplaceWarningSwallower());
                failOpt.SetClearAfterRollback(true);
                trans1.SetFailureHandlingOptions(failOpt);
                try
                {
                    trans1.Start();
                }
                catch
                {
                }



                // we need to check if there is already a type in this family atm that has the desired width and heigth
                FamilySymbol newType = null;
                // Type lookup in the picked family for this wall's size. With a locked assembly,
                // any same-sized type linked to an assembly type of the same family is accepted;
                // with an unlocked one, the linked assembly type must also be the same size or 0 x
                // 0.
                ElementId assemblyId = GetAssemblyId(windowElement);
                //if there is an assembly, that means that he current window family has to be a window family, this means that the parameters should be
                //double valued
                if (assemblyId != null)
                {

                    if (IsWidthAndHeightReadOnlyNoMessageBox(assemblyId, doc))
                    {
                        // if there is an assembly get the parameter value and find the window type in the current window family that has the
                        // right combination of assembly and w x h
                        newType = FindFamilySymbolInFamilyHavingWxHAndAssemblyFamily(windowFamily, assemblyId, info.Length, info.Heigth);
                    }
                    else
                    {
                        // if there is an assembly get the parameter value and find the window type in the current window family that has the
                        // right combination of assembly and w x h
                        newType = FindFamilySymbolInFamilyHavingAssemblyNew(windowFamily, assemblyId, info.Length, info.Heigth);
                    }
                }
                else// no asssembly found, a normal window or something
                {
                    // Plain size match in the picked family, falling back to the sizes of placed
                    // instances.
                    newType = FindFamilySymbolInFamily(windowFamily, info, doc);
                }
                if (newType == null)
                {
                    // no types found

                    SubTransaction subtrans1 = new SubTransaction(doc);
                    subtrans1.Start();
                    // Name collisions in the picked family are resolved with a numeric counter, as
                    // in the other duplicate paths.
                    if (IsFamilyTypeNameValid(info.Name, windowFamilysymbolNEW.Family))
                    {
                        newType = (FamilySymbol)windowFamilysymbolNEW.Duplicate(info.Name);
                    }
                    else
                    {
                        int i = 1;
                        string nameTemp = info.Name;
                        nameTemp += " " + i.ToString();
                        while (!(IsFamilyTypeNameValid(nameTemp, windowFamilysymbolNEW.Family)))
                        {
                            nameTemp = info.Name;

                            i++;
                            nameTemp += " " + i.ToString();
                        }
                        newType = (FamilySymbol)windowFamilysymbolNEW.Duplicate(nameTemp);

                    }
                    subtrans1.Commit();

                    // Regenerate after the duplicate and again after the size is written, so the
                    // new type's size is current before an instance is placed with it.
                    doc.Regenerate();
                    double sirina = MyUnit.CovertToAPI(info.Length, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);
                    double visina = MyUnit.CovertToAPI(info.Heigth, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);

                    ElementInfoCS.SetParameterValue(newType, BuiltInParameter.WINDOW_HEIGHT, visina);
                    ElementInfoCS.SetParameterValue(newType, BuiltInParameter.WINDOW_WIDTH, sirina);

                    doc.Regenerate();

                }

                ModelLine line3 = MyGeometry.DrawLine(doc, info.TempLinePoint1, info.TempLinePoint2);


                // Unless addWindow is set, the curtain wall is deleted and that deletion is
                // committed on its own; the same transaction object is then started again for the
                // placement.
                if (!addWindow)
                {
                    doc.Delete(info.Id);
                    try
                    {
                        trans1.Commit();
                        trans1.Start();
                    }
                    catch
                    {
                    }
                }

                // Hosting behaviour of the picked family chooses the placement: 0 places on a
                // level with no host, any other value places into the chosen host wall.
                int hostingBehaviour2 = (int) PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ElementInfoCS.GetParameterValue(windowFamily, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
                List<int> intID = new List<int>();
                ElementId placedId = null;
                if (hostingBehaviour2 == 0)
                {
                    // Level-based instance of newType at the projected insertion point, on the
                    // Level of windowElement.
                    FamilyInstance newInstanceBasedOnFloor = doc.Create.NewFamilyInstance(info.InsertionPoint, newType, windowElement.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                    // Facing rule for both placements: an unflipped curtain wall gets an instance
                    // facing away from its orientation, a flipped one an instance facing along it;
                    // facing and hand are flipped together.
                    if (!info.FacingFliped)
                    {
                        if (newInstanceBasedOnFloor.FacingOrientation.IsAlmostEqualTo(info.Direction))
                        {
                            newInstanceBasedOnFloor.flipFacing();
                            newInstanceBasedOnFloor.flipHand();
                        }
                    }
                    else
                    {
                        if (!newInstanceBasedOnFloor.FacingOrientation.IsAlmostEqualTo(info.Direction))
                        {
                            newInstanceBasedOnFloor.flipFacing();
                            newInstanceBasedOnFloor.flipHand();
                        }
                    }

                    // Hand orientation is matched only when info carries one and the family can
                    // flip.
                    FixFamilyInstanceHandOrientation(newInstanceBasedOnFloor, info);


                    // AngleTo returns the unsigned angle between facing and Direction, from 0 to
                    // pi, and the instance is turned by it about a vertical line through the
                    // insertion point. Facing equal to Direction gives 0 and no turn; facing
                    // opposite gives pi, a half turn.
                    double angle = newInstanceBasedOnFloor.FacingOrientation.AngleTo(info.Direction);

                    XYZ start = info.InsertionPoint;
                    XYZ end = start + XYZ.BasisZ;
                    Line axis = doc.Application.Create.NewLineBound(start, end);

                    doc.Rotate(newInstanceBasedOnFloor, axis, angle);

                    ids.Add(newInstanceBasedOnFloor.Id.IntegerValue);

                    intID.Add(newInstanceBasedOnFloor.Id.IntegerValue);


                    placedId = newInstanceBasedOnFloor.Id;
                }
                else
                {

                    // Hosted placement into the chosen wall on that wall's level. A move by a zero
                    // vector and a regenerate follow, then the location point is set back to the
                    // computed insertion point.
                    FamilyInstance newInstanceBasedOnWall = doc.Create.NewFamilyInstance(info.InsertionPoint, newType, info.Host, info.Host.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                    doc.Move(newInstanceBasedOnWall, new XYZ(0, 0, 0));
                    doc.Regenerate();


                    LocationPoint lcp = newInstanceBasedOnWall.Location as LocationPoint;
                    // The point is reset only when the location is a writable LocationPoint; if
                    // setting it throws, a localized warning is shown and the instance stays where
                    // Revit put it.
                    if (lcp != null && (!lcp.IsReadOnly))
                    {
                        try
                        {
                            lcp.Point = info.InsertionPoint;
                        }
                        catch (Exception ex)
                        {
                            DebugUtilities.WriteLine(ex);
                            string messageMessageError = Ac.Mui.Localization.GetString("messageCantSetLocationPoint");
                            string captionCaptionError = Ac.Mui.Localization.GetString("messageBoxCaptionMessage");

                            DialogResult resultError = MessageBox.Show(messageMessageError, captionCaptionError, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);


                        }
                    }


                    if (!info.FacingFliped)
                    {
                        if (newInstanceBasedOnWall.FacingOrientation.IsAlmostEqualTo(info.Direction))
                        {
                            newInstanceBasedOnWall.flipFacing();
                            newInstanceBasedOnWall.flipHand();
                        }
                    }
                    else
                    {
                        if (!newInstanceBasedOnWall.FacingOrientation.IsAlmostEqualTo(info.Direction))
                        {
                            newInstanceBasedOnWall.flipFacing();
                            newInstanceBasedOnWall.flipHand();
                        }
                    }
                    FixFamilyInstanceHandOrientation(newInstanceBasedOnWall, info);
                    ids.Add(newInstanceBasedOnWall.Id.IntegerValue);

                    intID.Add(newInstanceBasedOnWall.Id.IntegerValue);

                    placedId = newInstanceBasedOnWall.Id;
                }



                doc.Delete(line3);

                // With an unlocked assembly, the placed instance's assembly is brought to its
                // size: an existing assembly type of that size is linked, or a new one is created.
                if (assemblyId != null)
                {
                    if (!IsWidthAndHeightReadOnlyNoMessageBox(assemblyId, doc))
                    {
                        Element placedInstance = this._commandData.Application.ActiveUIDocument.Document.get_Element(placedId);
                        FamilyInstance placedFamilyInstance = placedInstance as FamilyInstance;
                        FamilySymbol placedFamilySymbol = placedFamilyInstance.Symbol;
                        ElementId placedFristInstanceAssemblyID = GetAssemblyId(placedFamilyInstance);
                        Element assemblyElement = this._commandData.Application.ActiveUIDocument.Document.get_Element(placedFristInstanceAssemblyID);
                        FamilySymbol assemblyFS = (FamilySymbol)assemblyElement;
                        // The placed instance's own link decides which assembly type is checked;
                        // IsWindowAndAssemblyEqual compares it with the instance's size.
                        if (!IsWindowAndAssemblyEqual(placedId, assemblyFS.Id, doc))
                        {
                            double tmpWidth = 0;
                            double tmpHeight = 0;
                            // Size of the placed instance in rounded project units, used to find a
                            // same-sized type in the assembly's family.
                            GetDimensions(placedInstance, ref tmpWidth, ref tmpHeight, doc);
                            FamilySymbol foundFS = FindFamilySymbolInFamily(assemblyFS.Family, tmpWidth, tmpHeight, doc);

                            SubTransaction subtrans2 = new SubTransaction(doc);
                            subtrans2.Start();
                            if (foundFS == null)
                            {
                                CreateNewAssembly(placedInstance, assemblyElement, doc);
                            }
                            else
                            {
                                CreateFromExistingAssembly(placedFamilyInstance, foundFS, doc);
                            }

                            subtrans2.Commit();
                        }
                    }
                }


                // ResizeAssemblyByWindowOne also replaces _selectedElementsIds with this one-id
                // list; the loop here runs over elementInsertionInfo, so it is not affected.
                List<int> tmpIDs = new List<int>();
                tmpIDs.Add(placedId.IntegerValue);
                ResizeAssemblyByWindowOne(tmpIDs);

                try
                {
                    trans1.Commit();
                }
                catch
                {
                }
            }

            // The windows naming file is rewritten after the loop; DefaultString fields are
            // written when no scheme was in use.
            if (ntn != null)
            {
                PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.ApplicationData.SerializeXml(ntn, TypeNamingXML.WindowsTypeNamingFile);
            }
            else
            {
                ntn = new NewTypeNaming(TypeNamingXML.DefaultString, TypeNamingXML.DefaultString, TypeNamingXML.DefaultString);
                PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.ApplicationData.SerializeXml(ntn, TypeNamingXML.WindowsTypeNamingFile);
            }



            _BIDForm.Close();

        }

        /// <summary>
        /// Finds the first planar face in the element's fine-detail solids whose normal almost
        /// equals the given vector, with references computed so the face can be used as a
        /// reference. Returns null when no face matches or the geometry holds no solids.
        /// </summary>
        Face GetHostFaceByInsertOrientation(Element element, XYZ orientaion)
        {
            Options opt = _commandData.Application.Application.Create.NewGeometryOptions();
            opt.IncludeNonVisibleObjects = false;
            opt.ComputeReferences = true;
            opt.DetailLevel = DetailLevels.Fine;
            GeometryElement geoEle = element.get_Geometry(opt);

            PlanarFace hostFace;
            foreach (GeometryObject geoObj in geoEle.Objects)
            {
                Solid geoSolid = geoObj as Solid;
                if (geoSolid != null)
                {
                    Solid solid = geoSolid;
                    foreach (Face face in solid.Faces)
                    {
                        if (face is PlanarFace)
                        {
                            PlanarFace aplanarFace = (PlanarFace)face;
                            // IsAlmostEqualTo uses Revit's default tolerance; a face whose normal
                            // points the opposite way does not match.
                            if (aplanarFace.Normal.IsAlmostEqualTo(orientaion))
                            {
                                hostFace = aplanarFace;
                                return hostFace;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Curtain-wall replacement that keeps the picked type's own size. The host search is the
        /// same as in the old-dimension method, but there is no naming or type lookup, and the
        /// picked type is placed directly.
        /// </summary>
        public void replaceCurtainWallWithWindowsNewDimension(ElementId windowId, bool addWindow)
        {
            Document doc = _commandData.Application.ActiveUIDocument.Document;
            Autodesk.Revit.ApplicationServices.Application app = doc.Application;
            UIDocument uiDoc = new UIDocument(doc);

            List<ElementInsertionInfo> elementInsertionInfo = new List<ElementInsertionInfo>();

            Element windowElement = doc.get_Element(windowId);
            FamilySymbol windowFamilysymbolF = (FamilySymbol)windowElement;


            foreach (int selectedId in _selectedElementsIds)
            {
                Element currElement = _commandData.Application.ActiveUIDocument.Document.get_Element(new ElementId(selectedId));
                Wall curtainWall = (Wall)currElement;


                // Length and height in internal units; here they are stored in info as they are,
                // without conversion.
                double curtainWallWidth = (double)PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ElementInfoCS.GetParameterValue(curtainWall, BuiltInParameter.CURVE_ELEM_LENGTH);
                double curtainWallHeight = (double)PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ElementInfoCS.GetParameterValue(curtainWall, BuiltInParameter.WALL_USER_HEIGHT_PARAM);

                double curtainWallBaseOffset = (double)PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ElementInfoCS.GetParameterValue(curtainWall, BuiltInParameter.WALL_BASE_OFFSET);

                double GetCurtainWallWidth = curtainWallWidth;
                double GetCurtainWallHeigth = curtainWallHeight;



                LocationCurve wallLocationLine = curtainWall.Location as LocationCurve;
                ElementArray placePointEndPointelementX = wallLocationLine.get_ElementsAtJoin(0);
                ElementArray placePointStartPointelementX = wallLocationLine.get_ElementsAtJoin(1);
                Line yLine = wallLocationLine.Curve as Line;

                XYZ middleOfWall = MyGeometry.GetMiddlePointOfCurve(yLine);
                // Midpoint raised by the base offset, as in the old-dimension method.
                XYZ middleOfWallMoveUpBaseOffset = new XYZ(middleOfWall.X, middleOfWall.Y, middleOfWall.Z + curtainWallBaseOffset);

                BoundingBoxXYZ bbSymbol = curtainWall.get_BoundingBox(doc.ActiveView);
                Outline outlSymbol = new Outline(bbSymbol.Min, bbSymbol.Max);
                BoundingBoxIntersectsFilter bbfSymbol = new BoundingBoxIntersectsFilter(outlSymbol);
                FilteredElementCollector collWalls = new FilteredElementCollector(doc); ;
                IList<Element> foundElements = collWalls.WherePasses(bbfSymbol).OfCategory(BuiltInCategory.OST_Walls).ToElements();


                XYZ middleWallProjected = null; ;

                XYZ tempLinePoint2XYZ = new XYZ(middleOfWallMoveUpBaseOffset.X, middleOfWallMoveUpBaseOffset.Y, middleOfWallMoveUpBaseOffset.Z);

                ElementInsertionInfo info = new ElementInsertionInfo();

                List<Wall> foundWalls = new List<Wall>();
                XYZ currentOrientation = curtainWall.Orientation;
                bool foundHost = false;


                // The same parallel-wall filter as in the old-dimension method.
                foreach (Element el in foundElements)
                {
                    if ((el is Wall) && ((el as Wall).WallType.Kind != Autodesk.Revit.DB.WallKind.Curtain))
                    {
                        LocationCurve checkLocCurve = el.Location as LocationCurve;
                        Line checkWallLine = checkLocCurve.Curve as Line;

                        XYZ wallAOrientation = (yLine.get_EndPoint(0) - yLine.get_EndPoint(1)).Normalize();
                        XYZ wallBOrientation = (el as Wall).Orientation;

                        Wall currentWall = (Wall)el;
                        double wallThickness = GetWallThickness(currentWall);
                        tempLinePoint2XYZ = tempLinePoint2XYZ + (currentOrientation * wallThickness);
                             
                        try
                        {
                            Line temp = app.Create.NewLineBound(middleOfWallMoveUpBaseOffset, tempLinePoint2XYZ);
                        }
                        catch (Exception ex)
                        {
                            DebugUtilities.WriteLine(ex);
                            continue;
                        }
                        List<Face> solidFaces = new List<Face>();

                        MyGeometry.FindIntersectionsMethod(yLine, el, ref solidFaces, _commandData);
                        if (IsLinesParallel(checkWallLine, yLine))
                        {
                            foundWalls.Add(currentWall);
                        }
                        tempLinePoint2XYZ = middleOfWallMoveUpBaseOffset;

                    }


                }

                if (foundWalls.Count != 0)
                {
                    if (foundWalls.Count >= 1)
                    {
                        double mydistance = double.MaxValue;
                        double mydistanceMax = double.MinValue;

                        List<double> myWallDistances = new List<double>();
                        // Host choice by distance as before; here the External_Layer parameter is
                        // read inside the loop for each candidate.
                        for (int j = 0; j < foundWalls.Count; j++)
                        {
                            Line ll = (foundWalls[j].Location as LocationCurve).Curve as Line;
                            IntersectionResult ir = ll.Project(middleOfWallMoveUpBaseOffset);
                            Parameter externalLayerParam = windowElement.get_Parameter("External_Layer");
                            bool external = false;
                            if (externalLayerParam != null)
                            {
                                if (externalLayerParam.AsInteger() == 0)
                                {
                                    external = true;
                                }
                            }

                            if (external == false)
                            {
                                if (ir.Distance < mydistance)
                                {
                                    mydistance = ir.Distance;
                                    info.Host = foundWalls[j];

                                    double wallThickness = GetWallThickness(foundWalls[j]);

                                    tempLinePoint2XYZ = tempLinePoint2XYZ + (currentOrientation * wallThickness);


                                    foundHost = true;
                                }
                            }
                            else
                            {
                                if (ir.Distance > mydistanceMax)
                                {
                                    mydistanceMax = ir.Distance;
                                    info.Host = foundWalls[j];
                                    double wallThickness = GetWallThickness(foundWalls[j]);
                                    tempLinePoint2XYZ = tempLinePoint2XYZ + (currentOrientation * wallThickness);
                                    foundHost = true;
                                }
                            }

                        }
                        foundHost = true;
                        info.FacingFliped = curtainWall.Flipped;
                        info.Direction = currentOrientation;

                        middleWallProjected = middleOfWallMoveUpBaseOffset;

                        if ((info.Host != null) && (info.Host.Location is LocationCurve))
                        {
                            middleWallProjected = (info.Host.Location as LocationCurve).Curve.Project(middleOfWallMoveUpBaseOffset).XYZPoint;
                            // The insertion Z is lowered from the raised height by a fixed
                            // constant.
                            middleWallProjected = new XYZ(middleWallProjected.X, middleWallProjected.Y, middleOfWallMoveUpBaseOffset.Z - 0.0032808398950131233);

                        }
                    }
                }
                else
                {
                    foundHost = false;
                }
                if (!foundHost)
                {
                    string messageMessageNoHost = Ac.Mui.Localization.GetString("messageCurrtainWallDoesNotHaveHost");
                    messageMessageNoHost = String.Format(messageMessageNoHost, curtainWall.Id.ToString());
                    string captionCaptionNoHost = Ac.Mui.Localization.GetString("messageBoxCaptionCurrtainWallDoesNotHaveHostError");

                    DialogResult resultNoHost = MessageBox.Show(messageMessageNoHost, captionCaptionNoHost, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    if (resultNoHost == DialogResult.OK)
                    {
                        continue;
                    }
                }


                info.Id = curtainWall.Id;
                info.Length = GetCurtainWallWidth;
                info.Heigth = GetCurtainWallHeigth;
                info.BaseOffset = curtainWallBaseOffset;
                info.InsertionPoint = middleWallProjected;
                info.TempLinePoint1 = middleOfWallMoveUpBaseOffset;
                info.TempLinePoint2 = tempLinePoint2XYZ;
                try
                {
                    LocationPoint lp = (windowElement.Location as LocationPoint);
                    info.Rotation = lp.Rotation;
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(ex);
                }

                elementInsertionInfo.Add(info);

            }

            List<int> ids = new List<int>();
            windowElement = doc.get_Element(windowId);
            FamilySymbol windowFamilysymbolNEW = (FamilySymbol)windowElement;
            Family windowFamily = windowFamilysymbolNEW.Family;

            foreach (ElementInsertionInfo info in elementInsertionInfo)
            {

                Transaction trans1 = new Transaction(doc, info.Name + " - " + info.Id.ToString());
                FailureHandlingOptions failOpt = trans1.GetFailureHandlingOptions();
                failOpt.SetFailuresPreprocessor(new CantReplaceWarningSwallower());
                failOpt.SetClearAfterRollback(true);
                trans1.SetFailureHandlingOptions(failOpt);
                try
                {
                    trans1.Start();
                }
                catch
                {
                }



                ModelLine line3 = MyGeometry.DrawLine(doc, info.TempLinePoint1, info.TempLinePoint2);


                // The curtain wall is deleted in the same transaction as the placement, with no
                // intermediate commit.
                if (!addWindow)
                {
                    doc.Delete(info.Id);
                }

                // The temporary line is deleted right after it is drawn.
                doc.Delete(line3);

                // Hosting behaviour of the picked family selects level-based or wall-hosted
                // placement, as in the old-dimension method.
                int hostingBehaviour2 = (int) PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ElementInfoCS.GetParameterValue(windowFamily, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
                List<int> intID = new List<int>();
                ElementId placedId = null;
                if (hostingBehaviour2 == 0)
                {
                    // Placing the window with Floor hosting behaviour
                    FamilyInstance newInstanceBasedOnFloor = doc.Create.NewFamilyInstance(info.InsertionPoint, windowFamilysymbolNEW, windowElement.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                    if (!info.FacingFliped)
                    {
                        if (newInstanceBasedOnFloor.FacingOrientation.IsAlmostEqualTo(info.Direction))
                        {
                            newInstanceBasedOnFloor.flipFacing();
                            newInstanceBasedOnFloor.flipHand();
                        }
                    }
                    else
                    {
                        if (!newInstanceBasedOnFloor.FacingOrientation.IsAlmostEqualTo(info.Direction))
                        {
                            newInstanceBasedOnFloor.flipFacing();
                            newInstanceBasedOnFloor.flipHand();
                        }
                    }
                    FixFamilyInstanceHandOrientation(newInstanceBasedOnFloor, info);


                    // Turned by the unsigned angle between facing and Direction, as in the
                    // old-dimension method.
                    double angle = newInstanceBasedOnFloor.FacingOrientation.AngleTo(info.Direction);

                    XYZ start = info.InsertionPoint;
                    XYZ end = start + XYZ.BasisZ;
                    Line axis = doc.Application.Create.NewLineBound(start, end);

                    doc.Rotate(newInstanceBasedOnFloor, axis, angle);

                    ids.Add(newInstanceBasedOnFloor.Id.IntegerValue);

                    intID.Add(newInstanceBasedOnFloor.Id.IntegerValue);

                    placedId = newInstanceBasedOnFloor.Id;
                }
                else
                {
                    // Placing the window with Wall hosting behaviour
                    FamilyInstance newInstanceBasedOnWall = doc.Create.NewFamilyInstance(info.InsertionPoint, windowFamilysymbolNEW, info.Host, info.Host.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                    // The instance's point is set back to the insertion point when writable; there
                    // is no zero move or regenerate before it in this method.
                    LocationPoint lcp = newInstanceBasedOnWall.Location as LocationPoint;
                    if (lcp != null && (!lcp.IsReadOnly))
                    {
                        try
                        {
                            lcp.Point = info.InsertionPoint;
                        }
                        catch (Exception ex)
                        {
                            DebugUtilities.WriteLine(ex);
                            string messageMessageError = Ac.Mui.Localization.GetString("messageCantSetLocationPoint");
                            string captionCaptionError = Ac.Mui.Localization.GetString("messageBoxCaptionMessage");

                            DialogResult resultError = MessageBox.Show(messageMessageError, captionCaptionError, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);


                        }
                    }


                    if (!info.FacingFliped)
                    {
                        if (newInstanceBasedOnWall.FacingOrientation.IsAlmostEqualTo(info.Direction))
                        {
                            newInstanceBasedOnWall.flipFacing();
                            newInstanceBasedOnWall.flipHand();
                        }
                    }
                    else
                    {
                        if (!newInstanceBasedOnWall.FacingOrientation.IsAlmostEqualTo(info.Direction))
                        {
                            newInstanceBasedOnWall.flipFacing();
                            newInstanceBasedOnWall.flipHand();
                        }
                    }
                    FixFamilyInstanceHandOrientation(newInstanceBasedOnWall, info);
                    ids.Add(newInstanceBasedOnWall.Id.IntegerValue);

                    intID.Add(newInstanceBasedOnWall.Id.IntegerValue);

                    placedId = newInstanceBasedOnWall.Id;
                }



                // The placed instance's assembly, if unlocked and of a different size, is brought
                // to the instance's size; this also resets _selectedElementsIds to the one-id
                // list.
                List<int> tmpIDs = new List<int>();
                tmpIDs.Add(placedId.IntegerValue);
                ResizeAssemblyByWindowOne(tmpIDs);

                try
                {
                    trans1.Commit();
                }
                catch
                {
                }
            }

            _BIDForm.Close();
        }

        /// <summary>
        /// True when no type in the family has exactly this name. The comparison is ordinal and
        /// case-sensitive, so w-a and W-a count as different names.
        /// </summary>
        public static bool IsFamilyTypeNameValid(string name, Family assemblyF)
        {
            foreach (FamilySymbol fs in assemblyF.Symbols)
            {
                if (fs.Name == name)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Among the family's type names, finds the suffix after the separator with the highest
        /// value and returns it. Whole numbers are compared by value; words that IsLower or IsUpper
        /// accept are valued through LetterToNumberLower or LetterToNumber. An empty separator or
        /// no suffix found returns an empty string; for suffixes 2, 5 and 10 the result is 10.
        /// </summary>
        private string getLattestSymbol(string separator, Family _family)
        {
            List<string> mylist = new List<string>();
            int index = 0;

            if (separator != "")
            {
                string foundSymbols = "";
                foreach (FamilySymbol fs in _family.Symbols)
                {
                    foundSymbols = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.getSymbolsAfterSeparator(fs.Name, separator);
                    if (foundSymbols != string.Empty)
                    {
                        mylist.Add(foundSymbols);

                    }
                    foundSymbols = string.Empty;
                }

                int lastIndexOfSymbol = 0;
                int valueOfFoundSymbol = 0;
                foreach (string word in mylist)
                {
                    bool done = false;
                    int value = 0;
                    try
                    {
                        // Convert.ToInt32 throws FormatException for a non-number, which is logged
                        // and leaves done false so the letter checks run.
                        value = Convert.ToInt32(word);
                        done = true;
                    }
                    catch (System.FormatException e)
                    {
                        DebugUtilities.WriteLine(e);
                    }
                    if (done)
                    {
                        valueOfFoundSymbol = value;
                        if (valueOfFoundSymbol > lastIndexOfSymbol)
                        {
                            // IndexOf returns the first equal entry, which holds the same text, so
                            // duplicate suffixes do not change the result.
                            index = mylist.IndexOf(word);
                            lastIndexOfSymbol = valueOfFoundSymbol;
                            continue;
                        }
                    }

                    if (StringUtilities.IsLower(word))
                    {
                        valueOfFoundSymbol = StringUtilities.LetterToNumberLower(word);

                        if (valueOfFoundSymbol > lastIndexOfSymbol)
                        {
                            index = mylist.IndexOf(word);
                            lastIndexOfSymbol = valueOfFoundSymbol;
                        }
                    }
                    else if (StringUtilities.IsUpper(word))
                    {
                        valueOfFoundSymbol = StringUtilities.LetterToNumber(word);
                        if (valueOfFoundSymbol > lastIndexOfSymbol)
                        {
                            index = mylist.IndexOf(word);
                            lastIndexOfSymbol = valueOfFoundSymbol;
                        }
                    }

                }
                if (mylist.Count == 0)
                {
                    return "";
                }
                return mylist[index];
            }

            return "";
        }

        /// <summary>
        /// Width parameter of the wall's type, in internal units.
        /// </summary>
        private double GetWallThickness(Wall wall)
        {
            WallType wt = wall.WallType;
            Parameter para = wt.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM);
            return para.AsDouble();
        }
        /// <summary>
        /// Directions are normalized end-minus-start vectors, so the squared length of their cross
        /// product is the squared sine of the angle between them. Below 0.001 counts as parallel,
        /// which is a sine under about 0.0316, roughly 1.8 degrees, and opposite directions also
        /// pass.
        /// </summary>
        public bool IsLinesParallel(Line line1, Line line2)
        {
            XYZ line1Orientation = line1.get_EndPoint(1) - line1.get_EndPoint(0);
            line1Orientation = line1Orientation.Normalize();
            XYZ line2Orientation = line2.get_EndPoint(1) - line2.get_EndPoint(0);
            line2Orientation = line2Orientation.Normalize();

            double length = line1Orientation.CrossProduct(line2Orientation).GetLength();
            double value = Math.Pow(line1Orientation.CrossProduct(line2Orientation).GetLength(), 2);

            if (Math.Abs(value) < 0.001)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false when the scheme's stored suffix is among the strings
        /// findFamilyTypesHavingSeparator returns for the type's family.
        /// </summary>
        private bool isValidSymbol(NewTypeNaming ntn, FamilySymbol famFs)
        {
            Document doc = _commandData.Application.ActiveUIDocument.Document;
            List<string> types = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.findFamilyTypesHavingSeparator(ntn.Separator, famFs.Family);

            if (types.Contains(ntn.Suffix))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True when every selected element is a FamilyInstance hosted by a roof. An empty list
        /// gives true, a non-instance or a non-roof host gives false, and an exception while
        /// reading is logged and gives false.
        /// </summary>
        public static bool isAllSelectedSkylights(List<int> _selectedElementsIds, ExternalCommandData _commandData)
        {
            try
            {
                bool returnValue = true;
                foreach (int selectedId in _selectedElementsIds)
                {
                    Element currElement = _commandData.Application.ActiveUIDocument.Document.get_Element(new ElementId(selectedId));
                    if (currElement is FamilyInstance)
                    {
                        FamilyInstance fi = (FamilyInstance)currElement;
                        Element elHost = fi.Host;
                        if (elHost is RoofBase)
                        {
                        }
                        else
                        {
                            returnValue = false;
                            break;
                        }
                    }
                    else
                    {
                        returnValue = false;
                        break;
                    }
                }
                return returnValue;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(ex);
                return false;
            }
        }

        /// <summary>
        /// True only when at least one roof-hosted instance and at least one other instance are
        /// selected. Elements that are not family instances are ignored, and an instance with no
        /// host counts as a window because null is not a RoofBase.
        /// </summary>
        public static bool isAtLeastOneSkylightAndOneWindow(List<int> _selectedElementsIds, ExternalCommandData _commandData)
        {
            try
            {

                bool thereIsSkylight = false;
                bool thereIsWindow = false;
                foreach (int selectedId in _selectedElementsIds)
                {
                    Element currElement = _commandData.Application.ActiveUIDocument.Document.get_Element(new ElementId(selectedId));
                    if (currElement is FamilyInstance)
                    {
                        FamilyInstance fi = (FamilyInstance)currElement;
                        Element elHost = fi.Host;
                        if (elHost is RoofBase)
                        {
                            thereIsSkylight = true;
                        }
                        else
                        {
                            thereIsWindow = true;
                        }
                    }
                }
                if (thereIsWindow)
                {
                    return thereIsSkylight;
                }
                return false;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(ex);
                return false;
            }
        }

        /// <summary>
        /// Splits a size-style name around an x or X separator: first is the text between the
        /// leading digits and the last x that is followed by digits, second the text after those
        /// digits. For 100 mm x 200 mm, first is space mm space, the separator x and second space
        /// mm. With several matches the last one wins; with none the ref values keep what was
        /// passed in.
        /// </summary>
        public static void findUnitNameAddin(string input, ref string first, ref string second, ref string separatorX)
        {
            Regex re = new Regex(@"(\d+)(?<first>(.*)(\s*))((?<separator>[xX]))(\s*)(\d+)(?<second>(.*)(\s*)(\w*))");
            MatchCollection mc = re.Matches(input);
            foreach (Match m in mc)
            {
                first = m.Groups["first"].Value;
                second = m.Groups["second"].Value;
                separatorX = m.Groups["separator"].Value;
            }
        }

        /// <summary>
        /// Places a family instance
        /// </summary>
        /// <param name="doc"> The active document where the family instance will be placed </param>
        /// <param name="hostingBehaviour"> The hosting behaviour of the family instance to be placed 0 or 1</param>
        /// <param name="newType"> The family symbol to be used for the family instance</param>
        /// <param name="element"> Some element to take the level from</param>
        /// <param name="insertInfo"> An info object containing all the data needed for family instance placing</param>
        /// <returns> returns the instance id </returns>
        private int NewFamilyInstance(Document doc, int hostingBehaviour, FamilySymbol newType, Element element, ElementInsertionInfo insertInfo)
        {
            // Level-based path: placed on the given element's level, facing flipped to
            // insertInfo.Direction, hand matched, then turned by insertInfo.Rotation about a
            // vertical axis through the insertion point.
            if (hostingBehaviour == 0)
            {
                FamilyInstance fi = doc.Create.NewFamilyInstance(insertInfo.InsertionPoint, newType, element.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                if (!fi.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
                {
                    fi.flipFacing();
                }

                FixFamilyInstanceHandOrientation(fi, insertInfo);
                XYZ start = insertInfo.InsertionPoint;
                XYZ end = start + XYZ.BasisZ;
                Line axis = doc.Application.Create.NewLineBound(start, end);
                doc.Rotate(fi, axis, insertInfo.Rotation);
                return fi.Id.IntegerValue;
            }
            else
            {
                // Hosted path: placed into insertInfo.Host on the host's level, point set back to
                // the insertion point, facing and hand matched; no rotation is applied here.
                FamilyInstance insertedInstance = doc.Create.NewFamilyInstance(insertInfo.InsertionPoint, newType, insertInfo.Host, insertInfo.Host.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                LocationPoint lcp = insertedInstance.Location as LocationPoint;
                if (lcp != null)
                {
                    lcp.Point = insertInfo.InsertionPoint;
                }


                if (!insertedInstance.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
                {
                    insertedInstance.flipFacing();
                }
                FixFamilyInstanceHandOrientation(insertedInstance, insertInfo);
                return insertedInstance.Id.IntegerValue;
            }
        }

        /// <summary>
        /// Same placement as the overload without an assembly id, followed by linking the new
        /// instance to realAssId.
        /// </summary>
        private int NewFamilyInstance(Document doc, int hostingBehaviour, FamilySymbol newType, Element element, ElementInsertionInfo insertInfo, ElementId realAssId)
        {
            if (hostingBehaviour == 0)
            {
                FamilyInstance fi = doc.Create.NewFamilyInstance(insertInfo.InsertionPoint, newType, element.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                if (!fi.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
                {
                    fi.flipFacing();
                }

                FixFamilyInstanceHandOrientation(fi, insertInfo);
                XYZ start = insertInfo.InsertionPoint;
                XYZ end = start + XYZ.BasisZ;
                Line axis = doc.Application.Create.NewLineBound(start, end);
                doc.Rotate(fi, axis, insertInfo.Rotation);
                // The new instance and its type are linked to realAssId after placement and
                // turning.
                SetAssemblyParameter(fi, realAssId);
                return fi.Id.IntegerValue;
            }
            else
            {
                FamilyInstance insertedInstance = doc.Create.NewFamilyInstance(insertInfo.InsertionPoint, newType, insertInfo.Host, insertInfo.Host.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);


                LocationPoint lcp = insertedInstance.Location as LocationPoint;
                if (lcp != null)
                {
                    lcp.Point = insertInfo.InsertionPoint;
                }



                if (!insertedInstance.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
                {
                    insertedInstance.flipFacing();
                }
                FixFamilyInstanceHandOrientation(insertedInstance, insertInfo);
                SetAssemblyParameter(insertedInstance, realAssId);
                return insertedInstance.Id.IntegerValue;
            }
        }


        /// <summary>
        /// Flips the hand only when the family allows it, a target orientation is given, and the
        /// current one is not almost equal to it.
        /// </summary>
        private void FixFamilyInstanceHandOrientation(FamilyInstance fi, ElementInsertionInfo insertInfo)
        {
            if ((fi.CanFlipHand) && (insertInfo.HandOrientation != null))
                if (!fi.HandOrientation.IsAlmostEqualTo(insertInfo.HandOrientation))
                {
                    fi.flipHand();
                }
        }

        /// <summary>
        /// Snapshot of an existing instance for re-placement: size in rounded project units, point,
        /// host, temporary line end, facing, flip flags, hand orientation and rotation.
        /// </summary>
        private ElementInsertionInfo getElementInsertionInfo(FamilyInstance curtainWall, string name)
        {
            ElementInsertionInfo info = new ElementInsertionInfo();

            double GetCurtainWallWidth = 0;
            double GetCurtainWallHeigth = 0;

            // InsertBeam.Util.GetWidthAndHeight fills the raw size, which the next call converts
            // to rounded project units.
            InsertBeam.Util.GetWidthAndHeight(curtainWall, ref GetCurtainWallWidth, ref GetCurtainWallHeigth);

            GetWidthAndHeightAsProjectUnits(curtainWall, out GetCurtainWallWidth, out GetCurtainWallHeigth, GetCurtainWallWidth, GetCurtainWallHeigth, _commandData.Application.ActiveUIDocument.Document);


            LocationPoint lp = (curtainWall.Location as LocationPoint);
            XYZ pointP = lp.Point;

            info.Id = curtainWall.Id;
            info.Name = name;
            info.Length = GetCurtainWallWidth;
            info.Heigth = GetCurtainWallHeigth;
            info.Host = curtainWall.Host;
            info.InsertionPoint = pointP;
            info.TempLinePoint1 = pointP;
            // Second point of the temporary line: ten units along a host wall's orientation, one
            // unit in +Y for a roof host, and the model origin when there is no host or another
            // kind of host.
            XYZ tempLinePoint2XYZ = new XYZ(0, 0, 0);
            if (curtainWall.Host != null)
            {
                if (curtainWall.Host is Wall)
                {
                    XYZ direction = (curtainWall.Host as Wall).Orientation;

                    tempLinePoint2XYZ = new XYZ(pointP.X, pointP.Y, pointP.Z);
                    tempLinePoint2XYZ = tempLinePoint2XYZ + (direction * 10);
                }
                else if (curtainWall.Host is RoofBase)
                {
                    XYZ direction = new XYZ(pointP.X, pointP.Y + 1, pointP.Z);

                    tempLinePoint2XYZ = direction;
                }
            }

            info.TempLinePoint2 = tempLinePoint2XYZ;

            if (curtainWall.Host is Wall)
            {
                Wall hostWall = curtainWall.Host as Wall;
                info.Direction = hostWall.Orientation;
            }
            else
            {
                info.Direction = curtainWall.FacingOrientation;
            }
            info.Rotation = lp.Rotation;


            // Direction ends up as the instance's FacingOrientation; the placement code flips a
            // new instance when its facing differs from this.
            info.Direction = curtainWall.FacingOrientation;
            info.FacingFliped = curtainWall.FacingFlipped;
            info.HandFliped = curtainWall.HandFlipped;

            info.HandOrientation = curtainWall.HandOrientation;



            return info;
        }

        /// <summary>
        /// Size match using the snapshot's width and height.
        /// </summary>
        private FamilySymbol FindFamilySymbolInFamily(Family family, ElementInsertionInfo info, Document doc)
        {
            return FindFamilySymbolInFamily(family, info.Length, info.Heigth, doc);
        }

        /// <summary>
        /// Fallback match through placed instances: for each type, its instances are collected and
        /// the first type with an instance within 0.0001 of the required size is returned, else
        /// null. GetDimensions prefers the instance's own width and height and uses the type's when
        /// both are zero.
        /// </summary>
        private static FamilySymbol FindFamilySymbolInFamilyUsingInstanceDimensions(Family assemblyFamily, double requiredWidth, double requiredHeight, Document doc)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            double currWidth = 0;
            double currHeight = 0;

            foreach (FamilySymbol fs in assemblyFamily.Symbols)
            {
                FamilyInstanceFilter filter = new FamilyInstanceFilter(doc, fs.Id);
                collector = new FilteredElementCollector(doc);
                ICollection<Element> collection = collector.WherePasses(filter).ToElements();

                foreach (Element ie in collection)
                {
                    GetDimensions(ie, ref currWidth, ref currHeight, doc);
                    if (Math.Abs(requiredWidth - currWidth) <= 0.0001 && Math.Abs(requiredHeight - currHeight) <= 0.0001)
                    {
                        return fs;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the first type whose width and height, in rounded project units, lie within 0.0001
        /// of the required values; if none does, it falls back to the sizes of placed instances.
        /// Both sides are rounded, so this is an exact match on the rounded numbers: in a
        /// millimetre project a type of 1200.4 rounds and floors to 1200 and matches a required
        /// 1200.
        /// </summary>
        public static FamilySymbol FindFamilySymbolInFamily(Family assemblyFamily, double requiredWidth, double requiredHeight, Document doc)
        {
            FamilySymbol fsMatchingSymbol = null;
            foreach (FamilySymbol fs in assemblyFamily.Symbols)
            {
                double currWidth = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_WIDTH);
                double currHeight = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_HEIGHT);
                GetWidthAndHeightAsProjectUnits(fs, out currWidth, out currHeight, doc);

                FilteredElementCollector collector = new FilteredElementCollector(doc);
                if (Math.Abs(requiredWidth - currWidth) <= 0.0001 && Math.Abs(requiredHeight - currHeight) <= 0.0001)
                {
                    fsMatchingSymbol = fs;
                    break;
                }
            }

            if (fsMatchingSymbol != null)
            {
                return fsMatchingSymbol;
            }
            return FindFamilySymbolInFamilyUsingInstanceDimensions(assemblyFamily, requiredWidth, requiredHeight, doc);
        }

        /// <summary>
        /// First same-sized type whose assembly link is the given id or is absent; a type linked to
        /// a different assembly is passed over.
        /// </summary>
        private static FamilySymbol FindFamilySymbolInFamilyHavingAssembly(Family windowFamily, ElementId assemblyId, double requiredWidth, double requiredHeight, Document doc)
        {
            foreach (FamilySymbol fs in windowFamily.Symbols)
            {
                double currWidth = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_WIDTH);
                double currHeight = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_HEIGHT);
                GetWidthAndHeightAsProjectUnits(fs, out currWidth, out currHeight, doc);

                if (Math.Abs(requiredWidth - currWidth) <= 0.0001 && Math.Abs(requiredHeight - currHeight) <= 0.0001)
                {
                    ElementId fsElementId = GetAssemblyId(fs);
                    if (fsElementId != assemblyId)
                    {
                        if (fsElementId != null)
                        {
                            continue;
                        }
                    }
                    return fs;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches a window type by size and by its assembly's family. The assembly type must
        /// either have the same size or be unsized (0 x 0). A same-sized type without an
        /// assembly is skipped.
        /// </summary>
        private FamilySymbol FindFamilySymbolInFamilyHavingAssemblyNew(Family windowFamily, ElementId assemblyId, double requiredWidth, double requiredHeight)
        {
            Element assemblyEl = _commandData.Application.ActiveUIDocument.Document.get_Element(assemblyId);
            FamilySymbol assemblyFS = (FamilySymbol)assemblyEl;
            Family assemblyFamily = assemblyFS.Family;
            foreach (FamilySymbol fs in windowFamily.Symbols)
            {
                double currWidth = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_WIDTH);
                double currHeight = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_HEIGHT);
                GetWidthAndHeightAsProjectUnits(fs, out currWidth, out currHeight, _commandData.Application.ActiveUIDocument.Document);
                if (Math.Abs(requiredWidth - currWidth) <= 0.0001 && Math.Abs(requiredHeight - currHeight) <= 0.0001)
                {
                    ElementId fsElementId = GetAssemblyId(fs);
                    if (fsElementId == null)
                    {
                        continue;
                    }
                    Element fsAssemblyEl = _commandData.Application.ActiveUIDocument.Document.get_Element(fsElementId);
                    FamilySymbol fss = (FamilySymbol)fsAssemblyEl;
                    Family fassembly = fss.Family;
                    if (fassembly.Id == assemblyFamily.Id)
                    {
                        currWidth = (double)ElementInfoCS.GetParameterValue(fss, BuiltInParameter.WINDOW_WIDTH);
                        currHeight = (double)ElementInfoCS.GetParameterValue(fss, BuiltInParameter.WINDOW_HEIGHT);
                        GetWidthAndHeightAsProjectUnits(fss, out currWidth, out currHeight, _commandData.Application.ActiveUIDocument.Document);
                        if (Math.Abs(requiredWidth - currWidth) <= 0.0001 && Math.Abs(requiredHeight - currHeight) <= 0.0001)
                        {
                            return fs;
                        }
                        else if (Math.Abs(currWidth) <= 0.0001 && Math.Abs(currHeight) <= 0.0001)
                        {
                            return fs;
                        }
                    }
                }
            }
            return null;

        }

        /// <summary>
        /// First same-sized type linked to any assembly type of the given assembly's family; the
        /// assembly type's own size is not compared, and types without a link are skipped.
        /// </summary>
        private FamilySymbol FindFamilySymbolInFamilyHavingWxHAndAssemblyFamily(Family windowFamily, ElementId assemblyId, double requiredWidth, double requiredHeight)
        {
            Element assemblyEl = _commandData.Application.ActiveUIDocument.Document.get_Element(assemblyId);
            FamilySymbol assemblyFS = (FamilySymbol)assemblyEl;
            Family assemblyFamily = assemblyFS.Family;
            foreach (FamilySymbol fs in windowFamily.Symbols)
            {
                double currWidth = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_WIDTH);
                double currHeight = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_HEIGHT);
                GetWidthAndHeightAsProjectUnits(fs, out currWidth, out currHeight, _commandData.Application.ActiveUIDocument.Document);
                if (Math.Abs(requiredWidth - currWidth) <= 0.0001 && Math.Abs(requiredHeight - currHeight) <= 0.0001)
                {
                    ElementId fsElementId = GetAssemblyId(fs);
                    if (fsElementId == null)
                    {
                        continue;
                    }
                    Element fsAssemblyEl = _commandData.Application.ActiveUIDocument.Document.get_Element(fsElementId);
                    FamilySymbol fss = (FamilySymbol)fsAssemblyEl;
                    Family fassembly = fss.Family;
                    if (fassembly.Id == assemblyFamily.Id)
                    {
                        return fs;
                    }
                }
            }
            return null;

        }

        /// <summary>
        /// Start symbol for custom numbering, from the form of the stored suffix: an integer gives
        /// 1, an uppercase suffix gives A, anything else gives a. Convert.ToInt32 turns a null
        /// suffix into 0, so a null suffix also starts at 1.
        /// </summary>
        private static string GetLastSymbol(NewTypeNaming ntn, FamilySymbol windowFamilysymbolF)
        {
            string lastSymbol = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.getEarliestSymbol(ntn.Separator, windowFamilysymbolF.Family);

            string suffix = ntn.Suffix;

            bool num = false;

            try
            {
                int suffixNumber = Convert.ToInt32(suffix);

                num = true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(ex);
            }

            if (num)
            {
                lastSymbol = "1";
            }
            else if (PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.IsUpper(suffix))
            {
                lastSymbol = "A";
            }
            else
            {
                lastSymbol = "a";
            }

            return lastSymbol;
        }

        /// <summary>
        /// Builds Name + Separator + symbol for a custom scheme and stores the symbol in
        /// ntn.Suffix. It starts from getEarliestSymbol, or from 1, A or a as in GetLastSymbol when
        /// that is empty, then advances until isValidSymbol accepts the symbol.
        /// </summary>
        private string FormatCustomName(NewTypeNaming ntn, FamilySymbol windowFamilysymbolF)
        {
            string lastSymbol = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.getEarliestSymbol(ntn.Separator, windowFamilysymbolF.Family);
            if (lastSymbol == "")
            {
                string suffix = ntn.Suffix;

                bool num = false;

                try
                {
                    int suffixNumber = Convert.ToInt32(suffix);

                    num = true;
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(ex);
                }

                if (num)
                {
                    lastSymbol = "1";
                }
                else if (PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.IsUpper(suffix))
                {
                    lastSymbol = "A";
                }
                else
                {
                    lastSymbol = "a";
                }
            }
            while (!(PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.isValidSymbol(ntn.Separator, lastSymbol, windowFamilysymbolF.Family)))
            {
                lastSymbol = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.getNextSymbolFromSymbol(lastSymbol);
            }

            ntn.Suffix = lastSymbol;
            return ntn.Name + ntn.Separator + lastSymbol;
        }

        /// <summary>
        /// Type width and height converted to project units and rounded to two decimals; in
        /// millimetre projects the rounded value is floored to a whole number. For example 1234.567
        /// mm gives 1234.57 and then 1234, while 1.236 m gives 1.24.
        /// </summary>
        private static void GetWidthAndHeightAsProjectUnits(FamilySymbol fs, out double width, out double height, Document doc)
        {
            width = 0;
            height = 0;
            ProjectUnit projectUnits = doc.ProjectUnit;

            double currWidth = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_WIDTH);
            double currHeight = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_HEIGHT);
            width = MyUnit.CovertFromAPI(doc, UnitType.UT_Length, currWidth);
            height = MyUnit.CovertFromAPI(doc, UnitType.UT_Length, currHeight);

            double tmpWidth = Math.Round(width, 2);
            double tmpheight = Math.Round(height, 2);

            if (doc.ProjectUnit.get_FormatOptions(UnitType.UT_Length).Units == DisplayUnitType.DUT_MILLIMETERS)
            {
                width = Math.Floor(tmpWidth);
                height = Math.Floor(tmpheight);
            }
            else
            {
                width = tmpWidth;
                height = tmpheight;
            }

        }

        /// <summary>
        /// The same conversion and rounding for any element's own width and height parameters.
        /// </summary>
        private static void GetWidthAndHeightAsProjectUnits(Element el, out double width, out double height, Document doc)
        {
            ProjectUnit projectUnits = doc.ProjectUnit;

            double currWidth = (double)ElementInfoCS.GetParameterValue(el, BuiltInParameter.WINDOW_WIDTH);
            double currHeight = (double)ElementInfoCS.GetParameterValue(el, BuiltInParameter.WINDOW_HEIGHT);
            width = MyUnit.CovertFromAPI(doc, UnitType.UT_Length, currWidth);
            height = MyUnit.CovertFromAPI(doc, UnitType.UT_Length, currHeight);

            double tmpWidth = Math.Round(width, 2);
            double tmpheight = Math.Round(height, 2);

            if (doc.ProjectUnit.get_FormatOptions(UnitType.UT_Length).Units == DisplayUnitType.DUT_MILLIMETERS)
            {
                width = Math.Floor(tmpWidth);
                height = Math.Floor(tmpheight);
            }
            else
            {
                width = tmpWidth;
                height = tmpheight;
            }

        }

        /// <summary>
        /// The same rounding and flooring applied to raw internal values passed in as width0 and
        /// height0.
        /// </summary>
        private static void GetWidthAndHeightAsProjectUnits(Element el, out double width, out double height, double width0, double height0, Document doc)
        {
            width = 0;
            height = 0;

            double currWidth = width0;
            double currHeight = height0;

            width = MyUnit.CovertFromAPI(doc, UnitType.UT_Length, currWidth);
            height = MyUnit.CovertFromAPI(doc, UnitType.UT_Length, currHeight);

            double tmpWidth = Math.Round(width, 2);
            double tmpheight = Math.Round(height, 2);


            if (doc.ProjectUnit.get_FormatOptions(UnitType.UT_Length).Units == DisplayUnitType.DUT_MILLIMETERS)
            {
                width = Math.Floor(tmpWidth);
                height = Math.Floor(tmpheight);
            }
            else
            {
                width = tmpWidth;
                height = tmpheight;
            }
        }

        /// <summary>
        /// Cuts the decimal part off the ToString text of two numbers; that text follows the
        /// current culture. If both texts contain a comma, both are cut at their last comma;
        /// otherwise each is cut at its last dot. So 1500.5 and 2000 give 1500 and 2000, and 1500,5
        /// with 2000,25 give 1500 and 2000; the digits are cut, not rounded, and the incoming ref
        /// strings are overwritten.
        /// </summary>
        public static void getWithoutEmptyDecimals(double number1, double number2, ref string stringNumber1, ref string stringNumber2)
        {
            string stringNumber1x = number1.ToString();
            string stringNumber2x = number2.ToString();
            
            int first = stringNumber1x.Length;
            int second = stringNumber2x.Length;
            
            int lengthOne = stringNumber1x.Length;
            int lengthTwo = stringNumber2x.Length;

            first = stringNumber1x.LastIndexOf(",");
            second = stringNumber2x.LastIndexOf(",");
            lengthOne = stringNumber1x.LastIndexOf(".");
            lengthTwo = stringNumber2x.LastIndexOf(".");

            stringNumber1 = stringNumber1x;
            stringNumber2 = stringNumber2x;

            if (first != -1 && second != -1)
            {
                stringNumber1 = stringNumber1.Substring(0, first);
                stringNumber2 = stringNumber2.Substring(0, second);
                return;
            }
            else  if (lengthOne != -1)
            {
                stringNumber1 = stringNumber1.Substring(0, lengthOne);
            }

            if ( lengthTwo != -1)
            {
                stringNumber2 = stringNumber2.Substring(0, lengthTwo);
            }

        }

        /// <summary>
        /// Creates an assembly type for a window: the given assembly type is duplicated under a
        /// name built from the window's size, the copy gets the window's width and height, and the
        /// window is linked to it. Duplicate runs outside the subtransaction, so the caller must
        /// have a transaction open.
        /// </summary>
        public static void CreateNewAssembly(Element windowElement, Element assemblyElement, Document doc)
        {
            FamilySymbol assemblyFS = (FamilySymbol)assemblyElement;
            Family assemblyF = assemblyFS.Family;

            double currWidth = 0;
            double currHeight = 0;

            string nameLength = "0.0";
            string nameHeigth = "0.0";

            GetDimensions(windowElement, ref currWidth, ref currHeight, doc);
            // The name uses the window's displayed size strings: for 1200 and 1500 with an
            // assembly type named 0 x 0 the name is 1200 x 1500, or 1200 x 1500 1 if that is taken
            // in the assembly family.
            GetNameDimensions(windowElement, ref nameLength, ref nameHeigth);

            string name = FormatName(assemblyFS, nameLength, nameHeigth);

            FamilySymbol newAssemblyType = null;
            if (IsFamilyTypeNameValid(name, assemblyF))
            {
                newAssemblyType = (FamilySymbol)assemblyFS.Duplicate(name);
            }
            else
            {
                int i = 1;
                string nameTemp = name;
                nameTemp += " " + i.ToString();
                while (!(IsFamilyTypeNameValid(nameTemp, assemblyF)))
                {
                    nameTemp = name;

                    i++;
                    nameTemp += " " + i.ToString();
                }
                newAssemblyType = (FamilySymbol)assemblyFS.Duplicate(nameTemp);

            }
            // The same SubTransaction object is started and committed twice: once for the size,
            // once for the link.
            SubTransaction subtrans1 = new SubTransaction(doc);
            subtrans1.Start();
            // GetDimensions gave rounded project units; they are converted back to internal units
            // before being written.
            currWidth = MyUnit.CovertToAPI(currWidth, doc, UnitType.UT_Length);
            currHeight = MyUnit.CovertToAPI(currHeight, doc, UnitType.UT_Length);
            ElementInfoCS.SetParameterValue(newAssemblyType, BuiltInParameter.WINDOW_HEIGHT, currHeight);
            ElementInfoCS.SetParameterValue(newAssemblyType, BuiltInParameter.WINDOW_WIDTH, currWidth);
            subtrans1.Commit();


            FamilySymbol windowFamilysymbol = null;
            if (windowElement is FamilySymbol)
            {
                windowFamilysymbol = (FamilySymbol)windowElement;
            }
            else if (windowElement is FamilyInstance)
            {
                FamilyInstance windowFamilyInstance = (FamilyInstance)windowElement;
                windowFamilysymbol = windowFamilyInstance.Symbol;
            }

            subtrans1.Start();
            SetAssemblyParameter(windowElement, newAssemblyType.Id);
            subtrans1.Commit();
        }

        /// <summary>
        /// Writes the assembly id to an instance and to its type, or to a type alone; other element
        /// kinds are left unchanged.
        /// </summary>
        private static void SetAssemblyParameter(Element windowElement, ElementId assemblyId)
        {
            if (windowElement is FamilyInstance)
            {

                FamilyInstance windowFamilyInst = (FamilyInstance)windowElement;

                ElementInfoCS.SetParameterValue(windowFamilyInst, WindowsAssemblyName.AssemblyParameterName, assemblyId);
                ElementInfoCS.SetParameterValue(windowFamilyInst.Symbol, WindowsAssemblyName.AssemblyParameterName, assemblyId);


            }
            else if (windowElement is FamilySymbol)
            {
                ElementInfoCS.SetParameterValue((FamilySymbol)windowElement, WindowsAssemblyName.AssemblyParameterName, assemblyId);
            }
        }

        /// <summary>
        /// Picks displayed width and height strings for naming: an instance whose own width shows
        /// as zero takes its type's strings, otherwise its own. An element that is neither instance
        /// nor type has its own parameters read.
        /// </summary>
        public static void GetNameDimensions(Element element, ref string stringWidth, ref string stringHeight)
        {

            FamilySymbol familyType = null;
            if (element is FamilySymbol)
            {
                familyType = (FamilySymbol)element;
            }
            if (element is FamilyInstance)
            {
                FamilyInstance windowFamInst = (FamilyInstance)element;
                familyType = windowFamInst.Symbol;
            }
            if (familyType != null)
            {
                string windowWidth = element.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsValueString();
                string windowHeight = element.get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsValueString();
                string assemblyWidth = familyType.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsValueString();
                string assemblyHeight = familyType.get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsValueString();

                // Both spellings of a zero display value are checked, for dot and for comma
                // decimal formats.
                if ((windowWidth == "0.0") || (windowWidth == "0,0"))
                {
                    stringWidth = assemblyWidth;
                    stringHeight = assemblyHeight;
                }
                else
                {
                    stringWidth = windowWidth;
                    stringHeight = windowHeight;
                }
            }
            else
            {
                stringWidth = element.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsValueString();
                stringHeight = element.get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsValueString();
            }
        }

        /// <summary>
        /// Joins width and height text with the separator and unit text taken from the assembly
        /// type's name. Each number is cut at its last dot, or at its last comma when the width
        /// text has no dot. For example 1200.0 and 1500.0 with an assembly named 0 x 0 give 1200 x
        /// 1500.
        /// </summary>
        private static string FormatName(FamilySymbol assemblyFS, string nameLength, string nameHeigth)
        {
            string firstSymbol = string.Empty;
            string secondSymbol = string.Empty;
            string separatorXsymbol = string.Empty;
            findUnitNameAddin(assemblyFS.Name, ref firstSymbol, ref secondSymbol, ref separatorXsymbol);

            if (separatorXsymbol == "")
            {
                separatorXsymbol = "x";
            }
            int first = nameLength.Length;
            int second = nameHeigth.Length;
            try
            {
                int testLength = nameLength.LastIndexOf('.');
                int testHeight = nameHeigth.LastIndexOf('.');
                int testLength2 = nameLength.LastIndexOf(',');
                int testHeight2 = nameHeigth.LastIndexOf(',');

                if (testLength == -1)
                {
                    first = testLength2;
                    second = testHeight2;
                }
                else
                {
                    first = testLength;
                    second = testHeight;
                }
            }
            catch
            {

            }
            // No separator found leaves the whole text.
            if (first == -1)
            {
                first = nameLength.Length;
            }
            if (second == -1)
            {
                second = nameHeigth.Length;
            }

            string name = string.Empty;
            if (firstSymbol.Length > 0)
            {
                firstSymbol = firstSymbol.Replace(" ", "");
                if (firstSymbol == "")
                {
                    firstSymbol = " ";
                }
            }
            if (firstSymbol == " ")
            {
                name = nameLength.Substring(0, first) + firstSymbol + separatorXsymbol + firstSymbol + nameHeigth.Substring(0, second) + secondSymbol;
            }
            else
            {
                name = nameLength.Substring(0, first) + firstSymbol + separatorXsymbol + nameHeigth.Substring(0, second) + secondSymbol;

            }
            return name;
        }

        /// <summary>
        /// Links an instance and its type to an existing assembly type inside a subtransaction; the
        /// caller's transaction must be open.
        /// </summary>
        public static void CreateFromExistingAssembly(FamilyInstance windowElement, FamilySymbol newAssemblyType, Document doc)
        {
            SubTransaction subtrans1 = new SubTransaction(doc);
            subtrans1.Start();
            SetAssemblyParameter(windowElement, newAssemblyType.Id);
            subtrans1.Commit();
        }

        /// <summary>
        /// Type overload: only the type's link is written.
        /// </summary>
        public static void CreateFromExistingAssembly(FamilySymbol windowElement, FamilySymbol newAssemblyType, Document doc)
        {
            SubTransaction subtrans1 = new SubTransaction(doc);
            subtrans1.Start();
            SetAssemblyParameter(windowElement, newAssemblyType.Id);
            subtrans1.Commit();
        }

        /// <summary>
        /// With keepOldDimensions the windows keep their sizes and assemblies are brought to them;
        /// otherwise the windows are resized to the picked assembly.
        /// </summary>
        public void replaceAssemblyCall(object sender, EventArgs e)
        {
            if (keepOldDimensions)
            {
                replaceWindowAssemblyCall();
            }
            else
            {
                replaceWindowAssemblyNewDimensionCall();
            }
        }

        /// <summary>
        /// Brings each selected window to the picked assembly's size. A window that already
        /// matches, or any window when the assembly is unsized, is only linked; otherwise a
        /// same-sized type in the window's family is reused, or the window's type is duplicated and
        /// resized, and the window is switched to it. With no assembly picked, existing links are
        /// brought to the windows' sizes instead.
        /// </summary>
        private void replaceWindowAssemblyNewDimensionCall()
        {
            if (_selectedAssemblyId != null)
            {
                Element assemblyElement = _commandData.Application.ActiveUIDocument.Document.get_Element(_selectedAssemblyId);
                FamilySymbol assemblyFS = (FamilySymbol)assemblyElement;
                Family assemblyF = assemblyFS.Family;
                Document doc = _commandData.Application.ActiveUIDocument.Document;

                NewTypeNaming ntn = null;
                if (assemblyElement.Category.Id.IntegerValue == -2000014)//Windows
                {
                    ntn = (NewTypeNaming)PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
                }
                else if (assemblyElement.Category.Id.IntegerValue == -2000023)//Doors
                {
                    ntn = (NewTypeNaming)PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.DoorsTypeNamingFile);
                }
                if ((ntn != null) && (ntn.Name == TypeNamingXML.DefaultString))
                {
                    ntn = null;
                }


                double sirina = 0;
                double visina = 0;

                // The picked assembly type's width and height in rounded project units.
                GetFamilySymbolsWidthAndHeight(assemblyFS, ref sirina, ref visina, doc);



                List<int> idsToBeResized = new List<int>();


                foreach (int selectedId in _selectedElementsIds)
                {
                    // IsWindowAndAssemblyEqual also returns true for an assembly at or under 0.1
                    // in either dimension, so such windows are only linked and keep their size.
                    if (IsWindowAndAssemblyEqual(new ElementId(selectedId), _selectedAssemblyId, doc))
                    {
                        Element windowElement = _commandData.Application.ActiveUIDocument.Document.get_Element(new ElementId(selectedId));
                        FamilyInstance windowFamilyInst = (FamilyInstance)windowElement;
                        // Each window change is its own transaction.
                        Transaction trans1 = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
                        try
                        {
                            trans1.Start();
                        }
                        catch
                        {
                        }
                        // Only the link is written; the window keeps its type and size.
                        SetAssemblyParameter(windowFamilyInst, assemblyFS.Id);
                        try
                        {
                            trans1.Commit();
                            continue;
                        }
                        catch
                        {
                            continue;
                        }
                    }
                    Element currElement = _commandData.Application.ActiveUIDocument.Document.get_Element(new ElementId(selectedId));

                    FamilySymbol windowFamilysymbolF = null;
                    if (currElement is FamilySymbol)
                    {
                        windowFamilysymbolF = (FamilySymbol)currElement;
                    }
                    else if (currElement is FamilyInstance)
                    {
                        FamilyInstance windowFamilyInstance = (FamilyInstance)currElement;
                        windowFamilysymbolF = windowFamilyInstance.Symbol;
                    }

                    string lastSymbol = "";
                    // GetLastSymbol is called for each window, so numbering restarts from the
                    // first symbol before the isValidSymbol search.
                    if (ntn != null)
                    {
                        lastSymbol = GetLastSymbol(ntn, windowFamilysymbolF);
                    }
                    // Looks in the window's own family for a type already sized to the assembly
                    // and linked to it or to nothing.
                    FamilySymbol placedAssemblyFS = FindFamilySymbolInFamilyHavingAssembly(windowFamilysymbolF.Family, _selectedAssemblyId, sirina, visina, doc);
                    if (placedAssemblyFS == null)
                    {
                        string newAssemblyTypeName = "";
                        if (ntn == null)
                        {
                            newAssemblyTypeName = FormatDefaultName(assemblyFS, assemblyElement, windowFamilysymbolF.Family, doc);
                        }
                        else
                        {
                            while (!(PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.isValidSymbol(ntn.Separator, lastSymbol, windowFamilysymbolF.Family)))
                            {
                                lastSymbol = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.getNextSymbolFromSymbol(lastSymbol);
                            }

                            newAssemblyTypeName = ntn.Name + ntn.Separator + lastSymbol;
                            lastSymbol = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.getNextSymbolFromSymbol(lastSymbol);

                        }
                        Transaction trans1 = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
                        try
                        {
                            trans1.Start();
                        }
                        catch
                        {
                        }
                        // The new type is a copy of the window's current type, so its other
                        // parameter values match that type; size and link are then written.
                        placedAssemblyFS = (FamilySymbol)windowFamilysymbolF.Duplicate(newAssemblyTypeName);

                        double currWidth = MyUnit.CovertToAPI(sirina, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);
                        double currHeight = MyUnit.CovertToAPI(visina, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);
                        ElementInfoCS.SetParameterValue(placedAssemblyFS, BuiltInParameter.WINDOW_HEIGHT, currHeight);
                        ElementInfoCS.SetParameterValue(placedAssemblyFS, BuiltInParameter.WINDOW_WIDTH, currWidth);

                        // The new type's link is set directly, then SetAssemblyParameter writes it
                        // to the window and its new type after the type change.
                        ElementInfoCS.SetParameterValue(placedAssemblyFS, WindowsAssemblyName.AssemblyParameterName, _selectedAssemblyId);
                        try
                        {
                            currElement.ChangeTypeId(placedAssemblyFS.Id);
                            SetAssemblyParameter(currElement, _selectedAssemblyId);
                        }
                        catch (Exception ex)
                        {
                            DebugUtilities.WriteLine(ex);
                        }

                        try
                        {
                            trans1.Commit();
                            continue;
                        }
                        catch
                        {
                            continue;
                        }

                    }
                    else
                    {
                        Transaction trans1 = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
                        try
                        {
                            trans1.Start();
                        }
                        catch
                        {
                        }
                        try
                        {
                            // Reused type: the window switches to it and the type is linked to the
                            // picked assembly.
                            currElement.ChangeTypeId(placedAssemblyFS.Id);
                            SetAssemblyParameter(placedAssemblyFS, _selectedAssemblyId);
                        }
                        catch (Exception ex)
                        {
                            DebugUtilities.WriteLine(ex);
                        }
                        try
                        {
                            trans1.Commit();
                            continue;
                        }
                        catch
                        {
                            continue;
                        }

                    }
                }
            }
            else
            {
                FixSelectedWindowsAssemblys();
            }
        }
        /// <summary>
        /// Resizing path used for locked assemblies: as in replaceWindowAssemblyNewDimensionCall,
        /// but the window is deleted and re-placed with the fitting type through ReplaceWindows,
        /// and the new instance ids go to FixSelectedWindowsAssemblys at the end. The parameter
        /// shadows the field of the same name.
        /// </summary>
        private void replaceWindowByAssemblyDimension(ElementId _selectedAssemblyId)
        {
            if (_selectedAssemblyId != null)
            {
                Element assemblyElement = _commandData.Application.ActiveUIDocument.Document.get_Element(_selectedAssemblyId);
                FamilySymbol assemblyFS = (FamilySymbol)assemblyElement;
                Family assemblyF = assemblyFS.Family;
                Document doc = _commandData.Application.ActiveUIDocument.Document;

                NewTypeNaming ntn = null;
                if (assemblyElement.Category.Id.IntegerValue == -2000014)//Windows
                {
                    ntn = (NewTypeNaming)PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
                }
                else if (assemblyElement.Category.Id.IntegerValue == -2000023)//Doors
                {
                    ntn = (NewTypeNaming)PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.DoorsTypeNamingFile);
                }
                if ((ntn != null) && (ntn.Name == TypeNamingXML.DefaultString))
                {
                    ntn = null;
                }


                double sirina = 0;
                double visina = 0;
                GetFamilySymbolsWidthAndHeight(assemblyFS, ref sirina, ref visina, doc);



                List<int> idsToBeResized = new List<int>();


                foreach (int selectedId in _selectedElementsIds)
                {
                    if (IsWindowAndAssemblyEqual(new ElementId(selectedId), _selectedAssemblyId, doc))
                    {
                        Element windowElement = _commandData.Application.ActiveUIDocument.Document.get_Element(new ElementId(selectedId));
                        FamilyInstance windowFamilyInst = (FamilyInstance)windowElement;
                        Transaction trans1 = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
                        try
                        {
                            trans1.Start();
                        }
                        catch
                        {
                        }
                        SetAssemblyParameter(windowFamilyInst, assemblyFS.Id);
                        try
                        {
                            trans1.Commit();
                            continue;
                        }
                        catch
                        {
                            continue;
                        }
                    }
                    Element currElement = _commandData.Application.ActiveUIDocument.Document.get_Element(new ElementId(selectedId));

                    FamilySymbol windowFamilysymbolF = null;
                    if (currElement is FamilySymbol)
                    {
                        windowFamilysymbolF = (FamilySymbol)currElement;
                    }
                    else if (currElement is FamilyInstance)
                    {
                        FamilyInstance windowFamilyInstance = (FamilyInstance)currElement;
                        windowFamilysymbolF = windowFamilyInstance.Symbol;
                    }

                    string lastSymbol = "";
                    if (ntn != null)
                    {
                        lastSymbol = GetLastSymbol(ntn, windowFamilysymbolF);
                    }
                    FamilySymbol placedAssemblyFS = FindFamilySymbolInFamilyHavingAssembly(windowFamilysymbolF.Family, _selectedAssemblyId, sirina, visina, doc);
                    if (placedAssemblyFS == null)
                    {
                        string newAssemblyTypeName = "";
                        if (ntn == null)
                        {
                            newAssemblyTypeName = FormatDefaultName(assemblyFS, assemblyElement, windowFamilysymbolF.Family, doc);
                        }
                        else
                        {
                            while (!(PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.isValidSymbol(ntn.Separator, lastSymbol, windowFamilysymbolF.Family)))
                            {
                                lastSymbol = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.getNextSymbolFromSymbol(lastSymbol);
                            }

                            newAssemblyTypeName = ntn.Name + ntn.Separator + lastSymbol;
                            lastSymbol = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.getNextSymbolFromSymbol(lastSymbol);

                        }
                        Transaction trans1 = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
                        try
                        {
                            trans1.Start();
                        }
                        catch
                        {
                        }
                        placedAssemblyFS = (FamilySymbol)windowFamilysymbolF.Duplicate(newAssemblyTypeName);

                        double currWidth = MyUnit.CovertToAPI(sirina, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);
                        double currHeight = MyUnit.CovertToAPI(visina, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);
                        ElementInfoCS.SetParameterValue(placedAssemblyFS, BuiltInParameter.WINDOW_HEIGHT, currHeight);
                        ElementInfoCS.SetParameterValue(placedAssemblyFS, BuiltInParameter.WINDOW_WIDTH, currWidth);

                        // The instance's own width and height are written too, before it is
                        // replaced.
                        ElementInfoCS.SetParameterValue(currElement, BuiltInParameter.WINDOW_HEIGHT, currHeight);
                        ElementInfoCS.SetParameterValue(currElement, BuiltInParameter.WINDOW_WIDTH, currWidth);

                        SetAssemblyParameter(placedAssemblyFS, _selectedAssemblyId);
                        SetAssemblyParameter(currElement, _selectedAssemblyId);

                        // ReplaceWindows deletes the old instance and places a new one linked to
                        // the assembly; its id is kept for the final pass.
                        idsToBeResized.Add(ReplaceWindows(new ElementId(selectedId), placedAssemblyFS, _selectedAssemblyId));

                        try
                        {
                            trans1.Commit();
                            continue;
                        }
                        catch
                        {
                            continue;
                        }
                    }
                    else
                    {
                        Transaction trans1 = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
                        try
                        {
                            trans1.Start();
                        }
                        catch
                        {
                        }
                        SetAssemblyParameter(placedAssemblyFS, _selectedAssemblyId);
                        idsToBeResized.Add(ReplaceWindows(new ElementId(selectedId), placedAssemblyFS, _selectedAssemblyId));
                        try
                        {
                            trans1.Commit();
                            continue;
                        }
                        catch
                        {
                            continue;
                        }
                    }

                }
                // The new ids become the stored selection inside FixSelectedWindowsAssemblys; a
                // new instance whose size still differs from a locked assembly leads back into
                // this method.
                FixSelectedWindowsAssemblys(idsToBeResized);
            }
        }

        /// <summary>
        /// Single-window form for static callers: resizes one window to the assembly by changing
        /// its type with ChangeTypeId, keeping the same instance, inside its own transactions; a
        /// window that already matches is only linked.
        /// </summary>
        public static void replaceWindowByAssemblyDimensionOne(ElementId _selectedAssemblyId, int selectedWindowId, Document doc)
        {
            if (_selectedAssemblyId != null)
            {
                Element assemblyElement = doc.get_Element(_selectedAssemblyId);
                FamilySymbol assemblyFS = (FamilySymbol)assemblyElement;
                Family assemblyF = assemblyFS.Family;

                NewTypeNaming ntn = null;
                if (assemblyElement.Category.Id.IntegerValue == -2000014)//Windows
                {
                    ntn = (NewTypeNaming)PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
                }
                else if (assemblyElement.Category.Id.IntegerValue == -2000023)//Doors
                {
                    ntn = (NewTypeNaming)PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.DoorsTypeNamingFile);
                }
                if ((ntn != null) && (ntn.Name == TypeNamingXML.DefaultString))
                {
                    ntn = null;
                }

                double sirina = 0;
                double visina = 0;
                GetFamilySymbolsWidthAndHeight(assemblyFS, ref sirina, ref visina, doc);

                List<int> idsToBeResized = new List<int>();

                // A window that already matches is only linked, and the method returns.
                if (IsWindowAndAssemblyEqual(new ElementId(selectedWindowId), _selectedAssemblyId, doc))
                {
                    Element windowElement = doc.get_Element(new ElementId(selectedWindowId));
                    FamilyInstance windowFamilyInst = (FamilyInstance)windowElement;
                    Transaction trans1 = new Transaction(doc, "name");
                    try
                    {
                        trans1.Start();
                    }
                    catch
                    {
                    }
                    SetAssemblyParameter(windowFamilyInst, assemblyFS.Id);
                    try
                    {
                        trans1.Commit();
                        return;
                    }
                    catch
                    {
                        return;
                    }
                }
                Element currElement = doc.get_Element(new ElementId(selectedWindowId));

                FamilySymbol windowFamilysymbolF = null;
                if (currElement is FamilySymbol)
                {
                    windowFamilysymbolF = (FamilySymbol)currElement;
                }
                else if (currElement is FamilyInstance)
                {
                    FamilyInstance windowFamilyInstance = (FamilyInstance)currElement;
                    windowFamilysymbolF = windowFamilyInstance.Symbol;
                }

                string lastSymbol = "";
                if (ntn != null)
                {
                    lastSymbol = GetLastSymbol(ntn, windowFamilysymbolF);
                }
                FamilySymbol placedAssemblyFS = FindFamilySymbolInFamilyHavingAssembly(windowFamilysymbolF.Family, _selectedAssemblyId, sirina, visina, doc);
                if (placedAssemblyFS == null)
                {
                    string newAssemblyTypeName = "";
                    if (ntn == null)
                    {
                        newAssemblyTypeName = FormatDefaultName(assemblyFS, assemblyElement, windowFamilysymbolF.Family, doc);
                    }
                    else
                    {
                        while (!(PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.isValidSymbol(ntn.Separator, lastSymbol, windowFamilysymbolF.Family)))
                        {
                            lastSymbol = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.getNextSymbolFromSymbol(lastSymbol);
                        }

                        newAssemblyTypeName = ntn.Name + ntn.Separator + lastSymbol;
                        lastSymbol = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.getNextSymbolFromSymbol(lastSymbol);

                    }
                    Transaction trans1 = new Transaction(doc, "name");
                    try
                    {
                        trans1.Start();
                    }
                    catch
                    {
                    }
                    placedAssemblyFS = (FamilySymbol)windowFamilysymbolF.Duplicate(newAssemblyTypeName);

                    double currWidth = MyUnit.CovertToAPI(sirina, doc, UnitType.UT_Length);
                    double currHeight = MyUnit.CovertToAPI(visina, doc, UnitType.UT_Length);
                    ElementInfoCS.SetParameterValue(placedAssemblyFS, BuiltInParameter.WINDOW_HEIGHT, currHeight);
                    ElementInfoCS.SetParameterValue(placedAssemblyFS, BuiltInParameter.WINDOW_WIDTH, currWidth);

                    ElementInfoCS.SetParameterValue(currElement, BuiltInParameter.WINDOW_HEIGHT, currHeight);
                    ElementInfoCS.SetParameterValue(currElement, BuiltInParameter.WINDOW_WIDTH, currWidth);

                    SetAssemblyParameter(placedAssemblyFS, _selectedAssemblyId);
                    SetAssemblyParameter(currElement, _selectedAssemblyId);
                    try
                    {
                        // The instance stays in place; ChangeTypeId swaps its type to the resized
                        // copy.
                        currElement.ChangeTypeId(placedAssemblyFS.Id);
                        SetAssemblyParameter(currElement, _selectedAssemblyId);
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        trans1.Commit();
                        return;
                    }
                    catch
                    {
                        return;
                    }

                }
                else
                {
                    Transaction trans1 = new Transaction(doc, "name");
                    try
                    {
                        trans1.Start();
                    }
                    catch
                    {
                    }
                    try
                    {
                        currElement.ChangeTypeId(placedAssemblyFS.Id);
                        SetAssemblyParameter(placedAssemblyFS, _selectedAssemblyId);
                    }
                    catch (Exception ex)
                    {
                        DebugUtilities.WriteLine(ex);
                    }
                    try
                    {
                        trans1.Commit();
                        return;
                    }
                    catch
                    {
                        return;
                    }

                }

            }
        }

        /// <summary>
        /// Same steps as replaceWindowByAssemblyDimensionOne but with subtransactions, so it must
        /// run inside a transaction the caller has started.
        /// </summary>
        public static void replaceWindowByAssemblyDimensionOneNoTransaction(ElementId _selectedAssemblyId, int selectedWindowId, Document doc)
        {
            if (_selectedAssemblyId != null)
            {
                Element assemblyElement = doc.get_Element(_selectedAssemblyId);
                FamilySymbol assemblyFS = (FamilySymbol)assemblyElement;
                Family assemblyF = assemblyFS.Family;

                NewTypeNaming ntn = null;
                if (assemblyElement.Category.Id.IntegerValue == -2000014)//Windows
                {
                    ntn = (NewTypeNaming)PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
                }
                else if (assemblyElement.Category.Id.IntegerValue == -2000023)//Doors
                {
                    ntn = (NewTypeNaming)PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.DoorsTypeNamingFile);
                }
                if ((ntn != null) && (ntn.Name == TypeNamingXML.DefaultString))
                {
                    ntn = null;
                }

                double sirina = 0;
                double visina = 0;
                GetFamilySymbolsWidthAndHeight(assemblyFS, ref sirina, ref visina, doc);

                List<int> idsToBeResized = new List<int>();

                if (IsWindowAndAssemblyEqual(new ElementId(selectedWindowId), _selectedAssemblyId, doc))
                {
                    Element windowElement = doc.get_Element(new ElementId(selectedWindowId));
                    FamilyInstance windowFamilyInst = (FamilyInstance)windowElement;
                    SubTransaction subtrans2 = new SubTransaction(doc);
                    subtrans2.Start();
                    SetAssemblyParameter(windowFamilyInst, assemblyFS.Id);
                    subtrans2.Commit();
                    return;
                }
                Element currElement = doc.get_Element(new ElementId(selectedWindowId));

                FamilySymbol windowFamilysymbolF = null;
                if (currElement is FamilySymbol)
                {
                    windowFamilysymbolF = (FamilySymbol)currElement;
                }
                else if (currElement is FamilyInstance)
                {
                    FamilyInstance windowFamilyInstance = (FamilyInstance)currElement;
                    windowFamilysymbolF = windowFamilyInstance.Symbol;
                }

                string lastSymbol = "";
                if (ntn != null)
                {
                    lastSymbol = GetLastSymbol(ntn, windowFamilysymbolF);
                }
                FamilySymbol placedAssemblyFS = FindFamilySymbolInFamilyHavingAssembly(windowFamilysymbolF.Family, _selectedAssemblyId, sirina, visina, doc);
                if (placedAssemblyFS == null)
                {
                    string newAssemblyTypeName = "";
                    if (ntn == null)
                    {
                        newAssemblyTypeName = FormatDefaultName(assemblyFS, assemblyElement, windowFamilysymbolF.Family, doc);
                    }
                    else
                    {
                        while (!(PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.isValidSymbol(ntn.Separator, lastSymbol, windowFamilysymbolF.Family)))
                        {
                            lastSymbol = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.getNextSymbolFromSymbol(lastSymbol);
                        }

                        newAssemblyTypeName = ntn.Name + ntn.Separator + lastSymbol;
                        lastSymbol = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.getNextSymbolFromSymbol(lastSymbol);

                    }
                    SubTransaction subtrans2 = new SubTransaction(doc);
                    subtrans2.Start();
                    placedAssemblyFS = (FamilySymbol)windowFamilysymbolF.Duplicate(newAssemblyTypeName);

                    double currWidth = MyUnit.CovertToAPI(sirina, doc, UnitType.UT_Length);
                    double currHeight = MyUnit.CovertToAPI(visina, doc, UnitType.UT_Length);
                    ElementInfoCS.SetParameterValue(placedAssemblyFS, BuiltInParameter.WINDOW_HEIGHT, currHeight);
                    ElementInfoCS.SetParameterValue(placedAssemblyFS, BuiltInParameter.WINDOW_WIDTH, currWidth);

                    ElementInfoCS.SetParameterValue(currElement, BuiltInParameter.WINDOW_HEIGHT, currHeight);
                    ElementInfoCS.SetParameterValue(currElement, BuiltInParameter.WINDOW_WIDTH, currWidth);

                    SetAssemblyParameter(placedAssemblyFS, _selectedAssemblyId);
                    SetAssemblyParameter(currElement, _selectedAssemblyId);
                    try
                    {
                        currElement.ChangeTypeId(placedAssemblyFS.Id);
                        SetAssemblyParameter(currElement, _selectedAssemblyId);
                    }
                    catch (Exception ex)
                    {
                        DebugUtilities.WriteLine(ex);
                    }
                    subtrans2.Commit();

                }
                else
                {
                    SubTransaction subtrans2 = new SubTransaction(doc);
                    subtrans2.Start();
                    try
                    {
                        currElement.ChangeTypeId(placedAssemblyFS.Id);
                        SetAssemblyParameter(placedAssemblyFS, _selectedAssemblyId);
                    }
                    catch (Exception ex)
                    {
                        DebugUtilities.WriteLine(ex);
                    }
                    subtrans2.Commit();
                }

            }
        }

        /// <summary>
        /// Single-window path that opens no transaction of its own, so a caller's transaction must
        /// be open; the window is re-placed through ReplaceWindows and the result handed to
        /// FixSelectedWindowsAssemblys.
        /// </summary>
        private void replaceWindowByAssemblyDimensionOneNoTrans(ElementId _selectedAssemblyId, int selectedWindowId)
        {
            if (_selectedAssemblyId != null)
            {
                Element assemblyElement = _commandData.Application.ActiveUIDocument.Document.get_Element(_selectedAssemblyId);
                FamilySymbol assemblyFS = (FamilySymbol)assemblyElement;
                Family assemblyF = assemblyFS.Family;
                Document doc = _commandData.Application.ActiveUIDocument.Document;

                NewTypeNaming ntn = null;
                if (assemblyElement.Category.Id.IntegerValue == -2000014)//Windows
                {
                    ntn = (NewTypeNaming)PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
                }
                else if (assemblyElement.Category.Id.IntegerValue == -2000023)//Doors
                {
                    ntn = (NewTypeNaming)PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.DoorsTypeNamingFile);
                }
                if ((ntn != null) && (ntn.Name == TypeNamingXML.DefaultString))
                {
                    ntn = null;
                }

                double sirina = 0;
                double visina = 0;
                GetFamilySymbolsWidthAndHeight(assemblyFS, ref sirina, ref visina, doc);

                List<int> idsToBeResized = new List<int>();

                if (IsWindowAndAssemblyEqual(new ElementId(selectedWindowId), _selectedAssemblyId, doc))
                {
                    Element windowElement = _commandData.Application.ActiveUIDocument.Document.get_Element(new ElementId(selectedWindowId));
                    FamilyInstance windowFamilyInst = (FamilyInstance)windowElement;
                    SetAssemblyParameter(windowFamilyInst, assemblyFS.Id);
                }
                else
                {
                    Element currElement = _commandData.Application.ActiveUIDocument.Document.get_Element(new ElementId(selectedWindowId));

                    FamilySymbol windowFamilysymbolF = null;
                    if (currElement is FamilySymbol)
                    {
                        windowFamilysymbolF = (FamilySymbol)currElement;
                    }
                    else if (currElement is FamilyInstance)
                    {
                        FamilyInstance windowFamilyInstance = (FamilyInstance)currElement;
                        windowFamilysymbolF = windowFamilyInstance.Symbol;
                    }

                    string lastSymbol = "";
                    if (ntn != null)
                    {
                        lastSymbol = GetLastSymbol(ntn, windowFamilysymbolF);
                    }
                    FamilySymbol placedAssemblyFS = FindFamilySymbolInFamilyHavingAssembly(windowFamilysymbolF.Family, _selectedAssemblyId, sirina, visina, doc);
                    if (placedAssemblyFS == null)
                    {
                        string newAssemblyTypeName = "";
                        if (ntn == null)
                        {
                            newAssemblyTypeName = FormatDefaultName(assemblyFS, assemblyElement, windowFamilysymbolF.Family, doc);
                        }
                        else
                        {
                            while (!(PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.isValidSymbol(ntn.Separator, lastSymbol, windowFamilysymbolF.Family)))
                            {
                                lastSymbol = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.getNextSymbolFromSymbol(lastSymbol);
                            }

                            newAssemblyTypeName = ntn.Name + ntn.Separator + lastSymbol;
                            lastSymbol = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.StringUtilities.getNextSymbolFromSymbol(lastSymbol);

                        }

                        // Duplicate and the parameter writes here rely on the caller's open
                        // transaction.
                        placedAssemblyFS = (FamilySymbol)windowFamilysymbolF.Duplicate(newAssemblyTypeName);

                        double currWidth = MyUnit.CovertToAPI(sirina, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);
                        double currHeight = MyUnit.CovertToAPI(visina, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);
                        ElementInfoCS.SetParameterValue(placedAssemblyFS, BuiltInParameter.WINDOW_HEIGHT, currHeight);
                        ElementInfoCS.SetParameterValue(placedAssemblyFS, BuiltInParameter.WINDOW_WIDTH, currWidth);

                        ElementInfoCS.SetParameterValue(currElement, BuiltInParameter.WINDOW_HEIGHT, currHeight);
                        ElementInfoCS.SetParameterValue(currElement, BuiltInParameter.WINDOW_WIDTH, currWidth);

                        SetAssemblyParameter(placedAssemblyFS, _selectedAssemblyId);
                        SetAssemblyParameter(currElement, _selectedAssemblyId);

                        idsToBeResized.Add(ReplaceWindows(new ElementId(selectedWindowId), placedAssemblyFS, _selectedAssemblyId));

                    }
                    else
                    {
                        SetAssemblyParameter(placedAssemblyFS, _selectedAssemblyId);
                        idsToBeResized.Add(ReplaceWindows(new ElementId(selectedWindowId), placedAssemblyFS, _selectedAssemblyId));
                    }

                }

                FixSelectedWindowsAssemblys(idsToBeResized);
            }
        }




        /// <summary>
        /// Deletes an instance and places a new one of the given type from its snapshot,
        /// level-based or hosted according to the new family's hosting behaviour, inside a
        /// subtransaction. Returns the new instance's integer id.
        /// </summary>
        private int ReplaceWindows(ElementId elementId, FamilySymbol newWindowType)
        {
            Document doc = _commandData.Application.ActiveUIDocument.Document;
            Element windowElement = doc.get_Element(elementId);

            FamilyInstance windowFamilyInst = null;
            if (windowElement is FamilySymbol)
            {
                FamilySymbol windowFamilysymbolNEW = (FamilySymbol)windowElement;
            }
            else if (windowElement is FamilyInstance)
            {
                windowFamilyInst = (FamilyInstance)windowElement;
                FamilySymbol windowFamilysymbolNEW = windowFamilyInst.Symbol;
            }
            // The snapshot is taken before the delete, since the element is gone afterwards.
            ElementInsertionInfo insertInfo = getElementInsertionInfo(windowFamilyInst, "test");

            SubTransaction subtrans1 = new SubTransaction(doc);
            subtrans1.Start();
            ModelLine line3 = MyGeometry.DrawLine(doc, insertInfo.TempLinePoint1, insertInfo.TempLinePoint2);

            // The old instance is deleted, then the temporary line drawn from the snapshot points.
            doc.Delete(insertInfo.Id);

            doc.Delete(line3);
            int hostingBehaviour2 = (int) PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ElementInfoCS.GetParameterValue(newWindowType.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
            // Placement is chosen by the new family's hosting behaviour.
            int id = NewFamilyInstance(doc, hostingBehaviour2, newWindowType, windowElement, insertInfo);

            subtrans1.Commit();

            return id;
        }

        /// <summary>
        /// Same as the ReplaceWindows overload above, but the new instance and its type are also
        /// linked to realAssId.
        /// </summary>
        private int ReplaceWindows(ElementId elementId, FamilySymbol newWindowType, ElementId realAssId)
        {
            Document doc = _commandData.Application.ActiveUIDocument.Document;
            Element windowElement = doc.get_Element(elementId);
            Element assEl = doc.get_Element(realAssId);


            FamilyInstance windowFamilyInst = null;
            if (windowElement is FamilySymbol)
            {
                FamilySymbol windowFamilysymbolNEW = (FamilySymbol)windowElement;
            }
            else if (windowElement is FamilyInstance)
            {
                windowFamilyInst = (FamilyInstance)windowElement;
                FamilySymbol windowFamilysymbolNEW = windowFamilyInst.Symbol;
            }
            ElementInsertionInfo insertInfo = getElementInsertionInfo(windowFamilyInst, "test");
            // The facing target is the old instance's facing, so the new one faces the same way.
            insertInfo.Direction = windowFamilyInst.FacingOrientation;

            SubTransaction subtrans1 = new SubTransaction(doc);
            subtrans1.Start();
            ModelLine line3 = MyGeometry.DrawLine(doc, insertInfo.TempLinePoint1, insertInfo.TempLinePoint2);

            doc.Delete(insertInfo.Id);

            doc.Delete(line3);
            int hostingBehaviour2 = (int) PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ElementInfoCS.GetParameterValue(newWindowType.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
            int id = NewFamilyInstance(doc, hostingBehaviour2, newWindowType, windowElement, insertInfo, realAssId);

            subtrans1.Commit();

            return id;
        }

        /// <summary>
        /// Stores the picked assembly type id from the list item's Tag.
        /// </summary>
        public void assemblySelected(object sender, EventArgs e)
        {
            ListView lv = (ListView)sender;
            if (lv.SelectedItems.Count == 1)
            {
                _selectedAssemblyId = (ElementId)lv.SelectedItems[0].Tag;
            }
        }

        /// <summary>
        /// Brings assemblies to the windows' current sizes: for each selected instance, an assembly
        /// type of the window's size is taken from the picked assembly's family or created. When
        /// the picked assembly's size is locked and differs from the window's, the window is linked
        /// to it as it is.
        /// </summary>
        private void replaceWindowAssemblyCall()
        {
            Document doc = _commandData.Application.ActiveUIDocument.Document;
            if (_selectedAssemblyId != null)
            {
                Element assemblyElement = _commandData.Application.ActiveUIDocument.Document.get_Element(_selectedAssemblyId);
                FamilySymbol assemblyFS = (FamilySymbol)assemblyElement;
                foreach (int selectedId in _selectedElementsIds)
                {
                    ElementId id = new ElementId(selectedId);
                    Element element = _commandData.Application.ActiveUIDocument.Document.get_Element(id);
                    FamilyInstance fi = (FamilyInstance)element;
                    FamilySymbol fs = fi.Symbol;

                    // The size comparison uses the window's type, not the instance.
                    if (!(IsWindowAndAssemblyEqual(fs.Id, _selectedAssemblyId, doc)) && IsWidthAndHeightReadOnlyNoMessageBox(_selectedAssemblyId, doc))
                    {
                        Transaction trans1 = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
                        try
                        {
                            trans1.Start();
                        }
                        catch
                        {
                        }
                        // Locked and different: the window is linked to the picked assembly
                        // without a size search.
                        CreateFromExistingAssembly(fi, assemblyFS, doc);
                        try
                        {
                            trans1.Commit();
                            continue;
                        }
                        catch
                        {
                            continue;
                        }
                    }
                    double currWidth = 0;
                    double currHeight = 0;
                    GetDimensions(element, ref currWidth, ref currHeight, doc);

                    // Assembly type of the window's size in the picked assembly's family; null
                    // means a new one is created.
                    FamilySymbol newFs = FindFamilySymbolInFamily(assemblyFS.Family, currWidth, currHeight, doc);

                    Transaction trans = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
                    try
                    {
                        trans.Start();
                    }
                    catch
                    {
                    }
                    if (newFs == null)
                    {
                        CreateNewAssembly(element, assemblyElement, doc);
                    }
                    else
                    {
                        CreateFromExistingAssembly(fi, newFs, doc);
                    }

                    try
                    {
                        trans.Commit();
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                FixSelectedWindowsAssemblys();
            }
        }

        /// <summary>
        /// Returns true when the type's width or height is read-only, after showing a warning box
        /// with an OK button; false when both are writable.
        /// </summary>
        private bool IsWidthAndHeightReadOnly(ElementId assemblyId)
        {
            Element windowOrAssemblyEl = _commandData.Application.ActiveUIDocument.Document.get_Element(assemblyId);
            FamilySymbol theWindowFS = null;
            if (windowOrAssemblyEl is FamilyInstance)
            {
                FamilyInstance fi = (FamilyInstance)windowOrAssemblyEl;
                theWindowFS = fi.Symbol;
            }
            else
            {
                theWindowFS = (FamilySymbol)windowOrAssemblyEl;
            }

            Parameter widthPar = theWindowFS.get_Parameter(BuiltInParameter.WINDOW_WIDTH);
            Parameter heightPar = theWindowFS.get_Parameter(BuiltInParameter.WINDOW_HEIGHT);
            if (widthPar.IsReadOnly || heightPar.IsReadOnly)
            {
                string messageMessageReadOnlyWH = Ac.Mui.Localization.GetString("messageAssemblyLockedWidthHeight");
                string captionCaptionReadOnlyWH = Ac.Mui.Localization.GetString("messageBoxCaptionAssemblyLockedWidthHeight");

                DialogResult resultReadOnlyWH = MessageBox.Show(messageMessageReadOnlyWH, captionCaptionReadOnlyWH, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                if (resultReadOnlyWH == DialogResult.OK)
                {
                    return true;
                }

                return false;
            }
            return false;
        }

        /// <summary>
        /// Same read-only test without a message: true when the width or height parameter of the
        /// type, or of an instance's type, is read-only. Callers treat true as a locked assembly
        /// size.
        /// </summary>
        public static bool IsWidthAndHeightReadOnlyNoMessageBox(ElementId assemblyId, Document doc)
        {
            Element windowOrAssemblyEl = doc.get_Element(assemblyId);
            FamilySymbol theWindowFS = null;
            if (windowOrAssemblyEl is FamilyInstance)
            {
                FamilyInstance fi = (FamilyInstance)windowOrAssemblyEl;
                theWindowFS = fi.Symbol;
            }
            else
            {
                theWindowFS = (FamilySymbol)windowOrAssemblyEl;
            }

            Parameter widthPar = theWindowFS.get_Parameter(BuiltInParameter.WINDOW_WIDTH);
            Parameter heightPar = theWindowFS.get_Parameter(BuiltInParameter.WINDOW_HEIGHT);
            if (widthPar.IsReadOnly || heightPar.IsReadOnly)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// For each listed instance, brings its linked assembly to the window's size in its own
        /// transaction; no lock check is made here.
        /// </summary>
        private void FixSelectedWindowAssembly(List<int> id)
        {
            Document doc = _commandData.Application.ActiveUIDocument.Document;
            foreach (int selectedId in id)
            {
                ElementId theId = new ElementId(selectedId);
                Element element = _commandData.Application.ActiveUIDocument.Document.get_Element(theId);
                FamilyInstance fi = (FamilyInstance)element;
                FamilySymbol fs = fi.Symbol;

                ElementId fsElementInstance = GetAssemblyId(fi);
                if (fsElementInstance != null)
                {
                    Element assElement = _commandData.Application.ActiveUIDocument.Document.get_Element(fsElementInstance);
                    FamilySymbol assemblyFS = (FamilySymbol)assElement;
                    if (!IsWindowAndAssemblyEqual(theId, assemblyFS.Id, doc))
                    {
                        double currWidth = 0;
                        double currHeight = 0;
                        GetDimensions(element, ref currWidth, ref currHeight, doc);

                        FamilySymbol newFs = FindFamilySymbolInFamily(assemblyFS.Family, currWidth, currHeight, doc);

                        Transaction trans = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
                        try
                        {
                            trans.Start();
                        }
                        catch
                        {
                        }
                        if (newFs == null)
                        {
                            CreateNewAssembly(element, assElement, doc);
                        }
                        else
                        {
                            CreateFromExistingAssembly(fi, newFs, doc);
                        }

                        try
                        {
                            trans.Commit();
                        }
                        catch
                        {
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Works on the stored selection: instances linked to an unlocked assembly of a different
        /// size get a same-sized assembly type, reused or created; locked assemblies are left
        /// alone.
        /// </summary>
        private void FixSelectedWindowsAssemblys()
        {
            Document doc = _commandData.Application.ActiveUIDocument.Document;
            foreach (int selectedId in _selectedElementsIds)
            {
                ElementId theId = new ElementId(selectedId);
                Element element = _commandData.Application.ActiveUIDocument.Document.get_Element(theId);
                FamilyInstance fi = (FamilyInstance)element;
                FamilySymbol fs = fi.Symbol;

                ElementId fsEl = GetAssemblyId(fi);

                if (fsEl != null)
                {
                    Element assElement = _commandData.Application.ActiveUIDocument.Document.get_Element(fsEl);
                    FamilySymbol assemblyFS = (FamilySymbol)assElement;
                    // Locked assembly sizes are left as they are.
                    if (!IsWidthAndHeightReadOnlyNoMessageBox(fsEl, doc))
                    {
                        if (!IsWindowAndAssemblyEqual(theId, assemblyFS.Id, doc))
                        {
                            double currWidth = 0;
                            double currHeight = 0;
                            GetDimensions(element, ref currWidth, ref currHeight, doc);

                            FamilySymbol newFs = FindFamilySymbolInFamily(assemblyFS.Family, currWidth, currHeight, doc);

                            Transaction trans = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
                            try
                            {
                                trans.Start();
                            }
                            catch
                            {
                            }
                            if (newFs == null)
                            {
                                CreateNewAssembly(element, assElement, doc);
                            }
                            else
                            {
                                CreateFromExistingAssembly(fi, newFs, doc);
                            }

                            try
                            {
                                trans.Commit();
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Resizes each window to its own linked assembly where the sizes differ, through
        /// replaceWindowByAssemblyDimensionOne with its own transactions; the list becomes the
        /// stored selection.
        /// </summary>
        public void ResizeWindowByAssembly(List<int> selectedWindowsIds)
        {
            _selectedElementsIds = selectedWindowsIds;
            Document doc = _commandData.Application.ActiveUIDocument.Document;
            foreach (int selectedId in selectedWindowsIds)
            {
                ElementId theId = new ElementId(selectedId);
                Element element = _commandData.Application.ActiveUIDocument.Document.get_Element(theId);
                FamilyInstance fi = (FamilyInstance)element;
                FamilySymbol fs = fi.Symbol;

                ElementId fsElementInstance = GetAssemblyId(fi);
                if (fsElementInstance != null)
                {
                    Element assElement = doc.get_Element(fsElementInstance);
                    FamilySymbol assemblyFS = (FamilySymbol)assElement;
                    if (!IsWindowAndAssemblyEqual(theId, assemblyFS.Id, doc))
                    {
                        // The static single-window method runs its own transactions.
                        replaceWindowByAssemblyDimensionOne(assemblyFS.Id, selectedId, doc);
                    }
                }
            }
        }

        /// <summary>
        /// Counterpart of ResizeWindowByAssembly that opens no transaction; the caller must hold
        /// one.
        /// </summary>
        public void ResizeWindowByAssemblyOne(List<int> selectedWindowsIds)
        {
            _selectedElementsIds = selectedWindowsIds;
            Document doc = _commandData.Application.ActiveUIDocument.Document;
            foreach (int selectedId in selectedWindowsIds)
            {
                ElementId theId = new ElementId(selectedId);
                Element element = _commandData.Application.ActiveUIDocument.Document.get_Element(theId);
                FamilyInstance fi = (FamilyInstance)element;
                FamilySymbol fs = fi.Symbol;

                ElementId fsElementInstance = GetAssemblyId(fi);
                if (fsElementInstance != null)
                {
                    Element assElement = doc.get_Element(fsElementInstance);
                    FamilySymbol assemblyFS = (FamilySymbol)assElement;
                    if (!IsWindowAndAssemblyEqual(theId, assemblyFS.Id, doc))
                    {
                        replaceWindowByAssemblyDimensionOneNoTrans(assemblyFS.Id, selectedId);
                    }
                }
            }
        }

        /// <summary>
        /// Brings each window's unlocked assembly to the window's size, one transaction per window;
        /// locked assemblies and matching sizes are skipped.
        /// </summary>
        public void ResizeAssemblyByWindow(List<int> selectedWindowsIds)
        {
            _selectedElementsIds = selectedWindowsIds;
            Document doc = _commandData.Application.ActiveUIDocument.Document;
            foreach (int selectedId in selectedWindowsIds)
            {
                ElementId theId = new ElementId(selectedId);
                Element element = _commandData.Application.ActiveUIDocument.Document.get_Element(theId);
                FamilyInstance fi = (FamilyInstance)element;
                FamilySymbol fs = fi.Symbol;

                ElementId fsElementInstance = GetAssemblyId(fi);
                if (fsElementInstance != null)
                {
                    Element assElement = doc.get_Element(fsElementInstance);
                    FamilySymbol assemblyFS = (FamilySymbol)assElement;
                    if ((!IsWindowAndAssemblyEqual(theId, assemblyFS.Id, doc)) && (!IsWidthAndHeightReadOnlyNoMessageBox(assemblyFS.Id, doc)))
                    {
                        double currWidth = 0;
                        double currHeight = 0;
                        GetDimensions(element, ref currWidth, ref currHeight, doc);

                        FamilySymbol newFs = FindFamilySymbolInFamily(assemblyFS.Family, currWidth, currHeight, doc);

                        Transaction trans = new Transaction(doc, "name");
                        try
                        {
                            trans.Start();
                        }
                        catch
                        {
                        }
                        if (newFs == null)
                        {
                            CreateNewAssembly(element, assElement, doc);
                        }
                        else
                        {
                            CreateFromExistingAssembly(fi, newFs, doc);
                        }

                        try
                        {
                            trans.Commit();
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Assembly update without transactions, used while placing curtain-wall replacements. With
        /// the one-id lists passed from this class, the result is false only when the window's size
        /// differs from a locked assembly, and true otherwise.
        /// </summary>
        public bool ResizeAssemblyByWindowOne(List<int> selectedWindowsIds)
        {
            _selectedElementsIds = selectedWindowsIds;
            Document doc = _commandData.Application.ActiveUIDocument.Document;
            foreach (int selectedId in selectedWindowsIds)
            {
                ElementId theId = new ElementId(selectedId);
                Element element = _commandData.Application.ActiveUIDocument.Document.get_Element(theId);
                FamilyInstance fi = (FamilyInstance)element;
                FamilySymbol fs = fi.Symbol;

                ElementId fsElementInstance = GetAssemblyId(fi);
                if (fsElementInstance != null)
                {
                    Element assElement = doc.get_Element(fsElementInstance);
                    FamilySymbol assemblyFS = (FamilySymbol)assElement;
                    if (!IsWindowAndAssemblyEqual(theId, assemblyFS.Id, doc))
                    {
                        if (!IsWidthAndHeightReadOnlyNoMessageBox(assemblyFS.Id, doc))
                        {

                            double currWidth = 0;
                            double currHeight = 0;
                            GetDimensions(element, ref currWidth, ref currHeight, doc);

                            FamilySymbol newFs = FindFamilySymbolInFamily(assemblyFS.Family, currWidth, currHeight, doc);

                            // No transaction is opened here; CreateNewAssembly and
                            // CreateFromExistingAssembly use subtransactions, so the caller's
                            // transaction must be open.
                            if (newFs == null)
                            {
                                CreateNewAssembly(element, assElement, doc);
                            }
                            else
                            {
                                CreateFromExistingAssembly(fi, newFs, doc);
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Syncs each window's assembly to the window size. When the assembly size is locked, the
        /// window is resized to the assembly instead, through replaceWindowByAssemblyDimension.
        /// That call uses the stored selection, which is first set to this window alone.
        /// </summary>
        public void FixSelectedWindowsAssemblys(List<int> selectedWindowsIds)
        {
            _selectedElementsIds = selectedWindowsIds;
            Document doc = _commandData.Application.ActiveUIDocument.Document;
            foreach (int selectedId in selectedWindowsIds)
            {
                ElementId theId = new ElementId(selectedId);
                Element element = _commandData.Application.ActiveUIDocument.Document.get_Element(theId);
                FamilyInstance fi = (FamilyInstance)element;
                FamilySymbol fs = fi.Symbol;

                ElementId fsElementInstance = GetAssemblyId(fi);
                if (fsElementInstance != null)
                {
                    Element assElement = doc.get_Element(fsElementInstance);
                    FamilySymbol assemblyFS = (FamilySymbol)assElement;
                    if (!IsWindowAndAssemblyEqual(theId, assemblyFS.Id, doc))
                    {
                        // Unlocked assembly: the assembly follows the window, reusing or creating
                        // a type of the window's size.
                        if (!IsWidthAndHeightReadOnlyNoMessageBox(assemblyFS.Id, doc))
                        {
                            double currWidth = 0;
                            double currHeight = 0;
                            GetDimensions(element, ref currWidth, ref currHeight, doc);

                            FamilySymbol newFs = FindFamilySymbolInFamily(assemblyFS.Family, currWidth, currHeight, doc);

                            Transaction trans = new Transaction(doc, "name");
                            try
                            {
                                trans.Start();
                            }
                            catch
                            {
                            }
                            if (newFs == null)
                            {
                                CreateNewAssembly(element, assElement, doc);
                            }
                            else
                            {
                                CreateFromExistingAssembly(fi, newFs, doc);
                            }

                            try
                            {
                                trans.Commit();
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            _selectedElementsIds = new List<int> { selectedId };
                            replaceWindowByAssemblyDimension(assemblyFS.Id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores the picked assembly id, the same way as assemblySelected.
        /// </summary>
        public void SelectedAssemblyChanged(object sender, EventArgs e)
        {
            ListView lv = (ListView)sender;
            if (lv.SelectedItems.Count == 1)
            {
                _selectedAssemblyId = (ElementId)lv.SelectedItems[0].Tag;
            }
        }

        /// <summary>
        /// Sizes are compared in rounded project units. An assembly at or under 0.1 in width or
        /// height counts as unsized and matches any window; otherwise both sizes must lie within
        /// 0.0001. For example an assembly of 0 x 0 matches, 1200 x 1500 against 1200 x 1500
        /// matches, and a width of 1200 against 1210 does not.
        /// </summary>
        public static bool IsWindowAndAssemblyEqual(ElementId windowId, ElementId assemblyId, Document doc)
        {
            Element windowEl = doc.get_Element(windowId);
            Element assemblyEl = doc.get_Element(assemblyId);

            double tmpW1 = 0;
            double tmpH1 = 0;

            double tmpW2 = 0;
            double tmpH2 = 0;

            GetDimensions(windowEl, ref tmpW1, ref tmpH1, doc);
            GetDimensions(assemblyEl, ref tmpW2, ref tmpH2, doc);

            // Unsized assembly: any window matches, so callers only link it.
            if (tmpW2 <= 0.1 || tmpH2 <= 0.1)
            {
                return true;
            }
            if ((Math.Abs(tmpW1 - tmpW2) <= 0.0001) && (Math.Abs(tmpH1 - tmpH2) <= 0.0001))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the size-based default name and checks collisions in the type's own family.
        /// </summary>
        private string FormatDefaultName(FamilySymbol elementFs, Element el, Document doc)
        {
            string firstSymbol = string.Empty;
            string secondSymbol = string.Empty;
            string separatorXsymbol = string.Empty;

            // These internal values are replaced by GetDimensions with rounded project units when
            // el is an instance or a type.
            double currWidth = elementFs.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsDouble();
            double currHeight = elementFs.get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsDouble();
            GetDimensions(el, ref currWidth, ref currHeight, doc);

            string stringWidth = elementFs.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsValueString();
            string stringHeight = elementFs.get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsValueString();

            // The type's strings are replaced by the element's displayed sizes, then by the
            // numbers from getWithoutEmptyDecimals, so the name uses the values without decimals.
            GetNameDimensions(el, ref stringWidth, ref stringHeight);

            getWithoutEmptyDecimals(currWidth, currHeight, ref stringWidth, ref stringHeight);




            findUnitNameAddin(elementFs.Name, ref firstSymbol, ref secondSymbol, ref separatorXsymbol);
            string newAssemblyTypeName = string.Empty;
            if (separatorXsymbol == "")
            {
                separatorXsymbol = "x";
            }
            if (firstSymbol.Length > 0)
            {
                firstSymbol = firstSymbol.Replace(" ", "");
                if (firstSymbol == "")
                {
                    firstSymbol = " ";
                }
            }
            if (firstSymbol == " ")
            {
                newAssemblyTypeName = stringWidth + firstSymbol + separatorXsymbol + firstSymbol + stringHeight + secondSymbol;
            }
            else
            {
                newAssemblyTypeName = stringWidth + firstSymbol + separatorXsymbol + stringHeight + secondSymbol;

            }
            // A name already used gets a counter: 1200 x 1500 1, then 1200 x 1500 2, until it is
            // free in the family.
            if (!IsFamilyTypeNameValid(newAssemblyTypeName, elementFs.Family))
            {
                int i = 1;
                string tempNewAssemblyTypeName = newAssemblyTypeName;
                tempNewAssemblyTypeName += " " + i.ToString();
                while (!(IsFamilyTypeNameValid(tempNewAssemblyTypeName, elementFs.Family)))
                {
                    tempNewAssemblyTypeName = newAssemblyTypeName;

                    i++;
                    tempNewAssemblyTypeName += " " + i.ToString();
                }
                newAssemblyTypeName = tempNewAssemblyTypeName;
            }
            return newAssemblyTypeName;
        }

        /// <summary>
        /// Default type name built from the element's size, using the unit text and separator found
        /// in the type's name. If the name is taken in windowFamily, the family the type is created
        /// in, a counter is appended until the name is free there.
        /// </summary>
        public static string FormatDefaultName(FamilySymbol elementFs, Element el, Family windowFamily, Document doc)
        {
            string firstSymbol = string.Empty;
            string secondSymbol = string.Empty;
            string separatorXsymbol = string.Empty;

            double currWidth = elementFs.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsDouble();
            double currHeight = elementFs.get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsDouble();
            GetDimensions(el, ref currWidth, ref currHeight, doc);

            string stringWidth = elementFs.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsValueString();
            string stringHeight = elementFs.get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsValueString();

            GetNameDimensions(el, ref stringWidth, ref stringHeight);

            getWithoutEmptyDecimals(currWidth, currHeight, ref stringWidth, ref stringHeight);




            findUnitNameAddin(elementFs.Name, ref firstSymbol, ref secondSymbol, ref separatorXsymbol);
            string newAssemblyTypeName = string.Empty;
            if (separatorXsymbol == "")
            {
                separatorXsymbol = "x";
            }
            if (firstSymbol.Length > 0)
            {
                firstSymbol = firstSymbol.Replace(" ", "");
                if (firstSymbol == "")
                {
                    firstSymbol = " ";
                }
            }
            if (firstSymbol == " ")
            {
                newAssemblyTypeName = stringWidth + firstSymbol + separatorXsymbol + firstSymbol + stringHeight + secondSymbol;
            }
            else
            {
                newAssemblyTypeName = stringWidth + firstSymbol + separatorXsymbol + stringHeight + secondSymbol;

            }
            // Collisions are checked in windowFamily, which can differ from elementFs's family, as
            // when an assembly type's size names a new window type.
            if (!IsFamilyTypeNameValid(newAssemblyTypeName, windowFamily))
            {
                int i = 1;
                string tempNewAssemblyTypeName = newAssemblyTypeName;
                tempNewAssemblyTypeName += " " + i.ToString();
                while (!(IsFamilyTypeNameValid(tempNewAssemblyTypeName, windowFamily)))
                {
                    tempNewAssemblyTypeName = newAssemblyTypeName;

                    i++;
                    tempNewAssemblyTypeName += " " + i.ToString();
                }
                newAssemblyTypeName = tempNewAssemblyTypeName;
            }
            return newAssemblyTypeName;
        }

        /// <summary>
        /// Width and height of a type in rounded project units; the AsDouble reads are replaced by
        /// the conversion below.
        /// </summary>
        public static void GetFamilySymbolsWidthAndHeight(FamilySymbol elementFs, ref double returnWidth, ref double returnHeight, Document doc)
        {
            returnWidth = elementFs.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsDouble();
            returnHeight = elementFs.get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsDouble();

            GetWidthAndHeightAsProjectUnits(elementFs, out returnWidth, out returnHeight, doc);
        }

        /// <summary>
        /// Width and height in rounded project units. An instance uses its own parameters unless
        /// both are zero, then its type's; a read failure is logged and gives 0 x 0. A type uses
        /// its own parameters, and other elements leave the ref values unchanged.
        /// </summary>
        public static void GetDimensions(Element el, ref double Width, ref double Height, Document doc)
        {
            if (el is FamilyInstance)
            {
                FamilyInstance fi = (FamilyInstance)el;
                FamilySymbol fs = fi.Symbol;
                try
                {
                    double currWidthInstance = (double)ElementInfoCS.GetParameterValue(el, BuiltInParameter.WINDOW_WIDTH);
                    double currHeightInstance = (double)ElementInfoCS.GetParameterValue(el, BuiltInParameter.WINDOW_HEIGHT);

                    GetWidthAndHeightAsProjectUnits(el, out currWidthInstance, out currHeightInstance, doc);

                    double currWidthSymbol = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_WIDTH);
                    double currHeightSymbol = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_HEIGHT);
                    GetWidthAndHeightAsProjectUnits(fs, out currWidthSymbol, out currHeightSymbol, doc);
                    if ((currWidthInstance == 0) && (currHeightInstance == 0))
                    {
                        Width = currWidthSymbol;
                        Height = currHeightSymbol;
                    }
                    else
                    {
                        Width = currWidthInstance;
                        Height = currHeightInstance;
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

                Width = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_WIDTH);
                Height = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_HEIGHT);

                GetWidthAndHeightAsProjectUnits(fs, out Width, out Height, doc);
            }
        }
    }
}
