/*
 * Groups parameter-name strings as static fields, next to one instance field and an enum whose
 * members carry explicit values. The public static names are not readonly, so any code can
 * reassign one at run time and every later reader sees the new value.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Autodesk.Revit.Exceptions;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    public class EnergyParametersConstants
    {
        public EnergyParametersConstants() { }

        /// <summary>
        /// Members are numbered 8, 4, 2 and 1 explicitly, so their integer values stay the same if
        /// the declaration order changes.
        /// </summary>
        public enum ConductivityType2
        {
            Height = 8,
            Length = 4,
            Perimeter = 2,
            Area = 1,
        }

        /*Names of the global parameters*/
        public static string MechaninisVedinimas_ParameterName = "Mechaninis vėdinimas";
        public static string IsPagalbine_ParameterName = "Pagalbinė patalpa";
        private static string BuildingFunctionParamName = "Pastato paskirtis";
        private string _buildingType = string.Empty;

        public static string RoomTypeParamName = "Patalpos Tipas";

        public static string Rekuperacija_ParameterName = "Rekuperacija";
        public static string IsHeated1_ParameterName = "Šildoma Patalpa";
        public static string IsHeated_ParameterName = "Šilta patalpa";
        private static string internalTemperatureWinter = "Teta_i_w";

        /// <summary>
        /// This name contains a non-ASCII character, so the source file's encoding must preserve
        /// it.
        /// </summary>
        public static string Teta_it_ParameterName = "θit";
    }
}
