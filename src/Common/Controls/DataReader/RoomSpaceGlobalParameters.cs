/*
 * Holds shared, mutable room and space settings: a default height, names of parameter and
 * configuration files, category name strings and Revit parameter names for airflow values. It also
 * reports on shared parameter creation. CreateSharedParametersFromColumns passes a dictionary of
 * definitions to SharedParameters.CreateSharedParametersNew, then reads the created and existing
 * lists back from SharedParameters. It hands both lists to ShowMessageAboutParameters, which shows
 * them in one message box. Every field except the two consts is public static and writable, so a
 * change made anywhere is seen by every later reader.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader
{
    public class RoomSpaceGlobalParameters
    {

        /// <summary>
        /// Revit room settings fields
        /// </summary>
        public static double DefaulHeight = 4000;

        /// <summary>
        /// Global links to XML configuration files
        /// </summary>
        public static string RoomSharedParametersFile = "RoomProjectParametes.txt";
        public static string RoomSharedParametersGroupName = "Rooms";
        public static string SpaceSharedParametersFile = "SpaceProjectParametes.txt";
        public static string SpaceSharedParametersGroupName = "Spaces";
        public static string ProjectSharedParametersFile = "ProjectParametes.txt";
        public static string ProjectSharedParametersGroupName = "GeneralParameter";
        public static string tools4RevitSharedFile = "T4R_SharedParameters.txt";
        public static string SpacePlacingConfigurationFile = "SpacePlacingConfigurationFile.xlm";
        public static string RoomPlacingConfigurationFile = "RoomPlacingConfigurationFile.xlm";
        /// <summary>
        /// These two are const, so their values are compiled into the code that uses them; the
        /// other names here are static fields that can change at run time.
        /// </summary>
        public const string directory_MetricLibrary = "Metric Library";
        public const string directory_ImperialLibrary = "Imperial Library";

        /// <summary>
        /// Family Names
        /// </summary>
        public static string wordMEPSpaces = "OST_MEPSpaces";
        public static string wordRooms = "OST_Rooms";
        /// <summary>
        /// The prefix that both category names above begin with.
        /// </summary>
        public static string wordOST = "OST_";

        /// <summary>
        /// Revit room parameter field names
        /// </summary>
        public static string parameterName_HVACId = "HVAC ID";
        /// <summary>
        /// The key column of room and space tables; it is never written into elements.
        /// </summary>
        public static string primaryKeyColumnName = parameterName_HVACId;
        /// <summary>
        /// File names for the XML lists of selected supply and exhaust airflow parameters.
        /// </summary>
        public static string SpecifiedSupplyAirflowSelectedParametersFile = "SpecifiedSupplyAirflowSelectedParameters.xml";
        public static string SpecifiedExaustAirflowSelectedParametersFile = "SpecifiedExaustAirflowSelectedParameters.xml";

        /// <summary>
        /// Parameter names for level, area, volume and the supply and exhaust airflow settings of
        /// rooms and spaces.
        /// </summary>
        public static string Level_ParameterName = "Level";
        public static string Area_ParameterName = "Area";
        public static string Volume_ParameterName = "Volume";
        public static string SupplyAirChangesPerHour_ParameterName = "Supply Air Changes per Hour";
        public static string SupplyAirPerArea_ParameterName = "Supply Air per Area";
        public static string SupplyAirPerPerson_ParameterName = "Supply Air per Person";
        public static string SpecifiedSupplyAirflow_ParameterName = "Specified Supply Airflow";
        public static string ExhaustAirChangesPerHour_ParameterName = "Exhaust Air Changes per Hour";
        public static string ExhaustAirPerArea_ParameterName = "Exhaust Air per Area";
        public static string ExhaustAirPerPerson_ParameterName = "Exhaust Air per Person";
        public static string ExhaustAirPerSpace_ParameterName = "Exhaust Air per Space";
        public static string ExhaustAirPerFixtureUnit_ParameterName = "Exhaust Air per Fixture Unit";
        public static string SpecifiedExhaustAirflow_ParameterName = "Specified Exhaust Airflow";

        /// <summary>
        /// Builds one message from two lists and shows it in an information box. The local names
        /// are crossed over, so existing fills the "exist" text and created fills the "created new"
        /// text. A null or empty list becomes " - " plus a newline, so each section still prints a
        /// placeholder.
        /// </summary>
        public static void ShowMessageAboutParameters(string created, string existing)
        {
            string msgExist = created;
            string msgCreatedNew = existing;
            string resultMessages = string.Empty;

            if (string.IsNullOrEmpty(msgCreatedNew))
            {
                msgCreatedNew += " - \n";
            }

            // The localized text is a format string that receives the list as its argument; the
            // newline after it separates the two sections.
            resultMessages += string.Format(Ac.Mui.Localization.GetString("messageSharedParametersExist"), msgCreatedNew);
            resultMessages += "\n";

            if (string.IsNullOrEmpty(msgExist))
            {
                msgExist += " - \n";
            }

            resultMessages += string.Format(Ac.Mui.Localization.GetString("messageSharedParametersCreatedNew"), msgExist);

            if (!string.IsNullOrEmpty(resultMessages))
            {
                MessageBox.Show(resultMessages, Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Creates shared parameters for the given definitions through SharedParameters and, when
        /// showMessages is true, reports which were created and which already existed. A null or
        /// empty dictionary only shows a notice. With showMessages false, both that notice and any
        /// exception are dropped, so the caller gets no sign of failure.
        /// </summary>
        public static void CreateSharedParametersFromColumns(Document document,
            BuiltInCategory category,
            string ParameterFile, string ParameterGroupName,
            Dictionary<String, SharedParameters.Definition> forCreationParamDefs, bool showMessages = true)
        {
            try
            {
                if (forCreationParamDefs != null && forCreationParamDefs.Count > 0)
                {
                    // get categories:
                    Categories categories = document.Settings.Categories;

                    //We can't bind our parameters to categories OST_MEPSpaces and OST_Rooms, so we need to create our own bind categories
                    CategorySet MyCategories = new CategorySet();
                    MyCategories.Insert(categories[category]);

                    SharedParameters.CreateSharedParametersNew(document, ParameterFile, ParameterGroupName, forCreationParamDefs, false, true);

                    // The results come back through SharedParameters members rather than a return
                    // value, so they are read straight after the call.
                    string resultCreated = SharedParameters.CreatedParameters;
                    string resultExist = SharedParameters.ExistingParameters;

                    if (showMessages)
                    {
                        ShowMessageAboutParameters(resultCreated, resultExist);
                    }
                }
                else
                {
                    if (showMessages)
                    {
                        MessageBox.Show(Ac.Mui.Localization.GetString("messageNoParametersForCreation"), Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                if (showMessages)
                {
                    // Exception.ToString includes the type, message and stack trace, all of which
                    // go into the error box.
                    MessageBox.Show(ex.ToString(), Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }


        /// <summary>
        /// Outcomes a space command can report: select an element, go to a view, success, failure,
        /// or nothing.
        /// </summary>
        public enum ExitCodesForSpace {SelectElement, GoToView, Ok, Fail, None};
    }
}
