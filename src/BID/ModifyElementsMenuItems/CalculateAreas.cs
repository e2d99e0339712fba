/*
 * Sums, for each given element, the areas of the energy-analysis openings it hosts and writes the
 * total into the named parameter. Calculate builds one EnergyAnalysisDetailModel for the whole
 * document and reads its analytical openings once. It then matches those openings to each element
 * by the host's UniqueId. Any exception is logged and swallowed, so elements written before a
 * failure keep their new values, and the model is disposed in finally either way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Autodesk.Revit.DB.Analysis;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.ModifyElementsMenuItems
{
    public class CalculateAreas
    {
        private ExternalCommandData _commandData;

        private Document _document;

        public CalculateAreas()
        {
        }

        /// <summary>
        /// The document comes from the active UI document, and opening host ids are resolved in it,
        /// so the elements passed to Calculate should belong to that document.
        /// </summary>
        public CalculateAreas(ExternalCommandData commandData)
        {
            _commandData = commandData;
            _document = commandData.Application.ActiveUIDocument.Document;
        }

        public void Calculate(List<Element> elements, string parameterName)
        {
            EnergyAnalysisDetailModel energyAnalysisDetailModel = null;
            try
            {
                EnergyAnalysisDetailModelOptions analysisDetailModelOptions = new EnergyAnalysisDetailModelOptions();
                analysisDetailModelOptions.SimplifyCurtainSystems = true;
                analysisDetailModelOptions.IncludeShadingSurfaces = false;
                energyAnalysisDetailModel = EnergyAnalysisDetailModel.Create(_document, analysisDetailModelOptions);

                // Materialized once so that every element's query scans the same list instead of
                // asking the model again.
                List<EnergyAnalysisOpening> energyAnalysisOpenings = energyAnalysisDetailModel.GetAnalyticalOpenings().ToList();
                foreach (Element element in elements)
                {

                    // Keeps openings whose host is this element; a host id with no element is
                    // skipped.
                    var items = energyAnalysisOpenings
                        .Select (t=>new   {
                            item =t,
                            elem = _document.get_Element (t.OriginatingElementId.HostElementId)})

                        .Select( t=> new {
                        item = t.item,
                        elem = t.elem,
                    areaa = t.item.GetPolyloop().ComputeArea()})
                      .Where(t => t.elem != null && element.UniqueId == t.elem.UniqueId)
                      .Select (t=>new {
                          item = t.item,
                          area = t.areaa
                      });


                    // An element hosting no openings gets 0; one hosting two openings with areas
                    // 1.5 and 2.0 gets 3.5.
                    double num = 0;

                    // The query is deferred and runs here. It computes the polyloop area of every
                    // opening before the host filter, so the work grows with elements times
                    // openings.
                    foreach( var v in items)
                    {
                        num += v.area;
                    }

                    ElementInfoCS.SetParameterValue(element, parameterName, num);
                }
                // Regenerates once, after all parameters are set, rather than once per element.
                Utilities.Utilities.RegenerateDocument(_document);
            }

            catch( Exception ex)
            {
                DebugUtilities.WriteLine(" Calculate(List<Element> elements, string parameterName)  ", ex);
            }
            finally
            {
                try
                {
                    if (energyAnalysisDetailModel != null)
                    {
                        energyAnalysisDetailModel.Dispose();
                    }
                    GC.Collect();
                }
                catch
                {
                }
            }
        }




    }
}
