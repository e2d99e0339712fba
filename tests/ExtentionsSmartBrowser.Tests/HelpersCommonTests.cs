/*
 * Xunit checks that pin down shared helpers: the number-box check and read-only toggle, lookup of
 * parameter info by name, the component-name setting, string storage entities and old-schema
 * cleanup, form-configuration round trips, data-set relations and row copying, debug helpers, the
 * global-error check, room grouping filters, and curve geometry. Each test builds its own controls
 * or tables, or opens the example model through Host. The storage test commits its changes and
 * then checks the model that Host.Saved reopens. The component-name test restores the setting in a
 * finally block, so later tests see the default.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Microsoft.VisualBasic;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.RoomData.HellperClasses;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Xunit;
using static ExtentionsSmartBrowser.Tests.Host;

namespace ExtentionsSmartBrowser.Tests
{
    /// <summary>The rules of the common helpers that no job calls: number boxes, settings, tables, storage, diagnostics.</summary>
    public class HelpersCommonTests
    {
        /// <summary>
        /// The comma value is read as 9.996 and rounds to 10.00 at two decimals, so it passes the
        /// 0..10 range and is written back rounded. "10.01" stays above 10 after rounding and
        /// fails.
        /// </summary>
        [Fact]
        public void CheckNumberRoundsBeforeTheRangeTestAndColoursTheBox()
        {
            var form = new Form { Name = "HelpersForm" };
            var box = new TextBox { Name = "HelpersBox", Text = "9,996" };
            form.Controls.Add(box);
            // While the box is read-only, a failed check colours it LightCoral. With
            // TriState.False, unparsable text leaves it the plain Control colour instead.
            MyGUI.ReadOnlyField(ref box, true);
            Assert.True(box.ReadOnly);
            Assert.True(MyGUI.CheckNumber(ref box, 0, 10, TriState.UseDefault, 2));
            Assert.Equal(10.0, Convert.ToDouble(box.Text));
            box.Text = "10.01";
            Assert.False(MyGUI.CheckNumber(ref box, 0, 10, TriState.UseDefault, 2));
            Assert.Equal(System.Drawing.Color.LightCoral, box.BackColor);
            box.Text = "abc";
            Assert.False(MyGUI.CheckNumber(ref box, 0, 10, TriState.False, 2));
            Assert.Equal(System.Drawing.SystemColors.Control, box.BackColor);

            // Once the box is editable again, bad text turns it Red and a valid value restores the
            // Window colour.
            MyGUI.ReadOnlyField(ref box, false);
            Assert.False(box.ReadOnly);
            box.Text = "x";
            Assert.False(MyGUI.CheckNumber(ref box, 0, 10, TriState.UseDefault, 0));
            Assert.Equal(System.Drawing.Color.Red, box.BackColor);
            box.Text = "12";
            // With TriState.True an out-of-range value shows a message. Exactly one message is
            // collected while the check runs, and it holds "Wrong value".
            List<string> messages = Ui.AnswerClosingMessages(f => { }, () => Assert.False(MyGUI.CheckNumber(ref box, 0, 10, TriState.True, 0)));
            Assert.Contains("Wrong value", Assert.Single(messages));
            box.Text = "5";
            Assert.True(MyGUI.CheckNumber(ref box, 0, 10, TriState.UseDefault, 0));
            Assert.Equal(System.Drawing.SystemColors.Window, box.BackColor);
        }

        /// <summary>
        /// GetFromList returns the first entry whose name is exactly equal, so the later duplicate
        /// "Mark" is never returned. The lowercase "mark" finds nothing, and a null list gives null
        /// rather than an exception.
        /// </summary>
        [Fact]
        public void ParameterInfoIsFoundByItsExactName()
        {
            var list = new List<ParameterInfo> { new ParameterInfo("Mark", StorageType.String), new ParameterInfo("Width", true, "Dimensions"), new ParameterInfo("Mark", false, "Other") };
            Assert.Same(list[0], ParameterInfo.GetFromList(list, "Mark"));
            Assert.Same(list[1], ParameterInfo.GetFromList(list, "Width"));
            Assert.Null(ParameterInfo.GetFromList(list, "mark"));
            Assert.Null(ParameterInfo.GetFromList(null, "Mark"));
        }

        /// <summary>
        /// The name set is read back unchanged, and setting null makes the getter fall back to
        /// "tools4revit". Because the setting outlives this test, the finally block resets it even
        /// when an assert fails.
        /// </summary>
        [Fact]
        public void ComponentNameIsReadBackUntilItIsCleared()
        {
            try
            {
                ConfigAppDomain.SetComponentName("Helpers Suite");
                Assert.Equal("Helpers Suite", ConfigAppDomain.GetComponentName());
            }
            finally
            {
                ConfigAppDomain.SetComponentName(null);
            }
            Assert.Equal("tools4revit", ConfigAppDomain.GetComponentName());
        }

        [Fact]
        public void StringEntitiesReplaceEachOtherAndTheOldSchemasAreErased()
        {
            Document doc = Host.Open().Document;
            // ProceedOldSchemas removes the schema of this guid but not the kept one, as the
            // checks on the saved model show.
            Guid old = new Guid("d8606e35-d975-41b4-b394-5f9717b4980d");
            const string kept = "0f3f7a52-6f0b-4a53-9c1e-93a0c5d1e3b7";
            using (Transaction t = doc.Transaction())
            {
                MySchema.SetStringSchemaEntity(E(doc, 30), "first", "HelpersOld", old.ToString(), "Data");
                // A second write on element 30 under the same schema guid replaces the first
                // value, so the lookup gives "second".
                MySchema.SetStringSchemaEntity(E(doc, 30), "second", "HelpersOld", old.ToString(), "Data");
                MySchema.SetStringSchemaEntity(E(doc, 50), "door", "HelpersKept", kept, "Data");
                t.Commit();
            }
            Assert.Equal("second", MySchema.GetEntityValueString(Schema.Lookup(old), E(doc, 30), "Data"));
            using (Transaction t = doc.Transaction())
            {
                // This runs inside a committed transaction, because erasing a schema changes the
                // model.
                MySchema.ProceedOldSchemas(doc);
                t.Commit();
            }
            // Reopening the saved model would register the old schema again if the wall still held its entity.
            Document saved = Host.Saved();
            Assert.Null(Schema.Lookup(old));
            Assert.Equal("door", MySchema.GetEntityValueString(Schema.Lookup(new Guid(kept)), E(saved, 50), "Data"));
        }

        [Fact]
        public void FormConfigurationFillsAndReadsBackTheListedControls()
        {
            var combo = new ComboBox();
            combo.Items.AddRange(new object[] { "A", "B" });
            var controls = new Dictionary<string, Control> { { "Name", new TextBox() }, { "Flag", new CheckBox() }, { "Option", new RadioButton() }, { "Kind", combo } };
            // Text boxes take the text, check boxes take the string "True", radio buttons take the
            // boolean, and combo boxes select the matching item. The "Other" key has no control
            // and is skipped without error.
            FormConfiguration.SetControlValues(new Dictionary<string, object> { { "Name", "x" }, { "Flag", "True" }, { "Option", true }, { "Kind", "B" }, { "Other", 1 } }, controls);
            Assert.True(((CheckBox)controls["Flag"]).Checked);
            controls["Name"].Text = "y";
            var config = new Dictionary<string, object> { { "Other", 1 }, { "Name", "x" } };
            // The dictionary passed by ref is updated in place. "Other" keeps 1, "Name" is
            // overwritten with the control's current "y", and Flag, Option and Kind are added as
            // true, true and "B".
            FormConfiguration.GetControlValues(ref config, controls);
            Assert.Equal(new object[] { 1, "y", true, true, "B" }, new[] { "Other", "Name", "Flag", "Option", "Kind" }.Select(k => config[k]));
            // A Label is not a control type the setter handles, so it throws
            // NotSupportedException.
            Assert.Throws<NotSupportedException>(() => FormConfiguration.SetControlValues(config, new Dictionary<string, Control> { { "Name", new Label() } }));
        }

        [Fact]
        public void RelationsTieChildRowsAndDoubleRowsAreCopiedByKey()
        {
            var data = new DataSet();
            DataTable rooms = data.Tables.Add("Rooms");
            rooms.Columns.Add("Id", typeof(int));
            rooms.Columns.Add("Area", typeof(double));
            rooms.Rows.Add(1, 12.3456);
            rooms.Rows.Add(2, 7.0);
            DataTable spaces = data.Tables.Add("Spaces");
            spaces.Columns.Add("RoomId", typeof(int));
            spaces.Rows.Add(1);
            spaces.Rows.Add(1);
            // The relation joins Rooms.Id to Spaces.RoomId. Both space rows point at room 1, so
            // that room has 2 child rows. The relation's constraint rejects a space whose RoomId 3
            // has no room.
            DataSetUtilities.AddRelation(ref data, "RoomSpaces", "Rooms", "Id", "Spaces", "RoomId");
            Assert.Equal(2, rooms.Rows[0].GetChildRows("RoomSpaces").Length);
            Assert.Throws<InvalidConstraintException>(() => spaces.Rows.Add(3));

            DataTable areas = new DataTable();
            areas.Columns.Add("Id", typeof(int));
            areas.Columns.Add("Area", typeof(double));
            areas.Columns.Add("Raw", typeof(double));
            areas.Rows.Add(1, 0.0, 0.0);
            areas.Rows.Add(1, 0.0, 0.0);
            areas.Rows.Add(3, 5.0, 5.0);
            // Only Id 3 is visible through this filter, yet the rows with Id 1 are still updated,
            // and the filter is cleared afterwards.
            areas.DefaultView.RowFilter = "Id = 3";
            // Each areas row takes the Area of the room with the same Id, written into the named
            // target column and rounded to the given decimals. For example, 12.3456 becomes 12.35
            // at 2, and -1 copies it unrounded. Both duplicate Id 1 rows are filled, while Id 3
            // has no room and keeps 5.0.
            DataSetUtilities.UpdateAllDoubleRows(ref rooms, ref areas, "Id", "Area", "Area", 2);
            DataSetUtilities.UpdateAllDoubleRows(ref rooms, ref areas, "Id", "Area", "Raw", -1);
            Assert.Equal(new object[] { 12.35, 12.35, 5.0 }, areas.Rows.Cast<DataRow>().Select(r => r["Area"]));
            Assert.Equal(new object[] { 12.3456, 12.3456, 5.0 }, areas.Rows.Cast<DataRow>().Select(r => r["Raw"]));
            Assert.Equal("", areas.DefaultView.RowFilter);
        }

        [Fact]
        public void DebugListsIdsAndMeasuresTheProcess()
        {
            Document doc = Host.Open().Document;
            // Each id is followed by ", ", so the text ends with a separator, and a null list
            // gives an empty string.
            Assert.Equal("30, 50, ", DebugUtilities.GetElementListIds(new List<Element> { E(doc, 30), E(doc, 50) }));
            Assert.Equal("", DebugUtilities.GetElementListIds(null));
            Assert.True(DebugUtilities.GetCurrentProcessPrivateMemorySize64() > 0);
        }

        [Fact]
        public void GlobalErrorsFollowTheTestWriteAndTheLastSerializationError()
        {
            // HaveGlobalErrors reports false while the "_TestSerialization" path can be written. A
            // directory occupying that path makes it report true.
            string probe = ApplicationData.GetFilePath("_TestSerialization");
            Assert.False(GlobalErrorHandler.HaveGlobalErrors());
            Assert.False(File.Exists(probe));
            Directory.CreateDirectory(probe);
            try
            {
                Assert.True(GlobalErrorHandler.HaveGlobalErrors());
            }
            finally
            {
                Directory.Delete(probe);
            }
            // After SetLastSerializationError the check stays true even though the directory is
            // gone.
            GlobalErrorHandler.SetLastSerializationError();
            Assert.True(GlobalErrorHandler.HaveGlobalErrors());
        }

        [Fact]
        public void RoomsDataGroupingRulesUseOnlyTheCheckedFields()
        {
            var data = new RoomsData(true);
            data.AddGroupingField("Level", "globalCaptionLevel", true);
            data.AddGroupingField("Name", "globalCaptionName", false);
            data.AddGroupingField("Number", "globalCaptionNumber", true);
            Assert.True(data.IsGroupingFieldChecked("Level"));
            Assert.False(data.IsGroupingFieldChecked("Name"));
            Assert.False(data.IsGroupingFieldChecked("Area"));

            var list = new List<string> { "First" };
            // Checked field names are appended after the list's existing entries, in the order the
            // fields were added. The unchecked "Name" is left out.
            Assert.Equal(new[] { "First", "Level", "Number" }, data.GetGroupingFieldsNames(list));

            var table = new DataTable();
            table.Columns.Add("Level");
            table.Columns.Add("Name");
            table.Columns.Add("Number");
            table.Rows.Add("L'1", "Office", null);
            // The filter joins equalities over checked fields only. The quote in L'1 is doubled,
            // and the null Number becomes "is NULL".
            string filter = data.GetRowFilter(table.Rows[0]);
            Assert.Equal("[Level] = 'L''1' AND [Number] is NULL ", filter);
            table.Rows.Add("L'1", "Hall", null);
            table.Rows.Add("L'1", "Store", "7");
            // Office and Hall differ only in the unchecked Name, so both match. Store has Number 7
            // and does not.
            Assert.Equal(2, table.Select(filter).Length);

            // Check boxes are found anywhere in the form, grouping ones under their prefix.
            var form = new Form();
            var panel = new Panel();
            var level = new CheckBox { Name = "cbLevel" };
            var name = new CheckBox { Name = "cbName", Checked = true };
            panel.Controls.Add(level);
            form.Controls.Add(panel);
            form.Controls.Add(name);
            // Each check box named prefix plus field name takes that field's checked state.
            // cbLevel inside the panel becomes checked, and cbName is cleared because Name is
            // unchecked.
            data.SetCheckBoxes(form, "cb");
            Assert.True(level.Checked);
            Assert.False(name.Checked);
        }

        [Fact]
        public void LineVectorIsTheUnitDirectionAndNoneForAnArc()
        {
            var geometry = new ManageElementGeometry();
            Line line = Line.CreateBound(new XYZ(0, 0, 0), new XYZ(0, 4, 0));
            // The line from (0,0,0) to (0,4,0) gives the unit direction (0,1,0), and its middle
            // point is (0,2,0).
            Assert.True(geometry.GetVectorOfLine(line).IsAlmostEqualTo(new XYZ(0, 1, 0)));
            Assert.True(geometry.GetMiddlePointOfCurve(line).IsAlmostEqualTo(new XYZ(0, 2, 0)));
            Arc arc = Arc.Create(new XYZ(1, 0, 0), new XYZ(-1, 0, 0), new XYZ(0, 1, 0));
            Assert.Null(geometry.GetVectorOfLine(arc));
            // The arc's middle point is on the curve at (0,1,0), not at the chord's midpoint
            // (0,0,0).
            Assert.True(geometry.GetMiddlePointOfCurve(arc).IsAlmostEqualTo(new XYZ(0, 1, 0)));
        }
    }
}
