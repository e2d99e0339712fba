/*
 * Static helpers for a Revit data-reader browser. They make the room and space categories visible
 * in the active view, group rooms and spaces from several documents by their HVAC id parameter,
 * and match points or elevations to levels. They also list floor plan views, run the
 * space-insertion form for selected rooms, measure grid column widths, and duplicate a grid row
 * under a new guid with a blanked HVAC id. The static DocumentsInfo list is shared state,
 * refreshed by each call to ExtractExistingRooms. Row duplication works in a fixed order: build
 * the copy with CloneWithValuesWithoutHVAC, insert it into the browser's table, then rebuild the
 * tree.
 */
using Ac.Mui;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader
{
    /// <summary>
    /// Every member is static. The only state is DocumentsInfo, which ExtractExistingRooms
    /// overwrites and other code may read afterwards.
    /// </summary>
    public class CommonFunctions
    {
        /// <summary>
        /// Global documents info
        /// </summary>
        public static List<LinkedDocumentInformation> DocumentsInfo { get; set; }

        /// <summary>
        /// Set visibility for room and space categories
        /// </summary>
        public static void SetFullVisibilityForCategory(ExternalCommandData commandData)
        {
            // Any exception reaching this catch ends the method silently, and any visibility
            // changes already made stay in the view. The method opens no transaction, so changing
            // view visibility relies on one the caller already holds.
            try
            {
                // The whole category is checked first and switched on only when hidden. Each set
                // call has its own try, so a failure on rooms still lets the spaces category be
                // processed.
                if (!commandData.Application.ActiveUIDocument.ActiveView.getVisibility(commandData.Application.ActiveUIDocument.Document.Settings.Categories.get_Item(BuiltInCategory.OST_Rooms)))
                {
                    try
                    {
                        commandData.Application.ActiveUIDocument.ActiveView.setVisibility(commandData.Application.ActiveUIDocument.Document.Settings.Categories.get_Item(BuiltInCategory.OST_Rooms), true);
                    }
                    catch
                    {
                    }
                }
                // Spaces get the same treatment as rooms, independently of whether the room step
                // succeeded.
                if (!commandData.Application.ActiveUIDocument.ActiveView.getVisibility(commandData.Application.ActiveUIDocument.Document.Settings.Categories.get_Item(BuiltInCategory.OST_MEPSpaces)))
                {
                    try
                    {
                        commandData.Application.ActiveUIDocument.ActiveView.setVisibility(commandData.Application.ActiveUIDocument.Document.Settings.Categories.get_Item(BuiltInCategory.OST_MEPSpaces), true);
                    }
                    catch
                    {
                    }
                }
                // Turning a category on does not turn on its subcategories, so each hidden
                // subcategory of Rooms is switched on one by one for the active view.
                Category category1 = commandData.Application.ActiveUIDocument.Document.Settings.Categories.get_Item(BuiltInCategory.OST_Rooms);
                // Null or empty subcategory collections are skipped, so categories without
                // subcategories cost nothing.
                if (category1 != null && category1.SubCategories != null && category1.SubCategories.Size > 0)
                {
                    foreach (Category category2 in category1.SubCategories)
                    {
                        // Only subcategories hidden in the active view are touched. A failed set
                        // for one subcategory is swallowed and the loop continues.
                        if (category2 != null && !category2.get_Visible(commandData.Application.ActiveUIDocument.ActiveView))
                        {
                            try
                            {
                                category2.set_Visible(commandData.Application.ActiveUIDocument.ActiveView, true);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                // The same subcategory pass is repeated for the MEP Spaces category.
                Category category3 = commandData.Application.ActiveUIDocument.Document.Settings.Categories.get_Item(BuiltInCategory.OST_MEPSpaces);
                if (category3 != null && category3.SubCategories != null && category3.SubCategories.Size > 0)
                {
                    foreach (Category category2 in category3.SubCategories)
                    {
                        if (category2 != null && !category2.get_Visible(commandData.Application.ActiveUIDocument.ActiveView))
                        {
                            try
                            {
                                category2.set_Visible(commandData.Application.ActiveUIDocument.ActiveView, true);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Extract existing rooms fro model
        /// </summary>
        /// <param name="document">revit document</param>
        /// <param name="roomsWithHVACID">rooms with hvac id</param>
        public static int ExtractExistingRooms(Document document, Dictionary<string, List<Room>> roomsWithHVACID)
        {
            // The count includes every room-category element visited, whether or not it ends up in
            // the dictionary. ExtractExistingSpaces, by contrast, counts only the spaces it
            // groups.
            int totalRooms = 0;
            // The documents come with link information from DocumentManager, and every returned
            // document is scanned for rooms.
            List<LinkedDocumentInformation> listDocuments = DocumentManager.GetAllDocumentsInformation(document);
            // DocumentsInfo is replaced on every call. A null result becomes an empty list so
            // readers can enumerate it, while the local list stays null and is guarded below.
            DocumentsInfo = listDocuments;
            if (DocumentsInfo == null)
                DocumentsInfo = new List<LinkedDocumentInformation>();

            if (listDocuments != null && listDocuments.Count > 0)
            {
                foreach (LinkedDocumentInformation linkedDocumentInformation in listDocuments)
                {
                    // Each entry's document is queried on its own collector, so rooms from all
                    // returned documents end up in one shared dictionary.
                    FilteredElementCollector collector = new FilteredElementCollector(linkedDocumentInformation.document);
                    List<Element> roomsInModel = collector.OfCategory(BuiltInCategory.OST_Rooms).ToList<Element>();
                    if (roomsInModel != null && roomsInModel.Count > 0)
                    {
                        foreach (Element element in roomsInModel)
                        {
                            // The category id check repeats the collector's filter and also skips
                            // elements whose Category is null.
                            if (element != null && element.Category != null && element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Rooms)
                            {
                                Room room = element as Room;
                                // The HVAC id is read by the parameter name kept in
                                // RoomSpaceGlobalParameters. Its string value becomes the grouping
                                // key.
                                Autodesk.Revit.DB.Parameter parameter = room.get_Parameter(RoomSpaceGlobalParameters.parameterName_HVACId);
                                totalRooms++;
                                // A room is grouped only if it has an HVAC id value and a point
                                // location. Rooms failing either test still count toward the
                                // returned total.
                                if (parameter != null && parameter.HasValue && room.Location != null && room.Location is LocationPoint)
                                {
                                    // Rooms sharing the same HVAC id string end up in one list.
                                    // For example, two rooms with "A1" give one key holding two
                                    // rooms. The caller's dictionary is appended to and never
                                    // cleared, so calling twice with the same dictionary adds
                                    // every room again.
                                    if (!roomsWithHVACID.ContainsKey(parameter.AsString()))
                                    {
                                        List<Room> roomList = new List<Room>();
                                        roomList.Add(room);
                                        roomsWithHVACID.Add(parameter.AsString(), roomList);
                                    }
                                    else
                                    {
                                        roomsWithHVACID[parameter.AsString()].Add(room);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return totalRooms;
        }

        /// <summary>
        /// Extract existing spaces from model
        /// </summary>
        /// <param name="document">revit document</param>
        /// <param name="spacesWithHVACID">spaces with hvac id</param>
        public static int ExtractExistingSpaces(Document document, Dictionary<string, List<Space>> spacesWithHVACID)
        {
            // Only spaces that pass the HVAC id and point-location test are counted, so the return
            // value equals the number of spaces added to the dictionary.
            int totalSpaces = 0;
            // Null entries in the returned document list are skipped below.
            List<Document> listDocuments = DocumentManager.GetAllDocuments(document);

            foreach (Document documentScan in listDocuments)
            {
                if (documentScan != null)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(documentScan);
                    List<Element> SpacesInModel = collector.OfCategory(BuiltInCategory.OST_MEPSpaces).ToList<Element>();
                    if (SpacesInModel != null && SpacesInModel.Count > 0)
                    {
                        foreach (Element element in SpacesInModel)
                        {
                            if (element != null && element.Category != null && element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_MEPSpaces)
                            {
                                Space space = element as Space;
                                Autodesk.Revit.DB.Parameter parameter = space.get_Parameter(RoomSpaceGlobalParameters.parameterName_HVACId);
                                // Same rule as for rooms: a value for the HVAC id parameter and a
                                // point location are both required.
                                if (parameter != null && parameter.HasValue && space.Location != null && space.Location is LocationPoint)
                                {
                                    totalSpaces++;
                                    // Spaces are grouped by the HVAC id string. Existing keys in
                                    // the caller's dictionary are extended, not replaced.
                                    if (!spacesWithHVACID.ContainsKey(parameter.AsString()))
                                    {
                                        List<Space> roomList = new List<Space>();
                                        roomList.Add(space);
                                        spacesWithHVACID.Add(parameter.AsString(), roomList);
                                    }
                                    else
                                    {
                                        spacesWithHVACID[parameter.AsString()].Add(space);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return totalSpaces;
        }

        /// <summary>
        /// Extract existing spaces from model
        /// </summary>
        /// <param name="document">revit document</param>
        /// <param name="spaces">spaces</param>
        public static List<Element> ExtractExistingSpaces(Document document, List<Element> spaces)
        {
            // The incoming list argument is replaced by a new list, so the caller's list object is
            // never filled. Results come only through the return value.
            spaces = new List<Element>();
            List<Document> listDocuments = DocumentManager.GetAllDocuments(document);

            // Unlike the dictionary overload, spaces are collected here without any HVAC id or
            // location requirement.
            foreach (Document documentScan in listDocuments)
            {
                if (documentScan != null)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(documentScan);
                    List<Element> spacesInModel = collector.OfCategory(BuiltInCategory.OST_MEPSpaces).ToList<Element>();
                    if (spacesInModel != null && spacesInModel.Count > 0)
                    {
                        foreach (Element element in spacesInModel)
                        {
                            if (element != null && element.Category != null && element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_MEPSpaces)
                            {
                                Space space = element as Space;
                                // Only elements that actually cast to Space are kept.
                                if (space != null)
                                {
                                    spaces.Add(element);
                                }
                            }
                        }
                    }
                }
            }

            return spaces;
        }

        /// <summary>
        /// Get level by start point
        /// </summary>
        /// <param name="point">start point</param>
        /// <param name="document">document</param>
        public static Autodesk.Revit.DB.Level GetLevelFromStartPoint(XYZ point, Document document)
        {
            // Only the Z coordinate matters. It is compared with level elevations in the same
            // internal units, with a tolerance of 0.0001.
            double z = point.Z;
            FilteredElementCollector levelCollector = new FilteredElementCollector(document);
            IList<Element> levels = levelCollector.OfCategory(BuiltInCategory.OST_Levels).ToElements();
            List<Autodesk.Revit.DB.Level> listLevels = new List<Autodesk.Revit.DB.Level>();
            foreach (Element element in levels)
            {
                if (element != null)
                {
                    Autodesk.Revit.DB.Level level = element as Autodesk.Revit.DB.Level;
                    if (level != null)
                    {
                        try
                        {
                            listLevels.Add(level);
                        }
                        catch (Exception ex)
                        { }
                    }
                }
            }
            // Levels are sorted by ascending elevation, so the walk below sees each level together
            // with the one just under it.
            listLevels = listLevels.OrderBy(level => level.Elevation).ToList();
            Autodesk.Revit.DB.Level firstLevel = null;
            // firstLevel holds the lower level of each adjacent pair. For levels at 0, 10 and 20
            // with z = 12, the pair (0,10) fails, firstLevel moves to 10, and the pair (10,20)
            // returns the level at 10.
            foreach (Autodesk.Revit.DB.Level level in listLevels)
            {
                if (level != null)
                {
                    if (firstLevel == null)
                        firstLevel = level;
                    else
                    {
                        // A point inside the half-open band from the lower elevation up to (but
                        // excluding) the upper one belongs to the lower level.
                        if (z >= firstLevel.Elevation && z < level.Elevation)
                        {
                            return firstLevel;
                        }
                        else if (Math.Abs(z - level.Elevation) < 0.0001)
                        {
                            return level;
                        }
                        else if (Math.Abs(z - firstLevel.Elevation) < 0.0001)
                        {
                            return firstLevel;
                        }
                        else
                        {
                            // No match in this pair, so the window moves up one level.
                            firstLevel = level;
                        }
                    }
                }
            }

            // After the loop, firstLevel is the highest level. A point strictly above it returns
            // that level (z = 25 returns the level at 20). Anything else, including a point below
            // the lowest level, returns null.
            if (firstLevel != null)
            {
                if (z > firstLevel.Elevation)
                    return firstLevel;

                return null;
            }

            // Reached only when the document has no levels, so the result is null.
            return firstLevel;
        }

        /// <summary>
        /// Get level by elevation
        /// </summary>
        /// <param name="elevation">elevation</param>
        /// <param name="lookForNearest">lookForNearest</param>
        /// <param name="document">revit document</param>
        public static Autodesk.Revit.DB.Level GetLevelByElevation(double elevation, bool lookForNearest, Document document)
        {
            // Stays null unless a level matches exactly or the nearest-level search runs.
            Autodesk.Revit.DB.Level resultLevel = null;
            FilteredElementCollector levelCollector = new FilteredElementCollector(document);
            IList<Element> levels = levelCollector.OfCategory(BuiltInCategory.OST_Levels).ToElements();
            List<Autodesk.Revit.DB.Level> listLevels = new List<Autodesk.Revit.DB.Level>();
            foreach (Element element in levels)
            {
                if (element != null)
                {
                    Autodesk.Revit.DB.Level level = element as Autodesk.Revit.DB.Level;
                    if (level != null)
                    {
                        try
                        {
                            listLevels.Add(level);
                        }
                        catch (Exception ex)
                        { }
                    }
                }
            }
            // Sorting ascending means that when several levels fall within tolerance, the last
            // match (the highest) wins, because the loop does not break.
            listLevels = listLevels.OrderBy(level => level.Elevation).ToList();
            foreach (Autodesk.Revit.DB.Level level in listLevels)
            {
                // An exact match here uses a tolerance of 0.001, ten times that of
                // GetLevelFromStartPoint.
                if (level != null && Math.Abs(elevation - level.Elevation) < 0.001)
                {
                    resultLevel = level;
                }
            }

            // The nearest-level fallback runs only when nothing matched and the caller asked for
            // it. Otherwise the result stays null.
            if (resultLevel == null && lookForNearest == true)
            {
                double minElevation = double.MaxValue;
                foreach (Autodesk.Revit.DB.Level level in listLevels)
                {
                    if (level != null)
                    {
                        double distanceValue = Math.Abs(elevation - level.Elevation);
                        // The strict comparison keeps the first level found on a tie. For
                        // elevation 5 with levels at 0 and 10, the level at 0 is returned.
                        if (distanceValue < minElevation)
                        {
                            minElevation = distanceValue;
                            resultLevel = level;
                        }
                    }
                }
            }

            return resultLevel;
        }

        /// <summary>
        /// Get levels from document
        /// </summary>
        /// <param name="document">revit document</param>
        public static List<Autodesk.Revit.DB.Level> GetLevelsFromDocument(Document document)
        {
            FilteredElementCollector levelCollector = new FilteredElementCollector(document);
            IList<Element> levels = levelCollector.OfCategory(BuiltInCategory.OST_Levels).ToElements();
            List<Autodesk.Revit.DB.Level> listLevels = new List<Autodesk.Revit.DB.Level>();
            foreach (Element element in levels)
            {
                if (element != null)
                {
                    Autodesk.Revit.DB.Level level = element as Autodesk.Revit.DB.Level;
                    if (level != null)
                    {
                        try
                        {
                            listLevels.Add(level);
                        }
                        catch (Exception ex)
                        { }
                    }
                }
            }

            // Levels are returned sorted by ascending elevation. The list is empty if the document
            // has none.
            listLevels = listLevels.OrderBy(level => level.Elevation).ToList();
            return listLevels;
        }

        /// <summary>
        /// Get floor plan views
        /// </summary>
        /// <param name="document">revit document</param>
        public static List<ViewPlan> GetFloorPlanViewsFromDocument(Document document)
        {
            FilteredElementCollector collector = new FilteredElementCollector(document);
            // The collector is narrowed to the Views category and the ViewPlan class. The loop
            // then keeps only floor plans, which leaves out ceiling plans and other plan view
            // types.
            IList<Element> viewPlans = collector.OfCategory(BuiltInCategory.OST_Views).OfClass(typeof(Autodesk.Revit.DB.ViewPlan)).ToElements();
            List<ViewPlan> listViewPlans = new List<ViewPlan>();
            if (viewPlans != null && viewPlans.Count > 0)
            {
                foreach (Element element in viewPlans)
                {
                    if (element != null && element is ViewPlan)
                    {
                        if (element is ViewPlan && (element as ViewPlan).ViewType == ViewType.FloorPlan)
                        {
                            ViewPlan viewPlan = element as ViewPlan;
                            if (viewPlan != null)
                            {
                                try
                                {
                                    listViewPlans.Add(viewPlan);
                                }
                                catch (Exception ex)
                                { }
                            }
                        }
                    }
                }
            }

            return listViewPlans;
        }

        /// <summary>
        /// Insert spaces based on selected rooms
        /// </summary>
        /// <param name="rooms">revit room and space collection</param>
        /// <param name="commandData">command data</param>
        /// <param name="initialDirectory">initial directory</param> 
        /// <param name="initialFile">initial file</param> 
        public static bool PlaceSpacesByRoomFromModifyForm(ExternalCommandData commandData, List<Autodesk.Revit.DB.Element> rooms, string initialDirectory, string initialFile)
        {
            List<Autodesk.Revit.DB.Element> listRooms = rooms;
            // A null room list ends the method at once with false and shows no message.
            if (listRooms == null)
                return false;

            // A missing initial file is reported to the user and ends the method with false before
            // the form is built.
            if (File.Exists(initialFile) == false)
            {
                MessageBox.Show(String.Format(Localization.GetString("messageInitialFileWasNotFound"), initialFile), Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            // The form receives the command data, the room list and the placement configuration
            // file name.
            InsertSpacesDataReaderForm insertSpacesFromSelectedRoomsForm = new InsertSpacesDataReaderForm(commandData, Localization.GetString("menuItemInsertSpaceBySelectedRooms"), initialDirectory, initialFile, Localization.GetString("commandSpacePlacementConfiguration"), "SpacePlacementConfiguration.xml", true, true, rooms);
            // The form is configured before the data table is initialized and the insertion runs.
            insertSpacesFromSelectedRoomsForm.DisableButtons = true;
            insertSpacesFromSelectedRoomsForm.SharedParametersGroupName = ConfigAppDomain.GetComponentName();
            insertSpacesFromSelectedRoomsForm.InvokeDataTableInitializationForInitialFileInDataReader();
            // The returned value is the number of spaces inserted for the selected rooms. It is
            // zero when none could be placed.
            int result = insertSpacesFromSelectedRoomsForm.InsertSpacesBySelectedRooms(false);

            // With nothing inserted, the user may continue by handling the rooms that lack an HVAC
            // id in the form itself. Cancel returns false.
            if (result == 0)
            {
                if (MessageBox.Show(Localization.GetString("messageNoApropriateSpaceForSelectedRoom"), Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
                {
                    // The form is shown modally only when such rooms exist. If none exist, the
                    // method returns false even after the user chose OK.
                    if (insertSpacesFromSelectedRoomsForm._selectedRoomsWithoutHvacID != null && insertSpacesFromSelectedRoomsForm._selectedRoomsWithoutHvacID.Count > 0)
                    {
                        // Closing the form with anything other than OK returns true without the
                        // summary message. After OK, execution falls through to the summary.
                        DialogResult dialogResult = insertSpacesFromSelectedRoomsForm.ShowDialog();
                        if (dialogResult != DialogResult.OK)
                            return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            // The summary adds the spaces inserted automatically to those inserted for rooms
            // without an HVAC id. For example, 3 plus 2 reports 5 spaces for the selected room
            // count.
            int allSpacesInserted = result + insertSpacesFromSelectedRoomsForm.InsertedSpacesWithoutHvac;
            string messageString = String.Format(Localization.GetString("messageInsertedSpacesBySelectedRooms"), listRooms.Count.ToString(), allSpacesInserted.ToString());
            // The method returns true only when the message box reports OK.
            if (MessageBox.Show(messageString, Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information) == DialogResult.OK)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get column widths for data grid view
        /// </summary>
        /// <param name="dataGridView">data grid view</param>
        public static Dictionary<string, double> GetColumnWidthsForDataGridView(DataGridView dataGridView)
        {
            Dictionary<string, double> columnWidths = new Dictionary<string, double>();
            // Null is returned when there is no grid, no rows or no columns, or when any exception
            // occurs during measuring. A dictionary is returned only when every column was
            // measured.
            if (dataGridView != null)
            {
                if (dataGridView.Rows.Count > 0)
                {
                    if (dataGridView.Columns.Count > 0)
                    {
                        try
                        {
                            // Text is measured with a Graphics object from the grid, using the
                            // grid's own font.
                            var graph = dataGridView.CreateGraphics();

                            foreach (DataGridViewColumn column in dataGridView.Columns)
                            {
                                // Each column starts at its header text width. For example, a
                                // header measuring 30 with cells measuring 25 and 48 ends at 48.
                                var headerSize = graph.MeasureString(column.HeaderText, dataGridView.Font);
                                double columnWidth = Convert.ToDouble(headerSize.Width);
                                columnWidths.Add(column.Name, columnWidth);
                                foreach (DataGridViewRow row in dataGridView.Rows)
                                {
                                    // DBNull cells are skipped. Every other value is measured
                                    // through its string form.
                                    if (row.Cells[column.Name].Value != DBNull.Value)
                                    {
                                        var dataSize = graph.MeasureString(row.Cells[column.Name].Value.ToString(), dataGridView.Font);
                                        double columnWidthNew = Convert.ToDouble(dataSize.Width);
                                        // The entry is raised only when a cell is wider, so each
                                        // value ends as the widest text in that column.
                                        if (columnWidth < columnWidthNew)
                                        {
                                            columnWidth = columnWidthNew;
                                            columnWidths[column.Name] = columnWidth;
                                        }
                                    }
                                }
                            }

                            return columnWidths;
                        }
                        catch
                        {
                            return null;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Duplicate current row without hvac id
        /// </summary>
        /// <param name="dataReader">data reader</param>
        public static void DuplicateWithoutHvacId(DataReaderControl dataReader)
        {
            // Any exception in this method is swallowed, so a failed duplication gives no message,
            // and steps already done stay done.
            try
            {
                // The source check uses the grid's DataSource, while the insertion below goes into
                // the browser's _dataTable.
                DataTable dataTableSource = dataReader.bidBrowser.dataGridView.DataSource as DataTable;
                if (dataTableSource != null)
                {
                    DataGridViewRow dataRowSource = null;
                    // One selected row is required. As an exception, a grid with exactly one row
                    // also accepts a selected cell, whose owning row is then used.
                    if (dataReader.bidBrowser.dataGridView.SelectedRows.Count == 1)
                        dataRowSource = dataReader.bidBrowser.dataGridView.SelectedRows[0];
                    else if (dataReader.bidBrowser.dataGridView.Rows.Count == 1)
                    {
                        if (dataReader.bidBrowser.dataGridView.SelectedCells.Count > 0)
                        {
                            dataRowSource = dataReader.bidBrowser.dataGridView.SelectedCells[0].OwningRow;
                        }
                    }

                    if (dataRowSource == null)
                    {
                        MessageBox.Show(Localization.GetString("messagePleaseSelectOnlyOneRow"), Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }

                    TreeNode selectedNode = dataReader.bidBrowser.TreeView.SelectedNode;
                    // The new row gets its schema from _dataTable, so its columns must include
                    // every grid column name copied by CloneWithValuesWithoutHVAC.
                    DataRow destinationDataRow = dataReader.bidBrowser._dataTable.NewRow();
                    destinationDataRow = CommonFunctions.CloneWithValuesWithoutHVAC(dataRowSource, destinationDataRow);

                    // Equal row counts are taken to mean the grid shows the table row for row, so
                    // the copy goes right after the source row's grid index.
                    if (dataReader.bidBrowser.dataGridView.Rows.Count == dataReader.bidBrowser._dataTable.Rows.Count)
                    {
                        dataReader.bidBrowser._dataTable.Rows.InsertAt(destinationDataRow, dataRowSource.Index + 1);
                    }
                    else
                    {
                        // Otherwise the grid index cannot be trusted as a table index. The source
                        // row is found by its guid and the copy goes after it. If no guid matches,
                        // the grid index itself is used.
                        int index = dataRowSource.Index;
                        // Without a guid column in the table, no row is inserted in this branch.
                        if (dataReader.bidBrowser._dataTable.Columns.Contains("guid"))
                        {
                            for (int i = 0; i < dataReader.bidBrowser._dataTable.Rows.Count; i++)
                            {
                                if (dataReader.bidBrowser._dataTable.Rows[i]["guid"].ToString().Equals(dataRowSource.Cells["guid"].Value.ToString()))
                                {
                                    index = i + 1;
                                    break;
                                }
                            }

                            dataReader.bidBrowser._dataTable.Rows.InsertAt(destinationDataRow, index);
                        }
                    }

                    // The tree is rebuilt from the selected node when that node has a parent. A
                    // top-level selection rebuilds from null.
                    if (selectedNode.Parent != null)
                    {
                        dataReader.bidBrowser.UpdateTree(selectedNode);
                    }
                    else
                    {
                        dataReader.bidBrowser.UpdateTree(null);
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Clone with values without hvacId
        /// </summary>
        /// <param name="rowFrom">row from</param>
        /// <param name="rowTo">row to</param>
        private static DataRow CloneWithValuesWithoutHVAC(DataGridViewRow rowFrom, DataRow rowTo)
        {
            // Values are copied by column name, so the grid columns may be in any order.
            for (int i = 0; i < rowFrom.Cells.Count; i++)
            {
                // Column names are compared case-insensitively. The copy gets a fresh guid, so
                // lookups by guid, like the one in DuplicateWithoutHvacId, still find the source
                // row first and never confuse it with its duplicate.
                if (rowFrom.Cells[i].OwningColumn.Name.ToLower().Equals("guid"))
                {
                    rowTo[rowFrom.Cells[i].OwningColumn.Name] = Guid.NewGuid().ToString();
                }
                else if (rowFrom.Cells[i].OwningColumn.Name.ToLower().Equals(RoomSpaceGlobalParameters.parameterName_HVACId.ToLower()))
                {
                    // The HVAC id column is set to "-" so the duplicate carries no HVAC id from
                    // the source.
                    rowTo[rowFrom.Cells[i].OwningColumn.Name] = "-";
                }
                else
                {
                    // Every other value is copied as it is. A grid column with no same-named
                    // column in rowTo makes the DataRow indexer throw.
                    rowTo[rowFrom.Cells[i].OwningColumn.Name] = rowFrom.Cells[i].Value;
                }
            }

            // The same DataRow that was passed in is returned, now filled.
            return rowTo;
        }
    }
}
