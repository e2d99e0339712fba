/*
 * Provides test routines for a Revit external command that read pressure drops from pipe
 * connectors. TestConnectorInfo starts from the element selected in the active UI document, takes
 * its inflow connector and follows the connection outside the family to a pipe. Each connector it
 * reaches becomes a row of a DataTable, via AddRow. The section number of the first pipe processed
 * is kept in a field, so later pipes from other sections are skipped.
 */
using System;
using System.Data;

using Autodesk.Revit.UI; 
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Dev
{
    public class Dev1
    {
        private ExternalCommandData _commandData;
        /// <summary>
        /// Holds -1 until ProceedPipes reads the first pipe's section. It is never reset, so it
        /// applies to every later call on the same instance.
        /// </summary>
        private int _currentSectionNumber = -1;

        public Dev1(ExternalCommandData commandData)
        {
            _commandData = commandData;
        }

        public void TestPressureDrop()
        {
            var element = ManageElement.GetElementSelected(_commandData.Application.ActiveUIDocument);

            var connectorInfo = new ConnectorInfo(element);
            var pressureToAPI = MyUnit.CovertToAPI(100, DisplayUnitType.DUT_PASCALS);

            foreach (var connector in connectorInfo.Connectors)
            {
                
            }
        }

        /// <summary>
        /// Returns a table with one row for the selected element's inflow connector, plus a row for
        /// the pipe connected outside it when that pipe is in the current section.
        /// </summary>
        public DataTable TestConnectorInfo()
        {
            DataTable dataTable = new DataTable();
            // The empty catch swallows any exception, so the caller gets whatever rows were added
            // before the failure.
            try
            {
                dataTable.Columns.Add("Element", typeof(Element));
                dataTable.Columns.Add("Id", typeof(int));
                dataTable.Columns.Add("PresureDropRevit", typeof(Double));
                dataTable.Columns.Add("PresureDropDisplay", typeof(Double));

                var element = ManageElement.GetElementSelected(_commandData.Application.ActiveUIDocument);

                var connectorInfo = new ConnectorInfo(element);
                var connectorElement = connectorInfo.GetConnector(FlowDirectionType.In);

                AddRow(ref dataTable, connectorElement);

                if (connectorElement != null)
                {
                    // Converts the connection to be a valid connection that is outside the interior of the family. 
                    var connectionOutside = ConnectorInfo.GetConnectorFromAllRefs(connectorElement, FlowDirectionType.Out);

                    if (connectionOutside != null)
                    {
                        var elementOutside = connectionOutside.Owner;

                        // Only a Pipe owner is followed; any other element type adds no second
                        // row.
                        if (elementOutside is Pipe)
                        {
                            var pipe = elementOutside as Pipe;
                            ProceedPipes(ref dataTable, pipe);
                        }
                    }
                }
            }
            catch
            {
            }
            return dataTable;
        }
        /// <summary>
        /// Proceed the pipe
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="pipe"></param>
        private void ProceedPipes(ref DataTable dataTable, Pipe pipe)
        {
            // Get the section number
            if (_currentSectionNumber < 0)
            {
                // The first pipe sets the reference section. Pipes without the parameter fall back
                // to -1, and -1 leaves the field unset for the next call.
                _currentSectionNumber = ManageElement.GetParameterValueInteger(pipe,
                    BuiltInParameter.RBS_SECTION, -1);
            }

            // Check the section number
            int sectionNumber = ManageElement.GetParameterValueInteger(pipe,
                    BuiltInParameter.RBS_SECTION, -1);
            // Return if the section number is not equal
            if (sectionNumber != _currentSectionNumber)
            {
                return;
            }

            // Created fro the pipes connected
            ConnectorInfo connectorInfo = new ConnectorInfo(pipe);
            var connectorPipe = connectorInfo.GetConnector(FlowDirectionType.In);

            AddRow(ref dataTable, connectorPipe);
        }

        /// <summary>
        /// Add a row to the table
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="connector"></param>
        private void AddRow(ref DataTable dataTable, Connector connector)
        {
            DataRow row = dataTable.NewRow();
            row["Element"] = connector.Owner;
            row["Id"] = connector.Owner.Id.IntegerValue;
            row["PresureDropRevit"] = connector.PressureDrop;
            // The internal-unit value is converted to the document's piping pressure unit and
            // rounded to three decimals, so 12.34567 is stored as 12.346.
            row["PresureDropDisplay"] = Math.Round(MyUnit.CovertFromAPI
                (_commandData.Application.ActiveUIDocument.Document, UnitType.UT_Piping_Pressure, connector.PressureDrop), 3);
            dataTable.Rows.Add(row);
        }
    }
}
