/*
 * Revit command handlers that place, edit and select hidden groups of sprinkler or duct-terminal
 * family instances laid out on a virtual grid inside a space. InsertHiddenGroup asks the user for
 * an element in a space, then a host wall, then a family type. It builds a VirtualGrid from those
 * choices, places instances at the grid coordinates, groups them under a fresh name, stores their
 * ids in project info and opens the parameter form through VirtualGridManager. ManageHiddenGroup
 * reopens that form for an existing group member. The two select commands map the picked instances
 * to their spaces and select the matching subcomponents there. The class is static and keeps no
 * shared state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.MEP.Utilities;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Schemas;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.SelectionFilter;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.Grouping;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.HiddenGroup
{
	public static class InsertMehods
	{
		/// <summary>
		/// Returns Cancelled only when the picked element has no space or the space has no
		/// boundary. A null reference element, wall or family type ends the command silently with
		/// Succeeded. When the form opens, its result is returned.
		/// </summary>
		public static Result InsertHiddenGroup(ExternalCommandData commandData)
		{
			Document doc = commandData.Application.ActiveUIDocument.Document;
			
			SpatialElement space = null;
			Element refEl = SelectionUtils.GetElementInSpace( commandData.Application.ActiveUIDocument );
			if( refEl != null )
			{
				space = MyElement.GetSpatialElement( refEl );
				
				if( space == null )
				{
					MessageBoxUtilities.ShowMessage1( Localization.GetString( "messageNoSpaceFound" ), System.Windows.Forms.MessageBoxIcon.Asterisk );
					return Result.Cancelled;
				}
				
				// The virtual grid is laid out from the space boundary, so a space without
				// boundary segments cannot hold one.
				if( !SpatialElementUtilities.SpatialElementHasBounds( space ) )
				{
					MessageBoxUtilities.ShowMessage1( "Can't insert virtual grid. Space has no boundary segments.", System.Windows.Forms.MessageBoxIcon.Asterisk );
					return Result.Cancelled;
				}					
					
				// The "as Wall" cast turns anything that is not a Wall into null, which skips the
				// rest and falls through to Succeeded.
				Wall wallHost = SelectionUtils.PromptUserToSelectInModel( commandData, Autodesk.Revit.UI.Selection.ObjectType.Element, 
				                 new Common.SelectionFilter.ElementCategoryFilter( new BuiltInCategory[] { BuiltInCategory.OST_Walls }) , 
				                 Localization.GetString("messageSelectWall") ) as Wall;
				if( wallHost != null)
				{
					commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
					
					// Category ids are built from the BuiltInCategory integer values, so the type
					// prompt is limited to sprinklers and duct terminals.
					List<int> cats = new List<int>(){ (int)BuiltInCategory.OST_Sprinklers, (int)BuiltInCategory.OST_DuctTerminal };			                 
					HashSet<ElementId> catHash = new HashSet<ElementId>( cats.Select( c => new ElementId( c ) ) );
					// Wall-hosted families are already removed here, so the prompt never offers
					// them.
					HashSet<ElementId> familyHash = FormatFamilyHashFromCategoryHash( catHash, doc );
					
					
					FamilySymbol fi = SelectionUtils.PromptToSelectFamilySymbol( commandData, "Select Family Type", familyHash ) ;			 
					if( fi != null)
					{
						// Order matters: CalculateBoundingRectangle receives the info before
						// SetInfo hands it to the grid, and coordinates are computed only after
						// both.
						VirtualGrid.VirtualGrid veGrid = new VirtualGrid.VirtualGrid( doc, space, wallHost, fi );
						
						VirtualGridInfo info = new VirtualGridInfo( wallHost );
						veGrid.CalculateBoundingRectangle( doc, info );
						veGrid.SetInfo( info );
						
						XYZ[,] coords = veGrid.CalculateCoordinates( true );
						
						DiffuserInsertManager insertMng = new DiffuserInsertManager();		
						List<InsertedElement> insertedElements = SpecialGrid.PlaceOnCoords( insertMng, doc, coords,  fi,  space, null );
						
						if( insertedElements.Count > 0)
						{
							// A random GUID gives each insertion its own group name, which is also
							// the key for the ids persisted below.
							string groupName = Guid.NewGuid().ToString();
							RvtGroup.MakeGroupSubcomponents( insertedElements, groupName, info, space, null, new LockedGroupExtendInfo() );
							// Init must come first, SetGroupIds records this group's element ids
							// under its name, and Serialize writes the result back; skipping
							// Serialize would leave the ids unsaved.
							GroupProjectInfoPersistence projectInfoPer = GroupProjectInfoPersistence.Init( doc , true );
							projectInfoPer.SetGroupIds( groupName, InsertedElement.ToElementIds( insertedElements ) );
							projectInfoPer.Serialize();
							
							// Only the first inserted element is used to open the manager. If its
							// GridInfo is null, the command ends with Succeeded and no form.
							if( insertedElements[ 0 ].Fi != null )
							{
								VirtualGridManager mng = new VirtualGridManager( insertedElements[ 0 ].Fi  , insertMng, space );	
								if( mng.GridInfo != null )
									return mng.ShowChangeParametersForm();					
							}
						}
						else
						{
							// When nothing was placed, the message is chosen by the family's
							// hosting behaviour. For example, a ceiling-hosted type gives
							// messageNoCeilingFound. Any behaviour not listed shows no message.
							FamilyHostingBehavior familyHostingBehavior = ElementInfoCS.GetFamilyHostingBehavior( fi );					                 
							switch( familyHostingBehavior )
							{
								case FamilyHostingBehavior.None:
									MessageBoxUtilities.ShowMessage1( Localization.GetString( "messageNoElementsInserted" ), System.Windows.Forms.MessageBoxIcon.Exclamation );
									break;
									
								case FamilyHostingBehavior.Wall:
									MessageBoxUtilities.ShowMessage1( "Can't insert wall based elements with this tool.", System.Windows.Forms.MessageBoxIcon.Exclamation );
									break;
									
								case FamilyHostingBehavior.Floor:
									MessageBoxUtilities.ShowMessage1( Localization.GetString( "messageNoFloorFound" ), System.Windows.Forms.MessageBoxIcon.Exclamation );
									break;
									
								case FamilyHostingBehavior.Ceiling:
									MessageBoxUtilities.ShowMessage1( Localization.GetString( "messageNoCeilingFound" ), System.Windows.Forms.MessageBoxIcon.Exclamation );
									break;
									
								case FamilyHostingBehavior.Roof:
									MessageBoxUtilities.ShowMessage1( Localization.GetString( "messageNoRoofFound" ), System.Windows.Forms.MessageBoxIcon.Exclamation );
									break;
									
								case FamilyHostingBehavior.Face:
									MessageBoxUtilities.ShowMessage1( Localization.GetString( "messageNoElementsInserted" ), System.Windows.Forms.MessageBoxIcon.Exclamation );
									break;
							}
						}
					}
				}
			}
			
			
			
			return Result.Succeeded;	
		}
		
		
		/// <summary>
		/// Collects the family ids of every FamilySymbol in the given categories, leaving out
		/// wall-hosted families, which this tool refuses to place. An empty category set gives an
		/// empty result.
		/// </summary>
		static HashSet<ElementId> FormatFamilyHashFromCategoryHash( HashSet<ElementId> categoryHash, Document doc )
		{
			HashSet<ElementId> familyHash = new HashSet<ElementId>();
			foreach( ElementId id in categoryHash )
			{
				// A fresh collector is made for each category so the category filters do not stack
				// across iterations.
				FilteredElementCollector famSymbCollector = new FilteredElementCollector( doc );
				IList<Element> famSymbCol = famSymbCollector.OfCategoryId( id ).WhereElementIsElementType().ToElements();
				foreach( Element el in famSymbCol)
				{
					// Element types in these categories that are not FamilySymbol are skipped.
					if( el is FamilySymbol)
					{
						FamilySymbol fi = ( FamilySymbol ) el;
						if( ElementInfoCS.GetFamilyHostingBehavior( fi ) != FamilyHostingBehavior.Wall)
						{
							// The set keeps family ids, not type ids, so a family with three types
							// adds one entry.
							familyHash.Add( fi.Family.Id );
						}
					}
				}
			}
			
			
			return familyHash;
		}
		
		
		/// <summary>
		/// Works from one hidden-group instance, taken from the current selection or a prompt. A
		/// null pick cancels, and a missing or unbounded space cancels with a message. A null
		/// GridInfo ends with Succeeded and no form.
		/// </summary>
		public static Result ManageHiddenGroup( ExternalCommandData commandData )
		{
			Document doc = commandData.Application.ActiveUIDocument.Document;
			FamilyInstance hiddenGroupObject = HiddenGroupUtilities.GetHiddenGroupElementFromSelectionOrPrompt( doc, new HiddenGroupElementSelectionFilter() );
			if( hiddenGroupObject == null )
				return Result.Cancelled;
			
			SpatialElement space = MyElement.GetSpatialElement( hiddenGroupObject );
			if( space != null )
			{
				if( !SpatialElementUtilities.SpatialElementHasBounds( space ) )
				{
					MessageBoxUtilities.ShowMessage1( "Can't modify hidden group. Space has no boundary segments.", System.Windows.Forms.MessageBoxIcon.Asterisk );
					return Result.Cancelled;
				}		
				DiffuserInsertManager insertMng = new DiffuserInsertManager();		
				VirtualGridManager mng = new VirtualGridManager( hiddenGroupObject, insertMng, space );				
				if( mng.GridInfo != null )
					return mng.ShowChangeParametersForm();					
			}
			else
			{
				MessageBoxUtilities.ShowMessage1( Localization.GetString( "messageNoSpaceFound" ), System.Windows.Forms.MessageBoxIcon.Exclamation );
				return Result.Cancelled;
			}
			
			return Result.Succeeded;
		}
		
		/// <summary>
		/// Selects members of the picked instance's own group that lie in its space and share its
		/// category.
		/// </summary>
		public static Result SelectHddenGroupElementsInSpatialElementsSameGroup( ExternalCommandData commandData)
		{
			Document doc = commandData.Application.ActiveUIDocument.Document;
			ISelectionFilter filter = new HiddenGroupElementSelectionFilter();
			FamilyInstance hiddenGroupObject = HiddenGroupUtilities.GetHiddenGroupElementFromSelectionOrPrompt( doc, filter );
			
			List<FamilyInstance> items = new List<FamilyInstance>();
			// The single pick is wrapped in a list so it can go through the same space-lookup
			// pipeline as the multi-pick command.
			items.Add( hiddenGroupObject );
			if( items.Count > 0 )
			{
				// Maps each instance to its spatial element, drops those without one and keeps
				// distinct UniqueIds. For example, three instances in one space yield a single
				// uid.
				var spaceUids = items.Select( item => new{ famInst = item, roomEl = MyElement.GetSpatialElement( item ) } )
					.Where( a => a.roomEl != null ).Select( b => new { famInstWithRoom = b, uid = b.roomEl.UniqueId }).Select( c => c.uid ).Distinct();
				
				List<SpatialElement> spatialEls = new List<SpatialElement>();
				foreach( string uid in spaceUids )
				{
					// Each uid is resolved back to an element, and only results that are
					// SpatialElements are kept.
					SpatialElement roomEl = ElementInfoCS.GetElement( doc, uid ) as SpatialElement;
					if( roomEl != null)
						spatialEls.Add( roomEl );
				}
				
				// The old selection is cleared before either the new selection or the message, so
				// a failed lookup leaves nothing selected.
				commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
				if( spatialEls.Count > 0 )
				{
					// Group names limit the search to the picked element's group, and the category
					// list holds only the first item's category.
					List<string> uniqueGroupNames = RvtGroup.GetUniqueGroupsFromElements( items );
					List<FamilyInstance> groups = VirtualGridSubcomponent.GetAllVGSubcomponentsInSpatialElements( spatialEls, uniqueGroupNames,
					                                                                                             new List< int >(){ items[ 0 ].Category.Id.IntegerValue },
					                                                                                             filter );
					
					Utilities.Utilities.SelectElements( commandData.Application.ActiveUIDocument, groups );
				}	
				else			
				{
					MessageBoxUtilities.ShowMessage1( Localization.GetString( "messageNoSpaceFound" ), System.Windows.Forms.MessageBoxIcon.Exclamation );
					return Result.Cancelled;
				}
			}
			
			return Result.Succeeded;
		}
		
		
		/// <summary>
		/// Unlike the same-group variant, this one accepts any family instances and passes no group
		/// names. Subcomponents in the spaces are therefore matched by category alone.
		/// </summary>
		public static Result SelectHddenGroupElementsInSpatialElements( ExternalCommandData commandData )
		{
			Document doc = commandData.Application.ActiveUIDocument.Document;
			ISelectionFilter filter = new Common.SelectionFilter.FamilyInstanceFilter();
			
			List< FamilyInstance > items = HiddenGroupUtilities.GetHiddenGroupElementFromSelectionOrPromptMulti( doc, filter );
			if( items.Count > 0 )
			{
				var spaceUids = items.Select( item => new{ famInst = item, roomEl = MyElement.GetSpatialElement( item ) } )
					.Where( a => a.roomEl != null ).Select( b => new { famInstWithRoom = b, uid = b.roomEl.UniqueId }).Select( c => c.uid ).Distinct();
				
				List<SpatialElement> spatialEls = new List<SpatialElement>();
				foreach( string uid in spaceUids )
				{
					SpatialElement roomEl = ElementInfoCS.GetElement( doc, uid ) as SpatialElement;
					if( roomEl != null)
						spatialEls.Add( roomEl );
				}
				
				commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
				if( spatialEls.Count > 0 )
				{
					List<string> uniqueGroupNames = null;
					// Categories come from all non-null picks and are made distinct. For example,
					// two sprinklers and a duct terminal give two category ids.
					var filteredItems = items.Where( item => item != null ).Select( item => item.Category.Id.IntegerValue );
					List<int> catIds = filteredItems.Select( catIntValue => catIntValue ).Distinct().ToList();
					
					List<FamilyInstance> groups = VirtualGridSubcomponent.GetAllVGSubcomponentsInSpatialElements( spatialEls, uniqueGroupNames, catIds, filter );
					Utilities.Utilities.SelectElements( commandData.Application.ActiveUIDocument, groups );
				}	
				else			
				{
					MessageBoxUtilities.ShowMessage1( Localization.GetString( "messageNoSpaceFound" ), System.Windows.Forms.MessageBoxIcon.Exclamation );
					return Result.Cancelled;
				}
			}
			return Result.Succeeded;	
		}
		
		
		
	}
}
