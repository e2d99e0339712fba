/*
 * Loads parameter definitions from an XML file found under a library folder and creates them in
 * the active Revit document as shared parameters bound to categories. CreateParameters runs three
 * stages in order: the XML definitions, then every normative file selected by the "SP_A_" prefix
 * through an auto-running creator form, then one temperature parameter on spaces and rooms.
 * CheckParameters compares the loaded definitions with the document's binding map and reports
 * missing or partly bound parameters in a DataTable. The folder fields and the document are shared
 * state set by the constructors, InitFolders and InitCommandData, so methods that touch _document
 * need the command-data constructor or a prior InitCommandData.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations.ParameterDefinitions
{
    #region Using directives
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader;
    using static PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReaderData;
    using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Normatives;
    using PelreLia.Revit.BID.ExtentionsSmartBrowser.Export;
    using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Ac.Gui.Forms;
    using Ac.Mui;
    using Microsoft.VisualBasic;

    #endregion

    public class ParameterDefinitions
    {
        /// <summary>
        /// Filled only by XML deserialization; it stays null on an instance made by the
        /// parameterless constructor, and GetParameter, ToDataTable and CheckParameters all read
        /// it.
        /// </summary>
        public List<ParameterDefinition> Parameters;

        #region Fields

        /// <summary>
        /// Name of the XML definitions file inside the library folder; combined into _normativePath
        /// by InitFolders.
        /// </summary>
        private string _builtInParametersFileName;

        /// <summary>
        /// Shared parameters file that CreateParameter and CreateParametersFromXml pass to
        /// SharedParameters.CreateSharedParametersNew.
        /// </summary>
        private String _fileName;
        private String _libraryLocation;
        /// <summary>
        /// Full path read by the private DeserializeXml.
        /// </summary>
        private String _normativePath;
        /// <summary>
        /// Group the shared parameters are written under; stays "Default" unless the four-string
        /// constructor supplies another name.
        /// </summary>
        private String _parametersGroup = "Default";

        private ExternalCommandData _commandData;

        /// <summary>
        /// Taken from the active UI document; CheckParameters, CreateParameter and
        /// CreateParametersSpecial read it without checking for null.
        /// </summary>
        private Document _document;

        #endregion

        #region Constructors

        /// <summary>
        /// Gives the private DeserializeXml an instance whose type it hands to the serializer; no
        /// folders or document are set.
        /// </summary>
        public ParameterDefinitions()
        {           
        }

        /// <summary>
        /// Sets folders and group but no document, so _document stays null until a method that
        /// calls InitCommandData runs.
        /// </summary>
        public ParameterDefinitions(String libraryLocation, String builtInParametersFileName, String sharedParametersFileName, String parametersGroup)
        {
            InitFolders(libraryLocation, builtInParametersFileName, sharedParametersFileName);
            this._parametersGroup = parametersGroup;
        }

        public ParameterDefinitions(ExternalCommandData commandData, String libraryLocation, String builtInParametersFileName, String sharedParametersFileName)
        {
            this._commandData = commandData;
            this._document = _commandData.Application.ActiveUIDocument.Document;

            this.InitFolders(libraryLocation, builtInParametersFileName, sharedParametersFileName);
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Reads the active document again on each call, so later work targets whichever document
        /// is active at that moment.
        /// </summary>
        private void InitCommandData(ExternalCommandData commandData)
        {
            this._commandData = commandData;
            this._document = _commandData.Application.ActiveUIDocument.Document;
        }
        /// <summary>
        /// Only stores names and builds the XML path; for libraryLocation "Lib" and
        /// builtInParametersFileName "defs.xml" the path becomes "Lib\defs.xml" on Windows. Nothing
        /// is read here.
        /// </summary>
        private void InitFolders(String libraryLocation, String builtInParametersFileName, String sharedParametersFileName)
        {
            this._builtInParametersFileName = builtInParametersFileName;
            this._fileName = sharedParametersFileName;
            this._libraryLocation = libraryLocation;
            this._normativePath = Path.Combine(this._libraryLocation, this._builtInParametersFileName);

        }
        public static ParameterDefinitions DeserializeXml(ExternalCommandData commandData, String libraryLocation, String builtInParametersFileName, String sharedParametersFileName)
        {
            ParameterDefinitions oParameterDefinitions = new ParameterDefinitions(commandData, libraryLocation, builtInParametersFileName, sharedParametersFileName);

            oParameterDefinitions.InitFolders(libraryLocation, builtInParametersFileName, sharedParametersFileName);
            oParameterDefinitions.InitCommandData(commandData);  
            
            // The private overload returns null when reading or parsing fails. The instance built
            // above is then returned, with folders and command data set but no Parameters.
            ParameterDefinitions xml = oParameterDefinitions.DeserializeXml();

            if (xml == null)
            {
                return oParameterDefinitions;
            }

            // The loaded instance is a fresh object from the serializer, so the paths and the
            // document are set on it again before it is handed back for creation or checks.
            xml.InitFolders(libraryLocation, builtInParametersFileName, sharedParametersFileName);
            xml.InitCommandData(commandData);
            return xml;
        }

        /// <summary>
        /// The order matters: XML and text-file parameters are created first, and the special stage
        /// then works on spaces and rooms only after those stages have regenerated the document.
        /// </summary>
        public void CreateParameters(ExternalCommandData commandData)
        {
            _document = commandData.Application.ActiveUIDocument.Document;

            CreateParametersFromXml(commandData);
            
            CreateParametersFromTxt(commandData, true);

            CreateParametersSpecial(BuiltInCategory.OST_MEPSpaces);
            CreateParametersSpecial(BuiltInCategory.OST_Rooms);            
        }
        /// <summary>
        /// Gives every element of the category a value for the temperature parameter, creating the
        /// parameter first if the elements lack it. Returns quietly when the collector yields null
        /// or no elements.
        /// </summary>
        private void CreateParametersSpecial(BuiltInCategory category)
        {
            List<Element> lEl = FilteredElementCollectorUtilities.GetElementsOfCategory(_document, category);

            if (lEl == null)
            {
                return;
            }

            if (lEl.Count == 0)
            {
                return;
            }

            

            bool ok = false;
            foreach (Element el in lEl)
            {
                Parameter oParameter = ElementInfoCS.GetParameter(el, EnergyParametersConstants.Teta_it_ParameterName);

                // The ok flag lets CreateParameter run at most once per call: the first element
                // without the parameter triggers creation and a re-read, and later elements never
                // create it again.
                while(ok == false && oParameter == null)
                {
                    CreateParameter(EnergyParametersConstants.Teta_it_ParameterName, category, ParameterType.HVACTemperature, (BuiltInParameterGroup)(-5000129));
                    ok = true;
                    oParameter = ElementInfoCS.GetParameter(el, EnergyParametersConstants.Teta_it_ParameterName);
                }

                // If the parameter is still missing after the one creation attempt, the remaining
                // elements are not visited.
                if (oParameter == null) break;
                // Only empty values are set to 0.0; existing values are kept.
                if (oParameter.HasValue == false) oParameter.Set(0.0);
            }

            
        }
        /// <summary>
        /// Builds a one-entry definition dictionary whose category set holds just the given
        /// category, writes it to _fileName under _parametersGroup, then regenerates the document.
        /// </summary>
        public void CreateParameter(String name, BuiltInCategory cat, ParameterType parameterType, BuiltInParameterGroup builtInParameterGroup)
        {
            Categories categories = _document.Settings.Categories;

            Dictionary<string, SharedParameters.Definition> definitions_Position = new Dictionary<string, SharedParameters.Definition>();
            CategorySet cSet = _document.Application.Create.NewCategorySet();
            cSet.Insert(categories[cat]);

            SharedParameters.Definition pos_Parameter_Position = new SharedParameters.Definition(name, parameterType, cSet, builtInParameterGroup);

            definitions_Position.Add(pos_Parameter_Position.Name, pos_Parameter_Position);

            SharedParameters.CreateSharedParametersNew(_document, _fileName, _parametersGroup, definitions_Position, false, true);

            Utilities.RegenerateDocument(_document);
        }

        private void ProceedDebugInfo()
        {
            ParameterDefinitions oParameterDefinitions = DeserializeXml();

            List<String> parameters = AppDomain.CurrentDomain.GetData("vzDebug") as List<String>;

            foreach (String pName in parameters)
            {
                foreach (ParameterDefinition pd in oParameterDefinitions.Parameters)
                {
                    if (pd.Name == pName)
                    {
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Refreshes the stored command data and document, then delegates to the UIDocument
        /// overload.
        /// </summary>
        public void CreateParametersFromXml(ExternalCommandData commandData)
        {
            this.InitCommandData(commandData);
            CreateParametersFromXml(commandData.Application.ActiveUIDocument);
        }
        /// <summary>
        /// Runs each normative file whose name carries the "SP_A_" prefix through a
        /// GeneralParameterCreatorForm set to run automatically. Failures for one file are
        /// swallowed so the next file still runs, and an outer failure is only logged.
        /// </summary>
        public void CreateParametersFromTxt(ExternalCommandData commandData, Boolean initElements)
        {
            ProgressUtilities.Show(Localization.GetString("globalCaptionProceedingData"));
            try
            {
                this.InitCommandData(commandData);

                NormativeData oData = new NormativeData(_commandData, _libraryLocation);
                DataTable oDataTable = oData.GetNormativeFilesDataTable(_libraryLocation, "SP_A_");
                // Progress length equals the number of files found, and each loop pass advances it
                // once before any skip.
                Ac.Gui.Forms.Progress.ProgressInit(oDataTable.Rows.Count);

                foreach (DataRow dr in oDataTable.Rows)
                {
                    try
                    {
                        Ac.Gui.Forms.Progress.ProgressNext();
                        String path = dr["FullPath"].ToString();

                        FileNameInfoData oFileNameInfo = FileNameInfoData.Init(path);

                        if (oFileNameInfo == null)
                        {
                            // Files whose names FileNameInfoData cannot parse are skipped without
                            // running a form.
                            continue;
                        }

                        List<Element> lElements = null;

                        if (initElements == true)
                        {
                            try
                            {
                                // Project information is left out, so for it lElements stays null
                                // and the form keeps its own element list.
                                if (oFileNameInfo.Category != BuiltInCategory.OST_ProjectInformation)
                                {

                                    var collector = new FilteredElementCollector(_document);

                                    // Only instances are collected; WhereElementIsNotElementType
                                    // drops the types of the file's category.
                                    lElements = (from c in collector.OfCategory(oFileNameInfo.Category).WhereElementIsNotElementType() select c).ToList<Element>();
                                }
                            }
                            catch
                            {
                            }
                        }

                        GeneralParameterCreatorForm frm = new GeneralParameterCreatorForm(commandData, "", true, 0);
                        frm.DisableButtons = true;
                        frm.InsertOnlyYellowFieldsToConfigure = true;
                        frm.dataReader.UseProjectInfoFilter = true;
                        frm.CreateParametersToolTips = true;

                        frm.AutoRun = true;

                        if(lElements != null)
                        {
                            frm._elementsList = lElements;
                        }

                        frm.dataReader.OpenFileFromString(path);

                        // ShowDialog blocks until the auto-running form closes, so files are
                        // handled one after another.
                        frm.ShowDialog();


                        frm.Dispose();
                        frm = null;

                        // Regenerates after each file, so parameters created by one form are in
                        // place before the next file runs.
                        Utilities.RegenerateDocument(_document);

                        GC.Collect();
                    }
                    catch
                    {
                    }

                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            // Reached after normal completion and after a caught outer failure, so the progress
            // display is hidden in both cases.
            Ac.Gui.Forms.Progress.ProgressMargue();
            Ac.Gui.Forms.Progress.Hide();
        }

        /// <summary>
        /// Reads the XML again on every call and collects one shared-parameter definition per
        /// entry, keyed by name, then creates them all in a single call. Returns without changes
        /// when reading fails.
        /// </summary>
        public void CreateParametersFromXml(UIDocument document)
        {
            ParameterDefinitions xml = DeserializeXml();

            if (xml == null)
            {
                return;
            }

            Categories categories = document.Document.Settings.Categories;
            Dictionary<string, SharedParameters.Definition> definitions_Position = new Dictionary<string, SharedParameters.Definition>();

            foreach (ParameterDefinition pd in xml.Parameters)
            {
                try
                {
                    CategorySet cSet = document.Document.Application.Create.NewCategorySet();

                    foreach (Category c in pd.Categories)
                    {
                        // Each category is looked up by its Id in the document's category
                        // collection.
                        cSet.Insert(categories[c.Id]);
                    }

                    SharedParameters.Definition pos_Parameter_Position = new SharedParameters.Definition(pd.Name, pd.ParameterType, cSet, pd.ParameterGroup);

                    // Dictionary.Add throws on a duplicate name; the catch below then drops the
                    // later entry, so the first definition with a name wins.
                    definitions_Position.Add(pos_Parameter_Position.Name, pos_Parameter_Position);
                }
                catch (Exception)
                {
                    
                }
            }          
            
                
            // Uses this instance's file name and group, not the ones on the freshly loaded object.
            SharedParameters.CreateSharedParametersNew(document.Document, _fileName, this._parametersGroup, definitions_Position, false, true);

            Utilities.RegenerateDocument(document.Document);
        }

        private void Export2Excel(ParameterDefinitions oParameterDefinitions)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("ParamName");
            dt.Columns.Add("Category");

            foreach (ParameterDefinition pd in oParameterDefinitions.Parameters)
            {
                dt.Rows.Add(pd.Name);

                foreach (Category c in pd.Categories)
                {
                    dt.Rows.Add("", c.Id.ToString());
                }
            }

            Excel.ExportToExcel(dt);
        }

        private void UpdateParametersValue(Document document, ParameterDefinitions oParameterDefinitions)
        {
            List<BuiltInCategory> bics = oParameterDefinitions.Parameters.SelectMany(p => (p.Categories)).Select(c => c.Id).Distinct().ToList<BuiltInCategory>();

            foreach (BuiltInCategory id in bics)
            {
                var collector = new FilteredElementCollector(document);
                collector.OfCategory(id).WhereElementIsNotElementType();

                List<Tuple<string, ParameterDefinition, Category>> props = oParameterDefinitions.Parameters.SelectMany(p => (p.Categories), (p, c) => new Tuple<ParameterDefinition, Category>(p, c)).Where(a => a.Item2.Id == id).Select(a => new Tuple<string, ParameterDefinition, Category>(a.Item1.Name, a.Item1, a.Item2)).ToList<Tuple<string, ParameterDefinition, Category>>();

                foreach (Element e in collector)
                {
                    foreach (Tuple<string, ParameterDefinition, Category> item in props)
                    {
                        try
                        {

                            Parameter p = ElementInfoCS.GetParameter(e, item.Item2.Name);

                            switch (p.StorageType)
                            {
                                case StorageType.Integer:
                                    int iValue = Convert.ToInt32(item.Item2.Value);
                                    p.Set(iValue);
                                    break;
                                case StorageType.Double:
                                    double dValue = Convert.ToDouble(item.Item2.Value);

                                    double dValueFoot = MyUnit.CovertToAPI(dValue, item.Item2.ValueDUT);

                                    p.Set(dValueFoot);
                                    
                                    
                                    break;
                                default:
                                    break;
                            }
                        }
                        catch
                        {
                        }
                       
                    }
                }
            }
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Any read or parse error is logged and gives null; the as-cast also gives null if the
        /// file yields another type. The result carries only what the XML holds, without this
        /// instance's folders or document.
        /// </summary>
        private ParameterDefinitions DeserializeXml()
        {
            try
            {
                ParameterDefinitions oParameterDefinitions = new ParameterDefinitions();


                oParameterDefinitions = Serializer.DeserializeXml(oParameterDefinitions.GetType(), this._normativePath) as ParameterDefinitions;
                
                return oParameterDefinitions;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DeserializeXml()  ", ex);
            }

            return null;
        }
        /// <summary>
        /// One row per definition. Categories are joined as enum names each followed by ";", so
        /// Rooms and MEPSpaces give "OST_Rooms;OST_MEPSpaces;". The optional column holds the
        /// definition object itself. Returns null on failure, such as a null Parameters list.
        /// </summary>
        public DataTable ToDataTable(Boolean addParameterDefinitionObject)
        {
            try
            {
                DataTable dt = new DataTable();

                dt.Columns.Add("Name");
                dt.Columns.Add("Categories");

                if (addParameterDefinitionObject == true)
                {
                    dt.Columns.Add("ParameterDefinition", typeof(ParameterDefinition));
                }


                foreach (ParameterDefinition pd in this.Parameters)
                {
                    DataRow row = dt.NewRow();

                    row["Name"] = pd.Name;

                    if (addParameterDefinitionObject == true)
                    {
                        row["ParameterDefinition"] = pd;
                    }


                    String cats = "";

                    foreach (Category c in pd.Categories)
                    {
                        cats = cats + c.Id.ToString() + ";";
                    }

                    row["Categories"] = cats;

                    dt.Rows.Add(row);
                }

                return dt;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ToDataTable()  ", ex);
            }
            return null;

        }
        /// <summary>
        /// Returns true only when Parameters is set and every definition is bound to all its
        /// categories. Otherwise it returns false, with notFoundData holding one row per problem
        /// and message set for the caller; when Parameters is null the table comes back empty.
        /// </summary>
        public bool CheckParameters(out DataTable notFoundData, ref String message)
        {
            message = null;
            notFoundData = null;

            try
            {
                notFoundData = new DataTable();
                notFoundData.Columns.Add("ParameterDefinition", typeof(ParameterDefinition));
                notFoundData.Columns.Add("Name");
                notFoundData.Columns.Add("Categories");
                notFoundData.Columns.Add("NotFoundType");
                notFoundData.Columns.Add("Comments");

                if (this.Parameters != null)
                {

                    // Needs _document, so the instance must have been built or initialized with
                    // command data.
                    BindingMap m = _document.ParameterBindings;

                    foreach (ParameterDefinition pd in this.Parameters)
                    {
                        CategorySet cs = null;

                        Definition def = SharedParameters.GetParametersDefinition(m, pd.Name, out cs);

                        // No binding found under that name: every category of the definition is
                        // listed.
                        if (def == null)
                        {
                            String categoryIds = "";
                            foreach (Category c in pd.Categories)
                            {
                                categoryIds = categoryIds + c.Id.ToString() + ";";
                            }

                            AddRow(ref notFoundData, pd, categoryIds, "0_NotCreated");
                        }
                        else
                        {
                            // Bound, but only the categories missing from the bound set are
                            // listed; a row is added only when at least one is missing.
                            String categoryIds = "";
                            foreach (Category c in pd.Categories)
                            {
                                if (this.HaveCategory(c, cs) == false)
                                {
                                    categoryIds = categoryIds + c.Id.ToString() + ";";
                                }
                            }

                            if (String.IsNullOrEmpty(categoryIds) == false)
                            {
                                AddRow(ref notFoundData, pd, categoryIds, "1_HaveNotCategories");
                            }
                        }
                    }

                    if (notFoundData.Rows.Count == 0)
                    {
                        return true;
                    }

                    // RowFilter expressions pick the rows of each problem type so each group gets
                    // its own comment text.
                    var notCreated = new DataView(notFoundData, "NotFoundType = '0_NotCreated'", "", DataViewRowState.CurrentRows);


                    foreach (DataRowView row in notCreated)
                    {
                        row["Comments"] = Localization.GetString("messageParameterNotCreated");
                    }

                    var haveNotCategories = new DataView(notFoundData, "NotFoundType = '1_HaveNotCategories'", "", DataViewRowState.CurrentRows);

                    foreach (DataRowView row in haveNotCategories)
                    {
                        ParameterDefinition pd = row["ParameterDefinition"] as ParameterDefinition;

                        // TriState from Microsoft.VisualBasic has three values, and each maps to a
                        // localized caption below, replacing the ToString text written first.
                        TriState tg = pd.IsProjectParameter(this._document, pd.Name);

                        row["Comments"] = tg.ToString();

                        if (tg == TriState.True)
                        {
                            row["Comments"] = Localization.GetString("globalCaptionProjectParameter");
                        }
                        if (tg == TriState.False)
                        {
                            row["Comments"] = Localization.GetString("globalCaptionSharedParameter");
                        }

                        if (tg == TriState.UseDefault)
                        {
                            row["Comments"] = Localization.GetString("messageCannotCheck");
                        }

                        // Any project-parameter row sets message001.
                        if (tg == TriState.True)
                        {
                            message = Localization.GetString("message001");
                        }
                    }

                    if (notCreated.Count == 0)
                    {
                        notCreated = null;
                        GC.Collect();
                    }
                    else
                    {
                        // Written after the category loop, so when some parameters are not created
                        // at all message002 replaces message001.
                        message = Localization.GetString("message002");
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" CheckParameters()  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Comments stays empty here; CheckParameters fills it after all rows exist.
        /// </summary>
        private void AddRow(ref DataTable notFoundData, ParameterDefinition pd, String categories1, String NotFoundType)
        {
            DataRow row = notFoundData.NewRow();

            row["ParameterDefinition"] = pd;
            row["Name"] = pd.Name;
            row["Categories"] = categories1;
            row["NotFoundType"] = NotFoundType;

            notFoundData.Rows.Add(row);
        }
        /// <summary>
        /// Compares the Revit category's integer id with the definition's BuiltInCategory cast to
        /// int, since built-in category ids carry the enum's integer value. An empty set gives
        /// false.
        /// </summary>
        private bool HaveCategory(Category category, CategorySet categories)
        {
            foreach (Autodesk.Revit.DB.Category c in categories)
            {
                if (c.Id.IntegerValue == (int)category.Id)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first definition whose name matches exactly and case-sensitively, or null
        /// when none matches; a null Parameters list is caught, logged and also gives null.
        /// </summary>
        public ParameterDefinition GetParameter(String name)
        {
            try
            {
                foreach (ParameterDefinition pd in Parameters)
                {
                    if (pd.Name == name)
                    {
                        return pd;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetParameter(string name)  ", ex);
            }
            return null;
        }

        #endregion Private methods
    }
}
