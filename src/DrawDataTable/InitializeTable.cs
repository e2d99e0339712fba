/*
 * Draws rows of text as a ruled table in a Revit view, using detail lines and text notes, and
 * gathers them into one group. data[0] is the header and the final row is styled as a footer. The
 * other rows are split into blocks of numberOfRowsPerTable, each with its own header, laid side by
 * side along X. Three passes fill one shared ElementSet: row lines copied downward, column lines
 * copied rightward, then text notes placed in each cell, with row counters that follow the same
 * rule in each pass. In update mode the earlier table group named after the view is deleted first,
 * and the new group is moved to its position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Linq;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.DrawDataTable
{
    class InitializeTable
    {
        public static void DrawDataTable(
            ExternalCommandData _commandData,
            bool update,
            Autodesk.Revit.DB.View view,
            string draftingName,
            List<List<string>> data,
            List<int> alignmentSet,
            List<int> alignmentTextSet,
            TableTextTypes tableTextTypes,
            bool wrap,
            double rowHeightFactor,
            int numberOfRowsPerTable,
            TableDimensions tableDimensions,
            List<DataFormattingSettings> formatingData
            )

        {
            FormProgressThread.Start("Drawing table");
            FormProgressThread.ProgressStatus("Processing data...");
            ElementSet elements = new ElementSet();
            TextNoteType textNoteformat = null;
            Document doc = _commandData.Application.ActiveUIDocument.Document;
            UIDocument uidoc = new UIDocument(doc);
            XYZ offset = new XYZ();

            // View scale turns the paper-size values in tableDimensions and fontParameters into
            // model lengths; every size below is multiplied by it.
            int scale = view.Scale;
            
            // Groups in this view whose Name equals the view name are taken as the earlier table.
            // Each one is deleted and its location is kept in offset, with the last one winning,
            // so the new table lands in the same place.
            if (update)
            {
                FilteredElementCollector collector = new FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document);
                IList<Element> groupsCollected = collector.OfClass(typeof(Group)).OwnedByView(view.Id).ToElements();
                List<ElementId> oldTypeIds = new List<ElementId>();
                foreach (Group g in groupsCollected)
                {
                    if (g.Name == view.Name)
                    {
                        LocationPoint Loc = g.Location as LocationPoint;
                        offset = Loc.Point;
                        oldTypeIds.Add(g.GetTypeId());
                        view.Document.Delete(g.Id); // this will delete exiting table
                    }
                }
                // A group type is deleted only when no remaining group instance in the document
                // uses it; Distinct stops the same type from being visited twice.
                foreach (ElementId typeId in oldTypeIds.Distinct())
                {
                    if (doc.GetElement(typeId) != null && !new FilteredElementCollector(doc).OfClass(typeof(Group)).Any(e => e.GetTypeId() == typeId))
                    {
                        doc.Delete(typeId);
                    }
                }

            }

            int progressSteps = 0;
            progressSteps = data.Count + 1;
            int progressSteps2 = 0;
            progressSteps2 = data[0].Count + 1;
            // The progress total is data.Count, plus data.Count + 1, plus the column count + 1;
            // data needs at least one row because data[0] is read.
            FormProgressThread.ProgressInit(data.Count + progressSteps + progressSteps2);
            // Body rows per block, header excluded, rounded up: 11 rows with 4 per table give
            // ceil(10 / 4) = 3 blocks.
            int groupCount = (int)Math.Ceiling((data.Count - 1) / (double)numberOfRowsPerTable);            
            int m = 0;
            // m counts drawn rows across all blocks, with each repeated header counting as one. p
            // indexes tableHeightArray and is decremented at each block start, so the p++ after a
            // repeated header does not skip a body height.
            int p = 1;
            List<double> groupHeightList = new List<double>();
            for (int k = 0; k < groupCount; k++)
            {   //Draw vertical lines of the table, split into groups if needed (if number of rows per group exceeds number of rows per page)
                p--;
                double groupHeigth = 0;
                // Block k starts at X = (sum of column widths + header height) × scale × k, so
                // blocks are separated by a gap equal to the header row height.
                Autodesk.Revit.DB.XYZ p1Tale1 = new Autodesk.Revit.DB.XYZ(((tableDimensions.cellsWidthArray.Sum() * scale) + (tableDimensions.tableHeightArray[0] * scale))*k, 0, 0);
                Autodesk.Revit.DB.XYZ p2Tale1 = new Autodesk.Revit.DB.XYZ(p1Tale1.X + (tableDimensions.cellsWidthArray.Sum() * scale), 0, 0);
                // Top border of the block. Every further row line is an unassociated copy of the
                // previous one, shifted down by the height of the row it closes.
                Autodesk.Revit.DB.Line newLineTable1 = doc.Application.Create.NewLineBound(p1Tale1, p2Tale1);
                Curve curveTable1 = newLineTable1;
                Autodesk.Revit.DB.DetailCurve detailCurveTable1 = doc.Create.NewDetailCurve(view, curveTable1);
                elements.Insert(detailCurveTable1);
                ElementSet detailAddedElements = null;
                Autodesk.Revit.DB.DetailCurve detailAddedTop = null;
                Autodesk.Revit.DB.XYZ aligment = new XYZ(0, 0, 0);
                for (int i = 0; i < numberOfRowsPerTable + 1; i++)
                {
                    // Rows drawn are the data.Count - 1 body rows plus one header per block; with
                    // 11 rows and 3 blocks that is 13 (5 + 5 + 3), so the last block stops early
                    // here.
                    if (m >= data.Count + (groupCount - 1))
                    {
                        break;
                    }
                    // The header uses tableHeightArray[0], the final row (m == data.Count +
                    // groupCount - 2) uses the last entry, and other rows use entry p. With 4 rows
                    // per block, block 0's body uses heights 1–4 and block 1's body uses 5–8.
                    if (i == 0)
                    {
                        aligment = new XYZ(0, -tableDimensions.tableHeightArray[0] * scale, 0);
                        groupHeigth = groupHeigth + tableDimensions.tableHeightArray[0] * scale;
                    }
                    else if (i != 0 && m != data.Count + groupCount - 2)
                    {
                        aligment = new XYZ(0, -tableDimensions.tableHeightArray[p] * scale, 0);
                        groupHeigth = groupHeigth + tableDimensions.tableHeightArray[p] * scale;                        
                    }
                    else if (m == data.Count + groupCount - 2)
                    {
                        aligment = new XYZ(0, -tableDimensions.tableHeightArray.Last() * scale, 0);
                        groupHeigth = groupHeigth + (tableDimensions.tableHeightArray.Last() * scale);                        
                    }                    

                    if (detailAddedElements == null)
                    {
                        // The first copy is taken from the top border itself.
                        detailAddedElements = uidoc.Application.ActiveUIDocument.Document.ArrayWithoutAssociate(detailCurveTable1, 2, true, aligment);
                    }
                    else
                    {
                        // The last element enumerated from the returned set is taken as the newest
                        // line; it is added to the set and becomes the source of the next copy.
                        foreach (Autodesk.Revit.DB.DetailCurve detailAdded in detailAddedElements)
                        {
                            detailAddedTop = detailAdded;
                        }
                        elements.Insert(detailAddedTop);
                        detailAddedElements = uidoc.Application.ActiveUIDocument.Document.ArrayWithoutAssociate(detailAddedTop, 2, true, aligment);
                    }
                    m++;
                    p++;
                    foreach (Autodesk.Revit.DB.DetailCurve detailAdded in detailAddedElements)
                    {
                        detailAddedTop = detailAdded;
                    }
                    elements.Insert(detailAddedTop);
                    FormProgressThread.ProgressNext();

                }
                // Block height is used later for the column lines and for the footer text
                // position.
                groupHeightList.Add(groupHeigth);
            }

            //Draw horizontal lines of the table
            int texth = tableDimensions.cellsWidthArray.Count;
            // Column lines: one at the block's left edge, running down the block's full height,
            // then one copy per column (texth = column count) shifted right by that column's
            // width, ending at the right edge.
            for (int k = 0; k < groupCount; k++)
            {
                Autodesk.Revit.DB.XYZ p1Tale2 = new Autodesk.Revit.DB.XYZ(((tableDimensions.cellsWidthArray.Sum() * scale) + (tableDimensions.tableHeightArray[0] * scale)) * k, 0, 0);
                Autodesk.Revit.DB.XYZ p2Tale2 = new Autodesk.Revit.DB.XYZ(((tableDimensions.cellsWidthArray.Sum() * scale) + (tableDimensions.tableHeightArray[0] * scale)) * k, -groupHeightList[k], 0);
                Autodesk.Revit.DB.Line newLineTable2 = doc.Application.Create.NewLineBound(p1Tale2, p2Tale2);
                Curve curveTable2 = newLineTable2;
                Autodesk.Revit.DB.DetailCurve detailCurveTable2 = doc.Create.NewDetailCurve(view, curveTable2);
                elements.Insert(detailCurveTable2);
                ElementSet detailAddedElements2 = null;
                Autodesk.Revit.DB.DetailCurve detailAddedTop2 = null;
                for (int i = 0; i < texth; i++)
                {                    
                    Autodesk.Revit.DB.XYZ aligment = new XYZ(tableDimensions.cellsWidthArray[i] * scale, 0, 0);
                    if (detailAddedElements2 == null)
                    {
                        detailAddedElements2 = uidoc.Application.ActiveUIDocument.Document.ArrayWithoutAssociate(detailCurveTable2, 2, true, aligment);
                    }
                    else
                    {
                        foreach (Autodesk.Revit.DB.DetailCurve detailAdded in detailAddedElements2)
                        {
                            detailAddedTop2 = detailAdded;
                        }
                        elements.Insert(detailAddedTop2);
                        detailAddedElements2 = uidoc.Application.ActiveUIDocument.Document.ArrayWithoutAssociate(detailAddedTop2, 2, true, aligment);
                    }
                    
                }
                // The copy made on the last iteration is added here, after the loop.
                foreach (Autodesk.Revit.DB.DetailCurve detailAdded in detailAddedElements2)
                {
                    detailAddedTop2 = detailAdded;
                }
                elements.Insert(detailAddedTop2);
                FormProgressThread.ProgressNext();
            }
            //Draw notes of the table
            int i2 = 0, p2 = 1;
            // Notes run along +X. Header notes get (0,-1,0) and body notes get (0,1,0) as the
            // up-direction argument of NewTextNote.
            XYZ rotation = new XYZ(1, 0, 0);
            XYZ heigthHeader = new XYZ(0, -1, 0);
            XYZ heigthText = new XYZ(0, 1, 0);

            // i2 and p2 retrace m and p from the first pass. i2 counts rows across blocks to
            // detect the footer, and p2 serves as both the data row and the height index of a body
            // row.
            for (int k = 0; k < groupCount; k++)
            {
                p2--;
                Autodesk.Revit.DB.XYZ setforRowsText = new Autodesk.Revit.DB.XYZ(0, 0, 0);
                for (int i = 0; i < numberOfRowsPerTable + 1; i++)
                {
                    if (i2 >= data.Count + (groupCount - 1))
                    {
                        break;
                    }
                    if (i == 0)
                    {
                        // With wrap on, a header cell that holds '\n' after its first character
                        // drops the baseline by two header text heights instead of one. Example at
                        // scale 1, header height 10, headerSize 3 and padding 1: Y = -3 - 3.5 - 1
                        // = -7.5, or -10.5 when wrapped.
                        if (wrap)
                        {
                            bool rest = false;
                            for (int j = 0; j < texth; j++)
                            {
                                if (data[0][j].IndexOf('\n') > 0)
                                {
                                    rest = true;
                                }
                            }
                            if (rest == true)
                            {
                                setforRowsText = new Autodesk.Revit.DB.XYZ(((tableDimensions.cellsWidthArray.Sum() * scale) + (tableDimensions.tableHeightArray[0] * scale)) * k, -((2.0*tableDimensions.fontParameters.headerSize * scale)) - ((tableDimensions.tableHeightArray[0] * scale - tableDimensions.fontParameters.headerSize * scale)) / 2 - tableDimensions.fontParameters.headerPadding * scale, 0);
                            }
                            else
                            {
                                setforRowsText = new Autodesk.Revit.DB.XYZ(((tableDimensions.cellsWidthArray.Sum() * scale) + (tableDimensions.tableHeightArray[0] * scale)) * k, -(tableDimensions.fontParameters.headerSize * scale) - ((tableDimensions.tableHeightArray[0] * scale - tableDimensions.fontParameters.headerSize * scale)) / 2 - tableDimensions.fontParameters.headerPadding * scale, 0);
                            }
                        }
                        else
                        {
                            setforRowsText = new Autodesk.Revit.DB.XYZ(((tableDimensions.cellsWidthArray.Sum() * scale) + (tableDimensions.tableHeightArray[0] * scale)) * k, -(tableDimensions.fontParameters.headerSize * scale) - ((tableDimensions.tableHeightArray[0] * scale - tableDimensions.fontParameters.headerSize * scale)) / 2 - tableDimensions.fontParameters.headerPadding * scale, 0);
                        }
                        textNoteformat = tableTextTypes.headerType;
                    }
                    else if (i == 1)
                    {
                        // The first body row sits below the header, shifted by half the spare
                        // height (rowHeightFactor - 1) × textSize, then by the border height and
                        // the padding.
                        setforRowsText = new Autodesk.Revit.DB.XYZ(((tableDimensions.cellsWidthArray.Sum() * scale) + (tableDimensions.tableHeightArray[0] * scale)) * k, -(tableDimensions.tableHeightArray[0] * scale) - ((tableDimensions.fontParameters.textSize * rowHeightFactor * scale) - (tableDimensions.fontParameters.textSize * scale)) / 2 - (tableDimensions.fontParameters.textBorderHeight * scale) + (tableDimensions.fontParameters.textPadding * scale), 0);
                        textNoteformat = tableTextTypes.textType;
                    }
                    else
                    {
                        // Later rows step down by tableHeightArray[p2 - 1], the height of the row
                        // just placed; X resets to the block's left edge on every row.
                        setforRowsText = new Autodesk.Revit.DB.XYZ(((tableDimensions.cellsWidthArray.Sum() * scale) + (tableDimensions.tableHeightArray[0] * scale)) * k, setforRowsText.Y - tableDimensions.tableHeightArray[p2-1] * scale, 0);
                        textNoteformat = tableTextTypes.textType;
                    }
                    for (int j = 0; j < texth; j++)
                    {                       

                        // X walks to the cell centres: column 0 adds half its own width, and later
                        // columns add half the previous width plus half the current one, so widths
                        // 20 and 30 give centres 10 and 35.
                        if (j == 0)
                        {                                                 
                           
                            if (i2 == data.Count + groupCount - 2)  // last row textfield, for subtotal/total
                            {
                                // Footer Y is measured from the block bottom: the top of the last
                                // row is at -(block height - last row height), then the footer
                                // size, border and padding offsets apply.
                                setforRowsText = new Autodesk.Revit.DB.XYZ(setforRowsText.X + (tableDimensions.cellsWidthArray[j] * scale) / 2, -(groupHeightList[k] - tableDimensions.tableHeightArray.Last() * scale) - ((tableDimensions.fontParameters.footerSize * rowHeightFactor * scale) - (tableDimensions.fontParameters.footerSize * scale)) / 2 - (tableDimensions.fontParameters.footerBorderHeight * scale) + (tableDimensions.fontParameters.footerPadding * scale), 0);
                                FormProgressThread.ProgressNext();
                            }
                            else
                            {
                                setforRowsText = new Autodesk.Revit.DB.XYZ(setforRowsText.X + (tableDimensions.cellsWidthArray[j] * scale) / 2, setforRowsText.Y, 0);
                                FormProgressThread.ProgressNext();
                            }                            

                            // Column 0 gets a note only when its text is not blank, so
                            // whitespace-only cells are skipped as well; data[0] is used for the
                            // header and data[p2] for body rows.
                            if (!string.IsNullOrEmpty(data[i == 0 ? 0 : p2][j]) && data[i == 0 ? 0 : p2][j].Trim()!="")
                            {
                                TextNote myNote = null;                                
                                if (i == 0)
                                {
                                    myNote = uidoc.Application.ActiveUIDocument.Document.Create.NewTextNote(view, setforRowsText, rotation, heigthHeader, (tableDimensions.dimensionsWidthArray[j] * scale) / scale, TextAlignFlags.TEF_ALIGN_CENTER,data[0][j]);
                                }
                                else
                                {
                                    myNote = uidoc.Application.ActiveUIDocument.Document.Create.NewTextNote(view, setforRowsText, rotation, heigthText, (tableDimensions.dimensionsWidthArray[j] * scale) / scale, TextAlignFlags.TEF_ALIGN_CENTER, data[p2][j]);
                                    
                                }

                                // Notes in the final row take footerType instead of the row's
                                // textNoteformat.
                                if (i2 == data.Count + groupCount - 2)
                                {
                                    myNote.TextNoteType = tableTextTypes.footerType;
                                }
                                else
                                {
                                    myNote.TextNoteType = textNoteformat;
                                }                                

                                // Horizontal alignment per column comes from alignmentSet for the
                                // header and alignmentTextSet for body rows, so both lists need an
                                // entry for every column.
                                Parameter align = myNote.get_Parameter(BuiltInParameter.TEXT_ALIGN_HORZ);
                                if (i == 0)
                                {                                    
                                    align.Set(alignmentSet[j]);                                    
                                }
                                else
                                {
                                    align.Set(alignmentTextSet[j]);
                                }
                                elements.Insert(myNote);
                            }
                        }
                        else
                        {
                            

                            if (i2 == data.Count + groupCount - 2)
                            {
                                setforRowsText = new Autodesk.Revit.DB.XYZ(setforRowsText.X + (tableDimensions.cellsWidthArray[j] * scale) / 2 + (tableDimensions.cellsWidthArray[j-1] * scale) / 2,
                                -(groupHeightList[k] - tableDimensions.tableHeightArray.Last() * scale) -
                                ((tableDimensions.fontParameters.footerSize * rowHeightFactor * scale) - (tableDimensions.fontParameters.footerSize * scale)) / 2 -
                                (tableDimensions.fontParameters.footerBorderHeight * scale) + (tableDimensions.fontParameters.footerPadding * scale), 0);
                            }
                            else
                            {
                                setforRowsText = new Autodesk.Revit.DB.XYZ(setforRowsText.X + (tableDimensions.cellsWidthArray[j] * scale) / 2 + (tableDimensions.cellsWidthArray[j - 1] * scale) / 2,                                
                                setforRowsText.Y, 0);
                            }
                            
                            

                            // && binds before ||, so header cells in these columns are created
                            // even when empty, while body cells are created only when not blank.
                            if (!string.IsNullOrEmpty(data[p2][j]) && data[p2][j].Trim()!="" || i==0)
                            {
                                
                                TextNote myNote = null;

                                if (i == 0)
                                {
                                    myNote = uidoc.Application.ActiveUIDocument.Document.Create.NewTextNote(view, setforRowsText, rotation, heigthHeader, (tableDimensions.dimensionsWidthArray[j] * scale) / scale, TextAlignFlags.TEF_ALIGN_CENTER, data[0][j]);
                                    FormProgressThread.ProgressNext();
                                }
                                else
                                {
                                    myNote = uidoc.Application.ActiveUIDocument.Document.Create.NewTextNote(view, setforRowsText, rotation, heigthText, (tableDimensions.dimensionsWidthArray[j] * scale) / scale, TextAlignFlags.TEF_ALIGN_CENTER, data[p2][j]);
                                    FormProgressThread.ProgressNext();
                                }
                                if (i2 == data.Count + groupCount - 2)
                                {
                                    myNote.TextNoteType = tableTextTypes.footerType;
                                }
                                else
                                {
                                    myNote.TextNoteType = textNoteformat;
                                }
                                
                                Parameter align = myNote.get_Parameter(BuiltInParameter.TEXT_ALIGN_HORZ);
                                if (i == 0)
                                {
                                    align.Set(alignmentSet[j]);
                                }
                                else
                                {
                                    align.Set(alignmentTextSet[j]);
                                }
                                elements.Insert(myNote);
                                
                            }
                            

                        }

                    }
                    // Advance the row counters; at the next block start p2 is decremented to
                    // cancel the header's increment, exactly as p was.
                    i2++;
                    p2++;
                }

            }

            // Every line and note collected above becomes one model group.
            Group group = doc.Create.NewGroup(elements);
            // Moves the new group so its location point equals the old table's; if no old group
            // was found, offset is still the origin.
            if (update)
            {
                LocationPoint Loc = group.Location as LocationPoint;
                XYZ point = Loc.Point;
                _commandData.Application.ActiveUIDocument.Document.Move(group, offset - point);
            }
            if (!update)
            {
                // For a new table, a non-empty draftingName renames both the view and the group
                // type, so the two names agree; the update branch later looks for groups named
                // like the view. An empty name keeps the defaults.
                if (draftingName != "")
                {
                    view.ViewName = draftingName;
                    group.GroupType.Name = draftingName;
                }
            }
            else
            {
                // On update the group type takes the view name, matching the name the update
                // branch searches for.
                group.GroupType.Name = view.Name;
            }

            FormProgressThread.Finish();

            MessageBox.Show(Ac.Mui.Localization.GetString("messageTableSuccess"), "Information");

        }
    }
}
