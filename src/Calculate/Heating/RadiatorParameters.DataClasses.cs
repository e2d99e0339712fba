/*
 * Holds the data types and named constants used by the radiator parameter calculation: schema
 * identifiers, family and parameter names, width and heating-load thresholds, and small records
 * that tie radiators to windows and linked instances. InserRadiatorData finds its radiator uid by
 * comparing its element's UniqueId with the WindowsUid of each entry returned by
 * FoundRadiatorsData.GetChangeTypeCalculation. FoundRadiatorsData keeps the list of found
 * radiators next to private window and linked-document lists and two bool fields.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Calculate.Heating
{
    using System;
    using System.Collections.Generic;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Mechanical;
    using Autodesk.Revit.UI;
    using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;

    public partial class RadiatorParameters
    {
        /// <summary>
        /// A found radiator element with the action chosen for it and uid strings linking it to a
        /// window and a linked instance.
        /// </summary>
        public class FoundRadiator
        {
            public ElementInfoCS Radiator;
            public RadiatorAction Action;
            public string WindowsUid;
            public string LinkedInstanceUID;
            public string RadiatorUid;

            /// <summary>
            /// Only Radiator is set here; Action keeps its default value and the three uid strings
            /// stay null until assigned.
            /// </summary>
            public FoundRadiator(ElementInfoCS Radiator)
            {
                this.Radiator = Radiator;
            }
        }

        /// <summary>
        /// Name, field name, documentation text and GUID string for the schema that stores inserted
        /// radiator data.
        /// </summary>
        public static string InsertedRadiatorData1_SchemaName = "InsertedRadiatorDataSchema1";
        public static string InsertedRadiatorData1_FieldName = "InsertedRadiatorDataField1";
        public static string InsertedRadiatorData1_Documentation = "InsertedRadiatorDataField Schema";
        public static string InsertedRadiatorData1_GUID = "30a7cf80-38a9-4c8b-87e2-ba5ae6f87d8b";
        public static string WindowCenter_FamilyName = "Window Center";
        public static string Factor_ParameterName = "Factor";
        public static string FactorTC_ParameterName = "Factor TC";
        public static string Flow_ParameterName = "Flow";
        public static string SizeLock_ParameterName = "Size Lock";
        public static string Power_ParameterName = "Power";
        public static string PressureDropV_ParameterName = "Pressure Drop V";
        public static string PressureDropR_ParameterName = "Pressure Drop R";
        public static string PowerCalculated_ParameterName = "Power Calculated";
        public static string Temperature_Values_ParameterName = "Temperature-Values";
        public static string DesignHeatingLoad_ParameterName = "Design Heating Load";
        public static string Teta_it_ParameterName = "θit";
        /// <summary>
        /// A fraction, so 0.75 means 75 percent; the zero delta below adds nothing to it.
        /// </summary>
        public static double MinimalRadiatorWidthPercent = 0.75;
        public static double MinimalRadiatorWidthPercent_Delta = 0d;
        /// <summary>
        /// MyUnit.CovertToAPI converts 700 W and 60 W once, when the type is first used, so these
        /// thresholds are not in watts and should be compared with loads in the same converted
        /// units.
        /// </summary>
        public static double DesignHeatingLoad_MinimumReductionThreshold = MyUnit.CovertToAPI(700d, DisplayUnitType.DUT_WATTS);
        public static double DesignHeatingLoad_ReductionPerRoom = MyUnit.CovertToAPI(60d, DisplayUnitType.DUT_WATTS);
        public static string LayoutValue = "1";
        private static int iMechanicalEquipmentBuiltInCategory = -2001140;

        /// <summary>
        /// Pairs an index with a width; the constructor does not set WidthFactor, so it stays 0
        /// until assigned.
        /// </summary>
        private class WidthDtata
        {
            public int Index;
            public double Width;
            public double WidthFactor;

            internal WidthDtata(int index, double width)
            {
                Index = index;
                Width = width;
            }
        }

        /// <summary>
        /// Only the window uid and linked instance uid strings; both are null unless set.
        /// </summary>
        public class InsertedRadiatorData
        {
            public string WindowUID;
            public string LinkedInstanceUID;
        }

        public class InserRadiatorData
        {
            public Element RelatedElement;  //Element Revit
            public Element FamilySymbol;
            public double FactorTC;
            public double RecalculatedPower;
            public string FoundRadiatorUid;
            public bool RoomWithWindows;

            public InserRadiatorData()
            { }

            public InserRadiatorData(Element RelatedElement, Element FamilySymbol, double FactorTC, double RecalculatedPower, FoundRadiatorsData addtitionalRadiators, bool roomWithWindows)
            {
                RoomWithWindows = roomWithWindows;
                this.RelatedElement = RelatedElement;
                this.FamilySymbol = FamilySymbol;
                this.FactorTC = FactorTC;
                this.RecalculatedPower = RecalculatedPower;

                #region 28.04.2017
                if (addtitionalRadiators != null)
                {
                    // A null list leaves FoundRadiatorUid null. The loop does not stop at a match,
                    // so if several entries share this window uid, the last one wins.
                    // RelatedElement must not be null here, or reading UniqueId throws.
                    List<FoundRadiator> cTC = addtitionalRadiators.GetChangeTypeCalculation();
                    if (cTC != null)
                        foreach (FoundRadiator foundRadiator in cTC)
                            if (RelatedElement.UniqueId == foundRadiator.WindowsUid)
                                FoundRadiatorUid = foundRadiator.RadiatorUid;
                }
                #endregion
            }
        }

        public partial class FoundRadiatorsData
        {
            /// <summary>
            /// Starts as an empty list, so callers can add to it without a null check.
            /// </summary>
            public System.Collections.Generic.List<FoundRadiator> Radiators = new List<FoundRadiator>();
            private List<ElementInfoCS> _windowsInRoom;
            private bool _initWindowsInRoom;
            private List<LinkedDocumentInformation> _linkedDocumentInformationData;
            private List<ElementInfoCS> windowsInRoom;
            private List<LinkedDocumentInformation> list;
            private bool initNew;
            private RadiatorParameters _radiatorParameters;
        }
    }
}
