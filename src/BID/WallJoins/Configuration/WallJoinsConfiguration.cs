/*
 * Stores the wall-join settings, a shortening type and a gap distance, as XML in the application
 * data area, and lets the user edit them in a small dialog. GetConfiguration reads the saved file
 * and falls back to the defaults from the constructor when nothing can be read.
 * ShowConfigurationForm fills a combo box from the table that GetShorteningTypesDt builds and
 * shows the saved gap in the project's length units. When the user presses OK, it converts the
 * entered value back to Revit's internal length units and overwrites the XML file.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Enums;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Ac.Mui;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.WallJoins.Configuration
{
    public class WallJoinsConfiguration
    {
        /// <summary>
        /// Both readers and the writer use this file name, so any file saved under another name is
        /// not picked up.
        /// </summary>
        private const string XmlFileName = "WallJoinsConfiguration.xml";

        // Properties
        public WallShorteningType ShorteringType { get; set; }
        /// <summary>
        /// Held in Revit's internal length units. The form converts this value to and from the
        /// project's display units.
        /// </summary>
        public double GapDistanceInFeet { get; set; }

        public WallJoinsConfiguration()
        {
            ShorteringType = WallShorteningType.AtStartPoint;
            GapDistanceInFeet = 0;
        }


        /// <summary>
        /// Get wall join configuration
        /// </summary>
        public static WallJoinsConfiguration GetConfiguration()
        {
            // The method returns a new default instance whenever deserialization gives null or an
            // object of another type, so callers never receive null.
            WallJoinsConfiguration configuration = ApplicationData.DeserializeXml(typeof(WallJoinsConfiguration),XmlFileName, true) as WallJoinsConfiguration;
            if (configuration == null)
            {
                configuration = new WallJoinsConfiguration();
            }

            return configuration;
        }
        

        /// <summary>
        /// Show configuration form
        /// </summary>
        public static void ShowConfigurationForm(ExternalCommandData commandData, string formCaption = "")
        {
            if (string.IsNullOrWhiteSpace(formCaption))
            {
                // An empty or whitespace caption falls back to the localized menu caption.
                formCaption = Localization.GetString("menuItemWallJoinsConfiguration");
            }
            FormGetValueComboBoxEPP frm = new FormGetValueComboBoxEPP(formCaption, typeof(double));
            //ComboBoxValues
            frm.comboBoxValues.DataSource = GetShorteningTypesDt().DefaultView;
            frm.comboBoxValues.DisplayMember = "Name";
            frm.comboBoxValues.ValueMember = "ShorteningType";
            //Form
            frm.Width = 300;
            frm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            //LabelValue.Text
            frm.labelValue.Text = Localization.GetString("globalCaptionGapDistance") + @":";

            // Load configuration from XML
            WallJoinsConfiguration configuration = ApplicationData.DeserializeXml(typeof(WallJoinsConfiguration), XmlFileName, true) as WallJoinsConfiguration;

            // Takes the project's length format so the gap is shown and read in the same units the
            // user works in.
            Autodesk.Revit.DB.FormatOptions formatOptions =
                commandData.Application.ActiveUIDocument.Document.ProjectUnit.get_FormatOptions(UnitType.UT_Length);
            if (configuration != null)
            {
                // The stored value is converted to project units and rounded to three decimals
                // before display, so a gap of 0.5 internal units shows as 152.4 when the project
                // is in millimetres.
                frm.tbValue.Text = Math.Round(MyUnit.CovertFromAPI(formatOptions.Units, configuration.GapDistanceInFeet), 3).ToString();
                frm.comboBoxValues.SelectedValue = configuration.ShorteringType;
            }
            else
            {
                frm.tbValue.Text = @"0";
                frm.comboBoxValues.SelectedValue = WallShorteningType.AtStartPoint;
            }
            if (frm.ShowDialog() == DialogResult.OK)
            {
                // The cast requires a selected row; the values set above make sure one is chosen
                // when the dialog opens.
                WallShorteningType selectedShorteningType = (WallShorteningType)frm.comboBoxValues.SelectedValue;
                var gapDistance = 0d;
                // Text that cannot be parsed leaves gapDistance at 0, so the saved gap becomes
                // zero and no error is shown.
                double.TryParse(frm.ReturnValue,out gapDistance);
                WallJoinsConfiguration wallJoinsConfiguration = new WallJoinsConfiguration
                {
                    ShorteringType = selectedShorteningType,
                    GapDistanceInFeet = MyUnit.CovertToAPI(gapDistance, formatOptions.Units)
                };

                // Save configuration to XML
                ApplicationData.SerializeXml(wallJoinsConfiguration, XmlFileName);
            }
        }


        /// <summary>
        /// Get ShorteningTypes datatable
        /// </summary>
        private static DataTable GetShorteningTypesDt()
        {
            // Rows are added in start, end, both-ends order, and that is the order the user sees
            // in the combo box.
            DataTable shorteningTypesDt = new DataTable();

            shorteningTypesDt.Columns.Add("ShorteningType", typeof(WallShorteningType));
            shorteningTypesDt.Columns.Add("Name", typeof(string));

            shorteningTypesDt.Rows.Add
                    (
                        WallShorteningType.AtStartPoint,
                        Localization.GetString("globalCaptionStartPoint")
                    );

            shorteningTypesDt.Rows.Add
                    (
                        WallShorteningType.AtEndPoint,
                        Localization.GetString("globalCaptionEndPoint")
                    );

            shorteningTypesDt.Rows.Add
                    (
                        WallShorteningType.AtBothEnds,
                        Localization.GetString("globalCaptionBothEnds")
                    );

            return shorteningTypesDt;
        }
     }
}
