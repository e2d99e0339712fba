/*
 * Refreshes the heating units placed by the add-in, and the stored records that tie each unit to a
 * window. The public UpdateRadiators first moves stored units onto the finish-face room boundary
 * nearest their window, dropping records whose unit is gone. It then gathers mechanical-equipment
 * family instances that have sub-components, either across the document or per room number.
 * GetData4Update turns these into update data, and the private overload writes type, flow and
 * pressure-drop parameters back while tracking changed elements. The window helpers resolve a
 * window-centre sub-component to its host window, and GetSchema caches the extensible-storage
 * schema.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ac.Gui.Forms;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Persistence;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.MEP.Utilities;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Calculate.Heating
{
	public partial class RadiatorParameters
	{

		/// <summary>
		/// Runs the whole refresh and only logs failures. If an exception occurs before the private
		/// overload replaces changedElements, the caller's set keeps its incoming value.
		/// </summary>
		public void UpdateRadiators(ref ElementSet changedElements, List<Element> roomsElements, bool showProgress)
		{
			bool correctPositions = false;
			bool correctElementSize = false;
			try
			{
				// LayoutValue picks the minimal width share and which corrections GetData4Update
				// applies. "2" gives 0.75 with positions only, "3" gives 0.75 with positions and
				// sizes, "4" gives 0.65 with both, and "5" gives 0.65 with positions only. Any
				// other value keeps the current MinimalRadiatorWidthPercent and leaves both flags
				// false.
				if (LayoutValue == "2")
				{
					MinimalRadiatorWidthPercent = 0.75;
					correctPositions = true;
				}
				else if (LayoutValue == "3")
				{
					MinimalRadiatorWidthPercent = 0.75;
					correctPositions = true;
					correctElementSize = true;
				}
				else if (LayoutValue == "4")
				{
					MinimalRadiatorWidthPercent = 0.65;
					correctPositions = true;
					correctElementSize = true;
				}
				else if (LayoutValue == "5")
				{
					MinimalRadiatorWidthPercent = 0.65;
					correctPositions = true;
				}

				if (showProgress)
				{

					ProgressUtilities.ShowByCode("globalCaptionProceedingData");
					Progress.ProgressMargue();
				}

				// Positions are corrected before collecting, so the data built below reads the
				// moved locations; this call ends with a document regeneration.
				CorrectRadiatorsPositions();



				FilteredElementCollector collector = new FilteredElementCollector(_document);

				List<FamilyInstance> founds = null;
				// With no room list the whole document is scanned, and only family instances with
				// at least one sub-component are kept.
				if (roomsElements == null)
				{
					collector.OfCategory(BuiltInCategory.OST_MechanicalEquipment).WhereElementIsNotElementType();

					List<FamilyInstance> familyInstances = (from m in collector
															select new
															{
																element = m,
																instance = m as FamilyInstance
															} into m
															where !((m.instance == null || m.instance.SubComponents == null ? true : m.instance.SubComponents.Size <= 0))
															select m.instance).ToList<FamilyInstance>();

					founds = familyInstances;



				}
				else
				{
					founds = new List<FamilyInstance>();
					// Units are matched to each room by room number, taken once per number.
					HashSet<string> roomNumbers = new HashSet<string>();
					foreach (Element roomsElement in roomsElements)
					{
						// A failure for one room, such as a room element whose spatial element
						// cannot be resolved, is logged and the loop moves on to the next room.
						try
						{
							ElementInfoCS elInfoCS = new ElementInfoCS(roomsElement, true);
							SpatialElement spatialElement = MyElement.GetSpatialElement(elInfoCS, false);
							string roomNumber = spatialElement.Number;
							if (!roomNumbers.Add(roomNumber))
							{
								continue;
							}
							// For each distinct room number the collector is rebuilt and every
							// equipment element is resolved to its room, so the cost grows with
							// rooms times equipment. An element with no room gets a null number.
							collector = new FilteredElementCollector(_document);
							collector.OfCategory(BuiltInCategory.OST_MechanicalEquipment).WhereElementIsNotElementType();
							List<FamilyInstance> lfa = (from m in collector
														select new
														{
															element = m,
															inf = new ElementInfoCS(m, true)
														} into m
														select new
														{
															source = m,
															TgtRoom = MyElement.GetSpatialElement(m.inf, false)
														} into m
														select new
														{
															source = m,
															number = m.TgtRoom != null ? m.TgtRoom.Number : null
														} into m
														select new
														{
															source = m,
															instance = m.source.source.element as FamilyInstance
														} into m
														where m.source.number == roomNumber && m.instance != null && m.instance.SubComponents != null && m.instance.SubComponents.Size > 0
														select m.instance).ToList<FamilyInstance>();
							foreach (FamilyInstance fa in lfa)
							{
								founds.Add(fa);
							}
						}
						catch (Exception ex)
						{
							DebugUtilities.WriteLine(" UpdateRadiators == 1 ", ex);
						}
					}
				}

				System.GC.Collect(); // Мусоросборщик, освобождает память занятую объектом

				// GetData4Update receives the layout flags chosen above, and its list drives the
				// parameter writes.
				List<InserRadiatorData> list = GetData4Update(founds, correctPositions, correctElementSize);



				UpdateRadiators(list, ref changedElements);

				System.GC.Collect(); // Мусоросборщик, освобождает память занятую объектом
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" UpdateRadiators(ref ElementSet changedElements)  ", ex);
			}
		}

		/// <summary>
		/// Walks every row of the stored unit-window table and collects the codes of rows to drop.
		/// It refreshes the serialization only when there is something to drop, then regenerates.
		/// An exception from any row ends the loop and skips both the refresh and the regeneration;
		/// it is only logged.
		/// </summary>
		private void CorrectRadiatorsPositions()
		{
			try
			{

				List<string> deletedUids = new List<string>();
				DataTable dtInsertedData = InsertedRadiatorDataPersistenceData.GetDataTableMain();
				foreach (DataRow dr in dtInsertedData.Rows)
				{
					CorrectRadiatorsPositions(dr, ref deletedUids);
				}

				// удаляем мусор
				if (deletedUids.Count > 0)
				{
					InsertedRadiatorDataPersistenceData.RefreshSerialization(deletedUids);
				}

				DocumentManager.RegenerateDocument(_document);
			}

			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" aaaa  ", ex);
			}
		}

		/// <summary>
		/// Repairs one stored pair: GetData resolves the unit and its window from the row, and the
		/// middle output is ignored.
		/// </summary>
		private void CorrectRadiatorsPositions(DataRow dr, ref List<string> deletedUids)
		{

			Element win = null;
			Element radiator = null;
			InsertedRadiatorDataPersistenceData.GetData(dr, out radiator, out var _, out win);

			// If the unit is gone, only this row's code is queued for removal. If only the window
			// is gone, the unit's stored data is deleted through DeleteElement.
			if (radiator == null || win == null)
			{
				if (radiator == null)
				{
					deletedUids.Add(dr[ProjectInfoPersistence.Code_FieldName].ToString());
				}
				else
				{
					InsertedRadiatorDataPersistenceData.DeleteElement(radiator, ref deletedUids);
				}
				return;
			}

			XYZ checkPoint = null;
			XYZ lpRadiator = null;



			// checkPoint becomes the boundary point nearest the window at the unit's height, and
			// lpRadiator becomes the unit's own location point.
			GetInsertedRadiatorData(win, radiator, ref checkPoint, ref lpRadiator);


			if (lpRadiator != null)
			{
				double dist = checkPoint.DistanceTo(lpRadiator);

				// Offsets of 0.001 internal units or less count as already in place, so rounding
				// noise does not trigger a move.
				if (dist > 0.001)
				{
					// The offset runs from the unit's point to the boundary point. For example,
					// checkPoint (10, 5, z) and lpRadiator (10, 4.5, z) give a translation of (0,
					// 0.5, 0). The unit is moved by that offset.
					XYZ translation = checkPoint - lpRadiator;
					ElementTransformUtilities.MoveElement(radiator, translation, true);

				}
			}
		}

		/// <summary>
		/// Обновляет данные в радиаторах 
		/// </summary>
		/// <param name="list"></param>
		/// <param name="changedElements">Изменненные элементы, чтобы можно было отменить транзакцию</param>
		private void UpdateRadiators(List<InserRadiatorData> list, ref ElementSet changedElements)
		{
			// A fresh set replaces whatever the caller passed, so only units retyped in this call
			// are listed.
			changedElements = new ElementSet();
			Progress.SetStatus(Localization.GetString("messgeUpdatingProject"));
			Progress.ProgressInit(list.Count);


			// Progress advances once per item even when the item fails, because ProgressNext sits
			// outside the try.
			foreach (InserRadiatorData inf in list)
			{
				try
				{
					FamilyInstance newRadiator = null;

					// чтобы комната с окнам и без для расчета привязывались к одному объекту единообразно
					if (!inf.RoomWithWindows || (inf.RelatedElement != null && inf.RelatedElement.Category != null && inf.RelatedElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_MechanicalEquipment))
					{
						// For a room without windows, or a related element that is itself
						// mechanical equipment, the related element is taken as the unit to
						// update.
						inf.FoundRadiatorUid = inf.RelatedElement.UniqueId;
					}

					// просто  окно найденное или другое подходящее
					if (!string.IsNullOrEmpty(inf.FoundRadiatorUid))
					{
						// The stored unique id is resolved in this document. The found unit is
						// switched to the family type chosen in the update data and recorded so
						// the change can be undone.
						newRadiator = ElementInfoCS.GetElement(_document, inf.FoundRadiatorUid) as FamilyInstance;
						if (newRadiator != null)
						{
							Element el = newRadiator;
							ElementInfoCS.ChangeTypeId(ref el, inf.FamilySymbol.Id);
							changedElements.Insert(newRadiator);
						}
						Utilities.Utilities.RegenerateDocument(_document);
					}

					try
					{
						// Parameters are computed from the unit as it stands after the type
						// change. Flow comes from the recalculated power and feeds both pressure
						// drops.
						RadiatorParameters rp = new RadiatorParameters(newRadiator, true);
						double flow = rp.GetFlow(inf.RecalculatedPower);

						// Each parameter write has its own try, so a missing or read-only
						// parameter skips only that value.
						try
						{
							ElementInfoCS.SetParameterValue(newRadiator, FactorTC_ParameterName, inf.FactorTC);
						}
						catch (Exception ex2)
						{
						}
						try
						{
							ElementInfoCS.SetParameterValue(newRadiator, Flow_ParameterName, flow);
							Utilities.Utilities.RegenerateDocument(_document);
						}
						catch (Exception ex2)
						{ }

						try
						{
							double pressureDropR = rp.GetPressureDropR(flow);
							ElementInfoCS.SetParameterValue(newRadiator, PressureDropR_ParameterName, pressureDropR);
						}
						catch (Exception ex2)
						{ }

						try
						{
							double pressureDropV = rp.GetPressureDropV(flow);
							ElementInfoCS.SetParameterValue(newRadiator, PressureDropV_ParameterName, pressureDropV);
						}
						catch (Exception ex2)
						{ }
						Utilities.Utilities.RegenerateDocument(_document);
					}
					catch (Exception ex3)
					{
					}
				}
				catch (Exception ex)
				{
					DebugUtilities.WriteLine(" Update(List<RadiatorParameters.InserRadiatorData> list, ref ElementSet changedElements)  ", ex);
				}



				Progress.ProgressNext();
			}


			// The progress bar returns to marquee mode once all items are done.
			Progress.ProgressMargue();
		}

		/// <summary>
		/// Recounts radiators from zero on each call and refreshes the parameters of each
		/// mechanical-equipment instance that IsRadiator accepts.
		/// </summary>
		public void UpdateParameters()
		{
			FilteredElementCollector coll = new FilteredElementCollector(_document);
			coll.OfCategory(BuiltInCategory.OST_MechanicalEquipment).WhereElementIsNotElementType();
			RadiatorsCount = 0;
			foreach (Element element2 in coll)
			{
				if (IsRadiator(element2 as FamilyInstance))
				{
					RadiatorsCount++;
					UpdateParameters(element2 as FamilyInstance);
				}
			}
		}

		/// <summary>
		/// Adds every sub-component named WindowCenter_FamilyName to the list. The instance itself
		/// is added only when none is found or it has no sub-components. For example, one centre
		/// marker adds just that marker, and two markers add both.
		/// </summary>
		public static void AddWindow(ref List<Element> relatedElements, FamilyInstance familyInstance)
		{
			if (familyInstance.SubComponents != null && familyInstance.SubComponents.Size > 0)
			{
				bool founded = false;
				foreach (FamilyInstance subElement in familyInstance.SubComponents)
				{
					if (subElement.Name == WindowCenter_FamilyName)
					{
						relatedElements.Add(subElement);
						founded = true;
					}
				}
				if (founded)
				{
					return;
				}
			}
			relatedElements.Add(familyInstance);
		}

		/// <summary>
		/// Records the window only when AddWindow produced exactly one element, so an instance with
		/// two or more centre markers adds nothing.
		/// </summary>
		public static void AddWindow(ref List<ElementInfoCS> _windowsInRoom, Element element)
		{
			List<Element> rl = new List<Element>();
			AddWindow(ref rl, element as FamilyInstance);
			if (rl != null && rl.Count == 1)
			{
				_windowsInRoom.Add(new ElementInfoCS(rl[0], true));
			}
		}


		/// <summary>
		/// Returns the single element AddWindow yields, either the centre marker or the instance
		/// itself. It returns null when several markers make the result ambiguous.
		/// </summary>
		public static Element GetWindow(Element element)
		{
			List<Element> rl = new List<Element>();
			AddWindow(ref rl, element as FamilyInstance);
			if (rl != null && rl.Count == 1)
			{
				return rl[0];
			}
			return null;
		}

		/// <summary>
		/// Maps an element back to the actual window. A window-category instance is returned as is,
		/// and a centre marker whose parent is a window returns the parent; anything else gives
		/// null.
		/// </summary>
		public static Element GetWindowReal(Element element)
		{
			FamilyInstance win = element as FamilyInstance;
			if (win == null)
			{
				return null;
			}
			if (win.Category == null)
			{
				return null;
			}
			if (win.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
			{
				return win;
			}
			if (win.Name == WindowCenter_FamilyName && win.SuperComponent != null && win.SuperComponent.Category != null && win.SuperComponent.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
			{
				return win.SuperComponent;
			}
			return null;
		}

		/// <summary>
		/// Builds a record of the element's unique id, plus the link instance's unique id when the
		/// element lies in a linked document with a known instance, then serializes it. Nothing
		/// happens when the schema cannot be obtained.
		/// </summary>
		public void _old_SerializeInsertedRadiatorData(Element relatedElement, List<LinkedDocumentInformation> documentsInfo)
		{
			Schema schema = GetSchema(true);
			if (schema != null)
			{
				string linkedInstanceUID = null;
				LinkedDocumentInformation linkedDocument = DocumentManager.GetLinkedDocument(documentsInfo, relatedElement);
				if (linkedDocument != null && linkedDocument.instance != null)
				{
					linkedInstanceUID = linkedDocument.instance.UniqueId;
				}
				InsertedRadiatorData insertedRadiatorData = new InsertedRadiatorData
				{
					WindowUID = relatedElement.UniqueId,
					LinkedInstanceUID = linkedInstanceUID
				};
				PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.Serializer.SerializeXml(insertedRadiatorData);
				DocumentManager.RegenerateDocument(_document);
			}
		}

		/// <summary>
		/// Delegates to the persistence store, passing false as the third argument.
		/// </summary>
		public void AddInsertedRadiatorData(Element radiator, Element relatedElement)
		{
			InsertedRadiatorDataPersistenceData.AddInsertedRadiatorData(radiator, relatedElement, false);
		}



		/// <summary>
		/// Builds the same record keyed on the window; a window in the host document leaves
		/// LinkedInstanceUID null.
		/// </summary>
		public void SerializeInsertedRadiatorData(Element radiator, Element window, List<LinkedDocumentInformation> documentsInfo)
		{
			Schema schema = GetSchema(true);
			if (schema != null)
			{
				string linkedInstanceUID = null;
				LinkedDocumentInformation linkedDocument = DocumentManager.GetLinkedDocument(documentsInfo, window);
				if (linkedDocument != null && linkedDocument.instance != null)
				{
					linkedInstanceUID = linkedDocument.instance.UniqueId;
				}
				InsertedRadiatorData insertedRadiatorData = new InsertedRadiatorData
				{
					WindowUID = window.UniqueId,
					LinkedInstanceUID = linkedInstanceUID
				};
				PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.Serializer.SerializeXml(insertedRadiatorData);
				DocumentManager.RegenerateDocument(_document);
			}
		}

		/// <summary>
		/// Returns the cached schema. With createIfNotExist false and nothing cached it returns
		/// null, so lookups never create storage.
		/// </summary>
		public Schema GetSchema(bool createIfNotExist)
		{
			if (_schema != null)
			{
				return _schema;
			}
			if (createIfNotExist)
			{
				_schema = MySchema.GetOrCreateSchema(InsertedRadiatorData1_SchemaName, new Guid(InsertedRadiatorData1_GUID), InsertedRadiatorData1_FieldName, InsertedRadiatorData1_Documentation);
			}
			return _schema;
		}

		/// <summary>
		/// Moves each additional unit onto its target point when that point can be found and lies
		/// more than 0.001 away. If any unit moved, both ref arguments are rebuilt through
		/// GetAdditionalHeatingElements, so the caller sees windows and units after the move.
		/// </summary>
		private void CorrectRadiatorsPositions1(ref FoundRadiatorsData addtitionalRadiators, ref List<ElementInfoCS> windowsInRoom, SpatialElement spatialElement)
		{

			bool needUpdate = false;

			foreach (FoundRadiator fr in addtitionalRadiators.Radiators)
			{


				XYZ checkPoint = null;
				XYZ lpRadiator = null;


				GetInsertedRadiatorData(spatialElement, fr.Radiator.Element, ref checkPoint, ref lpRadiator);

				if (lpRadiator != null)
				{
					double dist = checkPoint.DistanceTo(lpRadiator);

					if (dist > 0.001)
					{
						XYZ translation = checkPoint - lpRadiator;
						ElementTransformUtilities.MoveElement(fr.Radiator.Element, translation, true);
						needUpdate = true;
					}
				}
			}

			if (needUpdate)
			{
				windowsInRoom = null;
				addtitionalRadiators = GetAdditionalHeatingElements(spatialElement, ref windowsInRoom, true);
			}
		}


		/// <summary>
		/// Wrapper that discards the window and link id outputs.
		/// </summary>
		public void GetInsertedRadiatorData(SpatialElement spatialElement, Element radiator, ref XYZ checkPoint, ref XYZ lpRadiator)
		{
			FamilyInstance wind = null;
			string linkedInstanceUID = null;
			GetInsertedRadiatorData(spatialElement, radiator, ref checkPoint, ref lpRadiator, ref wind, ref linkedInstanceUID);
		}

		/// <summary>
		/// Runs the same lookup and returns only the window output, which stays null unless the
		/// full overload assigns it.
		/// </summary>
		public FamilyInstance GetInsertedRadiatorDataWindow(SpatialElement spatialElement, Element radiator)
		{
			XYZ checkPoint = null;
			XYZ lpRadiator = null;
			FamilyInstance wind = null;
			string linkedInstanceUID = null;

			GetInsertedRadiatorData(spatialElement, radiator, ref checkPoint, ref lpRadiator, ref wind, ref linkedInstanceUID);
			return wind;
		}



		/// <summary>
		/// Returns at once, without touching the outputs, when no schema exists yet; otherwise it
		/// reads the room's boundary curves at the finish face.
		/// </summary>
		public void GetInsertedRadiatorData(SpatialElement spatialElement, Element radiator, ref XYZ checkPoint, ref XYZ lpRadiator, ref FamilyInstance wind, ref string linkedInstanceUID)
		{

			Schema _schema = GetSchema(false);
			if (_schema == null)
			{
				return;
			}

			SpatialElementBoundaryOptions opt = new SpatialElementBoundaryOptions();
			opt.SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish;
			List<Curve> curves = SpatialElementUtilities.GetBoundaryCurveList(spatialElement, opt);
		}

		/// <summary>
		/// Finds the room holding the window, takes its finish-face boundary, and projects the
		/// window's location onto the nearest boundary curve.
		/// </summary>
		public void GetInsertedRadiatorData(Element window, Element radiator, ref XYZ checkPoint, ref XYZ lpRadiator)
		{
			ElementInfoCS element = new ElementInfoCS(window, null, true, LinkedDocumentInformationData);
			SpatialElement te = MyElement.GetSpatialElement(element, false);
			SpatialElementBoundaryOptions opt = new SpatialElementBoundaryOptions();

			opt.SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish;
			List<Curve> curves = SpatialElementUtilities.GetBoundaryCurveList(te, opt);
			XYZ checkPointN = null;
			lpRadiator = MyGeometry.GetLocationPointPoint(radiator);

			// A window from a linked document is mapped into host coordinates through the link
			// instance transform, so it is compared with host-side boundaries and the unit.
			LinkedDocumentInformation linkedDocument = DocumentManager.GetLinkedDocument(LinkedDocumentInformationData, window);
			if (linkedDocument != null)
			{
				var windPt = MyGeometry.GetLocationPointPoint(window);
				checkPointN = linkedDocument.instance.GetTransform().OfPoint(windPt);
			}
			if (checkPointN == null)
			{
				checkPointN = MyGeometry.GetLocationPointPoint(window);
			}

			XYZ checkPointF = null;
			MyGeometry.GetNearestCurve(curves, checkPointN, ref checkPointF);

			// The target keeps the unit's own Z, so corrections only move it horizontally. For
			// example, a boundary point (3, 7.2, 0) and a unit at height 1.5 give (3, 7.2, 1.5).
			checkPoint = new XYZ(checkPointF.X, checkPointF.Y, lpRadiator.Z);
		}
	}
}
