/*
 * Computes heating-radiator values in a Revit model. It finds the temperature and design heating
 * load of the room or space around a radiator and corrects the radiator's rated power with a
 * temperature factor. From that power it derives the water flow, and from the flow the pressure
 * drops across the valve and the radiator. Temperatures are looked up in the Room first, then in a
 * Space lying in that Room, then in that Space's Zone. UpdateParameters writes the factor, then
 * the flow, then both pressure drops, regenerating the document between writes. Most failures are
 * logged or swallowed and turn into 0 or null results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Calculate.Heating
{
    /// <summary>
    /// Stand alone radiator calculation.
    /// </summary>
    public partial class RadiatorParameters
    {
        #region Private Methods
        /// <summary>
        /// Works out the temperature-corrected power of one symbol and reports whether it covers
        /// the required load ph. For example, a rated power of 1000 with factor 0.8 gives 800: with
        /// ph 900 the method returns false, and with ph 750 it returns true. prevPower and
        /// prevSymbol are set to this symbol's values on both branches. A null ph makes the
        /// comparison false, so the method returns true.
        /// </summary>
        private bool FindRecalculatedPower(FamilySymbol symbol, ref FamilySymbol prevSymbol,
           double spaceTemperature, double? ph,
           ref double? prevPower, ref double factorTC)
        {
            bool result = false;
            double power, troom, troomAPI;
            // Reset so that a caller never sees a factor from an earlier symbol. Both branches
            // below overwrite it.
            factorTC = -1;

            power = Common.ElementInfoCS.GetParameterValueAsDoubleNotNullable(symbol, Power_ParameterName);
            // The rated room temperature is read through a RadiatorParameters built on the symbol
            // itself, not on this instance.
            RadiatorParameters radiatorParameters = new RadiatorParameters(symbol);
            troom = radiatorParameters.GetTroom();
            // spaceTemperature arrives in Revit internal units, so the rated Celsius value is
            // converted before the two are compared.
            troomAPI = Common.MyUnit.CovertToAPI(troom, DisplayUnitType.DUT_CELSIUS);
            // When the space matches the rated condition within 0.001, the factor stored on the
            // type is used as is. Otherwise a factor is computed for the actual space temperature.
            if (Math.Abs(troomAPI - spaceTemperature) < 0.001)
            {
                factorTC = Common.ElementInfoCS.GetParameterValueAsDoubleNotNullable(symbol, Factor_ParameterName);
                power = power * factorTC;
            }
            else
            {
                factorTC = radiatorParameters.GetFactorTC(spaceTemperature);
                power = power * factorTC;
            }
            if (ph > power)
            {
                prevPower = power;
                prevSymbol = symbol;
                result = false;
            }
            else
            {
                prevPower = power;
                prevSymbol = symbol;
                result = true;
            }
            return result;
        }


        #region getAdditionalHeatingElements function
        /// <summary>
        /// Collects the radiators that belong to one spatial element into a FoundRadiatorsData. It
        /// hands the window list back through windowsInRoom. It returns null if no collector can be
        /// built or if anything throws.
        /// </summary>
        private FoundRadiatorsData GetAdditionalHeatingElements(SpatialElement spatialElement,
            ref List<ElementInfoCS> windowsInRoom,
            bool initNew = false)
        {
            try
            {
                FoundRadiatorsData frd = new FoundRadiatorsData(windowsInRoom,
                   LinkedDocumentInformationData, this, initNew);
                // The bounding-box collector only narrows the candidates. Equipment near the room
                // but inside a neighbouring one is removed by the UniqueId check below.
                FilteredElementCollector fec =
                    FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(spatialElement);
                if (fec == null) return null;
                fec.OfCategory(BuiltInCategory.OST_MechanicalEquipment);
                fec.WhereElementIsNotElementType();
                foreach (Element e in fec)
                {
                    ElementInfoCS radiatorEI = new ElementInfoCS(e);
                    SpatialElement resultSE = radiatorEI.GetSpatialElement();
                    // An instance counts only when its own spatial element is this one, compared
                    // by UniqueId.
                    if (null != resultSE && resultSE.UniqueId == spatialElement.UniqueId)
                    {
                        if (IsRadiator(e as FamilyInstance))
                        {
                            frd.AddRadiator(radiatorEI, spatialElement);
                        }
                    }
                }
                // Runs after all radiators have been added, so the list written back through the
                // ref parameter reflects the finished FoundRadiatorsData.
                frd.SetWindowsInRoom(ref windowsInRoom);
                return frd;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetAdditionalHeatingElements(Autodesk.Revit.DB.Architecture.Room room, ref List<ElementInfoCS> windowsInRoom, bool initNew = false)  ", ex);
            }
            return null;
        }
        #endregion


        /// <summary>
        /// return null if error
        /// </summary>
        /// <param name="se"></param>
        /// <param name="allSpaces"></param>
        /// <returns></returns>
        private static double? GetRoomSpaceZoneTemperature(SpatialElement se, List<Space> allSpaces)
        {
            double? zoneTemperature = null;
            try
            {
                Room room = se as Room;
                Space space = se as Space;
                Parameter parameter;
                if (room != null)
                {
                    parameter = Common.ElementInfoCS.GetParameter(room, Common.EnergyParametersConstants.Teta_it_ParameterName);
                    if (null != parameter && parameter.HasValue)
                    {
                        // Only a parameter defined as an HVAC temperature is read, so a same-named
                        // parameter of another type is ignored.
                        if (parameter.Definition.ParameterType == ParameterType.HVACTemperature)
                        {
                            zoneTemperature = Common.ElementInfoCS.GetParameterValueAsDoubleNullable(parameter);
                        }
                    }
                    // Values under 1 are treated as unset, so a zero Room temperature falls back
                    // to a Space located in that Room, then the Space's own value, then its
                    // Zone.
                    if (!zoneTemperature.HasValue || zoneTemperature < 1)
                    {
                        var cp = new
                        {
                            uid = room.UniqueId
                        };
                        // Without a supplied list, Spaces are gathered from the room's bounding
                        // box. The new list is local to this call, so the caller's argument stays
                        // null.
                        if (null == allSpaces && room != null)
                        {
                            FilteredElementCollector fec = FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(room);
                            fec.OfClass(typeof(SpatialElement)).WhereElementIsNotElementType();
                            allSpaces = new List<Space>();
                            foreach (Element e in fec)
                            {
                                Space spaa = e as Space;
                                if (null != spaa)
                                {
                                    allSpaces.Add(spaa);
                                }
                            }
                        }

                        // A Space only matches here when it lies in the room.
                        var spacesInRoom =
                            from spaceItem in allSpaces
                            let spaceWithRoomId = new { space = spaceItem, uId = null != spaceItem.Room ? spaceItem.Room.UniqueId : null }
                            where spaceWithRoomId.uId == cp.uid
                            select spaceWithRoomId;

                        // Takes the first matching Space. If several Spaces share the room, the
                        // others are not consulted.
                        Space zone = spacesInRoom.Select(item => item.space).FirstOrDefault();
                        if (null != zone)
                        {
                            space = zone;
                        }
                    }
                }

                if (!zoneTemperature.HasValue || zoneTemperature < 1)
                {
                    if (null == space)
                    {
                        // Reached when the Room step found no Space, or when the element was never
                        // a Room. For a Room, the cast yields null and the method returns null.
                        space = se as Space;
                    }
                    if (null == space)
                    {
                        return null;
                    }
                    parameter = Common.ElementInfoCS.GetParameter(space, Common.EnergyParametersConstants.Teta_it_ParameterName);
                    if (null != parameter && parameter.HasValue)
                    {
                        if (parameter.Definition.ParameterType == ParameterType.HVACTemperature)
                        {
                            zoneTemperature = Common.ElementInfoCS.GetParameterValueAsDoubleNullable(parameter);
                        }
                    }
                }
                // space is non-null here, since the branch above returns when it cannot find one.
                if (!zoneTemperature.HasValue || zoneTemperature < 1)
                {
                    Zone zoneT = null;
                    if (null != space.Zone)
                    {
                        zoneT = space.Zone;
                        zoneTemperature = Common.ElementInfoCS.
                            GetParameterValueAsDoubleNullable(zoneT, BuiltInParameter.ROOM_TEMPERATURE);
                    }
                }
                return zoneTemperature;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetRoomSpaceZoneTemperature(Autodesk.Revit.DB.SpatialElement se, List<Autodesk.Revit.DB.Mechanical.Space> allSpaces)  ", ex);
            }
            return null;
        }


        /// <summary>
        /// Update flow parameter if all referenced parameters are not empty.
        /// </summary>
        public void UpdateFlow()
        {
            if (IsValueTheSame("Temperature-Values") && IsValueTheSame("Power Calculated"))
            {
                if (null == radiatorElement)
                {
                    // With no radiator element there are no parameters to read units from, so the
                    // values are used as they stand.
                    double flow = GetPowerCalculated() / (1.163 * (GetTs() - GetTr())) / 3600;
                    SetValue("Flow", flow);
                }
                else
                {
                    double flow = 0;
                    // When either parameter is missing, a flow of 0 is still written below.
                    if (null != powerCalculatedP && null != flowP)
                    {
                        double powerCalculated = GetPowerCalculated();
                        // The calculated power is brought into watts before the formula, and the
                        // resulting l/s value is converted back for the flow parameter.
                        powerCalculated = ConvertToUnits(powerCalculatedP, powerCalculated, DisplayUnitType.DUT_WATTS);
                        flow = powerCalculated / (1.163 * (GetTs() - GetTr())) / 3600;
                        flow = ConvertFromUnits(flowP, flow, DisplayUnitType.DUT_LITERS_PER_SECOND);
                    }
                    SetValue("Flow", flow);
                }
            }
        }
        /// <summary>
        /// Convert display value to units.
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="value"></param>
        /// <param name="displayUnitTypeTo"></param>
        /// <returns></returns>
        private double ConvertToUnits(Parameter parameter, double value, DisplayUnitType displayUnitTypeTo)
        {
            double result = 0;
            if (null != parameter)
            {
                try
                {
                    result = MyUnit.CovertToAPI(value, parameter.DisplayUnitType);
                    result = MyUnit.CovertFromAPI(displayUnitTypeTo, result);
                }
                catch (Exception e)
                {
                    return 0;
                }
            }
            return result;
        }
        /// <summary>
        /// Convert units to display value.
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="value"></param>
        /// <param name="displayUnitTypeFrom"></param>
        /// <returns></returns>
        private double ConvertFromUnits(Parameter parameter, double value, DisplayUnitType displayUnitTypeFrom)
        {
            double result = 0;
            if (null != parameter)
            {
                try
                {
                    result = MyUnit.CovertToAPI(value, displayUnitTypeFrom);
                    result = MyUnit.CovertFromAPI(flowP.DisplayUnitType, result);
                }
                catch (Exception e)
                {
                    return 0;
                }
            }
            return result;
        }
        /// <summary>
        /// refernced values flow and kv.
        /// </summary>
        /// <param name="Flow"></param>
        /// <returns></returns>
        public double GetPressureDropV(double Flow)
        {
            try
            {
                double flow = Common.MyUnit.CovertFromAPI(DisplayUnitType.DUT_LITERS_PER_SECOND, Flow);
                double kv = (double)GetValue("kv");
                if (Math.Abs(kv) > 0.001)
                {
                    double pressureDropV = Math.Pow((flow * 3600.0 / kv / 1000), 2) * 100000;
                    double pressureDropVAPI = Common.MyUnit.CovertToAPI(pressureDropV, DisplayUnitType.DUT_PASCALS);
                    return pressureDropVAPI;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetPressureDropV  ", ex);
            }
            return 0;
        }
        /// <summary>
        /// referenced values: kv, K coefficient, factor a, factor b, nominal diameter
        /// </summary>
        /// <param name="Flow"></param>
        /// <returns></returns>
        public double GetPressureDropR(double Flow)
        {
            try
            {
                double kv = (double)GetValue("kv");
                double factorK = (double)GetValue("K Coefficient");
                double factorA = (double)GetValue("Factor a");
                double factorB = (double)GetValue("Factor b");
                double weldOutletDiameterMM = (double)GetValue("Nominal Diameter");
                double helpFlow = (double)GetValue("helpFlow");
                double helpLength = (double)GetValue("helpLength");
                double helpPressure = (double)GetValue("helpPressure");
                double flow = Common.MyUnit.CovertFromAPI(DisplayUnitType.DUT_LITERS_PER_SECOND, Flow);
                double weldOutletDiameter = Common.MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, weldOutletDiameterMM);

                double pressureDropR = 0;
                if (factorK > 0 && kv <= 0)
                {
                    // Dynamic pressure form: K·v²/2·ρ with the flow in m³/s divided by the pipe
                    // cross-section π·d²/4; ρ = 0.98 t/m³, so ×1000 gives Pa. The diameter is read
                    // as a length and converted to metres first.
                    pressureDropR = Math.Pow(flow / 1000, 2.0) * factorK / 2.0 * 0.98 / Math.Pow(3.14 * Math.Pow(weldOutletDiameter, 2) / 4, 2) * 1000;
                }
                else
                {
                    // This is 10^b · (q·3600)^a with q·3600 in litres per hour. For example, a =
                    // 2, b = −1 and 0.01 l/s give 36 l/h, and 0.1 · 36² = 129.6 Pa. At zero flow
                    // with a positive a, Log10 gives negative infinity and the result is 0.
                    pressureDropR = Math.Pow(10.0, factorA * Math.Log10(flow * 3600) + factorB);
                }
                double pressureDropRAPI = Common.MyUnit.CovertToAPI(pressureDropR, DisplayUnitType.DUT_PASCALS);
                return pressureDropRAPI;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetPressureDropR  ", ex);
            }
            return 0;
        }
        /// <summary>
        /// Is specified element radiator type.
        /// </summary>
        /// <param name="el"></param>
        /// <returns></returns>
        public static bool IsRadiator1(Element el)
        {
            FamilyInstance fi = el as FamilyInstance;
            if (null != fi && null != fi.Category && fi.Category.Id.IntegerValue == (int)BuiltInCategory.OST_MechanicalEquipment)
            {
                Parameter paraRadiatorType = fi.Symbol.get_Parameter(BuiltInParameter.DOOR_SCHEDULE_TYPENAME);
                if (paraRadiatorType == null || paraRadiatorType.AsString() == "Radiators")
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Update parameters for each radiator.
        /// </summary>
        public void UpdateParameters1()
        {
            FilteredElementCollector fec = new FilteredElementCollector(_document);
            fec.OfCategory(BuiltInCategory.OST_MechanicalEquipment);
            fec.WhereElementIsNotElementType();
            foreach (Element e in fec)
            {
                if (IsRadiator1(e))
                {
                    UpdateParameters(e as FamilyInstance);
                }
            }
        }
        /// <summary>
        /// Update parameters.
        /// </summary>
        /// <param name="familyInstance"></param>
        private void UpdateParameters(FamilyInstance familyInstance)
        {
            try
            {
                RadiatorParameters parameters = new RadiatorParameters(familyInstance, true);

                double power = 0.0;
                // power is filled through the ref argument. If no space temperature is found, the
                // factor is 0 and power stays 0, so the flow and drops are computed from zero.
                double factorTC = parameters.GetFactorTC(familyInstance.Symbol, ref power);

                try
                {
                    Common.ElementInfoCS.SetParameterValue(familyInstance, FactorTC_ParameterName, factorTC);
                    try
                    {
                        _document.Regenerate();
                    }
                    catch (Exception e2) { }
                }
                catch (Exception e1) { }

                //1 Вычисляем расход
                double flow = parameters.GetFlow(power);
                try
                {
                    Common.ElementInfoCS.SetParameterValue(familyInstance, Flow_ParameterName, flow);
                    try
                    {
                        _document.Regenerate();
                    }
                    catch (Exception e2) { }
                }
                catch (Exception e1) { }

                //set pressure drop R
                try
                {
                    double pressureDropR = parameters.GetPressureDropR(flow);
                    Common.ElementInfoCS.SetParameterValue(familyInstance, PressureDropR_ParameterName, pressureDropR);
                }
                catch (Exception e1) { }
                //set pressure drop V
                try
                {
                    double pressureDropV = parameters.GetPressureDropV(flow);
                    Common.ElementInfoCS.SetParameterValue(familyInstance, PressureDropV_ParameterName, pressureDropV);
                }
                catch (Exception e1) { }

                try
                {
                    _document.Regenerate();
                }
                catch (Exception e2) { }
            }
            catch (Exception e) { }
        }
        /// <summary>
        /// Find zone temperature.
        /// </summary>
        /// <returns></returns>
        public double GetZoneTemperature1()
        {
            double zoneTemperature = 0;
            ElementInfoCS radiatorEI = new ElementInfoCS(radiatorElement);
            Space space = radiatorEI.Space;
            Zone zone = null;
            if (null != space.Zone)
            {
                zone = space.Zone;
                zoneTemperature = Common.ElementInfoCS.GetParameterValueAsDoubleNotNullable(zone, BuiltInParameter.ROOM_TEMPERATURE);
            }
            return zoneTemperature;
        }
        /// <summary>
        /// Find temperature correction factor and corrected power.
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="power"></param>
        /// <returns></returns>
        public double GetFactorTC(FamilySymbol symbol, ref double power)
        {
            double factorTC = 0;
            double spaceTemperature = GetRoomSpaceZoneTemperature();
            if (spaceTemperature < 1)
            {
                return 0;
            }
            double powerC = (double)GetValue(Power_ParameterName);
            double troom = GetTroom();
            double troomAPI = Common.MyUnit.CovertToAPI(troom, DisplayUnitType.DUT_CELSIUS);
            if (Math.Abs(troomAPI - (double)spaceTemperature) < 0.001)
            {
                factorTC = Common.ElementInfoCS.GetParameterValueAsDoubleNotNullable(symbol, Factor_ParameterName);
                power = powerC * factorTC;
            }
            else
            {
                factorTC = GetFactorTC((double)spaceTemperature);
                power = powerC * factorTC;
            }
            return factorTC;
        }
        /// <summary>
        /// Find room space of zone temperature.
        /// </summary>
        /// <returns></returns>
        private double GetRoomSpaceZoneTemperature()
        {
            try
            {
                ElementInfoCS radiatorEI = new ElementInfoCS(radiatorElement);
                SpatialElement se = radiatorEI.GetSpatialElement();

                double? zoneTemperature = null;
                zoneTemperature = RadiatorParameters.GetRoomSpaceZoneTemperature(se, null);
                if (null != zoneTemperature)
                {
                    double spaceTemperature = zoneTemperature.Value;
                    return spaceTemperature;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return 0;
        }
        /// <summary>
        /// Get load and temperature data.
        /// </summary>
        /// <param name="allSpaces"></param>
        /// <param name="elementInfo"></param>
        /// <param name="designHeatingLoad"></param>
        /// <param name="spaceTemperature"></param>
        static private void GetData_LoadAndTemperature(List<Space> allSpaces, ElementInfoCS elementInfo,
            ref double? designHeatingLoad,
            ref double spaceTemperature)
        {
            spaceTemperature = 0;
            designHeatingLoad = null;
            double param = 0;
            SpatialElement se = elementInfo.GetSpatialElement();
            Room room = se as Room;
            Parameter p;
            if (null != room)
            {
                p = ElementInfoCS.GetParameter(room, DesignHeatingLoad_ParameterName);
                if (null != p && p.HasValue && p.Definition.ParameterType == ParameterType.HVACHeatingLoad)
                {
                    param = ElementInfoCS.GetParameterValueAsDoubleNotNullable(room, DesignHeatingLoad_ParameterName);
                }
            }
            if (param > 1)//2023.5.9.0
            {
                designHeatingLoad = param;
            }
            if (null == designHeatingLoad)
            {
                Space space = elementInfo.Space;
                param = ElementInfoCS.GetParameterValueAsDoubleNotNullable(space, BuiltInParameter.ROOM_DESIGN_HEATING_LOAD_PARAM);
                if (param > 1)//2023.5.9.0
                {
                    designHeatingLoad = param;
                }
                if (null != designHeatingLoad)
                {
                    double dhl = designHeatingLoad.Value;
                    if (Math.Abs(dhl) < 0.001)
                    {
                        designHeatingLoad = ElementInfoCS.GetParameterValueAsDoubleNullable(space, BuiltInParameter.ROOM_DESIGN_COOLING_LOAD_PARAM);
                    }
                }
            }
            // Passing allSpaces lets the Room-to-Space lookup reuse a list that the caller already
            // collected, instead of building one per radiator.
            double? sp = RadiatorParameters.GetRoomSpaceZoneTemperature(se, allSpaces);
            if (null != sp)
            {
                spaceTemperature = sp.Value;
            }
            // The fixed per-room reduction is applied only above the threshold, so small loads are
            // never reduced.
            if (null != designHeatingLoad && designHeatingLoad > DesignHeatingLoad_MinimumReductionThreshold)
            {
                designHeatingLoad -= DesignHeatingLoad_ReductionPerRoom;
            }
        }
        /// <summary>
        /// 2022.7.3.0
        /// </summary>
        /// <param name="radiator"></param>
        /// <returns></returns>
        private bool IsRadiator(FamilyInstance radiator)
        {
            try
            {
                Parameter p;
                if (null == radiator)
                {
                    return false;
                }
                p = ElementInfoCS.GetParameter(radiator, FactorTC_ParameterName);
                if (null == p)
                {
                    return false;
                }
                p = ElementInfoCS.GetParameter(radiator, SizeLock_ParameterName);
                if (null == p)
                {
                    return false;
                }
                p = ElementInfoCS.GetParameter(radiator, Flow_ParameterName);
                if (null == p)
                {
                    return false;
                }
                p = ElementInfoCS.GetParameter(radiator, PowerCalculated_ParameterName);
                // Calculated power may live on the instance or on its type. Only when both lack it
                // is the element rejected.
                if (null == p)
                {
                    Element radiatorType = ElementInfoCS.GetObjectTypeAsElement(radiator);
                    p = ElementInfoCS.GetParameter(radiatorType, PowerCalculated_ParameterName);
                    if (null == p)
                    {
                        return false;
                    }
                }
                p = ElementInfoCS.GetParameter(radiator, PressureDropR_ParameterName);
                if (null == p)
                {
                    return false;
                }
                p = ElementInfoCS.GetParameter(radiator, PressureDropV_ParameterName);
                if (null == p)
                {
                    return false;
                }

                ElementType radiatorT = ElementInfoCS.GetObjectTypeAsElementType(radiator);
                p = ElementInfoCS.GetParameter(radiatorT, Factor_ParameterName);
                if (null == p)
                {
                    return false;
                }
                p = ElementInfoCS.GetParameter(radiatorT, Power_ParameterName);
                if (null == p)
                {
                    return false;
                }
                p = ElementInfoCS.GetParameter(radiatorT, Temperature_Values_ParameterName);
                if (null == p)
                {
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" IsRadiator(FamilyInstance radiator)  ", e);
            }
            return false;
        }
        #endregion



        #region Public Interface


        /// <summary>
        /// Forwards to the three-argument overload, passing null and true.
        /// </summary>
        public void UpdateRadiators(ref Autodesk.Revit.DB.ElementSet changedElements)
        {
            UpdateRadiators(ref changedElements, null, true);
        }
        #endregion

    }
}
