/*
 * Fits a pressure-drop chart to a Revit family and writes the result into the family's types as
 * parameters and formulas. CalculateABParameters takes the A and B pair from the active type, and
 * WriteAParameterToAllTypes stores A on every type. CalculateBParameterFormulaForAllTypes then
 * creates the helper parameters, derives each type's B, fits B against log10 of the duct size in
 * mm, and sets a B formula and a pressure-drop formula on every type. Each per-type write first
 * switches FamilyManager.CurrentType, because Set and SetFormula act on the current type. Errors
 * for one type are logged and the loop goes on, and nothing happens outside a family document.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.RoomData.Forms.ChartParser
{
    public class ChartFamily
    {        
        /// <summary>
        /// Types of the family, each wrapping a Revit FamilyType; every write loop below walks this
        /// list and skips entries whose familyType is null.
        /// </summary>
        public List<ChartFamilyType> chartFamilyTypes = new List<ChartFamilyType>();
        /// <summary>
        /// The type whose chart data feeds CalculateABParameters; it must be set before that call.
        /// </summary>
        public ChartFamilyType activeFamilyType = null;
        public ImageValueReader.Coordinates activePickOption;

        public ChartFamilyXML chartInformation;

        public string tbXStart;
        public string tbXEnd;
        public string tbYStart;
        public string tbYEnd;

        /// <summary>
        /// Exponent and constant of log10(P) = A·log10(Q) + B, the relation PFormula encodes. A
        /// must be set before CalculateBParameterFormulaForAllTypes, which reads it for every type.
        /// </summary>
        public double A = 0.0;
        public double B = 0.0;
              
        /// <summary>
        /// Display copy of the B formula with its coefficients rounded to four places;
        /// BFormulaCofficients keeps the unrounded intercept in X and slope in Y.
        /// </summary>
        public string BFormula = "";
        public MyPoint BFormulaCofficients = null;
        public string PFormula = "";
        public string PFormulaValue = "";

        /// <summary>
        /// Starts with an empty ChartFamilyXML so SaveChartParameters always has an object to
        /// serialize.
        /// </summary>
        public ChartFamily() 
        {
            chartInformation = new ChartFamilyXML();
        }

        internal decimal CalculateSoundByBLFormula(MyPoint myPoint)
        {
            decimal result = new decimal(0);

            return result;
        }

        /// <summary>
        /// Serializes chartInformation once and stores the same XML text in a text parameter on
        /// every type. The parameter is added as a type parameter (isInstance false), so each type
        /// holds its own value and must be set in turn. Revit needs an open transaction around
        /// these changes, which the caller must supply. Does nothing when serialization gives blank
        /// text.
        /// </summary>
        public void SaveChartParameters(Document doc)
        {
            if (doc.IsFamilyDocument)
            {
                string myXML = ChartFamilyXML.SerializeToString(chartInformation);

                if (!string.IsNullOrWhiteSpace(myXML))
                {
                    FamilyManager familyMng = doc.FamilyManager;
                    FamilyParameter famParam = null;

                    #region - FamilyParameter ChartInformations -

                    if (familyMng.get_Parameter(GlobalParameters.chartInformationFamilyDocParametrName) == null)
                    {
                        try
                        {
                            // A failure here is only logged; the loop still runs, and any per-type
                            // set that then fails is logged too.
                            familyMng.AddParameter(GlobalParameters.chartInformationFamilyDocParametrName, BuiltInParameterGroup.INVALID, ParameterType.Text, false);
                        }
                        catch (System.Exception ex)
                        {
                            Utilities.DebugUtilities.WriteLine(ex);
                        }
                    }

                    foreach (ChartFamilyType type in chartFamilyTypes)
                    {
                        try
                        {
                            if (type.familyType != null)
                            {
                                // Set writes to the current type, so CurrentType is switched
                                // before each lookup and set; afterwards the last type visited
                                // stays current.
                                familyMng.CurrentType = type.familyType;
                                famParam = familyMng.get_Parameter(GlobalParameters.chartInformationFamilyDocParametrName);
                                familyMng.Set(famParam, myXML);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            Utilities.DebugUtilities.WriteLine(ex);
                        }
                    }

                    #endregion
                }
            }
        }

        /// <summary>
        /// Same pattern as SaveChartParameters, but stores fileName in its own text type parameter;
        /// a blank fileName or a project document leaves the family untouched.
        /// </summary>
        public void SaveChartXML(Document doc, string fileName)
        {
            if (doc.IsFamilyDocument && !(string.IsNullOrWhiteSpace(fileName)))
            {
                FamilyManager familyMng = doc.FamilyManager;
                FamilyParameter famParam = null;

                #region - FamilyParameter FileName Charts -

                if (familyMng.get_Parameter(GlobalParameters.chartInformationFileName) == null)
                {
                    try
                    {
                        familyMng.AddParameter(GlobalParameters.chartInformationFileName, BuiltInParameterGroup.INVALID, ParameterType.Text, false);
                    }
                    catch (System.Exception ex)
                    {
                        Utilities.DebugUtilities.WriteLine(ex);
                    }
                }

                foreach (ChartFamilyType type in chartFamilyTypes)
                {
                    try
                    {
                        if (type.familyType != null)
                        {
                            familyMng.CurrentType = type.familyType;
                            famParam = familyMng.get_Parameter(GlobalParameters.chartInformationFileName);
                            familyMng.Set(famParam, fileName);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Utilities.DebugUtilities.WriteLine(ex);
                    }
                }

                #endregion
            }
        }

        public void CreateChartParameters(Document doc)
        {
            
        }

        /// <summary>
        /// Copies the pair from the active type, X into A and Y into B; activeFamilyType must not
        /// be null.
        /// </summary>
        public void CalculateABParameters()
        {
            MyPoint ab = activeFamilyType.CalculateABParameters();
            A = ab.X;
            B = ab.Y;
        }

        /// <summary>
        /// Adds the A number parameter if it is missing, then writes the field A to every type and
        /// mirrors it into each ChartFamilyType.A. A type with no familyType gets neither.
        /// </summary>
        public void WriteAParameterToAllTypes(Document doc)
        {
            if (doc.IsFamilyDocument)
            {
                FamilyManager familyMng = doc.FamilyManager;
                FamilyParameter famParam = null;

                #region - FamilyParameter A -

                if (familyMng.get_Parameter(GlobalParameters.AParameterName) == null)
                {
                    try
                    {
                        familyMng.AddParameter(GlobalParameters.AParameterName, BuiltInParameterGroup.INVALID, ParameterType.Number, false);
                    }
                    catch (System.Exception ex)
                    {
                        Utilities.DebugUtilities.WriteLine(ex);
                    }
                }

                foreach (ChartFamilyType type in chartFamilyTypes)
                {
                    try
                    {
                        if (type.familyType != null)
                        {
                            type.A = A;
                            familyMng.CurrentType = type.familyType;
                            famParam = familyMng.get_Parameter(GlobalParameters.AParameterName);
                            familyMng.Set(famParam, A);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Utilities.DebugUtilities.WriteLine(ex);
                    }
                }

                #endregion
            }
        }

        /// <summary>
        /// Sets an existing parameter on every type but never adds one, so parameterName must
        /// already be in the family; otherwise each set fails and is only logged.
        /// </summary>
        public void WriteParameterToAllTypes(Document doc, string parameterName, double value)
        {
            if (doc.IsFamilyDocument)
            {
                FamilyManager familyMng = doc.FamilyManager;
                FamilyParameter famParam = null;

                foreach (ChartFamilyType type in chartFamilyTypes)
                {
                    try
                    {
                        if (type.familyType != null)
                        {
                            familyMng.CurrentType = type.familyType;
                            famParam = familyMng.get_Parameter(parameterName);
                            familyMng.Set(famParam, value);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Utilities.DebugUtilities.WriteLine(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Creates all helper parameters, derives B per type from its picked point, fits B against
        /// the duct size, and writes both formulas to every type. It reads the field A, so A must
        /// be set first.
        /// </summary>
        public void CalculateBParameterFormulaForAllTypes(Document doc)
        {
            CreateAllNeededParameters(doc);

            List<MyPoint> myPoints = new List<MyPoint>();

            foreach (ChartFamilyType type in chartFamilyTypes)
            {
                // The diameter is treated as an API value and converted to millimetres, so the
                // regression matches the log(width / 1 mm) term in the formula.
                double duDuctSizeValue = type.GetDiameter();

                double dmDuctSizeValue = MyUnit.CovertFromAPI(DisplayUnitType.DUT_MILLIMETERS, duDuctSizeValue);
                // Rearranged from log10(P) = A·log10(Q) + B, with X as flow and Y as pressure
                // drop. Example: A = 2 and point (100, 50) give b = 1.699 − 4 = −2.301.
                double b = System.Math.Log10(type.TypePointForB.Y) - (A * System.Math.Log10(type.TypePointForB.X));

                type.B = b;
                type.WriteBParameter(doc);

                // Each sample pairs log10 of the size in mm with that type's B; sizes of 100 and
                // 1000 mm give x values of 2 and 3.
                myPoints.Add(new MyPoint(System.Math.Log10(dmDuctSizeValue), b));
            }

            // The fit carries the intercept in X and the slope in Y, as both formula strings below
            // use them.
            MyPoint linear = Regression.LinearRegression(myPoints);

            // The formula sent to Revit keeps full precision. Dividing by the Length Help
            // parameter, set to 1 mm, turns the length into a number of mm that log can take.
            string bFormula = linear.X + " + " + linear.Y + " * log(" + GlobalParameters.ductWidthParameterName + "/ Length Help)";

            BFormula = System.Math.Round(linear.X, 4) + " + " + System.Math.Round(linear.Y, 4) + " * log(" + GlobalParameters.ductWidthParameterName + "/ Length Help)"; ;
            BFormulaCofficients = linear;
            // CreateAllNeededParameters already added this parameter, so the add branch inside is
            // taken only if that earlier add failed.
            SetFamilyParameterFormulaForAllTypes(GlobalParameters.BFormulaParameterName, bFormula, doc);

            // P = 10^(A·log(Q / Flow Help) + BFormula) · Pressure Help. Flow Help, set to 1, makes
            // the log argument a plain number, and Pressure Help, also 1, gives the result a
            // pressure unit. Example: A = 2, Q = 10 and BFormula = −1 give 10^(2 − 1) = 10.
            PFormula = "10 ^ (" + GlobalParameters.AParameterName + " * log(" + GlobalParameters.AirFlowParameterName + " / " + GlobalParameters.FlowHelpParameterName + ") + " + GlobalParameters.BFormulaParameterName + ") * " + GlobalParameters.PressureHelpParameterName;
            SetFamilyParameterFormulaForAllTypes(GlobalParameters.AirPreassureDrop, PFormula, doc);
        }

        /// <summary>
        /// Adds parameterName as a number type parameter if it is missing, then sets the same
        /// formula on every type. Every parameter the formula names must already exist, or
        /// SetFormula fails for that type and the failure is only logged.
        /// </summary>
        public void SetFamilyParameterFormulaForAllTypes(string parameterName, string formula, Document doc)
        {
            if (doc.IsFamilyDocument)
            {
                FamilyManager familyMng = doc.FamilyManager;
                FamilyParameter famParam = null;

                #region - FamilyParameter -

                if (familyMng.get_Parameter(parameterName) == null)
                {
                    try
                    {
                        familyMng.AddParameter(parameterName, BuiltInParameterGroup.INVALID, ParameterType.Number, false);
                    }
                    catch (System.Exception ex)
                    {
                        Utilities.DebugUtilities.WriteLine(ex);
                    }
                }

                foreach (ChartFamilyType type in chartFamilyTypes)
                {
                    try
                    {
                        if (type.familyType != null)
                        {
                            familyMng.CurrentType = type.familyType;
                            famParam = familyMng.get_Parameter(parameterName);
                            familyMng.SetFormula(famParam, formula);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Utilities.DebugUtilities.WriteLine(ex);
                    }
                }

                #endregion
            }
        }

        /// <summary>
        /// Adds each parameter the formulas need and skips any that already exists. A, B, Length
        /// Help and BFormula are type parameters; AirFlow, Flow Help, Pressure Help and the
        /// pressure drop are instance parameters, with the airflow and the drop grouped under
        /// mechanical airflow.
        /// </summary>
        public void CreateAllNeededParameters(Document doc)
        {
            if (doc.IsFamilyDocument)
            {
                FamilyManager familyMng = doc.FamilyManager;

                FamilyParameter famParam = null;

                #region - FamilyParameter A -

                if (familyMng.get_Parameter(GlobalParameters.AParameterName) == null)
                {
                    try
                    {
                        familyMng.AddParameter(GlobalParameters.AParameterName, BuiltInParameterGroup.INVALID, ParameterType.Number, false);
                    }
                    catch (System.Exception ex)
                    {
                        Utilities.DebugUtilities.WriteLine(ex);
                    }
                }

                #endregion

                #region - FamilyParameter B -

                if (familyMng.get_Parameter(GlobalParameters.BParameterName) == null)
                {
                    try
                    {
                        familyMng.AddParameter(GlobalParameters.BParameterName, BuiltInParameterGroup.INVALID, ParameterType.Number, false);
                    }
                    catch (System.Exception ex)
                    {
                        Utilities.DebugUtilities.WriteLine(ex);
                    }
                }

                #endregion

                #region - FamilyParameter LenghtHelp -

                if (familyMng.get_Parameter(GlobalParameters.LengthHelpParameterName) == null)
                {
                    try
                    {
                        familyMng.AddParameter(GlobalParameters.LengthHelpParameterName, BuiltInParameterGroup.INVALID, ParameterType.Length, false);
                        // Length Help is 1 mm, so that dividing by it gives the width in mm in
                        // the log term, as the B regression takes it.
                        this.WriteParameterToAllTypes(doc, GlobalParameters.LengthHelpParameterName, MyUnit.CovertToAPI(1, DisplayUnitType.DUT_MILLIMETERS));
                    }
                    catch (System.Exception ex)
                    {
                        Utilities.DebugUtilities.WriteLine(ex);
                    }
                }

                #endregion

                #region - FamilyParameter BFormula -

                if (familyMng.get_Parameter(GlobalParameters.BFormulaParameterName) == null)
                {
                    try
                    {
                        familyMng.AddParameter(GlobalParameters.BFormulaParameterName, BuiltInParameterGroup.INVALID, ParameterType.Number, false);
                    }
                    catch (System.Exception ex)
                    {
                        Utilities.DebugUtilities.WriteLine(ex);
                    }
                }

                #endregion

                #region - FamilyParameter AirFlow -

                if (familyMng.get_Parameter(GlobalParameters.AirFlowParameterName) == null)
                {
                    try
                    {
                        familyMng.AddParameter(GlobalParameters.AirFlowParameterName, BuiltInParameterGroup.PG_MECHANICAL_AIRFLOW, ParameterType.HVACAirflow, true);
                    }
                    catch (System.Exception ex)
                    {
                        Utilities.DebugUtilities.WriteLine(ex);
                    }
                }

                #endregion

                #region - FamilyParameter FlowHelpParameterName -

                if (familyMng.get_Parameter(GlobalParameters.FlowHelpParameterName) == null)
                {
                    try
                    {
                        familyMng.AddParameter(GlobalParameters.FlowHelpParameterName, BuiltInParameterGroup.INVALID, ParameterType.HVACAirflow, true);
                        // The value 1 is written only right after a successful add, so an existing
                        // Flow Help keeps its value; Length Help and Pressure Help follow the same
                        // rule.
                        this.WriteParameterToAllTypes(doc, GlobalParameters.FlowHelpParameterName, 1);
                    }
                    catch (System.Exception ex)
                    {
                        Utilities.DebugUtilities.WriteLine(ex);
                    }
                }

                #endregion

                #region - FamilyParameter presureHelpForAllTypes -

                if (familyMng.get_Parameter(GlobalParameters.PressureHelpParameterName) == null)
                {
                    try
                    {
                        familyMng.AddParameter(GlobalParameters.PressureHelpParameterName, BuiltInParameterGroup.INVALID, ParameterType.HVACPressure, true);
                        this.WriteParameterToAllTypes(doc, GlobalParameters.PressureHelpParameterName, 1);
                    }
                    catch (System.Exception ex)
                    {
                        Utilities.DebugUtilities.WriteLine(ex);
                    }
                }

                #endregion

                #region - FamilyParameter AirPreassureDrop -

                if (familyMng.get_Parameter(GlobalParameters.AirPreassureDrop) == null)
                {
                    try
                    {
                        familyMng.AddParameter(GlobalParameters.AirPreassureDrop, BuiltInParameterGroup.PG_MECHANICAL_AIRFLOW, ParameterType.HVACPressure, true);
                    }
                    catch (System.Exception ex)
                    {
                        Utilities.DebugUtilities.WriteLine(ex);
                    }
                }

                #endregion
            }
        }

        /// <summary>
        /// Returns the size in mm and the family type closest to dVAlue, which is also in mm. A
        /// size within 0.0001 mm is returned at once. Otherwise the candidates are ordered by X,
        /// their distance, and the stable OrderBy keeps list order on ties; sizes 100, 125 and 160
        /// with dVAlue 130 give 125. The list must not be empty, or the final index throws.
        /// </summary>
        public KeyValuePair<double /*millimeters*/, FamilyType> GetBestFittingDiameter( double dVAlue ) // return in mm 
        {
            List<MyPointKeyValue> myPointKeyValues = new List<MyPointKeyValue>();

            foreach (ChartFamilyType type in chartFamilyTypes)
            {
                double duDuctSizeValue = type.GetDiameter();

                double dmDuctSizeValue = MyUnit.CovertFromAPI(DisplayUnitType.DUT_MILLIMETERS, duDuctSizeValue);

                if (System.Math.Abs(dmDuctSizeValue - dVAlue) < 0.0001)
                {
                    return new KeyValuePair<double, FamilyType>(dmDuctSizeValue, type.familyType);
                }
                else
                {
                    try
                    {
                        // The distance is kept together with the size and type, so sorting can
                        // pick the nearest one.
                        myPointKeyValues.Add(new MyPointKeyValue(System.Math.Abs(dmDuctSizeValue - dVAlue), new KeyValuePair<double, FamilyType>(dmDuctSizeValue, type.familyType)));
                    }
                    catch { }
                }
            }

            if (myPointKeyValues.Count == 1)
            {
                return myPointKeyValues[0].kvp;
            }

            myPointKeyValues = myPointKeyValues.OrderBy(x => x.X).ToList();

            return myPointKeyValues[0].kvp;
        }
    }
}
