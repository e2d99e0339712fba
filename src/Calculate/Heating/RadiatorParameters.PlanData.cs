/*
 * Proposes a radiator type and an output for each element in a list, grouping the elements by the
 * number of the room or space they belong to. The candidates are all types of the given symbol's
 * family, sorted by their width parameter. Each room's load is reduced by the rescaled output of
 * heaters already counted for that room, and the rest is split among the room's remaining elements
 * in proportion to their widths. For each element, candidate types are passed in order to
 * FindRecalculatedPower until one is accepted, and that type and its powers become an
 * InserRadiatorData.
 */
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Calculate.Heating
{
    public partial class RadiatorParameters
    {
        #region Radiators        

        /// <summary>
        /// Returns one entry per element that passes every check. filterByWidth75 keeps only types
        /// wider than MinimalRadiatorWidthPercent of the element's width. filterByWidth100 is read
        /// only when filterByWidth75 is set, and it also requires the type to be at least as wide
        /// as the element.
        /// </summary>
        public List<InserRadiatorData> GetData(FamilySymbol familySymbol, List<Element> relatedElements, bool filterByWidth75 = false, bool filterByWidth100 = false)
        {
            List<InserRadiatorData> radiatorsInfo = new List<InserRadiatorData>();

            try
            {
                // Always true here, so loads are split by width share and the equal split by count
                // further down is never taken.
                bool filterByBeginningRoom1Number = true;

                Family family = null;

                if (familySymbol.Family != null)
                {
                    family = familySymbol.Family;
                }
                // A symbol without a family yields an empty list.
                if (family == null)
                {
                    return radiatorsInfo;
                }

                List<FamilySymbol> symbols = new List<FamilySymbol>();

                foreach (FamilySymbol symbol in family.Symbols)
                {

                    symbols.Add(symbol);
                }

                // Types are ordered by ascending width, so in the unfiltered loop the first type
                // that FindRecalculatedPower accepts is the narrowest one that fits. symbolPower
                // is computed but plays no part in the ordering.
                List<RadiatorSymbolInfo> symbolSortByWidth = (from symbol in symbols
                                                              let symbolWidth = Common.Util.GetFamilyParameterAsDouble(symbol, ParameterName.FurnitureWidth)
                                                              let symbolPower = Common.Util.GetFamilyParameterAsDouble(symbol, Power_ParameterName)
                                                              let symbolInfo = new RadiatorSymbolInfo(symbol, symbolWidth)
                                                              orderby symbolWidth
                                                              select symbolInfo).ToList();

                // Takes the distinct numbers of the rooms or spaces the elements resolve to.
                // Elements with no spatial element or no number never get a result.
                IEnumerable<string> spatials = (from element in relatedElements
                                                let info = new Common.ElementInfoCS(element)
                                                let spatial = MyElement.GetSpatialElement(info, true)
                                                let number = spatial == null ? null : spatial.Number
                                                where number != null
                                                select number).Distinct();

                FilteredElementCollector collector = new FilteredElementCollector(familySymbol.Document);
                collector.OfClass(typeof(SpatialElement)).WhereElementIsNotElementType().ToList<Element>();

                // Only Space instances are kept from the collected spatial elements, and this list
                // is what GetData_LoadAndTemperature receives to read loads and temperatures.
                List<Autodesk.Revit.DB.Mechanical.Space> roomsAndSpaces = new List<Autodesk.Revit.DB.Mechanical.Space>();
                foreach (Element e in collector)
                {
                    Autodesk.Revit.DB.Mechanical.Space s = e as Autodesk.Revit.DB.Mechanical.Space;
                    if (s != null)
                    {
                        roomsAndSpaces.Add(s);
                    }
                }

                foreach (string roomNumber1 in spatials)
                {
                    // Each element's spatial element is resolved again to pick the ones in the
                    // current room, so this lookup runs once per room for every element.
                    var roomElements = (from element in relatedElements
                                        let info = new ElementInfoCS(element)
                                        let spatial = MyElement.GetSpatialElement(info, true)
                                        let number = spatial == null ? null : spatial.Number
                                        where number == roomNumber1
                                        select new { number, element, elementInfo = info }).ToList();

                    int count = roomElements.Count();

                    if (count == 0) continue;

                    // The room's first element stands for the whole room, both to find its spatial
                    // element here and to read its temperature for the existing heaters below.
                    SpatialElement spatialElement = MyElement.GetSpatialElement(roomElements[0].elementInfo, true);

                    if (spatialElement == null) continue;
                    
                    List<ElementInfoCS> heatingElements = new List<ElementInfoCS>();
                    foreach (var t in roomElements)
                    {
                        heatingElements.Add(t.elementInfo);
                    }

                    // Reset for each room. It holds the summed output of heaters already in the
                    // room, which is later subtracted from each element's load.
                    double correctPower = 0;

                    // heatingElements is passed by ref and may be changed by the call. The
                    // returned data decides both the power correction and which elements are
                    // dropped.
                    FoundRadiatorsData foundElements = GetAdditionalHeatingElements(spatialElement, ref heatingElements, false);
                    foundElements.CheckBehavior(family);

                    // Рассчитать мощность уже добавленных
                    if (foundElements != null)
                    {
                        // Each counted heater's type power parameter is rescaled to the room
                        // temperature, and the resulting power_max is added to correctPower. For
                        // example, two heaters rescaled to 300 and 500 give a correctPower of 800.
                        List<FoundRadiator> included = foundElements.GetIncludeInPowerCalculation();
                        if (included != null)
                        {
                            foreach (FoundRadiator fr in included)
                            {
                                ElementInfoCS elementInfo = fr.Radiator;
                                FamilyInstance fi = elementInfo.Element as FamilyInstance;
                                FamilySymbol fs = null;
                                double power_recomend = 0;
                                double? power_max = 0;
                                double? power = ElementInfoCS.GetParameterValueAsDoubleNotNullable(ElementInfoCS.GetObjectTypeAsElement(elementInfo.Element), Power_ParameterName);

                               
                                double? temperature_absolute = null;
                                 
                                double temperature = 0;

                                // The value returned in temperature_absolute is ignored. Only the room
                                // temperature is needed to rescale the existing heater's output.
                                GetData_LoadAndTemperature(roomsAndSpaces, roomElements[0].elementInfo, ref temperature_absolute, ref temperature);

                                // fs and power_recomend are filled here but not used further; only
                                // power_max is summed.
                                FindRecalculatedPower(fi.Symbol, ref fs, temperature, power, ref power_max, ref power_recomend);

                                if (power_max != null)
                                    correctPower += (double)power_max;
                            }
                        }

                        // Elements whose UniqueId equals a counted heater's WindowsUid already
                        // have heating. They are removed, so they get no new radiator and take no
                        // width share below.
                        List<int> removeIndex = new List<int>();

                        foreach (FoundRadiator fr in foundElements.Radiators)
                        {
                            for (int i = 0; i < roomElements.Count; i++)
                            {
                                if (roomElements[i].elementInfo.Element.UniqueId == fr.WindowsUid && fr.Action == RadiatorAction.IncludeInPowerCalculation)
                                {
                                    removeIndex.Add(i);
                                }
                            }

                            // count is reassigned inside this loop, before the removals, so it
                            // still holds the number of elements the room had before removal.
                            count = roomElements.Count();
                        }

                        // Indices are removed from highest to lowest so that earlier removals do
                        // not shift later ones. A window matched by two heaters gets two equal
                        // indices, so duplicates are dropped before removal.
                        foreach (int i in removeIndex.Distinct().OrderByDescending(index => index))
                        {
                            roomElements.RemoveAt(i);
                        }
                    }

                    // Each remaining element's share is its width divided by the total width. For
                    // example, widths 1.0 and 3.0 give factors 0.25 and 0.75.
                    double radiatorsWidthSumm = 0;
                    int n = -1;


                    List<WidthDtata> wd = new List<WidthDtata>();

                    if (filterByBeginningRoom1Number)
                    {
                        foreach (var hEI in roomElements)
                        {
                            n++;
                            double width = 0;
                            double height = 0;
                            FamilyInstance fi = hEI.element as FamilyInstance;
                            InsertBeam.Util.GetWidthAndHeight(fi, ref width, ref height);
                            radiatorsWidthSumm += width;
                            wd.Add(new WidthDtata(n, width));
                        }

                        foreach (var info in wd)
                        {
                            info.WidthFactor = info.Width / radiatorsWidthSumm;
                        }
                    }

                    // n is reset so that wd[n] lines up with roomElements, which does not change
                    // between the two loops.
                    n = -1;

                    foreach (var hEI in roomElements)
                    {
                        // A failure while handling one element skips only that element, and the
                        // rest of the room is still processed.
                        try
                        {
                            double temperature = 0;

                            n++;
                            double? power_max = null;
                            double? power_recomend = null;
                            double? power = null;
                            // Reads the element's load into power and the room temperature into
                            // temperature. A null load, or one within 0.001 of zero, leaves
                            // power_max null and the element is skipped.
                            GetData_LoadAndTemperature(roomsAndSpaces, hEI.elementInfo, ref power, ref temperature);
                            if (power != null)
                            {
                                double t = (double)power;
                                if (Math.Abs(t) > 0.001)
                                {
                                    power_max = t;
                                }
                            }
                            // Elements whose temperature is below 1 are skipped.
                            if (temperature < 1) continue;
                            if (power_max == null) continue;

                            const double minimalCheckLevelWatt = 101.0;

                            // The 101 W threshold is converted to the units of the load before the
                            // comparison. The check uses the load before the existing heaters are
                            // subtracted.
                            double minimalCheckLevelFoot = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.MyUnit.CovertToAPI(minimalCheckLevelWatt, DisplayUnitType.DUT_WATTS);
                            if (power_max < minimalCheckLevelFoot) continue;

                            // Если есть другие приборы отопления - вычитаем их мощности
                            power_max = power_max - correctPower;
                            // If the existing heaters already cover the load, no radiator is
                            // proposed for this element.
                            if (power_max <= 0) continue;

                            if (!filterByBeginningRoom1Number)
                            {
                                power_recomend = power_max / count;
                            }
                            else
                            {
                                // For example, a load of 2000 minus a correctPower of 400 leaves
                                // 1600, and factors of 0.25 and 0.75 ask the two elements for 400
                                // and 1200.
                                power_recomend = power_max * wd[n].WidthFactor;
                            }

                            if (power_recomend == null) continue;
                            FamilySymbol fs = null;
                            double? power_recomend_new = null;
                            // The value -1 means no type has been accepted yet.
                            // FindRecalculatedPower fills fs, power_recomend_new and power_max_new
                            // through ref.
                            double power_max_new = -1.0;

                            if (filterByWidth75)
                            {
                                double widthInterval = MinimalRadiatorWidthPercent;
                                double width = 0;
                                double height = 0;
                                FamilyInstance fi = hEI.elementInfo.Element as FamilyInstance;
                                InsertBeam.Util.GetWidthAndHeight(fi, ref width, ref height);
                                // For example, an element width of 1.2 with
                                // MinimalRadiatorWidthPercent at 0.75 gives a minValue of 0.9.
                                // Only types strictly wider than 0.9 are then tried, narrowest
                                // first and then lowest power first.
                                double minValue = width * widthInterval;
                                List<RadiatorSymbolInfo> info2 = (from rsi in symbolSortByWidth
                                                                  let radiatorWidth = rsi.Width
                                                                  let radiatorPower = Common.Util.GetFamilyParameterAsDouble(rsi.symbol, Power_ParameterName)
                                                                  orderby radiatorWidth, radiatorPower
                                                                  where radiatorWidth > minValue
                                                                  select rsi).ToList();

                                List<RadiatorSymbolInfo> override_info2 = info2;
                                if (filterByWidth100)
                                {
                                    // With both flags set, a type must be at least as wide as the
                                    // element. If no type qualifies, nothing is tried and the
                                    // element is skipped by the checks below.
                                    override_info2 = info2.Where(rsi => rsi.Width >= width).OrderBy(rsi => rsi.Width).ToList();
                                }

                                foreach (var rsI in override_info2)
                                {
                                    // The loop stops at the first type that FindRecalculatedPower
                                    // accepts.
                                    if (FindRecalculatedPower(rsI.symbol, ref fs, temperature, power_recomend, ref power_recomend_new, ref power_max_new))
                                    {
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // Without width filtering, every type of the family is tried in
                                // order of ascending width.
                                foreach (var rsI in symbolSortByWidth)
                                {
                                    if (FindRecalculatedPower(rsI.symbol, ref fs, temperature, power_recomend, ref power_recomend_new, ref power_max_new))
                                    {
                                        break;
                                    }
                                }
                            }

                            // An entry needs both a recommended output and a type. It also carries
                            // the room's found heater data, which is shared by every entry from
                            // the same room.
                            if (power_recomend_new == null) continue;
                            if (fs == null) continue;
                            radiatorsInfo.Add(new InserRadiatorData(hEI.element, fs, power_max_new, (double)power_recomend_new, foundElements, true));
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
            }
            catch (Exception ex2)
            {
                // A failure outside the per-element block throws away the results from every room,
                // not only the current one.
                return new List<InserRadiatorData>();
            }

            return radiatorsInfo;
        }

        #endregion Radiators

    }
}
