// Stand-in for Revit's API: placing a face-based family instance (Creation.Document.NewFamilyInstance on a face
// reference). The instance is hosted by the element of the face, on that element's level, turned towards the
// reference direction (a zero direction leaves it unturned). On a level's plane reference it stands on that
// level without a host.
using System;

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Document
    {
        public FamilyInstance NewFamilyInstance(Reference face, XYZ location, XYZ referenceDirection, FamilySymbol symbol)
        {
            Element host = face == null ? null : document.GetElement(face.ElementId);
            if (host == null) throw new Autodesk.Revit.Exceptions.ArgumentException("The reference is not a face of an element.");
            if (symbol == null || location == null) throw new Autodesk.Revit.Exceptions.ArgumentException("The type and the point are needed.");
            Level level = host as Level;
            FamilyInstance fi = level != null ? NewFamilyInstance(location, symbol, null, level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural)
                : NewFamilyInstance(location, symbol, host, host.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
            if (referenceDirection != null && !referenceDirection.IsZeroLength())
            {
                fi.Location = new LocationPoint(fi, location, Math.Atan2(referenceDirection.Y, referenceDirection.X));
            }
            return fi;
        }
    }
}
