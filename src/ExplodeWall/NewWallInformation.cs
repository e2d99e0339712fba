/*
 * Collects what is needed to rebuild one wall from a single layer of an existing wall. It records
 * the target wall type, the layer of the original wall whose generated type matches that target,
 * and the outline of the original wall's exterior side face. It also records base and top offsets
 * and a height derived from that outline, plus copies of the writable parameters of the wall and
 * its type. The constructor does all of this work: it matches the layer, then calls
 * CalculateProfile, which removes the wall's inserts inside a rolled-back SubTransaction, and then
 * calls SaveParameters. The caller later passes a new wall to RestoreParameters, which replays the
 * saved values and then applies the computed offsets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.ExplodeWall
{
    public class NewWallInformation
    {

        /// <summary>
        /// Writable instance parameters of the original wall, captured by SaveParameters and
        /// replayed by RestoreParameters.
        /// </summary>
        private List<ParameterInformation> parameters;
        /// <summary>
        /// Writable parameters of the original wall's type, replayed onto the new wall's type.
        /// </summary>
        private List<ParameterInformation> parametersType;
        /// <summary>
        /// Vertical extent of the profile: the highest Z of its curves minus the lowest.
        /// </summary>
        private double unConnectedHeight;
        /// <summary>
        /// Curves of the longest edge loop of the original wall's exterior side face, read while
        /// its inserts were deleted.
        /// </summary>
        private CurveArray profile;
        /// <summary>
        /// Lowest profile Z, relative to the Z of the start point of the original wall's location
        /// curve.
        /// </summary>
        private double profileZBaseOffset;
        /// <summary>
        /// Highest profile Z, relative to the top level's project elevation when the top constraint
        /// is a level, otherwise relative to the location curve's start Z.
        /// </summary>
        private double profileZTopOffset;
        /// <summary>
        /// Layer of the original wall's compound structure whose generated type has the same id as
        /// newWallType; stays null when no layer matches.
        /// </summary>
        private CompoundStructureLayer wallCSL;
        private WallInformation originalWall;
        private Curve curve;
        private WallType newWallType;
        private bool isArc;
        private bool isLine;
        /// <summary>
        /// Only written through the property; the constructor leaves it false.
        /// </summary>
        private bool wasConnected;


        public double UnConnectedHeight
        {
            get { return unConnectedHeight; }
            set { unConnectedHeight = value; }
        }


        public double ProfileZTopOffset
        {
            get { return profileZTopOffset; }
            set { profileZTopOffset = value; }
        }

        public double ProfileZBaseOffset
        {
            get { return profileZBaseOffset; }
            set { profileZBaseOffset = value; }
        }

        public CurveArray Profile
        {
            get { return profile; }
            set { profile = value; }
        }

        public CompoundStructureLayer WallCSL
        {
            get { return wallCSL; }
            set { wallCSL = value; }
        }

        public WallInformation OriginalWall
        {
            get { return originalWall; }
        }

        public Curve Curve
        {
            get { return curve; }
            set { curve = value; }
        }

        public WallType NewWallType
        {
            get { return newWallType; }
        }

        public bool IsArc
        {
            get { return isArc; }
        }

        public bool IsLine
        {
            get { return isLine; }
        }

        public bool WasConnected
        {
            get { return wasConnected; }
            set { wasConnected = value; }
        }



        /// <summary>
        /// The layer is matched first, and CalculateProfile runs before SaveParameters.
        /// CalculateProfile rolls back its deletions, so the parameters are read from the wall as
        /// it was.
        /// </summary>
        public NewWallInformation(WallType newWallType, WallInformation originalWall,Curve curve,CommandRunner commandRunner)
        {

            this.newWallType = newWallType;

            // Walls whose type has no compound structure skip layer matching, so wallCSL stays
            // null.
            CompoundStructure cs = originalWall.Wall.WallType.GetCompoundStructure();

            if (cs != null)
            {


                // Wall sweeps and reveals are cleared on this structure before its layers are
                // read; a failure here is ignored so matching still runs.
                try
                {
                    cs.ClearWallSweeps(WallSweepType.Reveal);
                    cs.ClearWallSweeps(WallSweepType.Sweep);
                }
                catch { }
              
                    IList<CompoundStructureLayer> layersCS = cs.GetLayers();
                   
                    if (layersCS != null)
                    {

                        foreach (CompoundStructureLayer layer in layersCS)
                        {


                            // Only layers whose MaterialId resolves to a Material in the original
                            // wall's document can be matched; the others are skipped.
                            Material material = originalWall.Wall.Document.get_Element(layer.MaterialId) as Material;

                            if (material != null)
                            {
                                
                                ProjectUnit unit = commandRunner.Document.ProjectUnit;
                                unit.get_FormatOptions(UnitType.UT_Length);

                                // The type name joins the material name, the layer width as
                                // converted by MyUnit.CovertFromAPI, and " mm". For example, a
                                // material "Brick" and a converted width of 110 give "Brick 110
                                // mm".
                                string newWallTypeName = material.Name+ " " +MyUnit.CovertFromAPI(commandRunner.Document, UnitType.UT_Length, layer.Width) + " mm";

                                // A null result ends the search, and the remaining layers are not
                                // tried.
                                WallType newWallTypeSecond = commandRunner.GetNewWallType(layer, newWallTypeName);

                                if (newWallTypeSecond == null)
                                {
                                    break;
                                }

                                // Layers are compared by type id, so the first layer whose
                                // generated type is newWallType is kept and later layers are not
                                // checked.
                                if (newWallType.Id == newWallTypeSecond.Id)
                                {
                                    wallCSL = layer;

                                    break;
                                }
                            }

                        }


                    }
                
            }
            this.originalWall = originalWall;
            this.curve = curve;

            // Arc and Line exclude each other; for any other curve kind both flags stay false.
            if (curve is Arc)
            {
                isArc = true;
            }


            if (curve is Line)
            {
                isLine = true;
            }

            CalculateProfile(originalWall, commandRunner);


            SaveParameters(originalWall.Wall);

         

        }

        /// <summary>
        /// Works on the wall with every insert removed, so openings do not cut into the outline. It
        /// then derives the base offset, top offset and height from that outline. A SubTransaction
        /// needs an enclosing Transaction already open on the document.
        /// </summary>
        public void CalculateProfile(WallInformation originalWall, CommandRunner commandRunner)
        {
            // All four flags are true, so every kind of insert that FindInserts can report is
            // collected for deletion.
            IList<ElementId> elementIds = originalWall.Wall.FindInserts(true, true, true, true);

            SubTransaction t = new SubTransaction(commandRunner.CommandData.Application.ActiveUIDocument.Document);

            t.Start();


            try
            {
                foreach (ElementId elementId in elementIds)
                {
                    Element e = commandRunner.CommandData.Application.ActiveUIDocument.Document.get_Element(elementId);
                    commandRunner.CommandData.Application.ActiveUIDocument.Document.Delete(e);

                }

                // Regenerating here makes the faces read below reflect the wall without the
                // deleted inserts.
                commandRunner.CommandData.Application.ActiveUIDocument.Document.Regenerate();

                // The wall is fetched again by id after regeneration, and its side faces are taken
                // from that instance.
                Wall nWall = commandRunner.CommandData.Application.ActiveUIDocument.Document.get_Element(originalWall.Wall.Id) as Wall;
                IList<Reference> exteriorFaces = HostObjectUtils.GetSideFaces(nWall, ShellLayerType.Exterior);
                IList<Reference> interiorFaces = HostObjectUtils.GetSideFaces(nWall, ShellLayerType.Interior);


                // Only the first exterior face is used. An empty face list throws here and is
                // handled by the catch, which rolls back.
                GeometryObject face = originalWall.Wall.GetGeometryObjectFromReference(exteriorFaces[0]);
                GeometryObject face2 = originalWall.Wall.GetGeometryObjectFromReference(interiorFaces[0]);

                profile = new CurveArray();

                // A straight wall yields a PlanarFace and an arc wall a CylindricalFace. For any
                // other face kind, profile stays an empty array.
                if (face is PlanarFace)
                {
                    PlanarFace f = face as PlanarFace;

                    if (f.EdgeLoops != null && !f.EdgeLoops.IsEmpty)
                    {
                        // Inner loops left by any remaining openings are shorter, so the longest
                        // loop is taken as the outer outline.
                        EdgeArray e = GetLongestEdgeLoop(f.EdgeLoops);

                        foreach (Edge edge in e)
                        {
                            profile.Append(edge.AsCurve());
                        }
                    }
                }


                if (face is CylindricalFace)
                {
                    CylindricalFace f = face as CylindricalFace;

                    if (f.EdgeLoops != null && !f.EdgeLoops.IsEmpty)
                    {
                        EdgeArray e = GetLongestEdgeLoop(f.EdgeLoops);

                        foreach (Edge edge in e)
                        {
                            profile.Append(edge.AsCurve());
                        }
                    }
                }
                // Rolling back brings the deleted inserts back. The profile curves were already
                // copied out with AsCurve, so they survive the rollback.
                if (t.GetStatus() == TransactionStatus.Started)
                {
                    t.RollBack();

                }
                commandRunner.CommandData.Application.ActiveUIDocument.Document.Regenerate();
            }

            catch (Exception e)
            {
                // Any failure in the block also rolls back and regenerates, and the calculation
                // continues with whatever profile holds.
                t.RollBack();

                commandRunner.CommandData.Application.ActiveUIDocument.Document.Regenerate();


            }




            profileZBaseOffset = FindSmallestZ(profile);


            // For example, a lowest profile Z of 10.0 and a location start Z of 10.5 give a base
            // offset of -0.5.
            profileZBaseOffset = profileZBaseOffset - (originalWall.Wall.Location as LocationCurve).Curve.get_EndPoint(0).Z;

            profileZTopOffset = FindBiggestZ(profile);

            Parameter topConstraint = originalWall.Wall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE);

            ElementId topLevelId = topConstraint.AsElementId();

            if (topLevelId != null)
            {
                Element topElement = commandRunner.Document.get_Element(topLevelId);

                if (topElement is Level)
                {
                    Level topLevel = topElement as Level;
                    // For example, a highest Z of 13.0 with a top level at project elevation 12.0
                    // gives a top offset of 1.0.
                    profileZTopOffset = profileZTopOffset - topLevel.ProjectElevation;

                }

            }

            // An id of -1 means the wall has no top level. The Level branch above did not run, so
            // the top offset is measured from the location curve's start Z instead.
            if (topLevelId.IntegerValue == -1)
            {

                Parameter offsetParameter = originalWall.Wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM);

                double offset = offsetParameter.AsDouble();

                profileZTopOffset = profileZTopOffset - (originalWall.Wall.Location as LocationCurve).Curve.get_EndPoint(0).Z;

            }

            // For example, a profile spanning Z 10.0 to 13.0 gives an unconnected height of 3.0.
            unConnectedHeight= FindBiggestZ(profile) - FindSmallestZ(profile);
        }

        /// <summary>
        /// Sums ApproximateLength over each loop's edges and returns the loop with the largest
        /// total. Starting from -1 means the first loop is always taken, even at zero length, and
        /// the strict &gt; keeps the earlier loop on ties. For example, loop totals of 40 and 8
        /// return the first loop.
        /// </summary>
        private EdgeArray GetLongestEdgeLoop(EdgeArrayArray edgeArrayArray)
        {
            double old = -1;

            EdgeArray ret = edgeArrayArray[0];

            foreach (EdgeArray ea in edgeArrayArray)
            {
                double cur = 0;

                foreach (Edge e in ea)
                {
                    cur = cur + e.ApproximateLength;
                }



                if (cur > old)
                {
                    old = cur;
                    ret = ea;

                }

            }

            return ret;

        }

        /// <summary>
        /// Returns Double.MaxValue for an empty array.
        /// </summary>
        private double FindSmallestZ(CurveArray cArrWall)
        {
            double min = Double.MaxValue;


            foreach (Curve profileCurve in cArrWall)
            {

                // A non-cyclic curve is checked only at its normalized ends 0 and 1. A cyclic
                // curve has no distinct ends, so its tessellated points are scanned instead.
                if (!profileCurve.IsCyclic)
                {
                    if (profileCurve.Evaluate(0, true).Z < min)
                    {
                        min = profileCurve.Evaluate(0, true).Z;
                    }
                    if (profileCurve.Evaluate(1, true).Z < min)
                    {
                        min = profileCurve.Evaluate(1, true).Z;
                    }
                }
                else
                {
                    IList<XYZ> xyzs = profileCurve.Tessellate();

                    foreach (XYZ xyz in xyzs)
                    {
                        if (xyz.Z < min)
                        {
                            min = xyz.Z;
                        }
                    }
                }





            }


            return min;

        }


        /// <summary>
        /// Returns the faces of the element's own geometry that IsFacesEqual matches to any face in
        /// the given list. Without options, it reads fine-detail, visible geometry with references
        /// computed. A face is added once for every listed face it matches.
        /// </summary>
        private static List<Face> GetFacesWithReferences(Element element, List<Face> faces, Options geometryOptions = null)
        {
            if (geometryOptions == null)
            {
                geometryOptions = element.Document.Application.Create.NewGeometryOptions();
                geometryOptions.IncludeNonVisibleObjects = false;
                geometryOptions.ComputeReferences = true;
                geometryOptions.DetailLevel = DetailLevels.Fine;
            }

            List<Face> ret = new List<Face>();

            GeometryElement elemGeom = element.get_Geometry(geometryOptions);
            GeometryObjectArray geomObjects = elemGeom.Objects;

            foreach (GeometryObject obj in geomObjects)
            {
                if (obj is Solid)
                {
                    Solid solid = obj as Solid;

                    bool hasFaces = false;

                    foreach (Face topFace in faces)
                    {



                        foreach (Face f in solid.Faces)
                        {
                            if (IsFacesEqual(topFace, f))
                            {
                                hasFaces = true;

                                ret.Add(f);
                            }

                        }
                    }

                    // This break leaves the loop over all geometry objects, so only the first
                    // solid with a match contributes.
                    if (hasFaces)
                    {
                        break;
                    }


                    

                }

                // Instance geometry is read through GetSymbolGeometry. The break below leaves only
                // the loop over that instance's objects, so later top-level objects are still
                // scanned.
                if (obj is GeometryInstance)
                {
                    GeometryInstance geomInstance = obj as GeometryInstance;

                    GeometryElement transformedGeomElem = geomInstance.GetSymbolGeometry();

                    foreach (GeometryObject tObj in transformedGeomElem.Objects)
                    {
                        if (tObj is Solid)
                        {
                           
                            Solid solid = tObj as Solid;

                            bool hasFaces = false;

                            foreach (Face topFace in faces)
                            {

                                foreach (Face f in solid.Faces)
                                {
                                    if (IsFacesEqual(topFace, f))
                                    {
                                        ret.Add(f);
                                        hasFaces = true;
                                    }

                                }


                                }

                            if (hasFaces)
                            {
                                break;
                            }
                        }
                    }
                }



                


            }

            return ret;

        }


        /// <summary>
        /// Two faces count as equal when they have the same number of loops and the edges of their
        /// first loops match one by one, in the same order. Faces without loops are never equal.
        /// </summary>
        private static Boolean IsFacesEqual(Face face, Face f)
        {
            if (face.EdgeLoops != null && f.EdgeLoops != null && face.EdgeLoops.Size == f.EdgeLoops.Size && !face.EdgeLoops.IsEmpty)
            {
                EdgeArray e1 = face.EdgeLoops[0];

                EdgeArray e2 = f.EdgeLoops[0];

                for (int i = 0; i < e1.Size; i++)
                {
                    if (!IsCurvesEqual(e1[i].AsCurve(), e2[i].AsCurve()))
                        return false;
                }

                return true;


            }
            

            return false;



        }

        /// <summary>
        /// Endpoints are compared in the same order within IsAlmostEqualTo tolerance, so the same
        /// curve reversed counts as different.
        /// </summary>
        private static Boolean IsCurvesEqual(Curve curve, Curve curve_2)
        {
            if (curve.get_EndPoint(0).IsAlmostEqualTo(curve_2.get_EndPoint(0))&& curve.get_EndPoint(1).IsAlmostEqualTo(curve_2.get_EndPoint(1)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirrors FindSmallestZ, tracking the largest Z instead, and returns Double.MinValue for
        /// an empty array.
        /// </summary>
        private double FindBiggestZ(CurveArray cArrWall)
        {
            double max = Double.MinValue;

            foreach (Curve profileCurve in cArrWall)
            {

                if (!profileCurve.IsCyclic)
                {
                    if (profileCurve.Evaluate(0, true).Z > max)
                    {
                        max = profileCurve.Evaluate(0, true).Z;
                    }
                    if (profileCurve.Evaluate(1, true).Z > max)
                    {
                        max = profileCurve.Evaluate(1, true).Z;
                    }
                }
                else
                {
                    IList<XYZ> xyzs = profileCurve.Tessellate();

                    foreach (XYZ xyz in xyzs)
                    {
                        if (xyz.Z > max)
                        {
                            max = xyz.Z;
                        }
                    }
                }





            }


            return max;

        }


        /// <summary>
        /// Read-only parameters are skipped because RestoreParameters could not set them. The type
        /// list stays empty when the wall has no type.
        /// </summary>
        private void SaveParameters(Wall wall)
        {
            parameters = new List<ParameterInformation>();
            foreach (Parameter p in wall.Parameters)

                if (!p.IsReadOnly)
                {
                    ParameterInformation pi = new ParameterInformation(p);

                    parameters.Add(pi);


                }

            parametersType = new List<ParameterInformation>();

            if (wall.WallType != null)
            {



                foreach (Parameter p in wall.WallType.Parameters)
                    if (!p.IsReadOnly)
                    {
                        ParameterInformation pi = new ParameterInformation(p);

                        parametersType.Add(pi);


                    }
            }




        }


        /// <summary>
        /// Applies the saved values in order: type parameters first, then the top and base
        /// constraints, then every instance value, and finally the offsets and height computed by
        /// CalculateProfile, which override any saved values for the same parameters.
        /// </summary>
        public void RestoreParameters(Wall wall)
        {

            if (wall.WallType != null)
            {
                foreach (ParameterInformation parameterInformation in parametersType)
                {
                    parameterInformation.RestoreParameterType(wall.WallType);

                    
                }
            }


            if (parameters != null)
            {
                try
                {

                    // The constraints are found by their display labels from LabelUtils and are
                    // set before the rest, so values restored afterwards apply with the original
                    // levels in place. Failures here are ignored.
                    string topConstraintName = LabelUtils.GetLabelFor(BuiltInParameter.WALL_HEIGHT_TYPE);

                    ParameterInformation topConstraint = parameters.Find(x => x.definition.Name == topConstraintName);

                    if (topConstraint != null)
                    {
                        topConstraint.RestoreParameter(wall);
                    }



                    string baseConstraintName = LabelUtils.GetLabelFor(BuiltInParameter.WALL_BASE_CONSTRAINT);

                    ParameterInformation baseConstraint = parameters.Find(x => x.definition.Name == baseConstraintName);

                    if (baseConstraint != null)
                    {
                        baseConstraint.RestoreParameter(wall);
                    }




                }
                catch
                {
                }

            }

            // This pass writes the two constraints again along with every other saved instance
            // value.
            foreach (ParameterInformation parameterInformation in parameters)
            {
                parameterInformation.RestoreParameter(wall);

            }


            // Only walls whose location curve is not cyclic get the profile-derived offsets; a
            // cyclic wall keeps the restored values.
            if (!(wall.Location as LocationCurve).Curve.IsCyclic)
            {
                Parameter p1 = wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);

                // Each of the three parameters is written only if the new wall reports it as
                // writable; otherwise it keeps the value restored above.
                if (!p1.IsReadOnly)
                {
                    p1.Set(this.profileZBaseOffset);
                }

                Parameter p2 = wall.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET);

                if (!p2.IsReadOnly)
                {
                    p2.Set(this.profileZTopOffset);
                }


                Parameter p3 = wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM);

                if (!p3.IsReadOnly)
                {
                    // Unconnected height is taken as the top offset minus the base
                    // offset. Example: top 3.0 and base -0.5 give 3.5.
                    p3.Set(this.profileZTopOffset - this.profileZBaseOffset);
                }
            }







        }








    }
}
