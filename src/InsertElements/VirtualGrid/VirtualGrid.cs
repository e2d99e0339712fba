using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Calculate.Polygons;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Binding;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid.Schemas;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.Grouping;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.MEP.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements.VirtualGrid
{
    /// <summary>
    /// A rectangular grid of placement points in a space. The rectangle starts at the info's Origin
    /// and runs Length along XVec and Width along YVec; the points lie at the level of the space
    /// plus Diffuser_Elevation. Points outside the space are left null.
    /// Layout: with Use_Predefined_Number the counts are Number_X and Number_Y; otherwise the counts
    /// are the fewest cells no wider than the pitch (Distance_X/Y, or with Calculate_Array_Distance
    /// twice the calculated throw of a supply grid, else Spacing). With Calculate_Array_Distance the
    /// span between the minimum wall distances is shared evenly (rounded down to Distances_Round_To),
    /// otherwise the pitch is kept; the points are centred in the rectangle, shifted by
    /// Default_X/Default_Y and mirrored by Reverse_X/Reverse_Y. Counts are capped at
    /// GlobalParametersVG.VirtualGridMaxXYCount.
    /// </summary>
    public class VirtualGrid
    {
        Document _document;
        public SpatialElement _spatialElement;
        Wall _wall;
        FamilySymbol _fs;
        public VirtualGridInfo _gridInfo = new VirtualGridInfo();
        public VirtualGridType gridType = VirtualGridType.Return;
        public XYZ origin;
        GroupToGroupBinding _binding;
        string _groupID = "";

        public VirtualGrid(Document doc, SpatialElement spatialElement, Wall wall, FamilySymbol fs)
        {
            _document = doc;
            _spatialElement = spatialElement;
            _wall = wall;
            _fs = fs;
            gridType = VirtualGridTypeUtilities.GetGridType(fs);
        }

        public Wall Wall
        {
            get { return _wall; }
            set { _wall = value; }
        }

        public GroupToGroupBinding Binding
        {
            get { return _binding; }
            set { _binding = value; }
        }

        public string GroupID
        {
            get { return _groupID; }
            set { _groupID = value; }
        }

        public VirtualGridInfo GridInfo
        {
            get { return _gridInfo; }
            set { SetInfo(value); }
        }

        public double Throw { get { return _gridInfo.Throw; } }
        public double Spacing { get { return _gridInfo.Spacing; } }
        public double Diffuser_Elevation { get { return _gridInfo.Diffuser_Elevation; } }
        public double Calculation_Elevation { get { return _gridInfo.Calculation_Elevation; } }
        public double Distances_Round_To { get { return _gridInfo.Distances_Round_To; } }
        public double Width { get { return _gridInfo.Width; } }
        public double Length { get { return _gridInfo.Length; } }
        public double Min_Distance_From_Wall { get { return _gridInfo.Min_Distance_From_Wall; } }
        public double Default_X { get { return _gridInfo.Default_X; } }
        public double Default_Y { get { return _gridInfo.Default_Y; } }
        public bool Reverse_X { get { return _gridInfo.Reverse_X; } }
        public bool Reverse_Y { get { return _gridInfo.Reverse_Y; } }
        public int Number_X { get { return _gridInfo.Number_X; } }
        public int Number_Y { get { return _gridInfo.Number_Y; } }
        public bool Use_Predefined_Number { get { return _gridInfo.Use_Predefined_Number; } }
        public bool Calculate_Array_Distance { get { return _gridInfo.Calculate_Array_Distance; } }
        public double Air_Speed_in_Space { get { return _gridInfo.Air_Speed_in_Space; } }
        public int X_Number_True { get { return _gridInfo.X_Number_True; } }
        public int Y_Number_True { get { return _gridInfo.Y_Number_True; } }
        public double Distance_X { get { return _gridInfo.Distance_X; } }
        public double Distance_Y { get { return _gridInfo.Distance_Y; } }
        public double X_Start { get { return _gridInfo.X_Start; } }
        public double X_End { get { return _gridInfo.X_End; } }
        public double Y_Start { get { return _gridInfo.Y_Start; } }
        public double Y_End { get { return _gridInfo.Y_End; } }
        public double Calculated_Throw { get { return _gridInfo.Calculated_Throw; } }

        /// <summary>
        /// Takes the settings and lays the grid out, writing the true counts, distances, start and
        /// end distances and the calculated throw back into them.
        /// </summary>
        public void SetInfo(VirtualGridInfo info)
        {
            if (info == null)
                return;
            _gridInfo = info;
            if (info.origin != null)
                origin = info.Origin;
            Layout();
        }

        /// <summary>
        /// Runs before a recalculation: takes the document and lays the current settings out.
        /// </summary>
        public void PreTrigger(Document doc)
        {
            if (doc != null)
                _document = doc;
            Layout();
        }

        /// <summary>
        /// The smallest rectangle around the space's boundary with its X side along the wall (along
        /// the X axis without a wall). It sets the info's Origin (its corner; Z is the element
        /// elevation), XVec, YVec, Length, Width and WallId.
        /// </summary>
        public void CalculateBoundingRectangle(Document doc, VirtualGridInfo info)
        {
            XYZ xVec = XYZ.BasisX;
            Curve wallCurve = _wall == null ? null : MyGeometry.GetLocationCurveCurve(_wall);
            if (wallCurve != null)
            {
                XYZ d = wallCurve.GetEndPoint(1) - wallCurve.GetEndPoint(0);
                d = new XYZ(d.X, d.Y, 0);
                if (!d.IsZeroLength())
                    xVec = d.Normalize();
            }
            XYZ yVec = XYZ.BasisZ.CrossProduct(xVec).Normalize();

            List<XYZ> points = _spatialElement == null ? new List<XYZ>() : PolygonXYZManager.GetBoundryPoints(_spatialElement);
            if (points.Count == 0)
                return;
            double minX = points.Min(p => p.DotProduct(xVec));
            double maxX = points.Max(p => p.DotProduct(xVec));
            double minY = points.Min(p => p.DotProduct(yVec));
            double maxY = points.Max(p => p.DotProduct(yVec));

            XYZ corner = xVec * minX + yVec * minY;
            info.Origin = new XYZ(corner.X, corner.Y, info.Diffuser_Elevation);
            info.XVec = xVec;
            info.YVec = yVec;
            info.Length = maxX - minX;
            info.Width = maxY - minY;
            if (_wall != null)
                info.WallId = _wall.Id.IntegerValue;
            origin = info.Origin;
        }

        public XYZ[,] CalculateCoordinates()
        {
            return CalculateCoordinates(false);
        }

        /// <summary>
        /// The grid points by 0-based column and row; cells whose point lies outside the space are
        /// null. With preTrigger the grid is first laid out for the document again.
        /// </summary>
        public XYZ[,] CalculateCoordinates(bool preTrigger)
        {
            if (preTrigger)
                PreTrigger(_document);
            else
                Layout();

            VirtualGridInfo info = _gridInfo;
            int nx = Math.Max(1, info.X_Number_True);
            int ny = Math.Max(1, info.Y_Number_True);
            XYZ[,] coords = new XYZ[nx, ny];
            if (info.origin == null || info.xVec == null || info.yVec == null)
                return coords;

            XYZ o = info.Origin;
            XYZ xVec = info.XVec;
            XYZ yVec = info.YVec;
            Level level = GetLevelFromSpace(o);
            double z = (level == null ? 0 : level.Elevation) + info.Diffuser_Elevation;

            for (int i = 0; i < nx; i++)
            {
                double a = info.X_Start + i * info.Distance_X;
                if (info.Reverse_X)
                    a = info.Length - a;
                for (int j = 0; j < ny; j++)
                {
                    double b = info.Y_Start + j * info.Distance_Y;
                    if (info.Reverse_Y)
                        b = info.Width - b;
                    XYZ p = o + xVec * a + yVec * b;
                    p = new XYZ(p.X, p.Y, z);
                    if (_spatialElement == null || SpatialElementUtilities.IsPointInSpatialElement(_spatialElement, p))
                        coords[i, j] = p;
                }
            }
            return coords;
        }

        /// <summary>
        /// The level of the space, or else the level at or below the point.
        /// </summary>
        public Level GetLevelFromSpace(XYZ p)
        {
            if (_spatialElement != null && _spatialElement.Level != null)
                return _spatialElement.Level;
            Document doc = _document ?? (_spatialElement == null ? null : _spatialElement.Document);
            if (doc == null)
                return null;
            return LevelUtil.GetLevelByElevation(p == null ? 0 : p.Z, true, doc, false);
        }

        /// <summary>
        /// Places one instance of the type on every grid point (by the family's hosting), tags them
        /// as members of the grid groupID with the binding, writes the grid parameters into them and
        /// returns the first one (null when none could be placed).
        /// </summary>
        public FamilyInstance PlaceSubComponents(Document doc, FamilySymbol fs, string groupID, GroupToGroupBinding binding)
        {
            XYZ[,] coords = CalculateCoordinates();
            List<InsertedElement> placed = SpecialGrid.PlaceOnCoords(new DiffuserInsertManager(), doc, coords, fs, _spatialElement, GetLevelFromSpace(origin));
            if (placed.Count == 0)
                return null;
            _groupID = groupID;
            _binding = binding;
            placed.MakeGroupSubcomponents(groupID, _gridInfo, _spatialElement, binding, new LockedGroupExtendInfo());
            SetParametersForUpdatedElements(placed);
            return placed[0].Fi;
        }

        /// <summary>
        /// Writes the grid settings into the members' parameters, where they have them: air speed,
        /// element and calculation elevation, and the throw parameters that the type names (the
        /// throw for a single diffuser, the spacing for other non-sprinkler grids, the calculated
        /// throw).
        /// </summary>
        public void SetParametersForUpdatedElements(List<InsertedElement> elements)
        {
            foreach (InsertedElement element in elements)
            {
                FamilyInstance fi = element == null ? null : element.Fi;
                if (fi == null)
                    continue;
                SetDouble(fi, "Air_Speed_in_Space", _gridInfo.Air_Speed_in_Space);
                SetDouble(fi, "Diffuser_Elevation", _gridInfo.Diffuser_Elevation);
                SetDouble(fi, "Calculation_Elevation", _gridInfo.Calculation_Elevation);
                string throwName = GetTypeString(fi.Symbol, GlobalParametersVG.VirtualGridThrowParameter);
                if (!string.IsNullOrWhiteSpace(throwName))
                {
                    if (gridType == VirtualGridType.SingleDiffuser)
                        SetDouble(fi, throwName, _gridInfo.Throw);
                    else if (gridType != VirtualGridType.Sprinkler)
                        SetDouble(fi, throwName, _gridInfo.Spacing);
                }
                string calculatedThrowName = GetTypeString(fi.Symbol, GlobalParametersVG.VirtualGridCalculatedThrowParameter);
                if (!string.IsNullOrWhiteSpace(calculatedThrowName))
                    SetDouble(fi, calculatedThrowName, _gridInfo.Calculated_Throw);
            }
        }

        private static string GetTypeString(FamilySymbol fs, string name)
        {
            Parameter p = fs == null ? null : fs.get_Parameter(name);
            return p == null ? null : p.AsString();
        }

        private static void SetDouble(Element element, string name, double value)
        {
            Parameter p = element.get_Parameter(name);
            if (p != null && !p.IsReadOnly && p.StorageType == StorageType.Double)
                p.Set(value);
        }

        /// <summary>
        /// Works out counts, distances, start and end distances and the calculated throw from the
        /// settings (see the class summary) and stores them in the settings.
        /// </summary>
        private void Layout()
        {
            VirtualGridInfo info = _gridInfo;
            info.GridType = gridType;

            double calculatedThrow = 0;
            if (gridType == VirtualGridType.Supply || gridType == VirtualGridType.SingleDiffuser)
            {
                double h = info.Diffuser_Elevation - info.Calculation_Elevation;
                calculatedThrow = Math.Sqrt(Math.Max(0, info.Throw * info.Throw - h * h));
            }
            info.Calculated_Throw = calculatedThrow;

            double pitchX = info.Distance_X;
            double pitchY = info.Distance_Y;
            if (info.Calculate_Array_Distance)
            {
                double pitch = gridType == VirtualGridType.Supply && calculatedThrow > 0 ? 2 * calculatedThrow : info.Spacing;
                pitchX = pitch;
                pitchY = pitch;
            }

            int nx;
            int ny;
            double dx;
            double dy;
            double startX;
            double startY;
            LayoutAxis(info.Length, info.Min_Distance_From_Wall, info.Use_Predefined_Number, info.Number_X, pitchX, info.Calculate_Array_Distance, info.Distances_Round_To, out nx, out dx, out startX);
            LayoutAxis(info.Width, info.Min_Distance_From_Wall, info.Use_Predefined_Number, info.Number_Y, pitchY, info.Calculate_Array_Distance, info.Distances_Round_To, out ny, out dy, out startY);

            info.X_Number_True = nx;
            info.Y_Number_True = ny;
            info.Distance_X = dx;
            info.Distance_Y = dy;
            info.X_Start = startX + info.Default_X;
            info.X_End = info.Length - startX - (nx - 1) * dx - info.Default_X;
            info.Y_Start = startY + info.Default_Y;
            info.Y_End = info.Width - startY - (ny - 1) * dy - info.Default_Y;
        }

        /// <summary>
        /// One axis of the layout: the count, the pitch and the distance of the first point from the
        /// start of the side, with the points centred on the side.
        /// </summary>
        private static void LayoutAxis(double side, double minWallDistance, bool predefined, int number, double pitch, bool shareEvenly, double roundTo, out int count, out double distance, out double start)
        {
            double span = Math.Max(0, side - 2 * minWallDistance);
            if (predefined)
                count = number;
            else
                count = pitch > 1e-9 ? (int)Math.Ceiling(span / pitch - 1e-9) : 1;
            count = Math.Max(1, Math.Min(GlobalParametersVG.VirtualGridMaxXYCount, count));

            distance = pitch;
            if (shareEvenly || pitch <= 1e-9)
            {
                distance = span / count;
                if (roundTo > 1e-9 && Math.Floor(distance / roundTo + 1e-9) > 0)
                    distance = Math.Floor(distance / roundTo + 1e-9) * roundTo;
            }
            start = (side - (count - 1) * distance) / 2;
        }
    }
}
