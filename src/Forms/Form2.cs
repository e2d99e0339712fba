/*
 * A category browser dialog lets the user pick a family type, and OK replaces each selected wall
 * with an instance of that type hosted in a nearby wall. After construction, Initialize must
 * receive the command data, the selected wall ids and the parent form; the browser callbacks it
 * registers are what enable OK. replaceWithWindows first gathers insertion data for every wall. It
 * then runs one transaction per wall to find or create a matching type, delete the wall and place
 * the instance. Closing saves position, size and splitter distance in static fields, and
 * SetPosition restores them for the next instance.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms
{
    public class Form2 : System.Windows.Forms.Form
    {
        #region Controls

        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private Button button1;
        internal System.Windows.Forms.Panel topPanel;

        private CategoryBrowserControl1 catBrowser;

        #endregion

        #region internal TableLayoutPanel tableLayoutPanel3

        private TableLayoutPanel tableLayoutPanel3;

        #endregion

        #region internal TableLayoutPanel tableLayoutPanel4

        private TableLayoutPanel tableLayoutPanel4;
        private Button buttonOK;

        #endregion

        private IContainer components;
        internal System.Windows.Forms.Panel panel2;

        /// <summary>
        /// Static, so the placement of the last closed dialog carries over to the next instance;
        /// SetPosition reads 0 as "nothing stored yet".
        /// </summary>
        private static int locationX = 0;
        private static int locationY;

        private static int formHeight;
        private static int formWidth;

        private static int splitterDistance;
        private ExternalCommandData _commandData;
        /// <summary>
        /// Set by either browser callback and passed to replaceWithWindows when OK is clicked.
        /// </summary>
        private ElementId selectedElementId;
        /// <summary>
        /// Closed together with this dialog once the replacement is done.
        /// </summary>
        private System.Windows.Forms.Form _BIDForm;
        /// <summary>
        /// Integer ids of the walls to replace; replaceWithWindows casts each element to Wall.
        /// </summary>
        private List<int> _selectedElementsIds;

        #region Dispose

        /// <summary xml:space="preserve">
        ///   Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        ///   true if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        #endregion


        /// <summary>
        /// OK starts disabled here, and the FormClosing handler that saves the dialog geometry is
        /// wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.catBrowser = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.CategoryBrowserControl1();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonOK = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.SuspendLayout();
            //
            // tableLayoutPanel3
            //
            this.tableLayoutPanel3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Controls.Add(this.catBrowser, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel4, 0, 1);
            this.tableLayoutPanel3.Location = new System.Drawing.Point(10, 33);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 2;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.Size = new System.Drawing.Size(467, 348);
            this.tableLayoutPanel3.TabIndex = 1;
            //
            // catBrowser
            //
            this.catBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.catBrowser.Location = new System.Drawing.Point(3, 3);
            this.catBrowser.Name = "catBrowser";
            this.catBrowser.ShowAllFamilySymbols = false;
            this.catBrowser.Size = new System.Drawing.Size(461, 303);
            this.catBrowser.TabIndex = 0;
            //
            // tableLayoutPanel4
            //
            this.tableLayoutPanel4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel4.ColumnCount = 1;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel4.Controls.Add(this.buttonOK, 0, 0);
            this.tableLayoutPanel4.Location = new System.Drawing.Point(384, 312);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 1;
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel4.Size = new System.Drawing.Size(80, 33);
            this.tableLayoutPanel4.TabIndex = 1;
            //
            // buttonOK
            //
            this.buttonOK.Enabled = false;
            this.buttonOK.Location = new System.Drawing.Point(3, 3);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "Ok";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.okButton_Click);
            //
            // panel2
            //
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(483, 29);
            this.panel2.TabIndex = 41;
            //
            // Form2
            //
            this.ClientSize = new System.Drawing.Size(483, 395);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.tableLayoutPanel3);
            this.Name = "Form2";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Category Browser";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form2_FormClosing);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.ResumeLayout(false);

        }


        public Form2()
        {
            // The browser has controls but no data until Initialize is called.
            InitializeComponent();
        }


        public void Initialize(ExternalCommandData commandData, ElementId categoryId, List<int> selectedElementsIds, System.Windows.Forms.Form parentForm)
        {
            // Runs before catBrowser.Init, so a stored splitter distance is applied before the
            // browser is loaded.
            SetPosition();
            _commandData = commandData;
            _BIDForm = parentForm;
            _selectedElementsIds = selectedElementsIds;
            catBrowser.Init(commandData, categoryId, selectedElementsIds, false);
            catBrowser.selectedItemChangedCallBack(itemSelected);

            catBrowser.treeAfterSelectCallBack(treeAfterSelect);
        }

        /// <summary>
        /// Enables OK only when exactly one list item is selected, and reads that item's Tag as an
        /// ElementId. Clearing the selection does not disable OK again.
        /// </summary>
        private void itemSelected(object sender, EventArgs e)
        {
            ListView lv = (ListView)sender;

            if (lv.SelectedItems.Count == 1)
            {
                selectedElementId = (ElementId)lv.SelectedItems[0].Tag;
                buttonOK.Enabled = true;
            }
        }

        /// <summary>
        /// Disables OK first, then enables it again only if the node's type id refers to a
        /// FamilySymbol. Any other node, or a node with no type id, leaves OK disabled. The node
        /// Tag must be a TreeNodeTagInfo.
        /// </summary>
        private void treeAfterSelect(object sender, EventArgs e)
        {
            buttonOK.Enabled = false;
            TreeView tv = (TreeView)sender;
            TreeNode typeNode = tv.SelectedNode;
            TreeNodeTagInfo tagInfo = (TreeNodeTagInfo)typeNode.Tag;
            ElementId typeId = tagInfo.TypeId;
            if (typeId != null)
            {
                Element elem = _commandData.Application.ActiveUIDocument.Document.get_Element(typeId);
                if (elem is FamilySymbol)
                {
                    selectedElementId = typeId;
                    buttonOK.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Works in two passes: it collects insertion data for all walls, then changes the model
        /// wall by wall, and finally closes both forms.
        /// </summary>
        private void replaceWithWindows(ElementId windowId)
        {
            Document doc = _commandData.Application.ActiveUIDocument.Document;
            Autodesk.Revit.ApplicationServices.Application app = doc.Application;
            UIDocument uidoc = new UIDocument(doc);

            List<ElementInsertionInfo> elemInsInfoList = new List<ElementInsertionInfo>();

            foreach (int current in _selectedElementsIds)
            {
                Element elem = _commandData.Application.ActiveUIDocument.Document.get_Element(new ElementId(current));
                Wall wall = (Wall)elem;
                // The display strings have their last '.' and what follows removed to build a type
                // name such as "1200 x 1500"; a string with no '.' is taken whole.
                string length = wall.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsValueString();
                string height = wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsValueString();
                // Numeric values in internal units, used later to size the type and to raise the
                // insertion point.
                double Length = (double)ElementInfoCS.GetParameterValue(wall, BuiltInParameter.CURVE_ELEM_LENGTH);
                double Height = (double)ElementInfoCS.GetParameterValue(wall, BuiltInParameter.WALL_USER_HEIGHT_PARAM);
                double height1 = (double)ElementInfoCS.GetParameterValue(wall, BuiltInParameter.WALL_BASE_OFFSET);

                int lastLength = length.LastIndexOf('.');
                int lastHeight = height.LastIndexOf('.');
                string name = (lastLength < 0 ? length : length.Substring(0, lastLength)) + " x " + (lastHeight < 0 ? height : height.Substring(0, lastHeight));
                LocationCurve LocationCurve = wall.Location as LocationCurve;
                Line wallLine = LocationCurve.Curve as Line;
                XYZ middle = MyGeometry.GetMiddlePointOfCurve(wallLine);
                // The midpoint of the straight location line, raised by the wall's base offset.
                XYZ insertionPoint = new XYZ(middle.X, middle.Y, middle.Z + height1);

                BoundingBoxXYZ box = wall.get_BoundingBox(doc.ActiveView);

                Outline outline = new Outline(box.Min, box.Max);
                BoundingBoxIntersectsFilter bbIntersectsFilter = new BoundingBoxIntersectsFilter(outline);
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                // Finds walls near this piece through its bounding box in the active view. The
                // first non-curtain wall among them that is not being replaced becomes the host.
                IList<Element> walls = collector.WherePasses(bbIntersectsFilter).OfCategory(BuiltInCategory.OST_Walls).ToElements();

                XYZ intersectionPoint = null;
                XYZ endPoint2 = null;

                // Starts as a copy of the insertion point and is then pushed 10 units along the
                // host's orientation to give a probe line.
                endPoint2 = new XYZ(insertionPoint.X, insertionPoint.Y, insertionPoint.Z);
                ElementInsertionInfo elemIns = new ElementInsertionInfo();
                // If no non-curtain wall is found, Host stays unset and this wall is left in
                // place.
                foreach (Element wallElem in walls)
                {
                    if (((Wall)wallElem).WallType.Kind != WallKind.Curtain && !_selectedElementsIds.Contains(wallElem.Id.IntegerValue))
                    {
                        XYZ normalize = ((Wall)wallElem).Orientation;

                        // Example: insertion point (0,0,3) and orientation (0,1,0) give endPoint2
                        // (0,10,3).
                        endPoint2 = endPoint2 + normalize * 10;

                        Line line = MyGeometry.MakeLineUnbound(ref app, app.Create.NewLine(insertionPoint, endPoint2, true));

                        List<Face> allSketchPlaneFaces = new List<Face>();
                        // The unbound probe line is tested against the host's faces. The first hit
                        // becomes the insertion point, and if there are no hits the raised
                        // midpoint is used.
                        List<XYZ> intersectionPoints = MyGeometry.FindIntersectionsMethod(line, wallElem, ref allSketchPlaneFaces, _commandData);
                        if (intersectionPoints.Count == 0)
                        {
                            intersectionPoint = insertionPoint;
                        }
                        else
                        {
                            intersectionPoint = intersectionPoints[0];
                        }
                        elemIns.Host = wallElem;
                        // Only the first qualifying wall is used as host.
                        break;
                    }
                }
                if (elemIns.Host == null)
                    continue;

                elemIns.Id = wall.Id;
                elemIns.Name = name;
                elemIns.Length = Length;
                elemIns.Heigth = Height;
                elemIns.BaseOffset = height1;
                elemIns.InsertionPoint = intersectionPoint;
                elemIns.TempLinePoint1 = insertionPoint;
                elemIns.TempLinePoint2 = endPoint2;
                elemInsInfoList.Add(elemIns);
            }

            // windowId must be a FamilySymbol; the types of its family are searched for a match.
            Element element = doc.get_Element(windowId);
            FamilySymbol windowFS = (FamilySymbol)element;
            Family windowFamily = windowFS.Family;

            foreach (ElementInsertionInfo elemIns in elemInsInfoList)
            {
                // Each wall gets its own transaction, named after the type name and wall id. The
                // failure preprocessor is attached and failures are cleared after a rollback.
                Transaction transaction = new Transaction(doc, elemIns.Name + " - " + elemIns.Id.ToString());
                FailureHandlingOptions failOpt = transaction.GetFailureHandlingOptions();
                failOpt.SetFailuresPreprocessor(new CantReplaceWarningSwallower());
                failOpt.SetClearAfterRollback(true);
                transaction.SetFailureHandlingOptions(failOpt);

                transaction.Start();

                FamilySymbol theSymbol = null;
                // An existing type is reused only if its name matches and its width and height are
                // within 0.0001 of the wall's length and height.
                foreach (FamilySymbol symbol in windowFamily.Symbols)
                {
                    if (symbol.Name == elemIns.Name)
                    {
                        double widthValue = (double)ElementInfoCS.GetParameterValue(symbol, BuiltInParameter.FAMILY_WIDTH_PARAM);
                        double heightValue = (double)ElementInfoCS.GetParameterValue(symbol, BuiltInParameter.FAMILY_HEIGHT_PARAM);
                        if (Math.Abs(widthValue - elemIns.Length) <= 0.0001 && Math.Abs(heightValue - elemIns.Heigth) <= 0.0001)
                        {
                            theSymbol = symbol;
                            break;
                        }
                    }
                }

                if (theSymbol == null)
                {
                    // Otherwise the chosen type is duplicated under the computed name and sized to
                    // the wall.
                    theSymbol = (FamilySymbol)windowFS.Duplicate(elemIns.Name);
                    ElementInfoCS.SetParameterValue(theSymbol, BuiltInParameter.FAMILY_HEIGHT_PARAM, elemIns.Heigth);
                    ElementInfoCS.SetParameterValue(theSymbol, BuiltInParameter.FAMILY_WIDTH_PARAM, elemIns.Length);
                }

                // A temporary model line along the probe line, deleted again before commit.
                ModelLine line = MyGeometry.DrawLine(doc, elemIns.TempLinePoint1, elemIns.TempLinePoint2);

                // The wall is removed, then the instance is placed at the insertion point, hosted
                // in the neighbouring wall and set on that wall's level.
                doc.Delete(elemIns.Id);
                doc.Delete(line);
                doc.Create.NewFamilyInstance(elemIns.InsertionPoint, theSymbol, elemIns.Host, elemIns.Host.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                transaction.Commit();
            }
            // Runs after every wall has been processed, and also closes the parent form.
            Close();
            _BIDForm.Close();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            replaceWithWindows(selectedElementId);
        }

        private void SetPosition()
        {
            // A dialog closed at X = 0 is treated like a first opening, which places it at
            // (100,100) with its designer size.
            if (locationX != 0)
            {
                Location = new System.Drawing.Point(locationX, locationY);
                this.Size = new System.Drawing.Size(formWidth, formHeight);
                catBrowser.setSplitterDistance(splitterDistance);
            }
            else
                Location = new System.Drawing.Point(100, 100);
        }

        private void Form2_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Saves the geometry into the static fields so the next Form2 opens in the same place
            // and size.
            locationX = this.Location.X;
            locationY = this.Location.Y;
            formHeight = this.Height;
            formWidth = this.Width;
            splitterDistance = catBrowser.getSplitterDistance();
        }
    }
}
