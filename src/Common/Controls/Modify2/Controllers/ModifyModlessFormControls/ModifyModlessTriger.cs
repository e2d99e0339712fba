/*
 * Keeps a modeless browser form's data table, tree view and grid in step with elements added to or
 * deleted from a Revit document, as an IUpdater. The instance RegisterUpdater registers the
 * updater and adds triggers filtered to the categories from
 * ModifyElementsCategories.ChooseCategory, so _document and _commandData must be set first.
 * SetModifyForm must run before Execute, which reads the form's elementBrowser on every call.
 * Execute turns accepted new elements into rows, merges them into the form's table, tree and grid,
 * then removes deleted ids from the tree and grid. Exceptions are swallowed, so a failed update
 * leaves the form as it was.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.BID;
using System.Data;
using System;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2.Controllers.ModifyModlessFormControls
{
    /// <summary>
    /// Revit document level IUpdater interface implementation
    /// </summary>
    public class ModifyModlessTriger : IUpdater
    {
        public static bool m_updateActive = false;
        // Define private members
        private AddInId addinID = null;
        /// <summary>
        /// Built from the add-in id and a fixed GUID, so every instance made with the same add-in
        /// id reports the same UpdaterId; the static register and unregister methods rely on this
        /// to find the registration.
        /// </summary>
        private UpdaterId updaterID = null;

        /// <summary>
        /// Not assigned in this class; it must be set before the instance RegisterUpdater (the
        /// trigger document) and Execute (element lookup) run.
        /// </summary>
        public Document _document = null;
        /// <summary>
        /// Needed by the instance RegisterUpdater for the category list and by Execute for the
        /// active document's path.
        /// </summary>
        public ExternalCommandData _commandData = null;

        public ICollection<ElementId> elementIds;

        public EventHandler callbackRefresh = null;

        /// <summary>
        /// The form whose elementBrowser tables, tree and grid Execute edits; set through
        /// SetModifyForm.
        /// </summary>
        public MODIFY2_TEST modifyFormModless;

        private UIDocument _uidoc;

        // Constructor
        public ModifyModlessTriger(AddInId id)
        {
            this.addinID = id;
            this.updaterID = new UpdaterId(this.addinID, new Guid("9770da06-e44f-4a97-bb80-3e67150b37fb"));
        }

        /// <summary>
        /// Implement this method to provide the updater with additional information.
        /// </summary>
        public string GetAdditionalInformation()
        {
            return Ac.Mui.Localization.GetString("messageElemetsStateUpdaterAdditionalInformation");
        }

        /// <summary>
        /// Implement this method to specify the priority of this updater relative to other updaters which will respond to the same events.
        /// </summary>
        public ChangePriority GetChangePriority()
        {
            return ChangePriority.ViewsFamiliesSpotElevsTagsKeynotes;
        }

        /// <summary>
        /// Implement this method to provide the updater id.
        /// </summary>
        public UpdaterId GetUpdaterId()
        {
            return this.updaterID;
        }

        /// <summary>
        /// Implement this method to provide the updater with the name.
        /// </summary>
        public String GetUpdaterName()
        {
            return Ac.Mui.Localization.GetString("globalCaptionElemetsStateUpdater");
        }

        /// <summary>
        /// Static method to register the updater
        /// </summary>
        public static void RegisterUpdater(AddInId addInId)
        {
            // A throwaway instance is enough here because GetUpdaterId depends only on the add-in
            // id. The true flag registers the updater as optional.
            IUpdater updater = new ModifyModlessTriger(addInId);
            if (!UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                // This overload adds no triggers, so Execute only runs for changes matched by
                // triggers added elsewhere, such as by the instance overload.
                UpdaterRegistry.RegisterUpdater(updater, true);
            }
        }

        /// <summary>
        /// Only the reference value is stored, so assigning a new form to the caller's variable
        /// later does not change the field.
        /// </summary>
        public void SetModifyForm(ref MODIFY2_TEST modifyFormModless)
        {
            this.modifyFormModless = modifyFormModless;
        }

        /// <summary>
        /// Register an instance of the IUpdater interface at application 
        /// or document level. 
        /// </summary>
        /// <param name="updater"></param>
        public void RegisterUpdater(IUpdater updater)
        {
            // Triggers are added only on first registration; calling again for a registered id
            // changes nothing.
            if (!UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                UpdaterRegistry.RegisterUpdater(updater, true);

                List<ElementId> list = new List<ElementId>();

                // Null categories and null category ids are skipped, so the filter holds only real
                // category ids.
                System.Collections.Generic.Dictionary<string, Category> categoryDictionary = ModifyElementsCategories.ChooseCategory(_commandData);
                foreach (System.Collections.Generic.KeyValuePair<string, Category> item in categoryDictionary)
                {
                    if (item.Value != null)
                    {
                        if (item.Value.Id != null)
                        {
                            list.Add(item.Value.Id);
                        }
                    }
                }

                ElementFilter elementFilter = new ElementMulticategoryFilter(list);

                // All three triggers use the same category filter and watch only _document:
                // additions, deletions, and changes to the ELEM_CATEGORY_PARAM_MT parameter.
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), _document, elementFilter, Element.GetChangeTypeElementAddition());
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), _document, elementFilter, Element.GetChangeTypeElementDeletion());
                ElementId elementId = new ElementId(BuiltInParameter.ELEM_CATEGORY_PARAM_MT);

                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), _document, elementFilter, Element.GetChangeTypeParameter(elementId));
            }
        }

        /// <summary>
        /// Static method to unregister the updater
        /// </summary>
        public static void UnregisterUpdater(AddInId addInId)
        {
            IUpdater updater = new ModifyModlessTriger(addInId);
            if (UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
            }
        }


        /// <summary>
        /// Implement this method to make updates to the Revit model.
        /// </summary>
        /// <param name="data">Data provided by Revit that contains references to the changed document and to the changed document objects.</param>
        public void Execute(UpdaterData data)
        {
            // Any exception, for example when modifyFormModless was never set, ends the update
            // silently.
            try
            {
                ICollection<ElementId> idsAdd = data.GetAddedElementIds();

                List<Element> addedElemetList = new List<Element>();
                foreach (ElementId id in idsAdd)
                {
                    Element element = _document.GetElement(id);
                    // Only elements the browser's Check accepts become rows; others are ignored.
                    if (modifyFormModless.elementBrowser.Check(element))
                    {
                        addedElemetList.Add(element);
                    }
                }



                if (addedElemetList != null && addedElemetList.Count > 0)
                {
                    // A separate try, so a failure while adding rows does not skip the deletion
                    // handling below.
                    try
                    {
                        string specifiedParametersFileName = modifyFormModless.elementBrowser._specifiedParametersFileName;
                        // One set of field groups, read from the browser's specified parameters
                        // file, is applied to every new item.
                        ElementInfoCS.ElementFieldGroups elementFieldGroup = modifyFormModless.GetAgregattedGroups(specifiedParametersFileName, false);
                        ElementsToDataTable elementsToDataTable = new ElementsToDataTable(false);
                        List<ElementInfoCS> list = new List<ElementInfoCS>();
                        foreach (Element element in addedElemetList)
                        {
                            if (element != null)
                            {
                                if (element.Document != null)
                                {

                                    ElementInfoCS item = new ElementInfoCS(element, false);
                                    List<Document> allDocuments = new List<Document>(1);
                                    allDocuments.Add(element.Document);
                                    // Each item is initialised against a one-element list holding
                                    // only its own document.
                                    item.InitalizeFieldsByGroups(element, allDocuments, false, elementFieldGroup);


                                    // Rows from a document whose PathName differs from the active
                                    // document's are marked ReadOnly.
                                    if (_commandData.Application.ActiveUIDocument.Document.PathName != element.Document.PathName)
                                    {
                                        item.ReadOnly = true;
                                    }

                                    list.Add(item);
                                }
                            }
                        }
                        // The ref arguments let BuildTable update the browser's allParameters,
                        // commonParameters and groupingParameters lists in place.
                        DataTable dataTable = elementsToDataTable.BuildTable(list, modifyFormModless.elementBrowser.hiddenColumns, ref modifyFormModless.elementBrowser.allParameters,
                            ref modifyFormModless.elementBrowser.commonParameters,
                            modifyFormModless.elementBrowser._allDocuments, false, true, ref modifyFormModless.elementBrowser.groupingParameters);

                        if (dataTable != null && dataTable.Rows.Count > 0)
                        {
                            foreach (DataRow row in dataTable.Rows)
                            {
                                // Values are copied by column name into the form's table. A column
                                // the new table lacks throws, is caught, and that cell keeps its
                                // default.
                                DataRow newRow = modifyFormModless.elementBrowser._dataTable.NewRow();
                                foreach (DataColumn colum in modifyFormModless.elementBrowser._dataTable.Columns)
                                {
                                    try
                                    {
                                        newRow[colum.ColumnName] = row[colum.ColumnName];
                                    }
                                    catch
                                    {
                                    }
                                }
                                modifyFormModless.elementBrowser._dataTable.Rows.Add(newRow);
                            }

                            // The tree view is refreshed only after the rows are in _dataTable.
                            modifyFormModless.elementBrowser.bidBrowser.AddNewDataRowentryToTreeView();
                        }

                        // The grid gets the freshly built table, including when it has no rows.
                        modifyFormModless.elementBrowser.AddNewDataRowsToGrid(dataTable);
                    }
                    catch
                    {
                    }
                }

                ICollection<ElementId> idsDeleted = data.GetDeletedElementIds();
                if (idsDeleted != null && idsDeleted.Count > 0)
                {
                    // Ids are reduced to distinct integer values, the key used to remove rows from
                    // the tree, data table and grid.
                    System.Collections.Generic.HashSet<int> ids = new System.Collections.Generic.HashSet<int>();
                    foreach (ElementId id in idsDeleted)
                    {
                        if (id != null)
                        {
                            if (!ids.Contains(id.IntegerValue))
                            {
                                ids.Add(id.IntegerValue);
                            }
                        }
                    }

                    modifyFormModless.elementBrowser.bidBrowser.RemoveElementsFromDataTableTreeView(ids);
                    modifyFormModless.elementBrowser.RemoveDataRowsFromGrid(ids);
                }

                ICollection<ElementId> idsModified = data.GetModifiedElementIds();

            }
            catch
            {
            }
        }
    }
}
