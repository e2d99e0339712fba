using System.Data;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Properties;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortGrids
{
    /// <summary>
    /// The sort dialog's access to the automatic sort's settings file and grid order; it marks
    /// with MarkGrids, so both name grids alike.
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
    }
}
