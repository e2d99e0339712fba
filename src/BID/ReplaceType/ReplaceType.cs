/*
 * Runs the replace-type command on Revit family instances. It gathers the current selection, or
 * asks for a single pick when nothing is selected, then shows a category browser for choosing the
 * new type. The category of the first instance picks the mode. Windows and doors get a browser
 * wired to a CategoryBrowserController whose replace call is registered as the form's OK callback.
 * Any other category gets a plain type-change browser, and the type is applied here after the
 * dialog returns OK. The IsExtraChromatic flag carries that choice from
 * InitalizeReplaceElementForm to ReplaceElements.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.SelectionFilter;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.ReplaceType
{
     public class ReplaceType
     {
          public static Result ReplaceTypeForSelection(ExternalCommandData commandData)
          {
               List<FamilyInstance> famInstances = new List<FamilyInstance>();
               // Every selected element must be a family instance that accepts a type; the first
               // one that fails cancels the whole command, so a selection of two doors and a wall
               // ends with a message and Cancelled.
               foreach(Element el in commandData.Application.ActiveUIDocument.Selection.Elements)
               {
                    if(el is FamilyInstance)
                    {
                         FamilyInstance famInstance = el as FamilyInstance;
                         if(famInstance.CanHaveTypeAssigned())
                         {
                              famInstances.Add(famInstance);
                         }
                         else
                         {
                              MessageBoxUtilities.ShowMessage("messageFamilyInstanceCantHaveTypeAssigned", System.Windows.Forms.MessageBoxIcon.Exclamation);
                              return Result.Cancelled;
                         }
                    }
                    else
                    {
                         MessageBoxUtilities.ShowMessage("messageSelectOnlyFamilyInstances", System.Windows.Forms.MessageBoxIcon.Exclamation);
                         return Result.Cancelled;
                    }
               }

               // Reached only when the selection is empty; the filter limits the pick to family
               // instances, and a cancelled pick leaves the list empty.
               if(famInstances.Count == 0)
               {
                    Element element = SelectionUtils.PromptUserToSelectInModel(commandData, ObjectType.Element, new Common.SelectionFilter.FamilyInstanceFilter(), Ac.Mui.Localization.GetString("messageSelectFamilyInstance"));
                    if(element != null)
                    {
                         famInstances.Add(element as FamilyInstance);
                    }
               }

               if(famInstances.Count > 0)
               {
                    // After a prompt, the list holds a single picked instance, so only that one is
                    // replaced.
                    return ReplaceElements(famInstances, commandData);
               }
               return Result.Cancelled;
          }

          private static Result ReplaceElements(List<FamilyInstance> famInstances, ExternalCommandData commandData)
          {
               // Progress stays shown while the form and its controller are set up and is hidden
               // before the modal dialog opens.
               global::Ac.Gui.Forms.Progress.Show(ConfigAppDomain.GetComponentDisplayName(), true);
               Ac.Gui.Forms.Progress.SetComment(Ac.Mui.Localization.GetString("globalCaptionProceedingData"));

               CategoryBrowserForm catBrowserForm = new CategoryBrowserForm();
               // Must run before ShowDialog, since it wires the callbacks and family lists the
               // form shows.
               bool IsExtraChromatic = InitalizeReplaceElementForm(famInstances, commandData, catBrowserForm);
               if(!IsExtraChromatic)
               {
                    // Window and door modes already set their own caption inside
                    // InitalizeReplaceElementForm.
                    catBrowserForm.Text = Ac.Mui.Localization.GetString("menuItemReplaceElements");
               }
               if(global::Ac.Gui.Forms.Progress.IsShown)
               {
                    global::Ac.Gui.Forms.Progress.Hide();
               }

               if(catBrowserForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
               {
                    try
                    {
                         // The type is not changed here for windows and doors; in those modes OK
                         // goes to the controller callback registered in
                         // InitalizeReplaceElementForm.
                         if(catBrowserForm.SelectedElementId != null && !IsExtraChromatic)
                         {
                              Ac.Gui.Forms.Progress.Show(Ac.Mui.Localization.GetString("globalCaptionProceedingData"), true);
                              foreach(var f in famInstances)
                              {
                                   // Each instance is checked on its own; the first one that
                                   // rejects the chosen type returns Cancelled, and the instances
                                   // before it keep the type they were already given.
                                   if(f.IsValidType(catBrowserForm.SelectedElementId))
                                   {
                                        f.ChangeTypeId(catBrowserForm.SelectedElementId);
                                   }
                                   else
                                   {
                                        MessageBoxUtilities.ShowMessage("messageFamilyInstanceCantHaveTypeAssigned", System.Windows.Forms.MessageBoxIcon.Exclamation);
                                        return Result.Cancelled;
                                   }
                              }
                              if(global::Ac.Gui.Forms.Progress.IsShown)
                              {
                                   global::Ac.Gui.Forms.Progress.Hide();
                              }
                         }
                    }
                    catch
                    {
                         // Any exception thrown in the loop ends here with Failed, after the
                         // progress window is hidden.
                         if(global::Ac.Gui.Forms.Progress.IsShown)
                         {
                              global::Ac.Gui.Forms.Progress.Hide();
                         }
                         MessageBoxUtilities.ShowMessage("messageFamilyInstanceCantHaveTypeAssigned", System.Windows.Forms.MessageBoxIcon.Exclamation);
                         return Result.Failed;
                    }
                    // Succeeded is returned only when the try block completed without an exception.
                    return Result.Succeeded;
               }
               return Result.Cancelled;
          }

          private static bool InitalizeReplaceElementForm(List<FamilyInstance> famInstances, ExternalCommandData commandData, CategoryBrowserForm catBrowserForm)
          {
               bool IsExtraChromatic = false;
               // Only the first instance decides the mode, so a selection of a window followed by
               // a door is handled as windows.
               if(famInstances[0].Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
               {
                    IsExtraChromatic = true;
                    // Integer ids of every chosen instance, used for the skylight check and passed
                    // to both the controller and the form.
                    List<int> selectedElementIds = EPUtils.GetElementIds(famInstances);

                    ElementId CategoryId = new ElementId(BuiltInCategory.OST_Windows);

                    // A fresh Form, not shown here, passed as the parent to both the controller
                    // and the browser.
                    System.Windows.Forms.Form parentForm = new System.Windows.Forms.Form();

                    // The skylight test runs on all selected ids, not only the first.
                    if(CategoryBrowserController.isAllSelectedSkylights(selectedElementIds, commandData))
                    {
                         // Both window branches build and initialize the controller, register its
                         // replace and checkbox handlers on the form, then hand it to the form's
                         // Initialize; they differ only in the replace call and in the family
                         // test.
                         CategoryBrowserController catBrowserController = new CategoryBrowserController();
                         catBrowserController.Initialize(commandData, CategoryId, selectedElementIds, parentForm);
                         catBrowserForm.buttonOkCallBack(catBrowserController.replaceWithSkylightCall);
                         catBrowserForm.cbKeepOldDimensionsCallBack(catBrowserController.cbKeepOldDimensionsCheckedChanged);
                         catBrowserForm.Initialize(commandData, CategoryId, selectedElementIds, parentForm, catBrowserController);

                         int defaultType = 4;
                         // Keeps only families matching FUNCTION_PARAM with integer value 4; the
                         // other window branch uses the same test to exclude families instead.
                         catBrowserForm.IncludeOnlyCategoryFamilyHavingBuiltinParameter(CategoryId, BuiltInParameter.FUNCTION_PARAM, StorageType.Integer, defaultType);
                    }
                    else
                    {
                         CategoryBrowserController catBrowserController = new CategoryBrowserController();
                         catBrowserController.Initialize(commandData, CategoryId, selectedElementIds, parentForm);
                         catBrowserForm.buttonOkCallBack(catBrowserController.replaceWithWindowCall);
                         catBrowserForm.cbKeepOldDimensionsCallBack(catBrowserController.cbKeepOldDimensionsCheckedChanged);
                         catBrowserForm.Initialize(commandData, CategoryId, selectedElementIds, parentForm, catBrowserController);
                         catBrowserForm.buttonTypeNameConfigurationVisible(true);

                         int defaultType = 4;
                         catBrowserForm.ExcludeCategoryFamilyHavingBuiltinParameter(CategoryId, BuiltInParameter.FUNCTION_PARAM, StorageType.Integer, defaultType);

                    }
                    catBrowserForm.SetFormCaption(Ac.Mui.Localization.GetString("menuItemReplaceWindow"));

               }
               else if(famInstances[0].Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
               {
                    IsExtraChromatic = true;
                    List<int> selectedElementIds = EPUtils.GetElementIds(famInstances);

                    System.Windows.Forms.Form parentForm = new System.Windows.Forms.Form();

                    CategoryBrowserController catBrowserController = new CategoryBrowserController();
                    // Door mode uses the instance's own category id rather than a fixed built-in
                    // one.
                    catBrowserController.Initialize(commandData, famInstances[0].Category.Id, selectedElementIds, parentForm);
                    catBrowserForm.buttonOkCallBack(catBrowserController.replaceWithDoorCall);
                    catBrowserForm.cbKeepOldDimensionsCallBack(catBrowserController.cbKeepOldDimensionsCheckedChanged);
                    catBrowserForm.Initialize(commandData, famInstances[0].Category.Id, selectedElementIds, parentForm, catBrowserController);

                    // The keep-old-dimensions checkbox is made visible only in door mode; the
                    // window branches register its handler without changing its visibility here.
                    catBrowserForm.ShowKeepOldDimensionsCheckBox(true);
                    catBrowserForm.buttonTypeNameConfigurationVisible(true);

                    catBrowserForm.SetFormCaption(Ac.Mui.Localization.GetString("menuItemReplaceDoor"));
               }
               else
               {
                    // Any other category, such as furniture, uses a plain type-change browser with
                    // no controller, and ReplaceElements applies the chosen type itself.
                    IsExtraChromatic = false;
                    catBrowserForm.ShowKeepOldDimensionsCheckBox(false);
                    catBrowserForm.buttonEditFamilySetVisible(false);
                    catBrowserForm.buttonCloseVisible(true);
                    catBrowserForm.buttonOkVisible(true);
                    catBrowserForm.InitializeForTypeChange(commandData, famInstances[0].Category.Id, null);
               }
               return IsExtraChromatic;
          }
     }
}
