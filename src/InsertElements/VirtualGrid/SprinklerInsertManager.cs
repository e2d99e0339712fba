/*
 * Places instances of a family symbol at grid points, either hosted on a ceiling, floor or roof
 * face found near each point or placed at a level. AddFace and AddNone walk a two-dimensional
 * coordinate array and record each instance with its 1-based grid indices; the single-point
 * methods place one instance. The ceiling, floor and roof variants size a collector from an
 * optional outline and hand it to AddFaceSingle. AddFaceSingle falls back to level placement when
 * the collector does not yield exactly one host.
 */
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System.Collections.Generic;
using System.Linq;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid
{
    public class SprinklerInsertManager : IElementInsertion
    {
        #region Faces

        /// <summary>
        /// Replaces the caller's list with a new one, so earlier contents are dropped. Null cells
        /// are skipped. For every other cell, a probe point one unit below it is used for the host
        /// search, and the same document is passed as both doc and document. Cell [0,0] is recorded
        /// as x = 1, y = 1.
        /// </summary>
        public void AddFace(Document doc, XYZ[,] coords, FamilySymbol fs, ref List<InsertedElement> insertedElements, bool ceilingBottomFace, Level l = null)
        {
            insertedElements = new List<InsertedElement>();
            for (int i = 0; i < coords.GetLength(0); i++)
            {
                for (int j = 0; j < coords.GetLength(1); j++)
                {
                    if (coords[i, j] != null)
                    {
                        XYZ p1 = new XYZ(coords[i, j].X, coords[i, j].Y, coords[i, j].Z - 1);
                        if (p1 != null)
                        {
                            AddFaceSingle(doc, fs, insertedElements, ceilingBottomFace, doc, coords[i, j], p1, i + 1, j + 1, l);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Without a supplied collector, this searches ceilings near p1 with size 2. A face-hosted
        /// instance is placed only when exactly one element is found and the vertical line through
        /// p1 meets it exactly twice; any other intersection count places nothing. When zero or
        /// several elements are found, the instance is placed on a level plane at p instead.
        /// </summary>
        public void AddFaceSingle(Document doc, FamilySymbol fs, List<InsertedElement> insertedElements, bool ceilingBottomFace, Document document, XYZ p, XYZ p1, int x, int y, Level l = null, FilteredElementCollector fc = null)
        {
            if (fc == null)
            {
                fc = FilteredElementCollectorUtilities.GetFilteredElementCollectorByPoint(document, p1, 2);
                fc = fc.OfCategory(BuiltInCategory.OST_Ceilings).WhereElementIsNotElementType();
            }
            List<Element> elementList = fc.ToList();
            if (elementList.Count == 1)
            {
                List<Face> faces = null;
                Autodesk.Revit.DB.Line line = doc.Application.Create.NewLineUnbound(p1, XYZ.BasisZ);
                List<XYZ> intersections = MyGeometry.FindIntersectionsMethod(line, elementList[0], ref faces, doc.Application);
                if (intersections.Count == 2)
                {
                    XYZ locationPoint = intersections[0];
                    Face face = faces[0];
                    // Picks one of the two hits by height, together with the face at the same
                    // index: ceilingBottomFace takes the lower hit, otherwise the upper one. For
                    // example, hits at Z 9.5 and 10.0 give 9.5 for the bottom face and 10.0 for
                    // the top face.
                    if (ceilingBottomFace)
                    {
                        if (intersections[1].Z < intersections[0].Z)
                        {
                            locationPoint = intersections[1];
                            face = faces[1];
                        }
                    }
                    else
                    {
                        if (intersections[1].Z > intersections[0].Z)
                        {
                            locationPoint = intersections[1];
                            face = faces[1];
                        }
                    }
                    FamilyInstance instanceFace = document.Create.NewFamilyInstance(face, locationPoint, new XYZ(0, 0, 0), fs);
                    if (instanceFace != null)
                    {
                        insertedElements.Add(new InsertedElement(instanceFace, locationPoint, x, y));
                    }
                }
            }
            else
            {
                p1 = new XYZ(p1.X, p1.Y, p1.Z - 1);
                // Without a supplied level, one is looked up from p's elevation. If none is found,
                // nothing is placed or recorded.
                if (l == null)
                {
                    l = LevelUtil.GetLevelByElevation(p.Z, true, document, false);
                }
                if (l != null)
                {
                    // The instance is hosted on the level's plane reference at p. The document is
                    // regenerated after placement and again after flipFacing. The recorded
                    // location is p itself, not a value read back from the instance.
                    FamilyInstance instanceFace = document.Create.NewFamilyInstance(l.PlaneReference, p, new XYZ(0, 0, 0), fs);
                    DocumentManager.RegenerateWithRefreshActiveView(document);
                    instanceFace.flipFacing();
                    DocumentManager.RegenerateWithRefreshActiveView(document);
                    if (instanceFace != null)
                    {
                        insertedElements.Add(new InsertedElement(instanceFace, p, x, y));
                    }
                }
            }
        }

        #endregion

        #region None work Planes

        /// <summary>
        /// Places each non-null cell directly at its point, without a host, and replaces the list
        /// as AddFace does. When l is null, it is assigned on the first cell and then reused, so
        /// every later cell gets the level found for the first point's elevation. The recorded
        /// location is read back from the instance after p has been assigned to its location point.
        /// </summary>
        public void AddNone(Document doc, XYZ[,] coords, FamilySymbol fs, ref List<InsertedElement> insertedElements, Level l = null)
        {
            insertedElements = new List<InsertedElement>();
            for (int i = 0; i < coords.GetLength(0); i++)
            {
                for (int j = 0; j < coords.GetLength(1); j++)
                {
                    if (coords[i, j] != null)
                    {
                        XYZ p = new XYZ(coords[i, j].X, coords[i, j].Y, coords[i, j].Z);
                        if (p != null)
                        {
                            if (l == null)
                            {
                                l = LevelUtil.GetLevelByElevation(p.Z, true, doc, true);
                            }
                            if (l != null)
                            {
                                FamilyInstance mfi = doc.Create.NewFamilyInstance(p, fs, l, StructuralType.NonStructural);
                                doc.Move(mfi, XYZ.Zero);
                                (mfi.Location as LocationPoint).Point = p;
                                if (mfi != null)
                                {
                                    InsertedElement mi = new InsertedElement(mfi, MyGeometry.GetLocationPointPoint(mfi), i + 1, j + 1);
                                    insertedElements.Add(mi);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Single-point form of AddNone. Returns the record for one instance at p, or null when p
        /// is null or no level is found for its elevation.
        /// </summary>
        public InsertedElement AddNoneSingle(Document doc, XYZ p, FamilySymbol fs, int x, int y, Level l = null)
        {
            if (p != null)
            {
                XYZ p2 = new XYZ(p.X, p.Y, p.Z);
                if (p2 != null)
                {
                    if (l == null)
                    {
                        l = LevelUtil.GetLevelByElevation(p2.Z, true, doc, true);
                    }
                    if (l != null)
                    {
                        FamilyInstance mfi = doc.Create.NewFamilyInstance(p2, fs, l, StructuralType.NonStructural);
                        doc.Move(mfi, XYZ.Zero);
                        (mfi.Location as LocationPoint).Point = p2;
                        if (mfi != null)
                        {
                            return new InsertedElement(mfi, MyGeometry.GetLocationPointPoint(mfi), x, y);
                        }
                    }
                }
            }

            return null;
        }

        #endregion

        #region Ceilings

        public void AddCeilingSingle(Document doc, FamilySymbol fs, List<InsertedElement> insertedElements, bool ceilingBottomFace, Document document, XYZ p, XYZ p1, int x, int y, Level l = null, Outline outLine = null)
        {
            // Without an outline, the search size is 2. With an outline, it runs from p1 to one
            // unit past the outline's top; for example, a top Z of 12 and p1.Z of 9 give 12 − 9 +
            // 1 = 4.
            double height = 2;
            if (outLine != null)
            {
                height = outLine.MaximumPoint.Z - p1.Z;
                height = height + 1;
            }
            FilteredElementCollector fc = FilteredElementCollectorUtilities.GetFilteredElementCollectorByPoint(document, p1, height);
            fc = fc.OfCategory(BuiltInCategory.OST_Ceilings).WhereElementIsNotElementType();
            AddFaceSingle(doc, fs, insertedElements, ceilingBottomFace, document, p, p1, x, y, l, fc);
        }

        #endregion

        #region Floor

        public void AddFloorSingle(Document doc, FamilySymbol fs, List<InsertedElement> insertedElements, bool ceilingBottomFace, Document document, XYZ p, XYZ p1, int x, int y, Level l = null, Outline outLine = null)
        {
            // Measures to the outline's bottom and subtracts one, unlike the ceiling sizing. For
            // example, a minimum Z of 3 and p1.Z of 9 give 3 − 9 − 1 = −7, which is passed as is
            // to the collector helper.
            double height = 2;
            if (outLine != null)
            {
                height = outLine.MinimumPoint.Z - p1.Z;
                height = height - 1;
            }
            FilteredElementCollector fc = FilteredElementCollectorUtilities.GetFilteredElementCollectorByPoint(document, p1, height);
            // Only floors are collected. AddFaceSingle's level fallback still applies when zero or
            // several floors are found.
            fc = fc.OfCategory(BuiltInCategory.OST_Floors).WhereElementIsNotElementType();
            AddFaceSingle(doc, fs, insertedElements, ceilingBottomFace, document, p, p1, x, y, l, fc);
        }

        #endregion

        #region Roof

        public void AddRoofSingle(Document doc, FamilySymbol fs, List<InsertedElement> insertedElements, bool ceilingBottomFace, Document document, XYZ p, XYZ p1, int x, int y, Level l = null, Outline outLine = null)
        {
            // Sized like the ceiling search: outline top minus p1.Z plus one, or 2 without an
            // outline.
            double height = 2;
            if (outLine != null)
            {
                height = outLine.MaximumPoint.Z - p1.Z;
                height = height + 1;
            }
            FilteredElementCollector fc = FilteredElementCollectorUtilities.GetFilteredElementCollectorByPoint(document, p1, height);
            fc = fc.OfCategory(BuiltInCategory.OST_Roofs).WhereElementIsNotElementType();
            AddFaceSingle(doc, fs, insertedElements, ceilingBottomFace, document, p, p1, x, y, l, fc);
        }

        #endregion
    }
}
