/*
 * Holds the settings for a grid layout bound to a wall and a space, and runs the dialog that edits
 * them. Values start from field defaults, then come from a placed family instance, the document's
 * display units, or the dialog. CreateRuleParameterSet turns them into named rows for
 * FormExtendedRuleParameters, and UpdateFromRuleParameters reads the rows back by the same names.
 * PromptUserToUpdateParameters loops on the dialog: a wall pick or view adjustment closes it,
 * changes the model and reopens it, while the Apply button pushes values to the grid in place
 * through buttonApply_Click. After each push, UpdateFromVirtualGrid copies the grid's recalculated
 * values back; the handler depends on the document and manager stored by
 * PromptUserToUpdateParameters, so that method must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.SelectionFilter;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms;
using Autodesk.Revit.UI.Events;
using System.Xml.Serialization;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations.RuleParameters;
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid
{
    /// <summary>
    /// Most settings are private fields exposed through pass-through properties, so XmlSerializer
    /// persists them by property name. The field initializers below are the values a new instance
    /// has until a wall, family instance or dialog overrides them.
    /// </summary>
    public class VirtualGridInfo
    {
        /// <summary>
        /// Public so the type is persisted, but CreateRuleParameterSet replaces it from the grid
        /// family symbol every time it runs.
        /// </summary>
        public VirtualGridType GridType
        {
            get { return gridType; }
            set { gridType = value; }
        }

        /// <summary>
        /// Revit's XYZ is kept out of the XML. Each getter and setter converts to and from the
        /// public Serialization.XYZ field declared below, which is what gets persisted. With the
        /// parameterless constructor, that field is null until a value is set, so it must be set
        /// before it is read.
        /// </summary>
        [XmlIgnore]
        public XYZ Origin 
        { 
            get { return origin.GetXYZ(); }
            set { origin = new Serialization.XYZ(value); }
        }
        [XmlIgnore]
        public XYZ XVec 
        { 
            get { return xVec.GetXYZ(); }
            set { xVec = new Serialization.XYZ(value); }
        }
        [XmlIgnore]
        public XYZ YVec 
        {
            get { return yVec.GetXYZ(); }
            set { yVec = new Serialization.XYZ(value); }
        }

        
        
        /// <summary>
        /// Static so buttonApply_Click, whose EventHandler signature carries no document, can reach
        /// the document given to the last PromptUserToUpdateParameters call; it is shared by every
        /// instance.
        /// </summary>
        [XmlIgnore]
        private static Document _docStatic;

        /// <summary>
        /// Set by PromptUserToUpdateParameters and used by buttonApply_Click to push values to the
        /// grid and read the results back.
        /// </summary>
        [XmlIgnore]
        private IVirtualGridManager vgManager;

        /// <summary>
        /// Filled by CreateRuleParameterSet from text parameters on the grid family symbol, and
        /// only when they hold non-blank text; otherwise the previous value stays.
        /// </summary>
        public string ThrowParameterName;
        public string CalculatedThrowParameterName;

        /// <summary>
        /// Persisted backing for XVec, YVec and Origin.
        /// </summary>
        public Serialization.XYZ xVec;
        public Serialization.XYZ yVec;
        public Serialization.XYZ origin;

        int x_Number_True;
        int y_Number_True;
        bool use_Predefined_Number = true;
        bool calculate_Array_Distance = false;
        bool orCU = false;
        double spacing = 13.123359580039999;// 4 m
        double _throw = 0;
        double diffuser_Elevation = 5.905511811018;
        double calculation_Elevation = 5.905511811018;
        double distances_Round_To = 0.1640419947505;
        double width = 39.37007874012;
        double length = 39.37007874012;

        double min_Distance_From_Wall = 0;
        double default_X = 0;
        double default_Y = 0;

        int number_X = 2;
        int number_Y = 2;

        double x_Start = 1.2;
        double x_End = 1.2;
        double y_Start = 1.2;
        double y_End = 1.2;

        double _offset = 1.5;

        bool reverse_X = false;
        bool reverse_Y = false;

        bool middle_X = false;
        bool middle_Y = false;

        /// <summary>
        /// CreateRuleParameterSet resets this to the same value for Return grids; the dialog reads
        /// it only for Supply grids.
        /// </summary>
        public double Air_Speed_in_Space =   0.6561679790033333;

        /// <summary>
        /// -1 means no wall is bound; otherwise it holds the wall's integer element id.
        /// </summary>
        int _wallId = -1;

        double _calculated_Throw = 0;

        /// <summary>
        /// Same as the values InitalizeDefaults sets for metric documents.
        /// </summary>
        double distance_X = 13.123359580039999;
        double distance_Y = 13.123359580039999;

        /// <summary>
        /// X_Number_True and Y_Number_True are filled only from the grid by UpdateFromVirtualGrid;
        /// no dialog row shows them.
        /// </summary>
        public int X_Number_True
        {
            get { return x_Number_True; }
            set { x_Number_True = value; }
        }

        public int Y_Number_True
        {
            get { return y_Number_True; }
            set { y_Number_True = value; }
        }
        public double X_Start
        {
            get { return x_Start; }
            set { x_Start = value; }
        }
        public double X_End
        {
            get { return x_End; }
            set { x_End = value; }
        }
        public double Y_Start
        {
            get { return y_Start; }
            set { y_Start = value; }
        }
        public double Y_End
        {
            get { return y_End; }
            set { y_End = value; }
        }

        /// <summary>
        /// Read from the family instance and copied back from the grid, but no dialog row edits it.
        /// </summary>
        public bool Use_Predefined_Number
        {
            get { return use_Predefined_Number; }
            set { use_Predefined_Number = value; }
        }
        public bool Calculate_Array_Distance
        {
            get { return calculate_Array_Distance; }
            set { calculate_Array_Distance = value; }
        }

        public bool OrCU
        {
            get { return orCU; }
            set { orCU = value; }
        }

        public double Spacing
        {
            get { return spacing; }
            set { spacing = value; }
        }

        public double Throw
        {
            get { return _throw; }
            set { _throw = value; }
        }

        public double Diffuser_Elevation
        {
            get { return diffuser_Elevation; }
            set { diffuser_Elevation = value; }
        }

        public double Calculation_Elevation
        {
            get { return calculation_Elevation; }
            set { calculation_Elevation = value; }
        }

        public double Distances_Round_To
        {
            get { return distances_Round_To; }
            set { distances_Round_To = value; }
        }

        public double Width
        {
            get { return width; }
            set { width = value; }
        }

        public double Length
        {
            get { return length; }
            set { length = value; }
        }

        public double Min_Distance_From_Wall
        {
            get { return min_Distance_From_Wall; }
            set { min_Distance_From_Wall = value; }
        }

        public double Default_X
        {
            get { return default_X; }
            set { default_X = value; }
        }

        public double Default_Y
        {
            get { return default_Y; }
            set { default_Y = value; }
        }



        public int Number_X
        {
            get { return number_X; }
            set { number_X = value; }
        }

        public int Number_Y
        {
            get { return number_Y; }
            set { number_Y = value; }
        }


        public double Offset
        {
            get { return _offset; }
            set { _offset = value; }
        }

        public double Calculated_Throw
        {
            get { return _calculated_Throw; }
            set { _calculated_Throw = value; }
        }

        public bool Middle_X
        {
            get { return middle_X; }
            set { middle_X = value; }
        }

        public bool Middle_Y
        {
            get { return middle_Y; }
            set { middle_Y = value; }
        }

        public bool Reverse_Y
        {
            get { return reverse_Y; }
            set { reverse_Y = value; }
        }

        public bool Reverse_X
        {
            get { return reverse_X; }
            set { reverse_X = value; }
        }

        public double Distance_Y
        {
            get { return distance_Y; }
            set { distance_Y = value; }
        }

        public double Distance_X
        {
            get { return distance_X; }
            set { distance_X = value; }
        }

        public int WallId
        {
            get { return _wallId; }
            set { _wallId = value; }
        }
        
        /// <summary>
        /// Parameterless constructor for XmlSerializer; origin, xVec and yVec stay null until set.
        /// </summary>
        public VirtualGridInfo()
        {
            
        }
        /// <summary>
        /// A null wall leaves WallId at -1 and skips the unit-based defaults. Otherwise the
        /// defaults follow the display units of the wall's document.
        /// </summary>
        public VirtualGridInfo(Wall wall)
        {
            if (wall != null)
            {
                WallId = wall.Id.IntegerValue;
                InitalizeDefaults(wall.Document);
                
            }
        }
        /// <summary>
        /// Runs the wall constructor first, then overwrites settings with the instance's parameter
        /// values. The family must define every named parameter: get_Parameter returns null for a
        /// missing one, and the AsDouble or AsInteger call after it then throws. AsDouble returns
        /// lengths in Revit internal units.
        /// </summary>
        public VirtualGridInfo(FamilyInstance specialGrid, Wall wall)
            :this(wall)
        {
            Throw = specialGrid.get_Parameter("Throw").AsDouble();
            Diffuser_Elevation = specialGrid.get_Parameter("Diffuser_Elevation").AsDouble();
            Calculation_Elevation = specialGrid.get_Parameter("Calculation_Elevation").AsDouble();
            Distances_Round_To = specialGrid.get_Parameter("Distances_Round_To").AsDouble() ;
            Width = specialGrid.get_Parameter("Width").AsDouble();
            Length = specialGrid.get_Parameter("Length").AsDouble();
            Min_Distance_From_Wall = specialGrid.get_Parameter("Min_Distance_From_Wall").AsDouble();
           
            Default_X = specialGrid.get_Parameter("Default_X").AsDouble();
            Default_Y = specialGrid.get_Parameter("Default_Y").AsDouble();
            Number_X = specialGrid.get_Parameter("Number_X").AsInteger();
            Number_Y = specialGrid.get_Parameter("Number_Y").AsInteger();
            // Yes/No parameters store 1 for true; any other integer reads as false.
            Use_Predefined_Number = specialGrid.get_Parameter("Use_Predefined_Number").AsInteger() == 1;
            Calculate_Array_Distance = specialGrid.get_Parameter("Calculate_Array_Distance").AsInteger() == 1;
           
            // Position and axes come from the placed instance: HandOrientation becomes the X axis
            // and FacingOrientation the Y axis.
            Origin  = Common.MyGeometry.GetLocationPointPoint(specialGrid);
            XVec = specialGrid.HandOrientation;
            YVec = specialGrid.FacingOrientation;
        }

        /// <summary>
        /// Only METRIC and IMPERIAL are handled; any other display unit system keeps the field
        /// initializers. Both branches zero Throw, and imperial sets both distances to 10 in
        /// internal units.
        /// </summary>
        private void InitalizeDefaults(Document doc)
        {
            if (doc != null)
            {
                if (doc.DisplayUnitSystem == DisplayUnit.METRIC)
                {
                    Throw = 0;
                    Distance_X = 13.123359580039999;
                    Distance_Y = 13.123359580039999;


                }

                if (doc.DisplayUnitSystem == DisplayUnit.IMPERIAL)
                {
                    Throw = 0;
                    Distance_X = 10;
                    Distance_Y = 10;
                }
            }
        }
        /// <summary>
        /// Starts as Return. This value decides which rows the dialog shows and which values
        /// UpdateFromRuleParameters and UpdateFromVirtualGrid read.
        /// </summary>
        private VirtualGridType gridType = VirtualGridType.Return;
       
        /// <summary>
        /// Returns true only when the dialog closes with OK and Apply was never pressed, after
        /// copying the form values here and assigning this object to the grid. Returns false when
        /// Apply already pushed the values. It also returns false when the user leaves with an exit
        /// code other than PickElement or AdjustView; cancel is true in that case.
        /// </summary>
        public bool PromptUserToUpdateParameters(Document doc, IVirtualGridManager vgManager,out bool cancel)
        {
            cancel = false;
            this.vgManager = vgManager;
            // Built before the loop so the first dialog shows the current values. The call also
            // sets gridType and the throw parameter names.
            Common.Serializations.RuleParameters.RuleParameterSet parameterSet_DefaultSet = CreateRuleParameterSet(doc,vgManager.VGrid._spatialElement, vgManager);

            string title = Ac.Mui.Localization.GetString("globalCaptionManageVirtualGrid");
           _docStatic = doc;
           FamilyInstance fiOrigin= null;
           // A temporary instance of the Planning_Origin symbol marks the grid origin while the
           // dialog is open. If the symbol or level is missing, or placement throws, fiOrigin
           // stays null and every later delete of it is skipped.
           FamilySymbol fsOrigin = SpecialGrid.GetSpecialGridFamilySymbol(doc, "Planning_Origin") as FamilySymbol;
           if (fsOrigin != null)
           {
               // The level comes from the grid's own origin field, not from this object's Origin.
               Level level = vgManager.VGrid.GetLevelFromSpace(vgManager.VGrid.origin);
               if (level != null)
               {
                   GlobalTransaction.StartTransaction();
                   try
                   {
                       // Placed on the level's plane reference at Origin, with XVec as the
                       // reference direction.
                       fiOrigin = doc.Create.NewFamilyInstance(level.PlaneReference, Origin, XVec, fsOrigin);
                       
                   }
                   catch { }
                   // Committed even when placement threw, so the transaction started above is
                   // always closed.
                   GlobalTransaction.CommitTransaction();
                   
               }

           }
            // The form checks entries through the manager's CheckRule by way of this delegate.
            Func<string, double, bool> checkRule = new Func<string, double, bool>(vgManager.CheckRule);
            Common.Serializations.RuleParameters.RuleParameterSet parameterSet = parameterSet_DefaultSet;
            
            bool exitLoop = false;
            // Each pass builds a new form from parameterSet. PickElement and AdjustView change the
            // model or view and then loop to reopen the dialog with updated rows.
            while (!exitLoop)
            {
                FormExtendedRuleParameters frm = new FormExtendedRuleParameters(parameterSet, title, false, doc, checkRule, GridType ,vgManager);
                
                // Subscribed on each new form, so Apply acts on the dialog instance currently
                // shown.
                frm.buttonApply.Click += new EventHandler(buttonApply_Click);
                
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    if (fiOrigin != null)
                    {
                       
                        // The marker is removed before the result is taken.
                        doc.Delete(fiOrigin);
                       
                    }

                    // applyPerformed is set by buttonApply_Click. If Apply ran, its values have
                    // already reached the grid and the method returns false.
                    if (!frm.applyPerformed)
                    {
                        frm.RefreshParameterSet();
                        Common.Serializations.RuleParameters.RuleParameterSet rezultParameters = frm.ParameterSet;


                        UpdateFromRuleParameters(doc, rezultParameters);
                        // Keeps the origin's plan position and moves its Z to the chosen
                        // elevation. For example, an origin at (10, 5, 0) with Diffuser_Elevation
                        // 8 becomes (10, 5, 8).
                        Origin = new XYZ(Origin.X, Origin.Y, Diffuser_Elevation);

                        // From here the grid uses this object as its settings.
                        vgManager.VGrid.GridInfo = this;
                        return true;

                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // Any close other than OK sets cancel. The exit code then tells whether the
                    // close was a pick or view request rather than a real cancel.
                    cancel = true;
                    switch (frm.ExitCode)
                    {
                        case Common.FormExitCodes.PickElement:
                            {
                                frm.ExitCode = Common.FormExitCodes.Undefined;
                                frm.DialogResult = DialogResult.OK;
                                ObjectType ot = ObjectType.Element;


                                
                                // The selection filter accepts walls only.
                                List<BuiltInCategory> bics = new List<BuiltInCategory>();
                                bics.Add(BuiltInCategory.OST_Walls);
                                
                                UIDocument _uidoc = new UIDocument(doc);

                                ISelectionFilter filter = new Common.SelectionFilter.ElementCategoryFilter(bics.ToArray(), false);

                                // The as cast yields null for anything that isn't a Wall. A null
                                // result skips the rebinding below, but the rows are still
                                // rebuilt.
                                Wall pickedObject = SelectionUtils.PromptUserToSelectInModel(_uidoc, ot, filter, Ac.Mui.Localization.GetString("messageSelectWall")) as Wall;
                                // Reads the form first, so edits typed before the pick are kept.
                                frm.RefreshParameterSet();
                                UpdateFromRuleParameters(doc, frm.ParameterSet);
                                if (pickedObject != null)
                                {
                                    GlobalTransaction.StartTransaction();
                                    try
                                    {
                                        // The old marker is removed because the origin moves with
                                        // the new wall.
                                        if (fiOrigin != null)
                                        {
                                            try
                                            {
                                                doc.Delete(fiOrigin);
                                            }
                                            catch{}

                                        }

                                        // The grid is rebound to the picked wall, and its
                                        // rectangle is recalculated from this object's settings
                                        // before the proxy is updated.
                                        vgManager.VGrid.Wall = pickedObject;
                                        WallId = pickedObject.Id.IntegerValue;
                                        vgManager.VGrid.CalculateBoundingRectangle(doc, this);


                                        Origin = new XYZ(Origin.X, Origin.Y, Diffuser_Elevation);


                                        // Pushes these settings to the grid. UpdateFromVirtualGrid
                                        // then copies the grid's recalculated values back, so the
                                        // rows rebuilt below show them.
                                        vgManager.UpdateVirtualGridProxy(this, vgManager.VGridID, vgManager.Binding, true);
                                        vgManager.CheckBinding(vgManager.Binding);
                                        UpdateFromVirtualGrid(vgManager.VGrid);




                                        // A new marker is placed at the updated origin by the same
                                        // steps as before the loop.
                                        if (fsOrigin != null)
                                        {
                                             Level level = vgManager.VGrid.GetLevelFromSpace(vgManager.VGrid.origin);
                                           if (level != null)
                                             {
                                                 GlobalTransaction.StartTransaction();
                                                 try
                                                 {
                                                     fiOrigin = doc.Create.NewFamilyInstance(level.PlaneReference, Origin, XVec, fsOrigin);

                                                 }
                                                 catch { }
                                                 GlobalTransaction.CommitTransaction();

                                             }
                                           
                                        }

                                    }
                                    catch { }
                                    // Committed whether or not the steps above threw.
                                    GlobalTransaction.CommitTransaction();
                                    new UIDocument(_docStatic).RefreshActiveView();


                                }

                                // Rebuilt from the updated state so the reopened dialog shows the
                                // new wall's results. When no wall was picked, the rows still
                                // reflect the form values read above.
                                parameterSet = CreateRuleParameterSet(doc,vgManager.VGrid._spatialElement,vgManager);
                                break;
                            }
                        case Common.FormExitCodes.AdjustView:
                            {
                                frm.ExitCode = Common.FormExitCodes.Undefined;
                                frm.DialogResult = DialogResult.OK;
                                // The user picks in the model to adjust the view. The form's
                                // current values carry over unchanged to the next pass.
                                Common.MyElement.PickOne(new UIDocument(doc));
                                frm.RefreshParameterSet();
                                parameterSet = frm.ParameterSet;
                                break;
                            }
                        default:
                            {
                                // Any other exit code is a real cancel: the loop ends, the marker
                                // is removed and false is returned.
                                exitLoop = true;
                                break;
                            }
                    }

                }

            }
            
            if (fiOrigin != null)
            {
                try
                {
                    doc.Delete(fiOrigin);
                    
                }
                catch { }
                
            }
            return false;
        }



        /// <summary>
        /// Create RuleParameterSet from init
        /// </summary>
        /// <returns></returns>
        public Common.Serializations.RuleParameters.RuleParameterSet CreateRuleParameterSet(Document doc,SpatialElement spatialElements,IVirtualGridManager vgManager)
        {
            // Re-derived on every call from the grid family symbol, so the same object can switch
            // between Return and Supply rows.
            gridType = VirtualGridTypeUtilities.GetGridType(vgManager.GridFs);
            if(gridType== VirtualGridType.Return)
            {
                // Return grids get no air speed row, so the value is reset to the default.
                Air_Speed_in_Space = 0.6561679790033333;
            }
            // Three spaces indent the captions under their separator rows.
            string pref = "   ";
            // The format follows the document's length rounding. GetFormat turns 2 decimal places
            // into {0:0.##}.
            string doubleFormat = GetFormat(Common.MyUnit.GetDispalyUnitRounding(UnitType.UT_Length,doc));
            Common.Serializations.RuleParameters.RuleParameterSet parameterSet_DefaultSet = new Common.Serializations.RuleParameters.RuleParameterSet();
            
            parameterSet_DefaultSet.CaptionWidth = 220;
            parameterSet_DefaultSet.ValueWidth = 90;

            parameterSet_DefaultSet.RuleParameters = new List<RuleParameter>();

            // Separator rows are read-only string rows with Separtator set and an empty value;
            // they group the rows below them.
            RuleParameter rulePsep1 = new RuleParameter();
            rulePsep1.Name = "separatorDiffuserDistributionArea";
            rulePsep1.Caption = Ac.Mui.Localization.GetString("globalCaptionDiffuserDistributionArea");
            rulePsep1.ValueString = "";
            rulePsep1.SetDataType(typeof(string));
            rulePsep1.ReadOnly = true;
            rulePsep1.Separtator = true;
            parameterSet_DefaultSet.RuleParameters.Add(rulePsep1);


            // Row Name strings are the keys UpdateFromRuleParameters uses to read values back, so
            // they must match exactly.
            parameterSet_DefaultSet.AddRuleParameter(doc, "Length", pref + Ac.Mui.Localization.GetString("globalCaptionLengthXDirection"), UnitType.UT_Length, Length, doubleFormat,false,false);
            parameterSet_DefaultSet.AddRuleParameter(doc, "Width", pref + Ac.Mui.Localization.GetString("globalCaptionWidthYDirection"), UnitType.UT_Length, Width, doubleFormat, false, false);

            // A button cell rather than a value; its ValueString is the button text.
            RuleParameter buttonPick = new RuleParameter();
            buttonPick.Name = "boundingWallPicker";
            buttonPick.Caption = pref + Ac.Mui.Localization.GetString("globalCaptionXBaseWall");
            buttonPick.ValueString = "Pick a Wall";
            buttonPick.SetDataType(typeof(DataGridViewButtonCell));
            parameterSet_DefaultSet.RuleParameters.Add(buttonPick);

            RuleParameter rulePsepSpace = new RuleParameter();
            rulePsepSpace.Name = "separatorAirSpeedInSpace";
            rulePsepSpace.Caption = Ac.Mui.Localization.GetString("SortMark_ParameterPrefix_Space");
            rulePsepSpace.ValueString = "";
            rulePsepSpace.SetDataType(typeof(string));
            rulePsepSpace.ReadOnly = true;
            rulePsepSpace.Separtator = true;
            parameterSet_DefaultSet.RuleParameters.Add(rulePsepSpace);

            RuleParameter spaceNameRule = new RuleParameter();
            spaceNameRule.Name = "spaceNameRule";
            spaceNameRule.Caption = pref + Ac.Mui.Localization.GetString("globalCaptionSpaceName");
            // Space name and number are read-only and stay empty when no spatial element is given.
            if (spatialElements != null)
            {
                spaceNameRule.ValueString = spatialElements.Name;
            }
            spaceNameRule.SetDataType(typeof(string));
            spaceNameRule.ReadOnly = true;
            
            parameterSet_DefaultSet.RuleParameters.Add(spaceNameRule);

            RuleParameter spaceNumberRule = new RuleParameter();
            spaceNumberRule.Name = "spaceNumberRule";
            spaceNumberRule.Caption = pref + Ac.Mui.Localization.GetString("globalCaptionSpaceNumber");
            if (spatialElements != null)
            {
                spaceNumberRule.ValueString = spatialElements.Number;
            }
            spaceNumberRule.SetDataType(typeof(string));
            spaceNumberRule.ReadOnly = true;
            parameterSet_DefaultSet.RuleParameters.Add(spaceNumberRule);


            // Supply grids get extra rows: air speed here, then throw, calculation elevation and
            // calculated throw below. UpdateFromRuleParameters reads these only for Supply grids.
            if (gridType == VirtualGridType.Supply)
            {
                parameterSet_DefaultSet.AddRuleParameter(doc, "Air_Speed_in_Space", pref + Ac.Mui.Localization.GetString("globalCaptionMaximalAirSpeedInSpace"), UnitType.UT_HVAC_Velocity, Air_Speed_in_Space, GetFormat(Common.MyUnit.GetDispalyUnitRounding(UnitType.UT_HVAC_Velocity, doc)), false, false);
            }

            RuleParameter rulePsepMch = new RuleParameter();
            rulePsepMch.Name = "separatorMechanicaAirFlow";
            rulePsepMch.Caption = Ac.Mui.Localization.GetString("globalCaptionMechanical");
            rulePsepMch.ValueString = "";
            rulePsepMch.SetDataType(typeof(string));
            rulePsepMch.ReadOnly = true;
            rulePsepMch.Separtator = true;
            parameterSet_DefaultSet.RuleParameters.Add(rulePsepMch);


            parameterSet_DefaultSet.AddRuleParameter(doc, "Diffuser_Elevation", pref + Ac.Mui.Localization.GetString("globalCaptionElementPlacementElevation"), UnitType.UT_Length, Diffuser_Elevation, doubleFormat, false, false);


            // Both names come from text parameters on the grid family symbol. Any exception while
            // reading them is swallowed and leaves the strings empty, so the localized caption is
            // used.
            string throwParameterDisplayNameFromSharedParameters = "";
            string throwParameterNameFromSharedParameters = "";
            try
            {
                throwParameterNameFromSharedParameters = vgManager.GridFs.get_Parameter(GlobalParametersVG.VirtualGridThrowParameter).AsString();
                throwParameterDisplayNameFromSharedParameters = vgManager.GridFs.get_Parameter(GlobalParametersVG.VirtualGridThrowParameterDisplayName).AsString();
            }
            catch { }

            string throwParName = Ac.Mui.Localization.GetString("globalCaptionThrow");

            if (!string.IsNullOrWhiteSpace(throwParameterDisplayNameFromSharedParameters))
            {
                throwParName = throwParameterDisplayNameFromSharedParameters;
            }
            // ThrowParameterName is updated for every grid type, while its row is added only for
            // Supply grids.
            if (!string.IsNullOrWhiteSpace(throwParameterNameFromSharedParameters))
            {
                ThrowParameterName = throwParameterNameFromSharedParameters;
            }
            if (gridType == VirtualGridType.Supply)
            {
                parameterSet_DefaultSet.AddRuleParameter(doc, "Throw", pref + throwParName, UnitType.UT_Length, Throw, doubleFormat, false, false);
            }

            if (gridType == VirtualGridType.Supply)
            {
                parameterSet_DefaultSet.AddRuleParameter(doc, "Calculation_Elevation", pref + Ac.Mui.Localization.GetString("globalCaptionCalculationElevation"), UnitType.UT_Length, Calculation_Elevation, doubleFormat, false, false);

                string calculatedThrowParameterDisplayNameFromSharedParameters = "";
                string calculatedThrowParameterNameFromSharedParameters = "";
                try
                {
                    calculatedThrowParameterNameFromSharedParameters = vgManager.GridFs.get_Parameter(GlobalParametersVG.VirtualGridCalculatedThrowParameter).AsString();
                    calculatedThrowParameterDisplayNameFromSharedParameters = vgManager.GridFs.get_Parameter(GlobalParametersVG.VirtualGridCalculatedThrowParameterDisplayName).AsString();

                }
                catch { }

                string calculatedThrowParName = Ac.Mui.Localization.GetString("globalCaptionCalculatedThrow");

                if (!string.IsNullOrWhiteSpace(calculatedThrowParameterDisplayNameFromSharedParameters))
                {
                    calculatedThrowParName = calculatedThrowParameterDisplayNameFromSharedParameters;
                }
                // Neither UpdateFromRuleParameters nor UpdateFromVirtualGrid reads this value
                // back.
                parameterSet_DefaultSet.AddRuleParameter(doc, "Calculated_Throw", pref + calculatedThrowParName, UnitType.UT_Length, Calculated_Throw, doubleFormat, false, true);
                if (!string.IsNullOrWhiteSpace(calculatedThrowParameterNameFromSharedParameters))
                {
                    CalculatedThrowParameterName = calculatedThrowParameterNameFromSharedParameters;
                }
            }

            RuleParameter rulePsep2 = new RuleParameter();
            rulePsep2.Name = "seperatorDiffuserDistributionPlaning";
            rulePsep2.Caption = Ac.Mui.Localization.GetString("globalCaptionDiffuserDistributionPlaning");
            rulePsep2.ValueString = "";
            rulePsep2.SetDataType(typeof(string));
            rulePsep2.ReadOnly = true;
            rulePsep2.Separtator = true;
            parameterSet_DefaultSet.RuleParameters.Add(rulePsep2);

            RuleParameter rp2 = new RuleParameter();
            // Shows the manager's count of sub-components; it is read-only and never read back.
            rp2.Name = "Real_Nr_Of_DiffusersRule";
            rp2.Caption = pref + Ac.Mui.Localization.GetString("globalCaptionRealNumberOfDiffusers");
            rp2.ValueString = Convert.ToString(vgManager.RealSubComponentCount);
            rp2.SetDataType(typeof(int));
            rp2.ReadOnly = true;
            parameterSet_DefaultSet.RuleParameters.Add(rp2);

            parameterSet_DefaultSet.AddRuleParameter(doc, "Distance_X", pref + Ac.Mui.Localization.GetString("globalCaptionDistance") + " X", UnitType.UT_Length, Distance_X, doubleFormat, false, false);
            parameterSet_DefaultSet.AddRuleParameter(doc, "Distance_Y", pref + Ac.Mui.Localization.GetString("globalCaptionDistance") + " Y", UnitType.UT_Length, Distance_Y, doubleFormat, false, false);


            // When distances are derived, the two distance rows are locked. The catch ignores the
            // case where either row can't be found.
            if (Calculate_Array_Distance)
            {
                try
                {
                    parameterSet_DefaultSet.GetRuleParameter("Distance_X").ReadOnly = true;
                    parameterSet_DefaultSet.GetRuleParameter("Distance_Y").ReadOnly = true;
                }
                catch { }
            }

            // Integer and boolean rows are built directly, with ValueString holding the value as
            // text; for example, Number_X 2 becomes "2" and false becomes "False".
            RuleParameter rule_Number_X = new RuleParameter();
            rule_Number_X.Name = "Number_X";
            rule_Number_X.Caption = pref + Ac.Mui.Localization.GetString("globalCaptionNumberInXDirection");
            rule_Number_X.ValueString = Convert.ToString(Number_X);
            rule_Number_X.SetDataType(typeof(int));
            parameterSet_DefaultSet.RuleParameters.Add(rule_Number_X);

            RuleParameter rule_Number_Y = new RuleParameter();
            rule_Number_Y.Name = "Number_Y";
            rule_Number_Y.Caption = pref + Ac.Mui.Localization.GetString("globalCaptionNumberInYDirection");
            rule_Number_Y.ValueString = Convert.ToString(Number_Y);
            rule_Number_Y.SetDataType(typeof(int));
            parameterSet_DefaultSet.RuleParameters.Add(rule_Number_Y);

            RuleParameter rule_Calculate_Array_Distance = new RuleParameter();
            rule_Calculate_Array_Distance.Name = "Calculate_Array_Distance";
            rule_Calculate_Array_Distance.Caption = pref + Ac.Mui.Localization.GetString("globalCaptionDistributeByCalculatedThrow");
            rule_Calculate_Array_Distance.ValueString = Convert.ToString(Calculate_Array_Distance);
            rule_Calculate_Array_Distance.SetDataType(typeof(bool));
            parameterSet_DefaultSet.RuleParameters.Add(rule_Calculate_Array_Distance);

            // A button row whose caption and button text both come from localization.
            RuleParameter rulebuttonCalculateBySpacing = new RuleParameter();
            rulebuttonCalculateBySpacing.Name = "calculateBySpacingButton";
            rulebuttonCalculateBySpacing.Caption = pref + Ac.Mui.Localization.GetString("globalCaptionCalculateByThrowButton");
            rulebuttonCalculateBySpacing.ValueString = Ac.Mui.Localization.GetString("buttonCalculateFormula");
            rulebuttonCalculateBySpacing.SetDataType(typeof(DataGridViewButtonCell));
            parameterSet_DefaultSet.RuleParameters.Add(rulebuttonCalculateBySpacing);

            RuleParameter rulePsep = new RuleParameter();
            rulePsep.Name = "seperatorPlacementParameters";
            rulePsep.Caption = Ac.Mui.Localization.GetString("globalCaptionPlacementParameters");
            rulePsep.ValueString = "";
            rulePsep.SetDataType(typeof(string));
            rulePsep.ReadOnly = true;
            rulePsep.Separtator = true;
            parameterSet_DefaultSet.RuleParameters.Add(rulePsep);

            parameterSet_DefaultSet.AddRuleParameter(doc, "Default_X", pref + Ac.Mui.Localization.GetString("globalCaptionOffsetFromOriginInXDirection"), UnitType.UT_Length, Default_X, doubleFormat, false, false);
            parameterSet_DefaultSet.AddRuleParameter(doc, "Default_Y", pref + Ac.Mui.Localization.GetString("globalCaptionOffsetFromOriginInYDirection"), UnitType.UT_Length, Default_Y, doubleFormat, false, false);


            parameterSet_DefaultSet.AddRuleParameter(doc, "Distances_Round_To", pref + Ac.Mui.Localization.GetString("globalCaptionDistancesRoundTo"), UnitType.UT_Length, Distances_Round_To, doubleFormat, false, false);


            parameterSet_DefaultSet.AddRuleParameter(doc, "Min_Distance_From_Wall", pref + Ac.Mui.Localization.GetString("globalCaptionMinimumDistanceFromWall"), UnitType.UT_Length, Min_Distance_From_Wall, doubleFormat, false, false);


            RuleParameter rule_ReverseX = new RuleParameter();
            rule_ReverseX.Name = "Reverse_X";
            // Unlike the other rows, these two captions are fixed text rather than localized
            // strings.
            rule_ReverseX.Caption = pref + "Mirror X";
            rule_ReverseX.ValueString = Convert.ToString(Reverse_X);
            rule_ReverseX.SetDataType(typeof(bool));
            parameterSet_DefaultSet.RuleParameters.Add(rule_ReverseX);

            RuleParameter rule_ReverseY = new RuleParameter();
            rule_ReverseY.Name = "Reverse_Y";
            rule_ReverseY.Caption = pref + "Mirror Y";
            rule_ReverseY.ValueString = Convert.ToString(Reverse_Y);
            rule_ReverseY.SetDataType(typeof(bool));
            parameterSet_DefaultSet.RuleParameters.Add(rule_ReverseY);



            RuleParameter rep = new RuleParameter();
            rep.Name = "separatorDiffuserDistances";
            rep.Caption = Ac.Mui.Localization.GetString("globalCaptionDiffuserDistancesStartEnd");
            rep.SetDataType(typeof(string));
            rep.ValueString = "";
            rep.ReadOnly = true;
            rep.Separtator = true;
            parameterSet_DefaultSet.RuleParameters.Add(rep);

            // Neither UpdateFromRuleParameters nor UpdateFromVirtualGrid writes these four values;
            // they change only through their properties.
            parameterSet_DefaultSet.AddRuleParameter(doc, "X_Start", pref + Ac.Mui.Localization.GetString("globalCaptionXDirectionStart"), UnitType.UT_Length, X_Start, doubleFormat, false, true);
            parameterSet_DefaultSet.AddRuleParameter(doc, "Y_Start", pref + Ac.Mui.Localization.GetString("globalCaptionYDirectionStart"), UnitType.UT_Length, Y_Start, doubleFormat, false, true);

            parameterSet_DefaultSet.AddRuleParameter(doc, "X_End", pref + Ac.Mui.Localization.GetString("globalCaptionXDirectionEnd"), UnitType.UT_Length, X_End, doubleFormat, false, true);
            parameterSet_DefaultSet.AddRuleParameter(doc, "Y_End", pref + Ac.Mui.Localization.GetString("globalCaptionYDirectionEnd"), UnitType.UT_Length, Y_End, doubleFormat, false, true);

            return parameterSet_DefaultSet;

        }

        /// <summary>
        /// Builds a composite format with p optional decimals. For example, p = 3 gives
        /// "{0:0.###}", and p = 0 gives "{0:0.}".
        /// </summary>
        private string GetFormat(int p)
        {
            string frmt = "{0:0.";
            for (int i = 0; i < p; i++)
            {
                frmt += "#";
            }
            frmt += "}";
            return frmt;
        }

        /// <summary>
        /// Update Spectial grid info parameters from the RuleParameterSet.
        /// </summary>
        /// <param name="rezultParameters"></param>
        public void UpdateFromRuleParameters(Document doc,Common.Serializations.RuleParameters.RuleParameterSet rezultParameters)
        {
            if (gridType == VirtualGridType.Supply)
            {
                Throw = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Throw", Throw);
            }

            Diffuser_Elevation = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Diffuser_Elevation", Diffuser_Elevation);
            if (gridType == VirtualGridType.Supply)
            {
                Calculation_Elevation = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Calculation_Elevation", Calculation_Elevation);
            }
            else
            {
                // For Return grids, the calculation elevation follows the placement elevation; any
                // other non-Supply type keeps its current value.
                if (gridType == VirtualGridType.Return)
                {
                    Calculation_Elevation = Diffuser_Elevation;
                }
            }
            Distances_Round_To = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Distances_Round_To", Distances_Round_To);

            Width = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Width", Width);
            Length = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Length", Length);

            Min_Distance_From_Wall = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Min_Distance_From_Wall", Min_Distance_From_Wall);

            Default_X = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Default_X", Default_X);
            Default_Y = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Default_Y", Default_Y);
            
            Number_X = rezultParameters.GetValueInteger("Number_X", Number_X);
            Number_Y = rezultParameters.GetValueInteger("Number_Y", Number_Y);
            Calculate_Array_Distance = rezultParameters.GetValueBoolean("Calculate_Array_Distance");

            Calculate_Array_Distance = !Calculate_Array_Distance;

            if (gridType == VirtualGridType.Supply)
            {
                Air_Speed_in_Space = rezultParameters.GetValueDouble(doc, UnitType.UT_HVAC_Velocity, "Air_Speed_in_Space", Air_Speed_in_Space);
            }

            Distance_X = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Distance_X", Distance_X);
            Distance_Y = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Distance_Y", Distance_Y);


            // Boolean reads take no default argument.
            Reverse_X = rezultParameters.GetValueBoolean("Reverse_X");
            Reverse_Y = rezultParameters.GetValueBoolean("Reverse_Y");

        }

        /// <summary>
        /// Copies back the values the grid holds after UpdateVirtualGridProxy, so rebuilt rows show
        /// them. Here every non-Supply grid ties Calculation_Elevation to Diffuser_Elevation.
        /// </summary>
        private void UpdateFromVirtualGrid(VirtualGrid vGrid)
        {
            if (gridType == VirtualGridType.Supply)
            {
                
                Throw = vGrid.Throw;
            }
             
             // Spacing is taken only from the grid; no dialog row edits it.
             Spacing = vGrid.Spacing;
            
            
            Diffuser_Elevation = vGrid.Diffuser_Elevation;
            if (gridType == VirtualGridType.Supply)
            {
                Calculation_Elevation = vGrid.Calculation_Elevation;
            }
            else
            {
                
                Calculation_Elevation = Diffuser_Elevation;
            }
            
            Distances_Round_To = vGrid.Distances_Round_To;

            Width = vGrid.Width;
            Length = vGrid.Length;

            Min_Distance_From_Wall = vGrid.Min_Distance_From_Wall;

            Default_X = vGrid.Default_X;
            Default_Y = vGrid.Default_Y;

            Reverse_X = vGrid.Reverse_X;
            Reverse_Y = vGrid.Reverse_Y;

            Number_X = vGrid.Number_X;
            Number_Y = vGrid.Number_Y;
            Use_Predefined_Number = vGrid.Use_Predefined_Number;
            Calculate_Array_Distance = vGrid.Calculate_Array_Distance;

            if (gridType == VirtualGridType.Supply)
            {
                Air_Speed_in_Space = vGrid.Air_Speed_in_Space;
            }



            // The true counts are kept as the grid computed them.
            X_Number_True = vGrid.X_Number_True;
            Y_Number_True = vGrid.Y_Number_True;



            Distance_X = vGrid.Distance_X;
            Distance_Y = vGrid.Distance_Y;



        }

        /// <summary>
        /// Apply handler: reads the form, pushes the values to the grid in a transaction, reads the
        /// results back and rebinds the form to fresh rows without closing it. Setting
        /// applyPerformed tells PromptUserToUpdateParameters that the grid already holds the
        /// values.
        /// </summary>
        private void buttonApply_Click(object sender, EventArgs e)
        {
            // Finds the dialog from the clicked control; if it isn't a FormExtendedRuleParameters,
            // nothing happens.
            FormExtendedRuleParameters frm = (sender as Control).FindForm() as FormExtendedRuleParameters;
            if (frm != null)
            {
                frm.RefreshParameterSet();
               
                UpdateFromRuleParameters(_docStatic, frm.ParameterSet);
                GlobalTransaction.StartTransaction();
                try
                {
                    double lenTmp = Length;
                    double widthTmp = Width;
                    // As on OK, the origin's Z follows the new elevation.
                    Origin = new XYZ(Origin.X, Origin.Y, Diffuser_Elevation);

                    Width = widthTmp;
                    Length = lenTmp;



                    // The same push-and-read-back sequence as after a wall pick.
                    vgManager.UpdateVirtualGridProxy(this, vgManager.VGridID, vgManager.Binding, true);
                    vgManager.CheckBinding(vgManager.Binding);

                    UpdateFromVirtualGrid(vgManager.VGrid);

                    
                    // Rows are rebuilt from vgManager.Space and rebound, so the open dialog shows
                    // the recalculated values.
                    frm.BindData(CreateRuleParameterSet(_docStatic, vgManager.Space, vgManager));
                    frm.InitalizeGridLook();

                }
                catch { }
                // Committed even if a step threw, since that exception is swallowed; the view is
                // then refreshed.
                GlobalTransaction.CommitTransaction();
                new UIDocument(_docStatic).RefreshActiveView();
                frm.applyPerformed = true;

            }
        }

    }
}
