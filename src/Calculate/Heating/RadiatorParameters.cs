/*
 * Collects radiator parameter values into a name-keyed dictionary and derives heating figures from
 * them: temperature factor, calculated power, flow and pressure drops. Values come from an
 * element's own parameters and, optionally, its type's, through SetValue; SetValueFromList instead
 * merges several radiators and marks a key as mixed when they disagree. Every getter and Update
 * step checks that "same" flag first and returns 0.0 or skips when a value is mixed. Recalculate
 * runs the Update steps in dependency order, because each one reads keys the previous one wrote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Calculate.Heating
{
    public partial class RadiatorParameters
    {
        public List<LinkedDocumentInformation> LinkedDocumentInformationData;
        public InsertedRadiatorDataPersistence InsertedRadiatorDataPersistenceData;
        public string Caption = "";
        public int RadiatorsCount;

        private Parameter powerCalculatedP;
        private Parameter flowP;
        private Element radiatorElement;
        private Document _document;
        private Schema _schema;
        private FamilyInstance radiatorInstance;

        /// <summary>
        /// Parameter values keyed by parameter name; every key added here is also added to
        /// isValueTheSame, so the two dictionaries always hold the same keys.
        /// </summary>
        private Dictionary<string, object> values;
        /// <summary>
        /// Per key, false once SetValueFromList has seen two different values for it; any SetValue
        /// call resets it to true.
        /// </summary>
        private Dictionary<string, bool> isValueTheSame;

        /// <summary>
        /// Divisor applied to Length in UpdatePowerCalculated, so a Length of 600 scales FSL by
        /// 0.6.
        /// </summary>
        private double helpLength = 1000;

        public RadiatorParameters()
        {
            values = new Dictionary<string, object>();
            isValueTheSame = new Dictionary<string, bool>();
        }

        public RadiatorParameters(Document document) : this()
        {
            _document = document;
        }

        public RadiatorParameters(Element element) : this(element, false)
        {
        }

        /// <summary>
        /// Instance parameters are copied first; with initInstance, type parameters with the same
        /// name then overwrite them, because SetValue replaces existing keys.
        /// </summary>
        public RadiatorParameters(Element element, bool initInstance)
            : this()
        {
            foreach (Parameter p in element.Parameters)
            {
                SetValue(p.Definition.Name, ElementInfoCS.GetParameterValue(p));
            }

            if (initInstance)
            {
                Element el = MyElement.GetObjectTypeAsElement(element);
                foreach (Parameter p in el.Parameters)
                {
                    // A type parameter that fails to read is skipped, so the remaining ones are
                    // still copied.
                    try
                    {
                        SetValue(p.Definition.Name, ElementInfoCS.GetParameterValue(p));
                    }
                    catch
                    {
                    }
                }

                radiatorElement = element;
                radiatorInstance = element as FamilyInstance;
                _document = element.Document;

                // Runs only after radiatorElement and radiatorInstance are set, since it reads
                // both.
                RetrieveParameters();
            }
        }

        private void RetrieveParameters()
        {
            if (radiatorElement != null)
            {
                powerCalculatedP = radiatorElement.get_Parameter(PowerCalculated_ParameterName);
                // When the element is a family instance with a symbol, the symbol's parameter
                // replaces the one found on the instance, even if the symbol lookup returns
                // nothing.
                if (radiatorInstance != null && radiatorInstance != null && radiatorInstance.Symbol != null)
                {
                    powerCalculatedP = radiatorInstance.Symbol.get_Parameter(PowerCalculated_ParameterName);
                }

                flowP = radiatorElement.get_Parameter(Flow_ParameterName);
                if (radiatorInstance != null && radiatorInstance != null && radiatorInstance.Symbol != null)
                {
                    flowP = radiatorInstance.Symbol.get_Parameter(Flow_ParameterName);
                }
            }
        }

        public bool IsValueTheSame(string parameter)
        {
            // The dictionary indexer throws KeyNotFoundException for a name never set, so callers
            // must only ask about keys that exist.
            return isValueTheSame[parameter];
        }

        public object GetValue(string parameter)
        {
            return values[parameter];
        }

        /// <summary>
        /// The first value seen for a key is kept; later values only clear the flag. Example: 500
        /// then 600 leaves GetValue returning 500 with IsValueTheSame false.
        /// </summary>
        public void SetValueFromList(string parameter, object value)
        {
            if (!values.ContainsKey(parameter))
            {
                values.Add(parameter, value);
                isValueTheSame.Add(parameter, true);
            }

            if (!values[parameter].Equals(value))
            {
                isValueTheSame[parameter] = false;
            }
        }

        /// <summary>
        /// Unlike SetValueFromList, this overwrites the value and marks it consistent again.
        /// </summary>
        public void SetValue(string parameter, object value)
        {
            if (!values.ContainsKey(parameter))
            {
                values.Add(parameter, value);
                isValueTheSame.Add(parameter, true);
            }

            values[parameter] = value;
            isValueTheSame[parameter] = true;
        }

        /// <summary>
        /// "Temperature-Values" is a semicolon list read as supply;return;room, e.g. "75;65;20"
        /// gives 75 here, 65 from GetTr and 20 from GetTroom. double.Parse uses the current
        /// culture's decimal separator.
        /// </summary>
        public double GetTs()
        {
            if(IsValueTheSame("Temperature-Values"))
            {
                String valueString = GetValue("Temperature-Values").ToString();
                String[] temperatureStrings = valueString.Split(';');
                return double.Parse(temperatureStrings[0]);
            }
            else
            {
                return 0.0;
            }
        }

        public double GetTr()
        {
            if (IsValueTheSame("Temperature-Values"))
            {
                String valueString = GetValue("Temperature-Values").ToString();
                String[] temperatureStrings = valueString.Split(';');
                return double.Parse(temperatureStrings[1]);
            }
            else
            {
                return 0.0;
            }
        }

        public double GetTroom()
        {
            if (IsValueTheSame("Temperature-Values"))
            {
                String valueString = GetValue("Temperature-Values").ToString();
                String[] temperatureStrings = valueString.Split(';');
                return double.Parse(temperatureStrings[2]);
            }
            else
            {
                return 0.0;
            }
        }

        /// <summary>
        /// Any split or parse failure is logged and 0 is returned instead of throwing.
        /// </summary>
        public static double GetTroom(string temperatureValues)
        {
            try
            {
                String[] temperatureStrings = temperatureValues.Split(';');
                return double.Parse(temperatureStrings[2]);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetTroom(string temperatureValues)  ", ex);
            }
            return 0;
        }

        public double GetFSL()
        {
            if(IsValueTheSame("FSL"))
            {
                return (double)GetValue("FSL");
            }
            else
            {
                return 0.0;
            }
        }

        public double GetLength()
        {
            if(IsValueTheSame("Length"))
            {
                return (double)GetValue("Length");
            }
            else
            {
                return 0.0;
            }
        }

        public double GetPowerCalculated()
        {
            if(IsValueTheSame("Power Calculated"))
            {
                return (double)GetValue("Power Calculated");
            }
            else
            {
                return 0.0;
            }
        }

        public double GetPressureDropB()
        {
            // Unlike the other getters, this one checks ContainsKey first, so a radiator without
            // "Pressure Drop B" contributes 0.0 instead of throwing.
            if (values.ContainsKey("Pressure Drop B") && IsValueTheSame("Pressure Drop B"))
            {
                return (double)GetValue("Pressure Drop B");
            }
            else
            {
                return 0.0;
            }
        }

        /// <summary>
        /// Computes ((Ts-Tr) / ln((Ts-Troom)/(Tr-Troom)) / Factor FSL) ^ n. With "75;65;20" the
        /// logarithmic mean is 10 / ln(55/45) ≈ 49.8, so a Factor FSL of 49.8 yields 1 for any n.
        /// "Factor FSL" is read without a check and must be present.
        /// </summary>
        public double GetFactorTC()
        {
            if (IsValueTheSame("Temperature-Values") && IsValueTheSame("n"))
            {
                double factor = Math.Pow((GetTs() - GetTr()) / Math.Log((GetTs() - this.GetTroom()) / (GetTr() - this.GetTroom())) / (double)(GetValue("Factor FSL")), (double)(GetValue("n")));
                return factor;
            }
            else
            {
                return 0.0;
            }
        }

        /// <summary>
        /// Same formula as GetFactorTC(), but the room temperature is the zone temperature
        /// converted from Revit internal units to Celsius rather than the third stored value.
        /// </summary>
        public double GetFactorTC(double zoneTemp)
        {
            if (IsValueTheSame("Temperature-Values") && IsValueTheSame("n"))
            {
                double troomTemp = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.MyUnit.CovertFromAPI(DisplayUnitType.DUT_CELSIUS, zoneTemp);
                double factor = Math.Pow((GetTs() - GetTr()) / Math.Log((GetTs() - troomTemp) / (GetTr() - troomTemp)) / (double)(GetValue("Factor FSL")), (double)(GetValue("n")));
                return factor;
            }
            else
            {
                return 0.0;
            }
        }

        /// <summary>
        /// powerFinal arrives in internal units and is converted to watts; e.g. 1163 W with Ts-Tr =
        /// 10 gives 1163 / 11.63 / 3600 ≈ 0.0278, which is then converted from liters per second
        /// back to internal units.
        /// </summary>
        public double GetFlow(double powerFinal)
        {
            if (IsValueTheSame("Temperature-Values") && IsValueTheSame("n"))
            {
                double flow = 0.0;
                double powerCalculatedAsDouble = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.MyUnit.CovertFromAPI(DisplayUnitType.DUT_WATTS, powerFinal);
                var temp = powerCalculatedAsDouble / (1.163 * (GetTs() - GetTr())) / 3600.0;
                flow = Common.MyUnit.CovertToAPI(temp, DisplayUnitType.DUT_LITERS_PER_SECOND); 
                return flow;
            }
            else
            {
                return 0.0;
            }
        }

        /// <summary>
        /// Same formula as GetFactorTC, but the result is stored as "Factor" for
        /// UpdatePowerCalculated to read.
        /// </summary>
        public void UpdateFactor()
        {
            if (IsValueTheSame("Temperature-Values") && IsValueTheSame("n"))
            {
                double factor = Math.Pow((GetTs() - GetTr()) / Math.Log((GetTs() - this.GetTroom()) / (GetTr() - this.GetTroom())) / (double)(GetValue("Factor FSL")), (double)(GetValue("n")));
                SetValue("Factor", factor);
            }
        }

        public void UpdatePowerCalculated()
        {
            if (IsValueTheSame("Factor") && IsValueTheSame("Length") && IsValueTheSame("FSL"))
            {
                double factor = (double)GetValue("Factor");
                // Example: FSL 1000, Length 600 and Factor 0.9 give 1000 * 600 / 1000 * 0.9 = 540.
                double pc = (GetFSL() * GetLength() / helpLength) * factor;
                SetValue("Power Calculated", pc);
            }
        }

        public void UpdatePressureDropR()
        {
            if (IsValueTheSame("Flow") && IsValueTheSame("Factor a") && IsValueTheSame("Factor b")
                && IsValueTheSame("kv")
                && IsValueTheSame("K Coefficient") && IsValueTheSame("Nominal Diameter"))
            {
                double pressureDrop;
                var factorK = (double)GetValue("K Coefficient");
                var kv = (double)GetValue("kv");
                var flow = (double)GetValue("Flow");
                var diametr = (double)GetValue("Nominal Diameter");

                // The K-coefficient formula is used only when kv is effectively zero and a nonzero
                // K exists; in every other case the a/b curve below applies.
                if (Math.Abs(kv) < 0.00001 && Math.Abs(factorK) > 0.00001)
                {
                    pressureDrop = Math.Pow(flow / 1000, 2) * factorK / 2 * 0.98 /
                        Math.Pow(3.14 * Math.Pow(diametr * 0.001, 2) / 4, 2) * 1000 / 9.8;
                }
                else
                {
                    var flow3600 = (double)GetValue("Flow") * 3600;
                    // Equals (Flow*3600)^a * 10^b; e.g. Flow 0.01, a = 2, b = 0 gives 36^2 = 1296.
                    // A Flow of zero makes Log10 return negative infinity.
                    pressureDrop = Math.Pow(10, (double)GetValue("Factor a") * Math.Log10(flow3600) + (double)GetValue("Factor b"));
                }

                SetValue("Pressure Drop R", pressureDrop);
            }
        }

        public void UpdatePressureDropV()
        {
            if (IsValueTheSame("Flow") && IsValueTheSame("kv"))
            {
                var kv = (double)GetValue("kv");
                if (Math.Abs(kv) > 0.00001)
                {
                    // Example: Flow 0.01 and kv 0.036 give (36 / 0.036 / 1000)^2 * 100000 =
                    // 100000.
                    var pressureDrop = Math.Pow(((double)GetValue("Flow") * 3600 / kv / 1000), 2) * 100000;
                    SetValue("Pressure Drop V", pressureDrop);
                }
                else
                {
                    // A zero kv stores 0.0, so UpdatePressureDrop still finds a consistent
                    // "Pressure Drop V" value.
                    SetValue("Pressure Drop V", 0.0);
                }
            }
        }

        public void UpdatePressureDrop()
        {
            if (IsValueTheSame("Pressure Drop R") && IsValueTheSame("Pressure Drop V"))
            {
                // Total is B + R + V, where B counts as 0.0 when absent.
                double pressureDrop = GetPressureDropB() + (double)GetValue("Pressure Drop R") + (double)GetValue("Pressure Drop V");
                SetValue("Pressure Drop", pressureDrop);
            }
        }

        /// <summary>
        /// Only keys whose values agree are rounded; the SetValue call keeps their flag true.
        /// </summary>
        public void Round()
        {
            if (IsValueTheSame("Factor"))
            {
                SetValue("Factor", Math.Round((double)GetValue("Factor"), 6));
            }
            if (IsValueTheSame("Power Calculated"))
            {
                SetValue("Power Calculated", Math.Round(GetPowerCalculated(), 2));
            }
            if (IsValueTheSame("Flow"))
            {
                SetValue("Flow", Math.Round((double)GetValue("Flow"), 3));
            }
            if (IsValueTheSame("Pressure Drop R"))
            {
                SetValue("Pressure Drop R", Math.Round((double)GetValue("Pressure Drop R"), 2));
            }
            if (IsValueTheSame("Pressure Drop V"))
            {
                SetValue("Pressure Drop V", Math.Round((double)GetValue("Pressure Drop V"), 2));
            }
            if (IsValueTheSame("Pressure Drop"))
            {
                SetValue("Pressure Drop", Math.Round((double)GetValue("Pressure Drop"), 2));
            }
        }

        /// <summary>
        /// Order matters: Factor feeds Power Calculated, UpdateFlow runs before the pressure steps
        /// that read "Flow", and R and V must exist before their sum. Rounding comes last so the
        /// steps use unrounded values.
        /// </summary>
        public void Recalculate()
        {
            UpdateFactor();
            UpdatePowerCalculated();
            UpdateFlow();
            UpdatePressureDropR();
            UpdatePressureDropV();
            UpdatePressureDrop();
            Round();
        }

        /// <summary>
        /// Rebuilds windowsInRoom, replacing a window that contains window-center sub-components
        /// with those sub-components when a radiator linked to the window lines up with them;
        /// matched radiators are relinked to the sub-component through their WindowsUid.
        /// </summary>
        private void CorrectWidth75WindowsInRoom(ref List<ElementInfoCS> windowsInRoom, ref List<FoundRadiator> radiators)
        {
            // The caller's list is swapped for a new one through ref, so the old list is left as
            // it was and only read here.
            List<ElementInfoCS> windowsInRoomOld = windowsInRoom;
            windowsInRoom = new List<ElementInfoCS>();

            foreach (ElementInfoCS eleInfo in windowsInRoomOld)
            {
                FamilyInstance familyInstance = eleInfo.Element as FamilyInstance;
                if (familyInstance.SubComponents != null && familyInstance.SubComponents.Size > 0)
                {
                    bool isWindowCenter = false;
                    foreach(FamilyInstance fiV in familyInstance.SubComponents)
                    {
                        if(fiV.Name == WindowCenter_FamilyName)
                        {
                            XYZ windowPoint = MyGeometry.GetLocationPointPoint(fiV);
                            // Only radiators currently linked to this parent window by UniqueId
                            // are tested against the sub-component.
                            var filteredRadiatorsF = from radiator in radiators
                                                     let windowsUid = radiator.WindowsUid
                                                     where windowsUid == familyInstance.UniqueId
                                                     select radiator;
                            foreach (var item in filteredRadiatorsF)
                            {
                                FamilyInstance radiatorInstance = item.Radiator.Element as FamilyInstance;
                                XYZ radiatorPoint = MyGeometry.GetLocationPointPoint(radiatorInstance);
                                // Projecting the window-center point onto the radiator's
                                // hand-direction line gives its offset along the radiator; a
                                // distance below 0.001 means the point is centered on the radiator
                                // along that direction.
                                Line line = _document.Application.Create.NewLineUnbound(radiatorPoint, radiatorInstance.HandOrientation);
                                XYZ pointProjected = MyGeometry.GetPointProjected(line, windowPoint);
                                double distance = radiatorPoint.DistanceTo(pointProjected);
                                if (distance < 0.001)
                                {
                                    ElementInfoCS newEleInfo = new ElementInfoCS(fiV, true);
                                    // One entry is added per matching radiator, so two aligned
                                    // radiators add the same sub-component twice.
                                    windowsInRoom.Add(newEleInfo);
                                    item.WindowsUid = fiV.UniqueId;
                                    isWindowCenter = true;
                                }
                            }

                        }
                    }

                    if(isWindowCenter)
                    {
                        // A parent with at least one matched sub-component is dropped from the
                        // rebuilt list; otherwise it falls through and is kept.
                        continue;
                    }
                }

                windowsInRoom.Add(eleInfo);
            }
        }
    }
}
