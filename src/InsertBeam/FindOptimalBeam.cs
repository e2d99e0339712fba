/*
 * Picks beam family types from a candidate list to span either a whole curtain wall or an opening
 * hosted in a wall. Fit along the span is the surplus: Length minus the span minus twice
 * MinSupport, and only a non-negative surplus fits. Fit across the wall compares the b parameter
 * with the width of the host wall's first structural layer. _FindOptimalBeam returns one type.
 * FindOptimalBeamSet looks for a pair of types whose b values together fill that width, and falls
 * back to _FindOptimalBeam when no pair qualifies. Nothing here writes to the document, and all
 * values are read by parameter name.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertBeam
{
    class FindOptimalBeam
    {
        /// <summary>
        /// Returns the type with the smallest non-negative surplus over the wall's Length, keeping
        /// the first one on ties because the test is strict. Example: wall Length 3.0 and
        /// candidates of Length 3.6 and 4.0, both with MinSupport 0.25, give surpluses 0.1 and 0.5,
        /// so the 3.6 type wins. Returns null for an empty list or when no candidate is long
        /// enough.
        /// </summary>
        public static FamilySymbol FindCurtainOptimalBeam(ExternalCommandData commandData, Wall curtainWall, List<FamilySymbol> list, string SortOptimization)
        {
            FamilySymbol min = null;
            double OverLength = 0;
            double CurtainWallWidth = curtainWall.Width;
            OverLength = curtainWall.get_Parameter("Length").AsDouble();
            double minLong = double.MaxValue;
            foreach (FamilySymbol t in list)
            {
                double Length = t.get_Parameter("Length").AsDouble();
                double MinSupport = t.get_Parameter("MinSupport").AsDouble();
                double counter = Length - OverLength - 2 * MinSupport;
                if (counter >= 0 && counter < minLong)
                {
                    minLong = counter;
                    min = t;
                }
            }
            return min;
        }

        /// <summary>
        /// The width to match is that of the first Structure layer in the host wall type's compound
        /// structure. It stays 0 when the instance is not hosted by a wall or no such layer exists.
        /// Returns null when no candidate spans the opening, or when SortOptimization is neither
        /// "W" nor "L".
        /// </summary>
        public static FamilySymbol _FindOptimalBeam(ExternalCommandData commandData, FamilyInstance element, List<FamilySymbol> list, string SortOptimization)
        {
            Wall host = element.Host as Wall;
            double CurtainWallWidth = 0;
            if (host != null)
            {
                CompoundStructure cs = host.WallType.GetCompoundStructure();
                if (cs != null)
                {
                    IList<CompoundStructureLayer> layers = cs.GetLayers();
                    if (layers != null)
                        foreach (CompoundStructureLayer l in layers)
                        {
                            if (l.Function == MaterialFunctionAssignment.Structure)
                            {
                                CurtainWallWidth = l.Width;
                                break;
                            }
                        }
                }
            }

            double AxisOffset = 0;
            double OverLength = 0;

            // OverLength from this call is the opening's width, the span the beam must cover;
            // AxisOffset (its height) is not used in this method.
            Util.GetWidthAndHeight(element, ref OverLength, ref AxisOffset);

            double minLong = double.MaxValue;
            double minDif = double.MaxValue;

            FamilySymbol min = null;
            foreach (FamilySymbol t in list)
            {
                double AxisOffsetStruct = t.get_Parameter("b").AsDouble();
                double Length = t.get_Parameter("Length").AsDouble();
                double MinSupport = t.get_Parameter("MinSupport").AsDouble();

                double difLong = Length - OverLength - 2 * MinSupport;
                double difWidth = CurtainWallWidth - AxisOffsetStruct;

                if (SortOptimization == "W")
                {
                    // The less-or-equal test lets a later type with the same width difference
                    // replace an earlier one. Only a type long enough to span tightens minDif, so
                    // a closer-width but too-short type does not block wider matches later in
                    // the list.
                    if (difLong >= 0 && Math.Abs(difWidth) <= minDif)
                    {
                        minDif = Math.Abs(difWidth);
                        // Inside the width test, a type replaces the current pick only with a
                        // strictly smaller surplus. So among types equally close in width, the
                        // shortest spanning one wins, and the first of them on exact ties.
                        if (difLong >= 0 && difLong < minLong)
                        {
                            minLong = difLong;
                            min = t;
                        }
                    }
                }
                else if (SortOptimization == "L")
                {
                    // Every spanning type with a new smallest surplus lowers minLong. It becomes
                    // the pick only if its width is no farther from the wall width than the
                    // current pick's; otherwise the earlier pick stays.
                    if (difLong >= 0 && difLong < minLong)
                    {
                        minLong = difLong;
                        if (Math.Abs(difWidth) <= minDif)
                        {
                            minDif = Math.Abs(difWidth);
                            min = t;
                        }
                    }
                }

            }
            return min;
        }

        /// <summary>
        /// Returns a two-element array holding DownFamSymbol in fS[0] and UpFamSymbol in fS[1].
        /// Both stay null when the instance is not hosted by a wall whose type has compound
        /// structure layers. They also stay null when SortOptimization is neither "L" nor "W",
        /// since the fallback then returns null too.
        /// </summary>
        public static FamilySymbol[] FindOptimalBeamSet(ExternalCommandData commandData, FamilyInstance element, List<FamilySymbol> list, string SortOptimization)
        {
            Wall host = element.Host as Wall;
            double CurtainWallWidth = 0;
            FamilySymbol[] fS = new FamilySymbol[2];

            if (host != null)
            {
                CompoundStructure cs = host.WallType.GetCompoundStructure();
                if (cs != null)
                {
                    IList<CompoundStructureLayer> layers = cs.GetLayers();
                    if (layers != null)
                    {
                        foreach (CompoundStructureLayer l in layers)
                        {
                            if (l.Function == MaterialFunctionAssignment.Structure)
                            {
                                CurtainWallWidth = l.Width;
                                break;
                            }
                        }

                        double AxisOffset = 0;
                        double OverLength = 0;

                        FamilySymbol DownFamSymbol = null;
                        FamilySymbol UpFamSymbol = null;
                        HashSet<double> Aplus = new HashSet<double>();
                        HashSet<double> Bplus = new HashSet<double>();
                        // builderSum collects absolute width gaps so that Min() gives the smallest
                        // gap seen so far. It is shared by both passes, but in each mode only one
                        // pass adds to it.
                        HashSet<double> builderSum = new HashSet<double>();


                        // The pair search takes the opening's width into AxisOffset as the span.
                        Util.GetWidthAndHeight(element, ref AxisOffset, ref OverLength);

                        double minLong = double.MaxValue;
                        double minWidth = 0;
                        double minHeight = 0;

                        // First pass, L mode: find the smallest non-negative surplus over the span
                        // and keep that type's Length in minWidth. The pair pass then accepts only
                        // types of exactly that Length. If nothing spans, minWidth stays 0.
                        if (SortOptimization == "L")
                        {
                            foreach (FamilySymbol t in list)
                            {
                                double Length = t.get_Parameter("Length").AsDouble();
                                double MinSupport = t.get_Parameter("MinSupport").AsDouble();
                                double difLong = Length - AxisOffset - 2 * MinSupport;
                                if (difLong >= 0 && difLong < minLong)
                                {
                                    minLong = difLong;
                                    minWidth = Length;
                                }
                            }
                        }
                        else if (SortOptimization == "W")
                        {
                            // First pass, W mode: for every ordered pair, including a type paired
                            // with itself, measure how far the two b values together miss the
                            // structural width. The current gap is added before Min() is taken, so
                            // the test holds only when this gap equals the minimum so far.
                            // minHeight therefore ends as the b sum of the last pair with the
                            // overall smallest gap. Example: width 0.5 and b values 0.2 and 0.3
                            // give gaps 0.1, 0, 0, 0.1, so minHeight is 0.5.
                            for (int i = 0; i < list.Count(); i++)
                            {
                                double AxisOffsetStructA = list.ElementAt(i).get_Parameter("b").AsDouble();
                                for (int j = 0; j < list.Count(); j++)
                                {
                                    double AxisOffsetStructB = list.ElementAt(j).get_Parameter("b").AsDouble();
                                    double difWidth = CurtainWallWidth - AxisOffsetStructA - AxisOffsetStructB;
                                    builderSum.Add(Math.Abs(difWidth));
                                    // The last pair with the smallest absolute gap so far sets
                                    // minHeight.
                                    if (builderSum.Min() >= Math.Abs(difWidth))
                                    {
                                        minHeight = AxisOffsetStructA + AxisOffsetStructB;
                                    }
                                }
                            }
                        }
                        // find exact
                        if (SortOptimization == "L")
                        {
                            // Pair pass, L mode: both types need the Length chosen above, equal
                            // MinSupport and d, and a combined b no wider than the structural
                            // width. Because difWidth is added before the Min() test, a pair
                            // passes only when its gap equals the smallest so far. The last such
                            // pair in loop order wins, and since both orders are tried, (j, i)
                            // follows (i, j).
                            for (int i = 0; i < list.Count(); i++)
                            {
                                double b_Left = list.ElementAt(i).get_Parameter("b").AsDouble();
                                double d_Left = list.ElementAt(i).get_Parameter("d").AsDouble();
                                double Length_Left = list.ElementAt(i).get_Parameter("Length").AsDouble();
                                double MinSupport_Left = list.ElementAt(i).get_Parameter("MinSupport").AsDouble();

                                if (Length_Left == minWidth)
                                    for (int j = 0; j < list.Count(); j++)
                                    {
                                        double b_Right = list.ElementAt(j).get_Parameter("b").AsDouble();
                                        double d_Right = list.ElementAt(j).get_Parameter("d").AsDouble();
                                        double Length_Right = list.ElementAt(j).get_Parameter("Length").AsDouble();
                                        double MinSupport_Right = list.ElementAt(j).get_Parameter("MinSupport").AsDouble();

                                        if (Length_Right == minWidth)
                                        {
                                            double difWidth = CurtainWallWidth - b_Left - b_Right;

                                            if (difWidth >= 0)
                                            {
                                                builderSum.Add(Math.Abs(difWidth));
                                                if ((MinSupport_Left == MinSupport_Right) && (d_Left == d_Right) && (builderSum.Min() >= difWidth))
                                                {
                                                    DownFamSymbol = list.ElementAt(i);
                                                    UpFamSymbol = list.ElementAt(j);
                                                    fS[0] = DownFamSymbol;
                                                    fS[1] = UpFamSymbol;
                                                }
                                            }
                                        }
                                    }
                            }
                        }
                        else if (SortOptimization == "W")
                        {
                            // Pair pass, W mode: only pairs whose b values sum exactly to
                            // minHeight (compared as doubles) and whose Length, MinSupport and d
                            // all match are considered. minLong is still double.MaxValue here,
                            // because only the L first pass sets it. The surplus uses the left
                            // type's Length and MinSupport, which equal the right's; ties keep the
                            // earlier pair.
                            for (int i = 0; i < list.Count(); i++)
                            {
                                double b_Left = list.ElementAt(i).get_Parameter("b").AsDouble();
                                double d_Left = list.ElementAt(i).get_Parameter("d").AsDouble();
                                double Length_Left = list.ElementAt(i).get_Parameter("Length").AsDouble();
                                double MinSupport_Left = list.ElementAt(i).get_Parameter("MinSupport").AsDouble();


                                for (int j = 0; j < list.Count(); j++)
                                {
                                    double b_Right = list.ElementAt(j).get_Parameter("b").AsDouble();
                                    double d_Right = list.ElementAt(j).get_Parameter("d").AsDouble();
                                    double Length_Right = list.ElementAt(j).get_Parameter("Length").AsDouble();
                                    double MinSupport_Right = list.ElementAt(j).get_Parameter("MinSupport").AsDouble();


                                    if ((b_Left + b_Right) == minHeight)
                                        if ((Length_Left == Length_Right) && (MinSupport_Left == MinSupport_Right) && (d_Left == d_Right))
                                        {
                                            double difLong = Length_Left - AxisOffset - 2 * MinSupport_Left;
                                            // The pair with the smallest non-negative surplus wins.
                                            if (difLong >= 0 && difLong < minLong)
                                            {
                                                minLong = difLong;
                                                DownFamSymbol = list.ElementAt(i);
                                                UpFamSymbol = list.ElementAt(j);
                                                fS[0] = DownFamSymbol;
                                                fS[1] = UpFamSymbol;
                                            }

                                        }
                                }
                            }
                        }
                        // The fallback runs only when neither pair pass found anything. It
                        // recomputes the wall width and span itself and fills fS[0] with a single
                        // type, leaving fS[1] null, so a set fS[0] with a null fS[1] marks a
                        // single-type result.
                        if ((DownFamSymbol == null) && (UpFamSymbol == null))
                        {
                            DownFamSymbol = FindOptimalBeam._FindOptimalBeam(commandData, element, list, SortOptimization);
                            fS[0] = DownFamSymbol;
                        }
                    }
                }
            }
            return fS;
        }
    }
}
