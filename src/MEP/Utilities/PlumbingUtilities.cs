/*
 * Connects pipe placeholders at tee and cross junctions by wrapping Revit's PlumbingUtils, taking
 * Pipe objects instead of connectors or element ids. The tee and three- and four-pipe cross
 * methods first sort the pipes with MyGeometry collinearity tests, so the collinear pair sits in a
 * fixed position. Then they either pass ids straight to Revit or look up connectors at a shared
 * point through MEPSystemUtilities. Every connection method catches any exception, logs it through
 * DebugUtilities and returns false. CreatePlaceholder builds a new placeholder between two points
 * with the type, level and diameter of an existing pipe.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.MEP.Utilities
{
	public class PlumbingUtilities
	{
		public static bool ConnectPipePlaceholdersAtTee(Pipe pipe1, Pipe pipe2, Pipe pipe3)
		{
			try
			{
				var pipe1_2 = new List<MEPCurve>();
				// The list is ordered as the collinear pair first and the branch last. If no pair
				// is collinear, the list stays empty, both end checks below find no pipes, and the
				// method returns false.
				if (MyGeometry.IsCollinearLocationCurveCurves(pipe1, pipe2))
				{
					pipe1_2.Add(pipe1);
					pipe1_2.Add(pipe2);
					pipe1_2.Add(pipe3);
				}
				else if (MyGeometry.IsCollinearLocationCurveCurves(pipe1, pipe3))
				{
					pipe1_2.Add(pipe1);
					pipe1_2.Add(pipe3);
					pipe1_2.Add(pipe2);
				}
				else if (MyGeometry.IsCollinearLocationCurveCurves(pipe2, pipe3))
				{
					pipe1_2.Add(pipe2);
					pipe1_2.Add(pipe3);
					pipe1_2.Add(pipe1);
				}
				// The two ends of pipe1's location line are the candidate junction points. If the
				// location curve is not a Line, l is null and the exception is caught below.
				Element pipe = pipe1;
				Document doc = pipe.Document;

				#region place_at_end_0_connect
				XYZ p10;
				Line l = MyGeometry.GetLocationCurveCurve(pipe) as Line;
				p10 = l.get_EndPoint(0);
				// For each pipe this takes the smaller of the distances from p10 to its two ends,
				// keeps the pipes within 0.001, and unwraps the nested anonymous objects back to
				// the MEPCurve. For example, if pipe1 starts at (0,0,0) and the other two pipes
				// each have an end 0.0005 away, all three pass.
				var pla0 =
					pipe1_2
					.Select(p => new { MEPCurveItem = p, Line = MyGeometry.GetLocationCurveCurve(p) as Line })
					.Select(a => new { MEPCurveItem = a, p10 = a.Line.get_EndPoint(0) })
					.Select(a => new { MEPCurveItem = a, p11 = a.MEPCurveItem.Line.get_EndPoint(1) })
					.Select(a => new { MEPCurveItem = a, dist0 = p10.DistanceTo(a.MEPCurveItem.p10) })
					.Select(a => new { MEPCurveItem = a, dist1 = p10.DistanceTo(a.MEPCurveItem.p11) })
					.Select(a => new
					{
						MEPCurveItem = a,
						dist = a.MEPCurveItem.dist0 > a.dist1 ? a.dist1 : a.MEPCurveItem.dist0
					})
					.Where(a => a.dist < 0.001)
					.Select(a => a.MEPCurveItem.MEPCurveItem.MEPCurveItem.MEPCurveItem.MEPCurveItem.MEPCurveItem);
				// Only when all three pipes meet at this end are their connectors at p10 handed to
				// Revit. Otherwise pipe1's other end is tried.
				if (pla0.Count() == 3)
				{
					var cons = MEPSystemUtilities.GetConnectorsAtPoint(pipe1_2, p10);
					var b = PlumbingUtils.ConnectPipePlaceholdersAtTee(doc, cons[0], cons[1], cons[2]);
					return b;
				}
				#endregion //place_at_end_0_connect
				#region place_at_end_1_connect
				p10 = l.get_EndPoint(1);
				var pla1 =
					pipe1_2
					.Select(p => new { MEPCurveItem = p, Line = MyGeometry.GetLocationCurveCurve(p) as Line })
					.Select(a => new { MEPCurveItem = a, p0 = a.Line.get_EndPoint(0) })
					.Select(a => new { MEPCurveItem = a, p1 = a.MEPCurveItem.Line.get_EndPoint(1) })
					.Select(a => new { MEPCurveItem = a, dist0 = p10.DistanceTo(a.MEPCurveItem.p0) })
					.Select(a => new { MEPCurveItem = a, dist1 = p10.DistanceTo(a.MEPCurveItem.p1) })
					.Select(a => new { MEPCurveItem = a, dist = a.MEPCurveItem.dist0 > a.dist1 ? a.dist1 : a.MEPCurveItem.dist0 })
					.Where(a => a.dist < 0.001)
					.Select(a => a.MEPCurveItem.MEPCurveItem.MEPCurveItem.MEPCurveItem.MEPCurveItem.MEPCurveItem);
				if (pla1.Count() == 3)
				{
					var cons = MEPSystemUtilities.GetConnectorsAtPoint(pipe1_2, p10);
					var b = PlumbingUtils.ConnectPipePlaceholdersAtTee(doc, cons[0], cons[1], cons[2]);
					return b;
				}
				#endregion //place_at_end_1_connect
			}
			catch (Exception e)
			{
				DebugUtilities.WriteLine(" aaaa  ", e);
			}
			// Reached when neither end joins all three pipes, or after an exception has been
			// logged.
			return false;
		}

		public static bool ConnectPipePlaceholdersAtCross(Pipe pipe1, Pipe pipe2, Pipe pipe3)
		{
			try
			{
				Document doc = pipe1.Document;
				var pipe1_2 = new List<MEPCurve>();
				// Here the branch goes first and the collinear pair follows in the id list. If no
				// pair is collinear, indexing the empty list throws, and the method returns false.
				if (MyGeometry.IsCollinearLocationCurveCurves(pipe1, pipe2))
				{
					pipe1_2.Add(pipe3);
					pipe1_2.Add(pipe1);
					pipe1_2.Add(pipe2);
				}
				else if (MyGeometry.IsCollinearLocationCurveCurves(pipe1, pipe3))
				{
					pipe1_2.Add(pipe2);
					pipe1_2.Add(pipe1);
					pipe1_2.Add(pipe3);
				}
				else if (MyGeometry.IsCollinearLocationCurveCurves(pipe2, pipe3))
				{
					pipe1_2.Add(pipe1);
					pipe1_2.Add(pipe2);
					pipe1_2.Add(pipe3);
				}
				var b = PlumbingUtils.ConnectPipePlaceholdersAtCross(doc, pipe1_2[0].Id, pipe1_2[1].Id, pipe1_2[2].Id);
				return b;
			}
			catch (Exception e)
			{
				DebugUtilities.WriteLine(" aaaa  ", e);
			}
			return false;
		}
		public static bool ConnectPipePlaceholdersAtCross(Pipe pipe1, Pipe pipe2)
		{
			try
			{
				Document doc = pipe1.Document;
				// The two ids are passed as given, with no ordering or geometry check.
				bool b = PlumbingUtils.ConnectPipePlaceholdersAtCross(doc, pipe1.Id, pipe2.Id);
				return b;
			}
			catch (Exception e)
			{
				DebugUtilities.WriteLine(" aaaa  ", e);
			}
			return false;
		}

		public static bool ConnectPipePlaceholdersAtCross(Pipe pipe1, Pipe pipe2, Pipe pipe3, Pipe pipe4)
		{
			try
			{
				XYZ p = null;
				var pipe1_2 = new List<MEPCurve>();
				var pipe3_4 = new List<MEPCurve>();
				// The collinearity test fills p, which then serves as the point where connectors
				// of both pairs are looked up. Only pairings that include pipe1 are tested.
				if (MyGeometry.IsCollinearLocationCurveCurves(pipe1, pipe2, ref p))
				{
					pipe1_2.Add(pipe1);
					pipe1_2.Add(pipe2);
					pipe3_4.Add(pipe3);
					pipe3_4.Add(pipe4);
				}
				else if (MyGeometry.IsCollinearLocationCurveCurves(pipe1, pipe3, ref p))
				{
					pipe1_2.Add(pipe1);
					pipe1_2.Add(pipe3);
					pipe3_4.Add(pipe2);
					pipe3_4.Add(pipe4);
				}
				else if (MyGeometry.IsCollinearLocationCurveCurves(pipe1, pipe4, ref p))
				{
					pipe1_2.Add(pipe1);
					pipe1_2.Add(pipe4);
					pipe3_4.Add(pipe2);
					pipe3_4.Add(pipe3);
				}
				var cons_0 = MEPSystemUtilities.GetConnectorsAtPoint(pipe1_2, p);
				var cons_1 = MEPSystemUtilities.GetConnectorsAtPoint(pipe3_4, p);
				Document doc = pipe1.Document;
				// The connectors are passed as the collinear pair first, then the remaining two
				// pipes.
				var b = PlumbingUtils.ConnectPipePlaceholdersAtCross(doc, cons_0[0], cons_0[1], cons_1[0], cons_1[1]);

				return b;
			}
			catch (Exception e)
			{
				DebugUtilities.WriteLine(" aaaa  ", e);
			}
			return false;
		}

		/// <summary>
		/// There is no try/catch here, so failures reach the caller. Creating the element needs an
		/// open Revit transaction.
		/// </summary>
		public static Pipe CreatePlaceholder(Pipe p, XYZ p1, XYZ p2)
		{
			ElementId typeId = p.PipeType.Id;
			ElementId levelId = ElementInfoCS.GetLevel(p).Id;
			Pipe placeholder = Pipe.CreatePlaceholder(p.Document, typeId, levelId, p1, p2);
			var diameterValue = ElementInfoCS.GetParameterValueAsDoubleNotNullable(p, BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
			ElementInfoCS.SetParameterValue(placeholder, BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, diameterValue);
			return placeholder;
		}
	}
}
