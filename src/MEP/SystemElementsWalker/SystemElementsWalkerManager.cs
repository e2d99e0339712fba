/*
 * Lets the user pick a duct, pipe, cable tray or conduit element and traces the connected MEP
 * system from it with SystemManager. The result is either shown as a tree in SystemElementsForm or
 * has every tree element selected in the model. The constructors fill two category sets:
 * predefinedCategoryIds decides which picked elements are accepted, and
 * predefinedSystemEndCategories decides which leaf elements are left unselected when omitEnds is
 * set. If any connector of the picked curve is not bidirectional, the trace runs by supply or
 * return direction, read from the system type name. Otherwise the trace starts from a connector
 * chosen near the pick point, and the user is asked to pick again until one is found. Model
 * selection goes through _commandData, so it must be set before SelectElementsFromBuildTreeInModel
 * runs.
 */
using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.SelectionFilter;
using System.Collections.Generic;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using ElementCategoryFilter = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.SelectionFilter.ElementCategoryFilter;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.MEP.SystemElementsWalker
{
	/// <summary>
	/// Класс определяет методы открытия панели выбора элементов системы
	/// </summary>
	public class SystemElementsWalkerManager
	{
		#region Class Implementation
		/// <summary>
		/// Implements the ISelectionFilter interface so that we can only select MEPCurve/MEPElementwhich we want to trace
		/// </summary>
		private ElementCategoryFilter selectionFilter;
		/// <summary>
		/// When true, the traced elements are selected in the model instead of being shown in the
		/// form.
		/// </summary>
		private bool SelectOnlyInModel ;
		/// <summary>
		/// Read only by SelectElementsFromBuildTreeInModel and set only by the two-flag
		/// constructor.
		/// </summary>
		private bool omitEnds;
		#endregion

		HashSet<int> predefinedCategoryIds = new HashSet<int> ();
		HashSet<int> predefinedSystemEndCategories = new HashSet<int> ();
		
		public SystemElementsWalkerManager()
		{
			//system categories
			predefinedCategoryIds = new HashSet<int> ();
			
			// These are the same seven categories given to the selection filter below, so an
			// element the filter lets through also passes the category check in
			// ShowSelectedElementsSystem.
			predefinedCategoryIds.Add ((int)BuiltInCategory.OST_CableTray );// Кабельные лотки
			predefinedCategoryIds.Add ((int)BuiltInCategory.OST_DuctCurves );//Воздуховоды
			predefinedCategoryIds.Add ((int)BuiltInCategory.OST_PipeCurves );// Трубы
			predefinedCategoryIds.Add ((int)BuiltInCategory.OST_FlexDuctCurves );// Гибкие воздуховоды
			predefinedCategoryIds.Add ((int)BuiltInCategory.OST_FlexPipeCurves );// Гибкие трубы
			predefinedCategoryIds.Add ((int)BuiltInCategory.OST_CableTrayRun );// Участки кабельных лотков
			predefinedCategoryIds.Add ((int)BuiltInCategory.OST_ConduitRun );// Участки коробов
			selectionFilter = new ElementCategoryFilter(new BuiltInCategory[] {
			                                            	BuiltInCategory.OST_CableTray , 
			                                            	BuiltInCategory.OST_DuctCurves , 
			                                            	BuiltInCategory.OST_PipeCurves , 
			                                            	BuiltInCategory.OST_FlexDuctCurves , 
			                                            	BuiltInCategory.OST_FlexPipeCurves , 
			                                            	BuiltInCategory.OST_CableTrayRun , 
			                                            	BuiltInCategory.OST_ConduitRun }, 
			                                            false);

			//query trace till end categories
			
			predefinedSystemEndCategories = new HashSet<int> ();
			// With omitEnds set, a leaf of the traced tree in one of these categories is not added
			// to the model selection.
			predefinedSystemEndCategories .Add ((int)BuiltInCategory.OST_DuctTerminal);
			predefinedSystemEndCategories .Add ((int)BuiltInCategory.OST_MechanicalEquipment);//не для трубы
			predefinedSystemEndCategories .Add ((int)BuiltInCategory.OST_DuctAccessory);
			predefinedSystemEndCategories .Add ((int)BuiltInCategory.OST_PipeAccessory);
			predefinedSystemEndCategories .Add ((int)BuiltInCategory.OST_PlumbingFixtures);
			predefinedSystemEndCategories .Add ((int)BuiltInCategory.OST_Sprinklers);
		}
		
		/// <summary>
		/// Chains to the parameterless constructor so the category sets and the filter exist before
		/// the flags are set.
		/// </summary>
		public SystemElementsWalkerManager( bool selectOnlyInModel , bool omitEnds=false)
			:this()
		{
			this.SelectOnlyInModel = selectOnlyInModel;
			this.omitEnds = omitEnds;
		}		
		
		/// <summary>
		/// This constructor leaves omitEnds false and keeps commandData for the model-selection
		/// step.
		/// </summary>
		public SystemElementsWalkerManager( bool selectOnlyInModel , ExternalCommandData commandData )
			:this()
		{
			this.SelectOnlyInModel = selectOnlyInModel;
			this._commandData = commandData;
		}
		
		ExternalCommandData _commandData;
		
		/// <summary>
		/// Прочитать обьект для определения системы
		/// </summary>
		/// <param name="commandData">Ссылка на командные данные скрипта</param>
		public void ShowSelectedElementsSystem(ExternalCommandData commandData, string transactionName = "System Element Walker")
		{
			if (commandData != null) {
				_commandData = commandData;
				
				// On a Russian interface the direction labels are swapped for Russian ones, so the
				// return-direction substring test below matches localized system type names.
				if(commandData.Application.Application.Language == LanguageType.Russian)
				{
					SystemGlobalParameters.supplyDirection = "Приточная";
					SystemGlobalParameters.returnDirection = "Обратная";
				}

				try {
					// Clearing the current selection is best effort, and any failure is ignored.
					commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
				} catch {}
			}

			#region (transaction code) Сделать выбор элемента в рабочей модели;
			
			Element element = null;
			Reference pickedRef = null;
			bool isCancelled = false;
			// The loop repeats until an accepted element is picked. A cancel returns at once, and
			// a pick with no reference simply prompts again.
			while (true) {
				isCancelled = false;
				if (element == null)
				{
					// So we select the accepted object to work with
					const string info = " Выберите Трубу или Воздуховод.";
					isCancelled = false;
					pickedRef = SelectionUtils.PromptUserToSelectInModelReference(commandData,
					                                                              ObjectType.Element,
					                                                              selectionFilter,
					                                                              info , 
					                                                              ref  isCancelled);
					if (isCancelled == true)
						return;
					// Now we get the element to work with
					if (pickedRef != null) {
						element = commandData.Application.ActiveUIDocument.Document.GetElement(pickedRef);
					}
				}
				//если не трубы ( воздуховоды) то удалить их и исключить...что бы не было ошибок!
				if ( element != null && element.Category !=null && element.Category.Id != ElementId.InvalidElementId  
				    && !predefinedCategoryIds.Contains (element.Category.Id.IntegerValue ) || 
				    element != null && element.Category == null || 
				    element != null && element.Category != null && element.Category.Id == ElementId.InvalidElementId)
				{
					// Elements with no category, an invalid category id or a category outside
					// predefinedCategoryIds are rejected. Clearing element makes the next pass
					// prompt again.
					element = null;
				}
				else if (element != null)
					break;
			}
			#endregion
			
			// Define whether the selected MEPcurve is a supply or return to set the system direction
			bool dir = true;//false обратный true приточный
			if (element is MEPCurve)
			{
				try
				{
					MEPCurve mep = (MEPCurve)element;
					ConnectorManager cm = mep.ConnectorManager;
					if (cm != null) {
						foreach (Connector c in cm.Connectors) {
							// One connector that is not bidirectional is enough to switch to the
							// direction-based trace.
							if (c.Direction != FlowDirectionType.Bidirectional) {
								dir = false;
								break;
							}
						}
					}
				} catch {}

			}
			
			// The progress window opens before tracing, and each path hides it before a modal
			// form, before model selection or after a failure.
			Ac.Gui.Forms.Progress.Show (Ac.Mui.Localization.GetString("globalCaptionProceedingData"), true);
			Ac.Gui.Forms.Progress.ProgressMargue ();

			if (dir == false)
			{
				// Supply is the default; Return is chosen only when the system type name contains
				// returnDirection, for example a name containing "Обратная" on a Russian
				// interface.
				TreeWalkDirection.Direction alwaysSupply = TreeWalkDirection.Direction.Supply ;
				
				if (element != null) {
					Parameter p = element.get_Parameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM);
					if (p != null && p.AsString() != null && p.AsString().IndexOf(SystemGlobalParameters.returnDirection) >= 0) {
						alwaysSupply = TreeWalkDirection.Direction.Return;
					}
				
					try {
						// This path gives SystemManager the command data, while the
						// connector-based path below builds it without arguments.
						SystemManager manager = new SystemManager(commandData);
						var resultTree = manager.BuildLineTree(element, alwaysSupply , SelectOnlyInModel);
                        							
						// When false the tree is shown in the form. When true the model selection
						// is cleared and the tree's elements are added instead.
						if (SelectOnlyInModel == false) 
						{
							// The form title is the system type name, or empty when the element
							// has no system type parameter.
							SystemElementsForm frmSystemElementsForm = new SystemElementsForm(commandData,false,  GetSystemTypeName(element));
							frmSystemElementsForm.Init(resultTree);
							Ac.Gui.Forms.Progress.Hide (true);
							frmSystemElementsForm.ShowDialog() ;
							if (frmSystemElementsForm.DialogResult == System.Windows.Forms.DialogResult.OK)
							{
							}
						} else {
							
							commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
							SelectElementsFromBuildTreeInModel ( resultTree );								
						}

					}
					catch {
						// Any failure while tracing or showing the result only hides the progress
						// window; nothing else is reported.
						Ac.Gui.Forms.Progress.Hide(true);
					}
				}
			} else {
				
				// The first pass reuses the original pick. Later passes prompt with a narrower
				// filter that leaves out cable tray runs and conduit runs, and a cancel there
				// leaves the loop.
				while (true) {
					try {
						if (pickedRef == null) {
							if (Ac.Gui.Forms.Progress.IsShown) {
								Ac.Gui.Forms.Progress.Hide(true);
							}
							element = null;
							
							// And now constantly enable the user to pick other MEPcurves for tracing;
							// but this time we're going to show the secondary choice dialog each time.
							selectionFilter = new ElementCategoryFilter(new BuiltInCategory[] {
							                                            	BuiltInCategory.OST_CableTray , 
							                                            	BuiltInCategory.OST_DuctCurves , 
							                                            	BuiltInCategory.OST_PipeCurves , 
							                                            	BuiltInCategory.OST_FlexDuctCurves , 
							                                            	BuiltInCategory.OST_FlexPipeCurves }, 
							                                            false);
							const string info = " Выберите Трубу или Воздуховод.";
							isCancelled = false;
							pickedRef = SelectionUtils.PromptUserToSelectInModelReference(commandData,
							                                                              ObjectType.Element,
							                                                              selectionFilter,
							                                                              info , 
							                                                              ref  isCancelled);
							if (isCancelled == true)
								break;
							// Now we get the element to work with
							if (pickedRef != null) {
								element = commandData.Application.ActiveUIDocument.Document.GetElement(pickedRef);
							}
						}
						// This is the same category check as in the first loop, but it also clears
						// pickedRef so the next pass prompts instead of reusing the pick.
						if ( element != null && element.Category !=null && element.Category.Id != ElementId.InvalidElementId && 
						    !predefinedCategoryIds.Contains(element.Category.Id.IntegerValue) || 
						    element != null && element.Category == null || 
						    element != null && element.Category != null && element.Category.Id == ElementId.InvalidElementId
						   ) {
							element = null;
							pickedRef = null;
							continue;
						}
						// Only MEPCurve elements go on, since the connector search below reads the
						// connectors of an MEPCurve.
						if (element == null || element != null && !(element is MEPCurve)) {
							element = null;
							pickedRef = null;
							continue;
						}
						Connector nearestConnector = null;
						// A null preset lets the connector rules of
						// GetNearestConnectorToReferenceGlobalPoint alone pick the start
						// connector.
						nearestConnector = GetNearestConnectorToReferenceGlobalPoint(element,pickedRef, nearestConnector);							
						
						// OK. Start work on the proper element
						if (nearestConnector != null) {
							// On the first pass the window may still be open from before the loop,
							// so it is reopened only when hidden.
							if (!Ac.Gui.Forms.Progress.IsShown) {
								Ac.Gui.Forms.Progress.Show(Ac.Mui.Localization.GetString("globalCaptionProceedingData"), true);
								Ac.Gui.Forms.Progress.ProgressMargue();
							}
							SystemManager manager = new SystemManager();
							var resultTree = manager.BuildLineTree(element, nearestConnector , SelectOnlyInModel);
                            							
							if (SelectOnlyInModel == false) 
							{
								SystemElementsForm frmSystemElementsForm = new SystemElementsForm(commandData,false,  GetSystemTypeName(element));
								frmSystemElementsForm.Init(resultTree);
								Ac.Gui.Forms.Progress.Hide (true);
								frmSystemElementsForm.ShowDialog() ;
								if (frmSystemElementsForm.DialogResult == System.Windows.Forms.DialogResult.OK)
								{
								}								
							} else {
								commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
								SelectElementsFromBuildTreeInModel ( resultTree );								
							}
							
						} else {
							// With no usable connector, pickedRef is cleared so the user is
							// prompted again.
							pickedRef = null;
							continue;
						}
						// After one traced system the loop ends.
						break;
						
					}
					catch {
						if (Ac.Gui.Forms.Progress.IsShown) {
							Ac.Gui.Forms.Progress.Hide(true);
						}
					}
					// This second break also ends the loop after an exception, so a failure stops
					// the walk instead of prompting again.
					break;
				}
			}
		}

		/// <summary>
		/// Returns the system type name of the element, or an empty string when it has no system
		/// type parameter.
		/// </summary>
		private static string GetSystemTypeName(Element element)
		{
			Parameter p = element.get_Parameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM);
			return p != null ? p.AsString() : string.Empty;
		}

		/// <summary>
		/// Walks the tree depth first, adding each node's element before visiting its children.
		/// needSelect turns false only for a childless node in an end category while omitEnds is
		/// set. For example, a duct ending in a duct terminal gets the duct selected but not the
		/// terminal.
		/// </summary>
		private void SelectElementsFromBuildTreeInModel(SystemTreeElement ste)
		{
			if (Ac.Gui.Forms.Progress.IsShown) {
				Ac.Gui.Forms.Progress.Hide(true);
			}
			
			if (ste.Element != null) {
				try {
					bool needSelect = true;
					if (omitEnds && ste != null && ste.Element != null) {
						if (ste.Childs == null || ( ste.Childs != null && ste.Childs .Count == 0 )) {
							if (ste.Element.Category != null && ste.Element.Category.Id != null &&
							    predefinedSystemEndCategories.Contains (ste.Element.Category.Id.IntegerValue)) {
								needSelect = false;
							}
						}
					}
					
					if (needSelect) {
						// Elements are added through _commandData, not through any command data
						// passed to ShowSelectedElementsSystem, and a failed add is ignored.
						_commandData.Application.ActiveUIDocument.Selection.Elements.Add (ste.Element);						
					}
				}
				catch {
				}
			}

			// Children are visited even when this node's own element is null.
			foreach (SystemTreeElement child in ste.Childs)
			{
				SelectElementsFromBuildTreeInModel (child);
			}
		}

		/// <summary>
		/// Получить коннектор с ближайшей контрольной точкой ссылки
		/// </summary>
		/// <param name="eSystem"></param>
		/// <param name="r"></param>
		/// <param name="nearestConnector"></param>
		/// <returns></returns>
		public static Connector GetNearestConnectorToReferenceGlobalPoint(Element eSystem, Reference r , Connector nearestConnector)
		{
			// If the element is not an MEPCurve, the passed-in connector comes back unchanged; any
			// exception returns null.
			if (eSystem is MEPCurve) {
				try
				{
					MEPCurve mep = (MEPCurve)eSystem;
					ConnectorManager cm = mep.ConnectorManager;
					// First the connector whose origin lies closest to the picked point is found;
					// on equal distances the earliest connector is kept.
					double minDistance = double.MaxValue;
					if (cm != null) {
						Connector theConnector = null;
						foreach (Connector c in cm.Connectors) {
							double tempDistance = c.Origin.DistanceTo(r.GlobalPoint);
							if (tempDistance < minDistance) {
								minDistance = tempDistance;
								theConnector = c;
							}
						}
						
						
						// If the closest connector has no refs or only one, the first connector
						// with more than one ref is preferred, and the closest one is the
						// fallback.
						if (theConnector != null && (theConnector.AllRefs == null || (theConnector.AllRefs != null && theConnector .AllRefs.Size == 0)
						    || (theConnector.AllRefs != null && theConnector .AllRefs.Size == 1)))
						{
							foreach(Connector c in cm.Connectors )
							{
								if (c.AllRefs != null && c .AllRefs.Size > 1  )
								{
									nearestConnector = c;
									break;
								}
							}
							if (nearestConnector == null) {
								nearestConnector = theConnector;
							}
						} else if ( theConnector != null && theConnector .IsConnected == false  )
						{
							
							// This branch is reached only when the closest connector has more than
							// one ref but is not connected; the first connected connector is then
							// preferred.
							foreach(Connector c in cm.Connectors)
							{
								if (c.IsConnected)
								{
									nearestConnector = c;
									break;
								}
							}
							
							if (nearestConnector == null) {
								nearestConnector = theConnector;
							}
						} else {
							// A closest connector that is connected and has more than one ref is
							// used as it is.
							nearestConnector = theConnector;
						}
						
					}
				}
				catch {
					return null;
				}
			}
			return nearestConnector;
		}
		/// <summary>
		/// This overload applies no preference rules: it returns the plainly closest connector. It
		/// gives null for a non-MEPCurve element, for an element with no connectors, or on an
		/// exception.
		/// </summary>
		public static Connector GetNearestConnectorToReferenceGlobalPoint(Element element, XYZ point)
		{
			Connector con = null;
			if (element is MEPCurve) {
				try
				{
					MEPCurve mep = (MEPCurve)element;
					ConnectorManager cm = mep.ConnectorManager;
					double minDistance = double.MaxValue;
					if (cm != null) {
						foreach (Connector c in cm.Connectors) {
							double tempDistance = c.Origin.DistanceTo(point);
							if (tempDistance < minDistance) {
								minDistance = tempDistance;
								con = c;
							}
						}
					}
				}
				catch
				{
					return null;
				}
			}
			return con;
		}

	}

}
