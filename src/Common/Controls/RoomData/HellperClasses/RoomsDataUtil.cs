/*
 * Fills DataTable rows with values read from Revit rooms, and supplies the room-data column
 * configuration. SetDataTableWithRoomData walks every row, takes the element stored in a named
 * column and passes it with the row to SetDataRowWithRoomData, which writes one column per
 * requested field name. GetRoomDataConfiguration loads a RoomsData setup through RoomsData.init
 * and, when that returns null, builds and serializes a default one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.RoomData.HellperClasses
{
    class RoomsDataUtil
    {
        /// <summary>
        /// Only field names matched by the switch are written, each under dr[currentField], so the
        /// table needs a column with that exact name. Any other name in fields is ignored and its
        /// column keeps its old value. If room is null or not a Room, nothing is written.
        /// </summary>
        static public void SetDataRowWithRoomData(IEnumerable<Document> documents, Element room, DataRow dr, string[] fields)
        {
            Parameter roomLevelParam = null;
            Room roomObj = room as Room;
            if (null != roomObj)
            {
                string nameField;

                foreach (string currentField in fields)
                {
                    switch (currentField)
                    {
                        // A department parameter with no value is stored as an empty string rather
                        // than null.
                        case "RoomDepartment":
                            roomLevelParam = roomObj.get_Parameter(BuiltInParameter.ROOM_DEPARTMENT);

                            if (roomLevelParam != null && roomLevelParam.StorageType == StorageType.String)
                            {
                                nameField = roomLevelParam.AsString();
                                if (nameField == null) nameField = "";
                                dr[currentField] = nameField;
                            }
                            break;


                        case "RoomName":
                            roomLevelParam = roomObj.get_Parameter(BuiltInParameter.ROOM_NAME);
                            if (roomLevelParam != null && roomLevelParam.StorageType == StorageType.String)
                            {
                                dr[currentField] = roomLevelParam.AsString();
                            }
                            break;

                        // A room without a level leaves this column unchanged.
                        case "RoomLevel":
                            if (roomObj.Level != null)
                            {
                                dr[currentField] = roomObj.Level.Name;
                            }
                            break;

                        // Area and volume go through MyUnit.CovertFromAPI together with the room's
                        // own Document and the matching unit type.
                        case "RoomArea":
                            dr[currentField] = MyUnit.CovertFromAPI(roomObj.Document, UnitType.UT_Area, roomObj.Area);
                            break;

                        case "RoomVolume":
                            dr[currentField] = MyUnit.CovertFromAPI(roomObj.Document, UnitType.UT_Volume, roomObj.Volume);
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Rows are updated in place, and the table reference itself is never replaced. If a row's
        /// elementField cell does not hold an Element, the cast gives null and
        /// SetDataRowWithRoomData skips that row.
        /// </summary>
        static public void SetDataTableWithRoomData(IEnumerable<Document> documents, ref DataTable oDataTable, string elementField, string[] fields)
        {
            foreach (DataRow dr in oDataTable.Rows)
            {
                SetDataRowWithRoomData(documents, dr[elementField] as Element, dr, fields);
            }
        }



        static public RoomsData GetRoomDataConfiguration()
        {
            RoomsData rData;

            rData = RoomsData.init(false, "_RoomData.xml");
            // When init returns null, a default set of six room fields and six wall-segment fields
            // is built and serialized before it is returned.
            if (null == rData)
            {
                rData = new RoomsData(true);
                rData.AddRoom("RoomId", "globalCaptionRoomId", true);
                rData.AddRoom("RoomNumber", "globalCaptionRoomNumber", true);
                rData.AddRoom("RoomUnboundedHeight", "RoomUnboundedHeight", true);
                rData.AddRoom("AreaBrutto", "globalCaptionAreaBrutto", true);
                rData.AddRoom("AreaNetto", "globalCaptionAreaNetto", true);
                rData.AddRoom("Perimeter", "globalCaptionPerimeter", true);

                rData.AddWallSegment("Length", "globalCaptionLength", true);
                rData.AddWallSegment("CalculatingHeigth", "CalculatingHeigth", true);

                // Wall-segment keys end in S where they would clash with the room keys
                // "AreaBrutto" and "AreaNetto", while their captions reuse the room captions.
                rData.AddWallSegment("AreaBruttoS", "globalCaptionAreaBrutto", true);
                rData.AddWallSegment("AreaNettoS", "globalCaptionAreaNetto", true);
                rData.AddWallSegment("Material", "globalCaptionMaterial", true);
                rData.AddWallSegment("WallId", "globalCaptionWallId", true);

                rData.Serialize();
            }

            return rData;
        }
    }
}
