// Stand-in for Revit's API: placing family instances (Creation.Document.NewFamilyInstance). The new instance takes
// its category from the type, its level from the argument or its host, and its rotation from the host wall's
// direction or the given reference direction. Its parameters are those bound to its category.
using System;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Document
    {
        /// <summary>An instance at the point, hosted by the host (or none) on the level; a wall host turns it along the wall.</summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, Level level, StructuralType structuralType)
        {
            double rotation = 0;
            LocationCurve wallLine = host is Wall ? host.Location as LocationCurve : null;
            if (wallLine != null)
            {
                XYZ d = wallLine.Curve.GetEndPoint(1) - wallLine.Curve.GetEndPoint(0);
                rotation = Math.Atan2(d.Y, d.X);
            }
            return Place(location, symbol, host, level ?? (host == null ? null : host.Level), rotation);
        }

        /// <summary>A face-based instance on the element of the face reference, turned towards the reference direction (a zero direction keeps it unturned).</summary>
        public FamilyInstance NewFamilyInstance(Reference face, XYZ location, XYZ referenceDirection, FamilySymbol symbol)
        {
            Element host = face == null ? null : document.GetElement(face.ElementId);
            if (host == null) throw new Autodesk.Revit.Exceptions.ArgumentException("The reference is not a face of an element.");
            double rotation = referenceDirection == null || referenceDirection.IsZeroLength() ? 0 : Math.Atan2(referenceDirection.Y, referenceDirection.X);
            return Place(location, symbol, host, host.Level, rotation);
        }

        private FamilyInstance Place(XYZ location, FamilySymbol symbol, Element host, Level level, double rotation)
        {
            if (symbol == null || location == null) throw new Autodesk.Revit.Exceptions.ArgumentException("The type and the point are needed.");
            FamilyInstance fi = new FamilyInstance();
            fi.categoryId = symbol.categoryId;
            fi.typeId = symbol.Id;
            fi.levelId = level == null ? ElementId.InvalidElementId : level.Id;
            fi.hostId = host == null ? ElementId.InvalidElementId : host.Id;
            fi.Location = new LocationPoint(fi, location, rotation);
            return document.AddElement(fi);
        }
    }
}
