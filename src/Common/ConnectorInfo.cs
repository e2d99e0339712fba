/*
 * Collects the connectors of a cable tray, pipe, duct or MEP family instance into a list and
 * searches them by flow direction. The constructor fills Connectors through AddConnector, and
 * GetConnector then scans that list for the first connector whose Direction matches. The static
 * overload does both steps for one element. GetConnectorFromAllRefs instead searches the
 * connectors joined to a given connector. Revit calls are wrapped in empty catch blocks, so a
 * failure yields fewer connectors or a null result rather than an exception.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    public class ConnectorInfo
    {
        /// <summary>
        /// Stays null until AddConnector adds the first connector, so an element with no connectors
        /// leaves it null rather than empty.
        /// </summary>
        public List<Connector> Connectors;

        /// <summary>
        /// Tests the element against four types in turn. Each matching branch reads its
        /// ConnectorManager and appends the non-null connectors in ConnectorSet iteration order. An
        /// exception inside a branch is swallowed, and any connectors added before it was thrown
        /// are kept. A null element, or one of none of these types, adds nothing.
        /// </summary>
        public ConnectorInfo(Element element)
        {
            var cableTray = element as CableTray;
            if (cableTray != null)
            {
                try
                {
                    if (cableTray.ConnectorManager != null)
                    {
                        ConnectorManager connectorManager = cableTray.ConnectorManager;
                        if (connectorManager.Connectors != null && connectorManager.Connectors.Size > 0)
                        {
                            ConnectorSet connectors = connectorManager.Connectors;
                            foreach (Connector connector in connectors)
                            {
                                if (connector != null)
                                {
                                    AddConnector(connector);
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            var pipe = element as Pipe;
            if (pipe != null)
            {
                try
                {
                    if (pipe.ConnectorManager != null)
                    {
                        ConnectorManager connectorManager = pipe.ConnectorManager;
                        if (connectorManager.Connectors != null && connectorManager.Connectors.Size > 0)
                        {
                            ConnectorSet connectors = connectorManager.Connectors;
                            if (connectors != null)
                            {
                                foreach (Connector connector in connectors)
                                {
                                    if (connector != null)
                                    {
                                        AddConnector(connector);
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            var duct = element as Duct;
            if (duct != null)
            {
                try
                {
                    if (duct.ConnectorManager != null)
                    {
                        ConnectorManager connectorManager = duct.ConnectorManager;
                        if (connectorManager != null && connectorManager.Connectors != null && connectorManager.Connectors.Size > 0)
                        {
                            ConnectorSet connectors = connectorManager.Connectors;
                            if (connectors != null)
                            {
                                foreach (Connector connector in connectors)
                                {
                                    if (connector != null)
                                    {
                                        AddConnector(connector);
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            var familyInstance = element as FamilyInstance;
            if (familyInstance != null)
            {
                try
                {
                    // Family instances expose connectors through MEPModel; an instance whose
                    // MEPModel or ConnectorManager is null adds nothing.
                    if (familyInstance.MEPModel != null)
                    {
                        MEPModel mepModel = familyInstance.MEPModel;
                        if (mepModel != null && mepModel.ConnectorManager != null && mepModel.ConnectorManager.Connectors != null && mepModel.ConnectorManager.Connectors.Size > 0)
                        {
                            ConnectorSet connectors = mepModel.ConnectorManager.Connectors;
                            foreach (Connector connector in connectors)
                            {
                                if (connector != null)
                                {
                                    AddConnector(connector);
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Creates the list on first use. Duplicates are not checked, so the list mirrors the
        /// connector sets as they were enumerated.
        /// </summary>
        private void AddConnector(Connector connector)
        {
            if (Connectors == null)
            {
                Connectors = new List<Connector>();
            }
            Connectors.Add(connector);
        }

        /// <summary>
        /// Returns the first connector in Connectors whose Direction equals the argument, or null
        /// if none does. When Connectors is still null, the foreach throws, the outer catch
        /// swallows it and null is returned. A connector whose Direction getter throws is skipped
        /// and the scan continues.
        /// </summary>
        public Connector GetConnector(FlowDirectionType direction)
        {
            try
            {
                foreach (Connector connector in Connectors)
                {
                    if (connector != null)
                    {
                        try
                        {
                            if (connector.Direction == direction)
                            {
                                return connector;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Builds a fresh ConnectorInfo on every call, so each lookup re-reads the element's
        /// connectors; keep an instance when querying several directions on one element.
        /// </summary>
        public static Connector GetConnector(Element element, FlowDirectionType direction)
        {
            ConnectorInfo connectorInfo = new ConnectorInfo(element);
            return connectorInfo.GetConnector(direction);
        }

        /// <summary>
        /// Searches the connectors in AllRefs, the ones joined to the given connector, and returns
        /// the first whose Direction matches. Returns null when the connector is null, has no
        /// references, or none of them match; a reference whose Direction throws is skipped.
        /// </summary>
        public static Connector GetConnectorFromAllRefs(Connector connector, FlowDirectionType direction)
        {
            if (connector != null && connector.AllRefs != null && connector.AllRefs.Size > 0)
            {
                try
                {
                    foreach (Connector c in connector.AllRefs)
                    {
                        try
                        {
                            if (c.Direction == direction)
                            {
                                return c;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }
            }
            return null;
        }
    }
}
