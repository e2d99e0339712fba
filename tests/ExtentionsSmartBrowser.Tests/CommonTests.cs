/*
 * Runs the add-in's common features through a test host and its forms, then checks the project or
 * the files they write. Revit-based tests open a project with Host.Open, while the rule parameter
 * tests build sets in memory with NewSet. Each dialog is answered through Ui.Answer or
 * Ui.AnswerClosingMessages: the first lambda acts on the form and the second is the action that
 * opens it. Project changes run inside a document transaction. That transaction is committed when
 * later code must see the change and rolled back when the test only reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations.RuleParameters;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Xunit;

namespace ExtentionsSmartBrowser.Tests
{
    public class CommonTests
    {
        [Fact]
        public void SchemaManagerErasesTheSelectedSchemaWithItsEntities()
        {
            var host = Host.Open();
            using (var t = host.Document.Transaction())
            {
                new RvtPersistence().Init(host.Document);
                t.Commit();
            }
            // The schema is looked up by name among all schemas only after Init's transaction is
            // committed, which gives the test its GUID; First throws if no schema of that name
            // exists.
            Schema schema = Schema.ListSchemas().First(s => s.SchemaName == MySchema.RvtPersistenceSchemaData.SchemaName);
            // Precondition: project information already holds a valid entity of the schema, so the
            // erase below has data to remove.
            Assert.True(host.Document.ProjectInformation.GetEntity(schema).IsValid());
            string message;
            Ui.Answer(f =>
            {
                var form = (FormShowData)f;
                foreach (DataGridViewRow row in form.dataGrid.Rows)
                {
                    // Only the row whose GUID cell equals the schema's GUID ends up selected, and
                    // every other row is deselected, so the delete can touch only this schema.
                    row.Selected = (Guid)row.Cells["GUID"].Value == schema.GUID;
                }
                // The delete is reached through the grid's context menu item miDeleteSchemas, as a
                // user would reach it; the form is then closed so that host.Press can return.
                Ui.OpenContextMenu(form.dataGrid).Items["miDeleteSchemas"].PerformClick();
                form.Close();
            }, () => host.Press("ManageSchemas", out message));
            // A null Lookup shows that the schema itself is gone from the session, not just its
            // data.
            Assert.Null(Schema.Lookup(schema.GUID));
            // The saved copy's text holds no Entity element for that GUID, which shows the
            // entities on project information went with the schema.
            Assert.DoesNotContain("<Entity schema=\"" + schema.GUID, File.ReadAllText(SaveToTemp(host.Document)));
        }

        /// <summary>
        /// Gets a unique path from GetTempFileName, saves the document there and returns that path,
        /// so the file can be read as text or reopened with host.Open.
        /// </summary>
        private static string SaveToTemp(Document document)
        {
            string path = Path.GetTempFileName();
            document.SaveAs(path);
            return path;
        }

        /// <summary>
        /// Builds a set named Spacing with one parameter, Distance, typed as double and holding
        /// 1200; the tests expect 1200 wherever a value was not edited.
        /// </summary>
        private static RuleParameterSet NewSet(string serializationName)
        {
            var set = new RuleParameterSet { Name = "Spacing", SerializationName = serializationName };
            var p = new RuleParameter { Name = "Distance", Caption = "Distance", ValueString = "1200" };
            p.SetDataType(typeof(double));
            set.RuleParameters = new List<RuleParameter> { p };
            return set;
        }

        [Fact]
        public void RuleParametersDialogWritesTheEditedValueIntoTheSetAndItsFile()
        {
            // The set has a serialization name, so the dialog is expected to write it to the file
            // of that name as well as to the object.
            RuleParameterSet set = NewSet("TestRuleParameters");
            Ui.Answer(f =>
            {
                var grid = f.Find<DataGridView>("dgData");
                // The edit is typed as the string "1500" into the Value cell of the first row, and
                // the OK button then accepts it.
                grid.Rows[0].Cells["Value"].Value = "1500";
                f.Find<Button>("buttonOK").PerformClick();
            }, () => new FormRuleParameters(set, "Spacing", true).ShowDialog());
            Assert.Equal(1500, set.GetValueDouble("Distance", 0));
            // Init reads the set back from its file, which proves that OK also serialized the set
            // and did not only change it in memory.
            Assert.Equal(1500, RuleParameterSet.Init("TestRuleParameters").GetValueDouble("Distance", 0));
        }

        [Fact]
        public void RuleParameterSetSetDialogWritesBackEachPanel()
        {
            // Both sets come from NewSet as Spacing with Distance 1200 and no serialization name;
            // the second is renamed Offsets so each can be found by name.
            var sets = new RuleParameterSetSet { Name = "TestSets", Items = new List<RuleParameterSet> { NewSet(null), NewSet(null) } };
            sets.Items[1].Name = "Offsets";
            Ui.Answer(f =>
            {
                // ruleParameterSetControl1 shows Items[1] (Offsets), so the edit to 300 must land
                // there while Spacing keeps 1200.
                var grid = f.Find<RuleParameterSetControl>("ruleParameterSetControl1").dataGrid;
                grid.Rows[0].Cells["Value"].Value = "300";
                f.Find<Button>("buttonOK").PerformClick();
            }, () => new FormRuleParameterSetSet("Sets", sets).ShowDialog());
            Assert.Equal(1200, sets.GetRuleParameterSet("Spacing").GetValueDouble("Distance", 0));
            Assert.Equal(300, sets.GetRuleParameterSet("Offsets").GetValueDouble("Distance", 0));
            // Serialize writes TestSets.xml; reading it back must give the edited text "300" for
            // Offsets.
            sets.Serialize("TestSets");
            var read = (RuleParameterSetSet)ApplicationData.DeserializeXml(typeof(RuleParameterSetSet), "TestSets.xml");
            Assert.Equal("300", read.GetRuleParameterSet("Offsets").GetRuleParameter("Distance").ValueString);
        }

        [Fact]
        public void RuleParameterSetSetDialogWithMoreSetsThanPanelsWritesBackTheShownOnes()
        {
            var sets = new RuleParameterSetSet { Name = "TestSets", Items = new List<RuleParameterSet> { NewSet(null), NewSet(null), NewSet(null), NewSet(null) } };
            // The four sets are named Set0 to Set3, so a set's name gives its index in Items.
            for (int i = 0; i < sets.Items.Count; i++) sets.Items[i].Name = "Set" + i;
            Ui.Answer(f =>
            {
                // ruleParameterSetControl2 shows Items[2], so only Set2 should change.
                f.Find<RuleParameterSetControl>("ruleParameterSetControl2").dataGrid.Rows[0].Cells["Value"].Value = "300";
                f.Find<Button>("buttonOK").PerformClick();
            }, () => Assert.Equal(DialogResult.OK, new FormRuleParameterSetSet("Sets", sets).ShowDialog()));
            Assert.Equal(300, sets.GetRuleParameterSet("Set2").GetValueDouble("Distance", 0));
            // The designer has three panels: the fourth set is not shown and keeps its value.
            Assert.Equal(1200, sets.GetRuleParameterSet("Set3").GetValueDouble("Distance", 0));
        }

        [Fact]
        public void ParameterToolTipsAreKeptInTheProject()
        {
            var host = Host.Open();
            using (var t = host.Document.Transaction())
            {
                // Init takes only the command data here; the tooltip is keyed by parameter name
                // and category name, and Serialize stores it before the commit.
                var manager = ParameterDataManager.Init(host.CommandData);
                manager.UpdateParameterToolTip("Mark", "The mark", "OST_Walls");
                manager.Serialize();
                t.Commit();
            }
            // The saved copy is reopened, so the tooltip can only come from the stored data and
            // not from the earlier manager.
            host.Open(SaveToTemp(host.Document));
            using (var t = host.Document.Transaction())
            {
                // The category map is keyed by the integer of OST_Walls, with a null Category
                // value.
                var manager = ParameterDataManager.Init(host.CommandData, new Dictionary<int, Category> { { (int)BuiltInCategory.OST_Walls, null } });
                Assert.Equal("The mark", manager.GetToolTip("Mark", "OST_Walls"));
                var grid = new DataGridView();
                grid.Columns.Add("Mark", "Mark");
                // SetToolTips copies the stored tooltip onto the grid column whose name is the
                // parameter name.
                manager.SetToolTips(ref grid);
                Assert.Equal("The mark", grid.Columns["Mark"].ToolTipText);
                // Rolling back leaves the reopened copy unchanged, because the test only reads.
                t.RollBack();
            }
        }

        [Fact]
        public void ParameterToolTipUpdateRemovesEveryDuplicate()
        {
            var host = Host.Open();
            using (var t = host.Document.Transaction())
            {
                // The data set is built in the same shape as the stored tooltip data: a
                // ToolTipsData table with Name, ToolTip and Category columns, holding three rows
                // for the same parameter and category.
                var data = new System.Data.DataSet("Data");
                var table = data.Tables.Add("ToolTipsData");
                table.Columns.Add("Name");
                table.Columns.Add("ToolTip");
                table.Columns.Add("Category");
                table.CaseSensitive = true;
                for (int i = 0; i < 3; i++) table.Rows.Add("Mark", "old " + i, "OST_Walls");
                // Init runs before the schema lookup, which needs a schema of that name to exist
                // or First throws.
                var manager = ParameterDataManager.Init(host.CommandData);
                Schema schema = Schema.ListSchemas().First(s => s.SchemaName == MySchema.ParameterDataManagerSchemaData.SchemaName);
                var entity = new Entity(schema);
                // The data set is written as XML into the field named like the schema and set on
                // project information, so the next Init loads all three duplicates.
                entity.Set(schema.GetField(MySchema.ParameterDataManagerSchemaData.SchemaName), Serializer.SerializeXml(data));
                host.Document.ProjectInformation.SetEntity(entity);
                manager = ParameterDataManager.Init(host.CommandData);
                manager.UpdateParameterToolTip("Mark", "new", "OST_Walls");
                // The first update removes every duplicate row and leaves no tooltip at all for
                // Mark on walls.
                Assert.Null(manager.GetToolTip("Mark", "OST_Walls"));
                manager.UpdateParameterToolTip("Mark", "new", "OST_Walls");
                // The second update, now without duplicates, stores the new text.
                Assert.Equal("new", manager.GetToolTip("Mark", "OST_Walls"));
                t.RollBack();
            }
        }

        [Fact]
        public void DuplicateWithDetailingAsksForTheCountWhenRevitHasTheShortcut()
        {
            var host = Host.Open();
            // The shortcut file goes into a per-version folder under Host.AppData, named by the
            // application's VersionName.
            string folder = Path.Combine(Host.AppData, "Autodesk", "Revit", host.Document.Application.VersionName);
            Directory.CreateDirectory(folder);
            // With this file in place, the command is expected to show exactly one prompt.
            File.WriteAllText(Path.Combine(folder, "KeyboardShortcuts.xml"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Shortcuts>\n  <ShortcutItem CommandName=\"Duplicate with Detailing\" CommandId=\"ID_DUPLICATE_WITH_DETAILING\" Shortcuts=\"DD\" />\n</Shortcuts>");
            var asked = new List<string>();
            string message;
            var messages = Ui.AnswerClosingMessages(f =>
            {
                asked.Add(f.Text);
                // "0" is typed into tbValue and accepted through the form's AcceptButton.
                f.Find<TextBox>("tbValue").Text = "0";
                f.AcceptButton.PerformClick();
            }, () => host.Press("DuplicateWithDetailing", out message));
            // Exactly one prompt is shown, captioned with the localization key, and no message
            // box.
            Assert.Equal(new[] { "globalCaptionDuplicateWithDetailing" }, asked);
            Assert.Empty(messages);

            // Without the shortcut file no prompt appears, and one message box is shown and closed
            // instead.
            File.Delete(Path.Combine(folder, "KeyboardShortcuts.xml"));
            asked.Clear();
            messages = Ui.AnswerClosingMessages(f => asked.Add(f.Text), () => host.Press("DuplicateWithDetailing", out message));
            Assert.Empty(asked);
            Assert.Single(messages);
        }
    }
}
