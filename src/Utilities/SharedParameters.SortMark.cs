using System.Collections.Generic;
using System.IO;
using System.Text;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
    /// <summary>
    /// Shared parameters: the part Sort Mark uses (creating and binding parameters).
    /// </summary>
    public partial class SharedParameters
    {
        /// <summary>
        /// A shared parameter to create and the categories to bind it to.
        /// </summary>
        public class Definition
        {
            public string Name;
            public ParameterType ParameterType;
            public CategorySet Categories;
            public BuiltInParameterGroup ParameterGroup;
            public bool Visible;
            public bool TypeBinding;

            public Definition(string name, ParameterType parameterType, CategorySet categories, BuiltInParameterGroup parameterGroup, bool visible, bool typeBinding)
            {
                Name = name;
                ParameterType = parameterType;
                Categories = categories;
                ParameterGroup = parameterGroup;
                Visible = visible;
                TypeBinding = typeBinding;
            }
        }

        /// <summary>
        /// Adds the definitions to the group of the shared parameter file (a file of the add-in's
        /// data folder unless a full path is given) and binds them to their categories. A bound
        /// parameter gets its binding replaced when reinsertExisting is set; showMessage lists the
        /// parameters bound. The application's own shared parameter file is set back afterwards.
        /// </summary>
        public static void CreateSharedParametersNew(Document document, string fileName, string groupName, Dictionary<string, Definition> definitions, bool showMessage, bool reinsertExisting)
        {
            Autodesk.Revit.ApplicationServices.Application application = document.Application;
            string previousFile = application.SharedParametersFilename;
            string path = ApplicationData.GetFilePath(fileName);
            if (!File.Exists(path))
            {
                File.WriteAllText(path, "", Encoding.Unicode);
            }
            List<string> bound = new List<string>();
            try
            {
                application.SharedParametersFilename = path;
                DefinitionFile file = application.OpenSharedParameterFile();
                DefinitionGroup group = file.Groups.get_Item(groupName) ?? file.Groups.Create(groupName);
                foreach (Definition definition in definitions.Values)
                {
                    Autodesk.Revit.DB.Definition external = group.Definitions.get_Item(definition.Name)
                        ?? group.Definitions.Create(definition.Name, definition.ParameterType, definition.Visible);
                    Binding binding = definition.TypeBinding
                        ? (Binding)application.Create.NewTypeBinding(definition.Categories)
                        : application.Create.NewInstanceBinding(definition.Categories);
                    if (document.ParameterBindings.Insert(external, binding, definition.ParameterGroup)
                        || (reinsertExisting && document.ParameterBindings.ReInsert(external, binding, definition.ParameterGroup)))
                    {
                        bound.Add(definition.Name);
                    }
                }
            }
            finally
            {
                application.SharedParametersFilename = previousFile;
            }
            if (showMessage && bound.Count > 0)
            {
                System.Windows.Forms.MessageBox.Show(string.Join("\n", bound), Ac.Mui.Localization.GetString("messageParametersCreated"));
            }
        }
    }
}
