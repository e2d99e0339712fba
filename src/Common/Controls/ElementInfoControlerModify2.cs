/*
 * Builds the grouping filter for the element information form: a fixed set of named groups,
 * built-in fields tied to those groups, and one field per parameter read from a per-category XML
 * file. It also loads the saved selection of fields and groups, or creates and saves a default
 * one. Init or the second constructor sets the two file names, and
 * GetCategorySelectedParameterXmlFile derives a parameter file name from a single selected
 * category. GetFilter is the central step: it reads the parameter file and asks for defaults when
 * the file cannot be read. Those defaults come from DefaultConfiguration when it is set and from
 * built-in values otherwise. CheckFilterSelected4Delete runs GetFilter again and compares the
 * saved selection with a given parameter list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using Ac.Gui;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using ElementFilter = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations.ElementFilter;
using Group = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations.Group;
using Field = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations.Field;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    /// <summary>
    /// The controller of the Element Information Form. See "ElementInfoControler.cs"
    /// </summary>
    public class ElementInfoControlerModify2 : ElementInfoControler
    {

        /// <summary>
        /// The parameterless constructor leaves both file names at their field defaults,
        /// grouping_Default.xml and sp_Default.xml, until Init is called.
        /// </summary>
        public ElementInfoControlerModify2()
            : base()
        {

        }
        /// <summary>
        /// Initialization data serealization configuration.
        /// </summary>
        public ElementInfoControlerModify2(string serializationName, string selectedParametersFileName, List<ParameterInfo> defaultParameters = null)
        {
            // Only the two file names are passed on, and Init keeps either default when its
            // argument is null or empty.
            this.Init(serializationName, selectedParametersFileName);
        }

        /// <summary>
        /// When this is set, SetDefaultSelectedParameters and SetDefaultFilterSelected hand their
        /// work to it instead of using the built-in defaults; nothing in this class assigns it.
        /// </summary>
        public DefaultConfigurationControler DefaultConfiguration = null;

        /// <summary>
        /// Initialization data serealization configuration.
        /// </summary>
        public void Init(string serializationName, string selectedParametersFileName)
        {
            // Null or empty names are skipped rather than stored, so Init(null, "sp_Walls.xml")
            // changes only the selected-parameters file and keeps the grouping file name.
            if (!String.IsNullOrEmpty(serializationName))
                this.groupingFileName = serializationName;

            if (!String.IsNullOrEmpty(selectedParametersFileName))
                this.selectedParametersFileName = selectedParametersFileName;
        }
        /// <summary>
        /// Initialization of the filter structure
        /// </summary>
        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            // Both outputs start null, and filter is assigned only after every field is built. Any
            // exception before that is swallowed by the outer catch and leaves the caller with two
            // nulls. A later exception leaves filter set and filterSelected possibly null.
            filter = null;
            filterSelected = null;

            try
            {
                // Groups are added before any field because each field looks up its group by name
                // with Find. A name missing from the group list makes Find return null, and the
                // .Name access then throws and ends the whole build in the outer catch.
                ElementFilter _filter = new ElementFilter();

                _filter.Fields = new List<Field>();
                _filter.Groups = new List<Group>();
                // The filter carries the grouping file name chosen by Init or the field default.
                _filter.SerializationName = this.groupingFileName;
                _filter.Groups.Add(
                    new Group()
                {
                    Name = "Architectural",
                    mlCode = "globalCaptionArchitectural"
                }
                    );
                _filter.Groups.Add(
                    new Group()
                    {
                        Name = "Common",
                        mlCode = "globalCaptionCommon"
                    }
                    );

                _filter.Groups.Add(
                    new Group()
                {
                    Name = "Mechanical",
                    mlCode = "globalCaptionMechanical"
                }
                    );

                _filter.Groups.Add(
                    new Group()
                    {
                        Name = "Costs",
                        mlCode = "globalCaptionCosts"
                    }
                        );

                _filter.Groups.Add(
                    new Group()
                {
                    Name = "Host",
                    mlCode = "globalCaptionHost"
                }
                    );

                _filter.Groups.Add(
                    new Group()
                    {
                        Name = "Selected Parameters",
                        mlCode = "globalCaptionSelectedParemeters"
                    });

                _filter.Groups.Add(
                    new Group()
                {
                    Name = "Assembly",
                    mlCode = "globalCaptionAssembly"
                }
                    );

                // Document is the only field given a fieldOrderIndex list, holding one
                // FieldOrderParameter built from its own name, the Common group and 0; the other
                // fields leave fieldOrderIndex as the Field initializer sets it.
                _filter.Fields.Add(
                    new Field()
                    {
                        Name = "Document",
                        mlCode = "globalCaptionDocument", 
                        GroupCollection = new List<string>(),
                        fieldOrderIndex = new List<FieldOrderParameter>()
                        
                    }
                    );
                FieldOrderParameter FOP = new FieldOrderParameter("Document", "Common", 0);
                _filter.Fields[_filter.Fields.Count-1].fieldOrderIndex.Add(FOP);
                // Each field is tied to its group right after it is added, by writing to the last
                // list entry, so the Add and the group assignment must stay next to each other.
                // The Find returns the same literal name it was given, and it throws only when the
                // group is missing.
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Common").Name);
                _filter.Fields.Add(
                   new Field()
                   {
                       Name = "Level",
                       mlCode = "globalCaptionLevel", 
                       GroupCollection = new List<string>() 
                   }
                   );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Common").Name);
                _filter.Fields.Add(
                    new Field()
                    {
                        Name = "Category",
                        mlCode = "globalCaptionCategory",
                        GroupCollection = new List<string>() 
                    }
                 );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Common").Name);
                _filter.Fields.Add(
                    new Field()
                    {
                        Name = "Family",
                        mlCode = "globalCaptionFamily",
                        GroupCollection = new List<string>() 
                    }
                 );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Common").Name);
                _filter.Fields.Add(
                    new Field()
                    {
                        Name = "Type",
                        mlCode = "globalCaptionType",
                        GroupCollection = new List<string>() 
                    }
                 );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Common").Name);
                _filter.Fields.Add(
                    new Field()
                    {
                        Name = "Phase",
                        mlCode = "globalCaptionPhase",
                        GroupCollection = new List<string>() 
                    }
                 );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Common").Name);
                _filter.Fields.Add(
                    new Field()
                    {
                        Name = "Mark",
                        mlCode = "globalCaptionMark",
                        GroupCollection = new List<string>() 
                    });
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Common").Name);
                _filter.Fields.Add(
                    new Field()
                    {
                        Name = "Id",
                        mlCode = "globalCaptionId",
                        GroupCollection = new List<string>() 
                    }
                 );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Common").Name);
                _filter.Fields.Add(
                    new Field()
                    {
                        Name = "NestLevel",
                        mlCode = "globalNestLevel",
                        GroupCollection = new List<string>()
                    }
                 );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Common").Name);
                // From here the group changes by block: System Type through Space Number go to
                // Mechanical, Department and the room fields to Architectural, the Host fields to
                // Host and the Assembly fields to Assembly.
                _filter.Fields.Add(
                    new Field()
                    {
                        Name = "System Type",
                        mlCode = "globalCaptionSystemType",
                        GroupCollection = new List<string>() 
                    }
                 );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Mechanical").Name);
                _filter.Fields.Add(
                    new Field()
                    {
                        Name = "System Name",
                        mlCode = "globalCaptionSystemName",
                        GroupCollection = new List<string>() 
                    }
                 );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Mechanical").Name);
                _filter.Fields.Add(
                    new Field()
                    {
                        Name = "Zone Name",
                        mlCode = "globalCaptionZoneName",
                        GroupCollection = new List<string>() 
                    }
                 );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Mechanical").Name);
                _filter.Fields.Add(
                    new Field()
                    {
                        Name = "Space Name",
                        mlCode = "globalCaptionSpaceName",
                        GroupCollection = new List<string>() 
                    }
                 );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Mechanical").Name);
                _filter.Fields.Add(
                    new Field()
                    {
                        Name = "Space Number",
                        mlCode = "globalCaptionSpaceNumber",
                        GroupCollection = new List<string>() 
                    }
                 );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Mechanical").Name);

                _filter.Fields.Add(
                    new Field()
                    {
                        Name = "Department",
                        mlCode = "globalCaptionDepartment",
                        GroupCollection = new List<string>() 
                    }
                 );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Architectural").Name);

                _filter.Fields.Add(
                    new Field()
                    {
                        Name = "Room Name",
                        mlCode = "globalCaptionRoomName",
                        GroupCollection = new List<string>() 
                    }
                 );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Architectural").Name);
                _filter.Fields.Add(
                    new Field()
                    {
                        Name = "Room Number",
                        mlCode = "globalCaptionRoomNumber",
                        GroupCollection = new List<string>() 
                    }
                 );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Architectural").Name);
                _filter.Fields.Add(
                    new Field()
                    {
                        Name = "Host Category",
                        mlCode = "globalCaptionHostCategory",
                        GroupCollection = new List<string>() 
                    }
     );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Host").Name);
                _filter.Fields.Add(
    new Field()
    {
        Name = "Host Family",
        mlCode = "globalCaptionHostFamily",
        GroupCollection = new List<string>() 
    }
 );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Host").Name);
                _filter.Fields.Add(
    new Field()
    {
        Name = "Host Type",
        mlCode = "globalCaptionHostType",
        GroupCollection = new List<string>() 
    }
 );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Host").Name);
                _filter.Fields.Add(
    new Field()
    {
        Name = "Host Mark",
        mlCode = "globalCaptionHostMark",
        GroupCollection = new List<string>() 
    }
 );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Host").Name);
                _filter.Fields.Add(
    new Field()
    {
        Name = "Host ID",
        mlCode = "globalCaptionHostID",
        GroupCollection = new List<string>() 
    }
 );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Host").Name);
                _filter.Fields.Add(
    new Field()
    {
        Name = "Assembly Category",
        mlCode = "globalCaptionAssemblyCategory",
        GroupCollection = new List<string>() 
    }
 );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Assembly").Name);
                _filter.Fields.Add(
    new Field()
    {
        Name = "Assembly Family",
        mlCode = "globalCaptionAssemblyFamily",
        GroupCollection = new List<string>() 
    }
 );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Assembly").Name);
                _filter.Fields.Add(
    new Field()
    {
        Name = "Assembly Type",
        mlCode = "globalCaptionAssemblyType",
        GroupCollection = new List<string>() 
    }
 );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Assembly").Name);
                _filter.Fields.Add(
    new Field()
    {
        Name = "Assembly Mark",
        mlCode = "globalCaptionAssemblyMark",
        GroupCollection = new List<string>() 
    }
 );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Assembly").Name);
                _filter.Fields.Add(
    new Field()
    {
        Name = "Assembly ID",
        mlCode = "globalCaptionAssemblyID",
        GroupCollection = new List<string>() 
    }
 );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Assembly").Name);
                _filter.Fields.Add(
    new Field()
    {
        Name = "Functionality",
        mlCode = "globalCaptionFunctionality",
        GroupCollection = new List<string>() 
    }
 );

                // Functionality gets a new empty group list, so it belongs to no group at all.
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection = new List<string>();


                // The two BID_ fields are the only members of the Costs group.
                _filter.Fields.Add(
    new Field()
    {
        Name = "BID_Phase",
        mlCode = "globalCaptionBID_Phase",
        GroupCollection = new List<string>() 
    }
 );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Costs").Name);
                _filter.Fields.Add(
    new Field()
    {
        Name = "BID_Keynote",
        mlCode = "globalCaptionBID_Keynote",
        GroupCollection = new List<string>() 
    }
 );
                _filter.Fields[_filter.Fields.Count - 1].GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Costs").Name);

                // Saved selected parameters come from the XML file named by
                // selectedParametersFileName. Any read or cast failure is swallowed and leaves
                // loadedParameters null, which is handled the same as a missing file.
                List<ParameterInfo> loadedParameters = null;
                try
                {
                    loadedParameters = (List<ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), selectedParametersFileName);
                }
                catch (Exception)
                {
                }

                if (loadedParameters != null)
                {
                    foreach (ParameterInfo pi in loadedParameters)
                    {
                        // Each saved parameter becomes a field in the Selected Parameters group
                        // alone, keeping its Name and mlCode. Its storage type is not copied onto
                        // the field.
                        Field f = new Field();
                        f.Name = pi.Name;
                        f.mlCode = pi.mlCode;
                        
                        f.GroupCollection = new List<string>();
                        f.GroupCollection.Add(_filter.Groups.Find(x => x.Name == "Selected Parameters").Name);
                        
                        _filter.Fields.Add(f);
                    }
                }
                else
                {

                    // When nothing was loaded, the defaults are applied. The built-in path only
                    // writes the default parameter file and adds no fields to _filter, so in that
                    // path this call adds no fields to Selected Parameters.
                    SetDefaultSelectedParameters(_filter.Groups.Find(x => x.Name == "Selected Parameters"), ref _filter);

                }


                filter = _filter;

                // The saved selection of field and group names is read through the filter that was
                // just built.
                filterSelected = filter.DeserializeSelected();

                if (filterSelected == null)
                {
                    // With no saved selection, the default comes from DefaultConfiguration or from
                    // the Level in Common fallback in SetDefaultFilterSelected.
                    SetDefaultFilterSelected(filter, ref filterSelected);
                }
                else
                {
                    // A saved selection that has no fields is replaced by Level in Common and
                    // written back at once. The Groups list is new, so the Any check is false and
                    // Common is always added.
                    if (filterSelected.Fields.Count == 0)
                    {
                        filterSelected = new ElementFilterSelected();
                        filterSelected.Fields = new List<string>();
                        filterSelected.Groups = new List<string>();
                        filterSelected.Fields.Add("Level");
                        if (!filterSelected.Groups.Any(x => x == "Common"))
                        {
                            filterSelected.Groups.Add("Common");
                        }
                        filter.SerializeSelected(filterSelected);

                    }
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Supplies default selected parameters when the parameter file could not be read. It
        /// delegates to DefaultConfiguration when one is set and otherwise writes the built-in
        /// defaults.
        /// </summary>
        public virtual void SetDefaultSelectedParameters(Group groupingSelectedParameters, ref ElementFilter elementFilter)
        {
            // A configured DefaultConfiguration replaces the built-in column defaults for a
            // category with a library file.
            if (DefaultConfiguration != null)
            {
                DefaultConfiguration.SetDefaultSelectedParameters(groupingSelectedParameters, ref elementFilter);
            }
            else
            {

                // The built-in path uses neither argument and works only through the parameter
                // file.
                DefaultColumnsInitialization();
            }
        }

        public virtual void DefaultColumnsInitialization()
        {
            // Writes the default parameter list to selectedParametersFileName. For example, with
            // FormDefaultParameters null or empty the file holds two String parameters, Name and
            // Mark, captioned by globalCaptionName and globalCaptionMark; with one or more entries
            // it holds exactly those entries.
            List<ParameterInfo> defaultParameters = new List<ParameterInfo>();
            if (FormDefaultParameters == null || (FormDefaultParameters != null && FormDefaultParameters.Count == 0))
            {
                defaultParameters.Add(new ParameterInfo("Name", StorageType.String, "globalCaptionName"));
                defaultParameters.Add(new ParameterInfo("Mark", StorageType.String, "globalCaptionMark"));
            }
            else { defaultParameters = FormDefaultParameters; }

            // This is the same file GetFilter tries to read at its start, so it now holds the
            // defaults.
            ApplicationData.SerializeXml(defaultParameters, selectedParametersFileName);
        }

        public string LibraryLocation;
        /// <summary>
        /// When this list has at least one entry, DefaultColumnsInitialization writes it in place
        /// of the Name and Mark pair.
        /// </summary>
        public List<ParameterInfo> FormDefaultParameters;

        public virtual void SetDefaultFilterSelected(ElementFilter filter, ref ElementFilterSelected filterSelected)
        {
            // Without a DefaultConfiguration, or without a library grouping file for the
            // category, the selection defaults to the Level field in the Common group and is
            // saved at once.
            if (DefaultConfiguration != null)
            {
                DefaultConfiguration.SetDefaultFilterSelected(filter, ref filterSelected);
            }
            // This check also runs after the DefaultConfiguration call, so a configuration that
            // leaves filterSelected null still gets the fallback.
            if (filterSelected == null)
            {
                filterSelected = new ElementFilterSelected();
                filterSelected.Fields = new List<string>();
                filterSelected.Groups = new List<string>();
                filterSelected.Fields.Add("Level");
                filterSelected.Groups.Add("Common");
                // The fallback is saved through the filter right away, as GetFilter does when it
                // replaces an empty saved selection.
                filter.SerializeSelected(filterSelected);
            }
        }



        /// <summary>
        /// Returns the names of saved selected fields that match no ParameterInfo by Name. For
        /// example, with a saved selection of Level and Mark and SelectedParameters holding only
        /// Mark, the result is [Level]. Built-in fields such as Level are compared like any other
        /// name.
        /// </summary>
        public List<string> CheckFilterSelected4Delete(List<ParameterInfo> SelectedParameters)
        {
            List<string> FieldsForDelete = new List<string>();
            ElementFilter ef;
            ElementFilterSelected efs;

            // The filter and selection are rebuilt from the files on every call, so the comparison
            // uses the saved selection.
            GetFilter(out ef, out efs);

            
            foreach (string sfield in efs.Fields)
            {
                // Delete becomes true when a match is found, which keeps the field. Only fields
                // with no match reach FieldsForDelete.
                bool Delete=false;
                foreach (ParameterInfo SelectedParameter in SelectedParameters)
                {
                    if (SelectedParameter.Name == sfield)
                    {
                        Delete = true;
                        break;
                    }
                }
                if (Delete == false)
                {
                    // Names are added in the order the saved selection lists them, and a duplicate
                    // name in the selection is added twice.
                    FieldsForDelete.Add(sfield);
                }
            }


            return FieldsForDelete;
        }


    /// <summary>
    /// These defaults stay in use until Init or the second constructor replaces them with non-empty
    /// names.
    /// </summary>
    public string groupingFileName = "grouping_Default.xml";
    public string selectedParametersFileName = "sp_Default.xml";

        /// <summary>
        /// Derives the selected-parameters file name from the selection. A single category gets its
        /// own file, and anything else gets the default file. The message, commandData and
        /// CategoryIds arguments are not read here.
        /// </summary>
        public virtual string GetCategorySelectedParameterXmlFile(HashSet<ElementId> categories, SelElementSet elements, ref string selectedCategoriesName, ref string message, 
            ExternalCommandData commandData = null, HashSet<Int32> CategoryIds = null)
        {
            string xmlFile = null;
            // Only exactly one category leads to a per-category file. Null, an empty set or
            // several categories fall to the default branch.
            if (categories != null && categories.Count == 1)
            {
                // If elements is null, or no element has a category, the method returns null and
                // leaves selectedCategoriesName unchanged.
                if (elements != null)
                    foreach (Element elem in elements)
                    {
                        if (elem != null && elem.Category != null)
                        {
                            // The first element with a category decides the name. For example, an
                            // element in category Walls gives "sp_Walls.xml", and
                            // selectedCategoriesName becomes "Walls".
                            xmlFile = "sp_" + elem.Category.Name + ".xml";
                            selectedCategoriesName = elem.Category.Name;
                            break;
                        }
                    }
            }
            else
            {
                // Several categories, or none, share the default file, and the category name is
                // cleared to an empty string.
                xmlFile = "sp_Default.xml";
                selectedCategoriesName = "";
            }
            return xmlFile;
        }
    }
}
