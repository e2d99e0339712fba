/*
 * Rebuilds an in-memory model of a grid of placed family instances from extensible storage on one
 * of them, then regenerates, moves or rebinds those instances. Initalize reads either the
 * VGridSchema entity (group id, grid info XML, element info, lock info) or, failing that, the
 * GroupingSchema entity. It then reconciles the group's elements in the space against the ids kept
 * in project info, indexes them by X/Y, and creates a VirtualGrid from the stored info. Update,
 * UpdateVirtualGridProxy and ShowChangeParametersForm all go through UpdateVirtualGrid, which
 * recalculates coordinates, adds or removes instances and moves them. Each of them then calls
 * Initalize again from the first returned element, so the fields _gridInfo, _vGrid, vgElements and
 * _vgSubComponent are reloaded after every regeneration.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.Grouping;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Binding;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.PlacementGrid;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Schemas;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.MEP.Utilities;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid
{
    public class VirtualGridManager : IVirtualGridManager
    {
        /// <summary>
        /// Assigned only in the constructor, and only when the insertion manager is a
        /// DiffuserInsertManager; otherwise it stays null.
        /// </summary>
        public Func<List<FamilyInstance>, bool, Tuple<string, double>> GetThrowNameAndValue;
        IElementInsertion insertManager;
        FamilySymbol _fs;
        /// <summary>
        /// Set to true when Initalize falls back to GroupingSchema. It makes UpdateVirtualGrid move
        /// elements in place under the bound group name instead of rewriting them as VGrid group
        /// subcomponents.
        /// </summary>
        bool _ediditingElementDirectly = false;
        public bool Diffusers;
        FamilyInstance _vgSubComponent;
        Document _doc;
        SpatialElement _spatialElement;
        Schema _schema;
        /// <summary>
        /// Stays null until Initalize finds a valid entity with grid info, so RealSubComponentCount
        /// and the update methods need a successful Initalize first.
        /// </summary>
        List<InsertedElement> vgElements;
        XYZ[,] _coords;
        VirtualGridInfo _gridInfo;
        VirtualGrid _vGrid;
        string _vGridID;
        GroupToGroupBinding _binding;

        public bool EdiditingElementDirectly
        {
            get { return _ediditingElementDirectly; }
            set { _ediditingElementDirectly = value; }
        }

        /// <summary>
        /// Returns true when editing directly or when no binding is loaded, and false only for a
        /// bound VGrid group; the setter writes the same field as EdiditingElementDirectly.
        /// </summary>
        public bool EdiditingElementDirectlySpaceConfiguration
        {

            get
            {
                if (EdiditingElementDirectly)
                    return EdiditingElementDirectly;

                else if (Binding == null)
                    return true;
                else
                    return false;
            }
            set
            {
                _ediditingElementDirectly = value;
            }
        }

        /// <summary>
        /// Created up front so IsLocked can be read before Initalize; it is replaced when stored
        /// lock info deserializes.
        /// </summary>
        LockedGroupExtendInfo _extendedInfo = new LockedGroupExtendInfo();
        /// <summary>
        /// !For Lock group only.
        /// Determines whether a lock group is allowed to update.
        /// </summary>
        public bool IsLocked
        {
            get { return _extendedInfo.GroupLocked; }
            set { _extendedInfo.GroupLocked = value; }
        }

        /// <summary>
        /// !For Lock group only.
        /// Additional information on a group of elements
        /// </summary>
        public LockedGroupExtendInfo ExtendedInfo
        {
            get { return _extendedInfo; }
            set { _extendedInfo = value; }
        }

        public FamilySymbol GridFs
        {
            get { return _fs; }
            set { _fs = value; }
        }

        public FamilyInstance VgSubComponent
        {
            get { return _vgSubComponent; }
            set { _vgSubComponent = value; }
        }

        public Document Doc
        {
            get { return _doc; }
            set { _doc = value; }
        }

        public SpatialElement Space
        {
            get { return _spatialElement; }
            set { _spatialElement = value; }
        }

        public List<InsertedElement> VgElements
        {
            get { return vgElements; }
            set { vgElements = value; }
        }

        public VirtualGrid VGrid
        {
            get { return _vGrid; }
            set { _vGrid = value; }
        }

        public string VGridID
        {
            get { return _vGridID; }
            set
            {
                SetVgridID(value);
                _vGridID = value;
            }
        }

        public VirtualGridInfo GridInfo
        {
            get { return _gridInfo; }
        }

        /// <summary>
        /// Reads the true counts from the loaded grid info, so it throws when Initalize found no
        /// grid info.
        /// </summary>
        public int XItemCount
        {
            get { return _gridInfo.X_Number_True; }
        }

        public int YItemCount
        {
            get { return _gridInfo.Y_Number_True; }
        }


        public int RealSubComponentCount
        {
            get { return vgElements.Count; }
        }

        /// <summary>
        /// !Only for Parameters grid!
        /// </summary>
        public GroupToGroupBinding Binding
        {
            get { return _binding; }
            set { _binding = value; }
        }

        /// <summary>
        /// The binding passed in is not read; the controller receives the whole manager. Returns
        /// null when locked, when there is no controller, or when the controller throws.
        /// </summary>
        public List<InsertedElement> CheckBinding(GroupToGroupBinding groupToGroupBinding)
        {
            try
            {
                // bindingManager is a DefaultBindingController unless Initalize switched it to an
                // InversedBindingController for GroupingSchema elements.
                if (bindingManager != null && !IsLocked)
                    return bindingManager.CheckBinding(this);

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("public void CheckBinding(GroupToGroupBinding groupToGroupBinding)", ex);
            }

            return null;
        }


        /// <summary>
        /// Sets the elevation parameter and gridInfo elevation parameter according to space calculation.
        /// </summary>
        /// <param name="p">Point where space calculation is made</param>
        public void RecalculateDiffuserElevation(XYZ p)
        {

            // Both branches add the same difference, so Diffuser_Elevation ends up as p.Z minus
            // the level elevation. Example: level at 10, stored elevation 3, p.Z 15 gives
            // levelElevation 13 and difference 2, so the new value is 5.
            Level level = _vGrid.GetLevelFromSpace(p);
            double levelElevation = level.Elevation + GridInfo.Diffuser_Elevation;
            double difference = p.Z - levelElevation;
            if (0 < difference)//you need to go up
                GridInfo.Diffuser_Elevation += difference;
            else
                GridInfo.Diffuser_Elevation += difference;//minus number
        }

        /// <summary>
        /// Initalize runs first because ReadParametersFromVgSubComponent needs _gridInfo and
        /// _vGrid; passing false for readParametersFromVGElement keeps the stored grid info
        /// unchanged.
        /// </summary>
        public VirtualGridManager(FamilyInstance vgSubComponent, IElementInsertion insertManager, SpatialElement spatialElement = null, bool readParametersFromVGElement = true)//for already placed

        {
            this.insertManager = insertManager;
            // The type test and the cast agree, so the null check after the cast never fails once
            // the type test has passed.
            if (insertManager != null && insertManager is DiffuserInsertManager)
            {
                DiffuserInsertManager dv = insertManager as DiffuserInsertManager;
                if (dv != null)
                    GetThrowNameAndValue = dv.GetThrowNameAndValue;
            }
            Initalize(vgSubComponent, spatialElement);
            if (readParametersFromVGElement)
                ReadParametersFromVgSubComponent(vgSubComponent);


        }

        /// <summary>
        /// Overrides loaded grid info with live parameter values on the instance. This happens only
        /// when the family type's subcomponent parameter matches the diffuser or sprinkler marker
        /// value. Each read sits in its own try, so a missing parameter just leaves that field as
        /// it was, and SetInfo at the end hands the result to the VirtualGrid.
        /// </summary>
        private void ReadParametersFromVgSubComponent(FamilyInstance vgSubComponent)
        {

            if (GridFs != null && vgSubComponent != null)
            {
                XYZ xYZ = MyGeometry.GetLocationPointPoint(vgSubComponent);
                bool isVGSubComponentParameterValue = false;
                try
                {
                    // A missing type parameter makes get_Parameter return null and AsString throw;
                    // the catch below then leaves the flag false.
                    isVGSubComponentParameterValue = GridFs.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter).AsString() == GlobalParametersVG.VirtualGridSubComponentParameterValue;
                    if (!isVGSubComponentParameterValue && !isVGSubComponentParameterValue)
                        isVGSubComponentParameterValue = GridFs.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter).AsString() == GlobalParametersVG.VirtualGridSubComponentParameterValueSprinkler;
                }
                catch { }

                if (isVGSubComponentParameterValue && _gridInfo != null && _vGrid != null)
                {
                    try
                    {
                        _gridInfo.Air_Speed_in_Space = vgSubComponent.get_Parameter("Air_Speed_in_Space").AsDouble();
                    }
                    catch
                    {
                    }

                    double elevation;
                    try
                    {
                        elevation = vgSubComponent.get_Parameter("Diffuser_Elevation").AsDouble();
                        // A new elevation is accepted only if the instance's XY at level elevation
                        // plus that offset lies inside the space. Example: level 10, offset 2.5
                        // tests Z = 12.5; if that point is outside, the stored elevation is kept.
                        if (_gridInfo.Diffuser_Elevation != elevation)
                        {
                            Autodesk.Revit.DB.Level level = ElementInfoCS.GetLevel(vgSubComponent);
                            double levelElevation = level != null ? level.Elevation : 0;
                            xYZ = new XYZ(xYZ.X, xYZ.Y, elevation + levelElevation);

                            if (SpatialElementUtilities.IsPointInSpatialElement(_spatialElement, xYZ))
                            {
                                _gridInfo.Diffuser_Elevation = elevation;

                            }
                        }
                    }
                    catch
                    {}

                    try
                    {
                        _gridInfo.Calculation_Elevation = vgSubComponent.get_Parameter("Calculation_Elevation").AsDouble();
                    }
                    catch
                    {
                    }

                    // The grid type comes from the family symbol, not from stored info, so it
                    // overrides whatever GridType was deserialized.
                    VirtualGridType vgType = VirtualGridTypeUtilities.GetGridType(GridFs);
                    try
                    {
                        
                        GridInfo.GridType = vgType;
                    }
                    catch
                    {
                    }
                    try
                    {
                        // The type stores the name of the instance parameter that holds the value.
                        // Single diffusers read it into Throw, sprinklers read nothing, and every
                        // other type reads it into Spacing.
                        if (vgType == VirtualGridType.SingleDiffuser)
                        {
                            _gridInfo.Throw = (double)vgSubComponent.get_Parameter(GridFs.get_Parameter(GlobalParametersVG.VirtualGridThrowParameter).AsString()).AsDouble();
                        }
                        else if(vgType != VirtualGridType.Sprinkler)
                        {
                            _gridInfo.Spacing = (double)vgSubComponent.get_Parameter(GridFs.get_Parameter(GlobalParametersVG.VirtualGridThrowParameter).AsString()).AsDouble();
                        }
                    }
                    catch
                    { 
                    }

                   _vGrid.SetInfo(_gridInfo);
                }
            }
        }
        /// <summary>
        /// Set to false only by Initalize when no spatial element is found for the instance.
        /// </summary>
        bool isValid = true;
        public bool IsValid { get { return isValid; } set { isValid = value; } }
        IVirtualGridBindingController bindingManager = new DefaultBindingController();

        public IElementInsertion InsertManager
        {
            get { return insertManager; }
            set { insertManager = value; }
        }

        /// <summary>
        /// Tries VGridSchema first and returns once its entity is valid. Otherwise it switches to
        /// the inversed binding controller and direct editing, then reads GroupingSchema. With a
        /// space but neither entity valid, the earlier state is kept and isValid stays true.
        /// </summary>
        public void Initalize(FamilyInstance vgSubComponent, SpatialElement spatialElement = null)
        {
            _vgSubComponent = vgSubComponent;
            // The instance must be non-null, since the document is taken from it.
            _doc = _vgSubComponent.Document;
            if (spatialElement != null)
                _spatialElement = spatialElement;
            else
                _spatialElement = vgSubComponent.GetSpatialElement(false);
            if (_spatialElement != null)
            {
                _fs = _vgSubComponent.Symbol;
                _schema = VGridSchema.GetSchema();

                Wall wall =null;



                Entity entity = _vgSubComponent.GetEntity(_schema);
                if (entity.IsValid())
                {
                    _vGridID = entity.Get<string>("GroupID");
                    string xml = entity.Get<string>(_schema.GetField("GridInfo"));

                    // A failed deserialization returns here with _vGridID set but vgElements and
                    // _vGrid left as they were.
                    _gridInfo = (VirtualGridInfo)xml.DeserializeXml(typeof(VirtualGridInfo));
                    if (_gridInfo == null)
                        return;
                    _gridInfo.Use_Predefined_Number = true;
                    // The wall is passed to the VirtualGrid only when the stored id resolves to a
                    // Wall; otherwise null is passed.
                    Element element = _doc.get_Element(new ElementId(_gridInfo.WallId));
                    if (element != null && element is Wall)
                        wall = element as Wall;
                    String eleInfoXml = entity.Get<string>("ElementInfo");
                    // Elements are found by group id inside the space, then trimmed against the id
                    // list in project info. Reconciling deletes stray elements, so this needs an
                    // open transaction, as any Revit model change does.
                    List<FamilyInstance> groupElements = _spatialElement.GetGroupElementsVG(_vGridID);
                    var groupProjectInfoPersistence = GroupProjectInfoPersistence.Init(_doc);
                    var ids = groupProjectInfoPersistence.GetGroupIds(_vGridID);
                    groupElements = SynchronizeGroupElementsFromProjectInfo(groupElements, ids);

                    vgElements = GetGroupElementsXY(groupElements);
                    // Diffusers is raised only when the first indexed element is a duct terminal;
                    // it is never reset to false here.
                    if(vgElements.Count>0)
                        if(vgElements[0].Fi.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctTerminal)
                        {
                            Diffusers = true;  
                        }
                    _vGrid = new VirtualGrid(_doc, _spatialElement, wall, _vgSubComponent.Symbol);
                    _vGrid.SetInfo(_gridInfo);


                    // The element info XML carries the binding. When it is absent, Binding keeps
                    // its previous value and the grid gets no GroupID.
                    MepSchemaSubclass mepSchemaSubclass = eleInfoXml.DeserializeXml(typeof(MepSchemaSubclass)) as MepSchemaSubclass;

                    if (mepSchemaSubclass != null)
                    {
                        Binding = mepSchemaSubclass.binding;
                        _vGrid.Binding = Binding;

                        _vGrid.GroupID = VGridID;
                    }

                    var lockInfoJson = entity.Get<string>("ExtendInfo");
                    // Lock info is stored as XML. A blank field or a failed deserialization keeps
                    // the current ExtendedInfo.
                    if (!string.IsNullOrWhiteSpace(lockInfoJson))
                    {
                        try
                        {
                            LockedGroupExtendInfo extedenedInfo = lockInfoJson.DeserializeXml(typeof(LockedGroupExtendInfo)) as LockedGroupExtendInfo;
                            if (extedenedInfo != null)
                            {
                                ExtendedInfo = extedenedInfo;
                            }
                        }
                        catch
                        {
                        }

                    }

                    return;
                }
                // Reached only when the VGridSchema entity is not valid, so from here on the
                // element is treated as a plain grouped element edited directly.
                bindingManager = new InversedBindingController();
                _ediditingElementDirectly = true;

                _schema = GroupingSchema.GetSchema();
                entity = _vgSubComponent.GetEntity(_schema);
                if (entity.IsValid())
                {
                    _vGridID = entity.Get<string>("GroupName");

                    var ourType = entity.Get<string>("TypeName");
                    MepSchemaSubclass gr = ourType.DeserializeXml(typeof(MepSchemaSubclass)) as MepSchemaSubclass;
                    // Binding, grid info and lock info are taken only when the stored element has
                    // both indexes set, meaning neither is -1.
                    if (gr != null && gr.XIndex != -1 && gr.YIndex != -1)
                    {
                        Binding = gr.binding;
                        _gridInfo = gr.GridInfo;
                        ExtendedInfo = gr.ExtendInfo;
                    }
                    // Without grid info, vgElements and _vGrid stay as they were, although
                    // _vGridID has already been set.
                    if (_gridInfo != null)
                    {
                        _gridInfo.Use_Predefined_Number = true;
                        Element element = _doc.get_Element(new ElementId(_gridInfo.WallId));
                        if (element != null && element is Wall)
                            wall = element as Wall;


                        List<FamilyInstance> groupElements = _spatialElement.GetGroupElements(_vGridID);
                        var groupProjectInfoPersistence = GroupProjectInfoPersistence.Init(_doc);
                        var ids = groupProjectInfoPersistence.GetGroupIds(_vGridID);
                        groupElements = SynchronizeGroupElementsFromProjectInfo(groupElements, ids);
                        vgElements = groupElements.GetGroupElementsXY();
                        _vGrid = new VirtualGrid(_doc, _spatialElement, wall, _vgSubComponent.Symbol);
                        _vGrid.SetInfo(_gridInfo);

                        if (gr != null)
                        {
                            Binding = gr.binding;
                            _vGrid.Binding = Binding;

                            _vGrid.GroupID = VGridID;
                        }
                    }
                    return;
                }
                return;
            }
            isValid = false;
        }


        /// <summary>
        /// Returns the list unchanged when there is no id list. Otherwise it keeps elements whose
        /// ids are listed and deletes the rest from the document. It then deletes listed ids that
        /// matched no kept element and removes them from groupIds, so the caller's list is changed
        /// too. Example: elements {5,6,7} and ids {5,7,9} delete 6, keep {5,7}, delete 9 and leave
        /// ids as {5,7}.
        /// </summary>
        private List<FamilyInstance> SynchronizeGroupElementsFromProjectInfo(List<FamilyInstance> vgGroupElements, List<int> groupIds)
        {
            if (groupIds != null)
            {
                List<FamilyInstance> keptElements = new List<FamilyInstance>();
                foreach (FamilyInstance fi in vgGroupElements)
                {
                    if (fi != null && groupIds.Any(x => x == fi.Id.IntegerValue))
                    {
                        keptElements.Add(fi);
                    }
                    else
                    {
                        // Deleting the current subcomponent would leave _vgSubComponent pointing
                        // at a removed element, so the reference is moved to another group element
                        // first.
                        if (fi.Id != _vgSubComponent.Id)
                        {
                            fi.Document.Delete(fi);
                        }
                        else
                        {
                            try
                            {
                                // The first element is used unless it is the current one, in which
                                // case the last element is used.
                                if (vgGroupElements.First().Id != _vgSubComponent.Id)
                                    _vgSubComponent = vgGroupElements.First();
                                else
                                    _vgSubComponent = vgGroupElements.Last();
                                fi.Document.Delete(fi);
                            }
                            catch { }
                        }
                    }
                }
                // Runs backwards so that RemoveAt does not shift ids that are still to be visited.
                for (int i = groupIds.Count - 1; i >= 0; i--)
                {
                    if (!keptElements.Any(x => x != null && x.Id.IntegerValue == groupIds[i]))
                    {
                        ElementId toDel = new ElementId(groupIds[i]);
                        // -1 is the integer value of ElementId.InvalidElementId, so such entries
                        // are neither deleted nor removed.
                        if (toDel.IntegerValue != -1)
                        {
                            if (toDel == _vgSubComponent.Id)
                            {
                                if (vgGroupElements.First().Id != _vgSubComponent.Id)
                                    _vgSubComponent = vgGroupElements.First();
                                else
                                    _vgSubComponent = vgGroupElements.Last();
                            }
                            Doc.Delete(toDel);
                            groupIds.RemoveAt(i);
                        }
                    }
                }
                return keptElements;
            }

            return vgGroupElements;
        }




        /// <summary>
        /// Builds an x-by-y array of the current element locations. The true counts give the size,
        /// with Number_X/Number_Y used when both are zero. When grouping by coordinates yields
        /// exactly x groups, group i fills column i in order, and a short group leaves nulls.
        /// </summary>
        public XYZ[,] GetCoords()
        {
            List<List<XYZ>> xyz = vgElements.ToFamilyInstances().GroupByCoords(_gridInfo.Origin, _gridInfo.YVec);

            var x = _gridInfo.X_Number_True;
            var y = _gridInfo.Y_Number_True;
            if (y == 0 && x == 0)
            {
                x = _gridInfo.Number_X;
                y = _gridInfo.Number_Y;
            }
            XYZ[,] coords = new XYZ[x, y];

            if (xyz.Count == coords.GetLength(0))
            {
                for (int i = 0; i < coords.GetLength(0); i++)
                {
                    for (int r = 0; r < coords.GetLength(1); r++)
                    {
                        // Only the first y points of a group fit; further points are ignored.
                        if (r <= xyz[i].Count - 1)
                            coords[i, r] = xyz[i][r];
                    }
                }
            }
            else
            {
                // Otherwise each element goes to its stored 1-based index. Example: XIndex 2 and
                // YIndex 1 fill coords[1,0]. A second element for the same slot, or an index past
                // the array, is collected in removeIndexes and gets no slot.
                bool[,] fill = new bool[x, y];
                List<InsertedElement> removeIndexes = new List<InsertedElement>();
                //Check of there is multiple XY for one coordinate.
                foreach (InsertedElement element in vgElements)
                {
                    if (element != null)
                    {
                        XYZ point = MyGeometry.GetLocationPointPoint(element.Fi);
                        int xindex = element.XIndex - 1;
                        int yindex = element.YIndex - 1;
                        if (xindex <= x - 1 && yindex <= y - 1)
                        {
                            if (!fill[xindex, yindex])
                            {
                                coords[xindex, yindex] = point;
                                fill[xindex, yindex] = true;
                            }
                            else
                                removeIndexes.Add(element);
                        }
                        else
                            removeIndexes.Add(element);
                    }
                }
            }




            return coords;
        }


        /// <summary>
        /// Errors inside are swallowed and the transaction is still committed, so moves already
        /// made are kept.
        /// </summary>
        public void UpdateMoveToPoints()
        {
            GlobalTransaction.StartTransaction();
            try
            {
                XYZ[,] coords = GetCoords();
                vgElements.MoveXYElementsToPoints(coords);
            }
            catch
            {

            }
            GlobalTransaction.CommitTransaction();
        }

        /// <summary>
        /// Elements without valid stored indexes are dropped; the local list shadows the field of
        /// the same name.
        /// </summary>
        public List<InsertedElement> GetGroupElementsXY(List<FamilyInstance> groupElements)
        {

            List<InsertedElement> vgElements = new List<InsertedElement>();
            int xIndex;
            int yIndex = -1;
            foreach (FamilyInstance groupFi in groupElements)
            {
                if (GetXYIndex(groupFi, out xIndex, out yIndex))
                    vgElements.Add(new InsertedElement(groupFi, MyGeometry.GetLocationPointPoint(groupFi), xIndex, yIndex));

            }
            return vgElements;
        }

        /// <summary>
        /// Both outputs stay -1 and false is returned when the schema, entity or element info is
        /// missing or has an index of -1.
        /// </summary>
        private bool GetXYIndex(FamilyInstance groupFi, out int x, out int y)
        {
            x = -1;
            y = -1;
            try
            {
                Schema schema = VGridSchema.GetSchema();
                if (schema != null)
                {
                    Entity entity = groupFi.GetEntity(schema);
                    if (entity != null)
                    {

                        if (entity.IsValid())
                        {
                            String xml = entity.Get<string>("ElementInfo");
                            MepSchemaSubclass sub = xml.DeserializeXml(typeof(MepSchemaSubclass)) as MepSchemaSubclass;
                            if (sub != null && sub.XIndex != -1 && sub.YIndex != -1)
                            {
                                x = sub.XIndex;
                                y = sub.YIndex;
                                return true;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return false;
        }



        /// <summary>
        /// Does nothing when there is no grid or the group is locked. After regeneration the
        /// manager reloads from the first resulting element, because the old elements may have been
        /// deleted or replaced.
        /// </summary>
        public void Update()
        {
            if (_vGrid != null && !IsLocked)
            {
                GlobalTransaction.StartTransaction();
                try
                {

                    FamilyInstance firstElement = UpdateVirtualGrid(VgElements, _gridInfo, VGridID, _vGrid.Binding);
                    if (firstElement != null)
                        Initalize(firstElement);


                }
                catch
                {

                }
                // Commits even when the update threw, so partial changes remain in the model.
                GlobalTransaction.CommitTransaction();
                (new UIDocument(_doc)).RefreshActiveView();
            }
        }

        void SetVgridID(string groupID)
        {

        }

        /// <summary>
        /// Only for VGrid groups, not directly edited ones. It writes a PlaceHolderToObject binding
        /// into every element's storage and then sets it on the grid; the Binding property is left
        /// unchanged.
        /// </summary>
        public void BindToGroup(string groupName)
        {
            if (!EdiditingElementDirectly)
            {
                GroupToGroupBinding binding = new GroupToGroupBinding(GroupToGroupBindingType.PlaceHolderToObject, groupName);
                VgElements.MakeGroupSubcomponents(VGridID, _gridInfo, _spatialElement, binding, ExtendedInfo);
                _vGrid.Binding = binding;
            }
        }

        /// <summary>
        /// When the dialog is accepted and the group is unlocked, the grid is regenerated from the
        /// grid's info and reloaded, and the binding is checked. A locked group only has its
        /// storage rewritten. Unlike Update, this starts no GlobalTransaction itself.
        /// </summary>
        public Result ShowChangeParametersForm()
        {
            bool selected = false;
            if (GridInfo.PromptUserToUpdateParameters(_doc, this, out selected))
            {
                if (!IsLocked)
                {
                    _gridInfo = VGrid.GridInfo;
                    FamilyInstance firstElement = UpdateVirtualGrid(VgElements, GridInfo, VGridID, _vGrid.Binding);
                    if (firstElement != null)
                        Initalize(firstElement);


                    CheckBinding(_vGrid.Binding);
                }
                else
                {
                    VgElements.MakeGroupSubcomponents(VGridID, _vGrid.GridInfo, _spatialElement, _vGrid.Binding, ExtendedInfo);
                }
            }
            else
            {
                // Cancelled is returned only when the dialog was declined with selected set; every
                // other path reports Succeeded.
                if (selected)
                {
                    return Result.Cancelled;
                }
            }

            return Result.Succeeded;
        }


        /// <summary>
        /// The new info replaces _gridInfo, but the group id and binding come from VGridID and the
        /// grid, not from the groupID and binding arguments.
        /// </summary>
        public void UpdateVirtualGridProxy(VirtualGridInfo gridInfo, string groupID = "", GroupToGroupBinding binding = null, bool overideWidthLength = true)
        {

            if (!IsLocked)
            {
                _gridInfo = gridInfo;
                GlobalTransaction.StartTransaction();
                try
                {

                    FamilyInstance firstElement = UpdateVirtualGrid(VgElements, _gridInfo, VGridID, _vGrid.Binding);
                    if (firstElement != null)
                        Initalize(firstElement);

                }
                catch
                {

                }
                GlobalTransaction.CommitTransaction();

                (new UIDocument(_doc)).RefreshActiveView();
            }

        }

        /// <summary>
        /// Recomputes the grid coordinates and adjusts the element count to the number of valid
        /// points, starting from the first element as a template, so the list must not be empty. It
        /// returns the first resulting element so callers can reload.
        /// </summary>
        public FamilyInstance UpdateVirtualGrid(List<InsertedElement> VgElements, VirtualGridInfo gridInfo, string groupID = "", GroupToGroupBinding binding = null)
        {
            _vGrid.gridType = gridInfo.GridType;
            _vGrid.PreTrigger(_doc);
            _vGrid.SetInfo(gridInfo);
            XYZ[,] coords =_vGrid.CalculateCoordinates();
            Level level=null;

            int validPointsCount = coords.GetValidCoordinatesCount();
            FamilyInstance templateElement = VgElements[0].Fi;

            if (!_ediditingElementDirectly)
            {
                // The template is passed by ref and may be replaced. In group mode the elements
                // are then rewritten as subcomponents under groupID with the grid's current info.
                VgElements = RvtGroup.UpdateGroupElementsXYAuto(InsertManager, ref templateElement, VgElements, validPointsCount, coords, Doc, VGridID, level);
                _vGrid.SetParametersForUpdatedElements(VgElements);
                VgElements.MakeGroupSubcomponents(groupID, _vGrid.GridInfo, _spatialElement, binding, ExtendedInfo);
            }
            else
            {
                string bind = "";
                if (Binding != null)
                    bind = Binding.BindsToGroup;
                // This moves the field's list, not the parameter. Every shown caller passes
                // VgElements, so both refer to the same list.
                vgElements.MoveXYElementsToPoints(coords);
                VgElements = RvtGroup.UpdateGroupElementsXYAuto(InsertManager, ref templateElement, VgElements, validPointsCount, coords, Doc, bind, level, false, true, true, this);
                _vGrid.SetParametersForUpdatedElements(VgElements);
                

            }

            // A final move in both modes puts elements that were added or kept on the new
            // coordinates.
            VgElements.MoveXYElementsToPoints(coords);

            if (VgElements.Count > 0)
                return VgElements[0].Fi;
            return null;
        }

        /// <summary>
        /// Deletes every current element in its own transaction, then places a fresh set;
        /// vgElements is not cleared afterwards. When overideWidthLength is false, the info is set
        /// before PreTrigger, and the extents, throw and true counts the grid computed are copied
        /// back into its info.
        /// </summary>
        public FamilyInstance UpdateVirtualGrid(VirtualGridInfo gridInfo, string groupID = "", GroupToGroupBinding binding = null, bool overideWidthLength = true)
        {
            GlobalTransaction.StartTransaction();
            ElementInfoCS.DeleteElements(vgElements.ToFamilyInstances(), _doc);
            GlobalTransaction.CommitTransaction();
            _vGrid.gridType = gridInfo.GridType;
            if (overideWidthLength)
            {
                _vGrid.PreTrigger(_doc);
                _vGrid.SetInfo(gridInfo);
            }
            else
            {
                _vGrid.SetInfo(gridInfo);
                _vGrid.PreTrigger(_doc);
                _vGrid._gridInfo.X_Start = _vGrid.X_Start;
                _vGrid._gridInfo.X_End = _vGrid.X_End;
                _vGrid._gridInfo.Y_Start = _vGrid.Y_Start;
                _vGrid._gridInfo.Y_End = _vGrid.Y_End;
                _vGrid._gridInfo.Calculated_Throw  = _vGrid.Calculated_Throw;
                _vGrid._gridInfo.X_Number_True = _vGrid.X_Number_True;
                _vGrid._gridInfo.Y_Number_True = _vGrid.Y_Number_True;
            }
            return _vGrid.PlaceSubComponents(_doc, _fs, groupID, binding);
        }

        /// <summary>
        /// Validates one edited parameter value and returns false to reject it.
        /// </summary>
        public bool CheckRule(string ruleName, double value)
        {
            //Parameters validation here.
            switch (ruleName)
            {
                case "Diffuser_Elevation":
                    {
                        XYZ location = MyGeometry.GetLocationPointPoint(_vgSubComponent);
                        Autodesk.Revit.DB.Level level = ElementInfoCS.GetLevel(_vgSubComponent);
                        double levelElevation = 0;
                        if (level != null)
                            levelElevation = level.Elevation;

                        if (Space != null && location != null)
                        {
                            // The entered value is converted to internal length units before being
                            // added to the level elevation; the check passes without testing when
                            // Space or the location is missing.
                            double elevation = MyUnit.CovertToAPI(value, _doc, UnitType.UT_Length);

                            location = new XYZ(location.X, location.Y, elevation + levelElevation);
                            if (SpatialElementUtilities.IsPointInSpatialElement(_spatialElement, location))
                            {
                                return true;
                            }
                            else
                            {
                                MessageBoxUtilities.ShowMessage1(Ac.Mui.Localization.GetString("messageElementOffsetIsOutOfSpace"), System.Windows.Forms.MessageBoxIcon.Exclamation);
                                return false;
                            }
                        }
                        break;
                    }
                case "Distances_Round_To_True":
                    {
                        // Zero and negative values are rejected without showing a message.
                        if (value <= 0)
                            return false;
                        break;
                    }
                default:
                    {
                        // Negative values are rejected with a message, and zero is accepted.
                        if (value < 0)
                        {
                            MessageBoxUtilities.ShowMessage1(Ac.Mui.Localization.GetString("messageMustBePositiveNumber"), System.Windows.Forms.MessageBoxIcon.Exclamation);
                            return false;
                        }
                        break;
                    }
            }
            return true;
        }
    }

}
