/*
 * Adds a block of extra commands to the element browser's grid context menu and carries them out
 * on the Revit elements behind the selected grid rows. InitController takes the browser and its
 * command data, builds and inserts the menu items, hooks the menu's Opening event and sends the
 * existing change-value item's clicks to this class. On each opening, cmGrid_Opening reads the
 * selected elements and shows or hides each item from category, document, type and parameter
 * tests. The click handlers read the grid selection again, then change parameters, types or
 * materials in the model or open replace forms. Afterwards they ask the browser to refresh, either
 * one written column (RefreshDataLIGHT) or the whole table (RefreshDataHEAVY).
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.RoomData.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.RoomData.HellperClasses;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortGrids;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SwingDirection;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Interfaces;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Commands;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.ExplodeWall;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Ac.Gui.Forms;
using Ac.Mui;
using DataRow = System.Data.DataRow;
using DataTable = System.Data.DataTable;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// Keeps every created menu item in a field, so the Opening handler toggles the same objects
    /// the initializer inserted. Handlers never cache a selection. Each one asks _elementBrowser
    /// for the selected elements, rows, cells or columns at the moment it runs, so the result
    /// always matches what the user right-clicked.
    /// </summary>
    public class Modify2CommonCommandsCntroller: ElementInfoControlerModify2,IModifyElementsController2
    {

        #region Properties

        /// <summary>
        /// Browser this controller works on. It is set by InitController, and almost every member
        /// below dereferences it, so no handler or test here can run before that call.
        /// </summary>
        public ElementBrowserModify2 _elementBrowser;
        /// <summary>
        /// Command data taken from the browser. It is passed to each visibility test that asks
        /// DocumentManager whether an element belongs to the active document, and it supplies the
        /// active document to the write commands.
        /// </summary>
        private ExternalCommandData _commandData = null;
        private Autodesk.Revit.DB.Document _document = null;
        #region Menu Items

        /// <summary>
        /// Items created in InitalizeMenuCommands and its helpers. The ones that cmGrid_Opening
        /// toggles must exist before the menu first opens, because the handler sets their Visible
        /// property directly.
        /// </summary>
        protected ToolStripMenuItem menuItemCalculateAreas;
        protected ToolStripMenuItem menuItemCalculateCoordinates;
        /// <summary>
        /// The six coordinate sub-items pair shared or project coordinates with the start, middle
        /// or end point. Each one passes its own CurveCalculationtype value to
        /// CalculateCoordinates.
        /// </summary>
        protected ToolStripMenuItem menuItemCalculateCoordinatesSharedByStartPoint;
        protected ToolStripMenuItem menuItemCalculateCoordinatesSharedByMiddlePoint;
        protected ToolStripMenuItem menuItemCalculateCoordinatesSharedByEndPoint;
        protected ToolStripMenuItem menuItemCalculateCoordinatesProjectByStartPoint;
        protected ToolStripMenuItem menuItemCalculateCoordinatesProjectByMiddlePoint;
        protected ToolStripMenuItem menuItemCalculateCoordinatesProjectByEndPoint;
        protected ToolStripMenuItem menuItemCalculateElevations;
        /// <summary>
        /// The four elevation sub-items differ only in the code they pass to RecalculateElevations:
        /// T for shared top, B for shared bottom, PT for project top and PB for project bottom.
        /// </summary>
        protected ToolStripMenuItem menuItemCalculateElevationsSharedTop;
        protected ToolStripMenuItem menuItemCalculateElevationsSharedBottom;
        protected ToolStripMenuItem menuItemCalculateElevationsProjectTop;
        protected ToolStripMenuItem menuItemCalculateElevationsProjectBottom;
        protected ToolStripMenuItem menuItemCopyHostElementMark;
        protected ToolStripMenuItem menuItemExplodeWall;
        protected ToolStripMenuItem menuItemSetFramingLocationMark;
        /// <summary>
        /// The three framing-mark children pass StartLocationMark, LocationMark or EndLocationMark
        /// to SetFramingLocationMarkClick. The parent item only opens the sub-menu.
        /// </summary>
        protected ToolStripMenuItem menuItemSetFramingLocationMarkStart;
        protected ToolStripMenuItem menuItemSetFramingLocationMarkLocation;
        protected ToolStripMenuItem menuItemSetFramingLocationMarkEnd;
        protected ToolStripMenuItem menuItemSortGrids;
              
        protected ToolStripMenuItem menuItemShowRoomData;
        protected ToolStripMenuItem menuItemShowRoomDataLessWall;
        protected ToolStripMenuItem menuItemShowRoomsDataByCeilingHeight;
        protected ToolStripMenuItem menuItemSetSwingDirection;
        protected ToolStripMenuItem menuItemReplaceWindow;
        protected ToolStripMenuItem menuItemReplaceDoor;
        protected ToolStripMenuItem menuItemReplaceCurtainWallWithWindow;
        public ToolStripMenuItem menuItemSortMark;
        protected ToolStripMenuItem menuItemSetZone;
        /// <summary>
        /// Menu that receives every inserted item. Both InitController and InitalizeMenuCommands
        /// take it from the browser's GridContextMenu.
        /// </summary>
        protected System.Windows.Forms.ContextMenuStrip GridContextMenu;
        protected ToolStripMenuItem menuItemCalculateOrientation;
        /// <summary>
        /// Wall-join items. Four of them are built in InitalizeMenuCommands and all of those share
        /// one visibility in cmGrid_Opening.
        /// </summary>
        protected ToolStripMenuItem menuItemAllowWallJoinsAtEnd;
        protected ToolStripMenuItem menuItemDisallowWallJoinsAtEnd;
        protected ToolStripMenuItem menuItemAllowWallJoinsAtEndOnlyIntersections;
        protected ToolStripMenuItem menuItemDisallowWallJoinsAtEndOnlyIntersections;
        protected ToolStripMenuItem menuItemDisallowWallJoinsToSelected;
        protected ToolStripMenuItem menuItemWallJoinsConfiguration;
        protected ToolStripMenuItem menuItemWallJoins;
        protected ToolStripMenuItem menuItemReplaceType;

        /// <summary>
        /// Change-type and type-parameter items. Their clicks run ChangeFamilyTypeEPP and
        /// menuItemChangeTypeParameterValue_Click.
        /// </summary>
        protected ToolStripMenuItem menuItemChangeType;
        protected ToolStripMenuItem menuItemChangeTypeParameterValue;

        #endregion

        #endregion

        /// <summary>
        /// Must be the first call on a new controller. It fills the browser and command-data
        /// fields, builds the menu, and only then subscribes to Opening. The ref parameter is only
        /// read, never reassigned.
        /// </summary>
        public void InitController(ref ElementBrowserModify2 elementBrowser)
        {
            _elementBrowser = elementBrowser;
            _commandData  =_elementBrowser.commandData;
            // Reads the document through the browser's command data, so ActiveUIDocument has to be
            // available when the controller is set up.
            _document = _elementBrowser.commandData.Application.ActiveUIDocument. Document;
            this.GridContextMenu = elementBrowser.bidBrowser.GridContextMenu;
            // Items are built before the Opening handler is attached, so the handler never meets
            // an item field it toggles in an unset state.
            this.InitalizeMenuCommands();
            // Opening fires each time the context menu is about to show, so item visibility is
            // recomputed for the selection at that moment, not for the selection at setup.
            elementBrowser.bidBrowser.cmGrid.Opening += (cmGrid_Opening);
            // attach extended menu item "miChangeValue_Click"
           
                try
                {
                    //attach the  miChangeValue_Click from the  EP4RevitBrowser, before that remove the old attached EP4RevitBrowser method
                    elementBrowser.bidBrowser.cmGrid.Items["menuItemChangeValue"].Click -= elementBrowser.bidBrowser.miChangeValue_Click;
                    // After this swap, the change-value item runs menuItemChangeValue_Click. That
                    // method routes material and family-type cases itself and hands plain values
                    // back to the browser's own miChangeValue_Click. If no item has that key, the
                    // indexer yields null, the Click access throws before anything is attached,
                    // and the catch leaves the browser's original handler in place.
                    elementBrowser.bidBrowser.cmGrid.Items["menuItemChangeValue"].Click += this.menuItemChangeValue_Click;
                }
                catch
                {
                    //ignored
                }
           
        }

        /// <summary>
        /// Edits values on the types of the selected elements rather than on the instances. The
        /// column's parameter is tried first as a typed value on every type. If that fails, the
        /// first type is tried as a material reference, then the instances are tried for a shared
        /// family type change. Anything else falls back to the browser's ordinary change-value
        /// handler.
        /// </summary>
        public void menuItemChangeTypeParameterValue_Click(object sender, EventArgs e)
        {  
            System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
            watch.Start();

            // Each selected element is swapped for the element that GetObjectTypeAsElement
            // returns. Elements for which it returns null are dropped, so a selection where none
            // resolves ends the click here without any dialog.
            List<Element> selectedElements = _elementBrowser.GetSelectedElements();
            List<Element> allElemHid = ConvertElementsToElementTypes(selectedElements);
            if (allElemHid.Count == 0)
            {
                return;
            }

            // The name comes from the first selected column. The typed-value path is taken only if
            // every selected element resolves to a type that has a parameter of that name which
            // does not store an ElementId. Any element failing this sends the click on to the
            // material test.
            if (Check4ChangeTypeParametersVisible(selectedElements, _elementBrowser.GetSelectedColumns()[0].Name))
            {
                if (_elementBrowser.bidBrowser.dataGridView.SelectedCells.Count > 0)
                {
                    // The dialog is seeded from the first selected cell. It returns one value that
                    // is written to every selected cell below.
                    FormGetValue f = new FormGetValue("Change Value", _elementBrowser.bidBrowser.dataGridView.SelectedCells[0]);
                    f.ShowDialog();
                    //check if user clicked Cancel
                    if (f.DialogResult != DialogResult.OK)
                        return;

                    // While the loop writes cells, the browser's DataGridView_CellValueChanged
                    // handler is detached and DataGridView_CellValueChangedTypeParam is attached.
                    // Each cell write therefore raises the type-parameter handler instead of the
                    // usual one.
                    _elementBrowser.bidBrowser.dataGridView.CellValueChanged -= _elementBrowser.DataGridView_CellValueChanged;
                    _elementBrowser.bidBrowser.dataGridView.CellValueChanged += _elementBrowser.DataGridView_CellValueChangedTypeParam;

                    foreach (DataGridViewCell iCell in _elementBrowser.bidBrowser.dataGridView.SelectedCells)
                    {
                        // Every selected cell gets the same ReturnValue, including cells of other
                        // columns when several columns are selected.
                        iCell.Value = f.ReturnValue;
                    }

                    _elementBrowser.bidBrowser.buttonExport2Excel.Focus();       // set focus on something else, so that one can reach last cell with enter (else he stepts backroom)
                    _elementBrowser.bidBrowser.dataGridView.CellValueChanged -= _elementBrowser.DataGridView_CellValueChangedTypeParam;
                    // Puts the usual handler back, so later manual edits in the grid again reach
                    // DataGridView_CellValueChanged.
                    _elementBrowser.bidBrowser.dataGridView.CellValueChanged += _elementBrowser.DataGridView_CellValueChanged;
                    
                    watch.Stop();
                    // Timings are written to the debug output. The first covers the dialog
                    // and the cell writes, and the second covers only the full grid refresh.
                    System.Diagnostics.Debug.WriteLine("Time elapsed[menuItemChangeTypeParameterValue_Click - Before datatable Refresh]: " + watch.Elapsed.TotalSeconds);
                    watch.Reset();
                    watch.Start();
                    // The whole table is rebuilt, because a type value is shared by every instance
                    // of that type and can change many rows besides the selected ones.
                    _elementBrowser.RefreshDataHEAVY(false);
                    watch.Stop();
                    System.Diagnostics.Debug.WriteLine("Time elapsed[menuItemChangeTypeParameterValue_Click - Datatable Refresh]: " + watch.Elapsed.TotalSeconds);
                }
                // Returns even when no cell is selected. The material and family-type checks below
                // therefore run only when the typed-value test above failed.
                return;
            }




            // Only the first type element decides whether this is a material case. ChangeMaterial
            // then writes the picked material to every element in allElemHid, so all selected
            // types change together.
            if (Check4Material(allElemHid[0]))
            {
                //Material change detected
                string newMaterialName = ChangeMaterial(allElemHid[0], _elementBrowser.GetSelectedColumns()[0],allElemHid);
                try
                {
                    if (string.IsNullOrWhiteSpace(newMaterialName) == false)
                    {
                        // A blank name means the dialog was cancelled, nothing was picked or the
                        // parameter did not qualify. In those cases no refresh is done.
                        _elementBrowser.RefreshDataHEAVY(false);
                    }
                }
                catch
                {
                    //ignored
                }
                return;
            }
            //Family type change detected
            Family fam = null;
            // Checked against the instances, not their types. All of them must be family instances
            // of one family that accept a type change, and fam is not used here.
            if (CheckIfChangeTypeIsAvailable(selectedElements, out fam))
            {
                ChangeFamilyTypeEPP();
                return;
            }


            //Parameter value change
            _elementBrowser.bidBrowser.miChangeValue_Click(null, null);
        }

        /// <summary>
        /// Maps each element to its type element in selection order. There is one entry per element
        /// for which GetObjectTypeAsElement returns non-null. Three such elements give three
        /// entries even when they resolve to the same type, so callers may meet one type more than
        /// once.
        /// </summary>
        private List<Element> ConvertElementsToElementTypes(List<Element> selectedElements)
        {
            List<Element> allElemHid = new List<Element>();

            foreach (Element element in selectedElements)
            {
                Element obj2Change = ElementInfoCS.GetObjectTypeAsElement(element);
                if (obj2Change != null)
                    allElemHid.Add(obj2Change);
            }

            return allElemHid;
        }

        #region Methods

        /// <summary>
        /// Creates each extension item and inserts it at a running index, so the items appear in
        /// the order of the code below. Sub-menus for room data, framing marks, elevations,
        /// coordinates and wall joins are filled before their parent is inserted. The method is
        /// virtual, so a derived controller can build another menu, but cmGrid_Opening still
        /// expects every field it toggles to be set.
        /// </summary>
        public virtual void InitalizeMenuCommands()
        {
            GridContextMenu = _elementBrowser.bidBrowser. GridContextMenu;

            int index = FormsUtilities.GetFirstMenuSeparatorIndex(GridContextMenu.Items);

            // Insertion starts at position 1, so the first existing item of the menu stays on top
            // and the new block follows it.
            index = 1;
         

          

            menuItemChangeTypeParameterValue = new ToolStripMenuItem();
            menuItemChangeTypeParameterValue.Name = "menuItemChangeTypeParameterValue";
            menuItemChangeTypeParameterValue.Size = new System.Drawing.Size(203, 22);
            // Texts are looked up in Localization by key. Name is the key under which the Items
            // collection finds an item, as InitController does for menuItemChangeValue.
            menuItemChangeTypeParameterValue.Text = Localization.GetString("menuItemChangeTypeParameterValue");            
            this.menuItemChangeTypeParameterValue.Click += menuItemChangeTypeParameterValue_Click;
          
            // index++ inserts at the current slot and advances by one. The first three inserts
            // therefore go to slots 1, 2 and 3 and keep their code order.
            GridContextMenu.Items.Insert(index++, menuItemChangeTypeParameterValue);

            //Move the new menu item before the change value item
            this.AddChangeTypeparameterItemBeforeItem(this._elementBrowser.bidBrowser.cmGrid.Items["menuItemChangeValue"] as ToolStripMenuItem);


            menuItemChangeType = new ToolStripMenuItem();
            menuItemChangeType.Name = "menuItemChangeType";
            menuItemChangeType.Size = new System.Drawing.Size(203, 22);
            menuItemChangeType.Text = Localization.GetString("menuItemChangeType");
            this.menuItemChangeType.Click += menuItemChangeType_Click;
           
            GridContextMenu.Items.Insert(index++, menuItemChangeType);

         
            menuItemReplaceType = new ToolStripMenuItem();
            menuItemReplaceType.Name = "menuItemReplaceType";
            menuItemReplaceType.Size = new System.Drawing.Size(203, 22);
            menuItemReplaceType.Text = Localization.GetString("menuItemReplaceElement");
            
            // Replaces the family type of the selected instances and restores the values of the
            // selected columns afterwards, see ReplaceFamilyType.
            this.menuItemReplaceType.Click += menuItemReplaceType_Click;
         
            GridContextMenu.Items.Insert(index++, menuItemReplaceType);

            this.menuItemReplaceWindow = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemReplaceWindow.Name = "menuItemReplaceWindow";
            this.menuItemReplaceWindow.Size = new System.Drawing.Size(203, 22);
            this.menuItemReplaceWindow.Text = Localization.GetString("menuItemReplaceWindow");
            // Opens the window replace form. Visibility comes from SetReplaceWindowVisible.
            this.menuItemReplaceWindow.Click += this.ReplaceWindowClick;
            GridContextMenu.Items.Insert(index++, this.menuItemReplaceWindow);

            this.menuItemReplaceDoor = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemReplaceDoor.Name = "menuItemReplaceDoor";
            this.menuItemReplaceDoor.Size = new System.Drawing.Size(203, 22);
            this.menuItemReplaceDoor.Text = Localization.GetString("menuItemReplaceDoor");
            this.menuItemReplaceDoor.Click += this.ReplaceDoorClick;
            GridContextMenu.Items.Insert(index++, this.menuItemReplaceDoor);

            this.menuItemCalculateOrientation = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCalculateOrientation.Name = "menuItemCalculateOrientation";
            this.menuItemCalculateOrientation.Size = new System.Drawing.Size(203, 22);
            this.menuItemCalculateOrientation.Text = Localization.GetString("menuItemCalculateOrientation");
            // Writes each element's orientation into a text parameter, see
            // menuItemCalculateOrientation_Click.
            this.menuItemCalculateOrientation.Click += new System.EventHandler(this.menuItemCalculateOrientation_Click);
            GridContextMenu.Items.Insert(index++, this.menuItemCalculateOrientation);

            //add set swing direction menu item
            this.menuItemSetSwingDirection = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSetSwingDirection.Name = "menuItemSetSwingDirection";
            this.menuItemSetSwingDirection.Size = new System.Drawing.Size(203, 22);
            this.menuItemSetSwingDirection.Text = Localization.GetString("menuItemSetSwingDirection");
            this.menuItemSetSwingDirection.Click += new System.EventHandler(this.menuItemSetSwingDirection_Click);
            // Writes the swing direction as text, see menuItemSetSwingDirection_Click.
            GridContextMenu.Items.Insert(index++, this.menuItemSetSwingDirection);



            this.menuItemCopyHostElementMark = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCopyHostElementMark.Name = "menuItemCopyHostElementMark";
            this.menuItemCopyHostElementMark.Size = new System.Drawing.Size(203, 22);
            this.menuItemCopyHostElementMark.Text = Localization.GetString("menuItemCopyHostElementMark");
            // Copies host marks into a text parameter, see menuItemCopyHostElementMark_Click.
            this.menuItemCopyHostElementMark.Click += new System.EventHandler(this.menuItemCopyHostElementMark_Click);
            GridContextMenu.Items.Insert(index++, this.menuItemCopyHostElementMark);

            {
                this.menuItemCalculateAreas = new System.Windows.Forms.ToolStripMenuItem();
                this.menuItemCalculateAreas.Name = "menuItemCalculateAreas";
                this.menuItemCalculateAreas.Size = new System.Drawing.Size(203, 22);
                this.menuItemCalculateAreas.Text = Localization.GetString("menuItemCalculateAreas");
                this.menuItemCalculateAreas.Click += new System.EventHandler(this.menuItemCalculateAreas_Click);
                GridContextMenu.Items.Insert(index++, this.menuItemCalculateAreas);
            }

            {
           


            // This parent only opens its two sub-items and has no click handler of its own. Its
            // visibility comes from RoomsData.SetShowRoomDataMenu.
            menuItemShowRoomData = new System.Windows.Forms.ToolStripMenuItem();
            menuItemShowRoomData.Name = "menuItemShowRoomsData";
            menuItemShowRoomData.Size = new System.Drawing.Size(203, 22);
            menuItemShowRoomData.Text = Localization.GetString("menuItemShowRoomsData");

            this.menuItemShowRoomDataLessWall = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemShowRoomDataLessWall.Name = "menuItemShowRoomDataLessWall";
            this.menuItemShowRoomDataLessWall.Size = new System.Drawing.Size(203, 22);
            this.menuItemShowRoomDataLessWall.Text = Localization.GetString("menuItemShowRoomDataLessWall"); 
            // Room data computed with WallCalculationMetod.LessWall.
            this.menuItemShowRoomDataLessWall.Click += new System.EventHandler(this.menuItemShowRoomDataLessWall_Click);
            this.menuItemShowRoomData.DropDownItems.Add(this.menuItemShowRoomDataLessWall);

            this.menuItemShowRoomsDataByCeilingHeight = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemShowRoomsDataByCeilingHeight.Name = "menuItemShowRoomDataLessWall";
            this.menuItemShowRoomsDataByCeilingHeight.Size = new System.Drawing.Size(203, 22);
            this.menuItemShowRoomsDataByCeilingHeight.Text =Localization.GetString("menuItemShowRoomsDataByCeilingHeight"); ;
            // Room data computed with WallCalculationMetod.CeilingHeight.
            this.menuItemShowRoomsDataByCeilingHeight.Click += new System.EventHandler(this.menuItemShowRoomsDataByCeilingHeight_Click);
            this.menuItemShowRoomData.DropDownItems.Add(this.menuItemShowRoomsDataByCeilingHeight);
            

                GridContextMenu.Items.Insert(index++, menuItemShowRoomData);


            }

            {
           

            menuItemSetZone = new ToolStripMenuItem();
            menuItemSetZone.Name = "menuItemSetZone";
            menuItemSetZone.Size = new System.Drawing.Size(203, 22);
            menuItemSetZone.Text = Localization.GetString("menuItemSetZone");
            // The click goes straight to the browser's own set-zone handler. This controller only
            // decides the item's visibility, through SetMenuItemSetZone.
            menuItemSetZone.Click += new System.EventHandler(this._elementBrowser.menuItemSetZone_Click);

                GridContextMenu.Items.Insert(index++, menuItemSetZone);
            }

            {
               
                // The helper inserts its parent at the value passed. The post-increment keeps the
                // running index in step with that one inserted item, so the next item lands just
                // below it.
                this.InitalizeSetFramingLocationMarkMenuItem(index++);
            }
            {
               

                this.menuItemSortGrids = new System.Windows.Forms.ToolStripMenuItem();
                this.menuItemSortGrids.Name = "menuItemSortGrids";
                this.menuItemSortGrids.Size = new System.Drawing.Size(203, 22);
                this.menuItemSortGrids.Text = Localization.GetString("menuItemSortGrids");
                // Runs SortGrids and rebuilds the table, see menuItemSortGrids_Click.
                this.menuItemSortGrids.Click += new System.EventHandler(this.menuItemSortGrids_Click);
                GridContextMenu.Items.Insert(index++, this.menuItemSortGrids);
            }
           

        {
           

                this.menuItemExplodeWall = new System.Windows.Forms.ToolStripMenuItem();
                this.menuItemExplodeWall.Name = "menuItemExplodeWall";
                this.menuItemExplodeWall.Size = new System.Drawing.Size(203, 22);
                this.menuItemExplodeWall.Text = Localization.GetString("menuItemExplodeWall");
                this.menuItemExplodeWall.Click += new System.EventHandler(this.menuItemExplodeWall_Click);
                // Explodes the selection and reloads the browser with walls, see
                // menuItemExplodeWall_Click.
                GridContextMenu.Items.Insert(index++, this.menuItemExplodeWall);
            }

            {
                this.menuItemReplaceCurtainWallWithWindow = new System.Windows.Forms.ToolStripMenuItem();
                this.menuItemReplaceCurtainWallWithWindow.Name = "menuItemReplaceCurtainWallWithWindow";
                this.menuItemReplaceCurtainWallWithWindow.Size = new System.Drawing.Size(203, 22);
                this.menuItemReplaceCurtainWallWithWindow.Text = Localization.GetString("menuItemReplaceCurtainWallWithWindow");
                // Replaces curtain walls with windows. Shown only when
                // SetReplaceCurtainWallWithWindow accepts the selection.
                this.menuItemReplaceCurtainWallWithWindow.Click += this.ReplaceCurtainWallClick;
                GridContextMenu.Items.Insert(index++, this.menuItemReplaceCurtainWallWithWindow);
            }

            // The wall-join items (declared above) are created here, so that the Opening handler finds them.
            this.menuItemWallJoins = new ToolStripMenuItem(Localization.GetString("menuItemWallJoins")) { Name = "menuItemWallJoins" };
            // This constructor overload sets text, image, click handler and name in one call. No
            // image is given.
            this.menuItemAllowWallJoinsAtEnd = new ToolStripMenuItem(Localization.GetString("menuItemAllowWallJoinsAtEnd"), null, this.menuItemAllowWallJoinsAtEnd_Click, "menuItemAllowWallJoinsAtEnd");
            this.menuItemDisallowWallJoinsAtEnd = new ToolStripMenuItem(Localization.GetString("menuItemDisallowWallJoinsAtEnd"), null, this.menuItemDisallowWallJoinsAtEnd_Click, "menuItemDisallowWallJoinsAtEnd");
            // The lambda passes only the Wall instances among the elements selected at click time
            // to WallJoinsManager, so any other selected element is ignored.
            this.menuItemAllowWallJoinsAtEndOnlyIntersections = new ToolStripMenuItem(Localization.GetString("menuItemAllowWallJoinsAtEndOnlyIntersections"), null,
                (s, e) => new BID.WallJoins.WallJoinsManager(_commandData).AllowWallJoinsOnlyIntersections(_elementBrowser.GetSelectedElements().OfType<Wall>().ToList()), "menuItemAllowWallJoinsAtEndOnlyIntersections");
            // Nothing says what the Disallow item does: it is made for the Opening handler but not offered.
            this.menuItemDisallowWallJoinsAtEndOnlyIntersections = new ToolStripMenuItem(Localization.GetString("menuItemDisallowWallJoinsAtEndOnlyIntersections")) { Name = "menuItemDisallowWallJoinsAtEndOnlyIntersections" };
            // AddRange order is the order shown in the sub-menu.
            this.menuItemWallJoins.DropDownItems.AddRange(new ToolStripItem[] { this.menuItemAllowWallJoinsAtEnd, this.menuItemDisallowWallJoinsAtEnd, this.menuItemAllowWallJoinsAtEndOnlyIntersections });
            GridContextMenu.Items.Insert(index++, this.menuItemWallJoins);
               System.Windows.Forms.ToolStripSeparator menuItemSeparator = new System.Windows.Forms.ToolStripSeparator();
            menuItemSeparator.Size = new System.Drawing.Size(203, 6);
            menuItemSeparator.Name = "menuItemSeparator";
            // The separator divides the block above from the sort-mark, elevation and coordinate
            // items inserted after it.
            GridContextMenu.Items.Insert(index++, menuItemSeparator);

            {
                this.menuItemSortMark = new System.Windows.Forms.ToolStripMenuItem();
                this.menuItemSortMark.Name = "menuItemSortMark";
                this.menuItemSortMark.Size = new System.Drawing.Size(203, 22);
                // The text key differs from the item name. The caption is shared with the
                // sort-mark form's tab page.
                this.menuItemSortMark.Text = Localization.GetString("FormSortMark_TabPageSortMark");
                this.menuItemSortMark.Click += new System.EventHandler(this.menuItemSortMark_Click);
                GridContextMenu.Items.Insert(index++, this.menuItemSortMark);
            }
            {
               

                // Same pattern as the framing-mark helper: the helper inserts the elevation parent
                // at index and the post-increment moves past it.
                this.InitalizeCalculateElevationsMenuItem(index++);
            }

            {
                // Inserts the coordinate parent. It becomes the anchor for the browser items moved
                // below.
                this.InitalizeCalculateCoordinatesMenuItem(index++);
            }

            // Moves the browser's copy-value item to just after the coordinate parent. The next
            // call then moves calculate-value to just after copy-value, so the two existing
            // browser items close the block in that order.
            AddCopyValueItemAfterItem(menuItemCalculateCoordinates);
            this.AddCalculateValueItemAfterItem(this._elementBrowser.menuItemCopyValue);
        }

        /// <summary>
        /// Does nothing when copy-value is not in this menu. Removing first and reading the anchor
        /// index afterwards keeps the position right when the moved item sat above the anchor. For
        /// example, copy-value at 2 and anchor at 5 leave the anchor at 4 after removal, so
        /// copy-value goes back in at 5, directly below it.
        /// </summary>
        private void AddCopyValueItemAfterItem(ToolStripMenuItem menuItemBefore)
        {
            //if the menuItemCopyValue exist we move it so it appears after given menu item
            if (this.GridContextMenu.Items.Contains(this._elementBrowser.menuItemCopyValue))
            {
                this.GridContextMenu.Items.Remove(this._elementBrowser.menuItemCopyValue);
                int index = GridContextMenu.Items.IndexOf(menuItemBefore);
                // If the anchor is last, index + 1 equals Count and the item is appended with Add.
                // An anchor missing from the menu gives index -1, so the item is inserted at the
                // top.
                if (index + 1 != GridContextMenu.Items.Count)
                {
                    GridContextMenu.Items.Insert(index + 1, this._elementBrowser.menuItemCopyValue);
                }
                else
                {
                    this.GridContextMenu.Items.Add(this._elementBrowser.menuItemCopyValue);
                }

            }
        }

        /// <summary>
        /// Moves the type-parameter item to directly above the given item. The index is read after
        /// the removal, so it is the anchor's current slot, and inserting there pushes the anchor
        /// down by one.
        /// </summary>
        private void AddChangeTypeparameterItemBeforeItem(ToolStripMenuItem menuItemBefore)
        {
            //if the menuItemChangeTypeParameterValue exist we move it so it appears before given menu item
            if (this.GridContextMenu.Items.Contains(this.menuItemChangeTypeParameterValue))
            {
                this.GridContextMenu.Items.Remove(this.menuItemChangeTypeParameterValue);
                int index = GridContextMenu.Items.IndexOf(menuItemBefore);
                GridContextMenu.Items.Insert(index, this.menuItemChangeTypeParameterValue);

            }
        }

        /// <summary>
        /// Same move as AddCopyValueItemAfterItem, but for the browser's calculate-value item.
        /// </summary>
        private void AddCalculateValueItemAfterItem(ToolStripMenuItem menuItemBefore)
        {
            //if the miCalculateValue exist we move it so it appears after given menu item
            if (this.GridContextMenu.Items.Contains(this._elementBrowser.miCalculateValue))
            {
                this.GridContextMenu.Items.Remove(this._elementBrowser.miCalculateValue);
                int index = GridContextMenu.Items.IndexOf(menuItemBefore);
                if (index + 1 != GridContextMenu.Items.Count)
                {
                    GridContextMenu.Items.Insert(index + 1, this._elementBrowser.miCalculateValue);
                }
                else
                {
                    this.GridContextMenu.Items.Add(this._elementBrowser.miCalculateValue);
                }

            }
        }


        /// <summary>
        /// Sets the visibility of each extension item from the selection each time the menu opens.
        /// A selection of mixed categories hides them all and disables the browser's copy and
        /// calculate items. Otherwise each item gets its own test. From a certain point the tests
        /// receive the whole category's elements when only one element is selected. An exception is
        /// logged, and items not yet reached keep their previous visibility.
        /// </summary>
        public virtual void cmGrid_Opening(object sender, EventArgs e)
        {
            try
            {
                List<Element> selectedElements = _elementBrowser.GetSelectedElements();
                ElementId elementsCategoryId;
                // Elements without a category are skipped by the test, so they never count as a
                // second category. elementsCategoryId is the category found, or null if none was.
                bool isElementsOneCertainCategory = this.IsElementsOfSingleCategory(selectedElements, out elementsCategoryId);
                if (isElementsOneCertainCategory == false)
                {
                    //if elements are of differents categories disable all the pelrelia extentions
                    this.menuItemSortMark.Visible = false;
                    this.menuItemSetZone.Visible = false;
                    this.menuItemCalculateAreas.Visible = false;
                    this.SetRecalculateSharedCoordinatesMenu(false);
                    this.SetCalculateElevationsMenu(false);
                    this.menuItemCopyHostElementMark.Visible = false;
                    this.menuItemExplodeWall.Visible = false;
                    this.SetSetFramingLocationMarkMenu(false);
                    this.menuItemSetSwingDirection.Visible = false;
                    this.menuItemSortGrids.Visible = false;
                    this.menuItemShowRoomData.Visible = false;
                    this.menuItemReplaceWindow.Visible = false;
                    this.menuItemReplaceDoor.Visible = false;
                    this.menuItemReplaceCurtainWallWithWindow.Visible = false;
                    this.menuItemCalculateOrientation.Visible = false;
                    this.menuItemAllowWallJoinsAtEnd.Visible = false;
                    this.menuItemDisallowWallJoinsAtEnd.Visible = false;
                    this.menuItemAllowWallJoinsAtEndOnlyIntersections.Visible = false;
                    this.menuItemDisallowWallJoinsAtEndOnlyIntersections.Visible = false;
                    this.menuItemWallJoins.Visible = false;
                    this.menuItemReplaceType.Visible = false;
                    this.menuItemChangeType.Visible = false;
                    // These two items belong to the browser and are only disabled here. Nothing in
                    // this method sets them back to enabled.
                    _elementBrowser.miCalculateValue.Enabled = false;
                    _elementBrowser.menuItemCopyValue.Enabled = false;
                    return;
                }

                // Replace-type is shown only when every selected element is a family instance in
                // the active document that accepts a type.
                this.menuItemReplaceType.Visible = SetReplaceTypeVisible(selectedElements, this._commandData);
                this.menuItemChangeType.Visible = SetChangeTypeVisible(selectedElements, this._commandData);
                // The dedicated door and window items take priority. The generic replace item is
                // hidden whenever either of their tests accepts the selection.
                if (this.SetReplaceDoorVisible(selectedElements, this._commandData) || this.SetReplaceWindowVisible(selectedElements, this._commandData))
                { this.menuItemReplaceType.Visible = false; }
                this.menuItemExplodeWall.Visible = ExplodeWalls.SetExplodeWallsMenu(selectedElements, this._commandData);
                this.menuItemShowRoomData.Visible = RoomsData.SetShowRoomDataMenu(selectedElements, this._commandData);
                this.menuItemReplaceWindow.Visible = this.SetReplaceWindowVisible(selectedElements, this._commandData);
                this.menuItemReplaceDoor.Visible = this.SetReplaceDoorVisible(selectedElements, this._commandData);
                this.menuItemReplaceCurtainWallWithWindow.Visible = this.SetReplaceCurtainWallWithWindow(selectedElements, this._commandData);
                // The type-parameter item depends on the selected cells, not on the element list.
                // See CheckForTypeParameters.
                this.menuItemChangeTypeParameterValue.Visible = CheckForTypeParameters(this._commandData);

                // From here, one selected element stands for its whole category. The tests below
                // then judge every element of that category that
                // GetAllElementsAsElementsForCategory returns, matching the widening the click
                // handlers do for a single element.
                if (selectedElements.Count == 1)
                {
                    selectedElements = _elementBrowser.GetAllElementsAsElementsForCategory(elementsCategoryId.IntegerValue);
                }

                    this.menuItemSortMark.Visible = CalculateElevations.SetCalculateElevationsMenu(selectedElements, this._commandData);
                this.menuItemSetZone.Visible = SetMenuItemSetZone(this._commandData);
                this.menuItemCalculateAreas.Visible = CalculateAreas.SetCalculateAreasMenu2(_elementBrowser.GetAllElements(), this._commandData);
                if (CalculateAreas.SetCalculateAreasMenu(selectedElements, this._commandData))
                {
                    this.menuItemCalculateAreas.Visible = true;
                }
                else
                {
                    this.menuItemCalculateAreas.Visible = false;
                }

                // The elevation and coordinate sub-menus share one test, so within this method
                // they are shown or hidden together.
                if (CalculateElevations.SetCalculateElevationsMenu(selectedElements, this._commandData))
                {
                    this.SetCalculateElevationsMenu(true);
                    this.SetRecalculateSharedCoordinatesMenu(true);
                }
                else
                {
                    this.SetCalculateElevationsMenu(false);
                    this.SetRecalculateSharedCoordinatesMenu(false);
                }
                // These three tests get the possibly widened list, so a single selected element is
                // judged together with the rest of its category.
                this.menuItemCopyHostElementMark.Visible = CopyHostElementMarkCommand.SetCopyHostElementMarkMenu(selectedElements, this._commandData);
                this.menuItemSetFramingLocationMark.Visible = SetFramingLocationMark.SetSetFramingLocationMarkMenu(selectedElements, this._commandData);
                this.menuItemSetSwingDirection.Visible = SwingDirection.SwingDirection.SetSetSwingDirectionMenu(selectedElements, this._commandData);
                this.menuItemSortGrids.Visible = false;
                this.menuItemCalculateOrientation.Visible = OrientationServices.SetWriteOrientationMenu(selectedElements, this._commandData);
                // The wall-join block has its own try. A failure there is swallowed without the
                // log entry that the outer catch writes.
                try
                {
                    // True only when every selected element is a wall in the active document. The
                    // join state at the wall ends is not read, and all wall-join items share this
                    // one visibility and are enabled whenever this method reaches them.
                    bool visible = this.SetAllowDisallowWallJoinsEndMenu(selectedElements, this._commandData);
                    this.menuItemAllowWallJoinsAtEnd.Visible = visible;
                    this.menuItemDisallowWallJoinsAtEnd.Visible = visible;
                    this.menuItemAllowWallJoinsAtEndOnlyIntersections.Visible = visible;
                    this.menuItemDisallowWallJoinsAtEndOnlyIntersections.Visible = visible;
                    this.menuItemWallJoins.Visible = visible;
                    bool enabled = true;
                    this.menuItemAllowWallJoinsAtEnd.Enabled = enabled;
                    this.menuItemAllowWallJoinsAtEndOnlyIntersections.Enabled = enabled;
                    this.menuItemDisallowWallJoinsAtEnd.Enabled = enabled;
                    this.menuItemDisallowWallJoinsAtEndOnlyIntersections.Enabled = enabled;
                }
                catch
                {

                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" EnableOrDisableMenuItems(object sender, EventArgs e)  ", ex);
            }
        }

        /// <summary>
        /// Decides cell by cell whether the type-parameter item is shown. A cell passes outright
        /// when its column name is in the row's AGAElementHIDParameters set and the row's
        /// ElementInfoCS is not read-only. Otherwise the column must be editable in the grid and
        /// the element's type must have a writable parameter of that name; rows whose element has
        /// no type are skipped. A row from another document or any failing cell hides the item.
        /// </summary>
        private bool CheckForTypeParameters(ExternalCommandData commandData)
        {
            foreach (DataGridViewCell  iCell in _elementBrowser.bidBrowser.dataGridView.SelectedCells)
            {
                // The row stores a HashSet of parameter names in this cell. If the cell holds
                // another object, the cast throws, and cmGrid_Opening's outer catch logs it.
                HashSet<string> singleParameters = (HashSet<string>)_elementBrowser.bidBrowser.dataGridView.Rows[iCell.RowIndex].Cells["AGAElementHIDParameters"].Value;

                ElementInfoCS eHid = _elementBrowser.bidBrowser.dataGridView.Rows[iCell.RowIndex].Cells["AGAElementHid"].Value as ElementInfoCS;
                // One row from a document other than the active one makes the whole check false,
                // whatever the other cells hold.
                if (DocumentManager.IsActiveUIDocument(commandData.Application, eHid.Element.Document) == false)
                    return false;

                if ((!singleParameters.Contains(_elementBrowser.bidBrowser.dataGridView.Columns[iCell.ColumnIndex].Name))
                    || (true == eHid.ReadOnly))
                {
                    if (!_elementBrowser.bidBrowser.dataGridView.Columns[iCell.ColumnIndex].ReadOnly)
                    {
                        Element elemType = ElementInfoCS.GetObjectTypeAsElement(eHid.Element);
                        if (elemType == null)
                            continue;

                        // The lookup uses the column's name, so the grid column name has to equal
                        // the Revit parameter name for a match.
                        Parameter p = elemType.get_Parameter(iCell.OwningColumn.Name);

                        if (p != null && p.IsReadOnly == false)
                        {
                            continue;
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
            }

            // With no selected cells the loop does not run, and the item is shown.
            return true;
        }
        /// <summary>
        /// Returns true when all categorized elements share one category and reports that
        /// category's id. Elements with no category are ignored. An empty list, or one with only
        /// uncategorized elements, returns true with a null id. For example, two doors and one
        /// uncategorized element give true and the door category id, while a door and a window give
        /// false.
        /// </summary>
        public bool IsElementsOfSingleCategory(List<Element> elements,out ElementId singleCategoryId)
        {
            singleCategoryId = null;
            foreach (Element element in elements)
            {
                if (element.Category != null)
                {
                    if (singleCategoryId == null)
                    {
                        singleCategoryId = element.Category.Id;
                    }
                    else
                    {
                        // Integer values are compared rather than the ElementId objects, so two
                        // distinct ElementId instances holding the same value count as the same
                        // category.
                        if (singleCategoryId.IntegerValue != element.Category.Id.IntegerValue)
                        { return false; }
                    }
                }
            }

            return true;

        }

        /// <summary>
        /// True only if every element is in the active document and is a family instance whose
        /// CanHaveTypeAssigned is true. The first element that fails ends the loop with false, and
        /// an empty list yields true.
        /// </summary>
        private bool SetReplaceTypeVisible(List<Element> selectedElements, ExternalCommandData commandData)
        {
            foreach (Element element in selectedElements)
            {
                if (DocumentManager.IsActiveUIDocument(commandData.Application, element.Document) == false)
                { return false; }

                if (element is FamilyInstance)
                {
                    FamilyInstance elementInstance = element as FamilyInstance;
                    if (elementInstance.CanHaveTypeAssigned() == false) { return false; }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Extends the replace-type test by requiring one shared family, compared by the family
        /// id's integer value; -1 marks that no family has been seen yet. For three instances whose
        /// families have ids 10, 10 and 12, the first sets 10, the second continues and the third
        /// returns false. An empty list gives true.
        /// </summary>
        private bool SetChangeTypeVisible(List<Element> selectedElements, ExternalCommandData commandData)
        {
            int firstFamilyid = -1;
            foreach (Element element in selectedElements)
            {
                if (DocumentManager.IsActiveUIDocument(commandData.Application, element.Document) == false)
                {
                    return false;
                }

                if (element is FamilyInstance)
                {
                    FamilyInstance elementInstance = element as FamilyInstance;
                    if (elementInstance.CanHaveTypeAssigned() == false)
                    {
                        return false;
                    }

                    if (firstFamilyid == -1)
                    {
                        firstFamilyid = elementInstance.Symbol.Family.Id.IntegerValue;
                        continue;
                    }

                    if (firstFamilyid == elementInstance.Symbol.Family.Id.IntegerValue)
                    {
                        continue;
                    }

                    return false;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        private bool SetAllowWallJoinsEndEnabled(List<Element> elements, ExternalCommandData commandData)
        {
            Wall wall = null;
            foreach (Element e in elements)
            {
                if (e is Wall)
                {
                    wall = e as Wall;
                    if (wall == null) continue;

                    bool atStart = Autodesk.Revit.DB.WallUtils.IsWallJoinAllowedAtEnd(wall, 0);
                    bool atEnd = Autodesk.Revit.DB.WallUtils.IsWallJoinAllowedAtEnd(wall, 1);

                    if (atStart && atEnd)
                        return false;
                    else if (!atStart && !atEnd)
                        return true;
                    else
                        return true;
                }
                return false;
            }

            return false;
        }

        private bool SetDisallowWallJoinsEndEnabled(List<Element> elements, ExternalCommandData commandData)
        {
            Wall wall = null;
            foreach (Element e in elements)
            {
                if (e is Wall)
                {
                    wall = e as Wall;
                    if (wall == null) continue;

                    bool atStart = Autodesk.Revit.DB.WallUtils.IsWallJoinAllowedAtEnd(wall, 0);
                    bool atEnd = Autodesk.Revit.DB.WallUtils.IsWallJoinAllowedAtEnd(wall, 1);

                    if (atStart && atEnd)
                        return true;
                    else if (!atStart && !atEnd)
                        return false;
                    else
                        return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// True when the list is non-empty and every element is a wall in the active document. An
        /// element outside that document or without a category ends the check with false. Three
        /// walls give wallCt 3, equal to Count, and true; two walls and a floor give 2 of 3 and
        /// false.
        /// </summary>
        private bool SetAllowDisallowWallJoinsEndMenu(List<Element> elements, ExternalCommandData commandData)
        {
            int wallCt = 0;
            foreach (Element element in elements)
            {
                if (DocumentManager.IsActiveUIDocument(commandData.Application, element.Document) == false)
                { return false; }

                if (element.Category == null) return false;
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls)
                {
                    wallCt++;
                }
            }

            if (wallCt == elements.Count)
            {
                if (wallCt == 0) return false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when every element is a wall of curtain kind in the active document. Any non-wall
        /// or basic wall gives false, and an empty list gives true.
        /// </summary>
        private bool SetReplaceCurtainWallWithWindow(List<Element> selectedElements, ExternalCommandData commandData)
        {
            foreach (Element element in selectedElements)
            {
                if (DocumentManager.IsActiveUIDocument(commandData.Application, element.Document) == false)
                { return false; }
                Wall elementInstance = element as Wall;
                if (elementInstance != null)
                {
                    if (elementInstance.WallType.Kind != WallKind.Curtain) { return false; }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        #region Shower Room Data

        /// <summary>
        /// Handles only rooms
        /// </summary>
        public void menuItemShowRoomDataLessWall_Click(object sender, EventArgs e)
        {
            // Room data computed with the LessWall method. The shared steps are in ShowRoomsData.
            ShowRoomsData(WallCalculationMetod.LessWall);
        }

        /// <summary>
        /// Handles only rooms
        /// </summary>
        public void menuItemShowRoomsDataByCeilingHeight_Click(object sender, EventArgs e)
        {
            // Room data computed with the CeilingHeight method. The shared steps are in
            // ShowRoomsData.
            ShowRoomsData(WallCalculationMetod.CeilingHeight);
        }
        /// <summary>
        /// Builds the selection table, lets RoomWalls fill a RoomCurves table in a new DataSet, and
        /// shows that table in a modal form together with the selection table. An empty or null
        /// selection gives a null table, so no form opens.
        /// </summary>
        private void ShowRoomsData(WallCalculationMetod oWallCalculationMetod)
        {
            DataTable dataTableParamterIds = this.GetSelectionIds();

            DataSet ds = new DataSet();

            if (dataTableParamterIds != null)
            {
                bool result = false;

                // The table and the set are passed by ref, so RoomWalls can add tables or replace
                // them. A false result ends the method before the form, and before the cleanup
                // below.
                result = RoomWalls.GetRoomsWalls(this._commandData, ref ds, ref dataTableParamterIds, oWallCalculationMetod, false, true, null, true);
                if (!result) return;

                FormShowRoomsData oFormShowRoomsData = new FormShowRoomsData(ds.Tables["RoomCurves"], dataTableParamterIds, this._commandData, "MultipleSegmentDataCompact");
                oFormShowRoomsData.ShowDialog();
            }

            // Reached when the form closed or when there was no selection. The RoomCurves table is
            // removed from the set if it is present.
            if (ds.Tables.Contains("RoomCurves"))
                ds.Tables.Remove("RoomCurves");
        }

        /// <summary>
        /// Returns a table named Selection with one row per selected element, in selection order,
        /// or null when the selection is null or empty. The Id column has no type given, so it is a
        /// string column and the integer id is stored as text; an id of 350 becomes "350". The
        /// element itself is kept in the typed ElementObject column.
        /// </summary>
        internal DataTable GetSelectionIds()
        {
            List<Element> selectedElements = _elementBrowser.GetSelectedElements();
            if (selectedElements == null)
                return null;

            if (selectedElements.Count <= 0)
                return null;

            DataTable dataTableParamterIds = new DataTable("Selection");
            dataTableParamterIds.Columns.Add("Id");
            dataTableParamterIds.Columns.Add("ElementObject", typeof(Element));

            foreach (Element oElement in selectedElements)
            {
                dataTableParamterIds.Rows.Add(oElement.Id.IntegerValue, oElement);
            }

            return dataTableParamterIds;
        }

        #endregion

        /// <summary>
        /// Shows set-zone only if every row checked holds an element of the MEP spaces category
        /// from the active document. With one row, one cell or cells on one row selected, every row
        /// of the grid is checked, not only the selected one. Otherwise the selected rows and the
        /// rows of the selected cells are checked. Any exception, such as a row without an element,
        /// hides the item.
        /// </summary>
        private bool SetMenuItemSetZone(ExternalCommandData commandData)
        {
            bool visible = true;
            try
            {
                // Example: a grid of 39 space rows and one other row hides the item, even when the
                // single selected cell sits on a space row, because all 40 rows are scanned.
                if (_elementBrowser.bidBrowser.dataGridView.SelectedRows.Count == 1 || _elementBrowser.bidBrowser.dataGridView.SelectedCells.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(_elementBrowser.bidBrowser.dataGridView.SelectedCells))
                {
                    foreach (DataGridViewRow dgRow in _elementBrowser.bidBrowser.dataGridView.Rows)
                    {
                        ElementInfoCS eHid = dgRow.Cells["AGAElementHid"].Value as ElementInfoCS;
                        // A row from another document returns false at once, before the remaining
                        // rows are tested.
                        if (DocumentManager.IsActiveUIDocument(commandData.Application, eHid.Element.Document) == false)
                            return false;
                        if (eHid.Element.Category.Id.IntegerValue != (int)BuiltInCategory.OST_MEPSpaces)
                        {
                            visible = false;
                        }
                    }
                }
                else if (_elementBrowser.bidBrowser.dataGridView.SelectedRows.Count > 1 || !DataGridViewUtilities.IsSelectedCellsOnSameRow(_elementBrowser.bidBrowser.dataGridView.SelectedCells))
                {
                    // Both loops run, so a row that is fully selected and also has selected cells
                    // is checked twice. This does not change the result.
                    foreach (DataGridViewRow dgRow in _elementBrowser.bidBrowser.dataGridView.SelectedRows)
                    {
                        ElementInfoCS eHid = dgRow.Cells["AGAElementHid"].Value as ElementInfoCS;
                        if (DocumentManager.IsActiveUIDocument(commandData.Application, eHid.Element.Document) == false)
                            return false;
                        if (eHid.Element.Category.Id.IntegerValue != (int)BuiltInCategory.OST_MEPSpaces)
                        {
                            visible = false;
                        }
                    }
                    foreach (DataGridViewCell dgCell in _elementBrowser.bidBrowser.dataGridView.SelectedCells)
                    {
                        ElementInfoCS eHid = dgCell.OwningRow.Cells["AGAElementHid"].Value as ElementInfoCS;
                        if (DocumentManager.IsActiveUIDocument(commandData.Application, eHid.Element.Document) == false)
                            return false;
                        if (eHid.Element.Category.Id.IntegerValue != (int)BuiltInCategory.OST_MEPSpaces)
                        {
                            visible = false;
                        }
                    }
                }
            }
            catch (Exception)
            {
                visible = false;
            }

            return visible;
        }
  
        #region Calculate Areas

        /// <summary>
        /// Reads a category and a writable parameter from the grid. It then computes areas for the
        /// selected elements, widened to the whole category when only one is selected, and writes
        /// them into that parameter. Finally the parameter is added to the browser's lists and only
        /// that column is refreshed.
        /// </summary>
        private void menuItemCalculateAreas_Click(object sender, EventArgs e)
        {
            Category category = null;
            string writableParameter = string.Empty;
            List<Element> elements = new List<Element>();
            System.Windows.Forms.DataGridView dataGridView = _elementBrowser.bidBrowser.DataGridView;
            // The helper fills category, parameter and element list by ref. Its element list is
            // replaced below by the browser's current selection, and only its category and
            // parameter are used.
            if (CalculateAreas.CalculateAreasGetDataFromDataGrid(ref category, ref writableParameter, ref elements, ref dataGridView,_commandData.Application.ActiveUIDocument.Document))
            {

                // An empty parameter name means no target column was found, so nothing is written.
                if (string.IsNullOrWhiteSpace(writableParameter)) return;



                elements = _elementBrowser.GetSelectedElements();
                // A single selected element stands for its whole category, so one click writes
                // every element of that category that the browser returns.
                if(elements.Count == 1 && category !=null)
                {
                    elements = _elementBrowser.GetAllElementsAsElementsForCategory(category.Id.IntegerValue);
                }

                PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.ModifyElementsMenuItems.CalculateAreas calculateAreas = new PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.ModifyElementsMenuItems.CalculateAreas(_commandData);
                calculateAreas.Calculate(elements,writableParameter);

                // The parameter is added to the browser's lists before the light refresh that
                // names it, so the refresh has the column to reload.
                _elementBrowser.AddToAllParametersIfNeeded(writableParameter, elements);
                _elementBrowser.AddToSelectedParameters(writableParameter);
                _elementBrowser.RefreshDataLIGHT(writableParameter);
            }
        }

 
        #endregion Calculate Areas

        #region ToolStripMenuItemSortMark
        /// <summary>
        /// Writes a sort mark into a parameter of the selected elements. When the first selected
        /// element's category id equals a fixed value, the sort-grids handler runs instead. On
        /// success the parameter is added to the browser and only its column is refreshed.
        /// </summary>
        private void menuItemSortMark_Click(object sender, EventArgs e)
        {
           
            Category category = null;
            string writableParameter = null;
            List<Element> elements = null;

            List<Element> selectedElements =  _elementBrowser.GetSelectedElements();
            // Only the first element decides this redirect. The rest of the selection is not
            // checked.
            if (selectedElements.Count > 0 && selectedElements[0].Category.Id.IntegerValue == -2000220)
            {
                menuItemSortGrids_Click(null, null);
                return;
            }

            if (ToolStripMenuItemSortMarkGetData(ref category, ref writableParameter, ref elements))
            {
                // A list of zero or one element becomes null before Sort, which takes it by ref.
                // Afterwards the list is whatever Sort leaves in it, and that list is passed on to
                // the browser.
                if (elements.Count == 1 || elements.Count == 0)
                    elements = null;

                if (string.IsNullOrWhiteSpace(writableParameter)) return;

                if (SortMark.SortMark.Sort(_commandData, category, writableParameter, ref elements))
                {
                    _elementBrowser.AddToAllParametersIfNeeded(writableParameter, elements);
                    _elementBrowser.AddToSelectedParameters(writableParameter);
                    _elementBrowser.RefreshDataLIGHT(writableParameter);
                }
            }
        }

        /// <summary>
        /// Works out category, target parameter and elements from the grid selection, trying four
        /// shapes in order: one cell, one row, cells in one column, then cells across rows. The
        /// one-cell and one-column shapes keep the column's own parameter only when it is a
        /// writable string parameter. Otherwise, and in the other two shapes, the name is replaced
        /// by what InstaceTextParametersGetter returns for the category and the key SortMark. Any
        /// exception gives false.
        /// </summary>
        private bool ToolStripMenuItemSortMarkGetData(ref Category category, ref string parameterName, ref List<Element> elements)
        {
            try
            {
                //Only One Cell Selected
                if (_elementBrowser.bidBrowser.dataGridView.SelectedCells.Count == 1)
                {
                    bool needParamterRename = false;
                    Element obj2Change = null;
                    elements = new List<Element>();

                    // The column name is the candidate parameter name.
                    parameterName = _elementBrowser.bidBrowser.dataGridView.Columns[_elementBrowser.bidBrowser.dataGridView.SelectedCells[0].ColumnIndex].Name;

                    // The row's AGAElementHid cell may hold a plain Element or an ElementInfoCS
                    // wrapper. Both are unwrapped to the Element.
                    object obj = _elementBrowser.bidBrowser.dataGridView.Rows[_elementBrowser.bidBrowser.dataGridView.SelectedCells[0].OwningRow.Index].Cells["AGAElementHid"].Value;

                    if (obj is Element)
                    {
                        obj2Change = obj as Element;
                    }
                    else if (obj is ElementInfoCS)
                    {
                        obj2Change = (obj as ElementInfoCS).Element;
                    }

                    if (obj2Change.Category != null)
                    {
                        category = obj2Change.Category;    
                    }

                    StorageType parameterStorageType = StorageType.None;
                    {
                        if (obj2Change != null)  //element	
                        {
                            Parameter p = obj2Change.get_Parameter(parameterName);

                            //Add sort section
                            if (p != null)
                            {
                                // A non-string parameter cannot hold mark text, so a rename to a
                                // text parameter is requested.
                                if (p.StorageType != StorageType.String)
                                {
                                    needParamterRename = true;
                                }

                                if (parameterStorageType == StorageType.None)
                                {
                                    parameterStorageType = p.StorageType;
                                }

                                if (p.StorageType != parameterStorageType)
                                {
                                    needParamterRename = true;
                                }

                                // The element is added either way; a read-only parameter only
                                // forces the rename. An element without the parameter is not
                                // added, and the list stays empty.
                                if (!p.IsReadOnly)
                                {
                                    category = obj2Change.Category;
                                    elements.Add(obj2Change);
                                }
                                else
                                {
                                    elements.Add(obj2Change);
                                    needParamterRename = true;
                                }
                            }
                        }
                    }

                    // Both branches return true once a category is known. The rename only changes
                    // parameterName.
                    if (category != null)
                    {
                        if (needParamterRename)
                        {
                            parameterName = InstaceTextParametersGetter.GetTextParameter(_commandData.Application.ActiveUIDocument.Document, category, "SortMark");
                            return true;
                        }

                        return true;
                    }

                    return false;
                }

                //Multiple cell selection on the same row
                if (_elementBrowser.bidBrowser.dataGridView.SelectedRows.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(_elementBrowser.bidBrowser.dataGridView.SelectedCells))
                {
                    // A whole-row selection has no single column to write to. The SortMark text
                    // parameter is therefore looked up, and elements stays empty for Sort to
                    // handle.
                    Element oElement = null;

                    elements = new List<Element>();

                    object obj = _elementBrowser.bidBrowser.dataGridView.Rows[_elementBrowser.bidBrowser.dataGridView.SelectedCells[0].OwningRow.Index].Cells["AGAElementHid"].Value;

                    if (obj is Element)
                    {
                        oElement = obj as Element;
                    }
                    else if (obj is ElementInfoCS)
                    {
                        oElement = (obj as ElementInfoCS).Element;
                    }

                    if (oElement.Category != null)
                    {
                        category = oElement.Category;
                    }

                    if (category != null)
                    {
                        parameterName = InstaceTextParametersGetter.GetTextParameter(_commandData.Application.ActiveUIDocument.Document, category, "SortMark");
                        return true;
                    }

                    return false;
                }


                //Multiple cell selection on the same column
                if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(_elementBrowser.bidBrowser.dataGridView.SelectedCells))
                {
                    // Runs the same checks as the one-cell case for each selected row. A row whose
                    // category differs from the first one found ends the method with false.
                    Element obj2Change = null;
                    bool needParamterRename = false;
                    elements = new List<Element>();

                    parameterName = _elementBrowser.bidBrowser.dataGridView.Columns[_elementBrowser.bidBrowser.dataGridView.SelectedCells[0].ColumnIndex].Name;

                    List<DataGridViewRow> selectedRows = _elementBrowser.GetSelectedRows();

                    foreach (DataGridViewRow selectedRow in selectedRows)
                    {
                        object obj = selectedRow.Cells["AGAElementHid"].Value;

                        if (obj is Element)
                        {
                            obj2Change = obj as Element;
                        }
                        else if (obj is ElementInfoCS)
                        {
                            obj2Change = (obj as ElementInfoCS).Element;
                        }

                        // An element with no category does not stop the scan. It is still added
                        // when it has the parameter.
                        if (obj2Change.Category != null)
                        {
                            if (category == null)
                            {
                                category = obj2Change.Category;
                            }
                            else
                            {
                                if (category.Id != obj2Change.Category.Id)
                                {
                                    return false;
                                }
                            }
                        }

                        StorageType parameterStorageType = StorageType.None;
                        if (obj2Change != null) //element
                        {
                            Parameter p = obj2Change.get_Parameter(parameterName);

                            //Add sort section
                            if (p != null)
                            {
                                if (p.StorageType != StorageType.String)
                                {
                                    needParamterRename = true;
                                }

                                if (parameterStorageType == StorageType.None)
                                {
                                    parameterStorageType = p.StorageType;
                                }

                                if (p.StorageType != parameterStorageType)
                                {
                                    needParamterRename = true;
                                }

                                if (!p.IsReadOnly)
                                {
                                    category = obj2Change.Category;
                                    elements.Add(obj2Change);
                                }
                                else
                                {
                                    elements.Add(obj2Change);
                                    needParamterRename = true;
                                }
                            }
                        }
                    }

                    if (category != null)
                    {
                        if (needParamterRename)
                        {
                            parameterName = InstaceTextParametersGetter.GetTextParameter(_commandData.Application.ActiveUIDocument.Document, category, "SortMark");
                            return true;
                        }
                        return true;
                    }
                    return false;
                }


                //Multiple curent cells selection
                if (_elementBrowser.bidBrowser.dataGridView.SelectedRows.Count > 1 || !DataGridViewUtilities.IsSelectedCellsOnSameRow(_elementBrowser.bidBrowser.dataGridView.SelectedCells))
                {
                    // Every categorized element of the selected rows is collected, and
                    // uncategorized ones are left out. A second category ends the method with
                    // false. The SortMark text parameter is used here in every case.
                    Element oElement = null;
                    elements = new List<Element>();

                    List<DataGridViewRow> selectedRows = _elementBrowser.GetSelectedRows();

                    foreach (DataGridViewRow selectedRow in selectedRows)
                    {
                        object obj = selectedRow.Cells["AGAElementHid"].Value;

                        if (obj is Element)
                        {
                            oElement = obj as Element;
                        }
                        else if (obj is ElementInfoCS)
                        {
                            oElement = (obj as ElementInfoCS).Element;
                        }

                        if (oElement.Category != null)
                        {
                            elements.Add(oElement);
                            if (category == null)
                            {
                                category = oElement.Category;
                            }
                            else
                            {
                                if (category.Id != oElement.Category.Id)
                                {
                                    return (false);
                                }
                            }
                        }
                    }

                    if (category != null)
                    {
                        parameterName = InstaceTextParametersGetter.GetTextParameter(_commandData.Application.ActiveUIDocument.Document, category, "SortMark");
                        return true;
                    }
                    return false;
                }
            }
            catch
            {
                return false;
            }

            // Reached only if none of the four selection shapes matched.
            return false;
        }
        #endregion ToolStripMenuItemSortMark

        /// <summary>
        /// Shows or hides the framing-mark parent and its three children together.
        /// </summary>
        private void SetSetFramingLocationMarkMenu(bool visible)
        {
            menuItemSetFramingLocationMark.Visible = visible;
            menuItemSetFramingLocationMarkStart.Visible = visible;
            menuItemSetFramingLocationMarkLocation.Visible = visible;
            menuItemSetFramingLocationMarkEnd.Visible = visible;
        }

        /// <summary>
        /// Builds the three framing-mark children, then the parent that holds them, and inserts
        /// only the parent at index. The Location child is wired to
        /// menuItemSetFramingLocationMark_Click.
        /// </summary>
        private void InitalizeSetFramingLocationMarkMenuItem(int index)
        {
            this.menuItemSetFramingLocationMarkStart = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSetFramingLocationMarkStart.Name = "menuItemSetFramingLocationMarkStart";
            this.menuItemSetFramingLocationMarkStart.Size = new System.Drawing.Size(203, 22);
            this.menuItemSetFramingLocationMarkStart.Text = Localization.GetString("menuItemSetFramingLocationMarkStart");
            this.menuItemSetFramingLocationMarkStart.Click += new System.EventHandler(this.menuItemSetFramingLocationMarkStart_Click);

            this.menuItemSetFramingLocationMarkLocation = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSetFramingLocationMarkLocation.Name = "menuItemSetFramingLocationMarkLocation";
            this.menuItemSetFramingLocationMarkLocation.Size = new System.Drawing.Size(203, 22);
            this.menuItemSetFramingLocationMarkLocation.Text = Localization.GetString("menuItemSetFramingLocationMarkLocation");
            this.menuItemSetFramingLocationMarkLocation.Click += new System.EventHandler(this.menuItemSetFramingLocationMark_Click);

            this.menuItemSetFramingLocationMarkEnd = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSetFramingLocationMarkEnd.Name = "menuItemSetFramingLocationMarkEnd";
            this.menuItemSetFramingLocationMarkEnd.Size = new System.Drawing.Size(203, 22);
            this.menuItemSetFramingLocationMarkEnd.Text = Localization.GetString("menuItemSetFramingLocationMarkEnd");
            this.menuItemSetFramingLocationMarkEnd.Click += new System.EventHandler(this.menuItemSetFramingLocationMarkEnd_Click);

            this.menuItemSetFramingLocationMark = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSetFramingLocationMark.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.menuItemSetFramingLocationMarkStart,
                this.menuItemSetFramingLocationMarkLocation,
                this.menuItemSetFramingLocationMarkEnd});
           this.menuItemSetFramingLocationMark.Name = "menuItemSetFramingLocationMark";
            this.menuItemSetFramingLocationMark.Size = new System.Drawing.Size(203, 22);
            this.menuItemSetFramingLocationMark.Text = Localization.GetString("menuItemSetFramingLocationMark");
            this.GridContextMenu.Items.Insert(index, this.menuItemSetFramingLocationMark);
        }

        /// <summary>
        /// Calls SortGrids with a fixed name and then rebuilds the whole table with a heavy
        /// refresh.
        /// </summary>
        private void menuItemSortGrids_Click(object sender, EventArgs e)
        {
            SortGrids.SortGrids.Sort(this._commandData,"TestingSortGrids");
            this._elementBrowser.RefreshDataHEAVY(false);
        }

        #region methods

        /// <summary>
        /// Replaces the browser's change-value click. If the first selected column names a
        /// non-ElementId parameter present on every selected element, the browser's own handler
        /// edits it. Otherwise a material reference on the first element opens the material list,
        /// instances of one family open the family type list, and anything else again reaches the
        /// browser's handler.
        /// </summary>
        private void menuItemChangeValue_Click(object sender, EventArgs e)
        {
            List<Element> selectedElements = _elementBrowser.GetSelectedElements();

            Family fam =null;

            // Example: three doors with a text parameter in the column pass and go to the browser.
            // A material parameter stores an ElementId, so it fails here and falls through to the
            // material test.
            if(Check4ChangeParametersVisible(selectedElements,_elementBrowser.GetSelectedColumns()[0].Name))
            {
                this._elementBrowser.bidBrowser.miChangeValue_Click(null,null);
                return;
            }


            if (this.Check4Material(selectedElements[0]))
            {     //Material change detected
                string newMaterialName = ChangeMaterial(selectedElements[0], _elementBrowser.GetSelectedColumns()[0],selectedElements);
                try
                {
                    if (string.IsNullOrWhiteSpace(newMaterialName) == false)
                    {
                       // The column is refreshed first. The new material name is then written into
                       // each selected row's cell, so the selected rows show the name.
                       _elementBrowser.RefreshDataLIGHT(_elementBrowser.GetSelectedColumns()[0].Name);
                        foreach (DataGridViewRow selectedRow in _elementBrowser.GetSelectedRows())
                        {
                            selectedRow.Cells[_elementBrowser.GetSelectedColumns()[0].Name].Value = newMaterialName;
                        }
                    }
                }
                catch
                {
                    //ignored
                }
                return;
            }

            //Family type change detected
            if (this.CheckIfChangeTypeIsAvailable(selectedElements, out fam))
            {
                ChangeFamilyTypeEPP();
                return;
            }


            //Parameter value change
            this._elementBrowser.bidBrowser.miChangeValue_Click(null, null);
        }

        /// <summary>
        /// True when every element has the named parameter and it does not store an ElementId. An
        /// empty list gives true, which sends the click to the browser's handler.
        /// </summary>
        private bool Check4ChangeParametersVisible(List<Element> selectedElements, string parameterNames)
        {
            foreach (Element element in selectedElements)
            {
                Parameter p = element.get_Parameter(parameterNames);

                if (p != null && p.StorageType != StorageType.ElementId)
                {
                    continue;

                }
                else
                    return false;

            }
            return true;
        }

        /// <summary>
        /// Same test on each element's type. An element without a type fails the whole check.
        /// </summary>
        private bool Check4ChangeTypeParametersVisible(List<Element> selectedElements, string parameterNames)
        {
            foreach (Element element in selectedElements)
            {
                Element obj2Change = ElementInfoCS.GetObjectTypeAsElement(element);

                if (obj2Change != null)
                {
                    Parameter p = obj2Change.get_Parameter(parameterNames);

                    if (p != null && p.StorageType != StorageType.ElementId)
                    {
                        continue;

                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// True when the first selected column names a writable ElementId parameter on the element
        /// whose target element has a fixed category id. A null element, a missing target or any
        /// exception gives false.
        /// </summary>
        private bool Check4Material(Element oElement)
        {
            try
            {
                if (oElement != null)
                {
                    Parameter p = oElement.get_Parameter(_elementBrowser.GetSelectedColumns()[0].Name);
                    if (p != null && !p.IsReadOnly && p.StorageType == StorageType.ElementId)
                    {
                        // The target is resolved by its integer id through MyElement, in the
                        // element's own document.
                        Element oMaterialElement = MyElement.GetElement(oElement.Document, p.AsElementId().IntegerValue);

                        if (oMaterialElement != null && oMaterialElement.Category != null && oMaterialElement.Category.Id.IntegerValue == -2000700)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
        
        /// <summary>
        /// Lets the user pick one entry from a sorted list and writes its id into the column's
        /// parameter on each element of elementsToChange. It returns the picked element's name, or
        /// an empty string when the parameter is not a writable ElementId, the test fails, the
        /// dialog is cancelled or nothing was picked. A failing write on one element is skipped, so
        /// the name can come back even if some writes did not happen.
        /// </summary>
        private string ChangeMaterial(Element element, DataGridViewColumn dataGridViewColumn, List<Element> elementsToChange)
        {
            string result = string.Empty;

            Parameter p = element.get_Parameter(dataGridViewColumn.Name);
            if (p != null && !p.IsReadOnly && p.StorageType == StorageType.ElementId)
            {
                // The test below accepts a current target of the fixed category, or a parameter
                // whose definition has the Material type. The second case covers a value for which
                // get_Element finds no element.
                Element oMaterialElement = element.Document.get_Element(p.AsElementId());

                //Check if is Material or check if Parameter Tyep is Material Paramter Type
                if ((oMaterialElement != null
                    && oMaterialElement.Category != null
                    && oMaterialElement.Category.Id.IntegerValue == -2000700)
                    || (p.Definition.ParameterType == ParameterType.Material
                    && element.get_Parameter(p.Definition) != null))
                {

                    // The current target also decides which elements the list offers, see
                    // PrepareDataTAbleForChangeMaterial.
                    DataTable dataTable = PrepareDataTAbleForChangeMaterial(element, oMaterialElement);

                    DataView dv = dataTable.DefaultView;

                    PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms.FormShowData FormShowData = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms.FormShowData(dv, "Change Material", DataGridViewSelectionMode.FullRowSelect, new bool[] { true, false }, new int[] { 300 }, new string[] { "Material", "" }, 0);
                    FormShowData.Width = 300;
                    FormShowData.EnableDoubleClick();
                    // Single selection, so the loop below reads at most one row.
                    FormShowData.dataGrid.MultiSelect = false;
                    if (FormShowData.ShowDialog() == DialogResult.OK)
                    {
                        DataGridViewSelectedRowCollection dataGridViewSelectedRowCollection = FormShowData.dataGrid.SelectedRows;

                        ElementId oElementId = null;
                        foreach (DataGridViewRow dataGridViewRow in dataGridViewSelectedRowCollection)
                        {
                            // The CategoryId column holds each listed element's own id, as
                            // PrepareDataTAbleForChangeMaterial fills it.
                            oElementId = (ElementId)dataGridViewRow.Cells["CategoryId"].Value;
                            break;
                        }

                        if (oElementId != null)
                        {
                            Element oElementOfNewMaterial = element.Document.get_Element(oElementId);

                            if (oElementOfNewMaterial != null)
                            {
                                foreach (Element elementToChange in elementsToChange)
                                {
                                    try
                                    {
                                        p = elementToChange.get_Parameter(dataGridViewColumn.Name);
                                        if (p != null)
                                        {
                                            // Sets the picked id on each element's parameter of
                                            // that name. If Set throws, for example on a read-only
                                            // parameter, that element is skipped and the rest
                                            // continue.
                                            p.Set(oElementId);
                                        }
                                    }
                                    catch
                                    {
                                        //ignored
                                    }
                                }

                                result = oElementOfNewMaterial.Name;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Lists every non-type element of the current target's category, or of the materials
        /// category when there is no categorized target, as name and id rows. The default view is
        /// sorted by name. With a target in some category C, the user chooses among the elements of
        /// C.
        /// </summary>
        private static DataTable PrepareDataTAbleForChangeMaterial(Element element, Element elMaterial)
        {
            FilteredElementCollector oFilteredElementCollector = new FilteredElementCollector(element.Document);

            List<Element> elementsToChange = new List<Element>();

            if (elMaterial != null && elMaterial.Category != null)
            {
                elementsToChange = oFilteredElementCollector.OfCategoryId(elMaterial.Category.Id).WhereElementIsNotElementType().ToElements() as List<Element>;

            }
            else
            {
                elementsToChange = oFilteredElementCollector.OfCategory(BuiltInCategory.OST_Materials).WhereElementIsNotElementType().ToElements() as List<Element>;
            }

            DataTable datatable = new DataTable();
            datatable.Columns.Add("CategoryName",
                typeof(string));
            datatable.Columns.Add("CategoryId", typeof(ElementId));

            foreach (Element elementToChange in elementsToChange)
            {
                datatable.Rows.Add(elementToChange.Name,
                    elementToChange.Id);
            }
            // Only DefaultView is sorted; the table rows keep collector order. Callers therefore
            // show DefaultView.
            datatable.DefaultView.Sort = "CategoryName";
            return datatable;
        }

        /// <summary>
        /// True when every element is a family instance that accepts a type and all of them share
        /// one family, compared by id; fam returns that family. An empty list gives true with fam
        /// null, which ChangeFamilyTypeEPP tests for. On false, fam may already hold the first
        /// family.
        /// </summary>
        public bool CheckIfChangeTypeIsAvailable(List<Element> selectedElements, out Family fam)
        {
            fam = null;
            foreach (Element element in selectedElements)
            {
                if (element is FamilyInstance)
                {
                    FamilyInstance elementInstance = element as FamilyInstance;
                    if (elementInstance.CanHaveTypeAssigned() == false)
                    {
                        return false;
                    }
                    else
                    {
                        if (fam == null)
                        {
                            fam = elementInstance.Symbol.Family;
                        }
                        else
                        {
                            if (fam.Id != ((FamilyInstance)element).Symbol.Family.Id)
                            {
                                return false;
                            }
                            else { continue; }
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same test without the one-family rule, so instances of different families pass.
        /// ReplaceFamilyType uses this overload.
        /// </summary>
        public bool CheckIfChangeTypeIsAvailable(List<Element> selectedElements)
        {
            foreach (Element element in selectedElements)
            {
                if (element is FamilyInstance)
                {
                    FamilyInstance elementInstance = element as FamilyInstance;
                    if (elementInstance.CanHaveTypeAssigned() == false)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Lists the types of the family shared by the selection, sorted by name, and gives the
        /// picked type to each selected instance that does not already have it. The heavy refresh
        /// runs only when at least one instance changed. For four instances, two already of the
        /// picked type, two are changed and the table is rebuilt once.
        /// </summary>
        private void ChangeFamilyTypeEPP()
        {
            List<Element> selectedElements = _elementBrowser.GetSelectedElements();
            Family fam = null;
            if (!CheckIfChangeTypeIsAvailable(selectedElements, out fam) || fam == null)
                return;

            DataTable datatable = new DataTable();
            datatable.Columns.Add("FamilySymbolName",
                typeof(string));
            datatable.Columns.Add("FamilySymbolId", typeof(ElementId));

            // If the selection is empty, the check above passes with a null family, so the
            // method returns before its symbols are read.
            foreach (FamilySymbol symbol in fam.Symbols)
            {
                datatable.Rows.Add(symbol.Name,
                    symbol.Id);
            }
            datatable.DefaultView.Sort = "FamilySymbolName";
            DataView dataView = datatable.DefaultView;

            PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms.FormShowData oFormShowData = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms.FormShowData(dataView, "Change Family Type", DataGridViewSelectionMode.FullRowSelect, new bool[] { true, false }, new int[] { 300 }, new string[] { "Family Type", "" }, 0);
            oFormShowData.EnableDoubleClick();
            oFormShowData.dataGrid.MultiSelect = false;
            if (oFormShowData.ShowDialog() == DialogResult.OK)
            {
                DataGridViewSelectedRowCollection dataGridViewSelectedRowCollection = oFormShowData.dataGrid.SelectedRows;

                ElementId oFamilySymbolId = null;
                foreach (DataGridViewRow dataGridViewRow in dataGridViewSelectedRowCollection)
                {
                    oFamilySymbolId = (ElementId)dataGridViewRow.Cells["FamilySymbolId"].Value;
                    break;
                }

                bool needRefresh = false;
                if (oFamilySymbolId != null)
                {
                    foreach (Element element in selectedElements)
                    {
                        // Every element is a FamilyInstance here, because the check above returns
                        // on anything else.
                        if (((FamilyInstance)element).Symbol.Id != oFamilySymbolId)
                        {
                            element.ChangeTypeId(oFamilySymbolId);
                            needRefresh = true;
                        }
                    }
                }

                if (needRefresh)
                {
                    _elementBrowser.RefreshDataHEAVY(false);
                }
            }
        }

        private void menuItemReplaceType_Click(object sender, EventArgs e)
        {
            ReplaceFamilyType();
        }

        private void menuItemChangeType_Click(object sender, EventArgs e)
        {
            ChangeFamilyTypeEPP();
        }

        /// <summary>
        /// Captures, for each name in neededParameters, the instance's writable parameter of that
        /// name in a ParameterInformation. Names that are missing or read-only are left out, so
        /// only those values can be restored later.
        /// </summary>
        private List<ParameterInformation> SaveParameters(FamilyInstance fi, List<string> neededParameters)
        {
            List<ParameterInformation> paramsList = new List<ParameterInformation>();

            Parameter p = null;
            ParameterInformation pi = null;

            foreach (string s in neededParameters)
            {
                p = fi.get_Parameter(s);
                if (p != null && !p.IsReadOnly)
                {
                    pi = new ParameterInformation(p);
                    paramsList.Add(pi);
                }
            }
            return paramsList;
        }

        /// <summary>
        /// Writes each saved value back by name. An exception from one parameter is swallowed, so
        /// the others are still restored.
        /// </summary>
        public void RestoreParameters(FamilyInstance fi, List<ParameterInformation> parameters)
        {
            foreach (ParameterInformation parameter in parameters)
            {
                try
                {
                    parameter.RestoreParameterByName(fi);
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Opens the category browser for the first element's category. After OK it gives each
        /// selected instance the chosen type, when that type is valid for it and differs from its
        /// current one. The values of the selected columns are saved before and restored after each
        /// change. A progress window covers the loop, and the grid is refreshed for the first
        /// element's category only if something changed.
        /// </summary>
        private void ReplaceFamilyType()
        {
            List<Element> selectedElements = _elementBrowser.GetSelectedElements();
            // Column names double as parameter names for SaveParameters. Only values shown in the
            // selected columns survive the type change.
            List<string> neededParameters = _elementBrowser.GetSelectedColumnsNames();

            if (selectedElements.Count == 0) return;

            if (!CheckIfChangeTypeIsAvailable(selectedElements)) return;

            PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms.CategoryBrowserForm FormCategoryBrowser = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms.CategoryBrowserForm();
            FormCategoryBrowser.ShowKeepOldDimensionsCheckBox(false);
            FormCategoryBrowser.buttonEditFamilySetVisible(false);
            FormCategoryBrowser.buttonCloseVisible(true);
            FormCategoryBrowser.buttonOkVisible(true);

            FormCategoryBrowser.InitializeForTypeChange(_commandData, selectedElements[0].Category.Id, selectedElements);
            FormCategoryBrowser.Text = Localization.GetString("menuItemReplaceElement");
            if (FormCategoryBrowser.ShowDialog() == DialogResult.OK)
            {
                if (FormCategoryBrowser.SelectedElementId != null)
                {
                    List<ParameterInformation> parameters = null;

                    bool refreshDatagrid = false; ;
                    foreach (Element element in selectedElements)
                    {
                        // The progress window is shown on the first pass only. Later passes find
                        // it already shown.
                        if (!Progress.IsShown)
                        {
                            Progress.Show(Localization.GetString("globalCaptionProceedingData"), true);
                        }

                        // IsValidType filters out types this instance cannot take, so in a mixed
                        // selection only the matching elements change.
                        if (element.IsValidType(FormCategoryBrowser.SelectedElementId)
                            && ((FamilyInstance)element).Symbol.Id != FormCategoryBrowser.SelectedElementId)
                        {
                            parameters = SaveParameters((FamilyInstance)element, neededParameters);
                            element.ChangeTypeId(FormCategoryBrowser.SelectedElementId);
                            RestoreParameters((FamilyInstance)element, parameters);
                            refreshDatagrid = true;
                        }
                    }

                    if (Progress.IsShown)
                    {
                        Progress.Hide();
                    }

                    if (refreshDatagrid)
                    {
                        _elementBrowser.RefreshData(selectedElements[0].Category);
                        if (Progress.IsShown)
                        {
                            Progress.Hide();
                        }
                    }
                    else
                    {
                        if (Progress.IsShown)
                        {
                            Progress.Hide();
                        }
                    }
                }
            }
        }

        #endregion methods
        /// <summary>
        /// Returns the selected elements that are walls, in selection order, or an empty list when
        /// none are.
        /// </summary>
        public List<Wall> GetSelectwedWalls()
        {
            List<Element> elements = _elementBrowser.GetSelectedElements();
            List<Wall> wallssSelected = new List<Wall>();
            foreach (Element elem in elements)
            {
                if (elem is Wall)
                {
                    Wall wall = elem as Wall;
                    if (wall != null)
                    {
                        wallssSelected.Add(wall);
                    }
                }
            }

            return wallssSelected;
        }

        /// <summary>
        /// Allows joins at both ends of each selected wall, end 0 and end 1. Other selected
        /// elements are skipped.
        /// </summary>
        public void menuItemAllowWallJoinsAtEnd_Click(object sender, EventArgs e)
        {
            List<Element> selectedElements = _elementBrowser.GetSelectedElements();
            foreach (Element e1 in selectedElements)
            {
                if (e1 is Wall)
                {
                    Autodesk.Revit.DB.WallUtils.AllowWallJoinAtEnd(e1 as Wall, 0);
                    Autodesk.Revit.DB.WallUtils.AllowWallJoinAtEnd(e1 as Wall, 1);
                }
            }
        }

        /// <summary>
        /// Disallows joins at both ends, 0 and 1, of each selected wall. Other elements are
        /// skipped.
        /// </summary>
        public void menuItemDisallowWallJoinsAtEnd_Click(object sender, EventArgs e)
        {
            List<Element> selectedElements = _elementBrowser.GetSelectedElements();
            foreach (Element e1 in selectedElements)
            {
                if (e1 is Wall)
                {
                    Autodesk.Revit.DB.WallUtils.DisallowWallJoinAtEnd(e1 as Wall, 0);
                    Autodesk.Revit.DB.WallUtils.DisallowWallJoinAtEnd(e1 as Wall, 1);
                }
            }
        }

        #region OrientationServices
        /// <summary>
        /// Writes each element's orientation as text. The shared grid helper finds the category,
        /// target parameter and elements for a String parameter. If it asks for a rename,
        /// InstaceTextParametersGetter supplies a text parameter of that category. One element
        /// widens to the whole category, and then the parameter is added to the browser and its
        /// column refreshed.
        /// </summary>
        private void menuItemCalculateOrientation_Click(object sender, EventArgs e)
        {
            string writableTextParameter = null;
            List<Element> elementsToUpdate = null;
            System.Windows.Forms.DataGridView dataGrid = this._elementBrowser.bidBrowser.DataGridView;
            bool needParamterRename = false;
            Category category = null;
            if (CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out needParamterRename, ref category, ref writableTextParameter, ref elementsToUpdate, ref dataGrid, this._commandData.Application.ActiveUIDocument.Document, StorageType.String))
            {
                if (needParamterRename)
                {
                    writableTextParameter = InstaceTextParametersGetter.GetParameter(this._commandData.Application.ActiveUIDocument.Document, category, "", global::Autodesk.Revit.DB.ParameterType.Text, "");
                }

                if (string.IsNullOrWhiteSpace(writableTextParameter)) return;

                // Only a single element triggers the widening. An empty list leaves the loop with
                // nothing to write, but the parameter is still added to the browser.
                if (elementsToUpdate.Count == 1)
                {
                    elementsToUpdate = _elementBrowser.GetAllElementsAsElementsForCategory(category.Id.IntegerValue);
                }

                foreach (Element element in elementsToUpdate)
                {
                    OrientationServices.SaveElementOrientation(element, writableTextParameter);
                }

                this._elementBrowser.AddToAllParametersIfNeeded(writableTextParameter, elementsToUpdate);
                this._elementBrowser.AddToSelectedParameters(writableTextParameter);
                this._elementBrowser.RefreshDataLIGHT(writableTextParameter);
            }
        }
        #endregion OrientationServices

        #region SwingDirection

        /// <summary>
        /// Follows the orientation flow, except that zero or one element becomes null, which
        /// SwingDirection.Write receives together with the category. After a successful write, a
        /// null list is replaced by every browser element for adding the parameter.
        /// </summary>
        private void menuItemSetSwingDirection_Click(object sender, EventArgs e)
        {
            string writableTextParameter = null;
            List<Element> elementsToUpdate = null;
            System.Windows.Forms.DataGridView dataGrid = this._elementBrowser.bidBrowser.DataGridView;
            bool needParamterRename = false;
            Category category = null;
             
            if (
                CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out needParamterRename, ref category, ref writableTextParameter, ref elementsToUpdate, ref dataGrid, _commandData.Application.ActiveUIDocument.Document, StorageType.String)
                )
            {
                if (needParamterRename)
                {
                    writableTextParameter = InstaceTextParametersGetter.GetParameter(this._commandData.Application.ActiveUIDocument.Document, category, "", global::Autodesk.Revit.DB.ParameterType.Text, "");
                }

                if (string.IsNullOrWhiteSpace(writableTextParameter)) return;

                if(elementsToUpdate.Count == 0 || elementsToUpdate.Count == 1)
                {
                    elementsToUpdate = null;
                }

                // Only Write's result decides whether the browser is updated. On false, neither
                // the parameter lists nor the grid change.
                if (SwingDirection.SwingDirection.Write(_commandData.Application.ActiveUIDocument.Document, category, writableTextParameter, elementsToUpdate, null, null, false))
                {
                    if (elementsToUpdate == null)
                    {
                        // Takes every element in the browser, not only those of the category, when
                        // adding the parameter.
                        elementsToUpdate = _elementBrowser.GetAllElementsAsElements();
                    }
                    _elementBrowser.AddToAllParametersIfNeeded(writableTextParameter, elementsToUpdate);
                    _elementBrowser.AddToSelectedParameters(writableTextParameter);
                    _elementBrowser.RefreshDataLIGHT(writableTextParameter);
                }
            }
        }

        #endregion SwingDirection

        #region Calculate Coordinates

        /// <summary>
        /// Builds six children (shared, then project, each by start, middle and end point), places
        /// them under one parent in that order, and inserts only the parent at index. The item
        /// names leave out the CalculateCoordinates part of the field names, for example
        /// menuItemSharedByStartPoint.
        /// </summary>
        private void InitalizeCalculateCoordinatesMenuItem(int index)
        {

            this.menuItemCalculateCoordinatesSharedByStartPoint = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCalculateCoordinatesSharedByStartPoint.Name = "menuItemSharedByStartPoint";
            this.menuItemCalculateCoordinatesSharedByStartPoint.Size = new System.Drawing.Size(203, 22);
            this.menuItemCalculateCoordinatesSharedByStartPoint.Text = Localization.GetString("menuItemSharedByStartPoint");
            this.menuItemCalculateCoordinatesSharedByStartPoint.Click += new System.EventHandler(this.menuItemCalculateCoordinatesSharedByStartPoint_Click);


            this.menuItemCalculateCoordinatesSharedByMiddlePoint = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCalculateCoordinatesSharedByMiddlePoint.Name = "menuItemSharedByMiddlePoint";
            this.menuItemCalculateCoordinatesSharedByMiddlePoint.Size = new System.Drawing.Size(203, 22);
            this.menuItemCalculateCoordinatesSharedByMiddlePoint.Text = Localization.GetString("menuItemSharedByMiddlePoint");
            this.menuItemCalculateCoordinatesSharedByMiddlePoint.Click += new System.EventHandler(this.menuItemCalculateCoordinatesSharedByMiddlePoint_Click);


            this.menuItemCalculateCoordinatesSharedByEndPoint = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCalculateCoordinatesSharedByEndPoint.Name = "menuItemSharedByEndPoint";
            this.menuItemCalculateCoordinatesSharedByEndPoint.Size = new System.Drawing.Size(203, 22);
            this.menuItemCalculateCoordinatesSharedByEndPoint.Text = Localization.GetString("menuItemSharedByEndPoint");
            this.menuItemCalculateCoordinatesSharedByEndPoint.Click += new System.EventHandler(this.menuItemCalculateCoordinatesSharedByEndPoint_Click);


            this.menuItemCalculateCoordinatesProjectByStartPoint = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCalculateCoordinatesProjectByStartPoint.Name = "menuItemProjectByStartPoint";
            this.menuItemCalculateCoordinatesProjectByStartPoint.Size = new System.Drawing.Size(203, 22);
            this.menuItemCalculateCoordinatesProjectByStartPoint.Text = Localization.GetString("menuItemProjectByStartPoint");
            this.menuItemCalculateCoordinatesProjectByStartPoint.Click += new System.EventHandler(this.menuItemCalculateCoordinatesProjectByStartPoint_Click);


            this.menuItemCalculateCoordinatesProjectByMiddlePoint = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCalculateCoordinatesProjectByMiddlePoint.Name = "menuItemProjectByMiddlePoint";
            this.menuItemCalculateCoordinatesProjectByMiddlePoint.Size = new System.Drawing.Size(203, 22);
            this.menuItemCalculateCoordinatesProjectByMiddlePoint.Text = Localization.GetString("menuItemProjectByMiddlePoint");
            this.menuItemCalculateCoordinatesProjectByMiddlePoint.Click += new System.EventHandler(this.menuItemCalculateCoordinatesProjectByMiddlePoint_Click);


            this.menuItemCalculateCoordinatesProjectByEndPoint = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCalculateCoordinatesProjectByEndPoint.Name = "menuItemProjectByEndPoint";
            this.menuItemCalculateCoordinatesProjectByEndPoint.Size = new System.Drawing.Size(203, 22);
            this.menuItemCalculateCoordinatesProjectByEndPoint.Text = Localization.GetString("menuItemProjectByEndPoint");
            this.menuItemCalculateCoordinatesProjectByEndPoint.Click += new System.EventHandler(this.menuItemCalculateCoordinatesProjectByEndPoint_Click);

            this.menuItemCalculateCoordinates = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCalculateCoordinates.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.menuItemCalculateCoordinatesSharedByStartPoint,
                this.menuItemCalculateCoordinatesSharedByMiddlePoint,
                this.menuItemCalculateCoordinatesSharedByEndPoint,
                this.menuItemCalculateCoordinatesProjectByStartPoint,
                this.menuItemCalculateCoordinatesProjectByMiddlePoint,
                this.menuItemCalculateCoordinatesProjectByEndPoint

            });
            this.menuItemCalculateCoordinates.Name = "menuItemCalculateCoordinates";
            this.menuItemCalculateCoordinates.Size = new System.Drawing.Size(203, 22);
            this.menuItemCalculateCoordinates.Text = Localization.GetString("menuItemCalculateCoordinates");
            this.GridContextMenu.Items.Insert(index, this.menuItemCalculateCoordinates);
        }

        /// <summary>
        /// The children are created project first but listed shared first in the sub-menu, because
        /// AddRange order decides the display order.
        /// </summary>
        private void InitalizeCalculateElevationsMenuItem(int index)
        {
            this.menuItemCalculateElevationsProjectTop = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCalculateElevationsProjectTop.Name = "menuItemCalculateElevationsProjectTop";
            this.menuItemCalculateElevationsProjectTop.Size = new System.Drawing.Size(203, 22);
            this.menuItemCalculateElevationsProjectTop.Text = Localization.GetString("menuItemCalculateElevationsProjectTop");
            this.menuItemCalculateElevationsProjectTop.Click += new System.EventHandler(this.menuItemCalculateElevationsProjectTop_Click);


            this.menuItemCalculateElevationsProjectBottom = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCalculateElevationsProjectBottom.Name = "menuItemCalculateElevationsProjectBottom";
            this.menuItemCalculateElevationsProjectBottom.Size = new System.Drawing.Size(203, 22);
            this.menuItemCalculateElevationsProjectBottom.Text = Localization.GetString("menuItemCalculateElevationsProjectBottom");
            this.menuItemCalculateElevationsProjectBottom.Click += new System.EventHandler(this.menuItemCalculateElevationsProjectBottom_Click);


            this.menuItemCalculateElevationsSharedTop = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCalculateElevationsSharedTop.Name = "menuItemCalculateElevationsSharedTop";
            this.menuItemCalculateElevationsSharedTop.Size = new System.Drawing.Size(203, 22);
            this.menuItemCalculateElevationsSharedTop.Text = Localization.GetString("menuItemCalculateElevationsSharedTop");
            this.menuItemCalculateElevationsSharedTop.Click += new System.EventHandler(this.menuItemCalculateElevationsSharedTop_Click);


            this.menuItemCalculateElevationsSharedBottom = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCalculateElevationsSharedBottom.Name = "menuItemCalculateElevationsSharedBottom";
            this.menuItemCalculateElevationsSharedBottom.Size = new System.Drawing.Size(203, 22);
            this.menuItemCalculateElevationsSharedBottom.Text = Localization.GetString("menuItemCalculateElevationsSharedBottom");
            this.menuItemCalculateElevationsSharedBottom.Click += new System.EventHandler(this.menuItemCalculateElevationsSharedBottom_Click);




            this.menuItemCalculateElevations = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCalculateElevations.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.menuItemCalculateElevationsSharedTop,
                this.menuItemCalculateElevationsSharedBottom,
                this.menuItemCalculateElevationsProjectTop,
                this.menuItemCalculateElevationsProjectBottom

            });
            this.menuItemCalculateElevations.Name = "menuItemCalculateElevations";
            this.menuItemCalculateElevations.Size = new System.Drawing.Size(203, 22);
            this.menuItemCalculateElevations.Text = Localization.GetString("menuItemCalculateElevations");
            this.GridContextMenu.Items.Insert(index, this.menuItemCalculateElevations);
        }

        #endregion Calculate Coordinates

        #region Explode Wall

        /// <summary>
        /// Explodes the selected elements through CommandRunner. It then reloads the browser with
        /// every non-type wall from each document DocumentManager returns, and rebuilds the table.
        /// Afterwards the browser lists walls only, whatever it showed before.
        /// </summary>
        private void menuItemExplodeWall_Click(object sender, EventArgs e)
        {
            CommandRunner runner = new CommandRunner(this._commandData);
            List<Element> elements = _elementBrowser.GetSelectedElements();

            runner.Explode(elements);

            List<ElementInfoCS> elements2Show = new List<ElementInfoCS>();
    
            List<Autodesk.Revit.DB.Document> documents =  DocumentManager.GetAllDocuments(this._commandData.Application.ActiveUIDocument.Document);
            foreach (Autodesk.Revit.DB.Document document in documents)
            {
                var collector = new FilteredElementCollector(document);

                foreach (var wall in collector.OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType())
                {
                    ElementInfoCS ehid = new ElementInfoCS(wall, true);
                    // Documents are matched by PathName. Walls from a document whose path differs
                    // from the active one are marked read-only.
                    if (this._commandData.Application.ActiveUIDocument.Document.PathName != document.PathName)
                    {
                        ehid.ReadOnly = true;
                    }

                    elements2Show.Add(ehid);
                }
            }

             this._elementBrowser.SetAllElememts(elements2Show);
             this._elementBrowser.RefreshDataHEAVY(true);
        }
        #endregion Explode Wall

        #region CopyHostElementMark

        /// <summary>
        /// Copies host marks into a String parameter. After the helper and the optional rename, an
        /// empty list falls back to the selected elements of the category, and a one-element list
        /// widens to the whole category. The browser is updated only when the copy reports success.
        /// </summary>
        private void menuItemCopyHostElementMark_Click(object sender, EventArgs e)
        {
         
            string writableTextParameter = null;
            List<Element> elements2Copy = null;
            System.Windows.Forms.DataGridView dataGrid = this._elementBrowser.bidBrowser.DataGridView;
            bool needParamterRename = false;
            Category category = null;
            if (PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands.CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out needParamterRename, ref category, ref writableTextParameter, ref elements2Copy, ref dataGrid, this._commandData.Application.ActiveUIDocument.Document, StorageType.String))
            {
                if (needParamterRename)
                    writableTextParameter = InstaceTextParametersGetter.GetParameter(this._commandData.Application.ActiveUIDocument.Document, category, "", global::Autodesk.Revit.DB.ParameterType.Text, "");

                if (string.IsNullOrWhiteSpace(writableTextParameter)) return;

                // Example: with no qualifying element the list is empty, so the category's
                // selected elements are taken. If that gives exactly one, the next test widens it
                // again to every element of the category.
                if (elements2Copy.Count == 0)
                {
                    

                    elements2Copy = _elementBrowser.GetSelectedElementsCategory(category.Id.IntegerValue);
                }
                if (elements2Copy.Count == 1)
                {
                   
                    elements2Copy = _elementBrowser.GetAllElementsAsElementsForCategory(category.Id.IntegerValue);
                }


                if (PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands.CopyHostElementMarkCommand.CopyHostElementMark(writableTextParameter, elements2Copy))
                {
                    _elementBrowser.AddToAllParametersIfNeeded(writableTextParameter, elements2Copy);
                    _elementBrowser.AddToSelectedParameters(writableTextParameter);
                    _elementBrowser.RefreshDataLIGHT( writableTextParameter);
                }
            }
        }
        #endregion CopyHostElementMark

        #region Calculating method for shared coordinates

        /// <summary>
        /// Shows or hides the coordinate parent and its six children together.
        /// </summary>
        private void SetRecalculateSharedCoordinatesMenu(bool visible)
        {
            menuItemCalculateCoordinates.Visible = visible;


            menuItemCalculateCoordinatesSharedByStartPoint.Visible = visible;

            menuItemCalculateCoordinatesSharedByMiddlePoint.Visible = visible;
            menuItemCalculateCoordinatesSharedByEndPoint.Visible = visible;
            menuItemCalculateCoordinatesProjectByStartPoint.Visible = visible;
            menuItemCalculateCoordinatesProjectByMiddlePoint.Visible = visible;
            menuItemCalculateCoordinatesProjectByEndPoint.Visible = visible;
        }

        #endregion Calculating method for shared coordinates

        #region Calculate Elevations

        /// <summary>
        /// Shows or hides the elevation parent and its four children together.
        /// </summary>
        private void SetCalculateElevationsMenu(bool visible)
        {
            this.menuItemCalculateElevations.Visible = visible;
            this.menuItemCalculateElevationsProjectTop.Visible = visible;
            this.menuItemCalculateElevationsProjectBottom.Visible = visible;
            this.menuItemCalculateElevationsSharedTop.Visible = visible;
            this.menuItemCalculateElevationsSharedBottom.Visible = visible;
        }

        private void menuItemCalculateElevationsProjectTop_Click(object sender, EventArgs e)
        {
            RecalculateElevations("PT");
        }

        private void menuItemCalculateElevationsProjectBottom_Click(object sender, EventArgs e)
        {
            RecalculateElevations("PB");
        }

        /// <summary>
        /// code selects the elevation variant and is passed unchanged to CalculateElevationss.
        /// Unlike the string-based commands, the helper here is asked for a Length parameter, and a
        /// rename looks up a Length parameter of the category.
        /// </summary>
        private void RecalculateElevations(string code)
        {
            string writableTextParameter = null;
            List<Element> elementsToUpdate = null;
            System.Windows.Forms.DataGridView dataGrid = this._elementBrowser.bidBrowser.DataGridView;
            bool needParamterRename = false;
            Category category = null;
            if (PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands.CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out needParamterRename, ref category, ref writableTextParameter, ref elementsToUpdate, ref dataGrid, this._commandData.Application.ActiveUIDocument.Document, global::Autodesk.Revit.DB.ParameterType.Length))
            {
                if (needParamterRename)
                    writableTextParameter = InstaceTextParametersGetter.GetParameter(this._commandData.Application.ActiveUIDocument.Document, category, "", global::Autodesk.Revit.DB.ParameterType.Length, "");

                if (string.IsNullOrWhiteSpace(writableTextParameter)) return;

                // An empty list falls back to the category's selected elements, and a single
                // element widens to the whole category, as in the host-mark copy.
                if (elementsToUpdate.Count == 0)
                {
                    elementsToUpdate = _elementBrowser.GetSelectedElementsCategory(category.Id.IntegerValue);
                }
                if (elementsToUpdate.Count == 1)
                {
                    elementsToUpdate = _elementBrowser.GetAllElementsAsElementsForCategory(category.Id.IntegerValue);
                }

                // Results are written by CalculateElevationss. The browser update below runs
                // without checking a result.
                CalculateElevations.CalculateElevationss(code, elementsToUpdate, writableTextParameter, this._commandData);

                this._elementBrowser.AddToAllParametersIfNeeded(writableTextParameter, elementsToUpdate);
                this._elementBrowser.AddToSelectedParameters(writableTextParameter);
                this._elementBrowser.RefreshDataLIGHT( writableTextParameter);
            }
        }

        private void menuItemCalculateElevationsSharedTop_Click(object sender, EventArgs e)
        {
            RecalculateElevations("T");
        }

        private void menuItemCalculateElevationsSharedBottom_Click(object sender, EventArgs e)
        {
            RecalculateElevations("B");
        }

        #endregion Calculate Elevations

        #region Calculate Coordinates Menu items

        private void menuItemCalculateCoordinatesSharedByStartPoint_Click(object sender, EventArgs e)
        {
            CalculateCoordinates(PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype.SharedStartPoint);
        }

        private void menuItemCalculateCoordinatesSharedByMiddlePoint_Click(object sender, EventArgs e)
        {
            CalculateCoordinates(PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype.SharedMiddlePoint);
        }

        private void menuItemCalculateCoordinatesSharedByEndPoint_Click(object sender, EventArgs e)
        {
            CalculateCoordinates(PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype.SharedEndPoint);
        }

        private void menuItemCalculateCoordinatesProjectByStartPoint_Click(object sender, EventArgs e)
        {
            CalculateCoordinates(PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype.ProjectStartPoint);
        }

        private void menuItemCalculateCoordinatesProjectByMiddlePoint_Click(object sender, EventArgs e)
        {
            CalculateCoordinates(PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype.ProjectMiddlePoint);
        }

        private void menuItemCalculateCoordinatesProjectByEndPoint_Click(object sender, EventArgs e)
        {
            CalculateCoordinates(PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype.ProjectEndPoint);
        }

        #endregion Calculate Coordinates Menu items

        #region SetFramingLocationMark

        //Handles  Start, Location and End location marks calculations
        private void menuItemSetFramingLocationMarkStart_Click(object sender, EventArgs e)
        {
            // The three framing-mark handlers differ only in the LocationMarkType value they pass.
            SetFramingLocationMarkClick(PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands.StructuralFramingGrids.LocationMarkType.StartLocationMark);
        }

        private void menuItemSetFramingLocationMark_Click(object sender, EventArgs e)
        {
            SetFramingLocationMarkClick(PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands.StructuralFramingGrids.LocationMarkType.LocationMark);
        }

        private void menuItemSetFramingLocationMarkEnd_Click(object sender, EventArgs e)
        {
            SetFramingLocationMarkClick(PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands.StructuralFramingGrids.LocationMarkType.EndLocationMark);
        }

        /// <summary>
        /// Shared body of the three framing-mark items. It uses the same String parameter lookup,
        /// rename and widening as the host-mark copy, and then StructuralFramingGrids writes the
        /// marks of the chosen type.
        /// </summary>
        private void SetFramingLocationMarkClick(PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands.StructuralFramingGrids.LocationMarkType locationMarkType)
        {
            string writableTextParameter = null;
            List<Element> elementsToUpdate = null;
            System.Windows.Forms.DataGridView dataGrid = this._elementBrowser.bidBrowser.DataGridView;
            bool needParamterRename = false;
            Category category = null;
            if (PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands.CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out needParamterRename, ref category, ref writableTextParameter, ref elementsToUpdate, ref dataGrid, this._commandData.Application.ActiveUIDocument.Document, StorageType.String))
            {
                if (needParamterRename)
                {
                    writableTextParameter = InstaceTextParametersGetter.GetParameter(this._commandData.Application.ActiveUIDocument.Document, category, "", global::Autodesk.Revit.DB.ParameterType.Text, "");
                }

                if (string.IsNullOrWhiteSpace(writableTextParameter)) return;

                if (elementsToUpdate.Count == 0)
                {
                   

                    elementsToUpdate = _elementBrowser.GetSelectedElementsCategory(category.Id.IntegerValue);
                }
                if (elementsToUpdate.Count == 1)
                {
                   
                    elementsToUpdate = _elementBrowser.GetAllElementsAsElementsForCategory(category.Id.IntegerValue);
                }

                PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands.StructuralFramingGrids setFramignLocationMark = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands.StructuralFramingGrids(this._commandData);
                setFramignLocationMark.SetLocationMarks(elementsToUpdate, writableTextParameter, locationMarkType);

                this._elementBrowser.AddToAllParametersIfNeeded(writableTextParameter, elementsToUpdate);
                this._elementBrowser.AddToSelectedParameters(writableTextParameter);
                this._elementBrowser.RefreshDataLIGHT(writableTextParameter);
            }
        }

        #endregion SetFramingLocationMark

        #region CalculateCoordinates

        /// <summary>
        /// Writes a coordinate text for the chosen point and system into each element. Only
        /// elements whose target parameter exists with the Text parameter type are written; others
        /// are passed over without notice. Afterwards the shared-parameter routine runs on the
        /// active document with an empty definitions map, and then the browser is updated.
        /// </summary>
        private void CalculateCoordinates(PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype pointType)
        {
            string writableTextParameter = null;
            List<Element> elementsToUpdate = null;
            System.Windows.Forms.DataGridView dataGrid = this._elementBrowser.bidBrowser.DataGridView;
            bool needParamterRename = false;
            Category category = null;
            if (PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands.CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out needParamterRename, ref category, ref writableTextParameter, ref elementsToUpdate, ref dataGrid, this._commandData.Application.ActiveUIDocument.Document, StorageType.String))
            {
                if (needParamterRename)
                    writableTextParameter = InstaceTextParametersGetter.GetParameter(this._commandData.Application.ActiveUIDocument.Document, category, "", global::Autodesk.Revit.DB.ParameterType.Text, "");

                if (string.IsNullOrWhiteSpace(writableTextParameter)) return;

                if (elementsToUpdate.Count == 0)
                {
                    elementsToUpdate = _elementBrowser.GetSelectedElementsCategory(category.Id.IntegerValue);
                }
                if (elementsToUpdate.Count == 1)
                {
                    elementsToUpdate = _elementBrowser.GetAllElementsAsElementsForCategory(category.Id.IntegerValue);
                }

                //Save Calculated parameters in the model
                PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands.CalculateCoordinates calcCoordinates = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands.CalculateCoordinates(this._commandData, true);
                foreach (Element element in elementsToUpdate)
                {
                    Parameter p = element.get_Parameter(writableTextParameter);
                    // Example: a wall whose parameter of that name is Text gets the string from
                    // CalculateCoordinatess. An element whose parameter of that name has another
                    // type is not written.
                    if (p != null && p.Definition.ParameterType == global::Autodesk.Revit.DB.ParameterType.Text)
                    {
                        string CalculatedParameter = calcCoordinates.CalculateCoordinatess(element, pointType);
                        p.Set(CalculatedParameter);
                    }
                }

                Dictionary<string, SharedParameters.Definition> definitionsHid = new Dictionary<string, SharedParameters.Definition>();
                SharedParameters.CreateSharedParametersNew(this._commandData.Application.ActiveUIDocument.Document, InstaceTextParametersGetter.tools4RevitSharedFile, "", definitionsHid, false, true);

                this._elementBrowser.AddToAllParametersIfNeeded(writableTextParameter, elementsToUpdate);
                this._elementBrowser.AddToSelectedParameters(writableTextParameter);
                this._elementBrowser.RefreshDataLIGHT(writableTextParameter);
            }
        }

        #endregion CalculateCoordinates

        #region Replace methods
        //Replace Windows

        #region ReplaceWindow

        private void ReplaceWindowClick(object sender, EventArgs e)
        {
            // Opens the category browser to replace the selected windows. If all of them are
            // skylights, the family list is limited to families having the curtain panel host
            // category parameter, and OK runs the skylight replace. Otherwise those families are
            // excluded, OK runs the window replace and the type-name configuration button is
            // shown.
            List<Element> selectedElements = _elementBrowser.GetSelectedElements();
            List<int> selectedWindowIds = EPUtils.GetElementIds(selectedElements);
            ElementId selectedOriginalWindowCategoryId = new ElementId((int)BuiltInCategory.OST_Windows);
            System.Windows.Forms.Form form = new System.Windows.Forms.Form();
            PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms.CategoryBrowserForm formCategoryBrowser = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms.CategoryBrowserForm();
            if (PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms.CategoryBrowserController.isAllSelectedSkylights(selectedWindowIds, this._commandData) == true)   //if an selection only with skylights
            {
                PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms.CategoryBrowserController frmSkylightsBrowserController = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms.CategoryBrowserController();
                frmSkylightsBrowserController.Initialize(this._commandData, selectedOriginalWindowCategoryId, selectedWindowIds, form);
                formCategoryBrowser.buttonOkCallBack(new EventHandler(frmSkylightsBrowserController.replaceWithSkylightCall));
                formCategoryBrowser.cbKeepOldDimensionsCallBack(frmSkylightsBrowserController.cbKeepOldDimensionsCheckedChanged);
                formCategoryBrowser.Initialize(this._commandData, selectedOriginalWindowCategoryId, selectedWindowIds, form, frmSkylightsBrowserController);
                int breakLoadingCategoryPointAtNumber4Skylights = 4;
                formCategoryBrowser.IncludeOnlyCategoryFamilyHavingBuiltinParameter(selectedOriginalWindowCategoryId, BuiltInParameter.CURTAIN_WALL_SYSPANEL_HOST_CATEGORY_PARAM, StorageType.Integer, breakLoadingCategoryPointAtNumber4Skylights);
            }
            else  //Replace with windows
            {
                {
                    PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms.CategoryBrowserController frmWindowBrowserController = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms.CategoryBrowserController();
                    frmWindowBrowserController.Initialize(this._commandData, selectedOriginalWindowCategoryId, selectedWindowIds, form);
                    formCategoryBrowser.buttonOkCallBack(new EventHandler(frmWindowBrowserController.replaceWithWindowCall));
                    formCategoryBrowser.cbKeepOldDimensionsCallBack(frmWindowBrowserController.cbKeepOldDimensionsCheckedChanged);
                    formCategoryBrowser.Initialize(this._commandData, selectedOriginalWindowCategoryId, selectedWindowIds, form, frmWindowBrowserController);
                    formCategoryBrowser.buttonTypeNameConfigurationVisible(true);
                    int breakLoadingCategoryPointAtNumber4Skylights = 4;
                    formCategoryBrowser.ExcludeCategoryFamilyHavingBuiltinParameter(selectedOriginalWindowCategoryId, BuiltInParameter.CURTAIN_WALL_SYSPANEL_HOST_CATEGORY_PARAM, StorageType.Integer, breakLoadingCategoryPointAtNumber4Skylights);
                }
            }

            formCategoryBrowser.SetFormCaption(Localization.GetString("menuItemReplaceWindow"));
            formCategoryBrowser.ShowDialog();
        }

        /// <summary>
        /// False if any non-null element is outside the active document. When the first element is
        /// a window, the result is false for a mix of skylights and windows and true otherwise, and
        /// the categories of the rest are not checked. When it is not a window, the count loop
        /// cannot reach the full count, so false follows.
        /// </summary>
        public bool SetReplaceWindowVisible(List<Element> selectedElements, ExternalCommandData commandData)
        {
            int windowCt = 0;
            foreach (Element element in selectedElements)
            {
                if (element != null && DocumentManager.IsActiveUIDocument(commandData.Application, element.Document) == false)
                { return false; }
            }

            if (selectedElements[0].Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
            {
                List<int> selectedWindowIds = EPUtils.GetElementIds(selectedElements);
                if (PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms.CategoryBrowserController.isAtLeastOneSkylightAndOneWindow(selectedWindowIds, this._commandData))
                {
                    return false;
                }

                if (PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms.CategoryBrowserController.isAllSelectedSkylights(selectedWindowIds, this._commandData))
                {
                    return true;
                }

                return true;
            }

            foreach (Element element in selectedElements)
            {
                if (element.Category == null) return false;
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                {
                    windowCt++;
                }
            }

            if (windowCt == selectedElements.Count && windowCt != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only for a non-empty selection of doors that are all in the active document. An
        /// uncategorized element gives false. Three doors give doorCt 3, equal to Count, and true.
        /// </summary>
        public bool SetReplaceDoorVisible(List<Element> selectedElements, ExternalCommandData commandData)
        {
            int doorCt = 0;
            foreach (Element element in selectedElements)
            {
                if (DocumentManager.IsActiveUIDocument(commandData.Application, element.Document) == false)
                { return false; }

                if (element.Category == null) return false;
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                {
                    doorCt++;
                }
            }

            if (doorCt == selectedElements.Count && doorCt != 0)
            {
                return true;
            }

            return false;
        }
        #endregion ReplaceWindow


        #region Door Replace Methods

        /// <summary>
        /// Opens the category browser for the door category with the selected ids. The local named
        /// for windows holds the door category id. OK runs the controller's door replace, and the
        /// keep-old-dimensions check box is shown and wired to the controller.
        /// </summary>
        private void ReplaceDoorClick(object sender, EventArgs e)
        {
            List<Element> selectedElements = _elementBrowser.GetSelectedElements();
            List<int> selectedDoorIds = EPUtils.GetElementIds(selectedElements);
            ElementId selectedOriginaWindowCategoryId = new ElementId((int)BuiltInCategory.OST_Doors);
            System.Windows.Forms.Form form2Close = new System.Windows.Forms.Form();
            PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms.CategoryBrowserController frmBrowserController = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms.CategoryBrowserController();
            frmBrowserController.Initialize(this._commandData, selectedOriginaWindowCategoryId, selectedDoorIds, form2Close);
            PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms.CategoryBrowserForm frmBrowser = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms.CategoryBrowserForm();

            frmBrowser.buttonOkCallBack(new EventHandler(frmBrowserController.replaceWithDoorCall));
            frmBrowser.cbKeepOldDimensionsCallBack(frmBrowserController.cbKeepOldDimensionsCheckedChanged);
            frmBrowser.Initialize(this._commandData, selectedOriginaWindowCategoryId, selectedDoorIds, form2Close, frmBrowserController);
            frmBrowser.ShowKeepOldDimensionsCheckBox(true);
            frmBrowser.buttonTypeNameConfigurationVisible(true);
            frmBrowser.SetFormCaption(Localization.GetString("menuItemReplaceDoor"));
            frmBrowser.ShowDialog();
        }
        #endregion Door Replace Methods

        #region Curtain Wall Replace Methods
        /// <summary>
        /// Replaces the selected curtain walls with windows. The category browser offers
        /// window-category families, excluding those with the curtain panel host category parameter
        /// as in the window case, and OK runs replaceCurtainWallWithWindowCall.
        /// </summary>
        private void ReplaceCurtainWallClick(object sender, EventArgs e)
        {
            List<Element> selectedElements = _elementBrowser.GetSelectedElements();
            List<int> selectedCurtainWallIds = EPUtils.GetElementIds(selectedElements);
            ElementId selectedOriginaWindowCategoryId = new ElementId((int)BuiltInCategory.OST_Windows);
            System.Windows.Forms.Form form2Close = new System.Windows.Forms.Form();
            PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms.CategoryBrowserController frmCurtainWallBrowserController = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms.CategoryBrowserController();
            frmCurtainWallBrowserController.Initialize(this._commandData, selectedOriginaWindowCategoryId, selectedCurtainWallIds, form2Close);

            PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms.CategoryBrowserForm formCategoryBrowser = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms.CategoryBrowserForm();
            formCategoryBrowser.buttonOkCallBack(new EventHandler(frmCurtainWallBrowserController.replaceCurtainWallWithWindowCall));
            formCategoryBrowser.cbKeepOldDimensionsCallBack(frmCurtainWallBrowserController.cbKeepOldDimensionsCheckedChanged);
            formCategoryBrowser.Initialize(this._commandData, selectedOriginaWindowCategoryId, selectedCurtainWallIds, form2Close, frmCurtainWallBrowserController);
            int breakLoadingCategoryPointAtNumber4Skylights = 4;
            formCategoryBrowser.ExcludeCategoryFamilyHavingBuiltinParameter(selectedOriginaWindowCategoryId, BuiltInParameter.CURTAIN_WALL_SYSPANEL_HOST_CATEGORY_PARAM, StorageType.Integer, breakLoadingCategoryPointAtNumber4Skylights);
            formCategoryBrowser.ShowKeepOldDimensionsCheckBox(true);
            formCategoryBrowser.buttonTypeNameConfigurationVisible(true);
            formCategoryBrowser.SetFormCaption(Localization.GetString("menuItemReplaceCurtainWallWithWindow"));
            formCategoryBrowser.ShowDialog();
        }
        #endregion Curtain Wall Replace Methods 
        #endregion Replace methods

    }

    #endregion Methods
}
