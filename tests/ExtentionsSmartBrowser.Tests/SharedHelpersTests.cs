/*
 * Calls the add-in's shared helpers directly rather than through ribbon commands: element
 * parameter access on ElementInfoCS, settings files under ApplicationData, shared parameter files
 * and bindings, a tab-separated reader, registry settings, DataTable filters and
 * extensible-storage persistence. Tests that need a model take a fresh copy of the example with
 * Host.Open, change it inside a transaction from Host's Transaction extension, and check
 * persistent results after Host.Saved reads it back. The static import of Host lets E(doc, id)
 * fetch elements by integer id. File and registry tests write into per-run folders, the settings
 * folder set by Host and a registry store the registry test sets itself.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Persistence;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Xunit;
using static ExtentionsSmartBrowser.Tests.Host;

namespace ExtentionsSmartBrowser.Tests
{
    /// <summary>The rules and error paths of the shared helpers that have no job of their own.</summary>
    public class SharedHelpersTests
    {
        [Fact]
        public void ElementInfoFallsBackToTypesHostsAndBoundaries()
        {
            Document doc = Host.Open().Document;
            Element door = E(doc, 50);
            // 2.952755905511811 ft is 900 mm (0.9 / 0.3048), read from door 50 and later from its
            // type 41 by the same name.
            Assert.Equal(2.952755905511811, ElementInfoCS.GetParameterValueAsDoubleNotNullable(door, "Width"), 9);
            Assert.Equal(FamilyHostingBehavior.Wall, ElementInfoCS.GetFamilyHostingBehavior((FamilySymbol)E(doc, 41)));
            Assert.Equal(FamilyHostingBehavior.None, ElementInfoCS.GetFamilyHostingBehavior((FamilySymbol)E(doc, 47)));
            // Set calls need an open transaction; the rollback leaves the model unchanged for the
            // room and space checks below.
            using (Transaction t = doc.Transaction())
            {
                Assert.False(ElementInfoCS.SetParameterValue(E(doc, 60), "Area", 1.0));
                Assert.False(ElementInfoCS.SetParameterValue(door, "No Such Parameter", "x"));
                Assert.True(ElementInfoCS.SetParameterValue(door, "Mark", 7));
                Assert.Equal("7", ElementInfoCS.GetParameterValueString(door, "Mark"));
                // Setting the built-in width on the door instance must fail, and the check after
                // it confirms type 41 still has its 900 mm width.
                Assert.False(ElementInfoCS.SetParameterValue(door, BuiltInParameter.FAMILY_WIDTH_PARAM, 3));
                Assert.Equal(2.952755905511811, ElementInfoCS.GetParameterValueAsDoubleNotNullable(E(doc, 41), "Width"), 9);
                t.RollBack();
            }
            Element desk = E(doc, 54);
            // Desk 54 lies in space 1001 and room 1000, while window 51 has no space, so GetSpace
            // returns null for it.
            Assert.Equal(1001, ElementInfoCS.GetSpace((FamilyInstance)desk).Id.IntegerValue);
            Assert.Equal(1000, ElementInfoCS.GetRoom(desk, null).Id.IntegerValue);
            Assert.Null(ElementInfoCS.GetSpace((FamilyInstance)E(doc, 51)));
            Assert.Equal(2, ElementInfoCS.GetLevel(E(doc, 1002)).Id.IntegerValue);
        }

        [Fact]
        public void ApplicationDataDeletesRenamesAndSkipsUnreadableFiles()
        {
            string path = ApplicationData.GetFilePath("HelpersTest.xml");
            File.WriteAllText(path, "<not xml");
            // An unreadable file gives null and is kept by default; with the third argument true
            // it is deleted, and a later read of the missing file still gives null.
            Assert.Null(ApplicationData.DeserializeXml(typeof(KeyValue), "HelpersTest.xml"));
            Assert.True(File.Exists(path));
            Assert.Null(ApplicationData.DeserializeXml(typeof(KeyValue), "HelpersTest.xml", true));
            Assert.False(File.Exists(path));
            Assert.Null(ApplicationData.DeserializeXml(typeof(KeyValue), "HelpersTest.xml", true));

            ApplicationData.SerializeXml(new KeyValue("a", "1"), "HelpersTest.xml");
            File.WriteAllText(ApplicationData.GetFilePath("HelpersTest2.xml"), "old");
            // The rename replaces the existing target: after it the source is gone and the target
            // holds the serialized value, not "old".
            ApplicationData.RenameFile("HelpersTest.xml", "HelpersTest2.xml");
            Assert.False(File.Exists(path));
            Assert.Equal("1", ((KeyValue)ApplicationData.DeserializeXml(typeof(KeyValue), "HelpersTest2.xml")).Value);
            // With the Delete action the path is returned and the file already there is removed.
            Assert.Equal(ApplicationData.GetFilePath("HelpersTest2.xml"), ApplicationData.GetFileName("HelpersTest2.xml", ApplicationData.FileExistsAction.Delete));
            Assert.False(File.Exists(ApplicationData.GetFilePath("HelpersTest2.xml")));
        }

        /// <summary>
        /// Builds two definitions: Fire Rating T, visible and bound to the given categories in
        /// PG_DATA, and T4R Data, bound to walls only with the INVALID group and two false flags,
        /// one of which makes it invisible in the file as checked below.
        /// </summary>
        private static Dictionary<string, SharedParameters.Definition> Definitions(Document doc, params BuiltInCategory[] categories)
        {
            CategorySet set = new CategorySet();
            foreach (BuiltInCategory c in categories) set.Insert(doc.Settings.Categories.get_Item(c));
            var hidden = new CategorySet();
            hidden.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_Walls));
            return new Dictionary<string, SharedParameters.Definition>
            {
                { "Fire Rating T", new SharedParameters.Definition("Fire Rating T", ParameterType.Text, set, BuiltInParameterGroup.PG_DATA) },
                { "T4R Data", new SharedParameters.Definition("T4R Data", ParameterType.Text, hidden, BuiltInParameterGroup.INVALID, false, false) },
            };
        }

        [Fact]
        public void SharedParametersAreWrittenToTheFileBoundAndRecorded()
        {
            Document doc = Host.Open().Document;
            File.Delete(ApplicationData.GetFilePath("HelpersShared.txt"));
            // No transaction is open: the helper opens its own.
            SharedParameters.CreateSharedParametersNew(doc, "HelpersShared.txt", "Helpers", Definitions(doc, BuiltInCategory.OST_Walls, BuiltInCategory.OST_Doors), false, true);
            // CreatedParameters lists each created name followed by a newline, in dictionary
            // order.
            Assert.Equal("Fire Rating T\nT4R Data\n", SharedParameters.CreatedParameters);
            Assert.NotNull(E(doc, 30).get_Parameter("Fire Rating T"));
            Assert.NotNull(E(doc, 50).get_Parameter("Fire Rating T"));
            // Window 51 and the door's T4R Data stay unbound because the categories passed were
            // walls and doors for one and walls for the other.
            Assert.Null(E(doc, 51).get_Parameter("Fire Rating T"));
            Assert.Null(E(doc, 50).get_Parameter("T4R Data"));

            // Pointing the application at the written file lets the test read back the group and
            // each definition's visibility.
            doc.Application.SharedParametersFilename = ApplicationData.GetFilePath("HelpersShared.txt");
            DefinitionGroup group = doc.Application.OpenSharedParameterFile().Groups.get_Item("Helpers");
            Assert.False(((ExternalDefinition)group.Definitions.get_Item("T4R Data")).Visible);
            Assert.True(((ExternalDefinition)group.Definitions.get_Item("Fire Rating T")).Visible);

            // With windows in place of doors, Fire Rating T is reported in NotCreatedParameters
            // and T4R Data, whose walls binding is unchanged, in ExistingParametersList.
            SharedParameters.CheckSharedParameters(doc, "HelpersShared.txt", "Helpers", Definitions(doc, BuiltInCategory.OST_Walls, BuiltInCategory.OST_Windows), false, true);
            Assert.Equal(new[] { "Fire Rating T" }, SharedParameters.NotCreatedParameters);
            Assert.Equal(new[] { "T4R Data" }, SharedParameters.ExistingParametersList);
            // Creating again adds nothing new: both names land in ExistingParameters, yet window
            // 51 gains Fire Rating T while door 50 keeps it, so the binding is widened rather than
            // replaced.
            SharedParameters.CreateSharedParametersNew(doc, "HelpersShared.txt", "Helpers", Definitions(doc, BuiltInCategory.OST_Windows), false, true);
            Assert.Equal("", SharedParameters.CreatedParameters);
            Assert.Equal("Fire Rating T\nT4R Data\n", SharedParameters.ExistingParameters);

            Document saved = Host.Saved();
            Assert.NotNull(E(saved, 51).get_Parameter("Fire Rating T"));
            Assert.NotNull(E(saved, 50).get_Parameter("Fire Rating T"));
            CategorySet categories;
            Assert.NotNull(SharedParameters.GetParametersDefinition(saved.ParameterBindings, "T4R Data", out categories));
            Assert.Equal(1, categories.Size);
            // The file holds exactly two PARAM lines, so repeated calls wrote no duplicate
            // definitions.
            Assert.Equal(2, File.ReadAllText(ApplicationData.GetFilePath("HelpersShared.txt")).Split('\n').Count(l => l.StartsWith("PARAM\t")));
        }

        [Fact]
        public void CsvNeedsItsRequiredColumnsAndReadsTheTypesOfTheSecondRow()
        {
            string path = Path.GetTempFileName();
            // Row one names the columns and row two gives their types; "2,5" is read as 2.5,
            // quotes around A are dropped, and "x", an empty cell and "yes" give null for integer,
            // double and boolean.
            File.WriteAllText(path, "Name\tCount\tPrice\tOk\r\nstring\tinteger\tdouble\tboolean\r\n\"A\"\t3\t2,5\tTRUE\r\nB\tx\t\tyes\r\n\t1\t1\ttrue\r\n");
            List<Dictionary<string, object>> rows = MyCSV.ReadFile(path, new List<string> { "Name" });
            // Only two rows come back: the last row, whose Name is empty, is not returned.
            Assert.Equal(2, rows.Count);
            Assert.Equal(new object[] { "A", 3, 2.5, true }, rows[0].Values.ToArray());
            Assert.Equal(new object[] { "B", null, null, null }, rows[1].Values.ToArray());
            // A required column missing from the header, a repeated column name and a missing file
            // each make the reader return null.
            Assert.Null(MyCSV.ReadFile(path, new List<string> { "Code" }));
            File.WriteAllText(path, "Name\tName\r\nstring\tstring\r\n");
            Assert.Null(MyCSV.ReadFile(path));
            File.Delete(path);
            Assert.Null(MyCSV.ReadFile(path));
        }

        [Fact]
        public void RegistryConfigKeepsTypesAndFallsBackToDefaults()
        {
            // Mono keeps HKCU under $HOME/.mono/registry, the home read when the process started: the
            // test points its registry store at a folder of its own.
            string store = Path.Combine(Path.GetTempPath(), "esb-registry-" + Guid.NewGuid().ToString("N"));
            // Mono keeps the current user's registry path in the static user_store field of
            // KeyHandler; the test fails here on a runtime without that field.
            var field = typeof(Microsoft.Win32.Registry).Assembly.GetType("Microsoft.Win32.KeyHandler")
                ?.GetField("user_store", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            Assert.NotNull(field);
            field.SetValue(null, store);
            var defaults = new Dictionary<string, object> { { "Flag", false }, { "Count", 2 }, { "Name", "a" } };
            // With nothing saved, LoadConfig returns the defaults as given.
            Assert.Equal(defaults, RegistryConfig.LoadConfig("HelpersTest", defaults));
            RegistryConfig.SaveConfig("HelpersTest", new Dictionary<string, object> { { "Flag", true }, { "Count", 5 }, { "Name", "b" } });
            Dictionary<string, object> read = RegistryConfig.LoadConfig("HelpersTest", defaults);
            // The saved values come back with their bool, int and string types, not as strings.
            Assert.Equal(true, read["Flag"]);
            Assert.Equal(5, read["Count"]);
            Assert.Equal("b", read["Name"]);
            Assert.Equal("none", RegistryConfig.LoadLastValue("HelpersTest", "Last", "none"));
            RegistryConfig.SaveLastValue("HelpersTest", "Last", "x");
            Assert.Equal("x", RegistryConfig.LoadLastValue("HelpersTest", "Last", "none"));
            // The store folder exists only after a save, showing the writes went to the redirected
            // store.
            Assert.True(Directory.Exists(store));
        }

        [Fact]
        public void DataSetFiltersQuoteValuesAndMatchSingleRows()
        {
            DataTable table = new DataTable("T");
            table.Columns.Add("Name");
            table.Columns.Add("Value");
            table.Rows.Add("O'Neil", "1");
            table.Rows.Add("Twice", "2");
            table.Rows.Add("Twice", "3");
            // The apostrophe in O'Neil must be quoted for the filter to match; Twice matches two
            // rows, so the single-row lookup returns null while the view counts both.
            Assert.Equal("1", DataSetUtilities.GetValueObject(table, "Name", "O'Neil", "Value"));
            Assert.Null(DataSetUtilities.GetValueObject(table, "Name", "Twice", "Value"));
            Assert.Equal(2, DataSetUtilities.GetDataView(table, new[] { "Name" }, new[] { "Twice" }).Count);
            var tags = new List<BidBrowserTreeViewTag> { new BidBrowserTreeViewTag("Name", "Twice"), new BidBrowserTreeViewTag("Value", null) };
            // Tags come out in reverse order, and a null value becomes "is null" rather than an
            // equality; an empty list gives an empty filter.
            Assert.Equal("[Value] is null AND [Name]='Twice'", DataSetUtilities.GetString4RowFilter(tags));
            Assert.Equal("", DataSetUtilities.GetString4RowFilter(new List<BidBrowserTreeViewTag>()));
            // Only the lower-case name is reported missing, so the column comparison is
            // case-sensitive.
            Assert.Equal(new[] { "name" }, DataSetUtilities.GetMissingColumns(table, new List<string> { "Name", "name" }));
            DataTable other = table.Clone();
            Assert.True(DataSetUtilities.CheckDataTableStructure(table, other));
            other.CaseSensitive = true;
            // The clone matches, but changing only CaseSensitive makes the structures differ, so
            // table settings are compared as well as columns.
            Assert.False(DataSetUtilities.CheckDataTableStructure(table, other));
        }

        /// <summary>
        /// Exposes the protected InitData with its own schema name, GUID and field name so the test
        /// gets a separate store from RvtPersistence.
        /// </summary>
        private class TestPersistence : ProjectInfoPersistence
        {
            public void Init(Document document)
            {
                InitData(document, "HelpersTestPersistence", new Guid("5a0e1c6e-2f4b-4c41-9a53-0f5d1f0c1001"), "Data", "test");
            }
        }

        [Fact]
        public void PersistenceKeepsValuesThroughSaveAndReopen()
        {
            Document doc = Host.Open().Document;
            TestPersistence rows = new TestPersistence();
            using (Transaction t = doc.Transaction())
            {
                RvtPersistence keys = new RvtPersistence();
                keys.Init(doc);
                Assert.True(keys.SetValue("Standard", RvtPersistence.PersistenceTypes.KeyValue, "EN"));
                rows.Init(doc);
                // Rows are keyed by UniqueId; Serialize writes them into storage before the
                // commit, without which the reopened model would not hold them.
                rows.GetDataTableMain().Rows.Add(E(doc, 54).UniqueId, "desk");
                rows.GetDataTableMain().Rows.Add(E(doc, 50).UniqueId, "door");
                rows.Serialize();
                t.Commit();
            }
            doc = Host.Saved();
            using (Transaction t = doc.Transaction())
            {
                RvtPersistence keys = new RvtPersistence();
                keys.Init(doc);
                Assert.Equal("EN", keys.GetValue("Standard", RvtPersistence.PersistenceTypes.KeyValue));
                // Key lookup is case-sensitive: "standard" finds nothing.
                Assert.Null(keys.GetValue("standard", RvtPersistence.PersistenceTypes.KeyValue));
                rows = new TestPersistence();
                rows.Init(doc);
                Assert.Equal(2, rows.GetDataTableMain().Rows.Count);
                var deleted = new List<string>();
                // DeleteElement removes the desk and records its key in deleted;
                // RefreshSerialization then drops the matching row from storage.
                rows.DeleteElement(E(doc, 54), ref deleted);
                rows.RefreshSerialization(deleted);
                t.Commit();
            }
            Assert.Null(E(doc, 54));
            rows = new TestPersistence();
            rows.Init(Host.Saved());
            // A further save and reopen leaves only the door's row.
            Assert.Equal(new[] { "door" }, rows.GetDataTableMain().Rows.Cast<DataRow>().Select(r => (string)r["Value"]));
            // Schemas are kept per process: the ones made here are erased for the tests that follow.
            foreach (var schema in Autodesk.Revit.DB.ExtensibleStorage.Schema.ListSchemas().Where(s => s.SchemaName == MySchema.RvtPersistenceSchemaData.SchemaName || s.SchemaName == "HelpersTestPersistence").ToList())
            {
                // Erasing both schemas with their entities keeps later tests from meeting the ones
                // defined here.
                Autodesk.Revit.DB.ExtensibleStorage.Schema.EraseSchemaAndAllEntities(schema, true);
            }
        }
    }
}
