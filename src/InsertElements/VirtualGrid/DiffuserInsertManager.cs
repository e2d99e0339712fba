/*
 * Places family instances at the points of a placement grid, either hosted on a ceiling, floor or
 * roof found near each point, or free-standing on a level. AddFace and AddNone walk a
 * two-dimensional array of points, skip empty cells and record each new instance with its 1-based
 * column and row. The Single variants place one point, and AddCeilingSingle, AddFloorSingle and
 * AddRoofSingle only choose which host category and search reach AddFaceSingle uses. Hosted
 * placement runs a vertical line through the point, takes the lower or upper of the two hits on
 * the host and then picks the creation overload from the family's hosting behavior. Every placing
 * method creates elements, so it must run inside an open transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid
{
    public class DiffuserInsertManager : IElementInsertion
    {

        public Func<List<FamilyInstance>, bool, Tuple<string, double>> GetThrowNameAndValue;

        /// <summary>
        /// Replaces the caller's list with a fresh one, so results from any earlier run are
        /// dropped; the same Document is passed for both document arguments of AddFaceSingle.
        /// </summary>
        public void AddFace(Document doc, XYZ[,] coords, FamilySymbol fs, ref List<InsertedElement> insertedElements, bool ceilingBottomFace, Level l = null)
        {
            insertedElements = new List<InsertedElement>();

            for (int x = 0; x < coords.GetLength(0); x++)
            {
                for (int y = 0; y < coords.GetLength(1); y++)
                {
                    if (coords[x, y] != null)
                    {
                        // The search point sits one unit below the grid point, so a cell at Z 9.0
                        // is searched from Z 8.0, while the unshifted point is still passed on for
                        // the level-based branch.
                        XYZ p = new XYZ(coords[x, y].X, coords[x, y].Y, coords[x, y].Z - 1);

                        if (p != null)
                        {
                            // Column and row are passed 1-based, so cell [0,0] is recorded as
                            // (1,1).
                            AddFaceSingle(doc, fs, insertedElements, ceilingBottomFace, doc, coords[x, y], p, x + 1, y + 1, l);

                        } //end if xyz!=null

                    } //end if coord!=null

                } //end for y

            } //end for x

        }

        /// <summary>
        /// Places one instance for grid point p, searching hosts from p1. With no collector given
        /// it collects ceiling instances around p1 with a reach of 2; the category wrappers pass
        /// their own collector instead. Results are appended to insertedElements, and x and y are
        /// stored exactly as given.
        /// </summary>
        public void AddFaceSingle(Document doc, FamilySymbol fs, List<InsertedElement> insertedElements, bool ceilingBottomFace, Document document, XYZ p, XYZ p1, int x, int y, Level l = null, FilteredElementCollector fc = null)
        {
            if (fc == null)
            {



                fc = Utilities.FilteredElementCollectorUtilities.GetFilteredElementCollectorByPoint(document, p1, 2);
                fc = fc.OfCategory(BuiltInCategory.OST_Ceilings).WhereElementIsNotElementType();


            }
            var answers = fc.ToList();
            // A host is used only when exactly one candidate is found; zero or several candidates
            // fall through to the level-based branch below.
            if (answers.Count == 1)
            {
                List<Face> faces = null;

                // An unbound line along Z through p1 is intersected with the host; the faces list
                // is filled alongside the points, and the face at the same index as the chosen
                // point is used.
                Autodesk.Revit.DB.Line line = doc.Application.Create.NewLineUnbound(p1, XYZ.BasisZ);
                List<XYZ> xyzes = Common.MyGeometry.FindIntersectionsMethod(line, answers[0], ref faces, doc.Application);

                // Any other number of hits places nothing and adds no entry.
                if (xyzes.Count == 2)
                {
                    XYZ found = xyzes[0];
                    Face ff = faces[0];
                    // Chooses the lower hit for the bottom face, otherwise the higher: with hits
                    // at Z 9.5 and 9.0, bottom gives 9.0 and top gives 9.5.
                    if (ceilingBottomFace)
                    {
                        if (xyzes[1].Z < xyzes[0].Z)
                        {
                            found = xyzes[1];
                            ff = faces[1];
                        }
                    }
                    else
                    {
                        if (xyzes[1].Z > xyzes[0].Z)
                        {
                            found = xyzes[1];
                            ff = faces[1];
                        }
                    }

                    FamilyInstance newFi = null;
                    var behavior = Common.ElementInfoCS.GetFamilyHostingBehavior(fs);
                    // Ceiling-, floor- and roof-hosted families attach to the host element at the
                    // hit point; face-based families attach to the chosen face with a zero
                    // reference direction. Any other hosting behavior places nothing.
                    switch (behavior)
                    {
                        case FamilyHostingBehavior.Ceiling:
                            newFi = document.Create.NewFamilyInstance(found, fs, answers[0], Autodesk.Revit.DB.Structure.StructuralType.NonStructural);



                            break;
                        case FamilyHostingBehavior.Floor:

                            newFi = document.Create.NewFamilyInstance(found, fs, answers[0], Autodesk.Revit.DB.Structure.StructuralType.NonStructural);



                            break;
                        case FamilyHostingBehavior.Roof:

                            newFi = document.Create.NewFamilyInstance(found, fs, answers[0], Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                            break;
                        case FamilyHostingBehavior.Face:

                            newFi = document.Create.NewFamilyInstance(ff, found, new XYZ(0, 0, 0), fs);
                            break;
                    }

                    if (newFi != null)
                    {
                        insertedElements.Add(new InsertedElement(newFi, found, x, y));

                    }

                }

            }
            else
            {
                FamilyInstance newFi = null;
                var behavior = Common.ElementInfoCS.GetFamilyHostingBehavior(fs);

                // Without a single host only face-based families are placed, on the level's plane
                // at the grid point p itself; other behaviors add nothing.
                switch (behavior)
                {
                    case FamilyHostingBehavior.Face:
                        {
                            p1 = new XYZ(p1.X, p1.Y, p1.Z - 1);
                            if (l == null)
                            {
                                // The level is looked up from the grid point's elevation when none
                                // was supplied; with no matching level nothing is placed.
                                l = Common.LevelUtil.GetLevelByElevation(p.Z, true, document, false);

                            }

                            if (l != null)
                            {
                                newFi = document.Create.NewFamilyInstance(l.PlaneReference, p, new XYZ(0, 0, 0), fs);
                                if (newFi != null)
                                {
                                    FlipWorkPlane(newFi);
                                    insertedElements.Add(new InsertedElement(newFi, p, x, y));

                                }
                            }
                            break;
                        }

                }

            }


        }

        /// <summary>
        /// Places a non-hosted instance at every non-empty cell on a level, replacing the caller's
        /// list. The first level found from a cell's elevation is kept in l and reused for all
        /// following cells, so a grid spanning two levels is placed on the first one.
        /// </summary>
        public void AddNone(Document doc, XYZ[,] coords, FamilySymbol fs, ref List<InsertedElement> insertedElements, Level l = null)
        {
            insertedElements = new List<InsertedElement>();

            for (int x = 0; x < coords.GetLength(0); x++)
            {
                for (int y = 0; y < coords.GetLength(1); y++)
                {
                    if (coords[x, y] != null)
                    {
                        XYZ p = new XYZ(coords[x, y].X, coords[x, y].Y, coords[x, y].Z);

                        if (p != null)
                        {
                            if (l == null)
                            {
                                l = Common.LevelUtil.GetLevelByElevation(p.Z, true, doc, false);

                            }

                            if (l != null)
                            {
                                FamilyInstance newFi = doc.Create.NewFamilyInstance(p, fs, l, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                                // The instance is created at p, moved by a zero vector, and its
                                // location point is set to p again; the recorded position is then
                                // read back from the instance rather than taken from p.
                                doc.Move(newFi, XYZ.Zero);
                                (newFi.Location as LocationPoint).Point = p;

                                if (newFi != null)
                                {
                                    // Indices are stored 1-based, as in AddFace.
                                    InsertedElement inElement = new InsertedElement(newFi, Common.MyGeometry.GetLocationPointPoint(newFi), x + 1, y + 1);

                                    insertedElements.Add(inElement);
                                }

                            }
                        } //end if xyz!=null

                    } //end if coord!=null

                } //end for y

            } //end for x

        }

        /// <summary>
        /// Single-point version of AddNone: returns the record with x and y as given, or null when
        /// p is null or no level is found. Unlike AddNone, its level lookup passes true as the last
        /// argument.
        /// </summary>
        public InsertedElement AddNoneSingle(Document doc, XYZ p, FamilySymbol fs, int x, int y, Level l = null)
        {
            if (p != null)
            {
                XYZ p1 = new XYZ(p.X, p.Y, p.Z);

                if (p1 != null)
                {
                    if (l == null)
                    {
                        l = Common.LevelUtil.GetLevelByElevation(p1.Z, true, doc, true);

                    }

                    if (l != null)
                    {
                        FamilyInstance newFi = doc.Create.NewFamilyInstance(p1, fs, l, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                        doc.Move(newFi, XYZ.Zero);

                        (newFi.Location as LocationPoint).Point = p1;

                        if (newFi != null)
                        {

                            return new InsertedElement(newFi, Common.MyGeometry.GetLocationPointPoint(newFi), x, y);

                        }

                    }
                } //end if xyz!=null


            }
            return null;

        }

        /// <summary>
        /// Turns the work plane over only when the family allows it and it is not yet flipped; any
        /// exception from the setter is swallowed, leaving the instance unflipped rather than
        /// aborting the placement.
        /// </summary>
        private static void FlipWorkPlane(FamilyInstance famInstance)
        {
            if (famInstance.CanFlipWorkPlane)
            {
                if (famInstance.IsWorkPlaneFlipped == false)
                {
                    try
                    {
                        famInstance.IsWorkPlaneFlipped = true;
                    }
                    catch
                    {
                    }
                }
            }
        }


        /// <summary>
        /// Searches ceilings around p1 and delegates to AddFaceSingle. The reach defaults to 2;
        /// with an outline it runs from p1 to one unit past the outline's top, so a top at Z 12 and
        /// p1 at Z 9 gives 12 - 9 + 1 = 4.
        /// </summary>
        public void AddCeilingSingle(Document doc, FamilySymbol fs, List<InsertedElement> insertedElements, bool ceilingBottomFace, Document document, XYZ p, XYZ p1, int x, int y, Level l = null, Outline outLine = null)
        {
            double elevation = 2;
            if (outLine != null)
            {
                elevation = outLine.MaximumPoint.Z - p1.Z;
                elevation += 1;
            }
            FilteredElementCollector fc = Utilities.FilteredElementCollectorUtilities.GetFilteredElementCollectorByPoint(document, p1, elevation);
            fc = fc.OfCategory(BuiltInCategory.OST_Ceilings).WhereElementIsNotElementType();
            AddFaceSingle(doc, fs, insertedElements, ceilingBottomFace, document, p, p1, x, y, l, fc);
        }


        /// <summary>
        /// Same as AddCeilingSingle for floors, but measured to the outline's bottom and one unit
        /// further: a bottom at Z 0 and p1 at Z 9 gives 0 - 9 - 1 = -10, a negative reach, while
        /// the default stays 2.
        /// </summary>
        public void AddFloorSingle(Document doc, FamilySymbol fs, List<InsertedElement> insertedElements, bool ceilingBottomFace, Document document, XYZ p, XYZ p1, int x, int y, Level l = null, Outline outLine = null)
        {
            double elevation = 2;
            if (outLine != null)
            {
                elevation = outLine.MinimumPoint.Z - p1.Z;
                elevation -= 1;
            }
            FilteredElementCollector fc = Utilities.FilteredElementCollectorUtilities.GetFilteredElementCollectorByPoint(document, p1, elevation);
            fc = fc.OfCategory(BuiltInCategory.OST_Floors).WhereElementIsNotElementType();
            AddFaceSingle(doc, fs, insertedElements, ceilingBottomFace, document, p, p1, x, y, l, fc);
        }


        /// <summary>
        /// Same reach rule as AddCeilingSingle, applied to roof instances.
        /// </summary>
        public void AddRoofSingle(Document doc, FamilySymbol fs, List<InsertedElement> insertedElements, bool ceilingBottomFace, Document document, XYZ p, XYZ p1, int x, int y, Level l = null, Outline outLine = null)
        {
            double elevation = 2;
            if (outLine != null)
            {
                elevation = outLine.MaximumPoint.Z - p1.Z;
                elevation += 1;
            }
            FilteredElementCollector fc = Utilities.FilteredElementCollectorUtilities.GetFilteredElementCollectorByPoint(document, p1, elevation);
            fc = fc.OfCategory(BuiltInCategory.OST_Roofs).WhereElementIsNotElementType();
            AddFaceSingle(doc, fs, insertedElements, ceilingBottomFace, document, p, p1, x, y, l, fc);

        }


    }
}
