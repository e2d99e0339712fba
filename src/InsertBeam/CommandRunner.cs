using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertBeam
{
    /// <summary>
    /// Places a lintel beam over a door or window, or on top of a curtain wall, of the beam type
    /// FindOptimalBeam chooses among the project's structural framing types.
    /// </summary>
    public class CommandRunner
    {
        private ExternalCommandData commandData;
        private Document document;

        public CommandRunner(ExternalCommandData commandData)
        {
            this.commandData = commandData;
            this.document = commandData.Application.ActiveUIDocument.Document;
        }

        /// <summary>
        /// The structural framing types that have the parameters the choice reads: "Length",
        /// "MinSupport", "b" and "d".
        /// </summary>
        public List<FamilySymbol> GetBeamTypes()
        {
            return new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_StructuralFraming)
                .Cast<FamilySymbol>()
                .Where(s => s.get_Parameter("Length") != null && s.get_Parameter("MinSupport") != null && s.get_Parameter("b") != null && s.get_Parameter("d") != null)
                .ToList();
        }

        /// <summary>
        /// Places the beam (or the pair of beams side by side) for a door or window hosted in a
        /// wall, or for a curtain wall; sortOptimization is "W" (width first) or "L" (length
        /// first). Returns the beams placed: none when the element is neither or no type fits.
        /// </summary>
        public List<FamilyInstance> Insert(Element element, string sortOptimization)
        {
            List<FamilyInstance> beams = new List<FamilyInstance>();
            List<FamilySymbol> beamTypes = GetBeamTypes();
            FamilyInstance opening = element as FamilyInstance;
            if (opening != null && opening.Host is Wall && opening.Location is LocationPoint)
            {
                FamilySymbol[] beamSet = FindOptimalBeam.FindOptimalBeamSet(commandData, opening, beamTypes, sortOptimization);
                if (beamSet[0] == null)
                    return beams;
                double width = 0;
                double height = 0;
                Util.GetWidthAndHeight(opening, ref width, ref height);
                // The beam sits on the opening's head; a pair straddles the core centre, each beam
                // moved aside by half the other's width.
                XYZ head = ((LocationPoint)opening.Location).Point + new XYZ(0, 0, height);
                double b0 = beamSet[0].get_Parameter("b").AsDouble();
                double b1 = beamSet[1] == null ? 0 : beamSet[1].get_Parameter("b").AsDouble();
                beams.Add(PlaceOverOpening(opening, beamSet[0], head, -b1 / 2));
                if (beamSet[1] != null)
                    beams.Add(PlaceOverOpening(opening, beamSet[1], head, b0 / 2));
                return beams;
            }
            Wall curtainWall = element as Wall;
            if (curtainWall != null && curtainWall.WallType.Kind == WallKind.Curtain && (curtainWall.Location as LocationCurve).Curve is Line)
            {
                FamilySymbol beamType = FindOptimalBeam.FindCurtainOptimalBeam(commandData, curtainWall, beamTypes, sortOptimization);
                if (beamType == null)
                    return beams;
                XYZ middle = GetLineMiddle._GetLineMiddle((curtainWall.Location as LocationCurve).Curve as Line);
                double top = curtainWall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble();
                Parameter baseOffset = curtainWall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);
                if (baseOffset != null)
                    top += baseOffset.AsDouble();
                FamilyInstance beam = document.Create.NewFamilyInstance(middle + new XYZ(0, 0, top), beamType, curtainWall.Level, StructuralType.Beam);
                RotateBeam.RotateCurtainBeam(commandData, curtainWall, beam);
                beams.Add(beam);
            }
            return beams;
        }

        private FamilyInstance PlaceOverOpening(FamilyInstance opening, FamilySymbol beamType, XYZ point, double offset)
        {
            FamilyInstance beam = document.Create.NewFamilyInstance(point, beamType, opening.Level, StructuralType.Beam);
            RotateBeam._RotateBeam(commandData, opening, beam);
            MoveBeam._MoveBeam(commandData, opening, beam, offset);
            return beam;
        }
    }
}
