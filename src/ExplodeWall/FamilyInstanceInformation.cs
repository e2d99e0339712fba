/*
 * Captures a family instance's point location, type, facing and hand flip flags, and every
 * writable parameter, so the parameters can later be written onto an instance through
 * RestoreParameters. Only the parameters are restored by this class; location, symbol and flip
 * flags stay as public fields for callers to use.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.ExplodeWall
{
    public class FamilyInstanceInformation
    {
        List<ParameterInformation> parameters;
        public XYZ Location;
        public FamilySymbol familySymbol;
        public bool FacingFlipped;
        public bool HandFlipped;

        public FamilyInstanceInformation(FamilyInstance fi)
        {
            // The as cast gives null for an instance not placed by a point, so such an instance
            // throws on the next line.
            var location = fi.Location as LocationPoint;
            Location = location.Point;
            familySymbol = fi.Symbol;
            FacingFlipped = fi.FacingFlipped;
            HandFlipped = fi.HandFlipped;
            SaveParameters(fi);
        }


        void SaveParameters(FamilyInstance fi)
        {
            parameters = new List<ParameterInformation>();
            foreach (Parameter parameter in fi.Parameters)
            {
                if (!parameter.IsReadOnly)
                {
                    var p = new ParameterInformation(parameter);
                    parameters.Add(p);
                }
            }
        }
        public void RestoreParameters(FamilyInstance fi)
        {
            foreach (var parameterInformation in parameters)
            {
                parameterInformation.RestoreParameter(fi);
            }

        }

    }

}
