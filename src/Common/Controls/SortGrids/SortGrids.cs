/*
 * Builds a table of every grid in a document and shows it in a sorting dialog. If the dialog
 * reports that names should be applied, the grids are renamed from the dialog's table. Each grid
 * row holds its id, its name, its endpoint coordinates sorted per axis, its curve type and an
 * orientation class. After the dialog closes, a grid updater is registered or unregistered to
 * match the dialog's trigger setting. The progress window is closed while the modal dialog is open
 * and reopened only around the renaming.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortGrids
{
public class SortGrids
{
    public static void Sort(ExternalCommandData commandData,string softwareName)
    {
    Sort(commandData.Application.ActiveUIDocument.Document,softwareName);
    }

    /// <summary>
    /// Returns true at the first element in the grids category. Returns false for an empty list, or
    /// as soon as an element met before it belongs to a document that is not active or has no
    /// category. For example, [wall, grid] gives true, but [uncategorized element, grid] gives
    /// false.
    /// </summary>
    public static bool SetSetSortGridsMenu(List<Element>elements, ExternalCommandData commandData)
    {
    foreach (Element elem in elements)
    {
        if (!DocumentManager.IsActiveUIDocument(commandData.Application, elem.Document))
        {
          return false;
        }
        if (elem.Category == null)
        {
          return false;
        }
        if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Grids)
        {
            return true;
        }
    }
    return false;
    }
    public static void Sort(Document doc, string softwareName)
    {
        DataTable dtGridData = new DataTable("dtGridData");
        dtGridData.Columns.Add(new DataColumn("Id", typeof(int)));
        // NewName is never filled in here; UpdateDocument renames only the rows whose NewName
        // holds a value in the dialog's table.
        dtGridData.Columns.Add(new DataColumn("NewName", typeof(string)));
        dtGridData.Columns.Add(new DataColumn("Name", typeof(string)));
        dtGridData.Columns.Add(new DataColumn("X0", typeof(double)));
        dtGridData.Columns.Add(new DataColumn("Y0", typeof(double)));
        dtGridData.Columns.Add(new DataColumn("X1", typeof(double)));
        dtGridData.Columns.Add(new DataColumn("Y1", typeof(double)));
        dtGridData.Columns.Add(new DataColumn("CurveType", typeof(string)));
        dtGridData.Columns.Add(new DataColumn("Orientation", typeof(string)));

        // The dialog receives the table wrapped in this DataSet, not the bare table.
        DataSet dsData = new DataSet("dsData");
        dsData.Tables.Add(dtGridData);

        FilteredElementCollector collector = new FilteredElementCollector(doc);

        collector = collector.OfClass(typeof(Grid));
        List<Element> grids= (List<Element>)collector.ToElements();

        double minx;
        double miny;
        double maxx;
        double maxy;

        foreach (Grid elem in grids)
        {
            Curve shape = elem.Curve;
            DataRow newLine = dtGridData.NewRow();
            // A curve that is neither a Line nor an Arc keeps a null CurveType, so the second loop
            // gives it no Orientation.
            if (shape is Line)
            {
                newLine["CurveType"] = "Line";
            }
            else if (shape is Arc)
            {
                newLine["CurveType"] = "Arc";
            }
            newLine["Id"] = elem.Id.IntegerValue;
            newLine["Name"] = elem.Name;

            // Each axis is sorted on its own, so a stored pair may no longer be a real endpoint.
            // For example, (5,1)-(2,4) is stored as X0=2, X1=5, Y0=1, Y1=4. Curves reported as
            // cyclic are cast to Arc, and their centre goes into both pairs.
            if (!shape.IsCyclic) // line
            {
                minx = shape.get_EndPoint(0).X;
                maxx = shape.get_EndPoint(1).X;
                if (minx < maxx)
                {
                    newLine["X0"] = minx;
                    newLine["X1"] = maxx;
                }
                else
                {
                    newLine["X0"] = maxx;
                    newLine["X1"] = minx;
                }
                miny = (shape.get_EndPoint(0)).Y;
                maxy = (shape.get_EndPoint(1)).Y;

                if (miny < maxy)            
                {
                    newLine["Y0"] = miny;
                    newLine["Y1"] = maxy;
                }
                else
                {
                    newLine["Y0"] = maxy;
                    newLine["Y1"] = miny;
                }
            }
            else // arc
            {
                Arc arc = shape as Arc;
                var c=arc.Center;
                newLine["X0"] = c.X;
                newLine["X1"] = c.X;
                newLine["Y0"] = c.Y;
                newLine["Y1"] = c.Y;
            }
            dtGridData.Rows.Add(newLine);
        }

        // With no grids in the document, no dialog is shown and nothing is renamed.
        if (dtGridData.Rows.Count == 0) { return; }
        foreach (DataRow line in dtGridData.Rows)
        {
            if (line["CurveType"].ToString() == "Line")
            {
                // The tolerance is 0.001 in Revit internal units. Vertical is tested first, so a
                // line from (10,0) to (10.0005,8) counts as Vertical, and a zero-length line also
                // counts as Vertical.
                if (System.Math.Abs((double)line["X0"] - (double)line["X1"]) < 0.001)
                {
                    line["Orientation"] = "Vertical";
                }
                else if (System.Math.Abs((double)line["Y0"]- (double)line["Y1"])<0.001)
                {
                    line["Orientation"] = "Horizontal";
                }
                else
                {
                    line["Orientation"] = "Diagonal";
                }
            }
            else if (line["CurveType"].ToString() == "Arc")
            {
                line["Orientation"] = "Arc";
            }
        }

        FormProgressThread.Finish();
        FormSortGrids f = new FormSortGrids(dsData);
        f.ShowDialog();


        // If MarkNeed is false, both the updater registration and the names stay as they were.
        if (f.MarkNeed)
        {
            if (f.triggerEnabled==true)
            {
                GridUpdater.RegisterUpdater(doc.Application.ActiveAddInId);
            }
            else
            {
                GridUpdater.UnregisterUpdater(doc.Application.ActiveAddInId);
            }

            FormProgressThread.Start(ConfigAppDomain.GetComponentDisplayName());
            FormProgressThread.ProgressStatus(Ac.Mui.Localization.GetString("messageSortingGrids"));
            UpdateDocument(doc, f.dtGridData);
            FormProgressThread.Finish();


        }
    }
    /// <summary>
    /// Renames in two passes so that grids can swap names among themselves. The first pass moves
    /// each target grid to NewName followed by apostrophes. This frees the plain names, which the
    /// second pass then assigns.
    /// </summary>
    private static void UpdateDocument (Document doc, DataTable dtGridData)
    {
        // AcceptChanges commits any edits still pending on the rows before they are read.
        dtGridData.AcceptChanges();
        foreach (DataRow newLine in dtGridData.Rows)
        {
        // Rows whose NewName is DBNull are skipped in both passes.
        if (!object.ReferenceEquals(newLine["NewName"],System.DBNull.Value) )
        {
            // The lookup uses "id" while the column is named "Id". DataTable column lookup falls
            // back to a case-insensitive match, so the Id column is found.
            ElementId eid = new ElementId(Convert.ToInt32(newLine["id"]));
            Grid g = doc.get_Element(eid) as Grid;
            bool f = true;
            string suffics = "'";
            // Loops until a set succeeds, or until more apostrophes than there are grids have all
            // failed, since a clash alone cannot take that many names.
            while (f)
            {
              try
              {
                g.Name = newLine["NewName"].ToString() + suffics;
                f = false;
              }
              catch (Exception ex)
              {
                // Each failure adds one apostrophe. With 3 rows, suffixes of 1 to 4 apostrophes
                // are tried; a fifth would exceed the row count plus one, so the loop stops and
                // the grid keeps its old name.
                suffics = suffics + "'";
                if (suffics.Length > dtGridData.Rows.Count + 1)
                {
                  f = false;
                }
              }
            }
        }
        }

      // A name can still fail here if a grid outside the renamed set holds it. That grid then
      // keeps its apostrophe name from the first pass.
      bool message = false;
      foreach (DataRow newLine in dtGridData.Rows)
      {
        if (!object.ReferenceEquals(newLine["NewName"], System.DBNull.Value))
        {
          ElementId eid = new ElementId(Convert.ToInt32(newLine["id"]));
          Grid g = doc.get_Element(eid) as Grid;
          try
          {
            g.Name = newLine["NewName"].ToString();
          }
          catch (Exception ex)
          {
            // The warning appears at most once per call, however many grids fail.
            if (message == false)
            {
              string s1 = Ac.Mui.Localization.GetString("messageUnableChangeGridNames");
              string s2 = Ac.Mui.Localization.GetString("messageNamesUseOtherGrids");
              string s3 = Ac.Mui.Localization.GetString("messagePseudoMarks");
              string s4 = Ac.Mui.Localization.GetString("messageBoxCaptionMessage");

              MessageBox.Show(s1 + "\r\n" + s2 + "\r\n" + s3, s4, 
                  MessageBoxButtons.OK, 
                  MessageBoxIcon.Warning);
                message = true;
            }
          }
        }
      }
    }

}
}
