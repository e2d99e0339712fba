using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Creation;

using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using System.Windows;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using System;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements
{
    public class ParameterSetter
    {
        public ParameterSetter() { }

        /// <summary>
        /// Запись параметра Double (главный метод)
        /// </summary>
        /// <param name="_fi">Семейство</param>
        /// <param name="parameterName">Имя (GUID) параметра в модели, в которую будет вводиться значение</param>
        /// <param name="dut">Тип единиц из значения, берется из параметра в ревите</param>
        /// <param name="parameterValue">Число для записи (в единицах dut)</param>
        /// <param name="useTransaction"></param>
        public static void WriteDoubleParameterToFamilyInstance(FamilyInstance _fi, string parameterName, DisplayUnitType dut, double parameterValue, bool useTransaction = true)
        {
            // With useTransaction false, the caller must already have an open transaction. The
            // transaction is opened before the null check, so it is committed even when nothing is
            // written.
            if (useTransaction) GlobalTransaction.StartTransaction();
            if (_fi != null)
            {
                try
                {
                    Parameter p = _fi.get_Parameter(parameterName); // нашли параметр
                    if (p != null)
                    {
                        // The input is first turned from dut into internal units. It is then shown
                        // in the target parameter's display unit and converted back before Set, so
                        // parameters with a different display unit receive the same physical
                        // value.
                        double valueInCurrentUnitSystem = MyUnit.CovertToAPI(parameterValue, dut); // получаем в более системном формате исходное значение

                        // переведем значение обратно для параметра с которым работаем сейчас и запишем туда, если этот параметр имел другую единицу измерения чем исходное вычисленное значение, нужно перевести.

                        double valueInCurrentUnitSystemFromToNew = MyUnit.CovertFromAPI(p.DisplayUnitType, valueInCurrentUnitSystem);

                        // запишем в параметр.
                        p.Set(MyUnit.CovertToAPI(valueInCurrentUnitSystemFromToNew,p.DisplayUnitType));
                    }
                }
                catch (Exception e)
                {
                    // Failures are only logged. The commit below still runs, so earlier changes in
                    // the same transaction are kept.
                    DebugUtilities.WriteLine(e);
                }
            }
            if (useTransaction) GlobalTransaction.CommitTransaction();
        }
        /// <summary>
        /// Записать в параметр доубл как есть, без конвертации значения, в единицах параметра передается параметр
        /// </summary>
        /// <param name="_fi"></param>
        /// <param name="parameterName"></param>
        /// <param name="dut"></param>
        /// <param name="parameterValue"></param>
        public static void WriteDoubleParameterToFamilyInstanceAsIs(FamilyInstance _fi, string parameterName, DisplayUnitType dut, double parameterValue)
        {
            // This always opens and commits its own transaction, so it cannot be nested inside a
            // caller's open transaction the way the main method can.
            GlobalTransaction.StartTransaction();
            if (_fi != null)
            {
                try
                {
                    Parameter p = _fi.get_Parameter(parameterName); // нашли параметр
                    if (p != null)
                    {
                        // parameterValue is read as being in the parameter's own display unit and
                        // is converted only to internal units.
                        p.Set(MyUnit.CovertToAPI(parameterValue, p.DisplayUnitType));
                    }
                }
                catch (Exception e)
                {
                    DebugUtilities.WriteLine(e);
                }
            }
            GlobalTransaction.CommitTransaction();
        }
    }
}
