using System;
using System.Data;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Properties;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortGrids
{
    /// <summary>
    /// The sort dialog's access to the automatic sort's settings file and marking rules, so both
    /// name grids alike.
    /// </summary>
    public partial class AutoSortGrids
    {
        /// <summary>
        /// The saved settings; defaults are written first when there are none.
        /// </summary>
        internal static SortGridsXmlObject LoadSettings()
        {
            return DeserializeSettings();
        }

        /// <summary>
        /// Writes the settings where DeserializeSettings reads them.
        /// </summary>
        internal static void SaveSettings(SortGridsXmlObject xmlSettings)
        {
            string appDataProduct = ConfigAppDomain.GetValue("ApplicationData_Product", Resources.ApplicationData_Product);
            string appDataSubProduct = ConfigAppDomain.GetValue("ApplicationData_SubProduct", Resources.ApplicationData_SubProduct);
            ApplicationData.SerializeXml(xmlSettings, FormSortGrids.XmlFileName,
                                         ConfigAppDomain.GetValue("AutoSortGrids_ApplicationData_Product", appDataProduct),
                                         ConfigAppDomain.GetValue("AutoSortGrids_ApplicationData_SubProduct", appDataSubProduct));
        }

        /// <summary>
        /// The grids of one configuration code in their sort order (see ApplyFilterToDataTable).
        /// </summary>
        internal static DataTable FilterGrids(DataTable dtGridData, SortGridsSettings gridSortSettings)
        {
            return ApplyFilterToDataTable(dtGridData, gridSortSettings);
        }

        /// <summary>
        /// Writes NewName into the rows in their order from the start mark, by the rules of
        /// AutomaticSort. Returns false, leaving the rows unnamed, for a mark whose symbol type
        /// changes more than once.
        /// </summary>
        internal static bool MarkGrids(DataTable dtSortGridData, SortGridsSettings gridSortSettings)
        {
            string startMarkValue = gridSortSettings.startMarkValue;
            if (string.IsNullOrEmpty(startMarkValue))
            {
                return false;
            }
            if ((startMarkValue.Length >= 2) & !gridSortSettings.changeLastSymbol)
            {
                if (CheckAndMarkAASituations(dtSortGridData, startMarkValue))
                {
                    return true;
                }
            }

            int indexta = GetMarkAlgorithm(startMarkValue);
            if (indexta == -2)
            {
                return false;
            }

            string addendum = "";
            string MarkValue = startMarkValue;
            if (indexta > 0)
            {
                addendum = startMarkValue.Substring(0, indexta);
                MarkValue = startMarkValue.Substring(indexta);
            }

            bool uppercase = (MarkValue != MarkValue.ToLower());
            MarkValue = uppercase ? MarkValue.ToUpper() : MarkValue.ToLower();

            int iTempValue = 0;
            bool numeric = false;
            try
            {
                iTempValue = Convert.ToInt32(MarkValue);
                numeric = true;
            }
            catch (FormatException)
            {
            }

            try
            {
                if (!numeric)
                {
                    iTempValue = uppercase ? MyFunc.LetterToNumber(MarkValue) : MyFunc.LetterToNumberLower(MarkValue);
                }
            }
            catch (Exception)
            {
                iTempValue = 0;
            }

            BuildMark(dtSortGridData, addendum, uppercase, numeric, iTempValue);
            return true;
        }
    }
}
