/*
 * Holds four lists of named check-box settings: room columns, wall-segment columns, grouping
 * fields and properties. The lists are read from and written to XML through ApplicationData,
 * applied to a DataGridView and to form check boxes, and turned into a sort string and a row
 * filter for grouping. Each entry pairs a Name, used as the column or control name, with an mlCode
 * passed to Localization.GetString for the caption. SetShowRoomDataMenu separately checks whether
 * a Revit selection holds only rooms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using System.Windows.Forms;

using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.RoomData.HellperClasses
{
    public class RoomsData
    {
        /// <summary>
        /// A list is null after the parameterless constructor, or after a deserialization that
        /// omits it. The Add methods create their list on demand, but SetDatagrid, SetCheckBoxes
        /// and the grouping-string methods iterate it without a null check.
        /// </summary>
        public List<agaDataGridCheckBox> Rooms;
        public List<agaDataGridCheckBox> WallSegments;
        public List<agaDataGridCheckBox> GroupingFields;

        public List<agaDataGridCheckBox> Properties;

        public RoomsData()
        {

        }

        /// <summary>
        /// Passing true creates all four lists empty; false leaves them null, like the
        /// parameterless constructor.
        /// </summary>
        public RoomsData(bool init)
        {
            if (init)
            {
                Rooms = new List<agaDataGridCheckBox>();
                WallSegments = new List<agaDataGridCheckBox>();
                GroupingFields = new List<agaDataGridCheckBox>();
                Properties = new List<agaDataGridCheckBox>();
            }
        }


        /// <summary>
        /// Any exception during deserialization returns null, even when initNew is true. A null or
        /// non-RoomsData result is replaced by a fresh instance with empty lists only when initNew
        /// is true.
        /// </summary>
        public static RoomsData init(bool initNew, string fileName = "_RoomData.xml")
        {
            RoomsData ret = new RoomsData();
            try
            {
                ret = ApplicationData.DeserializeXml(ret.GetType(), fileName) as RoomsData;
            }
            catch (Exception)
            {
                return null;
            }

            if (ret == null && initNew)
                ret = new RoomsData(true);
            return ret;
        }

        public static RoomsData GetRoomDataConfigurationCompact()
        {
            // With initNew false, a missing or unreadable file yields null, so the defaults below
            // are built and then written to the same file for later calls to read back.
            RoomsData ret = RoomsData.init(false, "_RoomDataCompact.xml");
            if (ret == null)
            {
                ret = new RoomsData(true);
                ret.AddRoom("RoomId", "globalCaptionRoomId", true);
                ret.AddRoom("RoomNumber", "labelRoomWallSegmentNumber", true);
                ret.AddRoom("RoomUnboundedHeight", "labelRoomWallSegmentHeight", true);
                ret.AddRoom("AreaBrutto", "globalCaptionAreaBrutto", true);
                ret.AddRoom("AreaNetto", "globalCaptionAreaNetto", true);
                ret.AddRoom("Perimeter", "labelRoomWallSegmentLength", true);
                ret.AddRoom("Material", "globalCaptionMaterial", true);
                ret.AddRoom("WallId", "globalCaptionWallId", true);
                ret.AddRoom("RoomLevel", "globalCaptionRoomLevel", true);
                ret.AddRoom("RoomDepartment", "globalCaptionRoomDepartment", true);
                ret.AddRoom("RoomName", "globalCaptionRoomName", true);


                ret.AddWallSegment("RoomArea", "globalCaptionRoomArea", true);
                ret.AddWallSegment("RoomVolume", "globalCaptionRoomVolume", true);

                // Only None starts checked, so with these defaults GetGroupingFieldsSortString
                // returns "None".
                ret.AddGroupingField("None", "globalCaptionNone", true);
                ret.AddGroupingField("RoomLevel", "globalCaptionRoomLevel", false);
                ret.AddGroupingField("RoomDepartment", "globalCaptionRoomDepartment", false);
                ret.AddGroupingField("RoomName", "globalCaptionRoomName", false);
                ret.AddGroupingField("RoomNumber", "globalCaptionRoomNumber", false);

                ret.AddProperty("CurtainWallAsWindow", "globalCaptionCurtainWallAsWindow", false);

                ret.Serialize("_RoomDataCompact.xml");
            }
            return ret;
        }

        /// <summary>
        /// Appends without checking for an existing Name, so a repeated name gives duplicate
        /// entries, and the lookups return the first match.
        /// </summary>
        public void AddRoom(string Name, string mlCode, bool Checked)
        {
            if (Rooms == null)
                Rooms = new List<agaDataGridCheckBox>();

            agaDataGridCheckBox tmp = new agaDataGridCheckBox(Name, mlCode, Checked);
            Rooms.Add(tmp);
        }

        public void AddWallSegment(string Name, string mlCode, bool Checked)
        {
            if (WallSegments == null)
                WallSegments = new List<agaDataGridCheckBox>();

            agaDataGridCheckBox tmp = new agaDataGridCheckBox(Name, mlCode, Checked);
            WallSegments.Add(tmp);
        }

        public void AddGroupingField(string Name, string mlCode, bool Checked)
        {
            if (GroupingFields == null)
                GroupingFields = new List<agaDataGridCheckBox>();

            agaDataGridCheckBox tmp = new agaDataGridCheckBox(Name, mlCode, Checked);
            GroupingFields.Add(tmp);
        }

        public void AddProperty(string Name, string mlCode, bool Checked)
        {
            if (Properties == null)
                Properties = new List<agaDataGridCheckBox>();

            agaDataGridCheckBox tmp = new agaDataGridCheckBox(Name, mlCode, Checked);
            Properties.Add(tmp);
        }
        /// <summary>
        /// Returns the Checked flag of the first entry whose Name is equal by case-sensitive
        /// comparison; it returns false when the list is null or nothing matches.
        /// </summary>
        public bool IsGroupingFieldChecked(string Name)
        {
            if (GroupingFields != null)
            {
                foreach (agaDataGridCheckBox item in GroupingFields)
                {
                    if (item.Name == Name)
                        return item.Checked;
                }
            }
            return false;
        }

        /// <summary>
        /// Only Rooms and WallSegments entries are applied, and a Name with no matching column is
        /// skipped. For a name present in both lists, the WallSegments pass runs last and wins.
        /// </summary>
        public void SetDatagrid(ref DataGridView oDataGridView)
        {
            foreach (agaDataGridCheckBox item in Rooms)
            {
                if (oDataGridView.Columns.Contains(item.Name))
                {
                    oDataGridView.Columns[item.Name].Visible = item.Checked;
                    oDataGridView.Columns[item.Name].HeaderText = Localization.GetString(item.mlCode);
                }
            }
            foreach (agaDataGridCheckBox item in WallSegments)
            {
                if (oDataGridView.Columns.Contains(item.Name))
                {
                    oDataGridView.Columns[item.Name].Visible = item.Checked;
                    oDataGridView.Columns[item.Name].HeaderText = Localization.GetString(item.mlCode);
                }
            }
        }

        /// <summary>
        /// Controls.Find with true also searches nested containers. A control is updated only when
        /// exactly one control has the name and it is a CheckBox, so zero or duplicate matches are
        /// ignored.
        /// </summary>
        public void SetCheckBoxes(System.Windows.Forms.Form oForm,string groupingFieldsPrefix) 
        {
            foreach (agaDataGridCheckBox item in Rooms)
            {
                Control[] ctx= oForm.Controls.Find(item.Name,true);
              if (ctx != null && ctx.Length==1 && ctx[0] is CheckBox)
              {
                  CheckBox cb = ctx[0] as CheckBox;
                  cb.Checked = item.Checked;
                  cb.Text = Localization.GetString(item.mlCode);
              }
            }
            foreach (agaDataGridCheckBox item in WallSegments)
            {
                Control[] ctx = oForm.Controls.Find(item.Name, true);
                if (ctx != null && ctx.Length == 1 && ctx[0] is CheckBox)
                {
                    CheckBox cb = ctx[0] as CheckBox;
                    cb.Checked = item.Checked;
                    cb.Text = Localization.GetString(item.mlCode);
                }
            }
            foreach (agaDataGridCheckBox item in GroupingFields)
            {
                // Grouping check boxes are looked up with the prefix: prefix "grp" and Name
                // "RoomLevel" find "grpRoomLevel". This keeps them apart from the Rooms check box
                // also named RoomLevel.
                Control[] ctx = oForm.Controls.Find(groupingFieldsPrefix + item.Name, true);
                if (ctx != null && ctx.Length == 1 && ctx[0] is CheckBox)
                {
                    CheckBox cb = ctx[0] as CheckBox;
                    cb.Checked = item.Checked;
                    cb.Text = Localization.GetString(item.mlCode);
                }
            }
            foreach (agaDataGridCheckBox item in Properties)
            {
                Control[] ctx = oForm.Controls.Find(item.Name,true);
                if (ctx != null && ctx.Length == 1 && ctx[0] is CheckBox)
                {
                    CheckBox cb = ctx[0] as CheckBox;
                    cb.Checked = item.Checked;
                    cb.Text = Localization.GetString(item.mlCode);
                }
            }
        }

        public void Serialize()
        {
            ApplicationData.SerializeXml(this, "_RoomData.xml");
        }
        public void Serialize(string fileName)
        {
            ApplicationData.SerializeXml(this, fileName);
        }

        /// <summary>
        /// Joins checked names with commas and then drops the leading comma. For example, RoomLevel
        /// and RoomName checked give ",RoomLevel,RoomName", then "RoomLevel,RoomName"; nothing
        /// checked gives an empty string.
        /// </summary>
        public string GetGroupingFieldsSortString()
        {
            string sort = "";
            foreach (agaDataGridCheckBox item in GroupingFields)
            {
                if (item.Checked)
                {
                    sort += "," + item.Name;
                }
            }
            if (!string.IsNullOrEmpty(sort))
                sort = sort.Substring(1);
            return sort;
        }
        /// <summary>
        /// Builds a filter that matches rows sharing dr's values in every checked grouping column,
        /// so dr must contain each checked name. For example, RoomLevel "L1" and a null RoomName
        /// give "[RoomLevel] = 'L1' AND [RoomName] is NULL ".
        /// </summary>
        public string GetRowFilter(System.Data.DataRow dr)
        {
            string filter = "";
            foreach (agaDataGridCheckBox item in GroupingFields)
            {
                if (item.Checked)
                {
                    if (dr[item.Name] is System.DBNull)
                    {
                        filter += " AND [" + item.Name + "] is NULL ";
                    }
                    else
                    {
                        filter += " AND [" + item.Name + "] = '" + Utilities.DataSetUtilities.SqlEncode(dr[item.Name].ToString()) + "'";
                    }
                }
            }
            // Every fragment starts with the five characters " AND ", so Substring(5) strips only
            // the first connector.
            if (!string.IsNullOrEmpty(filter) && filter.Length > 4)
                filter = filter.Substring(5);
            return filter;
        }
        /// <summary>
        /// Adds the checked names to the caller's list in place, after any names it already holds;
        /// a null argument starts from an empty list.
        /// </summary>
        public string[] GetGroupingFieldsNames(List<string> listOfStrings)
        {
            if (listOfStrings == null)
                listOfStrings = new List<string>();
            foreach (agaDataGridCheckBox item in GroupingFields)
            {
                if (item.Checked)
                {
                    listOfStrings.Add(item.Name);
                }
            }
            string [] namesArray = listOfStrings.ToArray();
            return namesArray;
        }
        public bool GetPropertyValue(string propertyName)
        {
            if (Properties != null)
            {
                foreach (agaDataGridCheckBox item in Properties)
                {
                    if (item.Name == propertyName)
                        return item.Checked;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true only for a non-empty selection whose elements are all Rooms in the active
        /// UI document. The first element from another document, or without a category, returns
        /// false at once. An empty list also gives false, because elementsNr stays 0.
        /// </summary>
        public static bool SetShowRoomDataMenu(System.Collections.Generic.List<Autodesk.Revit.DB.Element> elements, Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            int elementsNr = 0;
            foreach (Autodesk.Revit.DB.Element item in elements)
            {
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, item.Document))
                    return false;

                if (item.Category == null)
                    return false;

                if (item.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Rooms)
                    elementsNr++;
            }
            if (elementsNr == elements.Count && elementsNr != 0)
                return true;
            return false;
        }
    }
}
