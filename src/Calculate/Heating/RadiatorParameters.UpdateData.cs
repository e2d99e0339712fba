/*
 * Decides, room by room, which radiators should change to another type of their own family and
 * which type that should be, and returns one entry per change. Radiators are grouped by the space
 * number read from each one. For each group, the code gathers the space's heating elements and
 * windows, then subtracts the power of radiators counted in the room total from the room's
 * required power. The remaining power is split among the radiators to be retyped: by the width of
 * the window each one serves, or equally when the room has no windows. Each radiator then tries
 * its family's types in width order, optionally limited by the window width, until
 * FindRecalculatedPower accepts one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Calculate.Heating
{

    public partial class RadiatorParameters
    {
        /// <summary>
        /// The two flags are defaults for every room, and rooms without windows switch both off.
        /// filterByWidth100 only matters when filterByWidth75 is also set, because its sorting sits
        /// inside the width-75 branch. An exception outside the per-radiator try discards
        /// everything gathered so far.
        /// </summary>
        public List<InserRadiatorData> GetData4Update(List<FamilyInstance> allRadiators, bool filterByWidth75_4All = false, bool filterByWidth100_4All = false)
        {
            var res = new List<InserRadiatorData>();
            try
            {
                bool isOK = true;

                // This query is not materialised. GetSpaceNumber and ElementInfoCS therefore run
                // again each time it is enumerated: once for the room list and once more for every
                // room.
                var allRadiatorsTrio = from radIns in allRadiators
                                       let radiatorElemInfo = new ElementInfoCS(radIns, true)
                                       let parameterRoom = GetSpaceNumber(radIns)
                                       select new { familyInstance = radIns, elementInfo = radiatorElemInfo, roomNumber = parameterRoom };

                var allRooms = from r in allRadiatorsTrio
                               where (string.IsNullOrEmpty(r.roomNumber) == false)
                               select r.roomNumber;
                // Radiators whose space number is null or empty never get a room entry, so they
                // are never processed or returned.
                var allRoomsDistinct = allRooms.Distinct();

                var allSpacesCollector = new FilteredElementCollector(_document);
                var allSpaces = allSpacesCollector.OfClass(typeof(SpatialElement)).WhereElementIsNotElementType().ToList();
                // Spaces are collected once from the host document and passed to every
                // GetData_LoadAndTemperature call. Only elements that are mechanical Spaces are
                // kept; other spatial elements are dropped.
                var allSpaceElements = new List<Autodesk.Revit.DB.Mechanical.Space>();
                foreach (Autodesk.Revit.DB.Element e in allSpacesCollector)
                {
                    if (e is Autodesk.Revit.DB.Mechanical.Space space)
                    {
                        allSpaceElements.Add(space);
                    }
                }


                foreach (var roomNumber1 in allRoomsDistinct)
                {
                    // Обработка помещений
                    bool filterByWidth75 = filterByWidth75_4All;
                    bool filterByWidth100 = filterByWidth100_4All;
                    // isRoomOK true means the room has windows and power shares follow window
                    // widths. False means no windows and equal shares per radiator.
                    bool isRoomOK = true;

                    var radiatorInSpace = from r in allRadiatorsTrio
                                          where (r.roomNumber == roomNumber1)
                                          select new
                                          {
                                              familyInstance = r.familyInstance,
                                              elementInfo = r.elementInfo,
                                              roomNumber = r.roomNumber
                                          };
                    var resRadiatorInSpace = radiatorInSpace.ToList();
                    var countRadiatorInSpace = resRadiatorInSpace.Count();
                    // A group can only be empty if the same room number yields no match on
                    // re-enumeration. In that case the room is skipped.
                    if (countRadiatorInSpace > 0)
                    {
                        // есть радиаторы
                        var space = MyElement.GetSpatialElement(resRadiatorInSpace[0].elementInfo, false);
                        // The space is resolved from the first radiator of the group alone. When
                        // it cannot be found, no radiator in this room produces a result.
                        if (space != null)
                        {
                            List<ElementInfoCS> windowsInRoom = null;
                            double totalPower = 0;
                            // windowsInRoom is filled through the ref argument. Its Count is read
                            // just below without a null check, so GetAdditionalHeatingElements
                            // must assign a list.
                            var extraHeating = GetAdditionalHeatingElements(space, ref windowsInRoom, true);
                            DocumentManager.RegenerateDocument(_document);

                            // A room without windows cannot split power by window width. Both
                            // width filters are turned off, shares become equal, and every
                            // radiator whose size-lock parameter reads false is marked ChangeType,
                            // keyed by its own UniqueId.
                            if (windowsInRoom.Count == 0)
                            {
                                filterByWidth75 = false;
                                filterByWidth100 = false;
                                isRoomOK = false;
                                foreach (var findedRadiator in extraHeating.Radiators)
                                {
                                    bool sizeLockFlag = ElementInfoCS.GetParameterValueAsBooleanNotNullable(findedRadiator.Radiator.Element, SizeLock_ParameterName);
                                    if (sizeLockFlag == false)
                                    {
                                        findedRadiator.Action = RadiatorAction.ChangeType;
                                        findedRadiator.RadiatorUid = findedRadiator.Radiator.Element.UniqueId;
                                    }
                                }
                            }

                            // The entries to retype come from the room's heating set. A null
                            // result means nothing in this room is returned.
                            var resultRadiatorsCalculationChange = extraHeating.GetChangeTypeCalculation();
                            if (resultRadiatorsCalculationChange != null)
                            {
                                // Window correction runs only when the width-75 filter is still
                                // on, which excludes windowless rooms.
                                if (filterByWidth75)
                                {
                                    // Обработка окон в помещении 
                                    CorrectWidth75WindowsInRoom(ref windowsInRoom, ref resultRadiatorsCalculationChange);

                                }

                                // calc extra power

                                if (extraHeating != null)
                                {
                                    // Radiators counted in the power calculation keep their type.
                                    // For each one, its parameters are updated, the document is
                                    // regenerated, and its power is recalculated under the room's
                                    // conditions. The minimum power found is added to totalPower,
                                    // which is later subtracted from the room requirement.
                                    var addRadiators = extraHeating.GetIncludeInPowerCalculation();
                                    if (addRadiators != null)
                                    {

                                        foreach (var addRadiator in addRadiators)
                                        {
                                            UpdateParameters(addRadiator.Radiator.Element as FamilyInstance);

                                            Utilities.Utilities.RegenerateDocument(_document);
                                            var allAddRadiatorsTrio = addRadiator.Radiator;
                                            var radiatorAdd_FamilyInstance = allAddRadiatorsTrio.Element as FamilyInstance;

                                            FamilySymbol newRadiatorSymbol = null;
                                            var recalculatedPower_add = 0.0;
                                            double? recalculatedPower_min = 0.0;

                                            // Power is read from the radiator's type element, not
                                            // from the instance.
                                            var powerOverrideAdd = ElementInfoCS.GetParameterValueAsDoubleNotNullable(ElementInfoCS.GetObjectTypeAsElement(allAddRadiatorsTrio.Element), Power_ParameterName);

                                            double? resPha_add = null;
                                            double powerCoefficientTotalAdd = 0;
                                            // Load and temperature are read for the first radiator
                                            // of the room group, so every counted radiator uses
                                            // the same values.
                                            GetData_LoadAndTemperature(allSpaceElements, resRadiatorInSpace[0].elementInfo, ref resPha_add, ref powerCoefficientTotalAdd);

                                            FindRecalculatedPower(radiatorAdd_FamilyInstance.Symbol, ref newRadiatorSymbol, powerCoefficientTotalAdd, powerOverrideAdd, ref recalculatedPower_min, ref recalculatedPower_add);
                                            if (recalculatedPower_min != null)
                                            {
                                                totalPower += (double)recalculatedPower_min;
                                            }
                                        }
                                    }
                                    //Удаление радиаторов, которые не попали в расчет или 
                                    //уже входят в расчет мощность суммарной мощности радиаторов!
                                    var windowsIndexRemove = new List<int>();
                                    // Windows already served by a counted radiator are removed, so
                                    // they take no share of the remaining power.
                                    foreach (var radiator in extraHeating.Radiators)
                                    {

                                        for (int i = 0; i < windowsInRoom.Count; i++)
                                        {
                                            if ((windowsInRoom[i].Element.UniqueId == radiator.WindowsUid) && (radiator.Action == RadiatorAction.IncludeInPowerCalculation))
                                            {
                                                windowsIndexRemove.Add(i);
                                            }
                                        }
                                    }

                                    // Indices are deduplicated and removed from the highest down,
                                    // so earlier removals do not shift later ones. For example,
                                    // removing 3 and then 1 from five windows leaves indices 0, 2
                                    // and 4 of the original.
                                    foreach (var removedIndex in windowsIndexRemove.Distinct().OrderByDescending(x => x))
                                    {
                                        windowsInRoom.RemoveAt(removedIndex);
                                    }
                                }

                                // The count after removals is the number of windows still to be
                                // served. It is used as the divisor only in the isOK false branch
                                // below.
                                countRadiatorInSpace = windowsInRoom.Count();

                                double allwidth = 0;
                                int nativeIndex = -1;
                                var widthDtata = new List<WidthDtata>();
                                // Each share is its width divided by the total width. Windows 1.2
                                // and 0.8 wide give factors 0.6 and 0.4. A windowless room with
                                // three entries gives 1/3 each. If no window remains, the list
                                // stays empty and no division happens.
                                if (isOK) // по всем окнам
                                {
                                    if (isRoomOK)
                                    {
                                        foreach (var windows in windowsInRoom)
                                        {
                                            // nativeIndex is the window's position in
                                            // windowsInRoom, which matches the index FindIndex
                                            // returns later.
                                            nativeIndex++;
                                            var width = 0.0;
                                            var height = 0.0;
                                            var fi = windows.Element as FamilyInstance;
                                            InsertBeam.Util.GetWidthAndHeight(fi, ref width, ref height);
                                            allwidth += width;
                                            widthDtata.Add(new WidthDtata(nativeIndex, width));
                                        }
                                    }
                                    else
                                    {
                                        // Each change entry gets one unit of width, so every
                                        // radiator receives an equal share at the same position it
                                        // has in the loop below.
                                        foreach (var changeTypeCalculation_value in resultRadiatorsCalculationChange)
                                        {
                                            _ = changeTypeCalculation_value;
                                            nativeIndex++;
                                            var width = 1.0;
                                            allwidth += width;
                                            widthDtata.Add(new WidthDtata(nativeIndex, width));
                                        }

                                    }


                                    foreach (var widthData in widthDtata)
                                    {
                                        widthData.WidthFactor = widthData.Width / allwidth;
                                    }
                                }
                                // Reset so, in a room without windows, nativeIndex points to the
                                // share at the same position as the radiator being processed.
                                nativeIndex = -1;
                                foreach (var changeTypeCalculation_value in resultRadiatorsCalculationChange)
                                {

                                    // A failure for one radiator is swallowed, and the loop
                                    // continues with the next one.
                                    try
                                    {
                                        double allPower = 0;
                                        nativeIndex++;

                                        double? resPhaForGetNewRadiator = null;

                                        double? recalculatedPower = null;


                                        // The radiator is looked up again by RadiatorUid in the
                                        // host document. GetData_LoadAndTemperature fills the
                                        // required power and a coefficient that is later passed to
                                        // FindRecalculatedPower.
                                        var radiatorElemInfo = new ElementInfoCS(ElementInfoCS.GetElement(_document, changeTypeCalculation_value.RadiatorUid), true);
                                        GetData_LoadAndTemperature(allSpaceElements, radiatorElemInfo, ref resPhaForGetNewRadiator, ref allPower);

                                        if (resPhaForGetNewRadiator != null)
                                        {
                                            var val = (double)resPhaForGetNewRadiator;
                                            // Values within 0.001 of zero count as no load and
                                            // leave recalculatedPower null.
                                            if (Math.Abs(val) > 0.001)
                                            {
                                                recalculatedPower = val;
                                            }
                                        }

                                        // Three skips apply in order: a coefficient below 1, no
                                        // usable load, and a load under 101 W after
                                        // MyUnit.CovertToAPI converts it to internal units.
                                        if (allPower < 1)
                                        {
                                            continue;// помещение без нагрузки
                                        }
                                        if (recalculatedPower == null)
                                        {
                                            continue;
                                        }

                                        if ((double)recalculatedPower < MyUnit.CovertToAPI(101, DisplayUnitType.DUT_WATTS)) // если меньше минимального
                                        {
                                            continue;
                                        }

                                        // The 101 W check comes before this subtraction. For
                                        // example, a room needing 1500 W with 600 W already
                                        // counted leaves 900 W, and factors 0.6 and 0.4 then give
                                        // 540 W and 360 W.
                                        recalculatedPower = recalculatedPower - totalPower;

                                        if (isOK == false)
                                        {
                                            recalculatedPower = recalculatedPower / countRadiatorInSpace;
                                        }
                                        else
                                        {
                                            // In a windowed room, the share is found by the window
                                            // this radiator serves in the reduced list. In a
                                            // windowless room, it is found by loop position.
                                            var shareIndex = isRoomOK ? windowsInRoom.FindIndex(w => w.Element.UniqueId == changeTypeCalculation_value.WindowsUid) : nativeIndex;
                                            recalculatedPower = recalculatedPower * widthDtata[shareIndex].WidthFactor;
                                        }
                                        if (recalculatedPower == null)
                                        {
                                            continue;
                                        }

                                        FamilySymbol newRadiatorSymbol = null;
                                        double? recalculatedPower_min = null;
                                        double recalculatedPower_add = -1;

                                        var radiatorFamilyInstance = changeTypeCalculation_value.Radiator.Element as FamilyInstance;
                                        // All types of the radiator's own family are candidates.
                                        // Power comes from each type's parameter and width from
                                        // the family parameter FurnitureWidth.
                                        var allTypies = new List<FamilySymbol>();
                                        foreach (FamilySymbol item in radiatorFamilyInstance.Symbol.Family.Symbols)
                                        {
                                            allTypies.Add(item);
                                        }

                                        var valuesTypes = from t in allTypies
                                                          let tPower = ElementInfoCS.GetParameterValueAsDoubleNotNullable(t, Power_ParameterName)
                                                          select new
                                                          {
                                                              radiatorSymbolDouble = t,
                                                              radiatorSymbolDoubleDouble = tPower
                                                          };

                                        var valuesTypes_Info = from v in valuesTypes
                                                               select new RadiatorSymbolInfo(v.radiatorSymbolDouble, v.radiatorSymbolDoubleDouble, Common.Util.GetFamilyParameterAsDouble(v.radiatorSymbolDouble, ParameterName.FurnitureWidth));
                                        // Candidates are sorted by ascending width.
                                        var valuesTypes_Info_OrderByPower = valuesTypes_Info.OrderBy(r => r.Width).ToList();


                                        if (filterByWidth75)
                                        {

                                            Document doc = _document;
                                            // The window may live in a linked document. When
                                            // LinkedInstanceUID is set and the linked document
                                            // resolves, the window is looked up there; otherwise
                                            // it is looked up in the host document.
                                            if (string.IsNullOrEmpty(changeTypeCalculation_value.LinkedInstanceUID) == false)
                                            {
                                                var resLinkedDocumentInformation = DocumentManager.GetLinkedDocument(LinkedDocumentInformationData, changeTypeCalculation_value.LinkedInstanceUID);
                                                if (resLinkedDocumentInformation != null)
                                                {
                                                    if (resLinkedDocumentInformation.document != null)
                                                    {
                                                        doc = resLinkedDocumentInformation.document;
                                                    }

                                                }
                                            }


                                            var windowsElement = ElementInfoCS.GetElement(doc, changeTypeCalculation_value.WindowsUid);
                                            var windows = GetWindow(windowsElement);
                                            double? windowsWidth = null;
                                            // If no window is found, no type is tried.
                                            // newRadiatorSymbol stays null and the radiator is
                                            // skipped below.
                                            if (windows != null)
                                            {
                                                var ww = 0.0;
                                                var wh = 0.0;
                                                var windowsFamilyInstance = windows as FamilyInstance;
                                                InsertBeam.Util.GetWidthAndHeight(windowsFamilyInstance, ref ww, ref wh);
                                                windowsWidth = ww;
                                                // minValue is the smallest allowed radiator width, a
                                                // MinimalRadiatorWidthPercent fraction of the window
                                                // width.
                                                var minValue = (double)windowsWidth * MinimalRadiatorWidthPercent;

                                                // Types narrower than minValue are dropped, and the
                                                // rest are ordered by the gap to the next whole
                                                // multiple. With minValue 0.6, width 1.2 gives 2.0
                                                // and gap 0, 1.0 gives 1.667 and gap 0.333, and 0.7
                                                // gives 1.167 and gap 0.833, so the order is 1.2,
                                                // 1.0, 0.7. Ties keep width order.
                                                var valuesTypes_Info_Correct = from v in valuesTypes_Info_OrderByPower
                                                                               let multiple = v.Width / minValue
                                                                               let multipleChange = Math.Ceiling(multiple) - multiple
                                                                               orderby multipleChange  // ближайший в меньшую и большую сторону от минимального значения
                                                                               where v.Width >= minValue // не меньше минимального значения 
                                                                               select v;

                                                var resValuesTypes_Info_Correct = valuesTypes_Info_Correct.ToList();

                                                if (filterByWidth100)
                                                {
                                                    // With filterByWidth100, candidates are re-sorted by
                                                    // plain ascending width, so the narrowest acceptable
                                                    // type is tried first: 0.7, 1.0, 1.2 in the example.
                                                    resValuesTypes_Info_Correct = (from v in resValuesTypes_Info_Correct
                                                                                   where v.Width >= minValue // не меньше минимального значения 
                                                                                   orderby v.Width
                                                                                   select v).ToList();
                                                }
                                                foreach (var radiatorSymbolInfo in resValuesTypes_Info_Correct)
                                                {

                                                    // A true result ends the search. The ref arguments
                                                    // then hold the chosen type, the minimum power and
                                                    // the added power.
                                                    if (FindRecalculatedPower(radiatorSymbolInfo.symbol, ref newRadiatorSymbol, allPower, recalculatedPower, ref recalculatedPower_min, ref recalculatedPower_add))
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {

                                            // Without the width filter, every type of the family
                                            // is tried from the narrowest up.
                                            foreach (var radiatorSymbolInfo in valuesTypes_Info_OrderByPower)
                                            {
                                                if (FindRecalculatedPower(radiatorSymbolInfo.symbol, ref newRadiatorSymbol, allPower, recalculatedPower, ref recalculatedPower_min, ref recalculatedPower_add))
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        // No accepted type means no result for this radiator.
                                        if (recalculatedPower_min == null)
                                        {
                                            continue;
                                        }
                                        if (newRadiatorSymbol == null)
                                        {
                                            continue;
                                        }
                                        // Each entry pairs the original radiator element with its
                                        // new type and powers. It also carries the room's heating
                                        // set and whether the room has windows.
                                        res.Add(new InserRadiatorData(radiatorElemInfo.Element, newRadiatorSymbol, recalculatedPower_add, (double)recalculatedPower_min, extraHeating, isRoomOK));
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }

                        }


                    }

                }

            }
            catch (Exception se)
            {
                // The error is logged and an empty list is returned, dropping results from rooms
                // already processed.
                DebugUtilities.WriteLine(" GetData(List<FamilyInstance> allRadiators)  ", se);
                return new List<InserRadiatorData>();
            }

            // Only radiators for which a new type was found appear here.
            return res;
        }
    }
}
