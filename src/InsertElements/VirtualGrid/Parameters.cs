using System.Collections.Generic;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid
{
    /// <summary>
    /// Saves and restores writable parameter values so they can be reapplied to a family instance.
    /// </summary>
    public class Parameters
    {
        public static List<PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ParameterInformation> SaveParameters(FamilyInstance fi)
        {
            List<PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ParameterInformation> parameters = new List<PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ParameterInformation>();
            foreach (Parameter iParam in fi.Parameters)
            {
                // Read-only parameters are skipped because they could not be set back.
                if (iParam.IsReadOnly == false)
                {
                    PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ParameterInformation pi = new PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ParameterInformation(iParam);
                    parameters.Add(pi);
                }
            }
            return parameters;
        }

        public static void RestoreParameters(FamilyInstance fi, List<ParameterInformation> parameters)
        {
            try
            {
                // Restores in list order; a parameter that fails is skipped silently and the
                // remaining parameters are still restored, and a null list also throws into the
                // catch and does nothing.
                foreach (ParameterInformation pi in parameters)
                {
                    pi.RestoreParameter(fi);
                }
            }
            catch
            { }
        }
    }
}
